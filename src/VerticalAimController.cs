/*
 * Sets the vertical aim target for its pivot. It points the pivot at the camera's aim point,
 * corrected for the weapon's launch force, and keeps only the clamped pitch as the target. The
 * base class then turns the pivot toward that target over time.
 */
using UnityEngine;

public class VerticalAimController : WeaponAimController {
    public override void LoadProfile(WeaponProfile profile) {
        _rotateSpeed = profile.VerticalRotationSpeed;
    }

    protected override void HandleAiming() {
        if (Cam == null) {
            return;
        }

        Vector3 pivotAimPoint = _ignoreLock ? Cam.AltAimPoint : Cam.AimPoint;
        Vector3 aimDirection = TransformExtensions.AdjustedForwardForAngleOfReach(_launchPoint, pivotAimPoint, _weapon.LaunchForce, false);

        Vector3 currentLocalEulers = Pivot.localEulerAngles;
        Pivot.forward = aimDirection;

        _desiredEulers = Pivot.localEulerAngles;
        _desiredEulers.y = currentLocalEulers.y;
        _desiredEulers.z = currentLocalEulers.z;
        _desiredEulers.x = _desiredEulers.x.ClampAngle(_minAngle, _maxAngle);

        // Undoes the temporary facing, so that only _desiredEulers keeps the result.
        Pivot.localEulerAngles = currentLocalEulers;
    }
}
