using System;
using Cloud;

/// <summary>
/// Sends a report about a player to the title (cloud script ReportHacker); HackerReportSent is raised
/// once the title has taken it.
/// </summary>
public static class HackerReporter
{
    public static event Action HackerReportSent;

    public static void SendReport(string user, string description)
    {
        CloudCodeManager.RunCloudScriptSucceeded -= OnCloudScriptSucceeded;
        CloudCodeManager.RunCloudScriptSucceeded += OnCloudScriptSucceeded;
        CloudCodeManager.RunCloudScript(Enums.CloudCodeFunctionNames.ReportHacker, new ReportHackerRequest { reportedUser = user, description = description });
    }

    private static void OnCloudScriptSucceeded(Enums.CloudCodeFunctionNames function, string json)
    {
        if (function == Enums.CloudCodeFunctionNames.ReportHacker)
        {
            CloudCodeManager.RunCloudScriptSucceeded -= OnCloudScriptSucceeded;
            HackerReportSent?.Invoke();
        }
    }
}
