/*
 * Reports time spent in the hub. On Awake it records an entered-hub event, notes the real time,
 * and listens for matchmaking until destroyed. Entering matchmaking, or the app quitting, records
 * an exited-hub event with the seconds since entry and the matching reason. For example, entering
 * at 12.0 and starting matchmaking at 42.5 reports 30.5.
 */
using Analytics;
using Analytics.Schemas;
using UnityEngine;

public class AnalyticsNotifyHUBPresenseUpdated : MonoBehaviour
{
    private float _timeEntered;

    private void Awake()
    {
        AnalyticsManager.RecordEvent(new EnteredHUBEvent());

        _timeEntered = Time.realtimeSinceStartup;

        // Removed in OnDestroy, so only the hub that is open reports its exit, measured from its
        // own entry time.
        MatchMakingManager.EnteringMatchmaking += OnEnteringMatchmaking;
    }

    private void OnDestroy()
    {
        MatchMakingManager.EnteringMatchmaking -= OnEnteringMatchmaking;
    }

    private void OnEnteringMatchmaking()
    {
        float timeInMenu = Time.realtimeSinceStartup - _timeEntered;
        AnalyticsManager.RecordEvent(new ExitedHUBEvent(timeInMenu, ExitedHUBEvent.HubExitReason.matching));
    }

    private void OnApplicationQuit()
    {
        float timeInMenu = Time.realtimeSinceStartup - _timeEntered;
        AnalyticsManager.RecordEvent(new ExitedHUBEvent(timeInMenu, ExitedHUBEvent.HubExitReason.game_end));
    }
}
