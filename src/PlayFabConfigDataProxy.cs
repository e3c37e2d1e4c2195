/*
 * Fetches the title's key-value title data in one call, then raises the success event with that
 * dictionary or the failure event with the error code's name.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// NetworkConfigDataProxy on PlayFab's title data.
/// </summary>
public class PlayFabConfigDataProxy : NetworkConfigDataProxy
{
    public override event Action<Dictionary<string, string>> FetchConfigDataSucceeded;
    public override event Action<string> FetchConfigDataFailed;

    public override void FetchConfigData()
    {
        PlayFabClientAPI.GetTitleData(new GetTitleDataRequest(), result => FetchConfigDataSucceeded?.Invoke(result.Data),
            error => FetchConfigDataFailed?.Invoke(error.Error.ToString()));
    }
}
