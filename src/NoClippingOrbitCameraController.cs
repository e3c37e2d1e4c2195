/*
 * An orbit camera that pulls in toward its pivot when geometry lies between the pivot and the
 * camera. Each zoom update sphere-casts from the boom arm pivot toward the camera on the clipping
 * layers. The cast radius is the snail's movement collider radius minus a small margin. The actual
 * distance then eases toward the smaller of the desired and hit distances. SetupSnail supplies
 * that radius; until it runs, 1.5 is used. DesiredLocalPosition applies the same test from the
 * positioning transform to predict the target pose.
 */
using UnityEngine;

public class NoClippingOrbitCameraController : OrbitCameraController
{
    [SerializeField] private LayerMask _clippingLayers;
    [SerializeField] private LayerMask _playerLayers;
    protected SphereCollider _playerCollider;
    [SerializeField] private float _clippingAdjustmentSpeed = 1f;
    [SerializeField] private float _clippingRadiusAdjustment = 0.1f;
    [SerializeField] [Range(0, 1)] protected float _playerFadePercentage = 0.5f;
    private float _playerRadius = 1.5f;
    public LayerMask ClippingLayers { get { return _clippingLayers; } }
    public float ClippingAdjustmentSpeed { get { return _clippingAdjustmentSpeed; } }

    protected override void LateUpdate()
    {
        base.LateUpdate();

        if (_snail == null)
        {
            return;
        }
    }

    public override void SetupSnail(SnailController snail, Transform positioningTransform)
    {
        base.SetupSnail(snail, positioningTransform);

        _playerCollider = snail.MovementCollider;
        // Replaces the 1.5 default radius with the snail's movement collider radius.
        _playerRadius = _playerCollider.radius;
    }

    protected override void HandleZoomingUpdate()
    {
        //calculate desiredDistance vs clippedDistance
        var clippedDistance = CalculateClippingDistance();
        var targetDistance = Mathf.Min(_desiredDistance, clippedDistance);
        // The step is a fixed 1 unit per frame, not scaled by time. Going from 10 to a clipped 4
        // takes 6 frames.
        _distance = Mathf.MoveTowards(_distance, targetDistance, _clippingAdjustmentSpeed);

        transform.localPosition = new Vector3(0, 0, -_distance);
    }

    public float CalculateClippingDistance()
    {
        if (_snail == null)
        {
            // Infinity means no clipping, so the Min above keeps the desired distance.
            return Mathf.Infinity;
        }

        var cameraPosition = transform.position;
        // The cast runs from the pivot toward the camera's current position, so its direction
        // follows the camera as it orbits.
        var point1 = _boomArmPivot.transform.position;

        Vector3 clippedPosition;

        if (ClippingCheck(point1, cameraPosition, out clippedPosition))
        {
            return Vector3.Distance(clippedPosition, _boomArmPivot.transform.position);
        }

        return Mathf.Infinity;
    }

    private bool ClippingCheck(Vector3 point1, Vector3 point2, out Vector3 clippedPosition)
    {
        // With the default radius of 1.5 and a margin of 0.1, the cast radius is 1.4.
        var r = _playerRadius - _clippingRadiusAdjustment;
        var dir = (point2 - point1).normalized;

        RaycastHit hit;

        if (SphereCastForClippedPosition(out clippedPosition, point1, dir, r, out hit, _desiredDistance, _clippingLayers))
        {
            return true;
        }

        // On a miss the out value is the camera position, but callers ignore it because the method
        // returns false.
        clippedPosition = transform.position;
        return false;
    }

    private bool SphereCastForClippedPosition(out Vector3 clippedPosition, Vector3 origin,
        Vector3 direction, float radius, out RaycastHit hit, float distance, LayerMask layers)
    {
        clippedPosition = Vector3.zero;


        // The cast length is the current desired distance, and the mask is _clippingLayers.
        if (Physics.SphereCast(origin, radius, direction, out hit, _desiredDistance, _clippingLayers))
        {
            // Pulls back one radius from the contact point along the cast direction, so the camera
            // stops short of the surface.
            clippedPosition = hit.point - direction * radius;
            return true;
        }

        return false;

    }

    public override Vector3 DesiredLocalPosition()
    {
        if (_positioningTransform != null)
        {
            // This point lies one desired distance behind the positioning transform, along the
            // pivot's backward direction.
            var positioningTransformForwardWalked = _positioningTransform.position - (_boomArmPivot.transform.forward * _desiredDistance);

            var origin = _positioningTransform.position;

            Vector3 end;
            if (ClippingCheck(origin, positioningTransformForwardWalked, out end))
            {
                // The cast starts at the positioning transform, but the returned distance is
                // measured from the boom arm pivot.
                return new Vector3(0, 0, -Vector3.Distance(end, _boomArmPivot.transform.position));
            }
        }



        // With no hit, or with no positioning transform, the unclipped base pose is used.
        return base.DesiredLocalPosition();
    }
}
