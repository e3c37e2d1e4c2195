public static class PhotonPlayerExtensions
{
    private const string TEAM_PROPERTY = "Team";

    /// <summary>
    /// The player's "Team" property, or Neutral while no team is assigned.
    /// </summary>
    public static int TeamId(this PhotonPlayer player)
    {
        object team = player.CustomProperties[TEAM_PROPERTY];
        return team != null ? (int)team : (int)Enums.TeamColors.Neutral;
    }
}
