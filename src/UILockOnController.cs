/*
 * Drives the lock-on reticle: a box that shrinks as lock-on progress grows, changes colour when
 * progress reaches 1 and follows the target's bounds centre on screen. Separate indicators show an
 * established lock and camera lock.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILockOnController : MonoBehaviour
{
    [SerializeField] private RectTransform _rect;
    [SerializeField] private CanvasGroup   _canvasGroup;
    [SerializeField] private GameObject    _container;
    [SerializeField] private GameObject    _locked;
    [SerializeField] private Image         _lockingIndicator;
    [SerializeField] private GameObject    _lockedOntoIndicator;
    [SerializeField] private GameObject    _cameraLockedOnIndicator;

    [SerializeField] private float _maxSize = 180;
    [SerializeField] private float _minSize = 80;
    [SerializeField] private Color _lockingOnColor = Color.blue;
    [SerializeField] private Color _canLockOnColor = Color.red;

    private float _percentDiff = 100.0f;

    private void Awake()
    {
        // Size range, 180 minus 80 gives 100 with the defaults.
        _percentDiff = _maxSize - _minSize;

        _lockedOntoIndicator.SetActive(false);
        _cameraLockedOnIndicator.SetActive(false);
    }

    public void UpdateLockOnIndicator(float value, bool hasLock, Collider lockingTarget, Transform camTransform)
    {
        // The reticle shows only while progress is above zero.
        _container.SetActive(value > 0);
        _locked.SetActive(hasLock);

        _lockingIndicator.color = (value >= 1) ? _canLockOnColor : _lockingOnColor;

        //Shrinks the canvas towards the middle to show the distance remaining to lock on
        float newSize = _maxSize - (Mathf.Clamp01(value) * _percentDiff);
        _rect.sizeDelta = new Vector2(newSize, newSize);

        // With no target the position and alpha keep their last values.
        if (lockingTarget != null)
        {
            Vector3 lockPosition = lockingTarget.bounds.center;
            Vector3 camFacing    = lockPosition - camTransform.position;
            // Angle from the camera's forward to the target, in degrees; below 90 means in front
            // of the camera.
            float angle          = Vector3.Angle(camFacing, camTransform.forward);

            // In front of the player 
            if (angle < 90 && angle > -90)
            {
                // Projects through the main camera, while the angle uses the camTransform passed
                // in.
                _rect.position = Camera.main.WorldToScreenPoint(lockPosition);
                _canvasGroup.alpha = 1;
            }
            else // Behind the player
            {
                _canvasGroup.alpha = 0;
            }
        }
    }

    public void LockedOnUpdated(bool isLockedOn)
    {
        _lockedOntoIndicator.SetActive(isLockedOn);
    }

    public void CameraLockOnUpdated(bool isLockedOn)
    {
        _cameraLockedOnIndicator.SetActive(isLockedOn);
    }
}
