/*
 * Drives the matchmaking screen from PhotonConnectionManager events. It shows a searching view
 * until a room is joined, then the room name, player count, map and a start countdown. On joining
 * and on each new player, the master client starts the game once the room holds enough players and
 * hasn't started. Player joins and leaves also run an empty-room timer that restarts matchmaking
 * if the room stays at one player or fewer too long. LeftRoom and the timeout both return the
 * screen to the searching view.
 */
using DarkTonic.MasterAudio;

using System.Collections;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIMatchmakingController : MonoBehaviour
{
    private const int DEFAULT_PLAYER_COUNT_TO_START = 8;
    /// <summary>
    /// Written for uppercase GUIDs; it is used with IgnoreCase, so lowercase ones match too.
    /// </summary>
    private const string GUID_REGEX_PATTERN = "[A-F0-9]{8}(?:-[A-F0-9]{4}){3}-[A-F0-9]{12}";

    [SerializeField] private GameObject _searchingDisplay;

    [SerializeField] private GameObject _matchFoundDisplay;
    [SerializeField] private TextMeshProUGUI _roomNameText;
    [SerializeField] private TextMeshProUGUI _playerCount;

    [SerializeField] private GameObject _countdownDisplay;
    [SerializeField] private TextMeshProUGUI _countdownTimerText;

    [SerializeField] private TextMeshProUGUI _mapName;
    [SerializeField] private Image _mapBackground;

    /// <summary>
    /// Players needed before the master client starts; taken from config, or
    /// DEFAULT_PLAYER_COUNT_TO_START when config gives 0.
    /// </summary>
    private int _playerCountToStart;

    private bool _pHasBeenPressed;
    /// <summary>
    /// Non-null while the empty-room timer runs, which stops a second timer from starting.
    /// </summary>
    private Coroutine _emptyMatchTimeoutRoutine;

    private void Awake()
    {
        _playerCountToStart = ConfigDataManager.GetConfigDataInt(Enums.ConfigDataKeys.minimumStartingPlayers);

        if (_playerCountToStart == 0)
        {
            _playerCountToStart = DEFAULT_PLAYER_COUNT_TO_START;
        }

        Utils.MonoBehaviourSingleton<PhotonConnectionManager>.Instance.JoinedRoom += JoinedRoom;
        Utils.MonoBehaviourSingleton<PhotonConnectionManager>.Instance.LeftRoom += ClearRoomInfo;
        Utils.MonoBehaviourSingleton<PhotonConnectionManager>.Instance.PhotonPlayerConnected += PhotonPlayerConnected;
        Utils.MonoBehaviourSingleton<PhotonConnectionManager>.Instance.PhotonPlayerDisconnected += PhotonPlayerDisconnected;

        // Begins in the searching state before any room event arrives.
        ClearRoomInfo();
    }

    private void JoinedRoom(Room roomJoined)
    {
        _pHasBeenPressed = false;
        DisplayRoomInfo();
        TryStartGame();
    }

    private void DisplayRoomInfo()
    {
        // Strips every GUID from the room name for display, e.g. "Arena
        // 0A1B2C3D-0000-1111-2222-33334444AAAA" becomes "Arena ".
        _roomNameText.text = Regex.Replace(PhotonNetwork.room.Name, GUID_REGEX_PATTERN, string.Empty, RegexOptions.IgnoreCase);

        UpdatePlayerCount();

        var currentProps = PhotonNetwork.room.CustomProperties;

        if (currentProps.ContainsKey("Level"))
        {
            string level = (string)currentProps["Level"];
            _mapBackground.sprite = SkyVuResources.Instance.Load<Sprite>(level);

            _mapName.text = Constants.SceneNames.GetSceneFriendlyName(level);
        }

        _searchingDisplay.SetActive(false);
        _matchFoundDisplay.SetActive(true);
    }

    private void PhotonPlayerConnected(PhotonPlayer player)
    {
        TryStartGame();
        UpdatePlayerCount();
        EmptyMatchTimeout();
    }

    private void PhotonPlayerDisconnected(PhotonPlayer player)
    {
        UpdatePlayerCount();
        EmptyMatchTimeout();
    }

    private void UpdatePlayerCount()
    {
        // Shows current over required players, e.g. "3 / 8".
        _playerCount.text = PhotonNetwork.playerList.Length + " / " + _playerCountToStart;
    }

    private void TryStartGame()
    {
        // Only the master client starts the game. The room must carry a bool "Started" property,
        // since it is cast without a key check.
        if (PhotonNetwork.isMasterClient && PhotonNetwork.room.PlayerCount >= _playerCountToStart && !(bool)PhotonNetwork.room.CustomProperties["Started"])
        {
            Snails.GameManager.Instance.StartGame();
        }
    }

    /// <summary>
    /// Seconds a room may hold one player or none before matchmaking restarts; serialized so the
    /// inspector can change it.
    /// </summary>
    [SerializeField] private float _emptyRoomTimeoutLength = 60f;
    private void EmptyMatchTimeout()
    {
        Debug.LogFormat("Room state changed: Players: {0}, empty match timeout routine running? {1}", PhotonNetwork.room.PlayerCount, _emptyMatchTimeoutRoutine == null ? "no" : "yes");
        // More than one player cancels a running timer; one or fewer starts a timer only if none
        // runs, so repeated leaves don't restart the delay. JoinedRoom doesn't call this, so the
        // timer starts only on a connect or disconnect. E.g. when someone leaves and one player
        // remains, a 60 s timer starts, and a new arrival before it ends cancels it.
        if (PhotonNetwork.room.PlayerCount > 1)
        {
            if (_emptyMatchTimeoutRoutine != null)
            {
                StopCoroutine(_emptyMatchTimeoutRoutine);
                _emptyMatchTimeoutRoutine = null;
            }
        }
        else if (_emptyMatchTimeoutRoutine == null)
        {
            _emptyMatchTimeoutRoutine = StartCoroutine(EmptyMatchTimeoutRoutine());
        }
    }

    private IEnumerator EmptyMatchTimeoutRoutine()
    {
        yield return new WaitForSeconds(_emptyRoomTimeoutLength);

        // Cleared before restarting so a later EmptyMatchTimeout call can start a fresh timer.
        _emptyMatchTimeoutRoutine = null;
        MatchMakingManager.RestartMatchmaking();
        ClearRoomInfo();
    }

    private void ClearRoomInfo()
    {
        _roomNameText.text = string.Empty;
        _playerCount.text = string.Empty;
        _countdownTimerText.text = string.Empty;
        _countdownDisplay.SetActive(false);
        _matchFoundDisplay.SetActive(false);
        _searchingDisplay.SetActive(true);
    }

    private void Update()
    {
        if (PhotonNetwork.room != null && PhotonNetwork.room.CustomProperties.ContainsKey("MatchStartTime"))
        {
            double matchStartTime = (double)PhotonNetwork.room.CustomProperties["MatchStartTime"];
            UpdateCountDownTimer(matchStartTime);
        }
    }

    private void UpdateCountDownTimer(double matchStartTime)
    {
        // As in the end popup, 5.5 s left shows "5"; exactly zero left still shows "0", since only
        // a start time in the past hides the countdown.
        if (matchStartTime < PhotonNetwork.time)
        {
            _countdownTimerText.text = string.Empty;
            _countdownDisplay.SetActive(false);
        }
        else
        {
            _countdownDisplay.SetActive(true);
            int countdown = (int)(matchStartTime - PhotonNetwork.time);
            _countdownTimerText.text = countdown.ToString();
        }
    }

    private void OnDestroy()
    {
        // Removes all four handlers added in Awake.
        if (Utils.MonoBehaviourSingleton<PhotonConnectionManager>.Instance != null)
        {
            Utils.MonoBehaviourSingleton<PhotonConnectionManager>.Instance.JoinedRoom -= JoinedRoom;
            Utils.MonoBehaviourSingleton<PhotonConnectionManager>.Instance.LeftRoom -= ClearRoomInfo;
            Utils.MonoBehaviourSingleton<PhotonConnectionManager>.Instance.PhotonPlayerConnected -= PhotonPlayerConnected;
            Utils.MonoBehaviourSingleton<PhotonConnectionManager>.Instance.PhotonPlayerDisconnected -= PhotonPlayerDisconnected;
        }
    }
}
