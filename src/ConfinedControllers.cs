using UnityEngine;
using Snails;

/// <summary>
/// A third-person camera that turns the snail toward where the camera aims, or toward the locked
/// target. It registers with the crosshairs as an accuracy affector.
/// </summary>
public class ConfinedNoClippingOrbitCameraController : NoClippingOrbitCameraController, IAffectsAccuracy
{
    // Private backing fields
    private Quaternion _desiredRotation;

    // Public Properties
    public bool IsReducing { get; private set; }

    protected override void Start()
    {
        base.Start();

        if (GameModeUIManager.IsInstantiated)
        {
            GameModeUIManager.Instance.Crosshairs.RegisterAccuracyAffector(this);
        }
    }

    private void OnDestroy()
    {
        if (GameModeUIManager.IsInstantiated)
        {
            GameModeUIManager.Instance.Crosshairs.UnregisterAccuracyAffector(this);
        }
    }

    /// <summary>
    /// Desired rotation is worked out after the base camera update, so it uses this frame's camera
    /// pose.
    /// </summary>
    protected override void LateUpdate()
    {
        base.LateUpdate();

        HandleSnailRotationInput();
    }

    private void FixedUpdate()
    {
        HandleSnailRotation();
    }


    // Private Methods
    protected virtual void HandleSnailRotationInput()
    {
        if (_snail == null || !GameManager.AcceptMovementInput)
        {
            return;
        }

        // Get target forward direction
        var forward = transform.forward;

        if (_stateController.LockedOnTarget != null)
        {
            // While a missile lock is held, the snail faces the target instead of the camera
            // direction.
            forward = (_stateController.LockedOnTarget.bounds.center - _positioningTransform.position).normalized;
        }

        // Project forward onto the snail's up plane
        var up = _snail.transform.up;
        // Flattening onto the snail's up plane keeps the snail upright on slopes. A direction
        // parallel to up gives a zero vector here, which keeps the last desired rotation.
        var projectedForward = Vector3.ProjectOnPlane(forward, up).normalized;
        if (projectedForward == Vector3.zero)
        {
            return;
        }

        // Apply rotation to snail
        _desiredRotation = Quaternion.LookRotation(projectedForward, up);
    }

    protected virtual void HandleSnailRotation()
    {
        // The desired rotation is all zero until the first late update sets it.
        if (_snail == null || _snail.Movable.IsReducing || !GameManager.AcceptMovementInput || _desiredRotation.Equals(default(Quaternion)))
        {
            return;
        }

        // Rotate over time
        IsReducing = Quaternion.Angle(_snail.transform.rotation, _desiredRotation) > 10f;
        // Turns at most RotateSpeed degrees per physics step.
        _snail.transform.rotation = Quaternion.RotateTowards(_snail.transform.rotation, _desiredRotation, _snail.Movable.RotateSpeed);
    }
}

/// <summary>
/// First-person version of the confined behaviour. Unlike the orbit camera, its Start does not call
/// a base Start.
/// </summary>
public class ConfinedSniperModeCameraController : SniperModeCameraController, IAffectsAccuracy
{
    // Private backing fields
    private Quaternion _desiredRotation;

    // Public Properties
    public bool IsReducing { get; private set; }

    protected virtual void Start()
    {
        if (GameModeUIManager.IsInstantiated)
        {
            GameModeUIManager.Instance.Crosshairs.RegisterAccuracyAffector(this);
        }
    }

    private void OnDestroy()
    {
        if (GameModeUIManager.IsInstantiated)
        {
            GameModeUIManager.Instance.Crosshairs.UnregisterAccuracyAffector(this);
        }
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();

        HandleSnailRotationInput();
    }

    private void FixedUpdate()
    {
        HandleSnailRotation();
    }


    // Private Methods
    protected virtual void HandleSnailRotationInput()
    {
        if (_snail == null || !GameManager.AcceptMovementInput)
        {
            return;
        }

        // Get target forward direction
        var forward = transform.forward;

        if (_stateController.LockedOnTarget != null)
        {
            forward = (_stateController.LockedOnTarget.bounds.center - _positioningTransform.position).normalized;
        }

        // Project forward onto the snail's up plane
        var up = _snail.transform.up;
        var projectedForward = Vector3.ProjectOnPlane(forward, up).normalized;
        if (projectedForward == Vector3.zero)
        {
            return;
        }

        // Apply rotation to snail
        _desiredRotation = Quaternion.LookRotation(projectedForward, up);
    }

    protected virtual void HandleSnailRotation()
    {
        // The desired rotation is all zero until the first late update sets it.
        if (_snail == null || _snail.Movable.IsReducing || !GameManager.AcceptMovementInput || _desiredRotation.Equals(default(Quaternion)))
        {
            return;
        }

        // Rotate over time
        IsReducing = Quaternion.Angle(_snail.transform.rotation, _desiredRotation) > 10f;
        _snail.transform.rotation = Quaternion.RotateTowards(_snail.transform.rotation, _desiredRotation, _snail.Movable.RotateSpeed);
    }
}
