using System;

namespace Cloud
{
    /// <summary>
    /// The parameter of cloud script MatchEndReport: the local player's match, from which the
    /// server works out the rewards.
    /// </summary>
    [Serializable]
    public class MatchEndReportRequest
    {
        public int winningTeam;
        public int localTeam;
        public float playTime;
        public int score;
        public int kills;
        public int deaths;
        public int damage;
        public int shots;
        public int hits;
        public int highestKillStreak;
    }
}
