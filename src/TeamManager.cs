using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The two teams of the room's match and their players. A player's roster follows its "Team"
/// property; players who leave the room drop out, and leaving the room empties the teams.
/// </summary>
public class TeamManager : Utils.SelfInstantiatingSingleton<TeamManager>
{
    public TeamManager()
    {
        Teams = new Dictionary<int, Team>
        {
            { (int)Enums.TeamColors.Blue, new Team { TeamId = (int)Enums.TeamColors.Blue } },
            { (int)Enums.TeamColors.Red, new Team { TeamId = (int)Enums.TeamColors.Red } }
        };
        PhotonConnectionManager.Instance.PhotonPlayerSettingsChanged += OnPlayerPropertiesChanged;
        PhotonConnectionManager.Instance.PhotonPlayerDisconnected += RemovePlayer;
        PhotonConnectionManager.Instance.LeftRoom += OnLeftRoom;
    }

    public Dictionary<int, Team> Teams { get; private set; }

    /// <summary>
    /// Moves the player onto the team (off any other); an id of no team only takes it off.
    /// </summary>
    public void SetPlayerTeam(PhotonPlayer player, int teamId)
    {
        foreach (Team team in Teams.Values.Where(t => t.TeamId != teamId && t.Teammates.Contains(player)).ToList())
        {
            team.RemovePlayer(player, false);
        }
        Team newTeam;
        if (Teams.TryGetValue(teamId, out newTeam) && !newTeam.Teammates.Contains(player))
        {
            newTeam.AddPlayer(player);
        }
    }

    public bool IsOnSameTeam(PhotonPlayer player, PhotonPlayer otherPlayer)
    {
        return player.TeamId() == otherPlayer.TeamId();
    }

    private void OnPlayerPropertiesChanged(PhotonPlayer player)
    {
        if (player.CustomProperties.ContainsKey("Team"))
        {
            SetPlayerTeam(player, player.TeamId());
        }
    }

    private void RemovePlayer(PhotonPlayer player)
    {
        SetPlayerTeam(player, (int)Enums.TeamColors.Neutral);
    }

    private void OnLeftRoom()
    {
        foreach (Team team in Teams.Values)
        {
            team.Teammates.Clear();
        }
    }
}
