/*
 * Moves the projectile by its transform each physics step, accelerating toward the launch force as
 * its top speed. Only the local copy that has not yet hit moves.
 */
using UnityEngine;

//Projectiles that accellerate to their desired speed, used for cannons, homing missiles, etc.
public class SelfAmmunitionPropulsion : AmmunitionPropulsion 
{
	[SerializeField]
	private float _desiredSpeed = 1;
	[SerializeField]
	private float _speed = 1;
	[SerializeField]
	private float _accelleration = 40;

	public override void Launch(float force, bool displayTracer)
	{
		_desiredSpeed = force;
		base.Launch(force, displayTracer);
	}

	protected virtual void FixedUpdate()
	{
		if (!IsLocal || _hasHit)
			return;

		// With acceleration 40 and a 0.02 step, speed rises by 0.8 per step until the clamp holds
		// it at the launch force.
		_speed = _speed + _accelleration * Time.fixedDeltaTime;
		_speed = Mathf.Clamp(_speed, 0, _desiredSpeed);
		transform.position += transform.forward * _speed * Time.fixedDeltaTime;
	}
}
