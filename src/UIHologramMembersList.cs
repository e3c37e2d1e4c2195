/*
 * Shows the other players in the current Photon room on a fixed set of hologram plates, one plate
 * per remote player. Room join and the initial Awake rebuild every plate from the room's player
 * list, while connect, disconnect and leave events add, free or clear single plates. A dictionary
 * keyed by nickname records which plate each player holds, and a plate counts as free when no
 * entry in that dictionary points to it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

using Utils;

public class UIHologramMembersList : MonoBehaviour
{
    [SerializeField] private List<UIHologramMember> _holograms;

    /// <summary>
    /// Key is the player's NickName, so Add in AddPlayerPlate throws if a second player with an
    /// already mapped nickname gets a plate.
    /// </summary>
    private Dictionary<string, UIHologramMember> _playerToHologramMap = new Dictionary<string, UIHologramMember>();

    private void Reset()
    {
        // Runs when the component is reset in the editor, filling the plate list from every
        // UIHologramMember in the children.
        _holograms = GetComponentsInChildren<UIHologramMember>().ToList();
    }

    private void Awake()
    {
        PhotonConnectionManager.Instance.PhotonPlayerConnected += OnPlayerConnect;
        PhotonConnectionManager.Instance.PhotonPlayerDisconnected += OnPlayerDisconnect;

        PhotonConnectionManager.Instance.JoinedRoom += OnRoomJoined;
        PhotonConnectionManager.Instance.LeftRoom += OnRoomLeft;

        // Builds plates for players already in the room, since their connect events have already
        // fired.
        InitializePlayerPlates();
    }

    private void OnDestroy()
    {
        // Only unsubscribes while the connection manager still exists.
        if (PhotonConnectionManager.IsInstantiated)
        {
            PhotonConnectionManager.Instance.PhotonPlayerConnected -= OnPlayerConnect;
            PhotonConnectionManager.Instance.PhotonPlayerDisconnected -= OnPlayerDisconnect;

            PhotonConnectionManager.Instance.JoinedRoom -= OnRoomJoined;
            PhotonConnectionManager.Instance.LeftRoom -= OnRoomLeft;
        }
    }

    protected void InitializePlayerPlates()
    {
        // Clears first so a rejoin does not keep plates from the previous room.
        Cleanup();

        foreach (PhotonPlayer player in PhotonNetwork.playerList)
        {
            AddPlayerPlate(player);
        }
    }

    protected void OnRoomJoined(Room room)
    {
        InitializePlayerPlates();
    }

    protected void OnRoomLeft()
    {
        Cleanup();
    }

    protected void OnPlayerConnect(PhotonPlayer player)
    {
        AddPlayerPlate(player);
    }

    protected void OnPlayerDisconnect(PhotonPlayer player)
    {
        UIHologramMember holo;
        // Players who got no plate, because none was free, have no entry and are skipped.
        if (_playerToHologramMap.TryGetValue(player.NickName, out holo))
        {
            holo.Clear();
            _playerToHologramMap.Remove(player.NickName);
        }
    }

    protected void AddPlayerPlate(PhotonPlayer player)
    {
        // The local player never gets a plate.
        if (player == PhotonNetwork.player)
        {
            return;
        }

        UIHologramMember holo = GetFirstAvailableHologram();
        // When every plate is taken the player is simply not shown.
        if (holo != null)
        {
            holo.Set(player.NickName);
            _playerToHologramMap.Add(player.NickName, holo);
        }
    }

    private UIHologramMember GetFirstAvailableHologram()
    {
        foreach (UIHologramMember plate in _holograms)
        {
            // Linear search of the mapped values, so the first unmapped plate in list order wins.
            if (!_playerToHologramMap.Values.Contains(plate))
            {
                return plate;
            }
        }

        return null;
    }

    protected void Cleanup()
    {
        foreach (UIHologramMember holo in _holograms)
        {
            holo.Clear();
        }
        _playerToHologramMap.Clear();
    }
}
