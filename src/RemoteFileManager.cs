/*
 * Static wrapper that forwards file fetch requests to a proxy and re-raises its success or failure
 * callbacks as events carrying the file id.
 */
using System;

/// <summary>
/// Remote file manager.
/// A wrapper around proxies for fetching remote files.
/// </summary>
public static class RemoteFileManager {

    private static event Action<string, byte[]> _fileFetched;
    private static event Action<string, string> _fileFetchFailed;

    public static event Action<string, byte[]> FileFetched {
        add { _fileFetched += value; }
        remove { _fileFetched -= value; }
    }

    public static event Action<string, string> FileFetchFailed {
        add { _fileFetchFailed += value; }
        remove { _fileFetchFailed -= value; }
    }

    /// <summary>
    /// The proxy reports results through the two raise methods passed in here. If nothing is
    /// subscribed, a result is dropped.
    /// </summary>
    private static INetworkRemoteFileProxy _remoteFileProxy = new PlayFabRemoteFileProxy(RaiseFileFetched, RaiseFileFetchFailed);

    private static void RaiseFileFetched(string fileId, byte[] data) {
        if(_fileFetched != null) {
            _fileFetched(fileId, data);
        }
    }

    private static void RaiseFileFetchFailed(string fileId, string error) {
        if(_fileFetchFailed != null) {
            _fileFetchFailed(fileId, error);
        }
    }

    public static void FetchFile(string fileId) {
        _remoteFileProxy.FetchFile(fileId);
    }

}
