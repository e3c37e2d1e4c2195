using UnityEngine;
using System.Collections;

public class MissileWeapon : MultiLaunchPointWeapon, IPunObservable
{
	[SerializeField]
	protected Transform _launchers;

	[SerializeField]
	protected float _staggeredLaunchDelay = 0.25f;

	//lerp rate. I know lerp isn't just lerp any more but it's half past four
	[SerializeField]
	protected float _launcherMovementSpeed = 0.005f;

	private Vector3 _closedPosition = new Vector3(0, -0.35f, 0);
	private Vector3 _openPosition = Vector3.zero;
	private Vector3 _desiredPosition;

	//network traits
	private Vector3 _correctLauncherPosition;

	/// <summary>
	/// Missiles fire only while the camera holds a lock.
	/// </summary>
	protected override bool _canFire
	{
		get
		{
			return base._canFire && _aimManager.Cam.HasLock;
		}
	}

	private void Awake()
	{
		// Starts from the scene position so remote copies do not lerp from zero before the first
		// update arrives.
		_correctLauncherPosition = _launchers.localPosition;
	}

	protected override void Update()
	{
		base.Update();

		//lerp in the new values if we aren't local
		if (!IsPlayerControlled)
		{
			LerpLaunchersToCorrectPosition();
		}
	}

	private void FixedUpdate()
	{
		if (IsPlayerControlled)
		{
			UpdateLaucherHeight();
		}
	}

	private void OnDestroy()
	{
		if (photonView != null)
		{
			photonView.ObservedComponents.Remove(this);
		}
	}

	public override void Init(SnailController snail)
	{
		base.Init(snail);
		// Registers with the snail's PhotonView so launcher height is sent; it is removed again on
		// destroy.
		photonView.ObservedComponents.Add(this);
	}

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			stream.SendNext(_launchers.localPosition);
		}
		else if (stream.Count > 0)
		{
			var pos = stream.ReceiveNext() as Vector3?;
			if (pos != null)
			{
				_correctLauncherPosition = pos.Value;
			}
		}
	}

	protected void UpdateLaucherHeight()
	{
		if (_aimManager.Cam == null)
			return;

		// Lock progress from 0 to 1 raises the launchers from closed to open on a smoothstep
		// curve.
		_desiredPosition = Vector3.Lerp(_closedPosition, _openPosition, Mathf.SmoothStep(0, 1, _aimManager.Cam.LockProgress));
		// Moves at most the movement speed per physics step, 0.005 by default.
		_launchers.localPosition = Vector3.MoveTowards(_launchers.localPosition, _desiredPosition, _launcherMovementSpeed);
	}

	protected void LerpLaunchersToCorrectPosition()
	{
		// Remote copies close a share of the gap each frame equal to five times the frame time.
		_launchers.localPosition = Vector3.Lerp(_launchers.localPosition, _correctLauncherPosition, Time.deltaTime * 5f);
	}

	protected override void FireWeapon()
	{
		//Start the coroutine for a staggered launch
		StartCoroutine(StaggeredFireWeapon());
	}

	//this is a bit gross. The LaunchPoint and 'Ammo' know too much about one another here
	protected IEnumerator StaggeredFireWeapon()
	{
		//Make salvo of N missile launches staggered by some time
		for (var i = 0; i < _numPerVolley; i++)
		{
			//Fire a Single Missile);
			LaunchAmmunition();
			//some delay inbetween each salvo;
			yield return new WaitForSeconds(_staggeredLaunchDelay);
		}
	}
}
