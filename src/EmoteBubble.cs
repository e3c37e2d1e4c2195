/*
 * Shows an emote image for one networked player when that player sends an emote. Each bubble
 * listens to the static broadcaster event from Awake until OnDestroy. It reacts only to senders
 * who own its PhotonView, and only on other clients, then fades the image in, holds it and fades
 * it out.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class EmoteBubble : UIBaseComponentController
{
    [SerializeField] private PhotonView _photonView;
    [SerializeField] private Image _emoteImage;
    [SerializeField] private float _maxAlpha;
    [SerializeField] private float _displayTime;
    [SerializeField] private float _fadeTime;

    private Coroutine _showEmoteRoutine;

    private void Awake()
    {
        EmoteBroadcaster.EmoteTriggered += TryDisplayEmote;
    }

    private void TryDisplayEmote(EmoticonData emoteData, PhotonPlayer sender)
    {
        if (sender == _photonView.owner && !_photonView.isMine)
        {
            ShowEmote(emoteData);
        }
    }

    private void ShowEmote(EmoticonData emoteData)
    {
        // A new emote cancels the running sequence, so the sprite swaps and the fade starts over
        // instead of overlapping.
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

    private void OnDestroy()
    {
        // The event is static, so without this it would keep calling a destroyed component.
        EmoteBroadcaster.EmoteTriggered -= TryDisplayEmote;
    }

    private void Reset()
    {
        // Unity calls Reset in the editor when the component is added, which fills the view from a
        // parent.
        _photonView = GetComponentInParent<PhotonView>();
    }
}
