// Stand-in for the PlayFab SDK's PlayFab.ClientModels: statistics, leaderboard, news, content and cloud script models.
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.ClientModels
{
    public class StatisticValue
    {
        public string StatisticName;
        public int Value;
        public uint Version;
    }

    public class StatisticUpdate
    {
        public string StatisticName;
        public int Value;
        public uint? Version;
    }

    public class GetPlayerStatisticsRequest : PlayFabRequestCommon
    {
        public List<string> StatisticNames;
    }

    public class GetPlayerStatisticsResult : PlayFabResultCommon
    {
        public List<StatisticValue> Statistics;
    }

    public class UpdatePlayerStatisticsRequest : PlayFabRequestCommon
    {
        public List<StatisticUpdate> Statistics;
    }

    public class UpdatePlayerStatisticsResult : PlayFabResultCommon
    {
    }

    public class PlayerLeaderboardEntry
    {
        public string PlayFabId;
        public string DisplayName;
        public int StatValue;
        public int Position;
    }

    public class GetLeaderboardRequest : PlayFabRequestCommon
    {
        public string StatisticName;
        public int StartPosition;
        public int? MaxResultsCount;
    }

    public class GetLeaderboardResult : PlayFabResultCommon
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class GetLeaderboardAroundPlayerRequest : PlayFabRequestCommon
    {
        public string PlayFabId;
        public string StatisticName;
        public int? MaxResultsCount;
    }

    public class GetLeaderboardAroundPlayerResult : PlayFabResultCommon
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class TitleNewsItem
    {
        public string NewsId;
        public string Title;
        public string Body;
        public DateTime Timestamp;
    }

    public class GetTitleNewsRequest : PlayFabRequestCommon
    {
        public int? Count;
    }

    public class GetTitleNewsResult : PlayFabResultCommon
    {
        public List<TitleNewsItem> News;
    }

    public class GetContentDownloadUrlRequest : PlayFabRequestCommon
    {
        public string Key;
    }

    public class GetContentDownloadUrlResult : PlayFabResultCommon
    {
        public string URL;
    }

    /// <summary>
    /// The SDK's request also has GeneratePlayStreamEvent, RevisionSelection and SpecificRevision,
    /// which this stub lacks.
    /// </summary>
    public class ExecuteCloudScriptRequest : PlayFabRequestCommon
    {
        public string FunctionName;
        public object FunctionParameter;
    }

    public class ScriptExecutionError
    {
        public string Error;
        public string Message;
        public string StackTrace;
    }

    /// <summary>
    /// The SDK's result also reports Logs, ExecutionTimeSeconds, the API and HTTP request counts
    /// and the too-large flags, none of which this stub has.
    /// </summary>
    public class ExecuteCloudScriptResult : PlayFabResultCommon
    {
        public string FunctionName;
        public int Revision;
        /// <summary>The handler's answer as a Newtonsoft JToken (ToString() and JsonWrapper.SerializeObject give its JSON).</summary>
        public object FunctionResult;
        public ScriptExecutionError Error;
    }
}
