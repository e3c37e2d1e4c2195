/*
 * Base for reacting to death. When the sibling Health raises Died, the owning client sends a
 * respawn RPC to all clients, and each of them runs the subclass's RemoteRespawn.
 */
using UnityEngine;

[RequireComponent(typeof(Health))]
public abstract class OnDeathController : Photon.MonoBehaviour {
	protected const string RPC_RESPAWN = "RPCRespawn";
	[SerializeField]
	protected Health _health;

	protected virtual void Start() {
		// Replaces the serialized reference with the Health found on this GameObject.
		_health = GetComponent<Health>();
		_health.Died += OnDeath;
	}

	protected virtual void OnDeath(DamageInfo info) {
		if (photonView.isMine) {
			Respawn();
		}
	}

	protected virtual void Respawn() {
		photonView.RPC(RPC_RESPAWN, PhotonTargets.All);
	}

	[PunRPC]
	protected void RPCRespawn() {
		RemoteRespawn();
	}

	protected abstract void RemoteRespawn();
}
