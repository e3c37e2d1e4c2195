/*
 * Shows a fading bubble for one player's chat lines and emotes once Init supplies that player's
 * PhotonView. Init hides the bubble and subscribes to public messages, private messages and
 * emotes; OnDestroy unsubscribes. Each handler shows content only when the sender matches the
 * owner, and it switches which container is active. It then starts a show sequence that fades in
 * to _maxAlpha over 0.3 seconds, holds for BUBBLE_TIMER seconds and fades out over one second.
 */
using PlayFab.ClientModels;
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIChatBubble : UIBaseComponentController
{
    /// <summary>
    /// Hold time in seconds between the end of the fade-in and the start of the fade-out.
    /// </summary>
    private const float BUBBLE_TIMER = 3;

    [SerializeField]
    private TextMeshProUGUI _chatMessage;
    [SerializeField]
    private GameObject _chatContainer;
    [SerializeField]
    private Image _emoteImage;
    [SerializeField]
    private GameObject _emoteContainer;
    [SerializeField]
    private float _maxAlpha = .75f;

    /// <summary>
    /// Set only by Init, which is also the only place the handlers that read its owner get
    /// subscribed.
    /// </summary>
    private PhotonView _ownerPhotonView;

    private Coroutine _showBubbleRoutine;
    private bool _bubbleIsActive;

    #region Init

    public void Init(PhotonView ownerPhotonView)
    {
        _ownerPhotonView = ownerPhotonView;
        HideBubble();

        ChatManager.ReceivedPublicMessages += DisplayPublicMessages;
        ChatManager.ReceivedPrivateMessage += DisplayPrivateMessage;
        EmoteBroadcaster.EmoteTriggered += TryDisplayEmote;
    }

    #endregion Init

    #region Display

    public void HideBubble()
    {
        // A zero-duration fade to alpha 0 hides the bubble without a visible transition.
        StartCoroutine(FadeTo(0, 0f));
    }

    private void DisplayPublicMessages(ChatMessage[] messages)
    {
        if (messages != null && messages.Length > 0)
        {
            ChatMessage latestComment = messages.Last();
            // Only the newest message in a batch can produce a bubble, and the kill-switch command
            // is never displayed.
            if (_ownerPhotonView.owner.ID == latestComment.PhotonOwnerId && latestComment.Message != SystemMessageManager.KILL_SWITCH_MESSAGE)
            {
                ShowChatBubble(latestComment.Message);
            }
        }
    }

    private void DisplayPrivateMessage(ChatMessage message)
    {
        if (_ownerPhotonView.owner.ID == message.PhotonOwnerId)
        {
            // Private messages have no kill-switch filter; any private message from the owner is
            // shown.
            ShowChatBubble(message.Message);
        }
    }

    private void TryDisplayEmote(EmoticonData emoteData, PhotonPlayer sender)
    {
        if (sender == _ownerPhotonView.owner)
        {
            ShowEmote(emoteData);
        }
    }

    #endregion Display

    #region Show

    private void ShowEmote(EmoticonData emoteData)
    {
        _chatContainer.SetActive(false);
        _emoteContainer.SetActive(true);
        _emoteImage.sprite = emoteData.sprite;

        StartShowRoutine();
    }

    private void ShowChatBubble(string message)
    {
        _emoteContainer.SetActive(false);
        _chatContainer.SetActive(true);
        _chatMessage.text = message;

        StartShowRoutine();
    }

    /// <summary>
    /// Stops the running routine and its nested fade only while a bubble is active, so a new message
    /// restarts the fade and the three-second hold.
    /// </summary>
    private void StartShowRoutine()
    {
        if (_bubbleIsActive && _showBubbleRoutine != null)
        {
            StopAllCoroutines();
        }

        _showBubbleRoutine = StartCoroutine(ShowBubbleRoutine());
    }

    private IEnumerator ShowBubbleRoutine()
    {
        _bubbleIsActive = true;
        // Each fade runs as a separate coroutine that this one waits on, so stopping only this
        // routine would leave that fade running.
        yield return StartCoroutine(FadeTo(_maxAlpha, .3f));
        yield return new WaitForSeconds(BUBBLE_TIMER);
        yield return StartCoroutine(FadeTo(0, 1f));
        // Reached only after a full run; a stopped run leaves the flag set, and the next start
        // replaces the handle anyway.
        _bubbleIsActive = false;
        _showBubbleRoutine = null;
    }

    #endregion Show

    private void OnDestroy()
    {
        ChatManager.ReceivedPublicMessages -= DisplayPublicMessages;
        ChatManager.ReceivedPrivateMessage -= DisplayPrivateMessage;
        EmoteBroadcaster.EmoteTriggered -= TryDisplayEmote;
    }
}
