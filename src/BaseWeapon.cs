/*
 * Weapon component that turns fire and reload input into shots for one snail. Init binds it to the
 * snail's network view, camera and game-mode UI, and only the locally controlled copy reads input.
 * Update polls fire, then reload, each frame while movement input is accepted. A shot calls the
 * subclass's FireWeapon and then consumes a round, and an empty magazine starts a timed reload
 * coroutine that ends in FinishReload. Init hands Profile to the camera and crosshairs, so a
 * profile loaded after Init does not reach them.
 */
using UnityEngine;

public abstract class BaseWeapon : MonoBehaviour, IAffectsAccuracy
{
	[SerializeField]
	private CameraStateController.AimModeType _aimModeType;

	[SerializeField]
	protected Ammunition _ammunitionPrefab;

	[SerializeField]
	private bool _canLock = true;

	public enum FireControl
	{
		Primary, Secondary
	}

	//Controls weapon behaviour
	[SerializeField]
	protected LayerMask _targetableLayer;

	[SerializeField]
	protected WeaponAimManager _aimManager;

	[SerializeField]
	protected float _ammoRotationSpeed;

	[SerializeField]
	protected float _launchForce = 100;

	[SerializeField]
	protected AudioSource _fireAudio;

	[SerializeField]
	protected bool _playOwnAudio;

	[SerializeField]
	protected bool _playAudioOnFireHeld;

	[SerializeField]
	protected float _reloadTime = 1;

	[SerializeField]
	protected int _magazineSize = 1;

	[SerializeField]
	protected int _tracerFrequency = 1;

	[SerializeField]
	protected float _lastFireDelay = 0.15f;

	protected int _shotsFired;
	/// <summary>
	/// Starts at 1 to match the default magazine size; LoadProfile and FinishReload refill it to
	/// _magazineSize.
	/// </summary>
	protected int _shotsRemaining = 1;
	protected float _lastFireTime;

	protected UIReloadTimer _reloadTimer;
	protected UIWeaponDisplay _weaponDisplay;

	protected bool _isReloading;
	protected bool _isFiring;

	protected PhotonView photonView;

	//Checks to see if we can fire, for example, primary/secondary have different delays
	protected virtual bool _canFire
	{
		get
		{
			// Uses unscaled real time, so the fire-rate gap ignores time scale. With a delay of
			// 0.15 and a last shot at 10.0s, firing is allowed again only after 10.15s, and never
			// while a reload runs.
			return (_lastFireTime + _lastFireDelay < Time.realtimeSinceStartup && !_isReloading);
		}
	}

	//Every n-th projectile gets a tracer
	protected virtual bool _displayTracer
	{
		get
		{
			// A frequency of 0 turns tracers off. Frequency 3 shows a tracer when _shotsFired is
			// 0, 3, 6 and so on.
			return _tracerFrequency != 0 && _shotsFired % _tracerFrequency == 0;
		}
	}

	public WeaponProfile Profile { get; protected set; }

	public bool IsPlayerControlled { get; protected set; }
	public float LaunchForce { get { return _launchForce; } }
	public LayerMask TargetableLayer { get { return _targetableLayer; } }
	public WeaponAimManager AimManager { get { return _aimManager; } }
	public float ReloadTime { get { return _reloadTime; } }
	public bool CanLock { get { return _canLock; } }
	public bool IsReducing
	{
		get
		{
			// Reported to the crosshairs as an accuracy affector; true while the aim manager is
			// reducing or the last allowed frame fired.
			return _aimManager.IsReducing || _isFiring;
		}
	}

	protected virtual void Start()
	{
		//Send an event so game mode knows that we have been instantiated, just in case it had been initialised already
		SendMessageUpwards("OnWeaponInstantiated", this, SendMessageOptions.DontRequireReceiver);
	}

	protected virtual void Update()
	{
		// Fire and reload input are both ignored while the game manager blocks movement input, but
		// timers and coroutines keep running.
		if (!Snails.GameManager.AcceptMovementInput)
		{
			return;
		}

		HandleFiringInput();
		HandleReloadInput();
	}

	private void OnDestroy()
	{
		// Matches the guarded registration in Init, so nothing is unregistered when the UI
		// singleton does not exist.
		if (Utils.MonoBehaviourSingleton<GameModeUIManager>.IsInstantiated)
		{
			Utils.MonoBehaviourSingleton<GameModeUIManager>.Instance.Crosshairs.UnregisterAccuracyAffector(this);
		}
	}

	private void OnEnable()
	{
		_aimManager.DisableSafety();
	}

	private void OnDisable()
	{
		_aimManager.EnableSafety();
	}

	//Set this weapon up for the given snail
	public virtual void Init(SnailController snail)
	{
		photonView = snail.photonView;
		// Offline every weapon counts as controlled; in a Photon room only the owner's copy does,
		// and remote copies keep their aim manager disabled.
		var controlled = !PhotonNetwork.inRoom || photonView.isMine;
		AimManager.Init(photonView);
		AimManager.enabled = controlled;
		IsPlayerControlled = controlled;
		if (controlled)
		{
			snail.Cam.CurrentAimModeType = _aimModeType;
			snail.Cam.CanLock = _canLock;
			snail.Cam.Init();
			snail.Cam.LoadProfile(Profile);

			// The aim manager needs this camera; HandleFiringInput and subclasses read the aim
			// state through it.
			_aimManager.Cam = snail.Cam;

			if (Utils.MonoBehaviourSingleton<GameModeUIManager>.IsInstantiated)
			{
				_reloadTimer = Utils.MonoBehaviourSingleton<GameModeUIManager>.Instance.ReloadTimer;
				Utils.MonoBehaviourSingleton<GameModeUIManager>.Instance.AimIndicator.Configure(this, snail.Cam);
				Utils.MonoBehaviourSingleton<GameModeUIManager>.Instance.Crosshairs.RegisterAccuracyAffector(this);
				Utils.MonoBehaviourSingleton<GameModeUIManager>.Instance.Crosshairs.SetProfile(Profile);
				_weaponDisplay = Utils.MonoBehaviourSingleton<GameModeUIManager>.Instance.WeaponDisplay;
				_weaponDisplay.MagazineSize = _magazineSize;
				UpdateShotsRemainingDisplay();
			}
		}

		// Launch points are only set up once an ammunition prefab exists; otherwise LoadAmmunition
		// sets them up later.
		if (_ammunitionPrefab != null)
		{
			LoadLaunchPoint();
		}
	}

	public void EnableSafety()
	{
		// Disabling the component stops Update, so no fire or reload input is read until it is
		// enabled again.
		enabled = false;
		_aimManager.EnableSafety();
	}

	public void LoadAmmunition(Ammunition ammunition)
	{
		_ammunitionPrefab = ammunition;
		LoadLaunchPoint();
	}

	public virtual void LoadProfile(WeaponProfile profile)
	{
		Profile = profile;
		_ammunitionPrefab = SkyVuResources.Instance.Load<Ammunition>(Profile.ProjectilePrefabName);
		_ammunitionPrefab.Profile = profile;
		_reloadTime = profile.ReloadTime;
		// Converts shots per second into the minimum gap between shots, for example a FireRate of
		// 4 gives 0.25s. A FireRate of 0 gives an infinite gap, so _canFire never becomes true.
		_lastFireDelay = 1 / profile.FireRate;
		_launchForce = profile.ProjectileSpeed;
		_ammoRotationSpeed = profile.ProjectileRotationSpeed;
		_magazineSize = profile.AmmoCapacity;
		// Loading a profile also refills the magazine.
		_shotsRemaining = _magazineSize;
		_tracerFrequency = profile.TracerFrequency;
		AimManager.LoadProfile(profile);
		_canLock = profile.CanLock;
	}

	public void SetProfile(WeaponProfile profile)
	{
		Profile = profile;
	}

	protected abstract void LoadLaunchPoint();

	protected abstract void FireWeapon();

	public void FinishReload()
	{
		// When a reload is finished early by a direct call, the UI countdown is cancelled so it
		// does not keep running.
		if (_isReloading && _reloadTimer != null)
		{
			_reloadTimer.CancelReload();
		}

		_shotsRemaining = _magazineSize;
		UpdateShotsRemainingDisplay();
		_isReloading = false;
	}

	private void HandleFiringInput()
	{
		if (!IsPlayerControlled)
		{
			return;
		}

		if (!_canFire)
		{
			return;
		}

		// Cleared only on frames where firing is allowed. During the delay after a shot it stays
		// true until the next allowed frame or a reload.
		_isFiring = false;
		if (SkyVuInput.GetButton(SkyVuInput.Options.Fire))
		{
			_isFiring = true;
			FireWeapon();
			ConsumeAmmunition();
			if (_playOwnAudio)
			{
				// Stopping first restarts the clip from the beginning on every shot.
				_fireAudio.Stop();
				_fireAudio.Play();
			}
			_lastFireTime = Time.realtimeSinceStartup;
		}
		else if (_playAudioOnFireHeld && SkyVuInput.GetButtonUp(SkyVuInput.Options.Fire))
		{
			_fireAudio.Stop();
		}
	}

	private void HandleReloadInput()
	{
		if (!IsPlayerControlled)
		{
			return;
		}

		// A full magazine cannot be reloaded.
		if (_shotsRemaining >= _magazineSize)
		{
			return;
		}

		// Stops a second reload coroutine from starting while one is already counting down.
		if (_isReloading)
		{
			return;
		}

		if (SkyVuInput.GetButtonDown(SkyVuInput.Options.Reload))
		{
			StartCoroutine(StartReload());
		}
	}

	protected virtual void ConsumeAmmunition()
	{
		_shotsRemaining--;
		UpdateShotsRemainingDisplay();
		// An empty magazine reloads on its own. This path cannot double-start a reload, because
		// _canFire is false while reloading.
		if (_shotsRemaining <= 0)
		{
			StartCoroutine(StartReload());
		}
	}

	protected virtual System.Collections.IEnumerator StartReload()
	{
		_isFiring = false;
		_isReloading = true;
		if (_reloadTimer != null)
		{
			_reloadTimer.CountdownReload(_reloadTime);
		}
		// Waits in scaled game time, unlike the real-time fire delay in _canFire.
		yield return new WaitForSeconds(_reloadTime);
		FinishReload();
	}

	private void UpdateShotsRemainingDisplay()
	{
		// The display is only set for the controlled weapon when the UI existed at Init.
		if (_weaponDisplay != null)
		{
			_weaponDisplay.ShotsRemaining = _shotsRemaining;
		}
	}
}
