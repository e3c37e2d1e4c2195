/*
 * Shows a fading bubble above one networked player, holding either an emote sprite or that
 * player's latest public chat line. It listens to the global emote and public-message events from
 * Awake until OnDestroy and ignores anything not sent by the owner of its PhotonView. Both display
 * paths switch which container is visible, fill it, and hand off to one shared coroutine. That
 * coroutine rebuilds the layout, fades in to the configured alpha, holds, and fades out. A new
 * display that arrives during the sequence stops the running one and starts over.
 */
using System.Collections;
using System.Linq;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChatEmoteBubble : FadeableUI
{
    [SerializeField]
    private PhotonView _photonView;
    [SerializeField]
    private GameObject _chatContainer;
    [SerializeField]
    private TextMeshProUGUI _chatMessage;
    [SerializeField]
    private GameObject _emoteContainer;
    [SerializeField]
    private Image _emoteImage;
    [SerializeField]
    private float _maxAlpha;
    [SerializeField]
    private float _displayTime;
    [SerializeField]
    private float _fadeTime;
    [SerializeField]
    private RectTransform _layoutRoot;

    private Coroutine _showBubbleRoutine;
    /// <summary>
    /// True from the start of ShowBubbleRoutine until its fade-out finishes; StartShowRoutine only
    /// stops the stored routine while this is set.
    /// </summary>
    private bool _bubbleIsActive;

    void Awake()
    {
        // Hides the bubble at once with a zero-length fade, before any event can show it.
        FadeOut(0, false);
        EmoteBroadcaster.EmoteTriggered += TryDisplayEmote;
        ChatManager.ReceivedPublicMessages += TryDisplayPublicMessages;
    }

    void OnDestroy()
    {
        EmoteBroadcaster.EmoteTriggered -= TryDisplayEmote;
        ChatManager.ReceivedPublicMessages -= TryDisplayPublicMessages;
    }

    #region Emote

    private void TryDisplayEmote(EmoticonData emoteData, PhotonPlayer sender)
    {
        if (sender == _photonView.owner)
        {
            ShowEmote(emoteData);
        }
    }

    public void ShowEmote(EmoticonData emoteData)
    {
        _chatContainer.SetActive(false);
        _emoteContainer.SetActive(true);
        _emoteImage.sprite = emoteData.sprite;

        StartShowRoutine();
    }

    #endregion Emote

    #region Chat message

    private void TryDisplayPublicMessages(ChatMessage[] messages)
    {
        if (messages != null && messages.Length > 0)
        {
            ChatMessage latestComment = messages.Last();
            // Only the last message of a batch is considered, and the kill-switch command string
            // is never shown as speech even when the owner sent it.
            if (_photonView.owner.ID == latestComment.PhotonOwnerId && latestComment.Message != SystemMessageManager.KILL_SWITCH_MESSAGE)
            {
                ShowChatMessage(latestComment.Message);
            }
        }
    }

    public void ShowChatMessage(string message)
    {
        _emoteContainer.SetActive(false);
        _chatContainer.SetActive(true);
        _chatMessage.text = message;

        StartShowRoutine();
    }

    #endregion

    #region Fade Routine(s)

    private void StartShowRoutine()
    {
        if (_bubbleIsActive && _showBubbleRoutine != null)
        {
            StopCoroutine(_showBubbleRoutine);
        }

        _showBubbleRoutine = StartCoroutine(ShowBubbleRoutine());
    }

    private IEnumerator ShowBubbleRoutine()
    {
        _bubbleIsActive = true;

        // Waiting for the end of the frame lets the newly set text or sprite take effect before
        // the layout under _layoutRoot is rebuilt, so the bubble is sized to its content before it
        // fades in.
        yield return new WaitForEndOfFrame();
        LayoutRebuilder.ForceRebuildLayoutImmediate(_layoutRoot);

        // Fade-in and fade-out both use _fadeTime; with 0.3 and a _displayTime of 2, one full
        // sequence lasts about 0.3 + 2 + 0.3 = 2.6 seconds.
        yield return FadeToRoutine(_maxAlpha, _fadeTime);
        yield return new WaitForSeconds(_displayTime);
        yield return FadeToRoutine(0, _fadeTime);

        _bubbleIsActive = false;
        _showBubbleRoutine = null;
    }

    #endregion Fade Routine(s)
}
