using UnityEngine;

/// <summary>
/// Minutes played over every session: the earlier sessions' total, kept in PlayerPrefs, plus this
/// session's. Each read stores the new total.
/// </summary>
public static class TotalTimePlayedTracker
{
    private const string TotalMinutesKey = "TotalTimePlayedMinutes";

    private static float? _minutesBeforeSession;

    public static int? TotalTimePlayed
    {
        get
        {
            if (_minutesBeforeSession == null)
            {
                _minutesBeforeSession = PlayerPrefs.GetFloat(TotalMinutesKey, 0f);
            }
            float total = _minutesBeforeSession.Value + Time.realtimeSinceStartup / 60f;
            PlayerPrefs.SetFloat(TotalMinutesKey, total);
            return (int)total;
        }
    }
}
