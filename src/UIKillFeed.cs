/*
 * Adds a pooled plate to the kill feed for every PlayerKilled event from the GameManager and
 * rebuilds the feed layout afterwards.
 */
using System.Collections;
using Snails;
using UnityEngine;
using UnityEngine.UI;

using Utils;

public class UIKillFeed : MonoBehaviour
{
    [SerializeField] private RectTransform _layoutTransform;

    private void Awake()
    {
        GameManager.Instance.PlayerKilled += ProcessNewKill;
    }

    private void OnDestroy()
    {
        if (GameManager.IsInstantiated)
        {
            GameManager.Instance.PlayerKilled -= ProcessNewKill;
        }
    }

    private void ProcessNewKill(DamageInfo info)
    {
        // Plates come from the pool under the name KillFeedPlate and despawn themselves when their
        // fade ends.
        var display = SmartPool.Spawn<UIKillFeedPlate>("KillFeedPlate");
        display.Populate(info);

        StartCoroutine(RebuildAfterFrame());
    }

    private IEnumerator RebuildAfterFrame()
    {
        // The rebuild waits until the end of the frame so the newly spawned plate is included.
        yield return new WaitForEndOfFrame();

        LayoutRebuilder.ForceRebuildLayoutImmediate(_layoutTransform);
    }
}
