/*
 * Holds one team's roster of Photon players and its match stats. AddPlayer and RemovePlayer change
 * the roster and, for the local player while Photon is online, also write the Team custom
 * property, so the shared property follows the local roster. Score changes are announced through
 * one static event shared by all teams and tagged with the color derived from each team's TeamId.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class Team
{
    private List<PhotonPlayer> _teammates;
    private int _score;

    public Team()
    {
        _teammates = new List<PhotonPlayer>();
    }

    public Team(Color teamColor) : this()
    {
        TeamColor = teamColor;
    }

    public Team(List<PhotonPlayer> teammates) : this()
    {
        // Stores the given list itself, so later changes made to that list show up in this team.
        _teammates = teammates;
    }

    /// <summary>
    /// Static, so a single subscription receives score changes from every Team instance.
    /// </summary>
    public static event System.Action<Enums.TeamColors, int> ScoreUpdated
    {
        add
        {
            _scoreUpdated += value;
        }
        remove
        {
            _scoreUpdated -= value;
        }
    }
    
    // Accessors and Mutators
    // -------------------------------------------------------------------------------
    
    public Color TeamColor
    {
        get;
        set;
    }

    public string TeamColorName
    {
        get
        {
            // An id with no matching TeamColors name comes back as the number in text form.
            return GetTeamColorNameFromID(TeamId);	
        }
    }

    public int TeamId
    {
        get;
        set;
    }

    public string TeamName
    {
        get 
        {
            return "Team " + TeamId;
        }
    }

    public int PlayerCount
    {
        get
        {
            return _teammates.Count;
        }
    }

    /// <summary>
    /// Returns the live list, not a copy.
    /// </summary>
    public List<PhotonPlayer> Teammates
    {
        get
        {
            return _teammates;
        }
    }

    public int Score
    {
        get
        {
            return _score;
        }
        // Raises ScoreUpdated on every assignment, even when the value is unchanged, such as the
        // reset to 0 at match start.
        set
        {
            _score = value;

            if (_scoreUpdated != null)
            {
                _scoreUpdated(GetTeamColor(), _score);
            }
        }
    }

    public int Kills
    {
        get;
        set;
    }

    public int Deaths
    {
        get;
        set;
    }

    public int FlagsCaptured
    {
        get;
        set;
    }

    private static event System.Action<Enums.TeamColors, int> _scoreUpdated;

    public static string GetTeamColorNameFromID(int teamId)
    {
        return ((Enums.TeamColors)teamId).ToString();
    }

    public Enums.TeamColors GetTeamColor()
    {
        return (Enums.TeamColors)TeamId;
    }

    // Public methods
    // -------------------------------------------------------------------------------

    public void AddPlayer(PhotonPlayer player)
    {
        _teammates.Add(player);

        // Only the local player's property is written here, and never in offline mode.
        if (!PhotonNetwork.offlineMode && player.IsLocal)
        {
            Hashtable playerHash = new Hashtable();
            playerHash["Team"] = TeamId;
            player.SetCustomProperties(playerHash);
        }
    }

    public void RemovePlayer(PhotonPlayer player, bool shouldUpdateProperties = true)
    {
        // On removal the local player's Team property is set to 0, unless the caller passes false
        // to leave it as it is.
        _teammates.Remove(player);

        if (!PhotonNetwork.offlineMode && player.IsLocal && shouldUpdateProperties)
        {
            Hashtable playerHash = new Hashtable();
            playerHash["Team"] = 0;
            player.SetCustomProperties(playerHash);
        }
    }
}
