/*
 * Wraps PlayFab client calls for the display name, account info and player data, and turns each
 * asynchronous callback into one of this class's events: a success event with the result, or a
 * failure event with a message or an error code name. Every method returns at once and its answer
 * arrives later through the events, so a listener must subscribe before making the call. Data
 * records are flattened to plain key/value strings by ToStrings before they are raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// NetworkUserDataProxy on PlayFab: account info, display name and user data. A read-only data
/// answer carries the fetched user's id under "PFID", so a caller can tell whose data it is.
/// </summary>
public class PlayFabUserDataProxy : NetworkUserDataProxy
{
    public const string PlayFabIdKey = "PFID";

    public override event Action<string> DisplayNameUpdateSucceeded;
    public override event Action<string> DisplayNameUpdateFailed;
    public override event Action DisplayNameUnavailable;
    public override event Action<UserAccountInfo> UserInfoFetchSucceeded;
    public override event Action<string> UserInfoFetchFailed;
    public override event Action CustomDataUpdateSucceeded;
    public override event Action<string> CustomDataUpdateFailed;
    public override event Action<Dictionary<string, string>> CustomDataFetchSucceeded;
    public override event Action<string> CustomDataFetchFailed;
    public override event Action<Dictionary<string, string>> CustomReadOnlyDataFetchSucceeded;
    public override event Action<string> CustomReadOnlyDataFetchFailed;

    public override void UpdateDisplayName(string desiredDisplayName)
    {
        PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = desiredDisplayName },
            result => DisplayNameUpdateSucceeded?.Invoke(result.DisplayName),
            error =>
            {
                // A taken name is told apart from other failures so that a caller can ask for a
                // different name; in that case only DisplayNameUnavailable fires and no message is
                // passed on.
                if (error.Error == PlayFabErrorCode.NameNotAvailable)
                {
                    DisplayNameUnavailable?.Invoke();
                }
                else
                {
                    DisplayNameUpdateFailed?.Invoke(error.ErrorMessage);
                }
            });
    }

    public override void FetchUserInfo(string playfabId)
    {
        FetchAccountInfo(new GetAccountInfoRequest { PlayFabId = playfabId });
    }

    public override void FetchUserInfoFromDisplayName(string displayName)
    {
        FetchAccountInfo(new GetAccountInfoRequest { TitleDisplayName = displayName });
    }

    /// <summary>
    /// Both public lookups end here and differ only in which request field they fill, so they share
    /// one pair of events; with two lookups in flight, a listener cannot tell which one a result
    /// answers.
    /// </summary>
    private void FetchAccountInfo(GetAccountInfoRequest request)
    {
        // Unlike the display-name path, this failure reports the error code's name rather than
        // ErrorMessage.
        PlayFabClientAPI.GetAccountInfo(request, result => UserInfoFetchSucceeded?.Invoke(result.AccountInfo),
            error => UserInfoFetchFailed?.Invoke(error.Error.ToString()));
    }

    /// <summary>
    /// Public data can be read by other players; isGameSpecific has one answer here, as user data
    /// is kept per title.
    /// </summary>
    public override void UpdateCustomData(Dictionary<string, string> customData, bool isPublic = false, bool isGameSpecific = true)
    {
        // The single Permission value covers every key written by this call.
        var request = new UpdateUserDataRequest
        {
            Data = customData,
            Permission = isPublic ? UserDataPermission.Public : UserDataPermission.Private
        };
        PlayFabClientAPI.UpdateUserData(request, result => CustomDataUpdateSucceeded?.Invoke(),
            error => CustomDataUpdateFailed?.Invoke(error.Error.ToString()));
    }

    public override void FetchCustomData(string playfabId, List<string> keys = null)
    {
        // A null keys list is passed on to the request as it is.
        PlayFabClientAPI.GetUserData(new GetUserDataRequest { PlayFabId = playfabId, Keys = keys },
            result => CustomDataFetchSucceeded?.Invoke(ToStrings(result.Data)),
            error => CustomDataFetchFailed?.Invoke(error.Error.ToString()));
    }

    public override void FecthCustomReadOnlyData(string playfabId, List<string> keys = null)
    {
        PlayFabClientAPI.GetUserReadOnlyData(new GetUserDataRequest { PlayFabId = playfabId, Keys = keys },
            result =>
            {
                Dictionary<string, string> data = ToStrings(result.Data);
                // The requested id is written after the conversion, so it replaces any stored key
                // of the same name; for example, {"Rank":"5"} fetched for "ABC" becomes
                // {"Rank":"5","PFID":"ABC"}.
                data[PlayFabIdKey] = playfabId;
                CustomReadOnlyDataFetchSucceeded?.Invoke(data);
            },
            error => CustomReadOnlyDataFetchFailed?.Invoke(error.Error.ToString()));
    }

    private static Dictionary<string, string> ToStrings(Dictionary<string, UserDataRecord> data)
    {
        // A null Data map gives an empty dictionary, so a success event always carries one; each
        // record is reduced to its Value string.
        return (data ?? new Dictionary<string, UserDataRecord>()).ToDictionary(pair => pair.Key, pair => pair.Value.Value);
    }
}
