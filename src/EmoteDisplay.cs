using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an emote on a player's plate: fades it in, holds it, then fades it out. A new emote
/// restarts the sequence.
/// </summary>
public class EmoteDisplay : UIBaseComponentController
{
    [SerializeField] private Image _emoteImage;
    [SerializeField] private float _displayTime = 2f;
    [SerializeField] private float _fadeTime = 0.2f;

    private Coroutine _showEmoteRoutine;

    public void DisplayEmote(EmoticonData emoteData)
    {
        if (_showEmoteRoutine != null)
        {
            StopCoroutine(_showEmoteRoutine);
        }
        _emoteImage.sprite = emoteData.sprite;
        _showEmoteRoutine = StartCoroutine(ShowEmoteRoutine());
    }

    private IEnumerator ShowEmoteRoutine()
    {
        yield return StartCoroutine(FadeTo(1f, _fadeTime));
        yield return new WaitForSeconds(_displayTime);
        yield return StartCoroutine(FadeTo(0f, _fadeTime));
        _showEmoteRoutine = null;
    }
}
