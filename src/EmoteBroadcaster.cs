/*
 * Lets any client broadcast an emote to everyone in the current room, and passes each emote it
 * receives to local listeners. BroadcastEmote goes through the scene instance, which sends an RPC
 * to all clients. On each client, RpcTriggerEmote looks up the emote's data in the assigned list
 * and raises the static EmoteTriggered event with the sender.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class EmoteBroadcaster : Utils.PunBehaviourSingleton<EmoteBroadcaster>
{
    // Assign emote scriptable object here
    [SerializeField] private EmoticonList _emoteList;

    private static event Action<EmoticonData, PhotonPlayer> _emoteTriggered;
    public static event Action<EmoticonData, PhotonPlayer> EmoteTriggered
    {
        add { _emoteTriggered += value; }
        remove { _emoteTriggered -= value; }
    }

    private static void RaiseEmoteTriggered(EmoticonData emoteData, PhotonPlayer sender)
    {
        if (_emoteTriggered != null)
        {
            _emoteTriggered(emoteData, sender);
        }
    }

    public static void BroadcastEmote(Constants.Emote type)
    {
        if (IsInstantiated)
        {
            Instance.OnEmoteRequested(type);
        }
    }

    public static Sprite GetSpriteByType(Constants.Emote type)
    {
        // This returns null when no instance exists, so callers must handle a missing sprite.
        return IsInstantiated ? Instance._emoteList.GetByType(type).sprite : null;
    }

    private void OnEmoteRequested(Constants.Emote type)
    {
        if (PhotonNetwork.inRoom)
        {
            // PhotonTargets.All includes the sending client, so its own listeners also receive the
            // emote.
            photonView.RPC("RpcTriggerEmote", PhotonTargets.All, PhotonNetwork.player, type);
        }
    }

    [PunRPC]
    private void RpcTriggerEmote(PhotonPlayer sender, Constants.Emote type)
    {
        RaiseEmoteTriggered(_emoteList.GetByType(type), sender);
    }
}
