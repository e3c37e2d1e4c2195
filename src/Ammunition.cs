using System.Collections;
using UnityEngine;

/// <summary>
/// A projectile, made by a launch point with the shot's launch data. Its propulsion flies it; the
/// owner's copy finds the impact, applies the effect there and tells the other copies, then
/// removes the projectile after a short while (or after its lifetime when it hits nothing).
/// </summary>
public class Ammunition : Photon.MonoBehaviour
{
    [SerializeField]
    private AmmunitionPropulsion _propulsion;

    [SerializeField]
    private AmmunitionEffect _effect;

    [SerializeField]
    private TracerController _tracerPrefab;

    [SerializeField]
    private float _lifeTime = 10f;

    [SerializeField]
    private float _removeAfterImpactDelay = 1f;

    private TracerController _tracer;
    private bool _hasHit;

    /// <summary>
    /// Set on the prefab by the weapon that loads it; the effect's settings then carry into every
    /// projectile made from it.
    /// </summary>
    public WeaponProfile Profile
    {
        set { _effect.SetProfile(value); }
    }

    private void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        var data = new AmmunitionNetworkData(photonView.instantiationData);
        _effect.Accuracy = data.accuracy;
        _propulsion.SetRotationSpeed(data.rotationSpeed);
        Launch(data.launchForce, data.displayTracer);
    }

    public void Launch(float force, bool displayTracer)
    {
        _propulsion.Init();
        _propulsion.Launch(force, displayTracer);
        if (displayTracer)
        {
            _tracer = Instantiate(_tracerPrefab, transform.position, Quaternion.identity);
        }
        if (_propulsion.IsLocal)
        {
            StartCoroutine(RemoveAfter(_lifeTime));
        }
    }

    private void Update()
    {
        if (_tracer != null && !_hasHit)
        {
            _tracer.AddPosition(transform.position);
        }
    }

    /// <summary>
    /// Triggers and the shooter's own objects are flown through.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        // A snail is struck at its damage section, a trigger; its movement collider is flown
        // through, as the layer collision matrix keeps projectiles off it.
        bool struck = other.isTrigger ? other.GetComponent<DamageableSection>() != null : other.GetComponent<SnailController>() == null;
        if (_hasHit || !_propulsion.IsLocal || !struck)
        {
            return;
        }
        var otherView = other.GetComponentInParent<PhotonView>();
        if (PhotonNetwork.inRoom && otherView != null && otherView.owner == photonView.owner)
        {
            return;
        }

        _hasHit = true;
        Vector3 whereIHit = other.ClosestPoint(transform.position);
        _propulsion.Hit();
        _effect.Impact(other, whereIHit, transform.forward);
        if (PhotonNetwork.inRoom)
        {
            photonView.RPC("ImpactRPC", PhotonTargets.Others, whereIHit);
        }
        StopAllCoroutines();
        StartCoroutine(RemoveAfter(_removeAfterImpactDelay));
    }

    [PunRPC]
    private void ImpactRPC(Vector3 whereIHit)
    {
        _hasHit = true;
        _propulsion.Hit();
        _effect.ShowImpact(whereIHit);
    }

    private IEnumerator RemoveAfter(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.Destroy(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
