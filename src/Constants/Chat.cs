/*
 * Chat event names sent to or received from the API server, covering subscriptions, public and
 * private messages, and channel membership; each string must match the server's event exactly,
 * including case.
 */
namespace Constants.Chat
{
    /// <summary>
    /// The API server's chat events.
    /// </summary>
    public static class EventNames
    {
        public const string Subscribe = "Subscribe";
        public const string Subscribed = "Subscribed";
        public const string Unsubscribe = "Unsubscribe";
        public const string PublishMessage = "PublishMessage";
        public const string PublicMessages = "PublicMessages";
        public const string SendPrivateMessage = "SendPrivateMessage";
        public const string PrivateMessage = "PrivateMessage";
        public const string PlayerJoinedChannel = "PlayerJoinedChannel";
        public const string PlayerLeftChannel = "PlayerLeftChannel";
    }
}
