/*
 * Fetching takes two steps: a PlayFab call turns the file key into a download URL, then a
 * coroutine downloads that URL. The coroutine runs through SkyVuResources because this class is
 * not a MonoBehaviour. Each outcome reaches the constructor's callbacks together with the file id,
 * so fetches running at the same time can be told apart.
 */
using System;
using System.Collections;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// INetworkRemoteFileProxy on PlayFab's content files: asks for the file's download URL, then downloads it.
/// </summary>
public class PlayFabRemoteFileProxy : INetworkRemoteFileProxy
{
    private readonly Action<string, byte[]> _fileFetched;
    private readonly Action<string, string> _fileFetchFailed;

    public PlayFabRemoteFileProxy(Action<string, byte[]> fileFetched, Action<string, string> fileFetchFailed)
    {
        _fileFetched = fileFetched;
        _fileFetchFailed = fileFetchFailed;
    }

    public void FetchFile(string fileId)
    {
        PlayFabClientAPI.GetContentDownloadUrl(new GetContentDownloadUrlRequest { Key = fileId },
            result => SkyVuResources.Instance.RunResourceCoroutine(Download(fileId, result.URL)),
            error => _fileFetchFailed(fileId, error.Error.ToString()));
    }

    private IEnumerator Download(string fileId, string url)
    {
        var www = new WWW(url);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            // The callback receives the downloaded bytes before the request is disposed below.
            _fileFetched(fileId, www.bytes);
        }
        else
        {
            _fileFetchFailed(fileId, www.error);
        }
        // Dispose runs after either callback has returned.
        www.Dispose();
    }
}
