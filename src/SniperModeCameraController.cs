/*
 * An aiming mode where the camera sits at the pivot and input turns the boom arm pivot directly.
 * Yaw turns around the positioning transform's up. Pitch is kept only if the view stays between 20
 * and 160 degrees from that up. Each rotation is rebuilt with an up derived from the positioning
 * transform's up, so the view has no roll. DesiredFade returns 1 minus the progress.
 */
using Snails;
using UnityEngine;

public class SniperModeCameraController : CameraModeController
{
    protected virtual void LateUpdate()
    {
        // No rotation happens without a target, while the camera is frozen, or when movement input
        // is off.
        if (_positioningTransform == null || CameraFrozen || !GameManager.AcceptMovementInput)
        {
            return;
        }

        HandleRotationInput();
    }

    public override void ResetPositionAndRotation(float angle, float distance)
    {
        _boomArmPivot.transform.rotation = _positioningTransform.rotation;
        transform.localPosition = Vector3.zero;
    }

    private void HandleRotationInput()
    {
        //check our horizontal input
        var horInput = SkyVuInput.GetAxis(SkyVuInput.Options.CameraHorizontal) * _sensitivity * (_invertX ? -1 : 1);
        //check our vertical input
        var verInput = SkyVuInput.GetAxis(SkyVuInput.Options.CameraVertical) * _sensitivity * (_invertY ? 1 : -1);

        var forward = _boomArmPivot.transform.forward;
        var up = _positioningTransform.up;
        var right = _boomArmPivot.transform.right;

        // Yaw is applied first, so the pitch limit checks the already-yawed forward.
        forward = Quaternion.AngleAxis(horInput, up) * forward;

        var pitchedForward = Quaternion.AngleAxis(verInput, right) * forward;
        var desiredUp = Vector3.Angle(pitchedForward, up);
        // Looking 15 degrees from straight up, a further upward pitch is dropped while yaw still
        // applies.
        if(desiredUp > 20f && desiredUp < 160f)
        {
            forward = pitchedForward;
        }

        // rt is perpendicular to both up and forward, and rup to both forward and rt. The camera's
        // up therefore stays in the plane of forward and the surface up.
        var rt = Vector3.Cross(up, forward);
        var rup = Vector3.Cross(forward, rt);

        var rot = Quaternion.LookRotation(forward, rup);

        _boomArmPivot.transform.rotation = rot;

        // The field of view is reapplied from _zoomLevel on every frame that rotation input is
        // handled.
        _cam.fieldOfView = _zoomLevel;
    }

    public override Vector3 DesiredLocalPosition()
    {
        // The camera stays exactly at the pivot.
        return Vector3.zero;
    }

    public override Quaternion DesiredRoation()
    {
        var origin = _positioningTransform.position;
        var fwd = (_stateController.AimPoint - origin).normalized;
        var up = _positioningTransform.up;
        var rt = Vector3.Cross(up, fwd);
        var rup = Vector3.Cross(fwd, rt);
        return Quaternion.LookRotation(fwd, rup);
    }

    protected override float DesiredFade(float progress)
    {
        return 1f - progress;
    }

    protected override bool FadeFreezeAfterTransition()
    {
        return true;
    }
}
