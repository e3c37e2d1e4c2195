/*
 * Plays a particle system and hands its object to SmartPool.Despawn once the system's main
 * duration has elapsed, restarting that timer on each Play.
 */
using System.Collections;
using UnityEngine;

public class ParticleSystemDespawnOnPlayComplete : MonoBehaviour {

#region Inspector Fields
    // Serialized in inspector
    [SerializeField] private ParticleSystem _particleSystem = null;
#endregion Inspector Fields

#region Other fields
    // No serialize
    private Coroutine _despawnCoroutine = null;
#endregion Other fields

#region Initialization
    /// <summary>
    /// Reset runs in the editor when the component is added or reset, and fills in the first child
    /// particle system.
    /// </summary>
    private void Reset() {
        _particleSystem = GetComponentInChildren<ParticleSystem>();
    }
#endregion Initialization

#region Public interface
    public void Play(){
        if(_particleSystem.isPlaying) {
            _particleSystem.Stop();
        }

        _particleSystem.Play();

        // Cancelling the pending coroutine stops an earlier Play from despawning the object
        // partway through the replay.
        if(_despawnCoroutine != null){
            StopCoroutine(_despawnCoroutine);
        }

        _despawnCoroutine = StartCoroutine(DespawnAfterPlayComplete());
    }
#endregion Public interface

#region Helper functions
    private IEnumerator DespawnAfterPlayComplete() {
        yield return new WaitForSeconds(_particleSystem.main.duration);
        SmartPool.Despawn(gameObject);
    }
#endregion Helper functions
}
