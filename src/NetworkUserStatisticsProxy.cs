using System.Collections.Generic;
using System;
using Enums;

// Abstract class that each network solution must implement in order to perform user statistics operations
public abstract class NetworkUserStatisticsProxy
{
    /// <summary>
    /// Querys the network system for the user's statistics. 
    /// 
    /// If successful, invokes FetchUserStatisticsSucceeded with the statistics. If
    /// unsuccessful, invokes FetchUserStatisticsFailed.
    /// </summary>
    public abstract void FetchUserStatistics();

    /// <summary>
    /// Event that is invoked when the network successfully returns the user's statistics
    /// </summary>
    public abstract event Action<Dictionary<UserStat, int>> FetchUserStatisticsSucceeded;

    /// <summary>
    /// Event that is invoked when the network attempt to fetch the user's statistics fails
    /// </summary>
    public abstract event Action<string> FetchUserStatisticsFailed;
}
