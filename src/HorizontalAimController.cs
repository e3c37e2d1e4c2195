using UnityEngine;

//A weapon aimer which only rotates in the horizontal plane
public class HorizontalAimController : WeaponAimController
{
	public override void LoadProfile(WeaponProfile profile)
	{
		_rotateSpeed = profile.HorizontalRotationSpeed;
	}

	protected override void HandleAiming()
	{
		if (Cam == null)
			return;

		// The alternate aim point is used when the lock is ignored.
		var aimPoint = _ignoreLock ? Cam.AltAimPoint : Cam.AimPoint;

		//Making sure the gun only aims horizontally.
		//Get gravity adjusted forward, so we can move the gun horizontally only
		var forwardForAngleOfReach = transform.AdjustedForwardForAngleOfReach(aimPoint, _weapon.LaunchForce, false);
		var oldRotation = transform.localEulerAngles;
		transform.forward = forwardForAngleOfReach;
		_desiredEulers = transform.localEulerAngles;


		//Then readjust transform forward back to the original so it doesn't rotate vertically
		_desiredEulers.x = oldRotation.x;
		_desiredEulers.z = oldRotation.z;

		//And clamp the angles
		if ((_minAngle == 0) && (_maxAngle == 0))
		{
			_desiredEulers.y = FloatExtensions.ClampAngle(_desiredEulers.y, -180, 180);
		}
		else
		{
			_desiredEulers.y = FloatExtensions.ClampAngle(_desiredEulers.y, _minAngle, _maxAngle);
		}

		// The transform goes back to its earlier rotation; only the desired angles are stored here
		// for the aiming to use.
		transform.localEulerAngles = oldRotation;
	}
}
