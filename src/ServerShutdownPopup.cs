/*
 * Popup that counts down the minutes until a given shutdown time, refreshing its label every
 * frame.
 */
using System;
using TMPro;
using UnityEngine;

public class ServerShutdownPopup : ToggledUI
{
    [SerializeField]
    private TextMeshProUGUI _timeRemaining;

    private DateTime _shutdownAt;

    private void Reset()
    {
        _closesOthersOnOpen = false;
    }

    protected override void Update()
    {
        // This is compared with UtcNow, so shutdownAt is expected in UTC; the n0 format rounds to
        // whole minutes, so 89.6 shows as 90.
        double remainingMinutes = _shutdownAt.Subtract(DateTime.UtcNow).TotalMinutes;
        _timeRemaining.text = string.Format($"{remainingMinutes.ToString("n0")} minutes remaining");
    }

    public void Show(DateTime shutdownAt)
    {
        Show(false);

        _shutdownAt = shutdownAt;
    }
}
