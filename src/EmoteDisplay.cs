using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an emote's sprite on a plate: fades in, holds, then fades out; a new emote starts over.
/// </summary>
public class EmoteDisplay : UIBaseComponentController
{
    [SerializeField] private Image _emoteImage;
    [SerializeField] private float _maxAlpha = 1f;
    [SerializeField] private float _displayTime = 2f;
    [SerializeField] private float _fadeTime = .3f;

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
        yield return StartCoroutine(FadeTo(_maxAlpha, _fadeTime));
        yield return new WaitForSeconds(_displayTime);
        yield return StartCoroutine(FadeTo(0, _fadeTime));
        _showEmoteRoutine = null;
    }
}
