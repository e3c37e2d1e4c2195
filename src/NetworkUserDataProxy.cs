using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

/// <summary>
/// Abstract class defining the component driving user data functionality
/// </summary>
public abstract class NetworkUserDataProxy
{
    /// <summary>
    /// Requests the network to update display name, if possible.
    /// </summary>
    public abstract void UpdateDisplayName(string desiredDisplayName);

    /// <summary>
    /// Fetches another user's info, filtering the request by the use of the given playfabId
    /// </summary>
    public abstract void FetchUserInfo(string playfabId);

    /// <summary>
    /// Fetches another user's info, filtering the request by the use of the given displayname
    /// </summary>
    public abstract void FetchUserInfoFromDisplayName(string displayName);

    /// <summary>
    /// Updates the custom user data using the dictionary of strings, with the desired key and new value.
    /// </summary>
    /// <param name="customData">Dictionary of custom data stats</param>
    /// <param name="isGameSpecific"> game-specific stats </param>
    public abstract void UpdateCustomData(Dictionary<string, string> customData, bool isPublic = false, bool isGameSpecific = true);

    /// <summary> 
    /// Gets requests the server for specific custom user data based on the keys specified 
    /// If keys are specified, only that subset is returned
    /// </summary>
    /// <param name="playfabId">The user to fetch custom data for</param>
    /// <param name="keys">Specific keys to fetch for, if any</param>
    public abstract void FetchCustomData(string playfabId, List<string> keys = null);

    /// <summary>
    /// Gets requests the server for specific custom read-only user data based on the keys specified 
    /// If keys are specified, only that subset is returned
    /// </summary>
    /// <param name="playfabId">The user to fetch custom data for</param>
    /// <param name="keys">Specific keys to fetch for, if any</param>
    public abstract void FecthCustomReadOnlyData(string playfabId, List<string> keys = null);

    /// <summary>
    /// Event that is invoked when a DisplayName update has succeeded
    /// </summary>
    public abstract event Action<string> DisplayNameUpdateSucceeded;

    /// <summary>
    /// Event that is invoked when a DisplayName update has failed
    /// </summary>
    public abstract event Action<string> DisplayNameUpdateFailed;

    /// <summary>
    /// Event that is invoked when a DisplayName update has failed because the DisplayName was unavailable
    /// </summary>
    public abstract event Action DisplayNameUnavailable;

    /// <summary>
    /// Event that is invoked when requested User's info has succeeded
    /// </summary>
    public abstract event Action<UserAccountInfo> UserInfoFetchSucceeded;

    /// <summary>
    /// Event that is invoked when requested User's info has failed
    /// </summary>
    public abstract event Action<string> UserInfoFetchFailed;

    /// <summary>
    /// Event that is invoked when the user's custom data update has succeeded
    /// </summary>
    public abstract event Action CustomDataUpdateSucceeded;

    /// <summary>
    /// Event that is invoked when the user's custom data update has failed
    /// </summary>
    public abstract event Action<string> CustomDataUpdateFailed;

    /// <summary>
    /// Event invoked when user custom data query successfully fetches data
    /// </summary>
    public abstract event Action<Dictionary<string, string>> CustomDataFetchSucceeded;

    /// <summary>
    /// Event invoked when user custom data query fails to fetch data
    /// </summary>
    public abstract event Action<string> CustomDataFetchFailed;

    /// <summary>
    /// Event invoked when user custom read-only data query successfully fetches data
    /// </summary>
    public abstract event Action<Dictionary<string, string>> CustomReadOnlyDataFetchSucceeded;

    /// <summary>
    /// Event invoked when user custom read-only data query fails to fetch data
    /// </summary>
    public abstract event Action<string> CustomReadOnlyDataFetchFailed;
}
