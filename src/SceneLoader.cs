using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the game's scenes asynchronously and tells who waits when a load starts.
/// </summary>
public static class SceneLoader
{
    public static event Action<AsyncOperation> AsyncLevelLoadStarted;

    public static void LoadLobby()
    {
        LoadLevelAsync(Constants.SceneNames.Scenes.Lobby.ToString());
    }

    public static void LoadMatchmaking()
    {
        LoadLevelAsync(Constants.SceneNames.Scenes.Matchmaking.ToString());
    }

    /// <summary>
    /// The unused parameter lets this method stand as a failure callback, which passes the cause.
    /// </summary>
    public static void LoadBootloader(string notUsed = null)
    {
        LoadLevelAsync(Constants.SceneNames.Scenes.Bootloader.ToString());
    }

    public static void LoadLevelAsync(string sceneName)
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);
        AsyncLevelLoadStarted?.Invoke(operation);
    }
}
