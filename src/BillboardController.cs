using UnityEngine;

/// <summary>
/// Will rotate to always faces the target camera.
/// </summary>
public class BillboardController : MonoBehaviour
{
    private void Update()
    {
        if (Camera.main != null)
        {
            // The direction points from the camera to the object, so the sprite's forward axis
            // faces away from the camera.
            Quaternion rotation = Quaternion.LookRotation(transform.position - Camera.main.transform.position);
            // Only the y component is taken from the look rotation, while x, z and w are kept. The
            // result is not renormalised.
            transform.rotation = new Quaternion(transform.rotation.x, rotation.y, transform.rotation.z, transform.rotation.w);
        }
    }
}
