namespace Analytics.Schemas
{
    public enum MatchType
    {
        team_death_match
    }
}
