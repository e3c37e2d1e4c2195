/*
 * Builds and shows the end-of-match screen. ShowPopup releases the cursor and pauses the game,
 * then clears plates left from an earlier showing. It then sets the ally and opponent teams,
 * spawns one plate per player sorted by score, writes team scores and a win or loss banner, and
 * fills the local stats panel. ClearPopup, SetupPlayerPlates and the two Display calls must keep
 * this order: ClearPopup nulls the team fields, and SetupPlayerPlates sets them again before the
 * scores and result read them. A nick-name-to-plate map routes later emote and disconnect events
 * to the right plate, and a one-shot cloud-code callback fills in the currency rewards.
 */
using Chimera.Photon;
using DarkTonic.MasterAudio;

using Snails;

using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIMatchEndPopup : MonoBehaviour
{
    [SerializeField] private ToggledUI _uiContainer;

    [SerializeField] private UIMatchEndPlayerPlate _allyPlayerPlate;
    [SerializeField] private UIMatchEndPlayerPlate _enemyPlayerPlate;
    [SerializeField] private TextMeshProUGUI _blueTeamScore;
    [SerializeField] private TextMeshProUGUI _redTeamScore;
    [SerializeField] private Button _exitButton;
    [SerializeField] private Transform _blueTeamParent;
    [SerializeField] private Transform _redTeamParent;

    [SerializeField] private GameObject _winResultsDisplay;
    [SerializeField] private GameObject _loseResultsDisplay;

    [SerializeField] private GameObject _countdownDisplay;
    [SerializeField] private TextMeshProUGUI _timerText;

    [SerializeField] private UIMatchEndStatsDisplay _statsDisplay;
    [SerializeField] private GameObject _currencyLoading;
    [SerializeField] private CurrencyDisplay _st;
    [SerializeField] private CurrencyDisplay _gp;

    /// <summary>
    /// The local player's team, set by GetTeams; it is null between ClearPopup and
    /// SetupPlayerPlates.
    /// </summary>
    private Team _allyTeam;
    private Team _opponentTeam;
    /// <summary>
    /// Set on the first exit click so later clicks skip the quit sequence.
    /// </summary>
    private bool _isLeaving;

    /// <summary>
    /// Raises EmoteReceived for incoming emotes; DisplayEmote routes each one to its sender's
    /// plate.
    /// </summary>
    private EmoteReceiptMediator _emoteReceiver = new EmoteReceiptMediator();

    /// <summary>
    /// Keyed by Photon nick name, so nick names must be unique across both teams:
    /// PopulatePlayerPlatesForTeam uses Dictionary.Add, which throws on a duplicate key.
    /// </summary>
    private Dictionary<string, UIMatchEndPlayerPlate> _playerNameToPlateMap = new Dictionary<string, UIMatchEndPlayerPlate>();

    public void ShowPopup()
    {
        // Emptied first so the Add calls during population don't meet names from a previous
        // showing.
        _playerNameToPlateMap.Clear();

        _uiContainer.Show(true);
        GameManager.IsPaused = true;

        MouseLockToggle.ReleaseCursor();
        ClearPopup();
        SetupPlayerPlates();
        DisplayTeamScores();
        DisplayMatchResult();

        _statsDisplay.UpdateStats();

        // Removed again in OnCloudCodeSuccess after the first MatchEndReport reply, so rewards are
        // applied once.
        CloudCodeManager.RunCloudScriptSucceeded += OnCloudCodeSuccess;
        // Both currency displays stay hidden until the reply reports an amount above zero.
        _st.gameObject.SetActive(false);
        _gp.gameObject.SetActive(false);
    }

    private void Awake()
    {
        // Because these subscriptions are made in Awake, the disconnect handler also runs before
        // ShowPopup, when the map is empty and nothing matches.
        _exitButton.onClick.AddListener(ExitToLobby);
        _emoteReceiver.EmoteReceived += DisplayEmote;
        Utils.MonoBehaviourSingleton<PhotonConnectionManager>.Instance.PhotonPlayerDisconnected += OnPhotonPlayerDisconnected;
    }

    private void OnDestroy()
    {
        _emoteReceiver.EmoteReceived -= DisplayEmote;
        CloudCodeManager.RunCloudScriptSucceeded -= OnCloudCodeSuccess;

        if (Utils.MonoBehaviourSingleton<PhotonConnectionManager>.IsInstantiated)
        {
            Utils.MonoBehaviourSingleton<PhotonConnectionManager>.Instance.PhotonPlayerDisconnected -= OnPhotonPlayerDisconnected;
        }
    }

    private void DisplayEmote(EmoticonData emoteData, PhotonPlayer sender)
    {
        UIMatchEndPlayerPlate plate;

        // Emotes from players without a plate, such as any arriving before the popup was shown,
        // are ignored.
        if (_playerNameToPlateMap.TryGetValue(sender.NickName, out plate))
        {
            plate.DisplayEmote(emoteData);
        }
    }

    private void Update()
    {
        // Polled every frame; the room property is compared with PhotonNetwork.time, and no
        // countdown shows until it is set.
        if (PhotonNetwork.room != null && PhotonNetwork.room.CustomProperties.ContainsKey("MatchStartTime"))
        {
            double matchStartTime = (double)PhotonNetwork.room.CustomProperties["MatchStartTime"];
            UpdateCountDownTimer(matchStartTime);
        }
    }

    private void UpdateCountDownTimer(double matchStartTime)
    {
        // Once the start time has passed, the countdown hides; otherwise the remaining seconds are
        // truncated, e.g. start 105.7 and time 100.2 leave 5.5, shown as "5".
        if (matchStartTime < PhotonNetwork.time)
        {
            _timerText.text = string.Empty;
            _countdownDisplay.SetActive(false);
        }
        else
        {
            int countdown = (int)(matchStartTime - PhotonNetwork.time);
            _timerText.text = countdown.ToString();
            _countdownDisplay.SetActive(true);
        }
    }

    private void SetupPlayerPlates()
    {
        // GetTeams must run first, since spawning and populating read the team fields.
        GetTeams();

        var playerPlatesByTeam = SpawnPlayerPlates();

        PopulatePlayerPlates(playerPlatesByTeam);
    }

    /// <summary>
    /// Reads only the first two teams; a local player whose team id doesn't match the first is
    /// treated as being on the second.
    /// </summary>
    private void GetTeams()
    {
        var team1 = TeamManager.Instance.Teams[0];
        var team2 = TeamManager.Instance.Teams[1];

        if (PhotonNetwork.player.TeamId() == team1.TeamId)
        {
            _allyTeam = team1;
            _opponentTeam = team2;
        }
        else
        {
            _allyTeam = team2;
            _opponentTeam = team1;
        }
    }

    private Dictionary<Enums.TeamColors, UIMatchEndPlayerPlate[]> SpawnPlayerPlates()
    {
        // The Blue key always holds the ally plates under the blue parent and the Red key the
        // opponent plates, whatever their team ids, so blue is always the local player's side.
        Dictionary<Enums.TeamColors, UIMatchEndPlayerPlate[]> plates = new Dictionary<Enums.TeamColors, UIMatchEndPlayerPlate[]>();
        UIMatchEndPlayerPlate[] allyPlates = SpawnPlayerPlatesForTeam(_allyTeam, _blueTeamParent, _allyPlayerPlate);
        UIMatchEndPlayerPlate[] enemyPlates = SpawnPlayerPlatesForTeam(_opponentTeam, _redTeamParent, _enemyPlayerPlate);

        plates.Add(Enums.TeamColors.Blue, allyPlates);
        plates.Add(Enums.TeamColors.Red, enemyPlates);

        return plates;
    }

    private UIMatchEndPlayerPlate[] SpawnPlayerPlatesForTeam(Team team, Transform teamParent, UIMatchEndPlayerPlate prefab)
    {
        // One plate per teammate at spawn time; PopulatePlayerPlatesForTeam then indexes the
        // sorted list with the same count.
        int count = team.Teammates.Count;

        UIMatchEndPlayerPlate[] playerPlates = new UIMatchEndPlayerPlate[count];

        for (int i = 0; i < count; i++)
        {
            var plate = Instantiate(prefab, Vector3.zero, Quaternion.identity, teamParent);
            playerPlates[i] = plate;
        }

        return playerPlates;
    }

    private void PopulatePlayerPlates(Dictionary<Enums.TeamColors, UIMatchEndPlayerPlate[]> playerPlatesByTeam)
    {
        PopulatePlayerPlatesForTeam(_allyTeam, playerPlatesByTeam[Enums.TeamColors.Blue]);
        PopulatePlayerPlatesForTeam(_opponentTeam, playerPlatesByTeam[Enums.TeamColors.Red]);
    }

    private void PopulatePlayerPlatesForTeam(Team team, UIMatchEndPlayerPlate[] playerPlates)
    {
        // Plate i receives the i-th highest scorer, so plates read top-down in descending score
        // order.
        var sortedPlayers = PlayersSortedByScore(team.Teammates);

        for (int i = 0; i < playerPlates.Length; i++)
        {
            playerPlates[i].Populate(sortedPlayers[i]);
            _playerNameToPlateMap.Add(sortedPlayers[i].NickName, playerPlates[i]);
        }
    }

    private List<PhotonPlayer> PlayersSortedByScore(List<PhotonPlayer> players)
    {
        // Sorts team.Teammates in place, so the team's own list is reordered too. Comparing
        // player2's score to player1's gives descending order: for scores 10 and 30,
        // 30.CompareTo(10) is positive, so the 30 comes first.
        players.Sort((PhotonPlayer player1, PhotonPlayer player2) =>
            {
                int score1 = PlayerInfoManager.Instance.Score(player1.NickName);
                return PlayerInfoManager.Instance.Score(player2.NickName).CompareTo(score1);
            });

        return players;
    }

    private void DisplayTeamScores()
    {
        // "n0" adds group separators and drops decimals, e.g. 12345 becomes "12,345" under an
        // English culture.
        _blueTeamScore.text = _allyTeam.Score.ToString("n0");
        _redTeamScore.text = _opponentTeam.Score.ToString("n0");
    }

    private void DisplayMatchResult()
    {
        // A loss is shown only when the opponents won, so any other value shows a win.
        int winningTeamId = (int)Snails.GameManager.Instance.WinningTeam;

        if (_opponentTeam.TeamId == winningTeamId)
        {
            _winResultsDisplay.SetActive(false);
            _loseResultsDisplay.SetActive(true);
        }
        else
        {
            _loseResultsDisplay.SetActive(false);
            _winResultsDisplay.SetActive(true);
        }
    }

    private void ClearPopup()
    {
        // Resets to a neutral state: zero scores, no teams, no plates and the win banner.
        _blueTeamScore.text = "0";
        _redTeamScore.text = "0";
        _allyTeam = null;
        _opponentTeam = null;
        // Destroys plates spawned by a previous ShowPopup so they don't pile up.
        _redTeamParent.transform.DestroyChildren();
        _blueTeamParent.transform.DestroyChildren();
        _loseResultsDisplay.SetActive(false);
        _winResultsDisplay.SetActive(true);
    }

    private void ExitToLobby()
    {
        // Stopping coroutines and showing the overlay happen on every click; only the steps after
        // the _isLeaving guard run once.
        if (Snails.GameManager.Instance.HasGameMode)
        {
            Snails.GameManager.Instance.GameMode.StopAllCoroutines();
        }

        LoadingOverlayManager.ShowForSceneLoad();
        if (_isLeaving)
        {
            return;
        }
        _isLeaving = true;
        _exitButton.interactable = false;
        // Clears the pause set in ShowPopup before quitting matchmaking.
        GameManager.IsPaused = false;
        MatchMakingManager.QuitMatchMaking();
    }

    private void OnDisable()
    {
        // Undoes ShowPopup's ReleaseCursor whenever this component is disabled.
        MouseLockToggle.LockCursor();
    }

    private void OnCloudCodeSuccess(Enums.CloudCodeFunctionNames functionName, string results)
    {
        // Replies from other cloud functions are ignored, and the subscription stays in place for
        // the MatchEndReport reply.
        if (functionName != Enums.CloudCodeFunctionNames.MatchEndReport || gameObject == null)
        {
            return;
        }
        CloudCodeManager.RunCloudScriptSucceeded -= OnCloudCodeSuccess;
        // The loading indicator is destroyed, not hidden, once a MatchEndReport reply arrives,
        // whether it succeeded or not.
        Destroy(_currencyLoading);

        // JsonUtility fills fields by name, so the reply's keys must match the MatchEndRewards
        // field names.
        var rewards = JsonUtility.FromJson<MatchEndRewards>(results);

        if (rewards.success)
        {
            // A zero or negative amount keeps that display hidden, though Set still runs on it.
            _st.gameObject.SetActive(rewards.st > 0);
            _gp.gameObject.SetActive(rewards.gp > 0);
            _st.Set(Enums.CurrencyType.ST, rewards.st, usePlus: true);
            _gp.Set(Enums.CurrencyType.GP, rewards.gp, usePlus: true);
        }
        else
        {
            // On failure both currency displays stay hidden, as ShowPopup left them.
            Debug.LogErrorFormat("Error processing reward: {0}", rewards.error);
        }
    }

    private void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        if (_playerNameToPlateMap == null)
        {
            return;
        }
        UIMatchEndPlayerPlate plate;

        if (_playerNameToPlateMap.TryGetValue(player.NickName, out plate))
        {
            plate.ShowPlayerLeft();
        }
    }

    /// <summary>
    /// Target type for parsing the MatchEndReport reply; st and gp are the two reward amounts
    /// shown.
    /// </summary>
    private class MatchEndRewards
    {
        public bool success;
        public int st;
        public int gp;
        public string lootBoxId;
        public string error;
    }
}
