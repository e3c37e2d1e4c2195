using UnityEngine;

/// <summary>
/// One hit on a player: who dealt it to whom, how much, by what, and whether it killed.
/// </summary>
public class DamageInfo
{
    public PhotonPlayer Attacker { get; set; }

    public PhotonPlayer Victim { get; set; }

    public float DamageAmount { get; set; }

    public Enums.DamageType TypeOfDamage { get; set; }

    /// <summary>
    /// The game item id of the weapon that dealt the damage, or empty when unknown.
    /// </summary>
    public string DamagingGameItemLabel { get; set; }

    public bool IsKillingBlow { get; set; }

    public Vector3 Position { get; set; }
}
