/*
 * Trigger that calls ForceKill on any entering collider whose own GameObject has a Health.
 * ForceKill acts only on the owning client.
 */
using UnityEngine;

public class OOBKillCollider : MonoBehaviour {
	private void OnTriggerEnter(Collider other) {
		var health = other.GetComponent<Health>();
		if (health != null) {
			health.ForceKill();
		}
	}
}
