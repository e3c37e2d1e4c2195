using UnityEngine;
using UnityEngine.SceneManagement;
using Utils;

/// <summary>
/// A loading overlay kept across scenes: shown for a scene change, hidden once the next scene has
/// loaded.
/// </summary>
public class LoadingOverlayManager : PersistentMonoBehaviourSingleton<LoadingOverlayManager>
{
    [SerializeField]
    private GameObject _overlay = null;

    public static void ShowForSceneLoad()
    {
        if (IsInstantiated)
        {
            Instance.Show();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void Show()
    {
        _overlay.SetActive(true);
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        _overlay.SetActive(false);
    }
}
