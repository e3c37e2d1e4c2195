using UnityEngine;

/// <summary>
/// A Photon network data structure with networked ammunition-specific variables 
/// </summary>
public class AmmunitionNetworkData : NetworkData
{
    /// <summary>
    /// The position to start the spawning.
    /// </summary>
    public Vector3 startPosition;

    /// <summary>
    /// The initial forward force applied to the ammunition.
    /// </summary>
    public float launchForce;

    /// <summary>
    /// Speed to rotate the ammo.
    /// </summary>
    public float rotationSpeed;

    /// <summary>
    /// Whether or not to show a tracer for the ammo.
    /// </summary>
    public bool displayTracer;

    /// <summary>
    /// The accuracy of the ammo, relevant only to weapons.
    /// </summary>
    public float accuracy;

    /// <summary>
    /// Constructor for a AmmunitionNetworkData.
    /// </summary>
    /// <param name="startPosition">Position to start the spawning.</param>
    /// <param name="launchForce">Launch force to apply.</param>
    /// <param name="rotationSpeed">The speed to rotate the ammo.</param>
    /// <param name="displayTracer">Whether or not to turn on the ammo's tracer.</param>
    /// <param name="accuracy">The accuracy of the ammunition relative to a weapon.</param>
    public AmmunitionNetworkData(Vector3 startPosition, float launchForce, float rotationSpeed, bool displayTracer, float accuracy)
    {
        this.startPosition = startPosition;
        this.launchForce = launchForce;
        this.rotationSpeed = rotationSpeed;
        this.displayTracer = displayTracer;
        this.accuracy = accuracy;
    }

    /// <summary>
    /// Constructor for ammunition network data
    /// </summary>
    /// <param name="data">The Photon network data representation of the ammunition data</param>
    public AmmunitionNetworkData(object[] data) :
        base(data)
    {
        // Indices must match the order in ToData: 0 position, 1 launch force, 2 rotation speed, 3
        // tracer flag, 4 accuracy. A slot of another type throws InvalidCastException, and fewer
        // than five elements throws IndexOutOfRangeException.
        startPosition = (Vector3)data[0];
        launchForce = (float)data[1];
        rotationSpeed = (float)data[2];
        displayTracer = (bool)data[3];
        accuracy = (float)data[4];
    }

    /// <summary>
    /// Network representation of the ammunition data
    /// </summary>
    public override object[] ToData()
    {
        // This element order is the wire format read back by the object[] constructor, so any
        // field added or moved here must be mirrored there.
        return new object[]
        {
            startPosition,
            launchForce,
            rotationSpeed,
            displayTracer,
            accuracy
        };
    }
}
