using System.Collections.Generic;
using ExitGames.Client.Photon;

/// <summary>
/// The settings of the room being made (match or hub) and the filters of a room search. The room's
/// creator writes them into the room's properties; in a room, the level is the room's own.
/// </summary>
public class GameSettingsManager : Utils.SelfInstantiatingSingleton<GameSettingsManager>
{
    private const string LEVEL_PROPERTY = "Level";

    private string _levelName;

    public GameSettingsManager()
    {
        ResetGameSettings();
    }

    /// <summary>
    /// The levels a room search accepts by friendly name; null accepts any.
    /// </summary>
    public List<string> FilterLevel { get; set; }

    /// <summary>
    /// The game modes a room search accepts; null accepts any.
    /// </summary>
    public List<Enums.GameModeType> FilterGameMode { get; set; }

    public string RoomName { get; set; }

    public string LevelName
    {
        get
        {
            if (PhotonNetwork.inRoom && PhotonNetwork.room.CustomProperties.ContainsKey(LEVEL_PROPERTY))
            {
                return (string)PhotonNetwork.room.CustomProperties[LEVEL_PROPERTY];
            }
            return _levelName;
        }
        set { _levelName = value; }
    }

    public float MatchLength { get; set; }

    public int NumberOfTeams { get; set; }

    public Enums.GameModeType CurrentGameMode { get; set; }

    /// <summary>
    /// Empty for a public room.
    /// </summary>
    public string Password { get; set; }

    public bool FriendlyFire { get; set; }

    public bool GameStarted { get; set; }

    public bool LobbyRoom { get; set; }

    public void ResetGameSettings()
    {
        RoomName = string.Empty;
        _levelName = string.Empty;
        MatchLength = 0f;
        NumberOfTeams = 0;
        CurrentGameMode = Enums.GameModeType.None;
        Password = string.Empty;
        FriendlyFire = false;
        GameStarted = false;
        LobbyRoom = false;
    }

    /// <summary>
    /// The settings as room properties, by the names the room list and the match read.
    /// </summary>
    public Hashtable GetRoomProperties()
    {
        return new Hashtable
        {
            { "TeamCount", NumberOfTeams },
            { "GameMode", CurrentGameMode.ToString() },
            { "FF", FriendlyFire },
            { LEVEL_PROPERTY, _levelName },
            { "Started", GameStarted },
            { "PrivateMatch", Password },
            { "MatchLength", MatchLength },
            { "LobbyRoom", LobbyRoom }
        };
    }
}
