using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utils;

/// <summary>
/// A full-screen cover kept across scenes: it fades out to cover a scene change and, when asked,
/// fades back in once the next scene has loaded.
/// </summary>
public class ScreenFaderController : PersistentMonoBehaviourSingleton<ScreenFaderController>
{
    [SerializeField]
    private CanvasGroup _cover = null;
    [SerializeField]
    private float _fadeInDuration = 1f;

    public bool FadeInOnSceneLoad { get; set; }

    protected override void Awake()
    {
        base.Awake();
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    /// <summary>
    /// Uncovers the screen from full white over the fade-in time.
    /// </summary>
    public void WhiteIn()
    {
        StopAllCoroutines();
        StartCoroutine(Fade(1f, 0f, _fadeInDuration));
    }

    public IEnumerator FadeOutRoutine(float duration)
    {
        yield return Fade(_cover.alpha, 1f, duration);
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (FadeInOnSceneLoad)
        {
            FadeInOnSceneLoad = false;
            WhiteIn();
        }
    }

    private IEnumerator Fade(float from, float to, float duration)
    {
        for (float time = 0f; time < duration; time += Time.deltaTime)
        {
            _cover.alpha = Mathf.Lerp(from, to, time / duration);
            yield return null;
        }
        _cover.alpha = to;
    }
}
