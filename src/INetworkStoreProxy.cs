using System;

/// <summary>
/// What a network solution provides to StoreManager: fetching stores and keeping the fetched ones.
/// </summary>
public interface INetworkStoreProxy
{
    event Action<string, StoreData> StoreFetchSucceded;
    event Action<string> StoreFetchFailed;

    void FetchStores();
    void FetchStore(string storeId);

    /// <summary>
    /// The store as last fetched, or null before its first fetch.
    /// </summary>
    StoreData GetStore(string storeId);
}
