/*
 * Base class for camera modes that keep the camera on a boom-arm pivot following a positioning
 * transform. Subclasses supply the target rotation and local offset. SetupSnail provides the
 * positioning transform; Init then places the pivot and camera at once, while StartTransition
 * blends them there over time. Sensitivity and axis inversion follow player-preference changes
 * through listeners added in Awake and removed in OnDestroy.
 */
using System.Collections;
using Constants;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public abstract class CameraModeController : MonoBehaviour
{
    [SerializeField]
    protected CameraStateController _stateController;
    [SerializeField]
    protected PositionSyncController _boomArmPivot;

    [SerializeField]
    protected float _transitionTime = 1;

    [SerializeField]
    protected Vector2 _minAngle = Vector2.zero;
    [SerializeField]
    protected Vector2 _maxAngle = Vector2.zero;
    [SerializeField]
    protected float _sensitivity = 1;
    [SerializeField]
    protected float _zoomLevel = 60;
    [SerializeField]
    protected bool _invertX = false;
    [SerializeField]
    protected bool _invertY = false;

    [HideInInspector]
    public bool CameraFrozen = false;

    protected Transform _positioningTransformOverride = null;

    protected Camera _cam;
    protected SnailController _snail;
    protected Transform _positioningTransform;

    public Camera Camera
    {
        get
        {
            return _cam;
        }
    }

    /// <summary>
    /// Subclasses place the camera immediately, with no blending, for the given angle and distance.
    /// </summary>
    public abstract void ResetPositionAndRotation(float angle, float distance);

    /// <summary>
    /// Target rotation for the boom-arm pivot, read once at the start of each transition.
    /// </summary>
    public abstract Quaternion DesiredRoation();
    /// <summary>
    /// Camera offset in the pivot's local space; DesiredPosition converts it to world space.
    /// </summary>
    public abstract Vector3 DesiredLocalPosition();

    protected abstract float DesiredFade(float progress);
    protected abstract bool FadeFreezeAfterTransition();

    protected virtual void Awake()
    {
        _cam = GetComponent<Camera>();

        PlayerPrefsManager.AddListener<float>(PlayerPrefConstants.GameSettings.Sensitivity.ToString(), OnSensitivityChanged);
        PlayerPrefsManager.AddListener<bool>(PlayerPrefConstants.GameSettings.InvertXAxis.ToString(), OnInvertXAxisChanged);
        PlayerPrefsManager.AddListener<bool>(PlayerPrefConstants.GameSettings.InvertYAxis.ToString(), OnInvertYAxisChanged);

        // Each mode starts disabled and stays so until it is enabled from outside this class.
        enabled = false;
    }

    void OnDestroy()
    {
        PlayerPrefsManager.RemoveListener<float>(PlayerPrefConstants.GameSettings.Sensitivity.ToString(), OnSensitivityChanged);
        PlayerPrefsManager.RemoveListener<bool>(PlayerPrefConstants.GameSettings.InvertXAxis.ToString(), OnInvertXAxisChanged);
        PlayerPrefsManager.RemoveListener<bool>(PlayerPrefConstants.GameSettings.InvertYAxis.ToString(), OnInvertYAxisChanged);
    }

    public virtual void SetupSnail(SnailController snail, Transform positioningTransform)
    {
        _snail = snail;
        _positioningTransform = positioningTransform;
    }

    private void OnSensitivityChanged(float value)
    {
        _sensitivity = value;
    }

    private void OnInvertXAxisChanged(bool value)
    {
        _invertX = value;
    }

    private void OnInvertYAxisChanged(bool value)
    {
        _invertY = value;
    }

    public virtual void SetPositioningTransformOverride(Transform overrideTransform)
    {
        _positioningTransformOverride = overrideTransform;
        // Passing null returns the pivot to the transform from SetupSnail; the stored override is
        // also what later transitions follow.
        if (overrideTransform == null)
        {
            _boomArmPivot.TransformToSync = _positioningTransform;
        } else
        {
            _boomArmPivot.TransformToSync = overrideTransform;
        }
    }

    protected virtual void OnDisable()
    {
        // Disabling a mode mid-transition stops TransitionTo before its final steps, so
        // CameraFrozen stays true and the pivot stays disabled.
        StopAllCoroutines();
    }

    public void Init(float angle, float distance)
    {
        // Points the pivot at the base transform for this call, though
        // _positioningTransformOverride keeps its value for later transitions.
        _boomArmPivot.TransformToSync = _positioningTransform;
        ResetPositionAndRotation(angle, distance);
    }

    public void StartTransition(float transitionTime = -1)
    {
        // Any negative value, including the default -1, selects the inspector's _transitionTime.
        if (transitionTime < 0)
        {
            transitionTime = _transitionTime;
        }
        StartCoroutine(TransitionTo(transitionTime));
    }

    public Vector3 DesiredPosition()
    {
        return _boomArmPivot.transform.TransformPoint(DesiredLocalPosition());
    }

    protected virtual IEnumerator TransitionTo(float transitionTime)
    {
        CameraFrozen = true;
        // The pivot is disabled so its own syncing does not fight the interpolated position and
        // rotation below.
        _boomArmPivot.enabled = false;

        if (_positioningTransform == null)
        {
            // Waits across frames until SetupSnail supplies a transform.
            yield return new WaitUntil(() => _positioningTransform != null);
        }

        _boomArmPivot.TransformToSync = _positioningTransformOverride == null ? _positioningTransform : _positioningTransformOverride;

        Vector3 startPosition = transform.localPosition;
        Vector3 endPosition = DesiredLocalPosition();

        Vector3 boomStartPosition = _boomArmPivot.transform.position;
        Vector3 boomEndPosition = _boomArmPivot.TransformToSync.position;

        Quaternion boomStartRotation = _boomArmPivot.transform.rotation;
        Quaternion boomEndRotation = DesiredRoation();

        float startZoom = _cam.fieldOfView;
        float endZoom = _zoomLevel;

        if (transitionTime > 0)
        {
            // A 0.5 s transition gives a step of 2; at 0.02 s per frame, t grows by 0.04, so the
            // blend takes about 25 frames.
            float transitionStep = 1 / transitionTime;

            for (float t = 0; t <= 1; t += (Time.deltaTime * transitionStep))
            {
                float smoothStep = Mathf.SmoothStep(0, 1, t);
                transform.localPosition = Vector3.Lerp(startPosition, endPosition, smoothStep);
                // The target position is reread each frame, so the pivot keeps up with a target
                // that moves during the transition.
                _boomArmPivot.transform.position = Vector3.Lerp(boomStartPosition, _boomArmPivot.TransformToSync.position ,smoothStep);
                _boomArmPivot.transform.rotation = Quaternion.Slerp(boomStartRotation, boomEndRotation, smoothStep);
                _cam.fieldOfView = Mathf.Lerp(startZoom, endZoom, smoothStep);
                yield return null;
            }
        }

        // A zero transition skips the loop, and the loop can stop short of t = 1, so the final
        // values are set here.
        transform.localPosition = endPosition;
        _boomArmPivot.transform.position = _boomArmPivot.TransformToSync.position;
        _boomArmPivot.transform.rotation = boomEndRotation;
        _cam.fieldOfView = endZoom;
        _boomArmPivot.enabled = true;
        CameraFrozen = false;
    }

}
