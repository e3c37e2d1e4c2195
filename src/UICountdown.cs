/*
 * Shows a one-shot countdown with a unit suffix and a description, then hides itself when the time
 * runs out. StartCountdown sets the texts and restarts the Countdown coroutine, which rewrites the
 * remaining time every frame.
 */
using System.Collections;

using UnityEngine;
using TMPro;

using Utils;


public class UICountdown : MonoBehaviourSingleton<UICountdown>
{
    [SerializeField]
    private TextMeshProUGUI _countdown;
    [SerializeField]
    private TextMeshProUGUI _description;
    
    [SerializeField]
    private string _scale = " sec";

    private void Start()
    {
        base.Awake();
        gameObject.SetActive(false);
    }

    public void StartCountdown(float time, string scale, string description, bool useInt = true)
    {
        _scale = scale;
        _description.text = description;

        // The object must be active before StartCoroutine, because Unity will not start a
        // coroutine on an inactive GameObject.
        gameObject.SetActive(true);
        // An earlier countdown stops, so it cannot write the text or hide the newer one.
        StopAllCoroutines();
        StartCoroutine(Countdown(time, useInt));
    }

    private IEnumerator Countdown(float time, bool useInt = true)
    {
        float elapsed = 0;
        while (elapsed <= time)
        {
            float remaining = time - elapsed;
            // In integer mode the value rounds up. For example, with time 3 and 0.5 elapsed, the
            // remaining 2.5 shows as "3 sec"; otherwise it shows "2.50 sec".
            var remainingStr = useInt
                ? Mathf.CeilToInt(remaining).ToString()
                : remaining.ToString("F2");
            _countdown.text = $"{remainingStr}{_scale}";

            yield return null;
            elapsed += Time.deltaTime;
        }

        gameObject.SetActive(false);
    }
}
