using System.Collections;
using UnityEngine;

/// <summary>
/// Fades its CanvasGroup's alpha over time.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class FadeableUI : MonoBehaviour
{
    private CanvasGroup _canvasGroup;

    private CanvasGroup CanvasGroup
    {
        get
        {
            if (_canvasGroup == null)
            {
                _canvasGroup = GetComponent<CanvasGroup>();
            }
            return _canvasGroup;
        }
    }

    /// <summary>
    /// Fades to transparent; the object is deactivated at the end when asked.
    /// </summary>
    public void FadeOut(float duration, bool deactivateWhenDone)
    {
        StartCoroutine(FadeOutRoutine(duration, deactivateWhenDone));
    }

    private IEnumerator FadeOutRoutine(float duration, bool deactivateWhenDone)
    {
        yield return FadeToRoutine(0f, duration);
        if (deactivateWhenDone)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Goes linearly from the current alpha to the given one; a duration of 0 or less sets it at
    /// once.
    /// </summary>
    public IEnumerator FadeToRoutine(float alpha, float duration)
    {
        float startAlpha = CanvasGroup.alpha;
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            CanvasGroup.alpha = Mathf.Lerp(startAlpha, alpha, t / duration);
            yield return null;
        }
        CanvasGroup.alpha = alpha;
    }
}
