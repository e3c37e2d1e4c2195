using ExitGames.Client.Photon.Chat;
using UnityEngine;
using Enums;
using System;

/// <summary>
/// A class to handle listening for chat related events and relaying them to the Photon Message Manager
/// to be properly handled.
/// </summary>
public class PhotonChatListener : IChatClientListener
{
    /// <summary>
    /// Event that is called when we have recieved some public messages.
    /// From this callback, messages may be rendered locally.
    /// </summary>
    public event Action<ChatMessage[]> ReceivedPublicMessages
    {
        // Handlers are kept in the private delegate below, which each callback null-checks before
        // invoking.
        add
        {
            _receivedPublicMessages += value;
        }
        remove
        {
            _receivedPublicMessages -= value;
        }
    }
    private Action<ChatMessage[]> _receivedPublicMessages;

    /// <summary>
    /// Event that is called when we have recieved a private message. From this callback,
    /// messages may be rendered locally.
    /// </summary>
    public event Action<ChatMessage> ReceivedPrivateMessage
    {
        add
        {
            _receivedPrivateMessage += value;
        }
        remove
        {
            _receivedPrivateMessage -= value;
        }
    }
    private Action<ChatMessage> _receivedPrivateMessage;

    /// <summary>
    /// Event that is called when we have connected to the Photon Chat Server
    /// </summary>
    public event Action ConnectedToPhotonChat
    {
        add
        {
            _connectedToPhotonChat += value;
        }
        remove
        {
            _connectedToPhotonChat -= value;
        }
    }
    private Action _connectedToPhotonChat;

    /// <summary>
    /// Event that is called when we have disconnected from the Photon Chat Server
    /// </summary>
    public event Action DisconnectedFromPhotonChat
    {
        add
        {
            _disconnectedFromPhotonChat += value;
        }
        remove
        {
            _disconnectedFromPhotonChat -= value;
        }
    }
    private Action _disconnectedFromPhotonChat;

    /// <summary>
    /// Event that is called when the ChatClient's state is updated
    /// </summary>
    public event Action<ChatState> ChatStateUpdated
    {
        add
        {
            _chatStateUpdated += value;
        }
        remove
        {
            _chatStateUpdated -= value;
        }
    }
    private Action<ChatState> _chatStateUpdated;

    /// <summary>
    /// Event that is called when we are subscribed to some number of channels.
    /// </summary>
    public event Action<string[], bool[]> SubscribedToChannels
    {
        add
        {
            _subscribedToChannels += value;
        }
        remove
        {
            _subscribedToChannels -= value;
        }
    }
    private Action<string[], bool[]> _subscribedToChannels;

    /// <summary>
    /// Callback for when the ChatClient recieves any debug information
    /// </summary>
    /// <param name="level">The desired level for this debug information, where <seealso cref="ExitGames.Client.Photon.DebugLevel.ERROR"/> is the highest level</param>
    /// <param name="message">The debug message</param>
    public void DebugReturn(ExitGames.Client.Photon.DebugLevel level, string message)
    {
        // Levels not listed here log nothing. ALL logs at the same level as INFO.
        switch(level)
        {
            case ExitGames.Client.Photon.DebugLevel.ERROR:
            {
                Debug.LogError(message);
                break;
            }
            case ExitGames.Client.Photon.DebugLevel.WARNING:
            {
                Debug.LogWarning(message);
                break;
            }
            case ExitGames.Client.Photon.DebugLevel.INFO:
            {
                Debug.Log(message);
                break;
            }
            case ExitGames.Client.Photon.DebugLevel.ALL:
            {
                Debug.Log(message);
                break;
            }
        }
    }

    /// <summary>
    /// Callback for when the client is DISCONNECTED from Photon's Chat Server.
    /// </summary>
    public void OnDisconnected()
    {
        // The null check is needed because invoking a delegate with no subscribers throws
        // NullReferenceException.
        if(_disconnectedFromPhotonChat != null)
        {
            _disconnectedFromPhotonChat();
        }
    }

    /// <summary>
    /// Callback for when the client is CONNECTED to Photon's Chat Server.
    /// </summary>
    public void OnConnected()
    {
        if(_connectedToPhotonChat != null)
        {
            _connectedToPhotonChat();
        }
    }

    /// <summary>
    /// Callback for when the ChatClient has switched states (such as when it disconnects)
    /// </summary>
    /// <param name="state">The current state of the ChatClient</param>
    public void OnChatStateChange(ChatState state)
    {
        if(_chatStateUpdated != null)
        {
            _chatStateUpdated(state);
        }
    }

    /// <summary>
    /// Callback for when the ChatClient has recieved public messages from the server,
    /// most likely from joining/leaving a channel.
    /// </summary>
    public void OnGetMessages(string channelName, string[] senders, object[] messages)
    {
        if(_receivedPublicMessages != null)
        {
            // The `as` cast gives null for any element that is not a ChatMessage, so handlers can
            // receive null entries. The array length always equals messages.Length, and
            // channelName and senders are not forwarded.
            _receivedPublicMessages(Array.ConvertAll(messages, obj => obj as ChatMessage));
        }
    }

    /// <summary>
    /// Callback for when the ChatClient has recieved a private message from the server.
    /// </summary>
    public void OnPrivateMessage(string sender, object message, string channelName)
    {
        if (_receivedPrivateMessage != null)
        {
            // A message that is not a ChatMessage arrives as null. The sender and channel are not
            // forwarded.
            _receivedPrivateMessage(message as ChatMessage);
        }
    }

    /// <summary>
    /// Callback for when the ChatClient has subscribed to any channel(s)
    /// </summary>
    public void OnSubscribed(string[] channels, bool[] results)
    {
        if(_subscribedToChannels != null)
        {
            // channels and results are parallel arrays: results[i] says whether subscribing to
            // channels[i] succeeded.
            _subscribedToChannels(channels, results);
        }

        // Every requested channel is logged, including those whose result is false.
        for(int i = 0; i < channels.Length; i++)
        {
            Debug.Log("Subscribed to " + channels[i]);
        }
    }

    /// <summary>
    /// Callback for when the ChatClient has unsubscribed from any channel(s)
    /// </summary>
    public void OnUnsubscribed(string[] channels)
    {
        for (int i = 0; i < channels.Length; i++)
        {
            Debug.Log("Unsubscribed to " + channels[i]);
        }
    }

    /// <summary>
    /// Callback for when one of your friend updates their status on the Photon Server.
    /// </summary>
    public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
    {

    }
}
