/*
 * Runs one chat panel. It cleans and rate-limits outgoing lines, publishes them through
 * ChatManager, and keeps a short rolling history that is pushed to both an inactive and an active
 * grid after every change. Incoming public messages are filtered by block list, channel and the
 * kill-switch command before joining the history, and connection events add local system lines. An
 * admin line starting with the system tag goes out by RPC, and each receiver checks the real
 * sender's admin flag through a read-only player data fetch before showing it. Instances register
 * with UIManager.ChatControllers in Start and leave in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.SceneManagement;

public class UIChatController : MonoBehaviour
{
    /// <summary>
    /// With timestamps for the last two sends, a third message within 9 seconds of the older one is
    /// refused.
    /// </summary>
    private const float SECONDS_MUST_PASS_BEFORE_THIRD_MESSAGE = 9;
    private const int MESSAGE_CHAR_LIMIT = 70;

    public const string SYSTEM_MESSAGE_TAG = "[SYS]";

    [SerializeField]
    private UIChatGrid _inactiveChatGrid;
    [SerializeField]
    private UIChatGrid _activeChatGrid;
    [SerializeField]
    private PhotonView _photonView;

    private ChatMessage _lastSentMessage;
    /// <summary>
    /// Pending admin RPC lines as sender user id and text, in arrival order, each waiting for that
    /// sender's player data reply.
    /// </summary>
    private List<KeyValuePair<string, string>> _systemMessagesToValidate = new List<KeyValuePair<string, string>>();
    private Queue<float> _timeStampsLastTwoMessages = new Queue<float>();
    /// <summary>
    /// Rolling history shared by both grids; QueueChatMessage caps its size.
    /// </summary>
    private Queue<ChatMessage> _chatMessageHistory = new Queue<ChatMessage>();
    /// <summary>
    /// Only messages on this channel are displayed, and outgoing lines and local system lines are
    /// tagged with it.
    /// </summary>
    private string _generalChannel = "general";

    public bool ChatOpened;

    #region Message Handling

    private void Start()
    {
        UIManager.ChatControllers.Add(this);

        SubscribeToChatEvents();

        if (ChatManager.IsConnected)
        {
            OnConnectedToChat();
        }

        // If the subscription happened before Start, the notice is replayed here, since the event
        // has already fired.
        if (ChatManager.SubscribedChannels.Contains(_generalChannel))
        {
            HandleSubscribedToChannel(_generalChannel);
        }
    }

    private void SubscribeToChatEvents()
    {
        ChatManager.ConnectedToChat += OnConnectedToChat;
        ChatManager.DisconnectedFromChat += OnDisconnectedFromChat;
        ChatManager.ReceivedPublicMessages += DisplayPublicMessages;
        ChatManager.ReceivedPrivateMessage += DisplayPrivateMessage;
        ChatManager.SubscribedToChannel += HandleSubscribedToChannel;
    }

    private void OnDestroy()
    {
        ChatManager.ConnectedToChat -= OnConnectedToChat;
        ChatManager.DisconnectedFromChat -= OnDisconnectedFromChat;
        ChatManager.ReceivedPublicMessages -= DisplayPublicMessages;
        ChatManager.ReceivedPrivateMessage -= DisplayPrivateMessage;
        ChatManager.SubscribedToChannel -= HandleSubscribedToChannel;
        // Also drops the admin-check listener in case a validation was still pending when the
        // panel went away.
        UserManager.CustomReadOnlyDataFetchSucceeded -= OnCustomReadOnlyDataFetchSucceeded;
        UIManager.ChatControllers.Remove(this);
    }

    private void OnConnectedToChat()
    {
        SendSystemMessage("Connected to chat server");
    }

    private void OnDisconnectedFromChat()
    {
        SendSystemMessage("Lost connection to chat server.");
    }

    private void HandleSubscribedToChannel(string channel)
    {
        SendSystemMessage($"Connected to channel {channel}");
    }

    /// <summary>
    /// Send PUN message to chat screen.
    /// </summary>
    /// <param name="message"> A chat message as an ASCII <see cref="string"/> </param>
    public void TrySendMessage(string message)
    {
        // Cleanup runs before every check, so the empty test, length cut and copy-paste comparison
        // all see the trimmed, filtered text.
        string cleanMessage = CleanupInputText(message);
        if (CanSendMessage(cleanMessage))
        {
            SendPublicMessage(cleanMessage);
        }
        else if (SpammedTooMuch())
        {
            SendSystemMessage("Please slow down (10 sec cooldown)");
        }
    }

    private string CleanupInputText(string message)
    {
        // Remove whitespace from ends
        message = message.Trim();

        // Remove any extended Unicode characters.
        message = UserInputConstants.DisallowedChatCharacters.Replace(message, string.Empty);

        // For example, a non-admin's 80-character line keeps its first 70 characters; an admin's
        // line is never cut.
        return message.Length > MESSAGE_CHAR_LIMIT && !UserManager.IsAdmin
               ? message.Remove(MESSAGE_CHAR_LIMIT) : message;
    }

    private bool CanSendMessage(string message)
    {
        // Admins skip the rate, copy-paste and ban checks but still cannot send an empty line.
        return !string.IsNullOrEmpty(message) &&
               (UserManager.IsAdmin || (!SpammedTooMuch() && !IsCopyPasta(message) && !ChatManager.UserIsBanned));
    }

    private bool SpammedTooMuch()
    {
        // Count > 1 with Peek gives the older of the last two sends; for example sends at 0s and 2s
        // then a try at 5s is refused, since 5 - 0 < 9.
        return _timeStampsLastTwoMessages.Count > 1 && Time.time - _timeStampsLastTwoMessages.Peek() < SECONDS_MUST_PASS_BEFORE_THIRD_MESSAGE;
    }

    private bool IsCopyPasta(string message)
    {
        // Only lines longer than 14 characters are compared, and a distance under 3 from the
        // previously published line counts as a repeat.
        return _lastSentMessage != null && 
               !string.IsNullOrEmpty(_lastSentMessage.Message) &&
               message.Length > 14 &&
               message.LevenshteinDistance(_lastSentMessage.Message) < 3;
    }

    /// <summary>
    /// Sends a public message to all players in the room.
    /// </summary>
    /// <param name="message"></param>
    private void SendPublicMessage(string message)
    {
        // A tagged admin line skips publishing, the timestamp queue and copy-paste tracking; the
        // tag is stripped and the rest is sent by RPC to all clients, this one included.
        if (message.StartsWith(SYSTEM_MESSAGE_TAG) && UserManager.IsAdmin)
        {
            string trimmedMessage = message.Substring(SYSTEM_MESSAGE_TAG.Length);
            _photonView.RPC("SendSystemMessageRPC", PhotonTargets.All, trimmedMessage, UserManager.CurrentUser.UserId);
            return;
        }

        ChatMessage chatMessage = new ChatMessage(message, UserManager.CurrentUser.GamerTag, _generalChannel, UserManager.CurrentUser.UserId, PhotonNetwork.player.ID, false, UserManager.IsAdmin);
        // This is stored before publishing so the next send is compared against it.
        _lastSentMessage = chatMessage;
        ChatManager.PublishMessage(chatMessage);
        // Only published lines count toward the rate limit.
        UpdateTimeStamps();
    }

    /// <summary>
    /// The admin check looks up the player who actually sent the RPC, not the id it claims.
    /// </summary>
    [PunRPC]
    void SendSystemMessageRPC(string message, string userId, PhotonMessageInfo info)
    {
        // With no id the lookup would read the local user's own data.
        if (string.IsNullOrEmpty(info.sender.UserId))
        {
            return;
        }
        // Removing the handler before adding it keeps exactly one subscription, however many
        // system lines are pending.
        _systemMessagesToValidate.Add(new KeyValuePair<string, string>(info.sender.UserId, message));
        UserManager.CustomReadOnlyDataFetchSucceeded -= OnCustomReadOnlyDataFetchSucceeded;
        UserManager.CustomReadOnlyDataFetchSucceeded += OnCustomReadOnlyDataFetchSucceeded;
        List<string> keys = new List<string>();
        keys.Add(Enums.PlayerDataKeys.isAdmin.ToString());
        UserManager.FetchUserCustomReadOnlyData(info.sender.UserId, keys);
    }

    private void OnCustomReadOnlyDataFetchSucceeded(Dictionary<string, string> customData)
    {
        // A reply is acted on for the oldest waiting message of the sender whose PFID it carries;
        // the handler unsubscribes once no message waits.
        int index = customData.ContainsKey("PFID") ? _systemMessagesToValidate.FindIndex(pending => pending.Key == customData["PFID"]) : -1;
        if (index >= 0)
        {
            string message = _systemMessagesToValidate[index].Value;
            _systemMessagesToValidate.RemoveAt(index);
            if (_systemMessagesToValidate.Count == 0)
            {
                UserManager.CustomReadOnlyDataFetchSucceeded -= OnCustomReadOnlyDataFetchSucceeded;
            }
            if(customData.ContainsKey(Enums.PlayerDataKeys.isAdmin.ToString()))
            {
                // bool.Parse accepts only "true" or "false" in any letter case; any other stored
                // value throws here.
                if(bool.Parse(customData[Enums.PlayerDataKeys.isAdmin.ToString()]))
                {
                    // The line is shown only locally; each receiving client validates and displays
                    // it separately.
                    SendSystemMessage(message);
                }
            }
        }
    }

    private void UpdateTimeStamps()
    {
        // Holds at most two timestamps, which SpammedTooMuch relies on when it peeks at the older.
        if (_timeStampsLastTwoMessages.Count > 1)
        {
            _timeStampsLastTwoMessages.Dequeue();
        }
        _timeStampsLastTwoMessages.Enqueue(Time.time);
    }

    private void DisplayPublicMessages(ChatMessage[] messages)
    {
        for (int i = 0; i < messages.Length; i++)
        {
            // Each message is checked separately, so one batch can add several lines; the grids
            // are refreshed once after the loop, even if nothing was added.
            if (!ChatManager.PlayerIsBlocked(messages[i].PlayfabId) && 
                messages[i].Channel == _generalChannel &&
                messages[i].Message != SystemMessageManager.KILL_SWITCH_MESSAGE)
            {
                QueueChatMessage(messages[i]);
            }
        }

        PopulateGrid();
    }

    private void SendSystemMessage(string message)
    {
        // Created locally and never published, so only this panel shows it.
        ChatMessage chatMessage = new ChatMessage(message, string.Empty, _generalChannel, string.Empty, 0, true, false);
        QueueChatMessage(chatMessage);
        PopulateGrid();
    }

    private void QueueChatMessage(ChatMessage message)
    {
        _chatMessageHistory.Enqueue(message);
        // Because the check is 50 or more after the enqueue, adding the 50th message drops the
        // oldest and the history holds at most 49.
        if (_chatMessageHistory.Count >= 50)
        {
            _chatMessageHistory.Dequeue();
        }
    }

    private void PopulateGrid()
    {
        // Both grids receive the full history on every change, ordered oldest first as the queue's
        // ToArray returns it.
        _inactiveChatGrid.DisplayMessages(_chatMessageHistory.ToArray());
        _activeChatGrid.DisplayMessages(_chatMessageHistory.ToArray());
    }

    private void DisplayPrivateMessage(ChatMessage message)
    {
    }

    #endregion
}
