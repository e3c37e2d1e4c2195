using UnityEngine;

/// <summary>
/// Marks on screen where the equipped weapon's shot would land from its current aim, as seen by
/// the active camera; hidden when that point is behind the camera.
/// </summary>
public class UIAimIndicator : MonoBehaviour
{
    [SerializeField] private RectTransform _rect;
    [SerializeField] private CanvasGroup _canvasGroup;

    private BaseWeapon _weapon;
    private CameraStateController _cam;

    public void Configure(BaseWeapon weapon, CameraStateController cam)
    {
        _weapon = weapon;
        _cam = cam;
    }

    private void LateUpdate()
    {
        if (_weapon == null || _cam == null)
        {
            _canvasGroup.alpha = 0;
            return;
        }

        Vector3 screenPoint = _cam.CurrentMode.Camera.WorldToScreenPoint(_weapon.AimManager.AimPoint);
        _canvasGroup.alpha = screenPoint.z > 0 ? 1 : 0;
        _rect.position = new Vector3(screenPoint.x, screenPoint.y, 0f);
    }
}
