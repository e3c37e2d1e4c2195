using UnityEngine;

/// <summary>
/// Shows a marker around the screen centre pointing toward where a hit on the local snail came
/// from, relative to the camera's heading.
/// </summary>
public class HitIndicationManager : MonoBehaviour
{
    [SerializeField] private RectTransform _indicatorPrefab;

    public CameraStateController Cam { private get; set; }

    public void IndicateHit(Vector3 hitPoint, Transform target)
    {
        var indicator = Instantiate(_indicatorPrefab, transform);
        Vector3 direction = hitPoint - target.position;
        if (Cam != null)
        {
            direction = Cam.CurrentMode.transform.InverseTransformDirection(direction);
        }
        float angle = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
        indicator.localEulerAngles = new Vector3(0f, 0f, -angle);
    }
}
