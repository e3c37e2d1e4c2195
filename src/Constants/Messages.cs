/*
 * Fixed user-facing text for dialog buttons, matchmaking failures and Photon room-creation
 * failures, shown as it stands.
 */
namespace Constants.Messages
{
    public static class ButtonMessages
    {
        public const string OK = "OK";
        public const string RETRY = "Retry";
    }

    public static class MatchmakingMessages
    {
        public const string FAILED_TO_JOIN_GAME = "Failed to join a game.";
    }

    public static class PhotonErrorMessages
    {
        public const string Create_ROOM_FAILED = "Failed to create a room.";
    }
}
