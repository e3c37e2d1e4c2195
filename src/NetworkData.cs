/// <summary>
/// Represents a network packet between events
/// </summary>
public abstract class NetworkData
{
    /// <summary>
    /// Return all variables in this object as a Photon network data type
    /// </summary>
    public abstract object[] ToData();

    /// <summary>
    /// Constructor for Network Data
    /// </summary>
    public NetworkData() { }

    /// <summary>
    /// Constructor for Network Data
    /// </summary>
    /// <param name="data">The packed network data we should extract from</param>
    public NetworkData(object[] data) { }
}
