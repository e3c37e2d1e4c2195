using UnityEngine;

/// <summary>
/// Keeps a snail on the surface under it, be it floor, slope or wall: it finds the surface below
/// the snail's own up, pulls the snail toward it with the constant force and turns the snail's up
/// toward the surface's normal, keeping its heading.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class StickyMovableController : MonoBehaviour
{
    [SerializeField] private Rigidbody _rigidbody;
    [SerializeField] private ConstantForce _constantForce;
    [SerializeField] private SphereCollider _collider;
    [SerializeField] private LayerMask _surfaceLayers;
    [SerializeField] private float _stickForce = 1f;
    [SerializeField] private float _groundedDistance = 0.2f;
    [SerializeField] private float _normalTurnSpeed = 10f;

    public Vector3 SurfaceNormal { get; private set; } = Vector3.up;
    public Vector3 MyNormal { get; private set; } = Vector3.up;
    public bool IsGrounded { get; private set; }

    private void FixedUpdate()
    {
        RaycastHit hit;
        Vector3 centre = transform.TransformPoint(_collider.center);
        IsGrounded = Physics.Raycast(centre, -MyNormal, out hit, _collider.radius + _groundedDistance, _surfaceLayers);
        SurfaceNormal = IsGrounded ? hit.normal : Vector3.up;
        MyNormal = Vector3.Lerp(MyNormal, SurfaceNormal, _normalTurnSpeed * Time.fixedDeltaTime).normalized;

        _constantForce.force = -MyNormal * _stickForce * _rigidbody.mass;
        transform.rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(transform.forward, MyNormal), MyNormal);
    }

    public void Enable()
    {
        enabled = true;
    }

    public void Disable()
    {
        enabled = false;
        IsGrounded = false;
    }
}
