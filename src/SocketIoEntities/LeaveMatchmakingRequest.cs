using System;

namespace SocketIoEntities
{
    /// <summary>
    /// Takes the player out of the API server's matchmaking queue; it carries nothing.
    /// </summary>
    [Serializable]
    public struct LeaveMatchmakingRequest
    {
    }
}
