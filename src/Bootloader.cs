/*
 * Runs game start-up as one coroutine chain. Start creates the listed prefabs one per frame.
 * TryBootload then resets the input maps once, checks internet access and logs in. It waits for
 * user and config data, sets the analytics profile id, checks server availability and the required
 * game version, and waits until every manager reports ready before asking GameManager to load the
 * lobby. The progress bar advances at fixed points from 0 to 1, and LobbySearchProgress eases it
 * between 0.83 and 0.91 until the lobby load starts. A failed check shows its popup, and start-up
 * stops or keeps waiting instead of continuing.
 */
using System.Collections;
using UnityEngine;
using Analytics;
using Snails;

public class Bootloader : MonoBehaviour
{
    [SerializeField]
    private string _username;
    [SerializeField]
    private string _password;

    [SerializeField]
    private ToggledUI _serverUnavailablePopup;
    [SerializeField]
    private ToggledUI _updateGameVersionPopup;
    [SerializeField]
    private ToggledUI _accountBannedPopup;
    [SerializeField]
    private ToggledUI _loginFailedPopup;

    [SerializeField]
    private LoadingProgressBar _progressBar;

    [SerializeField]
    private GameObject[] _gameObjectsToLoad;
    [SerializeField]
    private GameObject _touchControls;

    /// <summary>
    /// Includes _serversAvailable and _gameVersionMatches, so a failed server or version check
    /// holds the final wait open indefinitely.
    /// </summary>
    private bool _allIsReady { get 
        {
            return LoginManager.IsLoggedIn
                && UserManager.IsFullyLoaded
                && PhotonConnectionManager.Instance.IsConnected
                && ProfileManager.Instance.HasPopulated
                && EquipmentManager.IsInitialized
                && UserInventoryManager.IsFullyLoaded
                && ConfigDataManager.IsLoaded
                && CurrencyManager.IsFullyLoaded
                && APIConnectionManager.LoggedIn
                && DLCManager.IsInitialized
                && _serversAvailable
                && _gameVersionMatches;
        } }

    private PersistentBool _firstGameLaunch;

    private bool _serversAvailable;
    private bool _gameVersionMatches;
    private Coroutine _lobbySearchProgressRoutine;

    private IEnumerator Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        yield return null;

        foreach (GameObject go in _gameObjectsToLoad)
        {
            Instantiate(go);
            // Yielding after each instantiation spreads prefab creation over separate frames.
            yield return null;
        }
        Instantiate(_touchControls);

        yield return TryBootload();
    }

    private IEnumerator TryBootload()
    {
        _progressBar.UpdateProgressPercent(0, "Loading");

        SetPlayFabTitleId();

        // The stored flag defaults to true, so the first launch loads and saves Rewired's default
        // keyboard, joystick and mouse maps. Clearing the flag afterwards keeps the player's own
        // bindings on later launches.
        PersistentBool resetRewiredOnLaunch = new PersistentBool("resetRewiredOnLaunch", true);

        if (resetRewiredOnLaunch.Value)
        {
            var player = Rewired.ReInput.players.GetPlayer(0);
            var userDataStore = FindObjectOfType<Rewired.Data.UserDataStore_PlayerPrefs>();

            player.controllers.maps.LoadDefaultMaps(Rewired.ControllerType.Keyboard);
            player.controllers.maps.LoadDefaultMaps(Rewired.ControllerType.Joystick);
            player.controllers.maps.LoadDefaultMaps(Rewired.ControllerType.Mouse);

            userDataStore.Save();

            resetRewiredOnLaunch.Value = false;
        }

        ScreenFaderController.Instance.WhiteIn();

        // With no connection, the popup is shown and the coroutine ends. Nothing here retries.
        if (!InternetAccessChecker.CheckForInternetConnection()) // No internet connection
        {
            _serverUnavailablePopup.Show();
            yield break;
        }

        NetworkInitializationManager.Init();

        _progressBar.UpdateProgressPercent(.2f, "Logging in");

        // Subscribed before Login, so a failure raised during the call is still handled.
        LoginManager.UserLoginFailed += OnUserLoginFailed;

        Login();

        // Both must be loaded before SetProfileId reads CurrentUser and ServerAvailableCheck reads
        // config data.
        yield return new WaitUntil(() =>
        {
            return UserManager.IsFullyLoaded && ConfigDataManager.IsLoaded;
        });

        // Depends on AnalyticsManager.Init having stored the DeltaDNA component, which
        // SetProfileId writes to.
        AnalyticsManager.SetProfileId(UserManager.CurrentUser.UserId);

        _progressBar.UpdateProgressPercent(.48f, "Connecting to server");

        ServerAvailableCheck();

        yield return new WaitUntil(() =>
        {
            // Stays false when the servers-unavailable popup was shown, so start-up waits here
            // indefinitely.
            return _serversAvailable;
        });

        _progressBar.UpdateProgressPercent(.65f, "Setting up");

        GameVersionCheck();

        yield return new WaitUntil(() => _allIsReady);

        _progressBar.UpdateProgressPercent(.83f, "Connecting to lobby");

        _lobbySearchProgressRoutine = StartCoroutine(LobbySearchProgress());

        // Subscribed before LoadLobby so the start of the lobby load is caught.
        SceneLoader.AsyncLevelLoadStarted += OnLobbyLoadStarted;

        GameManager.Instance.LoadLobby(Enums.LobbySpawn.Starting);
    }

    private void OnLobbyLoadStarted(AsyncOperation asyncOp)
    {
        // Stopped first so the easing routine does not overwrite the value of 1 set next.
        StopCoroutine(_lobbySearchProgressRoutine);

        _progressBar.UpdateProgressPercent(1, "Entering lobby");

        // Removed so later scene loads do not touch this progress bar.
        SceneLoader.AsyncLevelLoadStarted -= OnLobbyLoadStarted;
    }

    private IEnumerator LobbySearchProgress()
    {
        float start = .83f;
        float end = .91f;

        // After 3 seconds InverseLerp gives 0.5, so the bar shows 0.87. The loop ends once time
        // passes 6 seconds, leaving the bar at about 0.91.
        for (float time = 0; time <= 6f; time += Time.deltaTime)
        {
            _progressBar.UpdateProgressPercent(Mathf.Lerp(start, end, Mathf.InverseLerp(0, 6f, time)));
            yield return null;
        }
    }

    /// <summary>
    /// Unsubscribes on the first failure. A banned account gets its own popup. AccountNotFound
    /// shows no popup and listens again, for the device's account is created next.
    /// </summary>
    private void OnUserLoginFailed(string error)
    {
        LoginManager.UserLoginFailed -= OnUserLoginFailed;

        if (error == PlayFab.PlayFabErrorCode.AccountBanned.ToString())
        {
            _accountBannedPopup.Show();
        } 
        else if (error == "AccountNotFound")
        {
            LoginManager.UserLoginFailed += OnUserLoginFailed;
        }
        else
        {
            _loginFailedPopup.Show();
        }
    }

    private void ServerAvailableCheck()
    {
        // Admins pass even when the config flag marks the servers unavailable.
        if (!UserManager.IsAdmin && ConfigDataManager.GetConfigDataBool(Enums.ConfigDataKeys.serversUnavailable))
        {
            _serverUnavailablePopup.Show();
        }
        else
        {
            _serversAvailable = true;
        }
    }

    private void GameVersionCheck()
    {
        // Fails when the local build number is below the configured one, e.g. 12 against 13. Equal
        // or higher passes.
        if (GameManager.PhotonNetworkGameVersionNumber < ConfigDataManager.GetConfigDataInt(Enums.ConfigDataKeys.gameVersion))
        {
            _updateGameVersionPopup.Show();
        }
        else
        {
            _gameVersionMatches = true;
        }
    }

    private void SetPlayFabTitleId()
    {
        PlayFab.PlayFabSettings.TitleId = "YOUR_PLAYFAB_TITLE_ID";
    }

    private void Login()
    {
        LoginManager.LoginSeamlessly(false);
    }
}
