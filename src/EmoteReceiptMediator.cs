using System;

/// <summary>
/// Hands on the room's emotes (EmoteBroadcaster.EmoteTriggered) while anyone listens, so a
/// listener's unsubscribing also lets go of the broadcaster's static event.
/// </summary>
public class EmoteReceiptMediator
{
    private Action<EmoticonData, PhotonPlayer> _emoteReceived;

    public event Action<EmoticonData, PhotonPlayer> EmoteReceived
    {
        add
        {
            if (_emoteReceived == null)
            {
                EmoteBroadcaster.EmoteTriggered += OnEmoteTriggered;
            }
            _emoteReceived += value;
        }
        remove
        {
            _emoteReceived -= value;
            if (_emoteReceived == null)
            {
                EmoteBroadcaster.EmoteTriggered -= OnEmoteTriggered;
            }
        }
    }

    private void OnEmoteTriggered(EmoticonData emoteData, PhotonPlayer sender)
    {
        if (_emoteReceived != null)
        {
            _emoteReceived(emoteData, sender);
        }
    }
}
