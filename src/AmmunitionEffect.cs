using UnityEngine;

/// <summary>
/// What a projectile does where it lands: every copy shows the impact, the owner's copy applies the
/// effect.
/// </summary>
public abstract class AmmunitionEffect : Photon.MonoBehaviour
{
    [SerializeField]
    private GameObject _impactEffect;

    /// <summary>
    /// The crosshairs' accuracy when the shot was fired, 0 to 1.
    /// </summary>
    protected float _accuracy = 1f;

    public float Accuracy
    {
        set { _accuracy = value; }
    }

    public virtual void SetProfile(WeaponProfile profile)
    {
    }

    public void ShowImpact(Vector3 whereIHit)
    {
        _impactEffect.transform.position = whereIHit;
        _impactEffect.SetActive(true);
    }

    public void Impact(Collider whatIHit, Vector3 whereIHit, Vector3 howIHit)
    {
        ShowImpact(whereIHit);
        ApplyEffect(whatIHit, whereIHit, howIHit);
    }

    protected abstract void ApplyEffect(Collider whatIHit, Vector3 whereIHit, Vector3 howIHit);
}
