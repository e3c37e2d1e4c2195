// Stand-in for Photon PUN's enums: ConnectionState, ClientState, PhotonLogLevel, DisconnectCause, PhotonTargets, CustomAuthenticationType.
public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    Disconnecting,
    InitializingApplication
}

/// <summary>The client's detailed state; this stand-in has one server, so a join goes straight through Joining.</summary>
public enum ClientState
{
    PeerCreated,
    Authenticating,
    JoinedLobby,
    DisconnectingFromMasterserver,
    ConnectingToGameserver,
    ConnectedToGameserver,
    Joining,
    Joined,
    Leaving,
    DisconnectingFromGameserver,
    ConnectingToMasterserver,
    Disconnecting,
    Disconnected,
    ConnectedToMaster
}

public enum PhotonLogLevel
{
    ErrorsOnly,
    Informational,
    Full
}

public enum DisconnectCause
{
    ExceptionOnConnect = 1023,
    Exception = 1026,
    DisconnectByClientTimeout = 1040,
    DisconnectByServerTimeout = 1041,
    DisconnectByServerLogic = 1043,
    InvalidAuthentication = 32767
}

public enum PhotonTargets
{
    All = 0,
    Others = 1,
    MasterClient = 2,
    AllViaServer = 5
}

public enum CustomAuthenticationType : byte
{
    Custom = 0,
    None = byte.MaxValue
}
