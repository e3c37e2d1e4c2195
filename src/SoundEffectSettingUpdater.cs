/*
 * Applies the sound-effect volume through the inherited UpdateVolume once the broadcaster exists,
 * then follows its updates.
 */
using System.Collections;
using UnityEngine;

public class SoundEffectSettingUpdater : AudioSettingUpdater
{
	private IEnumerator Start()
	{
		yield return new WaitUntil(() => SoundEffectSettingBroadcaster.IsInstantiated);
		SetVolume();
	}

	private void OnDestroy()
	{
		if (SoundEffectSettingBroadcaster.IsInstantiated)
		{
			SoundEffectSettingBroadcaster.Instance.VolumeUpdated -= UpdateVolume;
		}
	}

	private void SetVolume()
	{
		SoundEffectSettingBroadcaster.Instance.VolumeUpdated += UpdateVolume;
		// Subscribing already invokes UpdateVolume with the current value, so it is applied twice.
		UpdateVolume(SoundEffectSettingBroadcaster.Instance.Value);
	}
}
