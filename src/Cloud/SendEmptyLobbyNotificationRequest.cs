using System;

namespace Cloud
{
    /// <summary>
    /// The parameter of cloud script SendEmptyLobbyNotification: the hub room was empty and has been
    /// made anew.
    /// </summary>
    [Serializable]
    public class SendEmptyLobbyNotificationRequest
    {
    }
}
