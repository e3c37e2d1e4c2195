using UnityEngine;

/// <summary>
/// Adds no members, so it behaves exactly as DamageableController.
/// </summary>
public class RespawningDamageableController : DamageableController {
}
