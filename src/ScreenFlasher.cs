/*
 * Each call restarts one coroutine that sets the image to the given colour at _flashAlpha and
 * fades it to clear over _fadeDuration seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tints the whole screen for a moment, then fades the tint out.
/// </summary>
public class ScreenFlasher : Utils.MonoBehaviourSingleton<ScreenFlasher>
{
    [SerializeField] private Image _flash;
    [SerializeField] [Range(0f, 1f)] private float _flashAlpha = 0.35f;
    [SerializeField] private float _fadeDuration = 0.5f;

    public void FlashScreen(Color color)
    {
        // Stopping first lets a new flash restart from full tint instead of racing an older fade.
        StopAllCoroutines();
        StartCoroutine(FlashRoutine(color));
    }

    private IEnumerator FlashRoutine(Color color)
    {
        // With a duration of 0.5 and frames of 0.05 s, t rises by 0.1 per frame, so the alpha
        // steps 0.35, 0.315 and so on over ten frames.
        for (float t = 0f; t < 1f; t += Time.deltaTime / _fadeDuration)
        {
            color.a = Mathf.Lerp(_flashAlpha, 0f, t);
            _flash.color = color;
            yield return null;
        }
        // The loop exits before t reaches 1, so the last step sets the alpha to exactly clear.
        color.a = 0f;
        _flash.color = color;
    }
}
