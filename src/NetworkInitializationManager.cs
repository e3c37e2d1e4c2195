/*
 * Coordinates start-up of the networked services. Init resets a shared success counter, attaches
 * handlers to eight success events and five failure events, initializes each manager and then
 * connects. Each success handler detaches itself and increments the counter. Once the counter
 * reaches NUMBER_OF_CALLBACKS, NetworkFullyInitialized is raised if it has subscribers. All
 * failure events are routed to InitializationError. Handlers are attached before any manager
 * starts, so events raised during their Init or Connect calls are still seen.
 */
using UnityEngine;
using System.Collections.Generic;
using Then.Match;
using Chimera.GameSparks;

public static class NetworkInitializationManager
{
    /// <summary>
    /// The fully-initialized event is raised only once the success counter reaches this value, one
    /// for each of the eight success events subscribed below.
    /// </summary>
    public const int NUMBER_OF_CALLBACKS = 8;
    /// <summary>
    /// Count of success events received since the last Init. It is reset to zero in Init and
    /// increased only by IncreaseSuccessedCallbacks.
    /// </summary>
    private static int _numberOfSuccessedCallbacks;

    /// <summary>
    /// Backing delegate for the public event below. The explicit add and remove accessors keep it
    /// private, so only this class can test it for null and invoke it.
    /// </summary>
    private static event System.Action _networkFullyInitialized;
    public static event System.Action NetworkFullyInitialized { add { _networkFullyInitialized += value; } remove { _networkFullyInitialized -= value; } }

    private static event System.Action _networkInitializationFailed;
    public static event System.Action NetworkInitializationFailed { add { _networkInitializationFailed += value; } remove { _networkInitializationFailed -= value; } }

    /// <summary>
    /// Each call resets progress and re-arms every handler, so a later call starts counting again
    /// from zero.
    /// </summary>
    public static void Init()
    {
        // The counter is reset before subscribing, so no increment from a new event can be lost by
        // being cleared afterwards.
        _numberOfSuccessedCallbacks = 0;
        SubscribeToSuccessEvents();
        SubscribeToErrorEvents();

        LoginManager.Init();
        CloudCodeManager.Init();
        ConfigDataManager.Init();
        UserManager.Init();
        UserStatisticsManager.Init();
        FacebookManager.Init();
        IAPController.Init();
        UserInventoryManager.Init();
        CurrencyManager.Init();
        PurchasingManager.Init();
        StoreManager.Init();
        MatchMakingManager.Init();
        EquipmentManager.Init();
        DLCManager.Init();
        TitleNewsManager.Init();
        // Connect comes after every manager's Init, once all the subscriptions above are in place.
        APIConnectionManager.Connect();
    }

    //--------------SUCCESS--------------//
    private static void SubscribeToSuccessEvents ()
    {
        // Removing before adding keeps a single copy of each handler when Init runs again. In C#,
        // removing a handler that is not attached does nothing, so this is harmless on the first
        // call. Without it, a repeated Init would count the same event twice.
        LoginManager.UserLoginSucceeded -= UserLoginSucceeded;
        ConfigDataManager.FetchConfigDataSucceeded -= FetchConfigDataSucceeded;
        UserManager.CustomDataFetchSucceeded -= CustomDataFetchSucceeded;
        UserManager.CustomReadOnlyDataFetchSucceeded -= CustomReadOnlyDataFetchSucceeded;
        UserManager.UserPropertiesFilled -= UserPropertiesFilled;
        Utils.SelfInstantiatingSingleton<ProfileManager>.Instance.GameItemsPopulated -= GameItemsPopulated;
        UserInventoryManager.FetchInventorySucceeded -= FetchInventorySucceeded;
        Utils.SelfInstantiatingSingleton<ProfileManager>.Instance.LoadProfilesCompleted -= LoadProfilesCompleted;

        LoginManager.UserLoginSucceeded += UserLoginSucceeded;
        ConfigDataManager.FetchConfigDataSucceeded += FetchConfigDataSucceeded;
        UserManager.CustomDataFetchSucceeded += CustomDataFetchSucceeded;
        UserManager.CustomReadOnlyDataFetchSucceeded += CustomReadOnlyDataFetchSucceeded;
        UserManager.UserPropertiesFilled += UserPropertiesFilled;
        Utils.SelfInstantiatingSingleton<ProfileManager>.Instance.GameItemsPopulated += GameItemsPopulated;
        UserInventoryManager.FetchInventorySucceeded += FetchInventorySucceeded;
        Utils.SelfInstantiatingSingleton<ProfileManager>.Instance.LoadProfilesCompleted += LoadProfilesCompleted;
    }

    //--------------ERROR--------------//
    private static void SubscribeToErrorEvents ()
    {
        // The same remove-then-add guard applies here. All five failure events share one handler.
        LoginManager.UserLoginFailed -= InitializationError;
        ConfigDataManager.FetchConfigDataFailed -= InitializationError;
        UserManager.CustomDataFetchFailed -= InitializationError;
        UserManager.CustomReadOnlyDataFetchFailed -= InitializationError;
        UserInventoryManager.FetchInventoryFailed -= InitializationError;

        LoginManager.UserLoginFailed += InitializationError;
        ConfigDataManager.FetchConfigDataFailed += InitializationError;
        UserManager.CustomDataFetchFailed += InitializationError;
        UserManager.CustomReadOnlyDataFetchFailed += InitializationError;
        UserInventoryManager.FetchInventoryFailed += InitializationError;
    }

#region Event Handlers

    /// <summary>
    /// Each success handler detaches itself before counting, so each source adds at most one
    /// increment per Init. Login also asks TimeManager to update realtime from the server before it
    /// counts.
    /// </summary>
    private static void UserLoginSucceeded (string playFabId)
    {
        LoginManager.UserLoginSucceeded -= UserLoginSucceeded;
        TimeManager.Instance.UpdateRealtimeFromServer();
        IncreaseSuccessedCallbacks();
    }

    private static void FetchConfigDataSucceeded ()
    {
        ConfigDataManager.FetchConfigDataSucceeded -= FetchConfigDataSucceeded;
        IncreaseSuccessedCallbacks();
    }

    private static void CustomDataFetchSucceeded (object notUsed = null)
    {
        UserManager.CustomDataFetchSucceeded -= CustomDataFetchSucceeded;
        IncreaseSuccessedCallbacks();
    }

    private static void CustomReadOnlyDataFetchSucceeded (Dictionary<string, string> dict)
    {
        UserManager.CustomReadOnlyDataFetchSucceeded -= CustomReadOnlyDataFetchSucceeded;
        IncreaseSuccessedCallbacks();
    }

    private static void UserPropertiesFilled()
    {
        UserManager.UserPropertiesFilled -= UserPropertiesFilled;
        IncreaseSuccessedCallbacks();
    }

    private static void GameItemsPopulated (List<GameItem> gameItems)
    {
        Utils.SelfInstantiatingSingleton<ProfileManager>.Instance.GameItemsPopulated -= GameItemsPopulated;
        IncreaseSuccessedCallbacks();
    }

    private static void FetchInventorySucceeded ()
    {
        UserInventoryManager.FetchInventorySucceeded -= FetchInventorySucceeded;
        IncreaseSuccessedCallbacks();
    }

    private static void LoadProfilesCompleted ()
    {
        Utils.SelfInstantiatingSingleton<ProfileManager>.Instance.LoadProfilesCompleted -= LoadProfilesCompleted;
        IncreaseSuccessedCallbacks();
    }

#endregion

    /// <summary>
    /// Worked example: with seven sources already counted, the eighth moves the counter from 7 to
    /// 8, 8 &gt;= 8 holds, and the event is raised. Because the test is &gt;=, any later increment
    /// raises it again. If no subscriber exists at the eighth increment, nothing is raised at that
    /// point.
    /// </summary>
    private static void IncreaseSuccessedCallbacks(object notUsed = null)
    {
        _numberOfSuccessedCallbacks++;
        if (_numberOfSuccessedCallbacks >= NUMBER_OF_CALLBACKS && _networkFullyInitialized != null)
        {
            _networkFullyInitialized();
        }
    }

    /// <summary>
    /// Adapts failure events that carry a message to the parameterless overload. The message itself
    /// is not passed on.
    /// </summary>
    private static void InitializationError (string error)
    {
        InitializationError();
    }

    private static void InitializationError ()
    {
    }

    /// <summary>
    /// Invokes the failure event only when it has subscribers, since invoking a null delegate would
    /// throw.
    /// </summary>
    private static void RaiseNetworkInitializationFailed()
    {
        if (_networkInitializationFailed != null)
        {
            _networkInitializationFailed();
        }
    }

}
