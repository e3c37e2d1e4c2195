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
            // Only the yaw is taken from the look rotation; the tilt is kept.
            transform.rotation = Quaternion.Euler(transform.eulerAngles.x, rotation.eulerAngles.y, transform.eulerAngles.z);
        }
    }
}
