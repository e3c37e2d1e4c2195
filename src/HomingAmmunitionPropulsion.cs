/*
 * Self-accelerating homing projectile. The owner's copy steers each physics step toward the
 * collider that the owner's camera had locked when Init ran, and stops steering once it hits.
 * Remote copies instead ease toward the position and rotation received over Photon. The
 * afterburner particles are tinted with the owning player's team colour.
 */
using UnityEngine;

public class HomingAmmunitionPropulsion : SelfAmmunitionPropulsion, IPunObservable 
{
	[SerializeField]
	protected ParticleSystem _afterburner;

	[SerializeField]
	protected ParticleSystem _afterburnerGlow;

	[SerializeField]
	private float _rotationSpeed = 1;

	/// <summary>
	/// Stays null when there was no lock or on non-owning clients, so the missile flies straight.
	/// </summary>
	private Collider _target;
	private Vector3 _correctPosition = Vector3.zero;
	private Quaternion _correctRotation = Quaternion.identity;

	public override void Init()
	{
		base.Init();
		_afterburner.gameObject.SetActive(true);

		//Get the parameters for targeting
		if (photonView.isMine)
		{
			GetTargetFromOwner();
		}

		//Remote copies start from where they were spawned
		if (!IsLocal)
		{
			// Seeds the sync targets with the spawn pose so remote copies do not move toward the
			// world origin before the first update arrives.
			_correctPosition = transform.position;
			_correctRotation = transform.rotation;
		}

		if (photonView != null)
		{
			SetAfterburnerColor();
		}
	}

	protected override void FixedUpdate()
	{
		if (!IsLocal)
		{
			LerpToCorrectValue();
		}

		if (IsLocal && _target != null && !_hasHit)
		{
			//Calculate into a Quaternion.
			Vector3 _direction = _target.bounds.center - transform.position;
			Quaternion _lookRotation = Quaternion.LookRotation(_direction);

			//Rotate us over time according to speed until we are in the required rotation.
			transform.rotation = Quaternion.RotateTowards(transform.rotation, _lookRotation, _rotationSpeed);
		}

		// Steering runs before the base step moves the projectile along its new forward.
		base.FixedUpdate();
	}

	public override void SetRotationSpeed(float rotationSpeed)
	{
		_rotationSpeed = rotationSpeed;
	}

	protected void GetTargetFromOwner()
	{
		// The lock is read once, so a later change of lock does not retarget the missile.
		_target = IdManager.GetPlayer(photonView.owner).Weapon.AimManager.Cam.LockedOnTarget;
	}

	protected void SetAfterburnerColor()
	{
		var color = IdManager.GetPlayer(photonView.owner).CurrentTeamColor;
		// The particle main module and start colour are copied values, so the changed colour must
		// be assigned back to take effect.
		var main = _afterburner.main;
		var startColor = main.startColor;
		startColor.color = color;
		main.startColor = startColor;

		var mainGlow = _afterburnerGlow.main;
		var startColorGlow = mainGlow.startColor;
		startColorGlow.color = color;
		mainGlow.startColor = startColorGlow;
	}

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			// Write order must match the read order below: position first, then rotation.
			stream.SendNext(transform.position);
			stream.SendNext(transform.rotation);
		}
		else
		{
			_correctPosition = (Vector3)stream.ReceiveNext();
			_correctRotation = (Quaternion)stream.ReceiveNext();
		}
	}

	private void LerpToCorrectValue()
	{
		// Update remote player
		transform.position = Vector3.MoveTowards(transform.position, _correctPosition, 4.5f);
		// Position moves at most 4.5 units per step, and rotation covers half the remaining angle
		// each step.
		transform.rotation = Quaternion.Slerp(transform.rotation, _correctRotation, 0.5f);
	}

	protected override void CheckForTravelCompletion()
	{
		//if we have already travelled down the right distance, turn off the model. we are on our way out
		if (!IsLocal && Vector3.Distance(transform.position, _correctPosition) < 0.1f)
		{
			_model.SetActive(false);
			StopMotion();
		}
	}

	protected override void StopMotion()
	{
		base.StopMotion();
		_afterburner.gameObject.SetActive(false);
	}
}
