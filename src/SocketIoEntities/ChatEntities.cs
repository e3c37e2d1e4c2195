using System;
using System.Collections.Generic;

namespace SocketIoEntities
{
    /// <summary>
    /// Joins channels under the player's chat name, asking for up to messagesToReceive of each
    /// channel's latest messages.
    /// </summary>
    [Serializable]
    public struct SubscribeRequest
    {
        public string[] channels;
        public int messagesToReceive;
        public string player;
    }

    [Serializable]
    public struct UnsubscribeRequest
    {
        public string[] channels;
    }

    /// <summary>
    /// The server's answer to a subscription: on success, the names of the channel's players.
    /// </summary>
    [Serializable]
    public struct SubscribedResponse
    {
        public string channel;
        public bool success;
        public List<string> players;
    }

    /// <summary>
    /// One message to or from a channel; for a private message the channel is the other player.
    /// </summary>
    [Serializable]
    public struct ChannelMessage
    {
        public string channel;
        public ChatMessage message;
    }

    [Serializable]
    public struct ChannelMessages
    {
        public string channel;
        public ChatMessage[] messages;
    }

    /// <summary>
    /// A player who joined or left a channel.
    /// </summary>
    [Serializable]
    public struct ChannelPlayer
    {
        public string channel;
        public string player;
    }
}
