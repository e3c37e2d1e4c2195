using UnityEngine;

/// <summary>
/// What moves a projectile. The owner's copy (or any copy outside a room) flies itself; after a hit
/// it stops at once, while other copies finish their travel before they stop.
/// </summary>
public abstract class AmmunitionPropulsion : Photon.MonoBehaviour
{
    [SerializeField]
    protected Rigidbody _rigidBody;

    [SerializeField]
    protected GameObject _model;

    protected bool _hasHit;

    public bool IsLocal
    {
        get { return !PhotonNetwork.inRoom || photonView.isMine; }
    }

    public virtual void Init()
    {
        _hasHit = false;
        _model.SetActive(true);
    }

    public virtual void Launch(float force, bool displayTracer)
    {
    }

    public virtual void SetRotationSpeed(float rotationSpeed)
    {
    }

    public void Hit()
    {
        _hasHit = true;
        if (IsLocal)
        {
            _model.SetActive(false);
            StopMotion();
        }
    }

    protected virtual void Update()
    {
        if (_hasHit && !IsLocal && _model.activeSelf)
        {
            CheckForTravelCompletion();
        }
    }

    protected virtual void CheckForTravelCompletion()
    {
        _model.SetActive(false);
        StopMotion();
    }

    protected virtual void StopMotion()
    {
        _rigidBody.velocity = Vector3.zero;
        _rigidBody.isKinematic = true;
    }
}
