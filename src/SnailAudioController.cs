/*
 * Plays one clip at a time on the object's AudioSource. Each Play stops the current sound first,
 * so a null clip just silences it.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SnailAudioController : MonoBehaviour {
	[SerializeField]
	private AudioSource _source;

	/// <summary>
	/// Called by Unity when the component is added or reset in the editor, which fills in the
	/// source.
	/// </summary>
	private void Reset() {
		_source = GetComponent<AudioSource>();
	}

	public void Play(AudioClip clip, bool loop = false) {
		_source.Stop();
		_source.loop = loop;
		if (clip != null) {
			_source.clip = clip;
			_source.Play();
		}
	}
}
