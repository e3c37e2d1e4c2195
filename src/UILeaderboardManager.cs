/*
 * Keeps one in-match scoreboard plate per PlayerInfo, split between the local player's team and
 * the other team. PlayerInfoManager's add, update and remove events create, reorder and destroy
 * plates. A Photon property change that moves a player to another team removes the plate and adds
 * it again on the new side. The dictionary finds a plate by player, while the two lists hold
 * plates in display order for sorting. Emotes arriving through an EmoteReceiptMediator appear on
 * the sender's plate, and the layout is rebuilt at end of frame after any plate is added or
 * removed.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;


[RequireComponent(typeof(PhotonView))]
public class UILeaderboardManager : Photon.PunBehaviour
{
    // --------------------------------------------------------
    // MEMBERS
    // --------------------------------------------------------
    [SerializeField]
    private UILeaderboardController _myTeamPrefab;
    [SerializeField]
    private UILeaderboardController _otherTeamPrefab;
    [SerializeField]
    private Transform _myTeamContainer;
    [SerializeField]
    private Transform _otherTeamContainer;

    [SerializeField]
    private RectTransform _layoutRoot;


    /// <summary>
    /// Each mapped plate is also held in exactly one of the two team lists; the map stops a player
    /// from getting a second plate.
    /// </summary>
    private Dictionary<PlayerInfo, UILeaderboardController> _playerInfoToPlateMap = new Dictionary<PlayerInfo, UILeaderboardController>();
    private List<UILeaderboardController> _myTeamPlates = new List<UILeaderboardController>();
    private List<UILeaderboardController> _otherTeamPlates = new List<UILeaderboardController>();

    private EmoteReceiptMediator _emoteReceiver = new EmoteReceiptMediator();

    // --------------------------------------------------------
    // UNITY
    // --------------------------------------------------------
    private void Awake()
    {
        _emoteReceiver.EmoteReceived += DisplayEmote;

        PlayerInfoManager.Instance.PlayerInfoAdded += OnPlayerAdded;
        PlayerInfoManager.Instance.PlayerInfoUpdated += OnPlayerUpdated;
        PlayerInfoManager.Instance.PlayerInfoRemoved += OnPlayerRemoved;

        PhotonConnectionManager.Instance.PhotonPlayerSettingsChanged += OnPlayerPropertiesChanged;

        Init();
    }


    private void OnDestroy()
    {
        _emoteReceiver.EmoteReceived -= DisplayEmote;

        PlayerInfoManager.Instance.PlayerInfoAdded -= OnPlayerAdded;
        PlayerInfoManager.Instance.PlayerInfoUpdated -= OnPlayerUpdated;
        PlayerInfoManager.Instance.PlayerInfoRemoved -= OnPlayerRemoved;


        if (PhotonConnectionManager.IsInstantiated) {
            PhotonConnectionManager.Instance.PhotonPlayerSettingsChanged -= OnPlayerPropertiesChanged;
        }
    }

    public void DisplayEmote(EmoticonData emoteData, PhotonPlayer sender)
    {
        PlayerInfo playerInfo = PlayerInfoManager.Instance.GetPlayerInfoByName(sender.NickName);

        UILeaderboardController plate;
        // Emotes from players without a plate are ignored.
        if (_playerInfoToPlateMap.TryGetValue(playerInfo, out plate))
        {
            plate.DisplayEmote(emoteData);
        }
    }

    // --------------------------------------------------------
    // METHODS
    // --------------------------------------------------------
    private void Init()
    {
        _myTeamPlates.Clear();
        _otherTeamPlates.Clear();
        _playerInfoToPlateMap.Clear();

        foreach (PhotonPlayer player in PhotonNetwork.playerList) {
            // Resets the score of every player in the room to 0.
            PlayerInfoManager.Instance.UpdateScore(player.NickName, 0);
        }

        // A view ID of 0 means the PhotonView has none, so a fixed one is assigned.
        if (photonView.viewID == 0) {
          photonView.viewID = 357;
        }
    }

    private void OnPlayerUpdated(PlayerInfo playerInfo) {
        // Only the updated player's side is sorted, chosen by comparing with the local player's
        // team.
        List<UILeaderboardController> plates = (playerInfo.teamId == PhotonNetwork.player.TeamId()) ? _myTeamPlates : _otherTeamPlates;
        ReorderTeamLeaderboard(plates);
    }

    private void OnPlayerAdded(PlayerInfo playerInfo) {
        // A repeated add is ignored.
        if (_playerInfoToPlateMap.ContainsKey(playerInfo)) {
            return;
        }

        // The plate goes on the local side when the team IDs match, otherwise on the other side.
        UILeaderboardController plate = (playerInfo.teamId == PhotonNetwork.player.TeamId()) ? AddPlateForMyTeam(playerInfo) : AddPlateForOtherTeam(playerInfo);

        plate.Init(playerInfo);
        _playerInfoToPlateMap.Add(playerInfo, plate);

        StartCoroutine(RebuildAfterFrame());
    }

    private void OnPlayerRemoved(PlayerInfo playerInfo) {
        UILeaderboardController plate;
        if (_playerInfoToPlateMap.TryGetValue(playerInfo, out plate)) {
            _playerInfoToPlateMap.Remove(playerInfo);
            Destroy(plate.gameObject);
            _myTeamPlates.Remove(plate);
            // Removing from both lists is harmless, because the plate is in only one of them.
            _otherTeamPlates.Remove(plate);

            StartCoroutine(RebuildAfterFrame());
        }
    }

    private IEnumerator RebuildAfterFrame() {
        // Waiting until the frame ends lets plates instantiated or destroyed this frame be in
        // place before the layout is rebuilt.
        yield return new WaitForEndOfFrame();
        LayoutRebuilder.ForceRebuildLayoutImmediate(_layoutRoot);
    }

    private UILeaderboardController AddPlateForMyTeam(PlayerInfo playerInfo) {
        UILeaderboardController plate = GameObject.Instantiate<UILeaderboardController>(_myTeamPrefab, _myTeamContainer);
        _myTeamPlates.Add(plate);
        return plate;
    }

    private UILeaderboardController AddPlateForOtherTeam(PlayerInfo playerInfo) {
        UILeaderboardController plate = GameObject.Instantiate<UILeaderboardController>(_otherTeamPrefab, _otherTeamContainer);
        _otherTeamPlates.Add(plate);
        return plate;
    }

    private void ReorderTeamLeaderboard(List<UILeaderboardController> plates) {
      // Zero or one plate needs no ordering.
      if (plates.Count <= 1) {
        return;
      }

      // Sorts by descending score: scores 5, 12 and 8 become 12, 8, 5, and sibling indexes 0, 1, 2
      // put 12 at the top.
      plates.Sort((a, b) => { return b.Score.CompareTo(a.Score); });

      for(int i=0; i<plates.Count; i++) {
          plates[i].transform.SetSiblingIndex(i);
      }
    }

    private void OnPlayerPropertiesChanged(PhotonPlayer player) {
        PlayerInfo playerInfo = PlayerInfoManager.Instance.GetPlayerInfoByPhotonPlayer(player);
        // If the team is unchanged nothing happens. Otherwise teamId is updated between the remove
        // and the add, so OnPlayerAdded puts the plate on the new side.
        if (playerInfo.teamId != player.TeamId()) {
            OnPlayerRemoved(playerInfo);
            playerInfo.teamId = player.TeamId();
            OnPlayerAdded(playerInfo);
        }
    }
}
