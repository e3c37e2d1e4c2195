using UnityEngine;

//For basic bombs and projectiles which begin with a specified force but provide no further propulsion 
//and are subject to regular gravity
[RequireComponent(typeof(Rigidbody))]
public class ImpulseAmmunitionPropulsion : AmmunitionPropulsion
{
	public override void Init()
	{
		//We want to start the ammo off at max speed so hitting things at close quarters
		//still produces a hit
		_rigidBody.velocity = transform.forward;
		base.Init();
	}

	public override void Launch(float force, bool displayTracer)
	{
		//Set the linear force along the Z axis
		_rigidBody.AddForce(transform.forward * force, ForceMode.Impulse);
		base.Launch(force, displayTracer);
	}
}
