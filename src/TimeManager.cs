/*
 * Keeps the gap between the server's clock and the local one. A GetServerTime cloud script call
 * answers through the shared success event, and the reported Unix milliseconds minus local UTC
 * become the offset that every later reading adds.
 */
using System;
using UnityEngine;

/// <summary>
/// The server's clock: the local clock corrected by the offset that cloud script GetServerTime
/// last reported.
/// </summary>
public class TimeManager : Utils.SelfInstantiatingSingleton<TimeManager>
{
    [Serializable]
    private class ServerTimeResult
    {
        public bool success;
        public long unixTime;
    }

    private TimeSpan _serverOffset = TimeSpan.Zero;

    public TimeManager()
    {
        CloudCodeManager.RunCloudScriptSucceeded += OnCloudScriptSucceeded;
    }

    public DateTime CurrentTime()
    {
        return DateTime.UtcNow + _serverOffset;
    }

    public void UpdateRealtimeFromServer()
    {
        CloudCodeManager.RunCloudScript(Enums.CloudCodeFunctionNames.GetServerTime, null);
    }

    private void OnCloudScriptSucceeded(Enums.CloudCodeFunctionNames function, string json)
    {
        // Every cloud script success arrives here, so answers from other functions are ignored.
        if (function != Enums.CloudCodeFunctionNames.GetServerTime)
        {
            return;
        }
        ServerTimeResult result = JsonUtility.FromJson<ServerTimeResult>(json);
        // A failed answer keeps the previous offset, which is zero until one succeeds.
        if (result.success)
        {
            _serverOffset = DateTimeOffset.FromUnixTimeMilliseconds(result.unixTime).UtcDateTime - DateTime.UtcNow;
        }
    }
}
