/*
 * Singleton that forwards store fetches and lookups to a store proxy. Its public static events
 * attach listeners directly to the proxy's events. Init schedules a fetch of all stores each time
 * profile loading completes. An empty store id falls back to the first shop id.
 */
using System;
using Utils;

public class StoreManager : SelfInstantiatingSingleton<StoreManager> {
    /// <summary>
    /// Adding or removing a listener goes through Instance, which may create the singleton.
    /// </summary>
    public static event Action<string, StoreData> StoreFetchSucceeded {
        add {Instance._storeProxy.StoreFetchSucceded += value; }
        remove {Instance._storeProxy.StoreFetchSucceded -= value; } 
    }

    public static event Action<string> StoreFetchFaield {
        add {Instance._storeProxy.StoreFetchFailed += value; }
        remove{Instance._storeProxy.StoreFetchFailed -= value; }
    }

    INetworkStoreProxy _storeProxy = new PlayFabStoreProxy();

    public StoreManager() : base() {
        // Its own handlers do nothing, so outside listeners must use the static events to learn
        // results.
        _storeProxy.StoreFetchSucceded += OnStoreLoadSucceded;
        _storeProxy.StoreFetchFailed += OnStoreLoadFailed;
    }

    public static void Init() {
        ProfileManager.Instance.LoadProfilesCompleted -= Instance._Init;
        // Removing before adding keeps repeated Init calls from registering _Init twice.
        ProfileManager.Instance.LoadProfilesCompleted += Instance._Init;
    }

    public static void FetchStore(string storeId = "") {
        if (string.IsNullOrEmpty(storeId))
            storeId = Constants.ItemShopConstants.ShopIds[0];
        Instance._FetchStore(storeId);
    }

    public static StoreData GetStore(string storeId) {
        return Instance._GetStore(storeId);
    }

    /// <summary>
    /// The finalizer detaches the handlers that the constructor attached.
    /// </summary>
    ~StoreManager() {
        _storeProxy.StoreFetchSucceded -= OnStoreLoadSucceded;
        _storeProxy.StoreFetchFailed -= OnStoreLoadFailed;
    }

    private void _Init() {
        _storeProxy.FetchStores();
    }

    private void OnStoreLoadSucceded(string storeId, StoreData storeData) {
        //NOOP
    }

    private void OnStoreLoadFailed(string error) {
        //NOOP
    }

    private StoreData _GetStore(string storeId = "") {
        if (string.IsNullOrEmpty(storeId))
            storeId = Constants.ItemShopConstants.ShopIds[0];
        return _storeProxy.GetStore(storeId);
    }

    private void _FetchStore(string storeId) {
        _storeProxy.FetchStore(storeId);
    }
} 
