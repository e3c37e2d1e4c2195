/*
 * Detaches itself, then copies the main camera's world position every frame and skips frames with
 * no main camera.
 */
using UnityEngine;

public class MainCameraPositionSyncController : MonoBehaviour
{
    private void Awake()
    {
        transform.SetParent(null);
    }

    private void Update()
    {
        if (Camera.main == null)
        {
            return;
        }

        transform.position = Camera.main.transform.position;
    }
}
