/*
 * Base for a weapon pivot that turns toward a target rotation and is synced over Photon. On the
 * controlling player's side, a subclass sets _desiredEulers in HandleAiming every frame.
 * FixedUpdate then steps the local rotation toward that target, and IsMoving reports whether the
 * pivot is still outside the dead zone. On other clients, the world rotation is slerped toward the
 * last rotation received from the network.
 */
using UnityEngine;

public abstract class WeaponAimController : MonoBehaviour, IPunObservable {
    [SerializeField]
    protected WeaponAimManager _aimManager;
    [SerializeField]
    protected Transform _launchPoint;
    [SerializeField]
    [Range(-180, 180)]
    protected float _minAngle = -60f;
    [SerializeField]
    [Range(-180, 180)]
    protected float _maxAngle = 15f;
    [SerializeField]
    [Range(0.1f, 10)]
    protected float _rotateSpeed = 5f;
    [SerializeField]
    protected float _deadZone = 5f;
    [SerializeField]
    protected bool _sniperCameraPosition;
    [SerializeField]
    protected bool _ignoreLock;
    protected Quaternion _startingRotation;
    /// <summary>
    /// World rotation received from the network. Awake seeds it with the current rotation, so
    /// remote copies hold still until the first update arrives.
    /// </summary>
    protected Quaternion _correctRotation;
    protected Vector3 _desiredEulers;

    protected BaseWeapon _weapon {
        get { return _aimManager.Weapon; }
    }

    protected LayerMask _targetableLayers {
        get { return _weapon.TargetableLayer; }
    }

    protected bool _isPlayerController {
        get { return _weapon != null && _weapon.IsPlayerControlled; }
    }

    public CameraStateController Cam { get; set; }
    public bool IsMoving { get; private set; }

    public Transform Pivot {
        get { return transform; }
    }

    public float RotateSpeed {
        get { return _rotateSpeed; }
    }

    public bool SniperCameraPosition {
        get { return _sniperCameraPosition; }
    }

    void Awake() {
        _startingRotation = transform.localRotation;
        _correctRotation = transform.rotation;
    }

    void Update() {
        if (_isPlayerController) {
            HandleAiming();
            HandleMovingCheck();
        }
        else {
            LerpToCorrectRotation();
        }
    }

    void FixedUpdate() {
        if (_isPlayerController) {
            HandleRotation();
        }
    }

    #region IPunObservable implementation

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        if (stream.isWriting) {
            stream.SendNext(transform.rotation);
        }
        else {
            // A received value that is not a Quaternion leaves the last rotation in place.
            Quaternion? recieved = stream.ReceiveNext() as Quaternion?;
            if (recieved.HasValue)
                _correctRotation = recieved.Value;
        }
    }

    #endregion

    public virtual void ResetRotation() {
        // Restores the local rotation captured in Awake; _desiredEulers is not changed here.
        transform.localRotation = _startingRotation;
    }

    protected virtual void HandleRotation() {
        Quaternion desiredRotation = Quaternion.Euler(_desiredEulers);
        // _rotateSpeed works as a maximum angle in degrees per physics step; for example, 5 turns
        // the pivot at most 5 degrees per FixedUpdate.
        transform.localRotation = Quaternion.RotateTowards(transform.localRotation, desiredRotation, _rotateSpeed);
    }

    protected virtual void HandleMovingCheck() {
        float remainingAngle = Mathf.Abs(Quaternion.Angle(Quaternion.Euler(_desiredEulers), transform.localRotation));
        IsMoving = remainingAngle > _deadZone;
    }

    protected virtual void LerpToCorrectRotation() {
        // Here the same speed is scaled by frame time and used as a slerp fraction, so remote
        // pivots ease toward the received rotation.
        transform.rotation = Quaternion.Slerp(transform.rotation, _correctRotation, Time.deltaTime * _rotateSpeed);
    }

    protected abstract void HandleAiming();

    public abstract void LoadProfile(WeaponProfile profile);
}
