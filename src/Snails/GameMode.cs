/*
 * Runs one networked Photon match cycle on every client: team setup on join, a shared countdown,
 * level loading, timed play and a restart when the match ends. The master client writes room
 * properties (Started, MatchStartTime, LoadingCompleted, GameAlmostDone) and sends RPCs, and each
 * client reads those properties and runs the same coroutines locally. StartGame publishes a start
 * time and sends StartGameRPC, then StartGameRoutine waits for that network time and calls
 * StartMatch and LoadLevel. After the load, each client reports through ConnectedToMatchRPC until
 * every player in the room has loaded. Update counts the remaining time down each frame, and when
 * it runs out the master calls EndMatch, which schedules the next countdown and sends EndMatchRPC
 * to all.
 */
using Chimera.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Snails
{
    public abstract class GameMode : Photon.MonoBehaviour
    {
        private const Enums.TeamColors DEFAULT_TEAM = Enums.TeamColors.Blue;
        /// <summary>
        /// Seconds between a StartGame call and the match start time it publishes, when the caller
        /// gives no other countdown.
        /// </summary>
        private const float COUNTDOWN_TIME = 10f;
        /// <summary>
        /// Countdown EndMatch passes to StartGame, so the next match is scheduled as soon as one
        /// ends.
        /// </summary>
        private const float RESTART_COUNTDOWN_TIME = 10f;
        /// <summary>
        /// Fixed view id for a PhotonView added at runtime, so every client gives this object the
        /// same id and RPCs sent through it reach the matching object on the other clients.
        /// </summary>
        private const int PHOTON_VIEW_ID = 999;

        private const string TIME_WARNING_SOUND = "TimeWarning";
        private const string END_GAME_WARNING_AUDIO = "Sfx_timer_beep";

        /// <summary>
        /// Wait after the match entities prefab is spawned before this client reports that it has
        /// loaded.
        /// </summary>
        private const float LOAD_LEVEL_BUFFER_TIME = 2f;
        /// <summary>
        /// Delay in StartAfterDelay between marking loading as done and unpausing the game and
        /// hiding the loading popup.
        /// </summary>
        private const float LOADING_SCREEN_DELAY = 2f;
        /// <summary>
        /// If not every player has reported loading within this many seconds of LoadLevel, this
        /// client finishes loading anyway.
        /// </summary>
        private const float LOADING_SCREEN_TIMEOUT = 10f;

        /// <summary>
        /// Remaining seconds at or below which CheckTimeAnnouncement switches the timer display to
        /// red.
        /// </summary>
        private const float TIME_LEFT_WARNING = 30f;

        // Game State vars
        protected bool _gameEnded;
        /// <summary>
        /// Keeps the warning sound to one play per match; StartMatch clears it along with
        /// _showingRedTime.
        /// </summary>
        protected bool _hasPlayedTimeWarningSound;
        protected bool _showingRedTime;
        protected bool _playerLeftRoom;
        /// <summary>
        /// Set to true when StartAfterDelay begins. While it is false, load reports and disconnects
        /// still count toward the all-loaded gate; after that they are ignored.
        /// </summary>
        private bool _loadingCompleted;
        private float _playTimeStart; // Realtime since play started, for stats

        // Event delegates
        protected Action<Enums.TeamNumbers> _matchEnded;
        /// <summary>
        /// These protected delegates back the public events below, so subclasses can raise them
        /// directly while outside code can only add or remove handlers.
        /// </summary>
        protected Action _matchStarted;
        protected Action<float, bool> _updateGameTime;

        // Game processes
        private Coroutine _startGameRoutine;

        /// <summary>
        /// IDs of players whose ConnectedToMatchRPC has arrived since the last LoadLevel, compared
        /// with the room's player count to decide when everyone has loaded.
        /// </summary>
        private List<int> _playersConnectedToMatch = new List<int>();

        /// <summary>
        /// Raised for each player that reports loading, including the local player on the late-join
        /// path in LoadingCompleted.
        /// </summary>
        protected event Action<PhotonPlayer> _playerConnectedToMatch;
        /// <summary>
        /// Raised once every player has reported loading, before the loading popup delay starts.
        /// </summary>
        protected event Action _allPlayersConnectedToMatch;

        // Accessors
        // -------------------------------------------------------------------------------
        protected Dictionary<int, Team> Teams
        {
            get
            {
                // Team lists come from TeamManager, keyed by integer; this class indexes them both
                // by the Blue and Red color values and by team numbers.
                return Utils.SelfInstantiatingSingleton<TeamManager>.Instance.Teams;
            }
        }

        public Enums.GameModeType Type
        {
            get;
            set;
        }

        /// <summary>
        /// Network time, in PhotonNetwork.time seconds, at which play begins. It stays 0 until set,
        /// and that 0 keeps CheckEndOfMatchTime from ending a match that never started.
        /// </summary>
        public double MatchStartTime
        {
            get;
            set;
        }

        public bool MatchHasStarted
        {
            get;
            protected set;
        }

        /// <summary>
        /// Set by the master once less than half the match length remains, and published as the
        /// room's GameAlmostDone property.
        /// </summary>
        public bool GameAlmostDone
        {
            get;
            protected set;
        }

        /// <summary>
        /// Seconds of play. StartGameRoutine passes the current value into StartMatch, so it has to
        /// be set before the countdown ends.
        /// </summary>
        public float MatchLength
        {
            get;
            set;
        }

        /// <summary>
        /// Remaining seconds at which CountDownTime plays the one-time warning sound; with 0 the
        /// sound never plays, because that branch only runs while time is above zero.
        /// </summary>
        public float MatchTimeWarningTime
        {
            get;
            set;
        }

        /// <summary>
        /// True once CheckPlayerConnectedCount sees every room player report in; Awake and each
        /// LoadLevel reset it to false.
        /// </summary>
        public bool AllPlayersAreConnectedToMatch
        {
            get;
            protected set;
        }

        public bool GameEnded
        {
            get
            {
                return _gameEnded;
            }
        }

        /// <summary>
        /// True from StartMatch until EndMatchRPC clears MatchHasStarted or _gameEnded is set.
        /// </summary>
        public bool MatchInProgress
        {
            get
            {
                return MatchHasStarted && !GameEnded;
            }
        }

        // Events
        // -------------------------------------------------------------------------------

        public event Action<Enums.TeamNumbers> OnMatchEnded
        {
            add
            {
                _matchEnded += value;
            }
            remove
            {
                _matchEnded -= value;
            }
        }

        public event Action OnMatchStarted
        {
            add
            {
                _matchStarted += value;
            }
            remove
            {
                _matchStarted -= value;
            }
        }

        public event Action<float, bool> UpdateGameTime
        {
            add
            {
                _updateGameTime += value;
            }
            remove
            {
                _updateGameTime -= value;
            }
        }

        public event Action<PhotonPlayer> PlayerConnectedToMatch
        {
            add
            {
                _playerConnectedToMatch += value;
            }
            remove
            {
                _playerConnectedToMatch -= value;
            }
        }

        public event Action AllPlayersConnectedToMatch
        {
            add
            {
                _allPlayersConnectedToMatch += value;
            }
            remove
            {
                _allPlayersConnectedToMatch -= value;
            }
        }

        // Base functions
        // -------------------------------------------------------------------------------

        public virtual void StartGame(float countdownTimer = COUNTDOWN_TIME)
        {
            // Publishes the start moment on Photon's shared network clock. With PhotonNetwork.time
            // at 500 and the default 10 seconds, every client begins at 510. The properties are
            // set before the RPC is sent because StartGameRoutine reads MatchStartTime from the
            // room, not from the RPC.
            Hashtable hash = new Hashtable();

            hash.Add("Started", true);
            hash.Add("GameAlmostDone", false);
            hash.Add("MatchStartServerTime", TimeManager.Instance.CurrentTime().SinceUnix().TotalSeconds);
            hash.Add("MatchStartTime", PhotonNetwork.time + countdownTimer);
            PhotonNetwork.room.SetCustomProperties(hash);

            photonView.RPC("StartGameRPC", PhotonTargets.All);
        }

        public virtual void LeaveGame()
        {
            // Marking the game as ended stops Update's countdown, so no end-of-match check runs
            // while the client leaves.
            _playerLeftRoom = true;
            _gameEnded = true;
            StopAllCoroutines();
            Utils.MonoBehaviourSingleton<PhotonConnectionManager>.Instance.LeaveRoom();
        }

        public void BootedFromGame()
        {
            // Stops the load, countdown and start coroutines before going to the lobby; unlike
            // LeaveGame, it neither sets _gameEnded nor leaves the room here.
            StopAllCoroutines();
            SceneLoader.LoadLobby();
        }

        /// <summary>
        /// Determines the winning team.
        /// </summary>
        /// <returns>
        /// The winning team's number, or -1 if teams are tied.
        /// </returns>
        public virtual Enums.TeamNumbers CheckWinner()
        {
            // When both teams have players the score decides the winner; when either team is
            // empty, the team that still has players wins. Spectator is the result when neither
            // side wins.
            Enums.TeamNumbers winningTeam = Enums.TeamNumbers.Spectator;

            if (ConnectedPlayersOnTeam(Enums.TeamNumbers.One) > 0 && ConnectedPlayersOnTeam(Enums.TeamNumbers.Two) > 0)
            {
                winningTeam = WinnerFromGameStats();
            }
            else
            {
                winningTeam = WinnerFromStayingInMatch();
            }

            return winningTeam;
        }

        // MonoBehavior methods
        // -------------------------------------------------------------------------------

        protected virtual void Awake()
        {
            // When the object has no PhotonView, one is added at runtime and given the fixed
            // PHOTON_VIEW_ID, so the RPC calls below have a view to go through.
            if (photonView == null)
            {
                //This force adds the component so no need to assign via inspector
                gameObject.AddComponent<PhotonView>();
                photonView.viewID = PHOTON_VIEW_ID;
            }

            AllPlayersAreConnectedToMatch = false;
        }

        protected virtual void Start()
        {
            Utils.MonoBehaviourSingleton<PhotonConnectionManager>.Instance.DisconnectedFromPhoton += DisconnectedFromPhoton;
            Utils.MonoBehaviourSingleton<PhotonConnectionManager>.Instance.PhotonPlayerDisconnected += PhotonPlayerDisconnected;
            Utils.MonoBehaviourSingleton<PhotonConnectionManager>.Instance.LeftRoom += HandleOnLeftRoomEvent;

            // The local player starts on Blue; DetermineTeamToJoin relies on this when it
            // subtracts the joiner from Blue's count.
            SetDefaultTeam();

            // Other players that already carry a Team property are registered locally; players
            // without one are skipped until the master assigns them.
            SetupExistingPlayers();

            // The master registers itself directly. Every other client asks the master for a team,
            // and the master answers with TryStartMatchRPC.
            if (PhotonNetwork.isMasterClient)
            {
                Utils.SelfInstantiatingSingleton<TeamManager>.Instance.SetPlayerTeam(PhotonNetwork.player, PhotonNetwork.player.TeamId());
            }
            else
            { 
                // Tell the master client we're here. We don't have sync thrown in
                // because the master client might not be spawned in yet!
                photonView.RPC("PlayerConnectedToGame", PhotonNetwork.masterClient, PhotonNetwork.player);
            }
        }

        /// <summary>
        /// Runs even before a match starts. With MatchStartTime and MatchLength still 0 the
        /// remaining time clamps to 0, and the guards in CheckEndOfMatchTime keep the match from
        /// ending.
        /// </summary>
        protected virtual void Update()
        {
            if (!_gameEnded)
            {
                CountDownTime();
            }
        }

        protected virtual void OnDestroy()
        {
            // Unsubscribes only when the connection manager instance exists.
            if (Utils.MonoBehaviourSingleton<PhotonConnectionManager>.IsInstantiated)
            {
                Utils.MonoBehaviourSingleton<PhotonConnectionManager>.Instance.DisconnectedFromPhoton -= DisconnectedFromPhoton;
                Utils.MonoBehaviourSingleton<PhotonConnectionManager>.Instance.PhotonPlayerDisconnected -= PhotonPlayerDisconnected;
                Utils.MonoBehaviourSingleton<PhotonConnectionManager>.Instance.LeftRoom -= HandleOnLeftRoomEvent;
            }
        }

        // Protected methods
        // -------------------------------------------------------------------------------

        /// <summary>
        /// Attempt to balance player team count. Moves a player from the bigger team
        /// to the smaller team to do this. If the team count is 0, or is fairly balanced,
        /// nothing will happen.
        /// </summary>
        protected virtual void BalanceTeamCount()
        {
            // Moves half the size difference, rounded down, from the larger team to the smaller
            // one, taking players from the front of the larger team's list. Example: Blue 1 and
            // Red 5 give a difference of 4, so Red.Teammates[0] and [1] move to Blue, leaving 3
            // and 3.
            var teams = Utils.SelfInstantiatingSingleton<TeamManager>.Instance.Teams;
            var blueTeam = teams[(int)Enums.TeamColors.Blue];
            var redTeam = teams[(int)Enums.TeamColors.Red];

            int teamCountDiff = Math.Abs(blueTeam.PlayerCount - redTeam.PlayerCount);

            // A difference of 0 or 1 counts as balanced and nothing moves.
            if (teamCountDiff > 1)
            {
                int playersToMove = teamCountDiff / 2;

                bool teamOneIsSmallest = (blueTeam.PlayerCount < redTeam.PlayerCount);

                // Decide which is the largest team.
                int blueTeamCount = blueTeam.PlayerCount;
                int redTeamCount = redTeam.PlayerCount;

                if (teamOneIsSmallest)
                {
                    // Switching largest teams from Team Two to Team One.

                    if (redTeam.Teammates.Count > playersToMove)
                    {
                        // SwitchTeam only writes the player's Team property, so the list indexed
                        // here does not change during the loop and the local counter tracks the
                        // new size. Moving stops once the receiving team reaches 4.
                        for (int i = 0; i < playersToMove; i++)
                        {
                            // No further action necessary at this time.
                            if (blueTeamCount >= 4)
                            {
                                break;
                            }

                            PhotonPlayer player = redTeam.Teammates[i];
                            SwitchTeam(player, (int)Enums.TeamColors.Blue);

                            blueTeamCount++;
                        }
                    }
                }
                else
                {
                    // Switching from Team One to Team Two.

                    if (blueTeam.Teammates.Count > playersToMove)
                    {
                        for (int i = 0; i < playersToMove; i++)
                        {
                            // No further action necessary at this time.
                            if (redTeamCount >= 4)
                            {
                                break;
                            }

                            PhotonPlayer player = blueTeam.Teammates[i];
                            SwitchTeam(player, (int)Enums.TeamColors.Red);

                            redTeamCount++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the player's Team custom property is written; no TeamManager list is changed here.
        /// </summary>
        protected virtual void SwitchTeam(PhotonPlayer player, int teamId)
        {
            var playerHash = new Hashtable();
            playerHash["Team"] = teamId;
            player.SetCustomProperties(playerHash);
        }

        /// <summary>
        /// Resets the loading gate for a fresh scene. The master clears the room's LoadingCompleted
        /// flag so that players loading now take the ConnectedToMatchRPC path in LoadingCompleted.
        /// </summary>
        protected virtual void LoadLevel(string levelName)
        {
            Debug.LogFormat("[GameMode] Loading scene {0}", levelName);

            if (PhotonNetwork.isMasterClient)
            {
                var roomHash = new Hashtable();
                roomHash.Add("LoadingCompleted", false);
                PhotonNetwork.room.SetCustomProperties(roomHash);
            }

            _loadingCompleted = false;
            _playersConnectedToMatch.Clear();

            AllPlayersAreConnectedToMatch = false;

            // Gameplay stays paused until StartAfterDelay unpauses it, either after all players
            // have loaded or after LOADING_SCREEN_TIMEOUT.
            GameManager.IsPaused = true;

            // The sceneLoaded handler is attached before the load starts so it cannot miss the
            // event, and it removes itself on its first call.
            SceneManager.sceneLoaded += StartAfterLoadLevelWait;
            PhotonNetwork.LoadLevel(levelName);

            UIMatchLoadingPopup.ShowLoadingPopup();

            // Fallback for when some player never reports loading.
            StartCoroutine(LoadingTimeout());
        }

        // Private methods
        // -------------------------------------------------------------------------------

        private void SetDefaultTeam()
        {
            // Writes Blue into the player's existing property table, sends that table back, and
            // also records Blue in the local TeamManager.
            var props = PhotonNetwork.player.CustomProperties;
            props["Team"] = (int)Enums.TeamColors.Blue;
            PhotonNetwork.player.SetCustomProperties(props);
            Utils.SelfInstantiatingSingleton<TeamManager>.Instance.SetPlayerTeam(PhotonNetwork.player, (int)Enums.TeamColors.Blue);
        }

        private void SetupExistingPlayers()
        {
            foreach (var otherPlayer in PhotonNetwork.otherPlayers)
            {
                if (otherPlayer.CustomProperties.ContainsKey("Team"))
                {
                    // Generalized team cleanup
                    Utils.SelfInstantiatingSingleton<TeamManager>.Instance.SetPlayerTeam(otherPlayer, (int)otherPlayer.CustomProperties["Team"]);
                }
            }
        }

        /// <summary>
        /// Runs on the master for a newly joined player. The chosen team is written to that
        /// player's properties, then TryStartMatchRPC goes to that player alone, so it can register
        /// its team and join a match already under way.
        /// </summary>
        private void AssignPlayerTeam(PhotonPlayer player)
        {
            int teamToJoin = DetermineTeamToJoin();
            var playerHash = new Hashtable();
            playerHash["Team"] = teamToJoin;
            player.SetCustomProperties(playerHash);

            photonView.RPC("TryStartMatchRPC", player);
        }

        /// <summary>
        /// Counts players per Team property value, counting a player without the property as team
        /// 0. It then picks the team with strictly fewer players that is also below half of
        /// MaxPlayers, and ties stay on Blue. Team values index a two-slot array, so only 0 and 1
        /// fit. Example with MaxPlayers 8: Blue 4 (joiner included) and Red 2 become Blue 3 and Red
        /// 2 after the subtraction, and Red is chosen because 2 &lt; 3 and 2 &lt; 4.
        /// </summary>
        private int DetermineTeamToJoin()
        {
            int[] teamsAndCounts = new int[2];

            for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
            {
                // Set default.
                int team = 0;

                // Retrieve team from photon player.
                if (PhotonNetwork.playerList[i].CustomProperties.ContainsKey("Team"))
                {
                    team = (int)PhotonNetwork.playerList[i].CustomProperties["Team"];
                }

                teamsAndCounts[team]++;
            }

            // This is purely to remove the name of the player attempting to join
            // from the team count.
            teamsAndCounts[(int)Enums.TeamColors.Blue]--;

            //initialize with team 1
            int teamToChange = (int)Enums.TeamColors.Blue;

            //iterate through the other teams and find the smallest player count
            for (int team = 0; team < teamsAndCounts.Length; team++)
            {
                bool teamHasFewerPlayers = teamsAndCounts[team] < teamsAndCounts[teamToChange];

                // MaxPlayers / 2 is integer division, so with 7 max players the cap is 3.
                bool teamCountNotReachedMaximum = teamsAndCounts[team] < PhotonNetwork.room.MaxPlayers/2;

                if (teamHasFewerPlayers && teamCountNotReachedMaximum)
                {
                    teamToChange = team;
                }
            }

            return teamToChange;
        }

        /// <summary>
        /// If loading never finished, the popup is removed here, because StartAfterDelay, which
        /// normally removes it, is stopped by StopAllCoroutines.
        /// </summary>
        protected virtual void DisconnectedFromPhoton()
        {
            if (!_loadingCompleted)
            {
                UIMatchLoadingPopup.DestroyLoadingPopup();
            }

            StopAllCoroutines();
        }

        /// <summary>
        /// Runs once per LoadLevel, because it unsubscribes itself before starting the post-load
        /// coroutine.
        /// </summary>
        protected void StartAfterLoadLevelWait(Scene scene, LoadSceneMode mode)
        {
            SceneManager.sceneLoaded -= StartAfterLoadLevelWait;
            StartCoroutine(AfterLoadLevelWait());
        }

        protected IEnumerator AfterLoadLevelWait()
        {
            // Spawn match entities.
            GameObject.Instantiate(Utils.MonoBehaviourSingleton<GameManager>.Instance.MatchEntitiesPrefab);

            // Add a buffer of a couple of seconds to let things spawn in and init, then finish loading.
            yield return new WaitForSeconds(LOAD_LEVEL_BUFFER_TIME);
            LoadingCompleted();
        }

        /// <summary>
        /// The room flag tells this client which case applies. False means the room is still
        /// collecting load reports, so the client announces itself to everyone. True means all
        /// players had already loaded before this one, so it raises its own connected event and
        /// finishes loading without being counted.
        /// </summary>
        private void LoadingCompleted()
        {
            Room room = PhotonNetwork.room;
            var loadingCompleted = false;
            if(room.CustomProperties.ContainsKey("LoadingCompleted"))
            {
                loadingCompleted = (bool)room.CustomProperties["LoadingCompleted"];
            }

            if (!loadingCompleted)
            {
                photonView.RPC("ConnectedToMatchRPC", PhotonTargets.All, PhotonNetwork.player);
            }
            else
            {
                if (_playerConnectedToMatch != null)
                {
                    _playerConnectedToMatch(PhotonNetwork.player);
                }

                StartCoroutine(StartAfterDelay());
            }
        }

        /// <summary>
        /// Compares the list with the room's current player count each time, which is why
        /// PhotonPlayerDisconnected calls it again. StartAfterDelay sets _loadingCompleted at once,
        /// so later reports skip this method.
        /// </summary>
        private void CheckPlayerConnectedCount()
        {
            // PlayerConnectedToMatch is called BEFORE this, so we don't have
            // to call _playerConnectedToMatch below.
            if (_playersConnectedToMatch.Count >= PhotonNetwork.room.PlayerCount)
            {
                if (PhotonNetwork.isMasterClient)
                {
                    var roomHash = new Hashtable();
                    roomHash.Add("LoadingCompleted", true);
                    PhotonNetwork.room.SetCustomProperties(roomHash);
                }

                AllPlayersAreConnectedToMatch = true;

                if (_allPlayersConnectedToMatch != null)
                {
                    _allPlayersConnectedToMatch();
                }

                StartCoroutine(StartAfterDelay());
            }
        }

        /// <summary>
        /// Started by LoadLevel; it does nothing if loading completed during the wait.
        /// </summary>
        private IEnumerator LoadingTimeout()
        {
            yield return new WaitForSeconds(LOADING_SCREEN_TIMEOUT);

            if (!_loadingCompleted)
            {
                StartCoroutine(StartAfterDelay());
            }
        }

        /// <summary>
        /// _loadingCompleted is set before the first yield, so it takes effect in the same frame
        /// the coroutine starts.
        /// </summary>
        private IEnumerator StartAfterDelay()
        {
            StopCoroutine(LoadingTimeout());
            _loadingCompleted = true;
            yield return new WaitForSeconds(LOADING_SCREEN_DELAY);

            GameManager.IsPaused = false;

            UIMatchLoadingPopup.DestroyLoadingPopup();
        }

        /// <summary>
        /// Remaining time is start plus length minus the shared network clock, clamped at 0.
        /// Example: start 1000, length 300 and clock 1150 give 150. The master sets GameAlmostDone
        /// once the value drops below 150, the display turns red at 30 or less, and the warning
        /// sound plays once at MatchTimeWarningTime.
        /// </summary>
        protected void CountDownTime()
        {
            var time = (float)(MatchStartTime + MatchLength - PhotonNetwork.time);
            if (time <= 0f)
            {
                time = 0f;
            }
            else if (time <= MatchTimeWarningTime && !_hasPlayedTimeWarningSound)
            {
                _hasPlayedTimeWarningSound = true;
                PlayTimeWarningSound();
            }

            if (PhotonNetwork.isMasterClient && MatchHasStarted && !GameAlmostDone && time < MatchLength / 2)
            {
                SetGameAlmostDoneFlag();
            }

            CheckTimeAnnouncement(time);
            if (_updateGameTime != null)
            {
                _updateGameTime(time, _showingRedTime);
            }

            CheckEndOfMatchTime();
        }

        protected void SetGameAlmostDoneFlag()
        {
            // Reads the room's whole property table, changes one key and writes the table back;
            // the local flag lets CountDownTime skip this on later frames.
            var roomHash = PhotonNetwork.room.CustomProperties;
            roomHash["GameAlmostDone"] = true;
            PhotonNetwork.room.SetCustomProperties(roomHash);
            GameAlmostDone = true;
        }

        protected void PlayTimeWarningSound()
        {
            // A missing clip plays nothing, and because the caller has already set the flag, the
            // sound is not retried.
            AudioClip warningAudio = SkyVuResources.Instance.Load("Sounds/" + TIME_WARNING_SOUND) as AudioClip;
            if (warningAudio != null)
            {
                AudioManager.Instance.PlayAudioClip(warningAudio);
            }
        }

        protected void CheckTimeAnnouncement(float time)
        {
            // Once red time is on it stays on until StartMatch resets it; 0 remaining leaves it
            // unchanged.
            if (time <= 0)
            {
                return;
            }
            
            if (time <= TIME_LEFT_WARNING)
            {
                _showingRedTime = true;
            }
        }

        /// <summary>
        /// Only the master decides the end, and only after StartMatch has set a non-zero start and
        /// a positive length; other clients learn of the end through EndMatchRPC.
        /// </summary>
        protected virtual void CheckEndOfMatchTime()
        {
            if (PhotonNetwork.isMasterClient
                && MatchHasStarted && MatchStartTime != 0 && MatchLength > 0
                && PhotonNetwork.time > MatchStartTime + MatchLength
                && !_gameEnded)
            {
                EndMatch((int)CheckWinner());
            }
        }

        /// <summary>
        /// Each client runs this after StartGameRPC or TryStartMatchRPC. It waits on the shared
        /// clock until MatchStartTime, so a client arriving after that time goes straight on. Team
        /// stats are reset on each client, only the master rebalances, and after a fixed 1.5 second
        /// wait the match starts and the level loads.
        /// </summary>
        private IEnumerator StartGameRoutine()
        {
            Debug.Log("Starting match");
            
            if (PhotonNetwork.room != null)
            {
                MatchStartTime = (double)PhotonNetwork.room.CustomProperties["MatchStartTime"];

                yield return new WaitUntil(() => MatchStartTime <= PhotonNetwork.time);

                // Clears the previous match's end state so Update resumes counting down.
                _gameEnded = false;

                if (Teams != null)
                {
                    foreach (var team in Teams.Values)
                    {
                        team.Score = 0;
                        team.Kills = 0;
                        team.Deaths = 0;
                        team.FlagsCaptured = 0;
                    }

                    if (PhotonNetwork.isMasterClient)
                    {
                        BalanceTeamCount();
                    }

                    yield return new WaitForSeconds(1.5f);

                    // Start the match!
                    StartMatch(MatchStartTime, MatchLength);
                    LoadLevel(GameSettingsManager.Instance.LevelName);
                }
                else
                {
                    Debug.Log("[GameMode] No teams!");
                }
            }

            // Cleared at the end so that the next StartGameRPC or TryStartMatchRPC can start a new
            // routine.
            _startGameRoutine = null;
        }

        /// <summary>
        /// matchLength defaults to 0, and a length of 0 keeps CheckEndOfMatchTime from ever ending
        /// the match.
        /// </summary>
        protected virtual void StartMatch(double matchStartTime, float matchLength = 0)
        {
            Debug.Log("[GameMode] StartMatch called");
            if (PhotonNetwork.isMasterClient)
            {
                var roomHash = new Hashtable();
                roomHash.Add("GameStartedInitially", true);
                roomHash.Add("Started", true);
                roomHash.Add("GameAlmostDone", false);
                PhotonNetwork.room.SetCustomProperties(roomHash);
            }

            // Reference point for the play time reported in EndMatchRPC.
            _playTimeStart = Time.realtimeSinceStartup;

            MatchStartTime = matchStartTime;
            MatchHasStarted = true;
            GameAlmostDone = false;
            MatchLength = matchLength;
            _hasPlayedTimeWarningSound = false;
            PlayerInfoManager.Instance.ClearKillHistory();

            UserManager.LogBattleStarted();

            _showingRedTime = false;
           
            if (_matchStarted != null)
            {
                _matchStarted();
            }
        }

        /// <summary>
        /// The higher score wins, and an empty opposing team hands the win to the other side; the
        /// Blue check runs first. Example: Blue 5 and Red 5 with both teams populated return
        /// Spectator, the no-winner result.
        /// </summary>
        protected virtual Enums.TeamNumbers WinnerFromGameStats()
        {
            Enums.TeamNumbers winningTeam = Enums.TeamNumbers.Spectator;

            // Winning teams
            // -1: Tie
            //  0: Blue Team
            //  1: Red Team

            if (Teams[(int)Enums.TeamColors.Blue].Score > Teams[(int)Enums.TeamColors.Red].Score ||
                ConnectedPlayersOnTeam(Enums.TeamNumbers.Two) == 0)
            {
                winningTeam = Enums.TeamNumbers.One;
            }
            else if (Teams[(int)Enums.TeamColors.Blue].Score < Teams[(int)Enums.TeamColors.Red].Score ||
                ConnectedPlayersOnTeam(Enums.TeamNumbers.One) == 0)
            {
                winningTeam = Enums.TeamNumbers.Two;
            }

            return winningTeam;
        }

        /// <summary>
        /// Walks team ids from 0 up to Teams.Count - 1. For the first id that exists with no
        /// players, it returns the other of teams 0 and 1, so an empty team 0 returns 1. If no team
        /// is empty, it returns Spectator.
        /// </summary>
        protected virtual Enums.TeamNumbers WinnerFromStayingInMatch()
        {
            for (int i = 0; i < Teams.Count; i++)
            {
                if (Teams.ContainsKey(i))
                {
                    if (ConnectedPlayersOnTeam((Enums.TeamNumbers)i) < 1)
                    {
                        var nonLoserTeam = i == 0 ? 1 : 0;
                        return (Enums.TeamNumbers)nonLoserTeam;
                    }
                }
            }

            return Enums.TeamNumbers.Spectator;
        }

        /// <summary>
        /// Stops every coroutine of this mode and clears the id lists when the room is left.
        /// </summary>
        protected virtual void HandleOnLeftRoomEvent()
        {
            StopAllCoroutines();

            IdManager.ClearLists();
        }

        /// <summary>
        /// Only matters while loading: the leaver's report is dropped and the gate is checked
        /// again, so the remaining players are not left waiting for it.
        /// </summary>
        protected virtual void PhotonPlayerDisconnected(PhotonPlayer player)
        {
            if (!_loadingCompleted)
            {
                if (_playersConnectedToMatch.Contains(player.ID))
                {
                    _playersConnectedToMatch.Remove(player.ID);
                }

                CheckPlayerConnectedCount();
            }
        }

        /// <summary>
        /// Counts players in the local TeamManager list for that team, not live connections.
        /// </summary>
        private int ConnectedPlayersOnTeam(Enums.TeamNumbers teamNumber)
        {
            return Teams[(int)teamNumber].PlayerCount;
        }

        /// <summary>
        /// Only the master acts, and only while _gameEnded is still false. It clears Started,
        /// destroys networked objects, publishes the next countdown through StartGame and then
        /// sends EndMatchRPC, so the StartGameRPC for the restart is sent before EndMatchRPC.
        /// </summary>
        protected virtual void EndMatch(int winningTeam)
        {
            // gameover. Clean up.
            if (!_gameEnded)
            {
                if (PhotonNetwork.isMasterClient)
                {
                    var roomHash = PhotonNetwork.room.CustomProperties;
                    // CRITICAL: This must be set first so remote clients can see
                    // that the game is no longer ongoing!
                    roomHash["Started"] = false;
                    PhotonNetwork.room.SetCustomProperties(roomHash);

                    PhotonNetwork.DestroyAll();

                    StartGame(RESTART_COUNTDOWN_TIME);

                    if (photonView != null)
                    {
                        photonView.RPC("EndMatchRPC", PhotonTargets.All, winningTeam);
                    }
                }
            }
        }

        private void EnablePlayer()
        {
            var player = IdManager.GetPlayer(PhotonNetwork.player);

            // Spawn player
            if (player != null)
            {
                player.EnableControls();
            }
        }

        /// <summary>
        /// Turns off controls for every registered player, local and remote, skipping entries that
        /// have no player object.
        /// </summary>
        private void DisablePlayers()
        {
            foreach (var disabledPlayer in IdManager.PlayerIdentifications.Values)
            {
                if (disabledPlayer.Player != null)
                {
                    disabledPlayer.Player.DisableControls();
                }
            }
        }
        
        // RPC methods
        // -------------------------------------------------------------------------------

        [PunRPC]
        protected virtual void PlayerConnectedToGame(PhotonPlayer player)
        {
            // Sent by a non-master client from Start; the check ignores it if the receiver is no
            // longer the master.
            if (PhotonNetwork.isMasterClient)
            {
                Debug.Log("player joined playerID: " + player.ID + " local id " + PhotonNetwork.player.ID);
                AssignPlayerTeam(player);
            }
        }

        /// <summary>
        /// Each client keeps its own list of load reports and reaches the all-loaded point on its
        /// own; reports that arrive after loading completed are ignored.
        /// </summary>
        [PunRPC]
        protected void ConnectedToMatchRPC(PhotonPlayer player)
        {
            if (!_loadingCompleted)
            {
                _playersConnectedToMatch.Add(player.ID);

                if (_playerConnectedToMatch != null)
                {
                    _playerConnectedToMatch(player);
                }

                CheckPlayerConnectedCount();
            }
        }

        /// <summary>
        /// The stored coroutine guards against a second StartGameRPC starting a parallel countdown.
        /// </summary>
        [PunRPC]
        protected void StartGameRPC()
        {
            if (_startGameRoutine == null)
            {
                _startGameRoutine = StartCoroutine(StartGameRoutine());
            }
        }

        /// <summary>
        /// Received from the master after team assignment. It registers this client's team locally
        /// and, when the room says a match has started, runs the start routine to catch up.
        /// </summary>
        [PunRPC]
        protected virtual void TryStartMatchRPC()
        {
            Utils.SelfInstantiatingSingleton<TeamManager>.Instance.SetPlayerTeam(PhotonNetwork.player, PhotonNetwork.player.TeamId());

            var room = PhotonNetwork.room;

            bool started = room.CustomProperties.ContainsKey("Started") && (bool)room.CustomProperties["Started"];

            double matchStartTime = room.CustomProperties.ContainsKey("MatchStartTime") ? (double)room.CustomProperties["MatchStartTime"] : 0;

            if (started && _startGameRoutine == null)
            {
                _startGameRoutine = StartCoroutine(StartGameRoutine());
            }
        }

        /// <summary>
        /// MatchHasStarted is cleared on every call, but the ended flag is set and OnMatchEnded
        /// handlers run only on the first call.
        /// </summary>
        [PunRPC]
        protected virtual void EndMatchRPC(int winningTeam)
        {
            Debug.Log("MATCH HAS ENDED! Winner is: " + winningTeam);
            MatchHasStarted = false;

            if (!_gameEnded)
            {
                _gameEnded = true;

                if (_matchEnded != null)
                {
                    _matchEnded((Enums.TeamNumbers)winningTeam);
                }
            }
            
            // Play time is real seconds since StartMatch on this client, so it includes loading
            // and paused time.
            if (PhotonNetwork.player != null && PhotonNetwork.player.CustomProperties.ContainsKey("Team"))
            {
                int localTeam = (int)PhotonNetwork.player.CustomProperties["Team"];
                float playTime = Time.realtimeSinceStartup - _playTimeStart;
                PlayerInfoManager.Instance.RecordMatchEnd(winningTeam, localTeam, playTime);
            }

            DisablePlayers();

            UserManager.LogBattleEnded();

            Utils.MonoBehaviourSingleton<GameModeUIManager>.Instance.MatchEndPopup.ShowPopup();
        }

        [PunRPC]
        protected virtual void SyncScore(int teamOneScore, int teamTwoScore, Hashtable playerToScore)
        {
        }
    }
}
