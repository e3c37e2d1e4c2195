/*
 * Fetches the current player's PlayFab statistics and converts them into a map from UserStat to
 * value, then raises a single success event with that map or a failure event with the error code's
 * name.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// NetworkUserStatisticsProxy on PlayFab's player statistics; statistics that name no UserStat are
/// left out.
/// </summary>
public class PlayFabUserStatisticsProxy : NetworkUserStatisticsProxy
{
    public override event Action<Dictionary<Enums.UserStat, int>> FetchUserStatisticsSucceeded;
    public override event Action<string> FetchUserStatisticsFailed;

    public override void FetchUserStatistics()
    {
        PlayFabClientAPI.GetPlayerStatistics(new GetPlayerStatisticsRequest(), result =>
        {
            var statistics = new Dictionary<Enums.UserStat, int>();
            foreach (StatisticValue statistic in result.Statistics)
            {
                Enums.UserStat stat;
                // TryParse also accepts numeric strings, so "99" would parse even when 99 names no
                // member; IsDefined drops such values.
                if (Enum.TryParse(statistic.StatisticName, out stat) && Enum.IsDefined(typeof(Enums.UserStat), stat))
                {
                    // The indexer lets a repeated name keep its last value instead of throwing.
                    statistics[stat] = statistic.Value;
                }
            }
            // The map may be empty when no statistic matches a UserStat.
            FetchUserStatisticsSucceeded?.Invoke(statistics);
        }, error => FetchUserStatisticsFailed?.Invoke(error.Error.ToString()));
    }
}
