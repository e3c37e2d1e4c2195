/*
 * Shows the remaining match time as minutes and seconds, driven by the GameManager's
 * UpdateGameTime event, turning red in the warning period.
 */
using Snails;
using TMPro;
using UnityEngine;

using Utils;

public class UIInGameTimer : MonoBehaviour
{
    private const string TIME_FORMAT = "{0:00}:{1:00}";
    private const int    SECONDS_IN_MINUTE = 60;

    [SerializeField] private TextMeshProUGUI _timer;

    private void Awake()
    {
        GameManager.Instance.UpdateGameTime += ShowTimeLeft;
    }

    public void ShowTimeLeft(float time, bool warningTime)
    {
        // The cast truncates the fraction, so 125.7 seconds gives 2 minutes and 5 seconds, shown
        // as 02:05.
        int minutes = (int)time / SECONDS_IN_MINUTE;
        int seconds = (int)time % SECONDS_IN_MINUTE;

        if (warningTime)
        {
            _timer.color = Color.red;
        }
        else
        {
            _timer.color = Color.white;
        }

        _timer.text = string.Format(TIME_FORMAT, minutes, seconds);
    }

    private void OnDestroy()
    {
        // Only unsubscribes while the GameManager still exists.
        if (GameManager.IsInstantiated)
        {
            GameManager.Instance.UpdateGameTime -= ShowTimeLeft;
        }
    }
}
