/*
 * Drives the game client through matchmaking, match rooms, loading, scoring, match end, hub
 * analytics, user statistics, the kill switch and the shutdown popup, stepping it with UnityHost
 * and scripting the other side through PhotonServer, ApiServer and PlayFab title data. Most tests
 * build the hub and matchmaking scenes through RegisterScenes and BootToLobby, then chain
 * EnterMatchRoom, AddRival, PlayMatch and Hit in that order. A rival must join before PlayMatch
 * can wait for its report. The static BattleButton, Matchmaking and BackToLobby are set by the
 * scene builders when those scenes load and are read by later helpers. Assertions inspect the logs
 * PhotonServer.Sent and ApiServer.Received.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP.SocketIO.Server;
using Example;
using Snails;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class MatchTests : TestWorld
    {
        /// <summary>
        /// View ID that rivals' game-mode RPCs such as PlayerConnectedToGame, ConnectedToMatchRPC
        /// and TryStartMatchRPC are addressed to; SyncerView below takes the hit and score sync
        /// RPCs.
        /// </summary>
        private const int GameModeView = 999;
        private const int SyncerView = 743;

        /// <summary>
        /// Assigned by the Lobby scene builder, so it stays null until that scene has loaded;
        /// BootToLobby waits on it being non-null.
        /// </summary>
        internal static Button BattleButton { get; private set; }

        /// <summary>
        /// Assigned by the Matchmaking scene builder; the room name, player count, map name and
        /// countdown texts are looked up under its transform.
        /// </summary>
        internal static UIMatchmakingController Matchmaking { get; private set; }

        /// <summary>
        /// Created at the scene root of the matchmaking scene, not under the matchmaking screen.
        /// </summary>
        internal static Button BackToLobby { get; private set; }

        /// <summary>
        /// Scene name used in RunUntil conditions to detect when a scene load has finished.
        /// </summary>
        internal static string Active
        {
            get { return SceneManager.GetActiveScene().name; }
        }

        private static PhotonPlayer Me
        {
            get { return PhotonNetwork.player; }
        }

        /// <summary>
        /// Root of the in-match UI; the score, timer, leaderboard and kill feed paths are resolved
        /// from here.
        /// </summary>
        private static Transform Hud
        {
            get { return GameModeUIManager.Instance.transform; }
        }

        /// <summary>
        /// The end-of-match content lives under the popup's "Panel" child; Win, Lose, team lists,
        /// rewards and the countdown are found below it.
        /// </summary>
        private static Transform EndPanel
        {
            get { return GameModeUIManager.Instance.MatchEndPopup.transform.Find("Panel"); }
        }

        /// <summary>
        /// Transform.Find returns null for a missing path, so a wrong path fails the test with a
        /// NullReferenceException rather than an assertion message.
        /// </summary>
        internal static string Text(Transform root, string path)
        {
            return root.Find(path).GetComponent<TextMeshProUGUI>().text;
        }

        /// <summary>
        /// ToList takes a snapshot, so a count asserted on the result is not changed by frames run
        /// afterwards.
        /// </summary>
        private static List<PhotonServer.SentMessage> Sent(string rpc)
        {
            return PhotonServer.Sent.Where(m => m.Name == rpc).ToList();
        }

        /// <summary>
        /// Separates first requests from retries by the "r" flag in the event's first argument; for
        /// example Received("EnterMatchmaking", true) counts only retried queue requests.
        /// </summary>
        private static int Received(string eventName, bool retry)
        {
            return ApiServer.Received.Count(e => e.EventName == eventName && (bool)e.Args[0]["r"] == retry);
        }

        /// <summary>The hub with its battle button, and the matchmaking scene with its screen and its way back.</summary>
        private static void RegisterScenes()
        {
            // The battle button gets UIBattleButton so that invoking onClick queues for a match;
            // the hub analytics presenter records hub entry and exit for the analytics test.
            UnityHost.RegisterScene("Lobby", () =>
            {
                BattleButton = Add<Button>("BattleButton");
                BattleButton.gameObject.AddComponent<UIBattleButton>();
                Add<AnalyticsNotifyHUBPresenseUpdated>("HubAnalytics");
            });
            UnityHost.RegisterScene("Matchmaking", () =>
            {
                var screen = new GameObject("Matchmaking");
                // The screen stays inactive while the private fields are wired, because Unity runs
                // a component's Awake and OnEnable only once its object is active, so the
                // controller first sees its references after activation.
                screen.SetActive(false);
                Matchmaking = screen.AddComponent<UIMatchmakingController>();
                foreach (string name in new[] { "_searchingDisplay", "_matchFoundDisplay", "_countdownDisplay" })
                {
                    // Each child is named after its field without the leading underscore, for
                    // example "_searchingDisplay" becomes "searchingDisplay"; this is why the
                    // tests read "roomNameText", "playerCount", "mapName" and
                    // "countdownTimerText".
                    SetField(Matchmaking, name, Add<Transform>(name.Substring(1), screen.transform).gameObject);
                }
                foreach (string name in new[] { "_roomNameText", "_playerCount", "_countdownTimerText", "_mapName" })
                {
                    SetField(Matchmaking, name, Add<TextMeshProUGUI>(name.Substring(1), screen.transform));
                }
                // The background image is named "MapBackground" directly rather than derived from
                // the field name.
                SetField(Matchmaking, "_mapBackground", Add<Image>("MapBackground", screen.transform));
                screen.SetActive(true);
                BackToLobby = Add<Button>("BackToLobby");
                BackToLobby.gameObject.AddComponent<BackToLobbyButton>();
            });
        }

        internal static void BootToLobby()
        {
            RegisterScenes();
            // Registration has to come before booting so the builders run when the scenes load;
            // the boot counts as done once the battle button exists and the client is in a room,
            // the hub room named "Lobby".
            BootToLobby(() => BattleButton != null && PhotonNetwork.inRoom);
        }

        /// <summary>From the hub's battle button into the match room the API server assigns.</summary>
        internal static void EnterMatchRoom()
        {
            BattleButton.onClick.Invoke();
            // The room name check excludes the hub room, which the client is already in, so the
            // wait ends only after the assigned match room is joined and the matchmaking scene is
            // active.
            Assert.True(UnityHost.RunUntil(() => PhotonNetwork.inRoom && PhotonNetwork.room.Name != "Lobby" && Active == "Matchmaking", 1000));
            // Two frames let the matchmaking screen refresh its texts before callers assert on
            // them.
            UnityHost.RunFrames(2);
        }

        /// <summary>From the hub's battle button until the API server assigns a match room, which the server has closed before the client joins it.</summary>
        private static string QueueForAClosedAssignedRoom()
        {
            BattleButton.onClick.Invoke();
            // The wait ends once the API server's assignment has set a room name starting with
            // "Match", before the client has joined that room.
            Assert.True(UnityHost.RunUntil(() => GameSettingsManager.Instance.RoomName.StartsWith("Match"), 200));
            string closed = GameSettingsManager.Instance.RoomName;
            // Creating the assigned room closed means the client's join is refused; the name is
            // returned so callers can check the client ends up elsewhere.
            PhotonServer.CreateRoom(closed, new RoomOptions { IsOpen = false });
            return closed;
        }

        /// <summary>Another player joins the room with a loadout and its game mode reports to the master.</summary>
        internal static PhotonPlayer AddRival(string name)
        {
            // The rival carries the local player's loadout, which gives the loading screen a
            // weapon icon to show for it.
            var loadout = new Hashtable { { "CurrentLoadout", Me.CustomProperties["CurrentLoadout"] } };
            PhotonPlayer rival = PhotonServer.AddPlayer(name, loadout);
            // The frames between the join and the RPC let the client handle the new player before
            // the rival's game mode reports in.
            UnityHost.RunFrames(2);
            PhotonServer.SendRpc(rival, GameModeView, "PlayerConnectedToGame", rival);
            UnityHost.RunFrames(2);
            return rival;
        }

        /// <summary>Waits for the map, lets the others report in, and runs until play begins.</summary>
        internal static void PlayMatch(params PhotonPlayer[] rivals)
        {
            // The map scene has the same name as the room's "Level" property, so the wait ends
            // when that scene is active and the game-mode UI exists.
            string level = (string)PhotonNetwork.room.CustomProperties["Level"];
            Assert.True(UnityHost.RunUntil(() => Active == level && GameModeUIManager.IsInstantiated, 1000));
            foreach (PhotonPlayer rival in rivals)
            {
                // Every rival passed in reports its match connection; one that is left out keeps
                // the loading screen waiting until its timeout.
                PhotonServer.SendRpc(rival, GameModeView, "ConnectedToMatchRPC", rival);
            }
            Assert.True(UnityHost.RunUntil(() => !GameManager.IsPaused, 400));
        }

        private static void Hit(PhotonPlayer attacker, PhotonPlayer victim, float damage, bool kill)
        {
            // Records the hit locally through MatchInfoSyncer, as the local player's own hits are
            // recorded; rivals' hits arrive as RpcRecordHit instead. Two frames let scores and the
            // HUD update.
            MatchInfoSyncer.RecordHit(new DamageInfo { Attacker = attacker, Victim = victim, DamageAmount = damage, IsKillingBlow = kill });
            UnityHost.RunFrames(2);
        }

        [Fact]
        public void BattleButtonQueuesAndJoinsTheMatchRoomTheServerAssigns()
        {
            // Each test opens with this guard and ends at once when RunInFreshProgram returns
            // true.
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();

            EnterMatchRoom();

            // Exactly one first-time queue request reaches the API server, with no retry.
            Assert.Equal(1, Received("EnterMatchmaking", false));
            Room room = PhotonNetwork.room;
            string level = (string)room.CustomProperties["Level"];
            Assert.Contains(level, new[] { "Garden", "Greenhouse" });
            // Room properties set by the assignment: a 300-second timed match for two teams, with
            // eight places.
            Assert.Equal(300f, room.CustomProperties["MatchLength"]);
            Assert.Equal(2, room.CustomProperties["TeamCount"]);
            Assert.Equal("TimedMatch", room.CustomProperties["GameMode"]);
            Assert.Equal(8, room.MaxPlayers);
            Assert.True(GameManager.Instance.HasGameMode);
            Assert.Equal("Match1", Text(Matchmaking.transform, "roomNameText"));
            // The local player alone against a starting threshold of two, the same threshold the
            // start test reaches with one rival.
            Assert.Equal("1 / 2", Text(Matchmaking.transform, "playerCount"));
            // The displayed map name differs from the scene name for Garden only.
            Assert.Equal(level == "Garden" ? "The Garden" : "Greenhouse", Text(Matchmaking.transform, "mapName"));
        }

        [Fact]
        public void JoinMatchForARoomThatIsGoneQueuesAgainAsARetry()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();
            EnterMatchRoom();

            // The server assigns a room that does not exist; the client is expected to queue again
            // with the retry flag set and land in another room, showing no confirmation menu.
            ApiServer.Emit("JoinMatch", new { r = "GoneRoom", c = false, s = true });

            Assert.True(UnityHost.RunUntil(() => Received("EnterMatchmaking", true) == 1, 200));
            Assert.True(UnityHost.RunUntil(() => PhotonNetwork.inRoom, 200));
            Assert.NotEqual("GoneRoom", PhotonNetwork.room.Name);
            Assert.Equal(1, Received("EnterMatchmaking", true));
            Assert.Null(Object.FindObjectOfType<UIConfirmMenu>());
        }

        [Fact]
        public void AnAssignedRoomThatRefusesTheJoinIsRetriedOncePerFailureUntilARoomIsJoined()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();
            string closed = QueueForAClosedAssignedRoom();

            // The wait ends in any non-hub room; the twenty extra frames give further retries time
            // to arrive before they are counted.
            Assert.True(UnityHost.RunUntil(() => PhotonNetwork.inRoom && PhotonNetwork.room.Name != "Lobby", 1000));
            UnityHost.RunFrames(20);
            Assert.NotEqual(closed, PhotonNetwork.room.Name);
            // Two retried queue requests are expected for this sequence, none of which leaves the
            // client in the closed room.
            Assert.Equal(2, Received("EnterMatchmaking", true));
            Assert.Null(Object.FindObjectOfType<UIConfirmMenu>());
        }

        [Fact]
        public void MasterStartsTheGameOnceTheStartingThresholdIsIn()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();
            EnterMatchRoom();
            // With only the local player in the room, the master has not started the game.
            Assert.Empty(Sent("StartGameRPC"));

            AddRival("Rival");

            Assert.Equal("2 / 2", Text(Matchmaking.transform, "playerCount"));
            // The rival brings the count to the threshold of two, so the master sets "Started",
            // sends one StartGameRPC and the countdown shows 9.
            Assert.True((bool)PhotonNetwork.room.CustomProperties["Started"]);
            Assert.Single(Sent("StartGameRPC"));
            Assert.Equal("9", Text(Matchmaking.transform, "countdownTimerText"));
        }

        [Fact]
        public void WithoutAStartingThresholdInTheConfigEightPlayersAreAwaited()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            // A threshold of "0" in the title data makes the room wait for all eight places, its
            // MaxPlayers.
            PlayFab.PlayFabTitle.TitleData["minimumStartingPlayers"] = "0";
            BootToLobby();
            EnterMatchRoom();

            AddRival("Rival");

            Assert.Equal("2 / 8", Text(Matchmaking.transform, "playerCount"));
            Assert.False((bool)PhotonNetwork.room.CustomProperties["Started"]);
        }

        [Fact]
        public void MatchStartPutsAJoinerOnTheSmallerTeamLoadsTheMapAndWaitsForEveryPlayer()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();
            EnterMatchRoom();
            PhotonPlayer rival = AddRival("Rival");
            // The local player is on team 0, so the joiner goes to team 1 as the smaller team.
            Assert.Equal(1, rival.TeamId());
            Assert.Equal(new[] { rival }, TeamManager.Instance.Teams[1].Teammates);

            string level = (string)PhotonNetwork.room.CustomProperties["Level"];
            Assert.True(UnityHost.RunUntil(() => Active == level, 400));
            var loading = Object.FindObjectOfType<UIMatchLoadingPopup>();
            Assert.True(GameManager.IsPaused);
            Assert.Equal(Me.NickName, Text(loading.transform, "AllyTeam/Plate0/Name"));
            Assert.Equal("Rival", Text(loading.transform, "OpponentTeam/Plate0/Name"));
            // Only one ally exists, so the second ally plate stays hidden.
            Assert.False(loading.transform.Find("AllyTeam/Plate1").gameObject.activeSelf);
            Image rivalIcon = loading.transform.Find("OpponentTeam/Plate0/WeaponIcon").GetComponent<Image>();
            Assert.NotNull(rivalIcon.sprite);
            // After eighty frames only the local player has reported; the rival's icon stays black
            // and the game stays paused while it is awaited.
            UnityHost.RunFrames(80);
            Assert.Single(Sent("ConnectedToMatchRPC"));
            Assert.True(GameManager.IsPaused);
            Assert.Equal(Color.black, rivalIcon.color);

            PhotonServer.SendRpc(rival, GameModeView, "ConnectedToMatchRPC", rival);
            UnityHost.RunFrames(2);

            // The rival's report turns its icon white and lets loading complete, after which the
            // game unpauses and the popup is gone one frame later.
            Assert.Equal(Color.white, rivalIcon.color);
            Assert.True((bool)PhotonNetwork.room.CustomProperties["LoadingCompleted"]);
            Assert.True(UnityHost.RunUntil(() => !GameManager.IsPaused, 60));
            UnityHost.RunFrame();
            Assert.Null(Object.FindObjectOfType<UIMatchLoadingPopup>());
            Assert.True(GameManager.Instance.GameMode.MatchInProgress);
        }

        [Fact]
        public void LoadingScreenStopsWaitingForAPlayerWhoNeverReportsAfterItsTimeout()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();
            EnterMatchRoom();
            AddRival("Silent");
            string level = (string)PhotonNetwork.room.CustomProperties["Level"];
            Assert.True(UnityHost.RunUntil(() => Active == level, 400));
            // The rival never reports, so the wait measured from the map load should end at the
            // loading timeout, about twelve seconds.
            float loaded = Time.time;

            Assert.True(UnityHost.RunUntil(() => !GameManager.IsPaused, 400));

            Assert.InRange(Time.time - loaded, 11.9f, 12.2f);
            UnityHost.RunFrame();
            Assert.Null(Object.FindObjectOfType<UIMatchLoadingPopup>());
        }

        [Fact]
        public void HitsScoreDamageAndTheKillBonusForTheAttackersTeamButSelfDamageScoresNothing()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();
            EnterMatchRoom();
            PhotonPlayer rival = AddRival("Rival");
            PlayMatch(rival);
            Team blue = TeamManager.Instance.Teams[0], red = TeamManager.Instance.Teams[1];
            Assert.Equal("0", Text(Hud, "AllyScore"));

            // Worked scores: the 12.2 hit counts as 13, the killing hit adds 4 plus a 10 kill
            // bonus, so the local team has 27; the rival's 7 sent through the syncer goes to team
            // 1.
            Hit(Me, rival, 12.2f, false);
            Hit(Me, rival, 4f, true);
            PhotonServer.SendRpc(rival, SyncerView, "RpcRecordHit", rival, Me, 7, false);
            UnityHost.RunFrames(2);

            Assert.Equal(13 + 4 + 10, blue.Score);
            Assert.Equal(7, red.Score);
            Assert.Equal(27, PlayerInfoManager.Instance.Score(Me.NickName));
            Assert.Equal(1, PlayerInfoManager.Instance.Kills(Me.NickName));
            Assert.Equal(1, PlayerInfoManager.Instance.Deaths("Rival"));
            Assert.Equal(1, blue.Kills);
            Assert.Equal(1, red.Deaths);
            Assert.Equal("27", Text(Hud, "AllyScore"));
            Assert.Equal("7", Text(Hud, "OpponentScore"));

            // Hitting oneself adds no score; the self kill counts as a death for the local player
            // and as a kill for the other team.
            Hit(Me, Me, 30f, false);
            Hit(Me, Me, 30f, true);

            Assert.Equal(27, blue.Score);
            Assert.Equal(27, PlayerInfoManager.Instance.Score(Me.NickName));
            Assert.Equal(1, PlayerInfoManager.Instance.Deaths(Me.NickName));
            Assert.Equal(1, red.Kills);
        }

        [Fact]
        public void LateJoinerFromTheRoomListJoinsTheRunningMatchAndGetsItsScores()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();
            // The running room lists its properties in the lobby so the room-list search sees that
            // it has started, with MatchStartTime 0.0.
            var props = new Hashtable { { "Level", "Garden" }, { "GameMode", "TimedMatch" }, { "Started", true }, { "MatchStartTime", 0.0 } };
            PhotonServer.CreateRoom("Game123Running", new RoomOptions { MaxPlayers = 8, CustomRoomProperties = props, CustomRoomPropertiesForLobby = props.Keys.Cast<string>().ToArray() });
            var hostProps = new Hashtable { { "Team", 1 }, { "CurrentLoadout", Me.CustomProperties["CurrentLoadout"] } };
            // The host sits on team 1 with a loadout and is the one the late joiner reports to.
            PhotonPlayer host = PhotonServer.AddPlayer("Host", hostProps, "Game123Running");
            // Leaving the hub room puts the client where the room-list search can run.
            PhotonConnectionManager.Instance.LeaveRoom();
            UnityHost.RunFrames(5);

            MatchMakingManager.JoinRandomOrCreateRoom(2f);
            Assert.True(UnityHost.RunUntil(() => PhotonNetwork.inRoom && GameManager.Instance.HasGameMode, 100));
            UnityHost.RunFrames(2);

            Assert.Equal("Game123Running", PhotonNetwork.room.Name);
            // The joiner's PlayerConnectedToGame goes to the host, the only other player.
            Assert.Equal(host, Sent("PlayerConnectedToGame").Single().TargetPlayer);
            PhotonServer.SendRpc(host, GameModeView, "TryStartMatchRPC");
            // The host's TryStartMatchRPC makes the joiner load Garden and send one
            // RpcInitScoreRequest, whose first parameter is the local player.
            Assert.True(UnityHost.RunUntil(() => Active == "Garden" && Sent("RpcInitScoreRequest").Count == 1, 400));
            var hostInfo = new PlayerInfo(host, "Game123Running") { score = 40, kills = 2, deaths = 3, teamId = 1 };
            hostInfo.playerKillCount[Me.NickName] = 2;
            // In the assertions below, the packet's 5 shows as the ally score and 40 as team 1's
            // score, and the host's own counts and per-victim kill count are copied into the
            // player info.
            string scores = new PlayerInfoDataPacket(5, 40, new Dictionary<string, PlayerInfo> { { "Host", hostInfo } }).ToJson();
            PhotonServer.SendRpc(host, SyncerView, "RpcInitScoreResponse", scores);
            UnityHost.RunFrames(2);

            Assert.Equal(Me, Sent("RpcInitScoreRequest").Single().Parameters[0]);
            Assert.Equal(new[] { host }, TeamManager.Instance.Teams[1].Teammates);
            Assert.Equal(40, TeamManager.Instance.Teams[1].Score);
            Assert.Equal(40, PlayerInfoManager.Instance.Score("Host"));
            Assert.Equal(2, PlayerInfoManager.Instance.Kills("Host"));
            Assert.Equal(3, PlayerInfoManager.Instance.Deaths("Host"));
            Assert.Equal(2, PlayerInfoManager.Instance.GetPlayerInfoByName("Host").playerKillCount[Me.NickName]);
            Assert.Equal("5", Text(Hud, "AllyScore"));
            Assert.Equal("40", Text(Hud, "OpponentScore"));
        }

        [Fact]
        public void RoomListSearchWithNothingToJoinCreatesAMatchRoomAndNamesAreMadeUnique()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();
            var hub = new Hashtable { { "LobbyRoom", true } };
            foreach (string name in new[] { "Duel", "Duel(1)", "Duel(3)" })
            {
                // Rooms flagged "LobbyRoom" are hub rooms, which the room-list search is expected
                // not to join.
                PhotonServer.CreateRoom(name, new RoomOptions { MaxPlayers = 8, CustomRoomProperties = hub, CustomRoomPropertiesForLobby = new[] { "LobbyRoom" } });
            }
            PhotonConnectionManager.Instance.LeaveRoom();
            UnityHost.RunFrames(5);

            // Duel and Duel(1) are taken but Duel(2) is free, so that name is returned; a name
            // with no clash comes back unchanged.
            Assert.Equal("Duel(2)", MatchMakingManager.GetUniqueMatchName("Duel"));
            Assert.Equal("Solo", MatchMakingManager.GetUniqueMatchName("Solo"));

            MatchMakingManager.JoinRandomOrCreateRoom(1f);
            Assert.True(UnityHost.RunUntil(() => PhotonNetwork.inRoom, 100));

            // The created room name is "Game", three digits, then 36 characters of hex digits and
            // dashes, and the creator becomes master with a MatchStartTime set.
            Assert.Matches("^Game[0-9]{3}[-0-9a-f]{36}$", PhotonNetwork.room.Name);
            Assert.True(PhotonNetwork.isMasterClient);
            Assert.True(PhotonNetwork.room.CustomProperties.ContainsKey("MatchStartTime"));
            Assert.True(GameManager.Instance.HasGameMode);
        }

        [Fact]
        public void EmptyRoomRestartLeavesTheRoomAndQueuesAgain()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();
            EnterMatchRoom();
            string first = PhotonNetwork.room.Name;

            // Restarting from a room with nobody else in it sends a second first-time queue
            // request and joins a new room, staying in the matchmaking scene.
            MatchMakingManager.RestartMatchmaking();

            Assert.True(UnityHost.RunUntil(() => Received("EnterMatchmaking", false) == 2, 100));
            Assert.True(UnityHost.RunUntil(() => PhotonNetwork.inRoom, 100));
            Assert.NotEqual(first, PhotonNetwork.room.Name);
            Assert.Equal("Matchmaking", Active);
        }

        [Fact]
        public void ARoomLeftWithOnePlayerRestartsMatchmakingAfterAMinute()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            // The threshold is turned off so the match never starts; the rival joins and leaves,
            // leaving the local player alone.
            PlayFab.PlayFabTitle.TitleData["minimumStartingPlayers"] = "0";
            BootToLobby();
            EnterMatchRoom();
            string first = PhotonNetwork.room.Name;
            PhotonServer.RemovePlayer(AddRival("Rival"));
            UnityHost.RunFrames(2);
            float alone = Time.time;

            Assert.True(UnityHost.RunUntil(() => PhotonNetwork.inRoom && PhotonNetwork.room.Name != first, 1400));
            // The restart comes sixty to sixty-one seconds after the client is left alone, and
            // counts as a first-time queue request, not a retry.
            Assert.InRange(Time.time - alone, 60f, 61f);
            Assert.Equal(2, Received("EnterMatchmaking", false));
        }

        [Fact]
        public void ARoomListJoinThatSucceededOrWasQuitStartsNoSearchOnALaterFailedJoin()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();
            var props = new Hashtable { { "Level", "Garden" }, { "GameMode", "TimedMatch" }, { "Started", false } };
            PhotonServer.CreateRoom("Game123Open", new RoomOptions { MaxPlayers = 8, CustomRoomProperties = props, CustomRoomPropertiesForLobby = props.Keys.Cast<string>().ToArray() });
            PhotonPlayer host = PhotonServer.AddPlayer("Host", null, "Game123Open");
            PhotonConnectionManager.Instance.LeaveRoom();
            UnityHost.RunFrames(5);
            MatchMakingManager.JoinRandomOrCreateRoom(2f);
            Assert.True(UnityHost.RunUntil(() => PhotonNetwork.inRoom, 100));

            // A failed join after a room-list join has succeeded must not start a search; after
            // forty frames the client is in no room.
            PhotonConnectionManager.Instance.JoinRoom("GoneRoom");
            UnityHost.RunFrames(40);
            Assert.False(PhotonNetwork.inRoom);

            // With the host gone, a new search is started and quit at once; after two hundred
            // frames the client should be back in the hub room rather than in a room made by that
            // search.
            PhotonServer.RemovePlayer(host);
            MatchMakingManager.JoinRandomOrCreateRoom(2f);
            MatchMakingManager.QuitMatchMaking();
            UnityHost.RunFrames(200);
            Assert.Equal("Lobby", PhotonNetwork.room.Name);
        }

        [Fact]
        public void LeavingTheQueueWhileTheAssignedRoomIsJoiningIgnoresThatJoinsFailure()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();
            QueueForAClosedAssignedRoom();

            // Quitting while the closed assigned room is being joined returns the client to the
            // hub and the join's failure sends no retry.
            MatchMakingManager.QuitMatchMaking();

            Assert.True(UnityHost.RunUntil(() => Active == "Lobby" && PhotonNetwork.inRoom, 200));
            UnityHost.RunFrames(20);
            Assert.Equal("Lobby", PhotonNetwork.room.Name);
            Assert.Equal(0, Received("EnterMatchmaking", true));
        }

        [Fact]
        public void ClockRunsDownThenTheMatchEndsWithResultsAndRewardsAndRestarts()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            // A 60-second match so the clock can be run to the end within the test.
            PlayFab.PlayFabTitle.TitleData["roomMatchLength"] = "60";
            BootToLobby();
            EnterMatchRoom();
            // Joiners go to the smaller team in turn, so Mate joins the local team while Rival and
            // Second are opponents.
            PhotonPlayer rival = AddRival("Rival"), mate = AddRival("Mate"), second = AddRival("Second");
            PlayMatch(rival, mate, second);
            double start = GameManager.Instance.GameMode.MatchStartTime;
            TextMeshProUGUI timer = Hud.Find("Timer").GetComponent<TextMeshProUGUI>();
            UnityHost.RunFrame();
            // Right after play begins the clock reads between 00:45 and 00:59 and is white.
            Assert.Matches("^00:(5[0-9]|4[5-9])$", timer.text);
            Assert.Equal(Color.white, timer.color);
            // Worked totals: the local kill gives 20 plus the 10 bonus, 30 for the local team;
            // Second's 12 and Rival's 8 give the opponents 20.
            Hit(Me, rival, 20f, true);
            PhotonServer.SendRpc(second, SyncerView, "RpcRecordHit", second, Me, 12, false);
            PhotonServer.SendRpc(rival, SyncerView, "RpcRecordHit", rival, Me, 8, false);

            Assert.True(UnityHost.RunUntil(() => timer.text == "00:29", 800));
            // The clock has turned red by the time it reads 00:29.
            Assert.Equal(Color.red, timer.color);
            Assert.True(UnityHost.RunUntil(() => EndPanel.gameObject.activeSelf, 800));

            // The match ends sixty to 60.2 seconds after its start time, team one wins, the game
            // pauses and the cursor is freed.
            Assert.InRange(Time.time - start, 60f, 60.2f);
            Assert.Equal(Enums.TeamNumbers.One, GameManager.Instance.WinningTeam);
            Assert.True(GameManager.IsPaused);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Assert.True(EndPanel.Find("Win").gameObject.activeSelf);
            Assert.False(EndPanel.Find("Lose").gameObject.activeSelf);
            Assert.Equal("30", Text(EndPanel, "AllyScore"));
            Assert.Equal("20", Text(EndPanel, "OpponentScore"));
            Transform opponents = EndPanel.Find("OpponentTeam");
            // Opponents are listed by score, Second's 12 before Rival's 8, and only the top player
            // of each team gets the MVP marker.
            Assert.Equal(new[] { "Second", "Rival" }, opponents.Cast<Transform>().Select(p => Text(p, "Name")));
            Assert.Equal(new[] { true, false }, opponents.Cast<Transform>().Select(p => p.Find("Mvp").gameObject.activeSelf));
            Transform mine = EndPanel.Find("AllyTeam").GetChild(0);
            Assert.Equal("30", Text(mine, "Score"));
            Assert.True(mine.Find("SelfIcon").GetComponent<Image>().enabled);
            Assert.Equal(new[] { true, false }, EndPanel.Find("AllyTeam").Cast<Transform>().Select(p => p.Find("Mvp").gameObject.activeSelf));
            Assert.Equal("1", Text(EndPanel, "Stats/Kills"));
            Assert.Equal("0", Text(EndPanel, "Stats/Deaths"));

            // The report: 10 ST + 5 a kill + 25 for the win; 3 GP for the win.
            Assert.True(UnityHost.RunUntil(() => EndPanel.Find("ST").gameObject.activeSelf, 20));
            Assert.Equal("+ 40", Text(EndPanel, "ST/Amount"));
            Assert.Equal("+ 3", Text(EndPanel, "GP/Amount"));
            Assert.Null(EndPanel.Find("CurrencyLoading"));
            Assert.Equal("9", Text(EndPanel, "Countdown/Timer"));

            // A player who leaves during the end screen keeps a plate, marked PlayerLeft.
            PhotonServer.RemovePlayer(rival);
            UnityHost.RunFrames(2);
            Assert.True(opponents.GetChild(1).Find("PlayerLeft").gameObject.activeSelf);

            Assert.True(UnityHost.RunUntil(() => GameManager.Instance.GameMode.MatchInProgress, 400));
            // The next round starts 69.9 to 70.3 seconds after the first: the sixty-second match
            // plus about ten seconds on the end screen; scores are reset.
            Assert.InRange(GameManager.Instance.GameMode.MatchStartTime - start, 69.9, 70.3);
            Assert.Equal(0, TeamManager.Instance.Teams[0].Score);
            Assert.Equal(0, PlayerInfoManager.Instance.Score(Me.NickName));
            PlayMatch(mate, second);
            // With the mate and Second reporting in, play resumes and the fresh clock reads 00:5x.
            Assert.Equal("00:5", timer.text.Substring(0, 4));
        }

        [Fact]
        public void LeavingMatchmakingTellsTheServerLeavesTheRoomAndReturnsToTheHub()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();
            EnterMatchRoom();

            // Leaving sends one LeaveMatchmaking event, returns to the hub room and drops the game
            // mode.
            BackToLobby.onClick.Invoke();

            Assert.True(UnityHost.RunUntil(() => Active == "Lobby" && PhotonNetwork.inRoom, 200));
            Assert.Single(ApiServer.Received.Where(e => e.EventName == "LeaveMatchmaking"));
            Assert.Equal("Lobby", PhotonNetwork.room.Name);
            Assert.False(GameManager.Instance.HasGameMode);
        }

        [Fact]
        public void EachHubExitIsRecordedOnceAndTimedFromThatHubsEntry()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();
            EnterMatchRoom();
            BackToLobby.onClick.Invoke();
            Assert.True(UnityHost.RunUntil(() => Active == "Lobby" && PhotonNetwork.inRoom, 200));
            // Taken once the client is back in the hub, so the second exit's hub time cannot
            // exceed the time since then.
            float entered = Time.realtimeSinceStartup;

            EnterMatchRoom();

            List<DeltaDNA.RecordedEvent> exits = DeltaDNA.DDNA.Instance.RecordedEvents.Where(e => e.Name == "exitedHUB").ToList();
            // One exitedHUB event per press of the battle button, the second one with reason
            // "matching".
            Assert.Equal(2, exits.Count);
            Assert.Equal("matching", exits[1].Parameters["hub_exit_reason"]);
            Assert.True(System.Convert.ToSingle(exits[1].Parameters["hub_time"]) <= Time.realtimeSinceStartup - entered);
        }

        [Fact]
        public void KillFeedShowsEachKillForItsTimeAndTheScoreboardSortsEachTeam()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();
            EnterMatchRoom();
            PhotonPlayer rival = AddRival("Rival"), mate = AddRival("Mate");
            PlayMatch(rival, mate);
            Transform myTeam = Hud.Find("Leaderboard/MyTeam"), otherTeam = Hud.Find("Leaderboard/OtherTeam");
            // Both ally scores are zero here, so the ally rows are compared without regard to
            // order.
            Assert.Equal(new[] { Me.NickName, "Mate" }.OrderBy(n => n), myTeam.Cast<Transform>().Select(p => Text(p, "Name")).OrderBy(n => n));
            Assert.Equal(new[] { "Rival" }, otherTeam.Cast<Transform>().Select(p => Text(p, "Name")));

            PhotonServer.SendRpc(mate, SyncerView, "RpcRecordHit", mate, rival, 9, false);
            UnityHost.RunFrames(2);
            // The mate's 9 points put Mate above the local player; the local kill's 30 plus 10
            // puts the local player back on top.
            Assert.Equal(new[] { "Mate", Me.NickName }, myTeam.Cast<Transform>().Select(p => Text(p, "Name")));
            Hit(Me, rival, 30f, true);
            Assert.Equal(new[] { Me.NickName, "Mate" }, myTeam.Cast<Transform>().Select(p => Text(p, "Name")));

            var emotes = ScriptableObject.CreateInstance<EmoticonList>();
            var bleh = new EmoticonData { type = Constants.Emote.Bleh, sprite = Resources.Load<Sprite>("Bleh") };
            SetField(emotes, "_emoticons", new List<EmoticonData> { bleh });
            var broadcaster = new GameObject("Emotes");
            // The broadcaster stays inactive until its view ID and emote list are set, so it
            // starts with them; the rival's emote then shows on the rival's row of the other
            // team's leaderboard.
            broadcaster.SetActive(false);
            broadcaster.AddComponent<PhotonView>().viewID = 5;
            SetField(broadcaster.AddComponent<EmoteBroadcaster>(), "_emoteList", emotes);
            broadcaster.SetActive(true);
            PhotonServer.SendRpc(rival, 5, "RpcTriggerEmote", rival, Constants.Emote.Bleh);
            UnityHost.RunFrames(2);
            Assert.Equal(bleh.sprite, otherTeam.GetChild(0).Find("Emote/Image").GetComponent<Image>().sprite);

            GameManager.Instance.RaisePlayerKilled(new DamageInfo { Attacker = Me, Victim = rival, TypeOfDamage = Enums.DamageType.ByWeapon });
            UnityHost.RunFrame();
            Transform plate = Hud.Find("KillFeed").GetChild(0);
            Assert.Equal(Me.NickName, Text(plate, "Killer"));
            Assert.Equal("Rival", Text(plate, "Victim"));
            Assert.Equal(Constants.TeamConstants.AllyColor, plate.Find("KillerBG").GetComponent<Image>().color);
            Assert.Equal(Constants.TeamConstants.OpponentColor, plate.Find("VictimBG").GetComponent<Image>().color);
            // A suicide carries no attacker, so the victim's name is shown as the killer and the
            // victim text is empty.
            GameManager.Instance.RaisePlayerKilled(new DamageInfo { Victim = mate, TypeOfDamage = Enums.DamageType.BySuicide });
            UnityHost.RunFrame();
            Transform suicide = Hud.Find("KillFeed").GetChild(1);
            Assert.Equal("Mate", Text(suicide, "Killer"));
            Assert.Equal("", Text(suicide, "Victim"));

            float shown = Time.time;
            Assert.True(UnityHost.RunUntil(() => !plate.gameObject.activeSelf, 80));
            // A kill plate hides about 3.4 to 3.7 seconds after it is shown.
            Assert.InRange(Time.time - shown, 3.4f, 3.7f);
            GameManager.Instance.RaisePlayerKilled(new DamageInfo { Attacker = rival, Victim = Me, TypeOfDamage = Enums.DamageType.ByWeapon });
            UnityHost.RunFrame();
            // The next kill reuses the hidden plate instead of adding a third, so it now names
            // Rival as the killer.
            Assert.Equal(2, Hud.Find("KillFeed").childCount);
            Assert.Equal("Rival", Text(plate, "Killer"));
        }

        [Fact]
        public void UserStatisticsComeAfterLoginAndAgainAfterAMatchReport()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            // The account's stored statistics are set before login so the client reads them when
            // it boots.
            PlayFab.PlayFabTitle.AddAccount(SystemInfo.deviceUniqueIdentifier).Statistics["totalKills"] = 7;
            BootToLobby();
            Assert.Equal(7, UserStatisticsManager.GetUserStat(Enums.UserStat.totalKills));
            Assert.Equal(0, UserStatisticsManager.GetUserStat(Enums.UserStat.gamesWon));

            // The asserted results tie this call with 120f to one game won and two minutes played,
            // sent after the match report.
            PlayerInfoManager.Instance.RecordMatchEnd(1, 1, 120f);

            Assert.True(UnityHost.RunUntil(() => UserStatisticsManager.GetUserStat(Enums.UserStat.gamesWon) == 1, 20));
            Assert.Equal(2, UserStatisticsManager.GetUserStat(Enums.UserStat.minutesPlayed));
        }

        [Fact]
        public void KillSwitchMessageRereadsTheTitleDataAndShutsDownWhenServersAreUnavailable()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();
            // The settings menu component is disabled and kept across scene loads so that only the
            // shutdown can destroy it.
            Add<SystemMessageManager>("SystemMessages");
            var settingsMenu = new GameObject("Settings");
            settingsMenu.SetActive(false);
            var settings = settingsMenu.AddComponent<UIGameSettingsManager>();
            settings.enabled = false;
            settingsMenu.SetActive(true);
            Object.DontDestroyOnLoad(settingsMenu);
            UnityHost.RunFrame();
            var killSwitch = new ChatMessage(SystemMessageManager.KILL_SWITCH_MESSAGE, "Admin", "general", "", 0, true, true);

            // With servers available, the kill switch message rereads the title data and leaves
            // the client in the hub.
            ApiServer.PublishMessage("general", killSwitch);
            UnityHost.RunFrames(120);
            Assert.Equal("Lobby", Active);

            PlayFab.PlayFabTitle.TitleData["serversUnavailable"] = "true";
            ApiServer.PublishMessage("general", killSwitch);
            UnityHost.RunFrames(90);
            Assert.Equal("Lobby", Active);
            // With servers marked unavailable, the client is still in the hub after ninety frames
            // and reaches the shutdown scene within thirty more.
            Assert.True(UnityHost.RunUntil(() => Active == "ServerShutdownScene", 30));

            // Unity's overloaded equality reports a destroyed object as null, which Assert.Null
            // would not see on the C# reference.
            Assert.True(settings == null);
            Assert.False(PhotonNetwork.connected);
        }

        [Fact]
        public void ShutdownPopupShowsTheMinutesLeftAndCountdownCountsDownThenHides()
        {
            // Builds its objects without the fresh-program guard or a lobby boot.
            var popup = Add<ServerShutdownPopup>("ShutdownPopup");
            SetField(popup, "_timeRemaining", Add<TextMeshProUGUI>("Minutes", popup.transform));
            var countdown = Add<UICountdown>("Countdown");
            SetField(countdown, "_countdown", Add<TextMeshProUGUI>("Time", countdown.transform));
            SetField(countdown, "_description", Add<TextMeshProUGUI>("Description", countdown.transform));
            UnityHost.RunFrame();
            // The countdown stays hidden until a countdown is started.
            Assert.False(countdown.gameObject.activeSelf);

            popup.Show(DateTime.UtcNow.AddMinutes(10).AddSeconds(5));
            countdown.StartCountdown(2f, " sec", "Respawning");
            UnityHost.RunFrame();

            // Ten minutes and five seconds left shows as "10 minutes remaining".
            Assert.Equal("10 minutes remaining", Text(popup.transform, "Minutes"));
            Assert.Equal("2 sec", Text(countdown.transform, "Time"));
            Assert.Equal("Respawning", Text(countdown.transform, "Description"));
            UnityHost.RunFrames(25);
            Assert.Equal("1 sec", Text(countdown.transform, "Time"));
            // Starting again resets the count to two seconds, so the countdown is still shown
            // twenty frames later and hides within thirty more.
            countdown.StartCountdown(2f, " sec", "Respawning");
            UnityHost.RunFrames(20);
            Assert.True(countdown.gameObject.activeSelf);
            Assert.True(UnityHost.RunUntil(() => !countdown.gameObject.activeSelf, 30));
        }
    }
}
