using UnityEngine;

/// <summary>
/// One hit zone of a damageable object, with its own armour; hits go to the controller above it.
/// </summary>
public class DamageableSection : MonoBehaviour
{
    [SerializeField]
    private Collider _sectionCollider;

    [SerializeField]
    [Range(0f, 1f)]
    private float _damageReduction;

    public Collider SectionCollider
    {
        get { return _sectionCollider; }
    }

    public void AdjustDamageForArmor(ref float damage)
    {
        damage *= 1f - _damageReduction;
    }

    public void TakeDamage(float damage, PhotonPlayer damager, Vector3 hitPoint)
    {
        GetComponentInParent<DamageableController>().TakeDamage(damage, damager, hitPoint);
    }
}
