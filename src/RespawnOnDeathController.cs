using System.Collections;
using System.Linq;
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
	/// Runs on every client when the respawn RPC arrives. The owner's snail loses its controls
	/// while its camera zooms out; it is then moved to a spawn point of its team, and once the
	/// camera has zoomed back in it gets full health and its controls. Every copy stays
	/// invincible for a while from the moment it is alive again.
	/// </summary>
	protected override void RemoteRespawn() {
		StartCoroutine(RespawnRoutine());
	}

	private IEnumerator RespawnRoutine() {
		if (photonView.isMine) {
			_snail.DisableControls();
			bool zoomed = false;
			if (_snail.Cam != null) {
				_snail.Cam.DeathCam(() => zoomed = true);
				yield return new WaitUntil(() => zoomed);
			}
			MoveToSpawnPoint();
			if (_snail.Cam != null) {
				zoomed = false;
				_snail.Cam.CancelDeathCam(() => zoomed = true);
				yield return new WaitUntil(() => zoomed);
			}
			_health.ResetHealth();
			_snail.EnableControls();
		}
		while (_health.IsDead) {
			yield return null;
		}
		_damageable.enabled = false;
		yield return new WaitForSeconds(_invincibilityDuration);
		_damageable.enabled = true;
	}

	/// <summary>
	/// A random spawn point of the owner's team; with none in the level the snail stays where it is.
	/// </summary>
	private void MoveToSpawnPoint() {
		var spawns = FindObjectsOfType<TeamSpawn>().Where(spawn => (int)spawn.Team == photonView.owner.TeamId()).ToArray();
		if (spawns.Length > 0) {
			Transform spawnPoint = spawns[Random.Range(0, spawns.Length)].transform;
			transform.position = spawnPoint.position;
			transform.rotation = spawnPoint.rotation;
			_snail.Movable.RigidBody.velocity = Vector3.zero;
		}
	}
}
