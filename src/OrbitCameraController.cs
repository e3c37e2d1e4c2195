using Snails;
using UnityEngine;

public class OrbitCameraController : CameraModeController
{
    [SerializeField] protected float _minDistance;//our distance from our focus object
    [SerializeField] protected float _maxDistance = 15;//our distance from our focus object
    [SerializeField] protected float _defaultDistance = 15;//our distance from our focus object
    [SerializeField] protected float _zoomSensitivity = 1;//how sensitive is our scroll input?

    /// <summary>
    /// Overwritten by _defaultDistance in Start.
    /// </summary>
    protected float _desiredDistance = 5f;
    /// <summary>
    /// A negative value marks distance as not yet set; DesiredLocalPosition initialises it when
    /// needed.
    /// </summary>
    protected float _distance = -1f;

    protected virtual void Start()
    {
        _distance = _desiredDistance = _defaultDistance;
    }

    protected virtual void LateUpdate()
    {
        if (!_positioningTransform)
        {
            return;
        }

        // Input is skipped while frozen or when movement input is blocked, but zoom is still
        // applied every frame.
        if (!CameraFrozen && GameManager.AcceptMovementInput)
        {
            HandleZoomingInput();
            HandleRotationInput();
        }

        HandleZoomingUpdate();
    }

    public override void ResetPositionAndRotation(float angle, float distance)
    {
        // Copies the heading and pitch of the positioning transform and drops roll before pitching
        // by angle.
        var rot = _positioningTransform.eulerAngles;
        rot.z = 0;
        _boomArmPivot.transform.eulerAngles = rot;
        _boomArmPivot.transform.Rotate(Vector3.right, angle, Space.Self);

        // The zoom update reads the distances, so they take the reset distance too.
        _distance = _desiredDistance = distance;
        transform.localPosition = new Vector3(0, 0, -distance);
    }

    protected virtual void HandleZoomingInput()
    {
        // Scroll up shrinks the distance.
        _desiredDistance -= SkyVuInput.GetAxis(SkyVuInput.Options.Zoom) * _zoomSensitivity;
        //clamp our desired distance between our min & max
        _desiredDistance = Mathf.Clamp(_desiredDistance, _minDistance, _maxDistance);
    }

    protected virtual void HandleZoomingUpdate()
    {
        _distance = _desiredDistance;
        transform.localPosition = new Vector3(0, 0, -_distance);
    }


    protected virtual void HandleRotationInput()
    {
        //check our horizontal input
        var horInput = SkyVuInput.GetAxis(SkyVuInput.Options.CameraHorizontal) * _sensitivity * (_invertX ? -1 : 1);
        //check our vertical input
        var verInput = SkyVuInput.GetAxis(SkyVuInput.Options.CameraVertical) * _sensitivity * (_invertY ? 1 : -1);

        //add our inputs to our desired angles
        //these values represent where we WANT to face
        var angles = _boomArmPivot.transform.localEulerAngles + new Vector3(verInput, horInput, 0f);

        //clamp our angles so we cant break the Y
        if (_minAngle.y != 0.0f && _maxAngle.y != 0.0f)
        {
            angles.y = FloatExtensions.ClampAngle(angles.y, _minAngle.y, _maxAngle.y);
        }

        //clamp our angles so we cant break the X
        if (_minAngle.x != 0.0f && _maxAngle.x != 0.0f)
        {
            angles.x = FloatExtensions.ClampAngle(angles.x, _minAngle.x, _maxAngle.x);
        }

        //rotate our camera to face where we want
        _boomArmPivot.transform.localEulerAngles = angles;
    }

    public void SetYAxisInversion(bool inverted)
    {
        _invertY = inverted;
    }

    public void SetXAxisInversion(bool inverted)
    {
        _invertX = inverted;
    }

    public override Vector3 DesiredLocalPosition()
    {
        // Covers calls made before Start has set the distances.
        if(_distance < 0f)
        {
            _distance = _desiredDistance = _defaultDistance;
        }

        return new Vector3(0, 0, -_desiredDistance);
    }

    public override Quaternion DesiredRoation()
    {
        var origin = _positioningTransform.position; 
        // Faces the aim point; a point straight above or below the origin makes the cross product
        // zero.
        var fwd = (_stateController.AimPoint - origin).normalized;
        var up = Vector3.up;
        // The two cross products rebuild an up vector square to fwd, keeping the view level with
        // the world.
        var rt = Vector3.Cross(up, fwd);
        var rup = Vector3.Cross(fwd, rt);
        return Quaternion.LookRotation(fwd, rup);
    }

    protected override float DesiredFade(float progress)
    {
        return progress;
    }

    protected override bool FadeFreezeAfterTransition()
    {
        return false;
    }
}
