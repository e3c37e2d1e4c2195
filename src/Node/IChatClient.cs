/*
 * Contract for a chat connection. It covers subscribing to and leaving channels, publishing or
 * private messaging, and listing a channel's players. Events report connecting, disconnecting,
 * subscription results, batches of public messages, and players joining or leaving.
 */
using System;
using System.Collections.Generic;
using Node;


namespace Node
{
    public interface IChatClient
    {
        event Action Connected;
        event Action Disconnected;
        event Action<string, bool> SubscribedToChannel;
        event Action<ChatMessage[]> ReceivedPublicMessages;
        event Action<string, string> PlayerJoinedChannel;
        event Action<string, string> PlayerLeftChannel;

        IEnumerable<string> SubscribedChannels { get; }
        bool LoggedIn { get; }

        void Subscribe(string[] channels, int messagesToReceive);

        void Unsubscribe(string[] channels);

        bool PublishMessage(string channel, ChatMessage message);
    
        bool SendPrivateMessage(string channel, ChatMessage message);

        IList<string> PlayersInChannel(string channel);
    }
}
