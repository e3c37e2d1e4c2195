using UnityEngine;

[RequireComponent(typeof(DamageableController))]
public class RespawnOnDeathController : OnDeathController {
	[SerializeField]
	protected SnailController _snail;
	[SerializeField]
	protected DamageableController _damageable;
	[SerializeField]
	protected float _invincibilityDuration = 2f;

	/// <summary>
	/// Runs on every client when the respawn RPC arrives; this class does no work there.
	/// </summary>
	protected override void RemoteRespawn() {
	}
}
