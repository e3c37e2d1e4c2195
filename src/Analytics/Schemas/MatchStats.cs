namespace Analytics.Schemas
{
    /// <summary>
    /// One player's figures from a finished match, for the matchPlayed event.
    /// </summary>
    public class MatchStats
    {
        public enum MatchEndedReason
        {
            /// <summary>
            /// The match clock ran out.
            /// </summary>
            time_up,
            /// <summary>
            /// The player left before the end.
            /// </summary>
            user_abandon
        }

        public string matchId;
        public string matchType;
        public string map;
        public bool isPrivate;
        public bool battleWon;
        public MatchEndedReason matchEndedReason;
        public float matchTime;
        public int kills;
        public int deaths;
        public float damageDealt;
        public int shotsTaken;
        public string weaponId;
        public int numAllies;
        public int numOpponents;
    }
}
