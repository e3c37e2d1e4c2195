using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LitJson;

/// <summary>
/// The chat as the game sees it, over a Node chat client on the API socket. Each time the session
/// logs in it joins the general channel, the first time with the channel's latest messages. The
/// player's block list and chat ban come with their read-only data.
/// </summary>
public static class ChatManager
{
    private const string GENERAL_CHANNEL = "general";
    private const int MESSAGES_TO_RECEIVE = 10;

    private static Node.ChatClient _chatClient;
    private static bool _receivedHistory;
    private static List<string> _blockedPlayers = new List<string>();
    private static DateTime _banExpiration = DateTime.MinValue;

    public static event Action ConnectedToChat;
    public static event Action DisconnectedFromChat;
    public static event Action<string> SubscribedToChannel;
    public static event Action<ChatMessage[]> ReceivedPublicMessages;
    public static event Action<ChatMessage> ReceivedPrivateMessage;

    public static bool IsConnected
    {
        get { return _chatClient != null && _chatClient.LoggedIn; }
    }

    public static IEnumerable<string> SubscribedChannels
    {
        get { return _chatClient != null ? _chatClient.SubscribedChannels : Enumerable.Empty<string>(); }
    }

    public static bool UserIsBanned
    {
        get { return _banExpiration > TimeManager.Instance.CurrentTime(); }
    }

    /// <summary>
    /// Starts the chat on the API socket; APIConnectionManager calls it when it connects.
    /// </summary>
    public static void Init()
    {
        _chatClient = new Node.ChatClient(APIConnectionManager.Instance);
        _chatClient.Connected += OnConnected;
        _chatClient.Disconnected += OnDisconnected;
        _chatClient.SubscribedToChannel += OnSubscribedToChannel;
        _chatClient.ReceivedPublicMessages += OnReceivedPublicMessages;
        _chatClient.ReceivedPrivateMessage += OnReceivedPrivateMessage;
        _receivedHistory = false;

        UserManager.CustomReadOnlyDataFetchSucceeded -= OnCustomReadOnlyDataFetched;
        UserManager.CustomReadOnlyDataFetchSucceeded += OnCustomReadOnlyDataFetched;
    }

    /// <summary>
    /// Leaves the chat; nothing more is heard from the client.
    /// </summary>
    public static void UnInit()
    {
        if (_chatClient == null)
        {
            return;
        }
        _chatClient.Connected -= OnConnected;
        _chatClient.Disconnected -= OnDisconnected;
        _chatClient.SubscribedToChannel -= OnSubscribedToChannel;
        _chatClient.ReceivedPublicMessages -= OnReceivedPublicMessages;
        _chatClient.ReceivedPrivateMessage -= OnReceivedPrivateMessage;
        _chatClient = null;
        UserManager.CustomReadOnlyDataFetchSucceeded -= OnCustomReadOnlyDataFetched;
    }

    /// <summary>
    /// Publishes on the message's channel; nothing is sent while that channel is not joined.
    /// </summary>
    public static void PublishMessage(ChatMessage message)
    {
        if (_chatClient != null)
        {
            _chatClient.PublishMessage(message.Channel, message);
        }
    }

    /// <summary>
    /// The chat names in the channel; an empty name stands for every joined channel.
    /// </summary>
    public static IEnumerable<string> PlayersInChannel(string channel)
    {
        if (_chatClient == null)
        {
            return Enumerable.Empty<string>();
        }
        if (string.IsNullOrEmpty(channel))
        {
            return _chatClient.SubscribedChannels.SelectMany(c => _chatClient.PlayersInChannel(c)).Distinct().ToList();
        }
        return _chatClient.PlayersInChannel(channel);
    }

    public static bool PlayerIsBlocked(string playfabId)
    {
        return _blockedPlayers.Contains(playfabId);
    }

    private static void OnConnected()
    {
        // Subscriptions do not outlive a connection, so each login joins again; the history was
        // shown after the first.
        _chatClient.Subscribe(new[] { GENERAL_CHANNEL }, _receivedHistory ? 0 : MESSAGES_TO_RECEIVE);
        _receivedHistory = true;
        if (ConnectedToChat != null)
        {
            ConnectedToChat();
        }
    }

    private static void OnDisconnected()
    {
        if (DisconnectedFromChat != null)
        {
            DisconnectedFromChat();
        }
    }

    private static void OnSubscribedToChannel(string channel, bool success)
    {
        if (success && SubscribedToChannel != null)
        {
            SubscribedToChannel(channel);
        }
    }

    private static void OnReceivedPublicMessages(ChatMessage[] messages)
    {
        if (ReceivedPublicMessages != null)
        {
            ReceivedPublicMessages(messages);
        }
    }

    private static void OnReceivedPrivateMessage(ChatMessage message)
    {
        if (ReceivedPrivateMessage != null)
        {
            ReceivedPrivateMessage(message);
        }
    }

    /// <summary>
    /// Reads the current user's chatBlockList (a JSON array of PlayFab ids) and chatBanExpiration
    /// (a UTC time); answers about other users are not ours.
    /// </summary>
    private static void OnCustomReadOnlyDataFetched(Dictionary<string, string> data)
    {
        string playFabId;
        if (!data.TryGetValue(PlayFabUserDataProxy.PlayFabIdKey, out playFabId) || playFabId != UserManager.CurrentUser.UserId)
        {
            return;
        }

        string blockList;
        _blockedPlayers = data.TryGetValue(Enums.PlayerDataKeys.chatBlockList.ToString(), out blockList) && !string.IsNullOrEmpty(blockList)
            ? JsonMapper.ToObject<List<string>>(blockList)
            : new List<string>();

        string banExpiration;
        DateTime expiration;
        _banExpiration = data.TryGetValue(Enums.PlayerDataKeys.chatBanExpiration.ToString(), out banExpiration)
            && DateTime.TryParse(banExpiration, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out expiration)
            ? expiration
            : DateTime.MinValue;
    }
}
