/*
 * Drives the player's camera. It picks one of four mode controllers (standard or confined, first
 * or third person), switches between them, and runs missile lock-on plus a mobile-only camera
 * lock. Each physics step, a ray through the screen centre sets the aim point, unless a held lock
 * pins it to the locked collider's bounds centre. Update handles mode toggling, the lock progress
 * display and fading the player's snail when the camera is close; LateUpdate, once a match has
 * started, gains or breaks locks. SetSnail supplies the snail, collider and network controller
 * that fading, self-lock prevention and lock messages depend on.
 */
using UnityEngine;
using Constants;
using System.Collections;
using Utils;
using Snails;

public class CameraStateController : MonoBehaviour
{
    // Serialized
    [SerializeField] private CameraModeController _standardFPSCamera;
    /// <summary>
    /// Only the controller held in CurrentMode is enabled: Init disables all four and then
    /// re-enables the current one, and SwitchMode disables the outgoing one.
    /// </summary>
    [SerializeField] private CameraModeController _confinedFPSCamera;
    [SerializeField] private CameraModeController _standardTPSCamera;
    [SerializeField] private CameraModeController _confinedTPSCamera;
    /// <summary>
    /// GetAimPoint casts its aim ray through the centre of this camera's screen.
    /// </summary>
    [SerializeField] protected Camera _cam;

    // Fire raycast from camera to figure out where the player's shots will go
    [SerializeField] private LayerMask _targetableLayers;

    // Layermask for what can be locked onto
    [SerializeField] private LayerMask _lockableLayers;

    // Layermask for what could interfere with lock
    [SerializeField] private LayerMask _lockIgnoreLayers;

    // Layermask for what can break an existing lock
    [SerializeField] private LayerMask _lockBreakableLayers;

    // Layermask for enemies
    [SerializeField] private LayerMask _enemyLayers;

    // Time it takes to gain a lock on-target
    [SerializeField] private float _lockTime = 2f;

    // Time it takes to break the lock on-target when not visible
    [SerializeField] private float _breakLockTime = 0.25f;

    // Dead cam
    [SerializeField] private DeathCamera _deathCam;

    // Self layer mask
    [SerializeField] private LayerMask _selfLayer;

    // Camera angle
    [SerializeField] private float _defaultAngle = 30f;

    // Camera distance
    [SerializeField] private float _defaultDistance = 8f;

    /// <summary>
    /// Below the max distance the snail fades, and at or below the min it is fully faded;
    /// HandleSnailFade divides by their difference.
    /// </summary>
    [SerializeField] private float _fadeDistanceMax = 2f;
    [SerializeField] private float _fadeDistanceMin = 1f;


    // Private fields
    private float _lastPercentage = 1f;
    /// <summary>
    /// Lets EnsureSetup apply its defaults exactly once, whether Awake, Init or a property setter
    /// reaches it first.
    /// </summary>
    private bool _initialPropertiesSet;

    // State management of aim modes
    private AimModeType _firstPersonAimModeType;
    private AimModeType _thirdPersonAimModeType;
    /// <summary>
    /// These hold whichever controller, standard or confined, is selected for each perspective;
    /// SwitchMode only ever chooses between these two.
    /// </summary>
    private CameraModeController _firstPersonMode;
    private CameraModeController _thirdPersonMode;

    // For snail self-locking prevention
    private Collider _playerCollider;

    // For snail visibility checks/fades
    private SnailController _snail;
    /// <summary>
    /// Lock gains and losses are sent to the target's owner through this controller.
    /// </summary>
    private NetworkedSnailController _networkSnailController;

    // Death cam state
    private bool _deathCamEnabled;

    // Enables/disables setting lock in-game mode (when switching to other scenes)
    private bool _canLock = true;

    // Lock-on data
    private float _lockTimer;
    /// <summary>
    /// The lock timer climbs toward _lockTime while the same target stays under the aim; the break
    /// timer climbs toward _breakLockTime while a held lock is out of sight.
    /// </summary>
    private float _breakLockTimer;
    /// <summary>
    /// This is the candidate being timed; LockedOnTarget is set only once the timer completes.
    /// </summary>
    private Collider _lockingTarget;
    /// <summary>
    /// Set while the lock is being gained, and reused by CheckForBreakLock for its visibility test.
    /// </summary>
    private SnailController _lockingSnail;
    /// <summary>
    /// Seconds without camera input before the mobile camera lock may search for a target.
    /// </summary>
    private readonly float _timeToLockCamera = 0.75f;
	private bool _cameraLockEnabled = true;
    /// <summary>
    /// The snail the mobile camera lock faces; it is separate from the missile lock.
    /// </summary>
    private SnailController _cameraLockedSnail;

    private float _timeSinceLastCameraInput;

    // Enums
    public enum AimMode
    {
        ThirdPerson,
        FirstPerson
    }

    public enum AimModeType
    {
        Standard,
        Confined
    }


    // Public Properties

    // Current State
    public CameraModeController CurrentMode { get; private set; }
    /// <summary>
    /// Third person counts as the default mode, which SwitchMode(true) selects.
    /// </summary>
    private bool _isInDefaultMode { get { return CurrentMode == _thirdPersonMode; } }

    // Lock-On stuff
    public bool CanLock
    {
        get
        {
            return _canLock;
        }
        set
        {
            _canLock = value;
            // Setting CanLock either way drops any held lock, and the unlock is reported only if a
            // lock was held.
            UpdateLockedOnTarget(null);

            // Prevents lock failure if player clicks a lock target during level transition or gets killed while locking
            if (!_canLock)
            {
                _lockingTarget = null;
                _lockTimer = 0;
                // Pushes a zero-progress update to the indicator now, because Update stops calling
                // UpdateLockState while CanLock is false.
                UpdateLockState();
            }
        }
    }

    public Collider LockedOnTarget { get; private set; }
    public bool HasLock { get { return (LockedOnTarget != null); } }
    public float LockProgress { get; private set; }

    // Firing and movement direction stuff
    public AimMode CurrentAimMode { get; private set; }

    /// <summary>
    /// The getter reports only the first-person type, while the setter applies the value to both
    /// perspectives through their own setters.
    /// </summary>
    public AimModeType CurrentAimModeType
    {
        get
        {
            return _firstPersonAimModeType;
        }
        set
        {
            FirstPersonAimModeType = value;
            ThirdPersonAimModeType = value;
        }
    }

    public AimModeType FirstPersonAimModeType
    {
        get
        {
            return _firstPersonAimModeType;
        }
        set
        {
            // Records whether third person was active before the controller is replaced, since
            // replacing it can change CurrentMode.
            bool isDefault = _isInDefaultMode;

            _firstPersonAimModeType = value;
            var oldMode = _firstPersonMode;
            _firstPersonMode = (value == AimModeType.Standard) ? _standardFPSCamera : _confinedFPSCamera;

            // If the outgoing first-person controller was live, its replacement becomes current
            // and Init enables and initialises only that one.
            if (oldMode == CurrentMode)
            {
                CurrentMode = _firstPersonMode;
                Init();
            }

            // When first person was in use, this keeps the new first-person controller current;
            // SwitchMode returns early if the block above already did so.
            if (!isDefault)
            {
                SwitchMode(false);
            }
        }
    }

    public AimModeType ThirdPersonAimModeType
    {
        get
        {
            return _thirdPersonAimModeType;
        }
        set
        {
            bool isDefault = _isInDefaultMode;

            _thirdPersonAimModeType = value;
            var oldMode = _thirdPersonMode;
            _thirdPersonMode = (value == AimModeType.Standard) ? _standardTPSCamera : _confinedTPSCamera;

            // If the outgoing third-person controller was live, its replacement becomes current
            // and is initialised by Init.
            if (oldMode == CurrentMode)
            {
                CurrentMode = _thirdPersonMode;
                Init();
            }

            // When third person was in use, this keeps the new third-person controller current.
            if (isDefault)
            {
                SwitchMode(true);
            }
        }
    }



    // Camera frozen (only used for paused scene)
    public bool CameraFrozen
    {
        // Reads and writes the flag on the current controller; SwitchMode carries it over to a new
        // mode.
        get
        {
            return CurrentMode.CameraFrozen;
        }
        set
        {
            CurrentMode.CameraFrozen = value;
        }
    }

    // Current point on screen the player's shots will hit (so usually enemy or ground at infinite distance)
    public Vector3 AimPoint { get; protected set; }
    /// <summary>
    /// Set from the centre-screen raycast hit even while a lock pins AimPoint.
    /// </summary>
    public Vector3 AltAimPoint { get; private set; }

    // Collider hit by aim raycast, used for lock on reticle
    public Collider AimCollider { get; protected set; }
    public Collider AltAimCollider { get; private set; }

    private void Awake()
    {
        // Runs setup in Awake so CurrentMode and both perspective fields are valid before any
        // setter or SwitchMode call.
        EnsureSetup();
        // The listener keeps the camera lock setting in sync with player prefs and is removed in
        // OnDestroy.
        _cameraLockEnabled = PlayerPrefsManager.GetBool(PlayerPrefConstants.GameSettings.CameraLockToggle.ToString());
        PlayerPrefsManager.AddListener(PlayerPrefConstants.GameSettings.CameraLockToggle.ToString(), OnCameraLockToggleChanged);
    }

    private IEnumerator Start()
    {
        // Init is delayed by one frame after Start begins.
        yield return null;
        Init();
    }

    private void Update()
    {
        // While paused, nothing here runs: no mode toggle, no lock display and no fade.
        if (GameManager.IsPaused) return;

        if (GameManager.AcceptMovementInput)
        {
            HandleToggleMode();
        }

        if (CanLock) UpdateLockState();

        HandleSnailFade();
    }

    // Lock checks are done in LateUpdate once the match has started
    private void LateUpdate()
    {
        // Lock checks wait until a game mode exists and its match has started.
        if (GameManager.IsInstantiated && GameManager.Instance.HasGameMode && GameManager.Instance.GameMode.MatchHasStarted)
        {
            if (CanLock) CheckForLock();
            // The camera lock runs only on iOS and Android players.
            if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
            {
                if (_cameraLockEnabled) ProcessCameraLock();
            }
        }
    }

    // Aim point is updated in fixedupdate
    private void FixedUpdate()
    {
        GetAimPoint();
    }

    private void OnDestroy()
    {
        PlayerPrefsManager.RemoveListener(PlayerPrefConstants.GameSettings.CameraLockToggle.ToString(), OnCameraLockToggleChanged);
        // The death camera object is destroyed along with this component.
        if (_deathCam != null) Destroy(_deathCam.gameObject);
    }

    public void SetSnail(SnailController snail)
    {
        // This collider is excluded from lock rays so the player cannot lock onto itself.
        _playerCollider = snail.MovementCollider;
        _snail = snail;
        _networkSnailController = snail.NetworkedSnail;
        // First-person modes follow the sniper camera position, and third-person modes follow the
        // orbit camera position.
        _standardFPSCamera.SetupSnail(snail, snail.SniperCamPosition);
        _standardTPSCamera.SetupSnail(snail, snail.OrbitCamPosition);
        _confinedFPSCamera.SetupSnail(snail, snail.SniperCamPosition);
        _confinedTPSCamera.SetupSnail(snail, snail.OrbitCamPosition);

        _deathCam.Init(snail);
    }

    // Call this in Start
    public void Init()
    {
        // Setup runs first, so Init is valid even when a property setter calls it before Awake's
        // work is visible.
        EnsureSetup();
        _confinedTPSCamera.enabled = false;
        _confinedFPSCamera.enabled = false;
        _standardTPSCamera.enabled = false;
        _standardFPSCamera.enabled = false;

        CurrentMode.enabled = true;

        CurrentMode.Init(_defaultAngle, _defaultDistance);
    }

    // Can call this anytime, but loading ammo into the missile launcher will always
    // load the missile launcher profile
    public void LoadProfile(WeaponProfile weapon)
    {
        // A null weapon, or one that cannot lock, leaves the previous lock time in place.
        if (weapon != null)
        {
            if (weapon.CanLock)
            {
                _lockTime = weapon.LockTime;
            }
        }
    }

    public void ResetPositionAndRotation()
    {
        CurrentMode.ResetPositionAndRotation(_defaultAngle, _defaultDistance);
    }


    // Private methods
    private void EnsureSetup()
    {
        if (_initialPropertiesSet) return;
        CurrentAimMode = AimMode.ThirdPerson;
        _firstPersonMode = _standardFPSCamera;
        _thirdPersonMode = _standardTPSCamera;
        CurrentMode = _standardTPSCamera;

        // The death camera stays hidden until DeathCam uses it.
        _deathCam.gameObject.SetActive(false);
        _initialPropertiesSet = true;
    }

    private void HandleToggleMode()
    {
        bool toggleMode = SkyVuInput.GetButtonDown(SkyVuInput.Options.Toggle1stPerson);

        if (toggleMode)
        {
            // Toggles the mode: from third person this switches to first person, and from first
            // person back to third.
            SwitchMode(!_isInDefaultMode);
        }
    }

    protected void CheckForLock()
    {
        if (HasLock)
        {
            CheckForBreakLock();
        }
        else
        {
            CheckForLockOn();
        }
    }

    protected void CheckForLockOn()
    {
        // Aims from this transform toward the current AimPoint, which is the centre-screen hit
        // from the last physics step.
        Ray ray = new Ray(transform.position, AimPoint - transform.position);

        // Do Linecast for targetable objects
        RaycastHit hit;
        // Any collider within 500 units outside the ignore layers can block; if the first hit is
        // not lockable, the timer resets.
        if (Physics.Raycast(ray, out hit, 500, ~_lockIgnoreLayers))
        {
            // A hit that is disabled, on a non-lockable layer or the player's own collider resets
            // the timer below.
            if (hit.collider.enabled && _lockableLayers.ContainsLayer(hit.collider.gameObject.layer) && hit.collider != _playerCollider)
            {
                // Moving to a different candidate restarts the timer.
                if (_lockingTarget != hit.collider)
                {
                    _lockTimer = 0;
                }

                _lockingTarget = hit.collider;

                // If the hit has no SnailController, no visibility check is made and the timer
                // runs on the ray hit alone.
                _lockingSnail = _lockingTarget.GetComponentInParent<SnailController>();

                // Can't lock if we don't have LOS
                if (_lockingSnail != null && !SnailIsVisible(_lockingSnail))
                {
                    // The timer is zeroed and then only one frame's delta is added, so progress
                    // cannot build while the snail is hidden.
                    _lockTimer = 0;
                }

                _lockTimer += Time.deltaTime;

                // If lock timer is above lock time
                if (_lockTimer >= _lockTime)
                {
                    // For example, with _lockTime 2 at 60 frames per second, the lock needs about
                    // 120 frames on the same visible target.
                    UpdateLockedOnTarget(hit.collider);
                }
            }
            else
            {
                _lockTimer = 0;
            }
        }
        else
        {
            _lockTimer = 0;
        }
    }

    /// <summary>
    /// Casts lines from the current mode's camera to six points on the snail; the snail is visible
    /// if any line first hits its movement collider.
    /// </summary>
    protected bool SnailIsVisible(SnailController snail)
    {
        if (snail == null) return false;

        SphereCollider targetCollider = snail.MovementCollider;
        // For example, a collider radius of 1 places the points 0.9 from the centre along the
        // snail's local axes.
        float offset = targetCollider.radius * 0.9f; // The player colliders are the entire snail, so being hit by it isn't enough. Go just inside the collider for our checks.

        Vector3[] targetPoints = new Vector3[] 
        {
            snail.transform.position + snail.transform.up * offset,
            snail.transform.position - snail.transform.right * offset,
            snail.transform.position + snail.transform.right * offset,
            snail.transform.position + snail.transform.forward * offset,
            snail.transform.position - snail.transform.forward * offset,
            snail.transform.position - snail.transform.up * offset
        };
        Vector3 sourcePoint = CurrentMode.transform.position;

        foreach (var point in targetPoints)
        {
            Debug.DrawLine(sourcePoint, point, Color.red);

            RaycastHit hit;
            // Only the enemy and lock-breakable layers are tested, so colliders on other layers
            // cannot block the line.
            if (Physics.Linecast(sourcePoint, point, out hit, _enemyLayers | _lockBreakableLayers))
            {
                if (hit.collider == targetCollider)
                {
                    return true;
                }
            }
        }

        return false;
    }

    protected void CheckForBreakLock()
    {
        // Unlock pressed or target collider disabled
        if (SkyVuInput.GetButtonDown(SkyVuInput.Options.Unlock) || !LockedOnTarget.enabled)
        {
            // An unlock press or a disabled target drops the lock and clears every lock timer at
            // once.
            UpdateLockedOnTarget(null);
            _lockingTarget = null;
            _breakLockTimer = 0;
            _lockTimer = 0;
            return;
        }

        // Don't break lock if we have LOS
        if (!SnailIsVisible(_lockingSnail))
        {
            // If the locked collider has no SnailController, _lockingSnail is null and the lock
            // drops once _breakLockTime has passed.
            _breakLockTimer += Time.deltaTime;
            if (_breakLockTimer >= _breakLockTime)
            {
                UpdateLockedOnTarget(null);
                _lockingTarget = null;
                _breakLockTimer = 0;
                _lockTimer = 0;
            }
        } else
        {
            // A single visible frame resets the break countdown.
            _breakLockTimer = 0;
        }
    }

    /// <summary>
    /// The unlock message is sent only when a lock was held; a non-null target sends the lock
    /// message on every call.
    /// </summary>
    private void UpdateLockedOnTarget(Collider newTarget = null)
    {
        // Can/did lock off
        if (LockedOnTarget != null && newTarget == null)
        {
            TrySendLockedOnRPC(LockedOnTarget, false);
        }
        // Lock-on was successful
        else if (newTarget != null)
        {
            TrySendLockedOnRPC(newTarget, true);
        }

        LockedOnTarget = newTarget;
        // The touch unlock button's state follows whether a lock is held.
        UITouchControlsManager.Instance.SetMissileUnlockButtonState(LockedOnTarget != null);
    }

    /// <summary>
    /// Looks for a PhotonView in the target's parents and sends the lock state to its owner;
    /// otherwise it logs an error and sends nothing.
    /// </summary>
    private void TrySendLockedOnRPC(Collider target, bool isLockedOn)
    {
        var photonView = target.GetComponentInParent<PhotonView>();
        if (photonView != null)
        {
            var owner = photonView.owner;
            if (owner != null)
            {
                _networkSnailController.SendLockedOnRPC(owner, isLockedOn);
            }
            else
            {
                Debug.LogError("Error Sending Locked On RPC - Target needs a PhotonPlayer Owner");
            }
        }
        else
        {
            Debug.LogError("Error Sending Locked On RPC - Target needs a PhotonView");
        }
    }

    /// <summary>
    /// For example, with _lockTime 2 and a timer of 0.08, the ratio is 0.04, which is shown as 0.
    /// </summary>
    private void UpdateLockState()
    {
        // Update lock display
        LockProgress = _lockTimer / _lockTime;

        if (LockProgress < 0.05f)
        {
            LockProgress = 0f;
        }

        if (GameModeUIManager.IsInstantiated)
        {
            // The indicator receives the candidate being timed and the camera transform of the
            // current mode.
            GameModeUIManager.Instance.LockIndicator.UpdateLockOnIndicator(LockProgress, HasLock, _lockingTarget, CurrentMode.transform);
        }
    }

    protected virtual void GetAimPoint()
    {
        // Has lock, aim at lock
        if (HasLock)
        {
            // With a lock the aim point is the target's bounds centre, but the raycast below still
            // runs to update AltAimPoint.
            AimPoint = LockedOnTarget.bounds.center;
            DebugExtension.DebugWireSphere(AimPoint, Color.black, .5f);
        }

        // Otherwise, do standard raycast to determine aim point
        RaycastHit hit;
        // This is the screen centre in pixels.
        Vector3 rayOrigin = new Vector3(Screen.width * 0.5f, Screen.height * .5f, 0f);
        Ray ray = _cam.ScreenPointToRay(rayOrigin);
        // If the ray misses, AimPoint and AltAimPoint keep their last values.
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, _targetableLayers))
        {
            AltAimPoint = hit.point;

            // Update new aim point, aim collider
            if (!HasLock)
            {
                AimPoint = hit.point;
            }

            DebugExtension.DebugWireSphere(AimPoint, Color.black, .5f);
        }
    }

    public void SwitchMode(bool toDefaultMode, float transitionDuration = 0f)
    {
        // Mode changes are ignored while the death camera is active.
        if (_deathCamEnabled) return;

        var newMode = toDefaultMode ? _thirdPersonMode : _firstPersonMode;
        if (newMode == CurrentMode) return; // Don't do anything if already the default aim mode
        // The frozen flag moves to the new mode; the old mode is unfrozen before it is disabled.
        var wasFrozen = CurrentMode.CameraFrozen;
        CurrentMode.CameraFrozen = false;
        CurrentMode.enabled = false;
        CurrentMode = newMode;
        CurrentMode.CameraFrozen = wasFrozen;
        CurrentMode.enabled = true;
        CurrentMode.StartTransition(transitionDuration);
        CurrentAimMode = toDefaultMode ? AimMode.ThirdPerson : AimMode.FirstPerson;
    }

    public void DeathCam(System.Action onComplete)
    {
        // The switch must run before _deathCamEnabled is set, because SwitchMode returns early
        // once it is true.
        SwitchMode(true);
        CurrentMode.enabled = false;
        _deathCamEnabled = true;
        // The death camera zooms out from the third-person camera's pose, and onComplete is handed
        // to it.
        _deathCam.ZoomOut(CurrentMode.transform.position, CurrentMode.transform.rotation, onComplete);
        GameManager.AcceptMovementInput = false;
    }

    public void CancelDeathCam(System.Action onComplete)
    {
        // CurrentMode is assigned directly because SwitchMode would return while the death camera
        // is active.
        CurrentMode = _thirdPersonMode;
        ResetPositionAndRotation();

        // The caller's callback runs first; the camera is then re-enabled and movement input
        // restored.
        _deathCam.ZoomIn(CurrentMode, delegate
        {
            onComplete();
            OnDeathCamZoomInComplete();
        });
    }

    private void OnDeathCamZoomInComplete()
    {
        _deathCamEnabled = false;
        CurrentMode.enabled = true;
        GameManager.AcceptMovementInput = true;
    }

    /// <summary>
    /// For example, with min 1 and max 2, a distance of 1.5 gives 0.5, a distance of 0.5 clamps to
    /// 1 and gives 0, and 2 or more gives 1.
    /// </summary>
    private void HandleSnailFade()
    {
        if (_snail == null || _snail.FreezeFade) return;

        float per = 1;
        float dist = Vector3.Distance(_snail.transform.position, CurrentMode.transform.position);

        if (dist < _fadeDistanceMax)
        {
            dist = Mathf.Clamp(dist, _fadeDistanceMin, _fadeDistanceMax);
            per = (dist - _fadeDistanceMin) / (_fadeDistanceMax - _fadeDistanceMin);
        }

        // Fade is called only when the percentage changes.
        if (_lastPercentage != per)
        {
            _lastPercentage = per;
            _snail.Fade(_lastPercentage, false);
        }
    }

    // Camera Locks
	public bool HasCameraLock { get { return _cameraLockedSnail != null; } }

	private void OnCameraLockToggleChanged(bool isOn)
	{
		_cameraLockEnabled = isOn;
		// Only the off case updates the indicator here; ProcessCameraLock refreshes it every frame
		// while the lock is on.
		if (!isOn && GameModeUIManager.IsInstantiated)
		{
			GameModeUIManager.Instance.LockIndicator.CameraLockOnUpdated(false);
		}
	}

    private bool PlayerIsMovingCamera()
    {
        return SkyVuInput.GetAxis(SkyVuInput.Options.CameraHorizontal) != 0 || SkyVuInput.GetAxis(SkyVuInput.Options.CameraVertical) != 0;
    }

    protected void ProcessCameraLock()
    {
        // Any camera input, or first person, drops the camera lock and restarts the 0.75 second
        // idle timer.
        if (PlayerIsMovingCamera() || CurrentAimMode != AimMode.ThirdPerson)
        {
            _cameraLockedSnail = null;
            _timeSinceLastCameraInput = 0;
            if (GameModeUIManager.IsInstantiated)
            {
                GameModeUIManager.Instance.LockIndicator.CameraLockOnUpdated(false);
            }
            return;
        }

        _timeSinceLastCameraInput += Time.deltaTime;

        if (HasCameraLock)
        {
            CheckForCameraBreakLock();
        }
        else if (_timeSinceLastCameraInput > _timeToLockCamera)
        {
            CheckForCameraLockOn();
        }

        if (HasCameraLock)
        {
            // This turns this transform, not the mode controller, toward the locked snail.
            transform.LookAt(_cameraLockedSnail.transform);
        }

        if (GameModeUIManager.IsInstantiated)
        {
            GameModeUIManager.Instance.LockIndicator.CameraLockOnUpdated(HasCameraLock);
        }
    }

	/// <summary>
	/// Uses the same ray as the missile lock, but locks at once with no timer, and only onto a
	/// visible snail.
	/// </summary>
	protected void CheckForCameraLockOn()
	{
		Ray ray = new Ray(transform.position, AimPoint - transform.position);

		// Do Linecast for targetable objects
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 500, ~_lockIgnoreLayers))
		{
			if (hit.collider.enabled && _lockableLayers.ContainsLayer(hit.collider.gameObject.layer) && hit.collider != _playerCollider)
			{
                var snail = hit.collider.GetComponentInParent<SnailController>();
                if (snail != null && SnailIsVisible(snail))
                {
                    _cameraLockedSnail = snail;
                }
			}
		}
	}

    protected void CheckForCameraBreakLock()
    {
        // Break if the snail is no longer visible or is dead
        if (!SnailIsVisible(_cameraLockedSnail) || _cameraLockedSnail.health.IsDead)
        {
            _cameraLockedSnail = null;
        }
    }

}
