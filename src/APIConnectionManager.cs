/*
 * Keeps a single Socket.IO connection to a game server and logs the player in over it with a
 * session ticket. Connect reads the server address from a settings asset and builds the one
 * instance. The constructor opens the socket in Init and then starts the chat and matchmaking
 * clients. Login is sent once the user's gamer tag is known, and the server's login event sets
 * LoggedIn and raises Connected, plus Reconnected after a drop. Disconnect tears this down and
 * clears Instance, so the next Connect builds a new connection.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Text;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;
using UnityEngine;
using JsonReader = LitJson.JsonReader;
using BestHTTP.SocketIO.JsonEncoders;

public class APIConnectionManager
{
    public static APIConnectionManager Instance { get; private set; }
    /// <summary>
    /// Static, so it outlives the instance. It becomes true only on the server's login event and
    /// false only on a socket disconnect.
    /// </summary>
    public static bool LoggedIn { get; private set; }
    /// <summary>
    /// The public events forward to private backing events, so subscribers can add and remove
    /// handlers but only the Raise methods below can fire them.
    /// </summary>
    public event Action Connected { add { _connected += value; } remove { _connected -= value; } }
    public event Action Disconnected { add { _disconnected += value; } remove { _disconnected -= value; } }
    public event Action Reconnected { add { _reconnected += value; } remove { _reconnected -= value; } }

    private string _serverAddress;
    private SocketManager manager;
    private event Action _connected;
    private event Action _disconnected;
    private event Action _reconnected;
    private string _sessionTicket;
    /// <summary>
    /// Set on a disconnect, so the next successful login is also reported through Reconnected.
    /// </summary>
    private bool _reconnecting = false;
    
    /// <summary>
    /// Create chimera connection object if none exists. Connection settings will be taken from
    /// the APIConnectionSettings asset in a Resources folder.
    /// </summary>
    /// <returns>The chimera connection object</returns>
    public static APIConnectionManager Connect()
    {
        if (Instance == null)
        {
            APIConnectionSettings settings = Resources.Load<APIConnectionSettings>("APIConnectionSettings");
            Instance = new APIConnectionManager(settings.ServerAddress);
        }
    
        return Instance;
    }

    /// <summary>
    /// Constructor. Makes connection to chimera server.
    /// </summary>
    /// <param name="serverAddress"></param>
    public APIConnectionManager(string serverAddress)
    {
        // Instance is assigned before Init and the client Init calls run, so it is already set
        // while they execute.
        Instance = this;
        _serverAddress = serverAddress;
        Init();
        ChatManager.Init();
        Node.MatchmakingClient.Init();
    }

    public static void Disconnect()
    {
        if (Instance != null)
        {
            Instance._Disconnect();
            // With Instance cleared, the next Connect loads the settings again and opens a fresh
            // socket.
            Instance = null;            
        }
    }

    public static string ToJson(object obj)
    {
        JsonWriter jw = new JsonWriter();
        JsonMapper.ToJson(obj, jw);
        return jw.ToString();
    }

    public static T FromJson<T>(string json)
    {
        return JsonMapper.ToObject<T>(json);
    }

    /// <summary>
    /// Converts by serializing to JSON text and parsing it back as T, so members are matched by
    /// name rather than by type, for example turning a dictionary payload into a typed object.
    /// </summary>
    public static T ConvertTo<T>(object obj) 
    {
        return FromJson<T>(ToJson(obj));
    }

    private void RaiseConnected()
    {
        // The null check avoids invoking an event that has no subscribers.
        if (_connected != null)
            _connected.Invoke();
    }

    private void RaiseDisonnected()
    {
        if (_disconnected != null)
            _disconnected.Invoke();
    }

    private void RaiseReconnected()
    {
        if (_reconnected != null)
            _reconnected.Invoke();
    }

    private void Init()
    {
        SocketOptions options = new SocketOptions();
        options.Reconnection = true;
        // Auto-connect is off so that every handler below is registered before manager.Open starts
        // the connection; reconnection lets the library retry on its own and fire the reconnect
        // events.
        options.AutoConnect = false;

        manager = new SocketManager(new Uri(_serverAddress), options);
        // Socket payloads are encoded with LitJson, matching the ToJson and FromJson helpers.
        manager.Encoder = new LitJsonEncoder();

        //Modify handler for int, because it cannot convert double to int
        JsonMapper.RegisterImporter<double, int>(delegate(double input)
        {
            // Rounds half up: 2.5 becomes 3, 2.4 becomes 2 and -1 stays -1. The importer is global
            // to JsonMapper and affects all LitJson parsing.
            return (int)Math.Floor(input + 0.5);
        });

        manager.Socket.On(SocketIOEventTypes.Connect, OnServerConnect);
        manager.Socket.On(SocketIOEventTypes.Disconnect, OnServerDisconnect);
        manager.Socket.On(SocketIOEventTypes.Error, OnError);

        // These handlers use event names from Constants, unlike the built-in Socket.IO event types
        // above.
        manager.Socket.On(Constants.API.EventNames.Reconnect, OnReconnectSuccess);
        manager.Socket.On(Constants.API.EventNames.Reconnecting, OnReconnecting);
        manager.Socket.On(Constants.API.EventNames.ReconnectAttempt, OnReconnectAttempt);
        manager.Socket.On(Constants.API.EventNames.ReconnectFailed, OnReconnectFailed);
        manager.Socket.On(Constants.API.EventNames.LoggedIn, OnLogin);

        manager.Open();

        if (string.IsNullOrEmpty(UserManager.CurrentUser.GamerTag))
        {
            //Wait for user properties filled event
            UserManager.UserPropertiesFilled += OnUserLoggedIn;
        }
        else
        {
            //Gamertag is already filled, login right away
            OnUserLoggedIn();
        }
    }

    private void _Disconnect()
    {
        // Unsubscribing also covers a Disconnect that comes before the gamer tag was ever filled;
        // removing a handler that is not attached does nothing.
        UserManager.UserPropertiesFilled -= OnUserLoggedIn;
        ChatManager.UnInit();
        Node.MatchmakingClient.UnInit();
        manager.Close();
    }

    private void OnUserLoggedIn()
    {
        // Unsubscribing first makes the login run once, even if UserPropertiesFilled fires again
        // later.
        UserManager.UserPropertiesFilled -= OnUserLoggedIn;
        Authenticate(LoginManager.SessionTicket);
    }
    
    /// <summary>
    /// The ticket is kept so OnReconnectSuccess can log in again. It is sent as one dictionary
    /// argument under the LoginSession event, and OnLogin reacts to the server's LoggedIn event.
    /// </summary>
    public void Authenticate(string ticket)
    {
        //save ticket
        _sessionTicket = ticket;
        //create login request
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add("SessionTicket", ticket);
        SendEvent(Constants.API.EventNames.LoginSession, request);
    }

    /// <summary>
    /// Register event callback for given event name.
    /// </summary>
    /// <param name="eventName">Event name</param>
    /// <param name="callback">Event handler</param>
    public void On(string eventName, SocketIOCallback callback)
    {
        manager.Socket.On(eventName, callback);
    }

    /// <summary>
    ///     Send event to chimera node.
    /// </summary>
    /// <param name="eventName">Event name</param>
    /// <param name="args">Event data</param>
    public void SendEvent(string eventName, params object[] args)
    {
        // Each element of args becomes a separate emitted argument and is encoded by the LitJson
        // encoder set in Init.
        manager.Socket.Emit(eventName, args);
    }

    #region SocketIO events and handlers

    private void OnServerConnect(Socket socket, Packet packet, params object[] args)
    {
    }

    private void OnServerDisconnect(Socket socket, Packet packet, params object[] args)
    {
        // LoggedIn is cleared before Disconnected is raised, so subscribers already see false.
        LoggedIn = false;
        RaiseDisonnected();
        _reconnecting = true;
    }


    private void OnError(Socket socket, Packet packet, params object[] args)
    {
        // Expects the first argument to be the library's Error object.
        Error error = args[0] as Error;

        switch (error.Code)
        {
            case SocketIOErrors.User:
                Debug.LogErrorFormat("[APIConnectionManager] Exception in an event handler! {0}", error.Message);
                break;
            case SocketIOErrors.Internal:
                Debug.LogErrorFormat("[APIConnectionManager] Internal error! {0}", error.Message);
                break;
            default:
                Debug.LogErrorFormat("[APIConnectionManager] server error! {0}", error.Message);
                break;
        }
    }

    private void OnReconnectSuccess(Socket socket, Packet packet, params object[] args)
    {
        // A reconnected socket has to log in again, so the ticket saved by the last Authenticate
        // is resent.
        Authenticate(_sessionTicket);
    }

    private void OnReconnecting(Socket socket, Packet packet, params object[] args)
    {
    }

    private void OnReconnectAttempt(Socket socket, Packet packet, params object[] args)
    {
    }

    private void OnReconnectFailed(Socket socket, Packet packet, params object[] args)
    {
    }

    private void OnLogin(Socket socket, Packet packet, params object[] args)
    {
        // Connected fires before LoggedIn is set, so its handlers still read the old value. After
        // a drop, Connected and Reconnected both fire, in that order.
        RaiseConnected();
        LoggedIn = true;
        if (_reconnecting)
        {
            _reconnecting = false;
            RaiseReconnected();
        }
    }
    #endregion
}
