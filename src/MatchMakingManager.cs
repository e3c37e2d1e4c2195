/*
 * Moves the player between the shared lobby room and match rooms over Photon, and drives scene
 * loads, room creation and analytics along the way. Most steps are asynchronous: a method
 * subscribes a private handler to a PhotonConnectionManager event and starts the network call, and
 * the handler unsubscribes itself when the event fires. Every path therefore has to remove its
 * handlers, or they fire again on later room events. The random-room search runs as a coroutine on
 * GameManager, polling the filtered room list every 0.25 s until its time budget is spent, then
 * runs a fallback that creates a room. Static fields carry state between these callbacks: the
 * fallback action, the search timer, the popup guard and the matchmaking start time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Analytics;
using Analytics.Schemas;
using Cloud;
using ExitGames.Client.Photon;
using Node;
using Photon;
using Snails;
using UnityEngine;
using Utils;
using Random = UnityEngine.Random;

public static class MatchMakingManager
{
    #region Event Registration
    /// <summary>
    /// Backing delegate for EnteringMatchmaking. The explicit add/remove accessors let this class
    /// check it for null and invoke it directly in JoinRandomRoomOnLeaveRoom.
    /// </summary>
    private static Action _enteringMatchmaking;

    public static event Action EnteringMatchmaking
    {
        add { _enteringMatchmaking += value; }
        remove { _enteringMatchmaking -= value; }
    }

    /// <summary>
    /// Backing delegate for MatchMakingFailed, raised only from HandleMatchMakingFailed after the
    /// player presses the error popup's button.
    /// </summary>
    private static Action _matchMakingFailed;

    public static event Action MatchMakingFailed
    {
        add { _matchMakingFailed += value; }
        remove { _matchMakingFailed -= value; }
    }
    #endregion

    private const string DEFAULT_ROOM_NAME = "Game";

    /// <summary>
    /// Keys of the room properties Photon includes when listing rooms to clients outside them. The
    /// filters below read Level, GameMode, PrivateMatch and LobbyRoom from that listing.
    /// </summary>
    private static string[] _publiclyViewedRoomProperties = new string[]
    {
        "TeamCount",
        "GameMode",
        "FF",
        "Level",
        "Started",
        "PrivateMatch",
        "Invites",
        "MatchLength",
        "MatchEndPoint",
        "IsChallenge",
        "Rank",
        "HasEnded",
        "OwnerLevel",
        "MatchStartServerTime",
        "LobbyRoom",
    };

    /// <summary>
    /// Fallback run when a search ends without finding a room. It is cleared once a join is
    /// attempted or the fallback has run, so it fires at most once per search.
    /// </summary>
    private static Action _joinRoomFailed;
    /// <summary>
    /// Stops error popups from stacking: it is set when a popup is shown and reset only when that
    /// popup's button handler runs.
    /// </summary>
    private static bool _errorPopupActive;
    /// <summary>
    /// Time.time of the last search start or join attempt. TryJoinRandomRoomForSeconds adds the
    /// time since then to the search timer.
    /// </summary>
    private static float _lastRoomJoinAttemptTime;
    private static Coroutine _joinRandomRoomRoutine;
    /// <summary>
    /// Search time used so far, in seconds, compared against the coroutine's duration.
    /// </summary>
    private static float _joinRandomRoomTimer = 0f;
    /// <summary>
    /// realtimeSinceStartup when matchmaking was entered, used to report how long the player waited
    /// before quitting.
    /// </summary>
    private static float _matchingTimer = 0f;

    /// <summary>
    /// A new value between 4 and 8 seconds on each read, so repeated retries use different search
    /// lengths.
    /// </summary>
    private static float RandomQuerySearchTime { get { return Random.Range(4f, 8f); } }

    public static void Init()
    {
        _errorPopupActive = false;
    }

    /// <summary>
    /// If already in a room, it leaves first and continues in JoinRandomRoomOnLeaveRoom once
    /// LeftRoom fires. Otherwise it continues at once. The analytics event and start time are
    /// recorded immediately in both cases, before any leave completes.
    /// </summary>
    public static void EnterMatchmaking()
    {
        UserManager.LogMatchmakingJoined();

        if (PhotonNetwork.inRoom)
        {
            PhotonConnectionManager.Instance.LeftRoom += JoinRandomRoomOnLeaveRoom;
            PhotonConnectionManager.Instance.LeaveRoom();
        }
        else
        {
            JoinRandomRoomOnLeaveRoom();
        }

        Analytics.AnalyticsManager.RecordEvent(new Analytics.Schemas.JoinedMatchmakingEvent(1u,
                                                                                 false,
                                                                                 Analytics.Schemas.MatchType.team_death_match));

        _matchingTimer = Time.realtimeSinceStartup;
    }


    /// <summary>
    /// It removes itself first so repeated calls keep at most one subscription. While in a room it
    /// resubscribes and leaves, so it runs again once out of the room and then enters matchmaking
    /// without a scene load.
    /// </summary>
    public static void RestartMatchmaking()
    {
        PhotonConnectionManager.Instance.LeftRoom -= RestartMatchmaking;

        if (PhotonNetwork.inRoom)
        {
            PhotonConnectionManager.Instance.LeftRoom += RestartMatchmaking;
            PhotonConnectionManager.Instance.LeaveRoom();
        }
        else
        {
            MatchmakingClient.Instance.EnterMatchmaking(false);
        }
    }

    /// <summary>
    /// Runs either directly or as the LeftRoom handler. It removes itself so later room leaves do
    /// not re-enter matchmaking.
    /// </summary>
    private static void JoinRandomRoomOnLeaveRoom()
    {
        if (_enteringMatchmaking != null)
        {
            _enteringMatchmaking();
        }

        PhotonConnectionManager.Instance.LeftRoom -= JoinRandomRoomOnLeaveRoom;

        SceneLoader.LoadMatchmaking();

        MatchmakingClient.Instance.EnterMatchmaking(false);
    }

    /// <summary>
    /// Stops the search coroutine and drops the join-failure retry before leaving, so neither can
    /// start a new search or join after the player quits.
    /// </summary>
    public static void QuitMatchMaking()
    {
        //Cleanup matchmaking
        MatchmakingClient.Instance.LeaveMatchmaking();
        if (_joinRandomRoomRoutine != null)
        {
            GameManager.Instance.StopCoroutine(_joinRandomRoomRoutine);
            _joinRandomRoomRoutine = null;
            
        }
        PhotonConnectionManager.Instance.PhotonJoinRoomFailed -= RetryJoinRandomRoom;
 
        // This also covers a join that is still in progress. Without it, a room joined late would
        // keep the player there after they quit; a join that fails leaves no room to leave.
        if (PhotonConnectionManager.Instance.IsJoiningOrHasJoinedRoom)
        {
            // The same handler is hooked to both the leave and the join failure, so the lobby
            // loads whichever of the two ends the pending join.
            PhotonConnectionManager.Instance.LeftRoom += OnLeftRoomFromMatchMaking;
            PhotonConnectionManager.Instance.PhotonJoinRoomFailed += OnLeftRoomFromMatchMaking;
            PhotonConnectionManager.Instance.LeaveRoom();
        }
        else
        {
            OnLeftRoomFromMatchMaking();
        }
    }

    /// <summary>
    /// Removes both subscriptions so the other event cannot run it a second time. Example:
    /// matchmaking entered at 100 s and this running at 112.5 s records a wait of 12.5 s.
    /// </summary>
    private static void OnLeftRoomFromMatchMaking()
    {
        PhotonConnectionManager.Instance.LeftRoom -= OnLeftRoomFromMatchMaking;
        PhotonConnectionManager.Instance.PhotonJoinRoomFailed -= OnLeftRoomFromMatchMaking;
        GameManager.Instance.LoadLobby(Enums.LobbySpawn.MatchmakingGate);

        float matchmakingCancelTime = Time.realtimeSinceStartup - _matchingTimer;

        Analytics.AnalyticsManager.RecordEvent(new Analytics.Schemas.LeftMatchmakingEvent(1u,
                                                                             LeftMatchmakingEvent.Reason.user_abandon,
                                                                             false,
                                                                             MatchType.team_death_match,
                                                                             matchmakingCancelTime));
    }

    /// <summary>
    /// Joins the fixed "Lobby" room, creating it if absent. Handlers are removed before being
    /// added, so repeated calls keep one subscription each. When disconnected, it reconnects and
    /// calls LoadLobby again on success, or loads the bootloader on failure.
    /// </summary>
    public static void LoadLobby()
    {
        if (PhotonNetwork.connected)
        {
            PhotonConnectionManager.Instance.JoinedRoom -= LoadLobbyScene;
            PhotonConnectionManager.Instance.JoinedRoom += LoadLobbyScene;

            PhotonConnectionManager.Instance.CreatedRoom -= CreatedLobbyRoom;
            PhotonConnectionManager.Instance.CreatedRoom += CreatedLobbyRoom;

            //Join Lobby
            PhotonConnectionManager.Instance.JoinOrCreateRoom("Lobby",
                                                       GetLobbyRoomConfig());
            
        }
        else
        {
            PhotonConnectionManager.Instance.ReconnectToPhoton(LoadLobby, SceneLoader.LoadBootloader);
        }
    }

    /// <summary>
    /// Fires only when this client created the lobby room rather than joining an existing one. It
    /// unsubscribes so the empty-lobby notification is sent once.
    /// </summary>
    private static void CreatedLobbyRoom(Room room)
    {
        PhotonConnectionManager.Instance.CreatedRoom -= CreatedLobbyRoom;
        CloudCodeManager.RunCloudScript(Enums.CloudCodeFunctionNames.SendEmptyLobbyNotification, new SendEmptyLobbyNotificationRequest());
    }

    /// <summary>
    /// Copies Photon's room list and keeps only lobby rooms with space left, dropping full rooms
    /// and rooms without a true LobbyRoom property.
    /// </summary>
    private static List<RoomInfo> GetFilteredLobbyRoomList()
    {
        List<string> levelFilter = GameSettingsManager.Instance.FilterLevel;
        List<Enums.GameModeType> gameModeFilter = GameSettingsManager.Instance.FilterGameMode;


        List<RoomInfo> roomList = PhotonNetwork.GetRoomList().ToList();
        roomList.RemoveAll(room => IsFull(room) || IsNotLobby(room));
        return roomList;
    }

    /// <summary>
    /// Resets the shared game settings and sets LobbyRoom before calling GetRoomProperties, which
    /// reads them. This is how the lobby room gets the LobbyRoom flag that IsLobby checks.
    /// Convert.ToByte throws OverflowException if the configured maximum is outside 0–255.
    /// </summary>
    private static Room GetLobbyRoomConfig()
    {
        GameSettingsManager.Instance.ResetGameSettings();
        GameSettingsManager.Instance.LobbyRoom = true;

        return new Room(Constants.SceneNames.Scenes.Lobby.ToString(),
                        new RoomOptions
                        {
                            IsOpen = true,
                            IsVisible = true,
                            MaxPlayers = Convert.ToByte(ConfigDataManager.GetConfigDataInt(Enums.ConfigDataKeys.lobbyMaxPlayers)),
                            CustomRoomProperties = GameSettingsManager.Instance.GetRoomProperties(),
                            CustomRoomPropertiesForLobby = _publiclyViewedRoomProperties 
                        });
    }

    private static void JoinLobbyRoomFailed()
    {
        Debug.LogError("Failed to join the lobby");
    }

    /// <summary>
    /// JoinedRoom handler set up by LoadLobby. It unsubscribes before loading the lobby scene so
    /// later joins do not reload it.
    /// </summary>
    private static void LoadLobbyScene(Room room)
    {
        PhotonConnectionManager.Instance.JoinedRoom -= LoadLobbyScene;
        PhotonConnectionManager.Instance.PhotonJoinRoomFailed -= JoinLobbyRoomFailed;
        SceneLoader.LoadLobby();
    }

    /// <summary>
    /// Parameterless overload so a public room creation fits the Action fallback used by the
    /// search.
    /// </summary>
    private static void CreateNewRoom()
    {
        CreateNewRoom(false);
    }

    /// <summary>
    /// Creates a match room named with a random number and GUID. The outcome arrives through the
    /// CreatedRoom and PhotonCreateRoomFailed handlers that GenerateMatchRoomOptions subscribes.
    /// </summary>
    public static void CreateNewRoom(bool isPrivate)
    {
        PhotonConnectionManager.Instance.CreateRoom(GenerateMatchRoomOptions(GetUniqueRoomName(), isPrivate));
    }

    /// <summary>
    /// Writes the match settings into the shared GameSettingsManager singleton first, because
    /// GetRoomProperties builds the room properties from it. A private room gets a random GUID
    /// password. Each call adds the created and failed handlers, and each handler removes itself
    /// when it fires.
    /// </summary>
    public static Room GenerateMatchRoomOptions(string roomName, bool isPrivate)
    {
        //Set up game settings
        GameSettingsManager.Instance.ResetGameSettings();
        GameSettingsManager.Instance.MatchLength = ConfigDataManager.GetConfigDataFloat(Enums.ConfigDataKeys.roomMatchLength);
        GameSettingsManager.Instance.RoomName = roomName;
        GameSettingsManager.Instance.LevelName = Constants.SceneNames.GetRandomMap();
        GameSettingsManager.Instance.NumberOfTeams = 2;
        GameSettingsManager.Instance.CurrentGameMode = Enums.GameModeType.TimedMatch;
        GameSettingsManager.Instance.Password = isPrivate ? Guid.NewGuid().ToString() : string.Empty;
        GameSettingsManager.Instance.FriendlyFire = false;
        GameSettingsManager.Instance.GameStarted = false;

        PhotonConnectionManager.Instance.CreatedRoom += CreatedRoom;
        PhotonConnectionManager.Instance.PhotonCreateRoomFailed += CreateRoomFailed;

        //configure room properties and game mode
        return new Room(GameSettingsManager.Instance.RoomName,
                        new RoomOptions
                        {
                            CustomRoomProperties = GameSettingsManager.Instance.GetRoomProperties(),
                            CustomRoomPropertiesForLobby = _publiclyViewedRoomProperties,
                            IsVisible = true,
                            IsOpen = true,
                            MaxPlayers = 8
                        });
    }

    /// <summary>
    /// Once the room exists, hooks the join handlers and stamps MatchStartTime with
    /// PhotonNetwork.time, the server clock. It writes the room's property table back with the new
    /// key added.
    /// </summary>
    private static void CreatedRoom(Room room)
    {
        PhotonConnectionManager.Instance.CreatedRoom -= CreatedRoom;
        PhotonConnectionManager.Instance.JoinedRoom += JoinedRoom;
        PhotonConnectionManager.Instance.PhotonJoinRoomFailed += JoinRoomFailed;

        ExitGames.Client.Photon.Hashtable setValue = room.CustomProperties;
        setValue["MatchStartTime"] = PhotonNetwork.time;

        room.SetCustomProperties(setValue);
    }

    /// <summary>
    /// Clears the join handlers, including the retry, so a failed join to some other room later
    /// does not restart the search.
    /// </summary>
    private static void JoinedRoom(Room room)
    {
        PhotonConnectionManager.Instance.JoinedRoom -= JoinedRoom;
        PhotonConnectionManager.Instance.PhotonJoinRoomFailed -= JoinRoomFailed;
        PhotonConnectionManager.Instance.PhotonJoinRoomFailed -= RetryJoinRandomRoom;
    }

    /// <summary>
    /// Unsubscribes, then shows a retry popup only if none is already open. The popup's button
    /// calls HandleMatchMakingFailed.
    /// </summary>
    private static void JoinRoomFailed()
    {
        PhotonConnectionManager.Instance.PhotonJoinRoomFailed -= JoinRoomFailed;

        if (_errorPopupActive == false)
        {
            _errorPopupActive = true;
            UIConfirmMenu.CreateErrorPopup(Constants.Messages.MatchmakingMessages.FAILED_TO_JOIN_GAME, HandleMatchMakingFailed, Constants.Messages.ButtonMessages.RETRY);
        }
    }

    /// <summary>
    /// Same pattern as JoinRoomFailed, for room creation. It shares the popup guard, so at most one
    /// of the two popups is open.
    /// </summary>
    private static void CreateRoomFailed()
    {
        PhotonConnectionManager.Instance.PhotonCreateRoomFailed -= CreateRoomFailed;

        if (_errorPopupActive == false)
        {
            _errorPopupActive = true;
            UIConfirmMenu.CreateErrorPopup(Constants.Messages.PhotonErrorMessages.Create_ROOM_FAILED, HandleMatchMakingFailed, Constants.Messages.ButtonMessages.RETRY);
        }
    }

    /// <summary>
    /// Clears the popup guard first so a later failure can show a popup again, then notifies
    /// MatchMakingFailed listeners.
    /// </summary>
    private static void HandleMatchMakingFailed()
    {
        _errorPopupActive = false;

        if (_matchMakingFailed != null)
        {
            _matchMakingFailed();
        }
    }

    private static string GetUniqueRoomName()
    {
        // Random.Range with int arguments excludes the upper bound, giving 100–999. For example,
        // 437 yields "Game437" followed by a GUID string.
        int randomNumber = Random.Range(100, 1000);
        string roomName = DEFAULT_ROOM_NAME + randomNumber + Guid.NewGuid().ToString();
        return roomName;
    }



    /// <summary>
    /// Copies Photon's cached room list and removes any room that fails a filter. A null level or
    /// game-mode filter lets every room through on that field.
    /// </summary>
    private static List<RoomInfo> GetFilteredRoomList()
    {
        List<string> levelFilter = GameSettingsManager.Instance.FilterLevel;
        List<Enums.GameModeType> gameModeFilter = GameSettingsManager.Instance.FilterGameMode;

        List<RoomInfo> roomList = PhotonNetwork.GetRoomList().ToList();
        roomList.RemoveAll(room => IsNotSelectedLevel(room, levelFilter) || IsNotSelectedGameMode(room, gameModeFilter) || IsPrivateMatch(room) || IsFull(room) || IsLobby(room) || IsCorrupt(room));

        return roomList;
    }

    #region Conditional Filters
    /// <summary>
    /// Checks if the room is not a selected level
    /// </summary>
    /// <param name="room"></param>
    /// <param name="levelFilter"></param>
    /// <returns></returns>
    private static bool IsNotSelectedLevel(RoomInfo room, List<string> levelFilter)
    {
        // The room's Level value is turned into a friendly scene name before lookup, so the filter
        // list must hold friendly names.
        return (levelFilter != null && levelFilter.Contains(Constants.SceneNames.GetSceneFriendlyName((string)room.CustomProperties["Level"])) == false);
    }

    /// <summary>
    /// Check if the room is not a selected game mode
    /// </summary>
    /// <param name="room"></param>
    /// <param name="gameModeFilter"></param>
    /// <returns></returns>
    private static bool IsNotSelectedGameMode(RoomInfo room, List<Enums.GameModeType> gameModeFilter)
    {
        // Enum.Parse throws if the GameMode string does not name a GameModeType member.
        return (gameModeFilter != null && gameModeFilter.Contains((Enums.GameModeType)System.Enum.Parse(typeof(Enums.GameModeType), (string)room.CustomProperties["GameMode"])) == false);
    }

    private static bool IsPrivateMatch(RoomInfo room)
    {
        // Any non-empty PrivateMatch string marks the room as private.
        return (string.IsNullOrEmpty((string)room.CustomProperties["PrivateMatch"]) == false);
    }

    /// <summary>
    /// Check if the room is full
    /// </summary>
    /// <returns></returns>
    private static bool IsFull(RoomInfo room)
    {
        // A room counts as full only when its player count equals its maximum exactly.
        return (room.MaxPlayers == room.PlayerCount);
    }

    private static bool IsLobby(RoomInfo room)
    {
        return HasAtLeastOneTrueProperty(room, "LobbyRoom");
    }

    private static bool IsNotLobby(RoomInfo room)
    {
        return !HasAtLeastOneTrueProperty(room, "LobbyRoom");
    }

    private static bool IsCorrupt(RoomInfo room)
    {
        return HasAtLeastOneTrueProperty(room, "RoomCorrupt");
    }

     /// <summary>
	/// Returns true if at least one property passed in is true
	/// </summary>
	/// <param name="room"></param>
	/// <param name="properties"></param>
	/// <returns></returns>
	private static bool HasAtLeastOneTrueProperty(RoomInfo room, params string[] properties)
    {
        if (properties == null)
        {
            return false;
        }

        // A missing key counts as false. A present value must be a bool, or the cast throws
        // InvalidCastException.
        return properties.Any(p => room.CustomProperties.ContainsKey(p) && (bool)room.CustomProperties[p]);
    }

    #endregion

	#region Join
    /// <summary>
    /// Searches for searchTime seconds and, if no room was joined, creates a new public room.
    /// </summary>
    public static void JoinRandomOrCreateRoom(float searchTime)
    {
        JoinRandomRoom(CreateNewRoom, searchTime);
    }

    /// <summary>
    /// Stores the fallback and resets the timer before starting. When disconnected, it reconnects
    /// and then runs RetryJoinRandomRoom, which uses a random 4–8 s search and CreateNewRoom
    /// instead of the arguments given here.
    /// </summary>
    private static void JoinRandomRoom(Action joinFailed, float searchTime)
    {
        _joinRoomFailed = joinFailed;
        _joinRandomRoomTimer = 0f;
        _lastRoomJoinAttemptTime = Time.time;

        //Attempt to join a room until duration ends
        if(PhotonNetwork.connected)
        {
            _joinRandomRoomRoutine = GameManager.Instance.StartCoroutine(TryJoinRandomRoomForSeconds(searchTime));
        }
        else
        {
            PhotonConnectionManager.Instance.ReconnectToPhoton(RetryJoinRandomRoom, SceneLoader.LoadBootloader);
        }
    }

    /// <summary>
    /// Used as the join-failure and reconnect handler. It does not reset _joinRandomRoomTimer, so
    /// the earlier search time counts toward the new budget. Example: 1 s spent searching, a join
    /// failing 2 s later, then a 6 s budget leaves 3 s.
    /// </summary>
    private static void RetryJoinRandomRoom()
    {
        _joinRoomFailed = CreateNewRoom;
        if (PhotonNetwork.connected)
        {
            _joinRandomRoomRoutine = GameManager.Instance.StartCoroutine(TryJoinRandomRoomForSeconds(RandomQuerySearchTime));
        }
        else
        {
            PhotonConnectionManager.Instance.ReconnectToPhoton(RetryJoinRandomRoom, SceneLoader.LoadBootloader);
        }
    }

    private static IEnumerator TryJoinRandomRoomForSeconds(float duration)
    {
        // Adds the time since the last attempt. After that, elapsed time is counted as 0.25 s per
        // empty poll rather than read from the clock.
        _joinRandomRoomTimer += Time.time - _lastRoomJoinAttemptTime;
        float timeBetweenChecks = 0.25f;
        while (_joinRandomRoomTimer < duration)
        {
            //Try to get a list of all room that are to our liking
            List<RoomInfo> roomList = GetFilteredRoomList();

            //Prioritize rooms where the game is not already done
            if (roomList.Count > 0)
            {
                // Prefers rooms whose GameAlmostDone is present and false. Rooms without the key
                // are not preferred, and if no room qualifies the full list is kept.
                List<RoomInfo> tempList = roomList.FindAll(r =>r.CustomProperties.ContainsKey("GameAlmostDone")
                    && !(bool)r.CustomProperties["GameAlmostDone"]);
                if (tempList.Count > 0)
                {
                    roomList = tempList;
                }
            }

            //If rooms are found, try to join them
            if (roomList.Count > 0)
            {
                //If the rooms are joinable, join a random one
                PhotonConnectionManager.Instance.PhotonJoinRoomFailed -= RetryJoinRandomRoom;
                // Removing before adding keeps a single subscription across repeated searches.
                PhotonConnectionManager.Instance.PhotonJoinRoomFailed += RetryJoinRandomRoom;
                // A join that succeeds drops the retry, so a later failed join elsewhere does not
                // start a new search.
                PhotonConnectionManager.Instance.JoinedRoom -= JoinedRoom;
                PhotonConnectionManager.Instance.JoinedRoom += JoinedRoom;

                // Clearing the fallback means a failed join recovers through RetryJoinRandomRoom
                // instead of creating a room.
                RoomInfo randomRoom = roomList.RandomValue();
                PhotonConnectionManager.Instance.JoinRoom(randomRoom.Name);
                _joinRoomFailed = null;
                _lastRoomJoinAttemptTime = Time.time;

                yield break;
            }

            _joinRandomRoomTimer += timeBetweenChecks;
            yield return new WaitForSeconds(timeBetweenChecks);
        }

        // Reached only when the time budget runs out with no candidate room found.
        if (_joinRoomFailed != null)
        {
            //We didn't find any games that we liked, so we will create our own game
            _joinRoomFailed();
            _joinRoomFailed = null;
        }
    }

    /// <summary>
/// This will take a game name and find names already taken and return a name that isn't taken yet
/// </summary>
/// <param name="gameName"></param>
/// <returns> New Game name that is unique and not in use.</returns>
    public static string GetUniqueMatchName(string gameName)
    {

        // Escaping makes characters such as "(" or "." in the name match literally.
        string escapedName = Regex.Escape(gameName);

        // Matches either the name followed by "(digits)" or the bare name. The full-match check
        // below rejects names that only contain one of these, such as "MyGame2".
        string pattern = escapedName + @"\(\d+\)|" + escapedName;
        Regex regex = new Regex(pattern);

        HashSet<int> numbersTaken = new HashSet<int>();
        bool needsUniqueName = false;
        foreach (RoomInfo room in PhotonNetwork.GetRoomList())
        {
            System.Text.RegularExpressions.Match match = regex.Match(room.Name);
            // Requiring the match to start at 0 and span the whole room name makes this a
            // full-string match.
            if (match.Success && match.Index == 0 && match.Length == room.Name.Length)
            {
                needsUniqueName = true;

                if (room.Name.Length > gameName.Length)
                {
                    // Example: gameName "Game" and room "Game(12)" give start 5 and length 8 - 4 -
                    // 2 = 2, so the substring is "12".
                    int startingIndex = gameName.Length + 1;
                    int length = room.Name.Length - gameName.Length - 2;
              
                    if (length > 0 && startingIndex + length < room.Name.Length)
                    {
                        int currentNameNumber = -1;
                        if (int.TryParse(room.Name.Substring(startingIndex, length), out currentNameNumber))
                        {
                            numbersTaken.Add(currentNameNumber);
                        }
                    }
                }

            }
        }

        // Any room with the bare or a numbered name forces a suffix, using the lowest positive
        // number not yet taken. For example, rooms "Game" and "Game(1)" produce "Game(2)".
        if (needsUniqueName)
        {
            //Count up until we find a matching number that is not taken
            int startingNumber = 1;
            while (true)
            {
                if (numbersTaken.Contains(startingNumber) == false)
                {
                    gameName += "(" + startingNumber + ")";
                    break;
                }
                startingNumber++;
            }
        }

        return gameName;

    }
    #endregion
}
