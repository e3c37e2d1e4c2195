/*
 * Keeps a child object's local offset from the snail out of geometry, and only for the locally
 * owned snail. FixedUpdate sphere-casts from the snail toward the starting offset. On a hit it
 * shortens the target offset so it stops one radius before the hit. Update moves the local
 * position toward that target by at most one unit per frame.
 */
using UnityEngine;

public class OrbitCameraPositionPhysicsRespecter : MonoBehaviour
{
    [SerializeField] protected SnailController _snail;

    [SerializeField] private LayerMask _clippingLayers;

    private Vector3 _offsetFromSnail;
    private float _distanceFromSnail;
    private Vector3 _desiredPosition;
    private float _radius;

    private void Start()
    {
        if(!_snail.IsMineCached)
        {
            // Destroy takes effect at the end of the frame, so the rest of Start still runs.
            Destroy(this);
        }

        // The cast radius is 0.1 smaller than the snail's movement collider.
        _radius = _snail.MovementCollider.radius - 0.1f;

        _offsetFromSnail = transform.localPosition;
        _distanceFromSnail = transform.localPosition.magnitude;

        _desiredPosition = transform.localPosition;
    }

    private void FixedUpdate()
    {
        var origin = _snail.transform.position;
        var endPoint = _snail.transform.TransformPoint(_offsetFromSnail);

        var dir = (endPoint - origin).normalized;
        var ray = new Ray(origin, dir);
        RaycastHit hit;

        if (Physics.SphereCast(ray, _radius, out hit, _distanceFromSnail, _clippingLayers))
        {
            // A hit 6 units away with radius 1.4 gives an offset of 4.6 in the original offset's
            // direction.
            var d = Vector3.Distance(origin, hit.point) - _radius;
            _desiredPosition = _offsetFromSnail.normalized * d;
        }
        else
        {
            _desiredPosition = _offsetFromSnail;
        }
    }

    private void Update()
    {
        transform.localPosition = Vector3.MoveTowards(transform.localPosition, _desiredPosition, 1f);
    }
}
