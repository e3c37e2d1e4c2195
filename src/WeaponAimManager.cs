/*
 * Coordinates a weapon's optional horizontal and vertical aim pivots. It passes the camera,
 * profile, enabled state and reset calls on to whichever pivots exist. It registers them with a
 * PhotonView so their rotations are synced, and OnDestroy undoes that registration. It reports
 * IsReducing while either pivot is still turning. It also computes an aim point from a trajectory
 * cast along the primary pivot, and can parent a transform onto a pivot.
 */
using UnityEngine;

public class WeaponAimManager : MonoBehaviour, IAffectsAccuracy {
    [SerializeField]
    protected BaseWeapon _weapon;
    [SerializeField]
    HorizontalAimController _horizontalPivot;
    [SerializeField]
    VerticalAimController _verticalPivot;

    [SerializeField]
    protected Transform _primaryAimPivot;

    protected PhotonView photonView;
    protected CameraStateController _camera;

    [SerializeField]
    protected float _accuracyFallOffRate = .1f;

    protected LayerMask _targetableLayers {
        get { return _weapon.TargetableLayer; }
    }

    public CameraStateController Cam {
        get { return _camera; }
        // Also hands the camera to each pivot; without one, VerticalAimController skips aiming.
        set {
            _camera = value;
            if (_horizontalPivot != null) {
                _horizontalPivot.Cam = value;
            }
            if (_verticalPivot != null) {
                _verticalPivot.Cam = value;
            }
        }
    }

    public WeaponAimController HorizontalPivot { get { return _horizontalPivot; } }
    public WeaponAimController VerticalPivot { get { return _verticalPivot; } }
    public BaseWeapon Weapon { get { return _weapon; } }
    public Vector3 AimPoint {
        get { return CalculateAimPoint(); }
    }

    public bool HasHorizontalPivot {
        get { return _horizontalPivot != null; }
    }

    public bool HasVerticalPivot {
        get { return _verticalPivot != null; }
    }

    public bool IsReducing { get; private set; }

    void Awake() {
        // Starts disabled, the same state EnableSafety leaves it in, so IsReducing is not updated
        // until DisableSafety runs.
        enabled = false;
        IsReducing = false;
    }

    void Update() {
        HandleMovingCheck();
    }

    void OnDestroy() {
        if (photonView != null) {
            // Undoes Init's registration, so the PhotonView no longer observes these pivots.
            photonView.ObservedComponents.Remove(_horizontalPivot);
            photonView.ObservedComponents.Remove(_verticalPivot);
        }
    }

    public void Init(PhotonView photonView) {
        this.photonView = photonView;
        if (_horizontalPivot != null) {
            photonView.ObservedComponents.Add(_horizontalPivot);
        }
        if (_verticalPivot != null) {
            photonView.ObservedComponents.Add(_verticalPivot);
        }
    }

    public void EnableSafety() {
        // Disabling the manager and both pivots stops their Update and FixedUpdate, so aiming and
        // turning halt.
        enabled = false;
        if (_horizontalPivot != null) {
            _horizontalPivot.enabled = false;
        }
        if (_verticalPivot != null) {
            _verticalPivot.enabled = false;
        }
    }

    public void DisableSafety() {
        enabled = true;
        if (_horizontalPivot != null) {
            _horizontalPivot.enabled = true;
        }
        if (_verticalPivot != null) {
            _verticalPivot.enabled = true;
        }
    }

    public void ResetRotation() {
        if (_horizontalPivot != null) {
            _horizontalPivot.ResetRotation();
        }
        if (_verticalPivot != null) {
            _verticalPivot.ResetRotation();
        }
    }

    void HandleMovingCheck() {
        // True while either existing pivot is farther from its target than its dead zone.
        IsReducing = (HasHorizontalPivot && _horizontalPivot.IsMoving) || (HasVerticalPivot && _verticalPivot.IsMoving);
    }

    /// <summary>
    /// The horizontal pivot wins if both want the sniper camera. With worldPositionStays true,
    /// toPosition keeps its world rotation and is placed at offset from the pivot.
    /// </summary>
    public void PositionOnPivot(Transform toPosition, Vector3 offset) {
        // Falls back to the manager's own transform when neither pivot asks for the sniper
        // position.
        Transform parent = transform;
        if (HasHorizontalPivot && _horizontalPivot.SniperCameraPosition) {
            parent = _horizontalPivot.transform;
        }
        else if (HasVerticalPivot && _verticalPivot.SniperCameraPosition) {
            parent = _verticalPivot.transform;
        }

        toPosition.SetParent(parent, true);
        // The offset is in the chosen parent's local space; for example, (0,1,-2) sits one unit
        // above and two units behind it.
        toPosition.localPosition = offset;
    }

    public void LoadProfile(WeaponProfile profile) {
        if (HasHorizontalPivot) {
            _horizontalPivot.LoadProfile(profile);
        }
        if (HasVerticalPivot) {
            _verticalPivot.LoadProfile(profile);
        }
    }

    /// <summary>
    /// Tries three sources in order. First is the point where the launch trajectory from the
    /// primary pivot hits a targetable layer. If there is no hit and no camera, it uses one unit
    /// ahead of this transform. Otherwise it uses the camera's aim point.
    /// </summary>
    Vector3 CalculateAimPoint() {
        var launchPoint = _primaryAimPivot.position;
        // The initial velocity is the pivot's forward direction scaled by LaunchForce; for
        // example, a force of 20 gives a speed of 20 along forward.
        var launchVelocity = _primaryAimPivot.forward * _weapon.LaunchForce;
        RaycastHit hitInfo;
        if (Utils.PhysicsUtils.TrajectoryCast(launchPoint, launchVelocity, out hitInfo, _targetableLayers)) {
            return hitInfo.point;
        }

        if (_camera == null) {
            return transform.position + transform.forward;
        }

        return Cam.AimPoint;
    }
}
