/*
 * Serializes every Photon connect, disconnect, room and offline-mode request through one queue
 * drained by a coroutine, and turns Photon's named callbacks into C# events for the rest of the
 * game. Public request methods only build a PhotonAction and enqueue it. ExecuteActionQueue runs
 * each action's routine until it finishes, so a later request waits until the earlier one has
 * reached a settled client state. A Disconnect request clears the queue and stops all of this
 * behaviour's coroutines, so it overrides anything pending. Login starts the first connect, which
 * authenticates with the current user's id and a token that must be set beforehand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Snails;
using UnityEngine;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Random = UnityEngine.Random;

public class PhotonConnectionManager : Utils.PersistentMonoBehaviourSingleton<PhotonConnectionManager> {
	#region Properties

	/// <summary>
	/// Private backing delegates for the public events below. Only this class can invoke them,
	/// through the callback handlers at the end of the file. ReconnectToPhoton also adds and
	/// removes handlers on _joinedLobby and _connectToPhotonFailed directly.
	/// </summary>
	private event Action _connectedToPhoton;
    private event Action<Room> _createdRoom;
    private event Action<Room> _joinedRoom;
    private event Action _joinedLobby;
    private event Action _leftRoom;
    private event Action<PhotonPlayer> _photonPlayerConnected;
    private event Action<PhotonPlayer> _photonPlayerDisconnected;
    private event Action<PhotonPlayer> _photonPlayerSettingsChanged;
    private event Action<string> _connectionFailed;
    private event Action<string> _connectToPhotonFailed;
    private event Action _photonJoinRoomFailed;
    private event Action _photonRandomJoinFailed;
    private event Action _photonCreateRoomFailed;
    private event Action<PhotonPlayer> _masterClientSwitched;
    private event Action _disconnectedFromPhoton;

#pragma warning disable 0067
    public event Action<ExitGames.Client.Photon.Hashtable> PhotonCustomRoomPropertiesChanged;
#pragma warning restore 0067

    public event Action JoinedLobby
    {
        add { this._joinedLobby += value; }
        remove { this._joinedLobby -= value; }
    }
    
    public event Action ConnectedToPhoton
    {
        add { this._connectedToPhoton += value; }
        remove { this._connectedToPhoton -= value; }
    }

    public event Action<Room> CreatedRoom
    {
        add { this._createdRoom += value; }
        remove { this._createdRoom -= value; }
    }

    public event Action<Room> JoinedRoom
    {
        add { this._joinedRoom += value; }
        remove { this._joinedRoom -= value; }
    }

    public event Action LeftRoom
    {
        add { this._leftRoom += value; }
        remove { this._leftRoom -= value; }
    }
    
    public event Action<PhotonPlayer> PhotonPlayerConnected
    {
        add { this._photonPlayerConnected += value; }
        remove { this._photonPlayerConnected -= value; }
    }

    public event Action<PhotonPlayer> PhotonPlayerDisconnected
    {
        add { this._photonPlayerDisconnected += value; }
        remove { this._photonPlayerDisconnected -= value; }
    }

    public event Action<PhotonPlayer> PhotonPlayerSettingsChanged
    {
        add { this._photonPlayerSettingsChanged += value; }
        remove { this._photonPlayerSettingsChanged -= value; }
    }

    public event Action<string> ConnectionFailed
    {
        add { this._connectionFailed += value; }
        remove { this._connectionFailed -= value; }
    }

    public event Action<string> ConnectToPhotonFailed
    {
        add { this._connectToPhotonFailed += value; }
        remove { this._connectToPhotonFailed -= value; }
    }

    public event Action PhotonJoinRoomFailed
    {
        add { this._photonJoinRoomFailed += value; }
        remove { this._photonJoinRoomFailed -= value; }
    }

    public event Action PhotonRandomJoinFailed
    {
        add { this._photonRandomJoinFailed += value; }
        remove { this._photonRandomJoinFailed -= value; }
    }

    public event Action PhotonCreateRoomFailed
    {
        add { this._photonCreateRoomFailed += value; }
        remove { this._photonCreateRoomFailed -= value; }
    }

    public event Action<PhotonPlayer> MasterClientSwitched
    {
        add { this._masterClientSwitched += value; }
        remove { this._masterClientSwitched -= value; }
    }

    public event Action DisconnectedFromPhoton
    {
        add { this._disconnectedFromPhoton += value; }
        remove { this._disconnectedFromPhoton -= value; }
    }

    /// <summary>
    /// Uses the coarse connectionState, so it is true only while the connection to a server is
    /// first being opened. It is false during the master-to-game-server hops that IsJoiningRoom
    /// tracks.
    /// </summary>
    public bool IsConnecting
    {
        get { return PhotonNetwork.connectionState == ConnectionState.Connecting; }
    }

    /// <summary>
    /// True while the detailed state is in joinStates, the hops PUN makes when moving from the
    /// master server into a room. Plain JoinedLobby and Joined are not counted.
    /// </summary>
    public bool IsJoiningRoom
    {
        get { return this.joinStates.Contains(PhotonNetwork.connectionStateDetailed); }
    }

    /// <summary>
    /// True when a join may be started (the client sits in the lobby) or one is already under way.
    /// </summary>
    public bool IsJoiningOrIsReadyToJoinRoom
    {
        get { return PhotonNetwork.connectionStateDetailed == ClientState.JoinedLobby || this.IsJoiningRoom; }
    }

    public bool IsJoiningOrHasJoinedRoom
    {
        get { return PhotonNetwork.connectionStateDetailed == ClientState.Joined || this.IsJoiningRoom; }
    }

    /// <summary>
    /// True during the steps back from a game server to the master server that are listed in
    /// leaveStates.
    /// </summary>
    public bool IsLeavingRoom
    {
        get { return this.leaveStates.Contains(PhotonNetwork.connectionStateDetailed); }
    }

    public bool IsLeavingOrHasLeftRoom
    {
        get { return PhotonNetwork.connectionStateDetailed == ClientState.JoinedLobby || this.IsLeavingRoom; }
    }

    public bool IsLeavingOrIsReadyToLeaveRoom
    {
        get { return PhotonNetwork.connectionStateDetailed == ClientState.Joined || this.IsLeavingRoom; }
    }

    /// <summary>
    /// Rooms can only be created from the lobby. While in a room, or while joining or leaving one,
    /// this is false.
    /// </summary>
    public bool CanCreateGame
    {
        get
        {
            return PhotonNetwork.connectionStateDetailed == ClientState.JoinedLobby;
        }
    }

    public string PhotonCustomAuthenticationToken { get; set; }

    public bool IsConnected
    {
        get { return PhotonNetwork.connectedAndReady; }
    }

    /// <summary>
    /// Read once, when UserManager first reports that user properties are filled. Changing it later
    /// has no effect on the automatic connect at login.
    /// </summary>
    public bool ConnectOnLogin = true;

    /// <summary>
    /// Callbacks stored by ReconnectToPhoton so that the cleanup handler can remove exactly the
    /// delegates it added.
    /// </summary>
    private System.Action _successfullyConnectedToPhotonCallback;
    private System.Action<string> _failedToConnectToPhotonCallback;

    /// <summary>
    /// Copied into PhotonNetwork.logLevel in Awake, so a change made in the inspector while running
    /// is not applied.
    /// </summary>
    [SerializeField]
    private PhotonLogLevel _logLevel;
    /// <summary>
    /// OnGUI() will draw some important information if true.
    /// </summary>
    [SerializeField]
    private bool _showConnectionInfo = false;

    public bool ShowConnectionInfo
    {
        get { return this._showConnectionInfo; }
        set { this._showConnectionInfo = value; }
    }

    /// <summary>
    /// Scenes in which ShouldReconnect allows an automatic reconnect. It holds only the lobby scene
    /// name, compared against the active scene's name.
    /// </summary>
    private List<string> _sceneNamesToReconnectDuring = new List<string>() { Constants.SceneNames.Scenes.Lobby.ToString()};
	#endregion

	#region Methods

	/// <summary>
	/// base.Awake runs first because the singleton base sets up the shared instance. The custom
	/// type registration must happen before any ChatMessage is sent or received.
	/// </summary>
	protected override void Awake()
    {
        base.Awake();
        UserManager.UserPropertiesFilled += OnUserPropertiedFilled;

        PhotonNetwork.logLevel = this._logLevel;

        RegisterCustomDataTypes();
    }

    private void RegisterCustomDataTypes()
    {
        // Photon identifies the custom type on the wire by this byte code. Every client must
        // register ChatMessage under the same code, and it must not clash with another registered
        // type.
        ExitGames.Client.Photon.PhotonPeer.RegisterType(typeof(ChatMessage), 67, ChatMessage.Serialize, ChatMessage.Deserialize);
    }

    /// <summary>
    /// Unsubscribes itself before doing anything else, so the login connect runs at most once per
    /// manager lifetime. This holds even when ConnectOnLogin is false.
    /// </summary>
    private void OnUserPropertiedFilled()
    {
        UserManager.UserPropertiesFilled -= OnUserPropertiedFilled;
        if (ConnectOnLogin)
        {
            HandleLogIn();
        }
    }

    private void TryReconnectToPhoton()
    {
        if (ShouldReconnect())
        {
            this.ReconnectToPhoton(null, null);
        }
    }

    /// <summary>
    /// Both conditions must hold. For example, in the lobby scene while Connected, this returns
    /// false, so TryReconnectToPhoton does nothing.
    /// </summary>
    private bool ShouldReconnect()
    {
        return _sceneNamesToReconnectDuring.Contains(SceneManager.GetActiveScene().name)
               && (PhotonNetwork.connectionState == ConnectionState.Disconnected ||
                   PhotonNetwork.connectionState == ConnectionState.Disconnecting);
    }

    /// <summary>
    /// The name is set right away, but the Disconnect and Connect are only queued. In offline mode
    /// only the name changes. Enqueuing Disconnect first clears any pending requests.
    /// </summary>
    private void HandleLogIn()
    {
        if (!PhotonNetwork.offlineMode)
        {
            DisconnectFromPhoton();
        }
        SetPlayerName(UserManager.CurrentUser.GamerTag);

		if (!PhotonNetwork.offlineMode)
		{
			ConnectToPhoton();
		}
    }

    /// <summary>
    /// Same sequence as HandleLogIn, but the anonymous gamer tag is used, so SetPlayerName appends
    /// a random four-digit suffix.
    /// </summary>
    private void HandleLogOut()
    {
		if (!PhotonNetwork.offlineMode)
		{
            DisconnectFromPhoton();
        }
        SetPlayerName(UserManager.AnonymousUser.GamerTag);
		if (!PhotonNetwork.offlineMode)
		{
            ConnectToPhoton();
        }
    }

    /// <summary>
    /// The callbacks are stored in fields and added to the lobby-joined and connect-failed events;
    /// whichever event fires first removes both and the cleanup's own two handlers, so each runs at
    /// most once per call. A later call overwrites the stored callbacks before the earlier pair has
    /// been removed.
    /// </summary>
    public void ReconnectToPhoton(Action successCallback, Action<string> failureCallback)
    {
        _successfullyConnectedToPhotonCallback = successCallback;
        _failedToConnectToPhotonCallback = failureCallback;
        if (_successfullyConnectedToPhotonCallback != null)
        {
            _joinedLobby += _successfullyConnectedToPhotonCallback;
        }
        _joinedLobby += DismissIndicatorAndUnsusbcribeFromConnectionEvents;
        if (_failedToConnectToPhotonCallback != null)
        {
            _connectToPhotonFailed += _failedToConnectToPhotonCallback;
        }
        _connectToPhotonFailed += DismissIndicatorAndUnsusbcribeFromConnectionEvents;


        // Disconnect is called directly rather than queued, so the queue is not cleared.
        // ConnectRoutine then waits while the state is Disconnecting.
        if (PhotonNetwork.connectionState != ConnectionState.Disconnected)
        {
            PhotonNetwork.Disconnect();
        }
        ConnectToPhoton();
    }

    private void DismissIndicatorAndUnsusbcribeFromConnectionEvents()
    {
        // Removing a null delegate from an event leaves it unchanged, so this is harmless when
        // ReconnectToPhoton was given null callbacks.
        _joinedLobby -= _successfullyConnectedToPhotonCallback;
        _connectToPhotonFailed -= _failedToConnectToPhotonCallback;
        _joinedLobby -= DismissIndicatorAndUnsusbcribeFromConnectionEvents;
        _connectToPhotonFailed -= DismissIndicatorAndUnsusbcribeFromConnectionEvents;
    }

    /// <summary>
    /// Overload matching Action&lt;string&gt;, so the same cleanup can be attached to
    /// _connectToPhotonFailed; the error text is ignored.
    /// </summary>
    private void DismissIndicatorAndUnsusbcribeFromConnectionEvents(string error)
    {
        DismissIndicatorAndUnsusbcribeFromConnectionEvents();
    }

    public void ConnectToPhoton()
    {
        EnqueueAction(new PhotonAction(PhotonActionEnum.Connect, null));
    }

    public void DisconnectFromPhoton()
    {
        EnqueueAction(new PhotonAction(PhotonActionEnum.Disconnect, null));
    }

    /// <summary>
    /// The connection and room checks run at call time, not when the queued actions run. A client
    /// that is not connected and is inside a room queues Connect, then LeaveRoom, then CreateRoom,
    /// in that order.
    /// </summary>
    public void CreateRoom(Room room)
    {
        if(!IsConnected)
        {
            ConnectToPhoton();
        }
        if(IsJoiningOrHasJoinedRoom)
        {
            LeaveRoom();
        }
        EnqueueAction(new PhotonAction(PhotonActionEnum.CreateRoom, room));
    }

    public void JoinRoom(string roomName)
    {
        if(!IsConnected)
        {
            ConnectToPhoton();
        }
        if (IsJoiningOrHasJoinedRoom)
        {
            LeaveRoom();
        }
        EnqueueAction(new PhotonAction(PhotonActionEnum.JoinRoomWithName, roomName));
    }

    public void JoinOrCreateRoom(string roomName, Room room)
    {
        // PhotonAction carries a single Data object, so the name and room are packed into a
        // one-entry dictionary. JoinOrCreateRoomRoutine unpacks it with First().
        Dictionary<string, Room> data = new Dictionary<string, Room>(){{roomName, room}};
        if (!IsConnected)
        {
            ConnectToPhoton();
        }
        if (IsJoiningOrHasJoinedRoom)
        {
            LeaveRoom();
        }
        EnqueueAction(new PhotonAction(PhotonActionEnum.JoinOrCreateRoomWithName, data));
    }

    public void LeaveRoom()
    {
        EnqueueAction(new PhotonAction(PhotonActionEnum.LeaveRoom, null));
    }

    public void SetOfflineMode(bool offlineMode)
    {
        // The bool is boxed into Data and unboxed by a cast in ExecuteActionQueue.
        EnqueueAction(new PhotonAction(PhotonActionEnum.SetOfflineMode, offlineMode));
    }

    /// <summary>
    /// Runs at once rather than through the queue, so it does not wait for pending actions.
    /// </summary>
    public void KickPlayer(PhotonPlayer playerToKick)
    {
        PhotonNetwork.CloseConnection(playerToKick);
    }

    private enum PhotonActionEnum
    {
        Connect,
        Disconnect,
        CreateRoom,
        JoinRoomWithName,
        JoinOrCreateRoomWithName,
        LeaveRoom,
        SetOfflineMode
    }

    private class PhotonAction
    {
        public PhotonActionEnum ActionType;
        public object Data;

        public PhotonAction(PhotonActionEnum actionType, object data)
        {
            ActionType = actionType;
            Data = data;
        }
    }

    /// <summary>
    /// _currentAction is non-null exactly while ExecuteActionQueue is draining the queue.
    /// EnqueueAction uses this to decide whether a new coroutine must be started.
    /// </summary>
    private Queue<PhotonAction> _actionQueue = new Queue<PhotonAction>();
    private PhotonAction _currentAction = null;

    /// <summary>
    /// A Disconnect resets the queue before it is added. For example, with Connect and CreateRoom
    /// pending, enqueuing Disconnect leaves a queue holding only Disconnect and starts a fresh
    /// drain, because _currentAction was just cleared.
    /// </summary>
    private void EnqueueAction(PhotonAction action)
    {
        if (action.ActionType == PhotonActionEnum.Disconnect)
        {
            _actionQueue.Clear();
            _currentAction = null;
            StopAllCoroutines();
        }

        _actionQueue.Enqueue(action);
        // When a drain is already running, the new action is simply picked up by its while loop
        // later.
        if (_currentAction == null)
        {
            StartCoroutine(ExecuteActionQueue());
        }
    }

    /// <summary>
    /// Each routine is yielded, so Unity finishes it before the loop dequeues the next action.
    /// Actions therefore never overlap.
    /// </summary>
    private IEnumerator ExecuteActionQueue()
    {
        while (_actionQueue.Count > 0)
        {
            _currentAction = _actionQueue.Dequeue();
            switch (_currentAction.ActionType)
            {
                case PhotonActionEnum.Connect:
                    yield return ConnectRoutine();
                    break;
                case PhotonActionEnum.Disconnect:
                    yield return DisconnectRoutine();
                    break;
                case PhotonActionEnum.CreateRoom:
                    yield return CreateRoomRoutine(_currentAction.Data as Room);
                    break;
                case PhotonActionEnum.JoinRoomWithName:
                    yield return JoinRoomRoutine(_currentAction.Data as string);
                    break;
                case PhotonActionEnum.JoinOrCreateRoomWithName:
                    yield return JoinOrCreateRoomRoutine(_currentAction.Data as Dictionary<string, Room>);
                    break;
                case PhotonActionEnum.LeaveRoom:
                    yield return LeaveRoomRoutine();
                    break;
                case PhotonActionEnum.SetOfflineMode:
                    yield return SetOfflineModeRoutine((bool)_currentAction.Data);
                    break;
            }
        }
        // Reached only when the queue empties. A stopped coroutine never gets here, which is why
        // EnqueueAction clears _currentAction itself before stopping coroutines.
        _currentAction = null;
    }

    /// <summary>
    /// Leaving offline mode comes first, because connecting is pointless while Photon is simulating
    /// offline.
    /// </summary>
    private IEnumerator ConnectRoutine()
    {
        if (PhotonNetwork.offlineMode)
        {
            PhotonNetwork.offlineMode = false;
        }
        // Waits out any transition already in progress, such as the Disconnect issued by
        // ReconnectToPhoton, so the connect decision is based on a settled state.
        while (PhotonNetwork.connectionState == ConnectionState.InitializingApplication ||
               PhotonNetwork.connectionState == ConnectionState.Disconnecting ||
               PhotonNetwork.connectionState == ConnectionState.Connecting)
        {
            yield return null;
        }

        // Connects only from Disconnected and only when a token is set. If the token is empty, or
        // the client is already connected, the action completes without doing anything.
        if (PhotonNetwork.connectionState == ConnectionState.Disconnected && !string.IsNullOrEmpty(PhotonCustomAuthenticationToken))
        {
            // The player name is set again here because the connect may run after a logout or
            // login has changed the current user.
            SetPlayerName(UserManager.CurrentUser.GamerTag);

            //Setup authentication
            PhotonNetwork.AuthValues = new AuthenticationValues();
            PhotonNetwork.AuthValues.AuthType = CustomAuthenticationType.Custom;

            // Custom authentication sends the user id and token as query parameters to the
            // authentication service configured for the Photon application.
            PhotonNetwork.AuthValues.AddAuthParameter("username", UserManager.CurrentUser.UserId);
            PhotonNetwork.AuthValues.AddAuthParameter("Token", PhotonCustomAuthenticationToken);

            PhotonNetwork.AuthValues.UserId = UserManager.CurrentUser.UserId;

            PhotonNetwork.ConnectToMaster("app-us.exitgamescloud.com", 5055, "YOUR_PHOTON_APP_ID", GameManager.PhotonNetworkGameVersion);

            // The next request waits until the client is ready on the master server or the connect
            // has failed, so a queued room request is not sent while still connecting.
            while (!IsConnected && PhotonNetwork.connectionState != ConnectionState.Disconnected)
            {
                yield return null;
            }
        }
    }

    private IEnumerator DisconnectRoutine()
    {
        // Same wait as ConnectRoutine, so a disconnect issued mid-connect happens after the
        // connect settles. This routine does not wait for the disconnect to finish.
        while (PhotonNetwork.connectionState == ConnectionState.InitializingApplication ||
               PhotonNetwork.connectionState == ConnectionState.Disconnecting ||
               PhotonNetwork.connectionState == ConnectionState.Connecting)
        {
            yield return null;
        }

        // Does nothing when already Disconnected.
        if (PhotonNetwork.connectionState == ConnectionState.Connected)
        {
            PhotonNetwork.Disconnect();
        }
    }

    private IEnumerator CreateRoomRoutine(Room room)
    {
        // Copies the game's Room description into Photon room options. MaxPlayers is narrowed to a
        // byte, so values above 255 wrap around.
        RoomOptions roomOptions = new RoomOptions();
        roomOptions.IsVisible = room.IsVisible;
        roomOptions.IsOpen = room.IsOpen;
        roomOptions.MaxPlayers = (byte) room.MaxPlayers;
        roomOptions.CustomRoomProperties = room.CustomProperties;
        roomOptions.CustomRoomPropertiesForLobby = room.PropertiesListedInLobby;
        // The chat checks a system line against its sender's user id, which a room shares only
        // when it publishes them.
        roomOptions.PublishUserId = true;

        PhotonNetwork.CreateRoom(room.Name, roomOptions, null);
        // The failure flag is reset only after the request is made.
        // WaitUntilJoinedOrFailedToJoinRoutine then watches it for OnPhotonJoinRoomFailed.
        _joinRoomFailed = false;

        yield return WaitUntilJoinedOrFailedToJoinRoutine();
    }

    /// <summary>
    /// A failed join ends the wait through _joinRoomFailed, but the queue then simply moves on to
    /// the next action.
    /// </summary>
    private IEnumerator JoinRoomRoutine(string roomName)
    {
        PhotonNetwork.JoinRoom(roomName);
        _joinRoomFailed = false;
        yield return WaitUntilJoinedOrFailedToJoinRoutine();
    }

    private IEnumerator JoinOrCreateRoomRoutine(Dictionary<string, Room> data)
    {
        string roomName = data.Keys.First();
        Room room = data.Values.First();
        
        RoomOptions roomOptions = new RoomOptions();
        roomOptions.IsVisible = room.IsVisible;
        roomOptions.IsOpen = room.IsOpen;
        roomOptions.MaxPlayers = (byte)room.MaxPlayers;
        roomOptions.CustomRoomProperties = room.CustomProperties;
        roomOptions.CustomRoomPropertiesForLobby = room.PropertiesListedInLobby;
        roomOptions.PublishUserId = true;

        PhotonNetwork.JoinOrCreateRoom(roomName, roomOptions, null);
        _joinRoomFailed = false;
        yield return WaitUntilJoinedOrFailedToJoinRoutine();
    }
    
    /// <summary>
    /// A leave requested mid-join first waits for the join to finish. The client is then either in
    /// the room and can leave, or back in the lobby or disconnected.
    /// </summary>
    private IEnumerator LeaveRoomRoutine()
    {
        if (IsJoiningRoom)
        {
            while (IsJoiningRoom)
            {
                yield return null;
            }
        }
        if (PhotonNetwork.connectionStateDetailed == ClientState.Joined)
        {
            PhotonNetwork.LeaveRoom(true);
        }

        yield return WaitForLeave();
    }

    /// <summary>
    /// The first yielded frame lets the state move from Joined to a leave state. If the client is
    /// neither in a room nor leaving after that, nothing is waited for.
    /// </summary>
    private IEnumerator WaitForLeave()
    {
        yield return null;

        if (!IsLeavingOrIsReadyToLeaveRoom)
        {
            yield break;
        }

        // The leave is treated as done when the client is back in the lobby, or when the
        // connection has dropped instead.
        while (PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby &&
               PhotonNetwork.connectionState != ConnectionState.Disconnected)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Going online only clears the flag here; ConnectRoutine does the actual connecting. Going
    /// offline needs a full disconnect first.
    /// </summary>
    private IEnumerator SetOfflineModeRoutine(bool offlineMode)
    {
        if (PhotonNetwork.offlineMode == offlineMode)
            yield break;
        
        if (offlineMode)
        {
            yield return DisconnectRoutine();

            // DisconnectRoutine only starts the disconnect, so this loop waits until it actually
            // completes before offline mode is switched on.
            while (PhotonNetwork.connectionState != ConnectionState.Disconnected)
                yield return null;
        }

        PhotonNetwork.offlineMode = offlineMode;
    }

    /// <summary>
    /// The first frame lets the client enter a join state. After that it waits until the client
    /// leaves the join states, either by joining or by falling back, or until a join failure is
    /// reported.
    /// </summary>
    private IEnumerator WaitUntilJoinedOrFailedToJoinRoutine()
    {
        yield return null;

        while (IsJoiningRoom && !_joinRoomFailed)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Detailed states PUN passes through between leaving the master server and being in a room on
    /// the game server.
    /// </summary>
    private ClientState[] joinStates = new[]
    {
        ClientState.DisconnectingFromMasterserver, ClientState.ConnectingToGameserver, ClientState.ConnectedToGameserver,
        ClientState.Joining
    };

    /// <summary>
    /// Detailed states between leaving a room and being back on the master server.
    /// </summary>
    private ClientState[] leaveStates = new[]
    {
        ClientState.Leaving, ClientState.DisconnectingFromGameserver, ClientState.ConnectingToMasterserver
    };

    /// <summary>
    /// Only the anonymous tag gets a suffix. Random.Range with ints excludes its upper bound, so it
    /// picks 1 to 9998, and the format pads it to four digits; for example, 42 becomes "0042".
    /// </summary>
    public void SetPlayerName(string name)
    {
        if (name == UserManager.AnonymousUserGamerTag)
        {
            name += string.Format("{0:0000}", Random.Range(1, 9999));
        }
        PhotonNetwork.playerName = name;
    }

    /// <summary>
    /// Starts from the player's existing custom properties, so keys set elsewhere are kept and sent
    /// again. CurrentLoadout is only written once EquipmentManager is initialized.
    /// </summary>
    public void SetupPlayerProfile()
    {
        Hashtable props = PhotonNetwork.player.CustomProperties;

        PlayerInfoManager.Instance.LocalPlayerStats.UserId = UserManager.CurrentUser.UserId; 
        PlayerInfoManager.Instance.LocalPlayerStats.GamerTag = UserManager.CurrentUser.GamerTag;

        if (EquipmentManager.IsInitialized)
        {
            props["CurrentLoadout"] = EquipmentManager.CurrentLoadout;
        }

        props["AccountId"] = UserManager.CurrentUser.UserId;
        
        PhotonNetwork.SetPlayerCustomProperties(props);
    }
	#endregion

	#region Events

	/// <summary>
	/// Photon calls these handlers by their message names. Each one raises the matching event only
	/// when it has subscribers.
	/// </summary>
	private void OnConnectedToPhoton()
    {
        if (_connectedToPhoton != null)
        {
            _connectedToPhoton();
        }
        Debug.Log(string.Format("PHOTON PLAYERS ONLINE: {0}\n In Game: {1}", PhotonNetwork.countOfPlayers, PhotonNetwork.countOfPlayersInRooms));
        // Runs on every connect, so the profile properties are republished after each reconnect.
        this.SetupPlayerProfile();

    }

    /// <summary>
    /// Raised when an established connection drops, unlike OnFailedToConnectToPhoton, which fires
    /// when the first connect fails. Both pass the cause name as a string.
    /// </summary>
    protected void OnConnectionFail(DisconnectCause cause)
    {
        Debug.Log("connection failed cause: " + cause);
        if (_connectionFailed != null)
        {
            _connectionFailed(cause.ToString());
        }
    }

    protected void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        Debug.Log("failed to connect cause: " + cause);
        if (_connectToPhotonFailed != null)
        {
            _connectToPhotonFailed(cause.ToString());
        }
    }

    private void OnDisconnectedFromPhoton()
    {
        Debug.LogWarning("Disconnected from photon");
        if (_disconnectedFromPhoton != null)
        {
            _disconnectedFromPhoton();
        }
    }

    private void OnJoinedLobby()
    {
        if (_joinedLobby != null)
        {
            _joinedLobby();
        }

    }

    private void OnCreatedRoom()
    {
        if (_createdRoom != null)
            _createdRoom(PhotonNetwork.room);
    }

    protected void OnPhotonCreateRoomFailed()
    {
        if (_photonCreateRoomFailed != null)
            _photonCreateRoomFailed();
    }

    private void OnJoinedRoom()
    {
        if (_joinedRoom != null)
            _joinedRoom(PhotonNetwork.room);
    }

    protected void OnPhotonRandomJoinFailed()
    {
        if (_photonRandomJoinFailed != null)
            _photonRandomJoinFailed();
    }

    /// <summary>
    /// Set only by OnPhotonJoinRoomFailed and reset by each room routine after it sends its
    /// request.
    /// </summary>
    private bool _joinRoomFailed = false;

    protected void OnPhotonJoinRoomFailed()
    {
        _joinRoomFailed = true;
        if (_photonJoinRoomFailed != null)
            _photonJoinRoomFailed();
    }

    private void OnLeftRoom()
    {
        if (_leftRoom != null)
            _leftRoom();
    }

    private void OnPhotonPlayerConnected(PhotonPlayer otherPlayer)
    {
        if (_photonPlayerConnected != null)
            _photonPlayerConnected(otherPlayer);
    }

    private void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        if (_photonPlayerDisconnected != null)
            _photonPlayerDisconnected(otherPlayer);
    }

    /// <summary>
    /// Photon passes the player at index 0 and the changed properties at index 1; only the player
    /// is forwarded.
    /// </summary>
    private void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
        PhotonPlayer player = playerAndUpdatedProps[0] as PhotonPlayer;

        if (_photonPlayerSettingsChanged != null)
            _photonPlayerSettingsChanged(player);
    }

    private void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable props)
    {
        if (PhotonCustomRoomPropertiesChanged != null) 
            PhotonCustomRoomPropertiesChanged(props);
    }

    private void OnMasterClientSwitched(PhotonPlayer player)
    {
        if (_masterClientSwitched != null)
            _masterClientSwitched(player);
    }

    //Helper method to show information on the connection
    private void OnGUI()
    {
        if (!this._showConnectionInfo)
        {
            return;
        }

        GUILayout.TextField(string.Format("Status - {0} - {1}", PhotonNetwork.connectionState,
            PhotonNetwork.connectionStateDetailed));
        GUILayout.TextField(string.Format("In Room - {0}", PhotonNetwork.inRoom));
        GUILayout.TextField(string.Format("Is Master - {0}", PhotonNetwork.isMasterClient));
        if (PhotonNetwork.inRoom)
        {
            GUILayout.TextField(string.Format("Room Name - {0}", PhotonNetwork.room.Name));
        }

        StringBuilder sb = new StringBuilder();
        foreach (PhotonPlayer plr in PhotonNetwork.playerList)
        {
            sb.Append(string.Format("{0} - {1}", plr.ID, plr.NickName)).AppendLine();
        }
        GUILayout.TextField(sb.ToString());
    }
    #endregion
}
