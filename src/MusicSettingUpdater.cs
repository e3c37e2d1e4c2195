/*
 * Waits until the music broadcaster exists, then subscribes the inherited UpdateVolume to its
 * changes and applies the current value. It unsubscribes on destruction only while the broadcaster
 * is still instantiated.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using Utils;

public class MusicSettingUpdater : AudioSettingUpdater {

    private IEnumerator Start(){
        yield return new WaitUntil(() => MusicSettingBroadcaster.IsInstantiated);
        SetVolume();
    }

    private void OnDestroy() {
        if(MusicSettingBroadcaster.IsInstantiated){
            MusicSettingBroadcaster.Instance.VolumeUpdated -= UpdateVolume;
        }
    }

    private void SetVolume() {
        MusicSettingBroadcaster.Instance.VolumeUpdated += UpdateVolume;
        UpdateVolume(MusicSettingBroadcaster.Instance.Value);
    }
}
