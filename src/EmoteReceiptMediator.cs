using System;

/// <summary>
/// Hands a panel the emotes that EmoteBroadcaster triggers, whether or not a broadcaster exists yet.
/// </summary>
public class EmoteReceiptMediator
{
    public event Action<EmoticonData, PhotonPlayer> EmoteReceived
    {
        add { EmoteBroadcaster.EmoteTriggered += value; }
        remove { EmoteBroadcaster.EmoteTriggered -= value; }
    }
}
