/*
 * Drives a snail's ground movement, turning and jumping from player input, and reports through
 * IsReducing whether that motion should lower accuracy. Update reads input each frame into the
 * shared _speed and _turningSpeed values and handles jumps, and FixedUpdate applies those values
 * to the transform. Both do nothing while GameManager.AcceptMovementInput is false. Grounding and
 * normals are read live from the StickyMovableController, so forward speed is only updated and
 * applied while it reports ground contact. LoadProfile can overwrite most tuning fields from a
 * weapon profile.
 */
using UnityEngine;
using Snails;

#pragma warning disable 0108

[RequireComponent(typeof(SnailController))]
public class MovableController : MonoBehaviour, IAffectsAccuracy {

#region Variables
    #region Gets/Sets

    // *** Gets/Sets ***
    public float MaxSpeed {
        get {
            return this._maxSpeed;
        }
    }

	/// <summary>
	/// Gets the RotateSpeed of the snail.
	/// </summary>
	/// <value>The RotateSpeed.</value>
	public float RotateSpeed {
		get {
			return this._rotateSpeed;
		}
	}

	/// <summary>
	/// Gets the RigidBody of the snail.
	/// </summary>
	/// <value>The RigidBody.</value>
	public Rigidbody RigidBody {
		get {
			return this._rigidbody;
		}
	}

    /// <summary>
    /// Gets whether or not this snail is reducing their accuracy.
    /// </summary>
    public bool IsReducing {
        get;
        private set;
    }

    // *** Hidden properties relying on other class stats ***
    protected Vector3 _surfaceNormal {
        // These three properties forward to _stickyMovement on every read, so they reflect its
        // latest state rather than a cached copy.
        get {
            return _stickyMovement.SurfaceNormal;
        }
    }

    protected bool _isGrounded {
        get {
            return _stickyMovement.IsGrounded;
        }
    }

    private Vector3 _myNormal {
        get {
            return _stickyMovement.MyNormal;
        }
    }

    #endregion Gets/Sets
    #region Serialized

    // *** Serialized Inspector fields ***
    [SerializeField] [Range(0.1f, 30f)] [Tooltip("How fast the snail moves horizontally (in meters/second)")]
    protected float _maxSpeed = 1.0f;
    [SerializeField] [Range(0.1f, 100f)] [Tooltip("How fast the snail gets to max speed")]
    protected float _acceleration = 10.0f;
    [SerializeField] [Range(0.1f, 100f)] [Tooltip("How fast the snail stops")]
    protected float _deceleration = 10.0f;
    [SerializeField] [Range(0.1f, 100f)] [Tooltip("How fast the snail gets to max turn speed")]
    protected float _turnAcceleration = 10.0f;
    [SerializeField] [Range(0.1f, 100f)] [Tooltip("How fast the snail stops turning")]
    protected float _turnDeceleration = 10.0f;
    [SerializeField] [Range(0.1f, 5f)] [Tooltip("How fast the snail can spin in place (in degrees/second)")]
    protected float _rotateSpeed = 2.0f;
    [Tooltip("The sound played when the snail jumps")]
    [SerializeField] private AudioClip[] _jumpSounds;
    [SerializeField] [Range(0.1f, 5f)] [Tooltip("How high the snail can jump")]
    protected float _jumpStrength = 40.0f;

    [Range(1f, 180f)]
    [Tooltip("The threshold of the angle between the desired normal and the current normal " +
             "before rotation overrides traversal.")]
    [SerializeField] private float _rotationOverrideRange = 10.0f;

    [SerializeField] private SnailAudioController _snailAudio;
    [SerializeField] private Animator _animator;
    [SerializeField] private Rigidbody _rigidbody;
    [SerializeField] private StickyMovableController _stickyMovement;
    [SerializeField] private ConstantForce _constantForce;

    #endregion Serialized
    #region Fields

    // *** Protected fields ***
    protected float _speed;
	/// <summary>
	/// Signed turn step in degrees that Turn applies once per physics step; a negative value turns
	/// the other way.
	/// </summary>
	protected float _turningSpeed;

    // *** Private fields ***
    private bool _wasGrounded = false;
    private float _angle;
    /// <summary>
    /// Minimum seconds between jumps; after each jump _nextValidJumpTime holds Time.time plus this.
    /// </summary>
    private float _timeBetweenJumps = 0.1f;
    private float _nextValidJumpTime = 0.0f;

#endregion Fields
#endregion Variables

#region Monobehavior Functions
    // Update is called once per frame
    void Update () {
        if(!GameManager.AcceptMovementInput) {
            return;
        }

		// The jump runs before the speed update, so its impulse uses the previous frame's _speed.
		HandleJump();
        // Speed only changes while grounded, so a snail keeps its last _speed through the air and
        // resumes with it on landing.
        if(_isGrounded) {
            HandleForwardBackwardMovement();
        }
        HandleTurning();
        HandleAccuracyChange();
    }

    private void FixedUpdate() {
        if(!GameManager.AcceptMovementInput) {
            return;
        }

        if(_isGrounded) {
            Move();
        }
        Turn();
    }

    private void OnDestroy() {
        if(GameModeUIManager.IsInstantiated) {
            GameModeUIManager.Instance.Crosshairs.UnregisterAccuracyAffector(this);
        }
    }

    private void OnEnable() {
        _speed = 0.0f;
        _turningSpeed = 0.0f;
        // Clearing _wasGrounded makes the first grounded frame after enabling count as a landing,
        // which zeroes the rigidbody velocity in HandleJump.
        _wasGrounded = false;
    }
#endregion Monobehavior Functions

#region Load Profile
    /// <summary>
    /// Copies tuning from the profile's MovableSettings; turn acceleration and turn deceleration
    /// keep their inspector values.
    /// </summary>
    public void LoadProfile(WeaponProfile profile) {
        MovableData snailData = profile.MovableSettings;

        _maxSpeed = snailData.MaxSpeed;
        _acceleration = snailData.Acceleration;
        _deceleration = snailData.Deceleration;
        _rotateSpeed = snailData.RotateSpeed;
        _jumpStrength = snailData.JumpStrength;
        _rotationOverrideRange = snailData.RotationOverrideRange;
    }
#endregion Load Profile

#region Movement Handlers
    private void HandleForwardBackwardMovement() {
        float vertAxis = SkyVuInput.GetAxis(SkyVuInput.Options.Vertical);

        // Acceleration/deceleration processing
        if(vertAxis == 0) {
            // With no input, speed moves toward zero by one step and snaps to zero once within a
            // step. For example, deceleration 10 at 0.02 s gives a step of 0.2, so a speed of 0.15
            // becomes 0 instead of overshooting to -0.05.
            float deceleration = _deceleration * Time.deltaTime;
            if(_speed > deceleration) {
                _speed -= deceleration;
            } else if(_speed < -deceleration) {
                _speed += deceleration;
            } else {
                _speed = 0;
            }
        } else {
            float axisSign = Mathf.Sign(vertAxis);
            float speedCap = _maxSpeed * axisSign;

            // A full acceleration step is added in the input's direction whatever the axis
            // magnitude. The Min/Max only caps the side being pushed toward, so reversing from -1
            // toward a cap of +1 still climbs one step per frame.
            _speed += _acceleration * axisSign * Time.deltaTime;

            if(axisSign > 0) {
                _speed = Mathf.Min(_speed, speedCap);
            } else {
                _speed = Mathf.Max(_speed, speedCap);
            }
        }

        // Cap movement to max possible
        _speed = Mathf.Clamp(_speed, -_maxSpeed, _maxSpeed);
    }

    private void Move() {
        _animator.SetBool("IsMoving", _speed != 0.0f);

        // Get angle difference
        _angle = Vector3.Angle(_myNormal, _surfaceNormal);

        // An angle at or above _rotationOverrideRange means the snail's normal still has to turn
        // toward the surface, so movement pauses and rigidbody velocity is cleared until they
        // align. Otherwise position is written directly, scaled by fixedDeltaTime.
        if(_angle < _rotationOverrideRange) {
            _animator.SetFloat("Speed", _speed);

            // Move forward/backwards
            transform.position += transform.forward * _speed * Time.fixedDeltaTime;
        } else {
            _animator.SetFloat("Speed", 0.0f);
            _rigidbody.velocity = Vector3.zero;
        }
    }

    private void HandleTurning() {
        float horAxis = SkyVuInput.GetAxis(SkyVuInput.Options.Horizontal);

        if(horAxis == 0) {
            float turnDeceleration = _turnDeceleration * Time.deltaTime;
            if(_turningSpeed > turnDeceleration) {
                _turningSpeed -= turnDeceleration;
            } else if(_turningSpeed < -turnDeceleration) {
                _turningSpeed += turnDeceleration;
            } else {
                _turningSpeed = 0;
            }
        } else {
            float axisSign = Mathf.Sign(horAxis);
            // The cap scales with the axis value rather than its sign. With _rotateSpeed 2, an
            // axis of 0.5 caps turning at 1.
            float speedCap = _rotateSpeed * horAxis;

            _turningSpeed += _turnAcceleration * axisSign * Time.deltaTime;

            if(axisSign > 0) {
                _turningSpeed = Mathf.Min(_turningSpeed, speedCap);
            } else {
                _turningSpeed = Mathf.Max(_turningSpeed, speedCap);
            }
        }

        // Make sure we don't exceed the cap
        _turningSpeed = Mathf.Clamp(_turningSpeed, -_rotateSpeed, _rotateSpeed);
    }

    private void Turn() {
        // The target faces the snail's right. RotateTowards moves at most _turningSpeed degrees
        // toward it per call, with no time scaling, and a negative step rotates away from it.
        Quaternion targetRotation = Quaternion.LookRotation(transform.right, transform.up);
        transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, _turningSpeed);
    }

    private void HandleAccuracyChange() {
        // Any forward speed, any turning, or being airborne counts as reducing accuracy.
        IsReducing = Mathf.Abs(_speed) > 0.0f || _turningSpeed != 0.0f || !_isGrounded;
    }

	// Handles the jumping state
	void HandleJump () {
        // A grounded frame after an airborne one is a landing, so leftover velocity from the fall
        // is cleared.
        if (!_wasGrounded && _isGrounded)
        {
            _rigidbody.velocity = Vector3.zero;
        }

        // Check if the jump button is pressed, and reset to initial state
        if (_isGrounded == true && SkyVuInput.GetButtonDown(SkyVuInput.Options.Jump) && Time.time > _nextValidJumpTime) {
            _snailAudio.Play(_jumpSounds[UnityEngine.Random.Range(0, _jumpSounds.Length)], false);

            // The jump blends forward motion, scaled by the speed fraction, with the opposite of
            // the constant force. With _maxSpeed 1, _speed 0.5 and a force of magnitude 10,
            // forward contributes 5 and the away-from-force part 10, and the sum times
            // _jumpStrength is applied as an impulse. Standing still gives a jump straight away
            // from the force.
            float normalizedSpeed = _speed / _maxSpeed;

            float baseForce = this._constantForce.force.magnitude;
            // Ignore gravity while calculating
            Vector3 jumpDirection = (transform.forward * normalizedSpeed * baseForce) - this._constantForce.force;

            // Reset to base state
            _rigidbody.velocity = Vector3.zero;

            // Velocity is cleared first, so the impulse alone sets the jump's motion.
            _rigidbody.AddForce(jumpDirection * _jumpStrength, ForceMode.Impulse);
            _nextValidJumpTime = Time.time + _timeBetweenJumps;
        }

        // Stored last so the next frame's landing check compares against this frame's grounding.
        _wasGrounded = _isGrounded;
    }
#endregion Movement Handlers   
}
