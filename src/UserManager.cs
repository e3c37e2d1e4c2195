/*
 * Holds the logged-in user's record and loads it after each login. FetchUserProperties resets the
 * user, sets a counter to four and starts four requests (account info, custom data, read-only data
 * and a Photon token), whose success handlers each count one down through FetchCompleted. The
 * user-data requests go through a single proxy whose events the public events here forward, so
 * outside subscribers and the handlers wired in Init hear the same answers. Later handlers keep
 * the gamer tag and account kind current after name changes and email links, and small helpers
 * check display names and write timestamps into user data.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// The logged-in user's record and data. After a login it fetches the account info, the user
/// data, the read-only data and the Photon token; once all are in, IsFullyLoaded is set and
/// UserPropertiesFilled raised.
/// </summary>
public static class UserManager
{
    /// <summary>
    /// What the game knows of a user.
    /// </summary>
    public class User
    {
        /// <summary>
        /// The PlayFab id of the login; incoming answers are compared against it.
        /// </summary>
        public string UserId;
        public string GamerTag;
        /// <summary>
        /// True when the account info has a username or a private email, or after an email and
        /// password are linked.
        /// </summary>
        public bool HasUniversalAccount;
        public string FacebookId;
    }

    public const string AnonymousUserGamerTag = "Snail";
    /// <summary>
    /// The Photon application PhotonConnectionManager connects to; PlayFab issues its tokens.
    /// </summary>
    private const string PhotonAppId = "YOUR_PHOTON_APP_ID";
    private const int MinDisplayNameLength = 3;
    private const int MaxDisplayNameLength = 25;
    /// <summary>
    /// Matches any character other than ASCII letters, digits, underscore and space.
    /// </summary>
    private static readonly Regex InvalidDisplayNameCharacters = new Regex("[^A-Za-z0-9_ ]");

    private static NetworkUserDataProxy _userDataProxy = new PlayFabUserDataProxy();
    /// <summary>
    /// Fetches of the current login still unanswered; reaching zero marks the user loaded.
    /// </summary>
    private static int _pendingFetches;

    public static User CurrentUser { get; private set; } = new User();

    public static User AnonymousUser { get; } = new User { GamerTag = AnonymousUserGamerTag };

    public static bool IsFullyLoaded { get; private set; }

    /// <summary>
    /// Set on each login from the read-only data's isAdmin entry.
    /// </summary>
    public static bool IsAdmin { get; private set; }

    public static event Action UserPropertiesFilled;

    /// <summary>
    /// Subscribers are added straight to the proxy, so they hear every answer, including those
    /// meant for other users.
    /// </summary>
    public static event Action<Dictionary<string, string>> CustomDataFetchSucceeded
    {
        add { _userDataProxy.CustomDataFetchSucceeded += value; }
        remove { _userDataProxy.CustomDataFetchSucceeded -= value; }
    }

    public static event Action<string> CustomDataFetchFailed
    {
        add { _userDataProxy.CustomDataFetchFailed += value; }
        remove { _userDataProxy.CustomDataFetchFailed -= value; }
    }

    public static event Action<Dictionary<string, string>> CustomReadOnlyDataFetchSucceeded
    {
        add { _userDataProxy.CustomReadOnlyDataFetchSucceeded += value; }
        remove { _userDataProxy.CustomReadOnlyDataFetchSucceeded -= value; }
    }

    public static event Action<string> CustomReadOnlyDataFetchFailed
    {
        add { _userDataProxy.CustomReadOnlyDataFetchFailed += value; }
        remove { _userDataProxy.CustomReadOnlyDataFetchFailed -= value; }
    }

    public static event Action<string> DisplayNameUpdateSucceeded
    {
        add { _userDataProxy.DisplayNameUpdateSucceeded += value; }
        remove { _userDataProxy.DisplayNameUpdateSucceeded -= value; }
    }

    public static event Action<string> DisplayNameUpdateFailed
    {
        add { _userDataProxy.DisplayNameUpdateFailed += value; }
        remove { _userDataProxy.DisplayNameUpdateFailed -= value; }
    }

    public static event Action DisplayNameUnavailable
    {
        add { _userDataProxy.DisplayNameUnavailable += value; }
        remove { _userDataProxy.DisplayNameUnavailable -= value; }
    }

    public static event Action<UserAccountInfo> UserInfoFetchSucceeded
    {
        add { _userDataProxy.UserInfoFetchSucceeded += value; }
        remove { _userDataProxy.UserInfoFetchSucceeded -= value; }
    }

    public static void Init()
    {
        // Removing each handler before adding it keeps repeated Init calls from subscribing twice,
        // which would count each answer twice and take the counter from 4 to 0 after only two
        // answers.
        LoginManager.UserLoginSucceeded -= FetchUserProperties;
        _userDataProxy.UserInfoFetchSucceeded -= OnUserInfoFetched;
        _userDataProxy.CustomReadOnlyDataFetchSucceeded -= OnReadOnlyDataFetched;
        _userDataProxy.CustomDataFetchSucceeded -= OnCustomDataFetched;
        _userDataProxy.DisplayNameUpdateSucceeded -= OnDisplayNameUpdated;
        LoginManager.AddUsernamePasswordSucceeded -= OnEmailLinked;

        LoginManager.UserLoginSucceeded += FetchUserProperties;
        _userDataProxy.UserInfoFetchSucceeded += OnUserInfoFetched;
        _userDataProxy.CustomReadOnlyDataFetchSucceeded += OnReadOnlyDataFetched;
        _userDataProxy.CustomDataFetchSucceeded += OnCustomDataFetched;
        _userDataProxy.DisplayNameUpdateSucceeded += OnDisplayNameUpdated;
        LoginManager.AddUsernamePasswordSucceeded += OnEmailLinked;
    }

    private static void FetchUserProperties(string playFabId)
    {
        IsFullyLoaded = false;
        // A fresh User per login, so late answers for the previous account no longer match its id.
        CurrentUser = new User { UserId = playFabId };
        // Four: account info, custom data, read-only data and the Photon token; each success calls
        // FetchCompleted once.
        _pendingFetches = 4;
        _userDataProxy.FetchUserInfo(playFabId);
        _userDataProxy.FetchCustomData(playFabId);
        _userDataProxy.FecthCustomReadOnlyData(playFabId);
        PlayFabClientAPI.GetPhotonAuthenticationToken(new GetPhotonAuthenticationTokenRequest { PhotonApplicationId = PhotonAppId }, result =>
        {
            PhotonConnectionManager.Instance.PhotonCustomAuthenticationToken = result.PhotonCustomAuthenticationToken;
            FetchCompleted();
        }, error => UnityEngine.Debug.LogError("Photon token fetch failed: " + error.ErrorMessage));
    }

    private static void OnUserInfoFetched(UserAccountInfo info)
    {
        // Drops answers for any id but the current login's, such as a late reply for an earlier
        // account.
        if (CurrentUser == null || info.PlayFabId != CurrentUser.UserId)
        {
            return;
        }
        string displayName = info.TitleInfo == null ? null : info.TitleInfo.DisplayName;
        // An empty or missing display name falls back to the anonymous tag.
        CurrentUser.GamerTag = string.IsNullOrEmpty(displayName) ? AnonymousUserGamerTag : displayName;
        CurrentUser.HasUniversalAccount = !string.IsNullOrEmpty(info.Username) || (info.PrivateInfo != null && !string.IsNullOrEmpty(info.PrivateInfo.Email));
        FetchCompleted();
    }

    private static void OnCustomDataFetched(Dictionary<string, string> data)
    {
        // Custom data carries no id to check, so any answer while loading counts toward the four.
        if (!IsFullyLoaded && CurrentUser != null)
        {
            FetchCompleted();
        }
    }

    private static void OnReadOnlyDataFetched(Dictionary<string, string> data)
    {
        string value;
        // The answer's PlayFabIdKey entry names whose data it is; another user's data, asked
        // through FetchUserCustomReadOnlyData, returns here before counting.
        if (CurrentUser == null || data[PlayFabUserDataProxy.PlayFabIdKey] != CurrentUser.UserId)
        {
            return;
        }
        // Admin only when the key exists and parses as true: a missing key, "false" or "yes" all
        // give false.
        IsAdmin = data.TryGetValue(Enums.PlayerDataKeys.isAdmin.ToString(), out value) && bool.TryParse(value, out bool isAdmin) && isAdmin;
        FetchCompleted();
    }

    private static void FetchCompleted()
    {
        // Decrements first: the fourth answer takes 1 to 0 and raises the event once; a fifth call
        // takes it to -1 and raises nothing.
        if (--_pendingFetches == 0)
        {
            IsFullyLoaded = true;
            UserPropertiesFilled?.Invoke();
        }
    }

    private static void OnDisplayNameUpdated(string displayName)
    {
        CurrentUser.GamerTag = displayName;
    }

    /// <summary>
    /// An email and password linked to the account make it universal.
    /// </summary>
    private static void OnEmailLinked()
    {
        CurrentUser.HasUniversalAccount = true;
    }

    /// <summary>
    /// Reads another user's read-only data; the answer comes through CustomReadOnlyDataFetchSucceeded
    /// with that user's id under "PFID".
    /// </summary>
    public static void FetchUserCustomReadOnlyData(string playFabId, List<string> keys)
    {
        _userDataProxy.FecthCustomReadOnlyData(playFabId, keys);
    }

    public static void UpdateUserCustomData(Dictionary<string, string> customData, bool isPublic, bool isGameSpecific)
    {
        _userDataProxy.UpdateCustomData(customData, isPublic, isGameSpecific);
    }

    public static void UpdateDisplayName(string displayName)
    {
        _userDataProxy.UpdateDisplayName(displayName);
    }

    public static bool IsValidDisplayName(string displayName)
    {
        // Length 3 to 25 of letters, digits, underscore or space: "Al" fails on length, "Al_1"
        // passes, "Al-1" fails on the hyphen.
        return !string.IsNullOrEmpty(displayName) && displayName.Length >= MinDisplayNameLength
            && displayName.Length <= MaxDisplayNameLength && !InvalidDisplayNameCharacters.IsMatch(displayName);
    }

    public static string StripInvalidCharacters(string displayName)
    {
        // Null gives an empty string; "Al-1!" becomes "Al1".
        return InvalidDisplayNameCharacters.Replace(displayName ?? string.Empty, string.Empty);
    }

    public static void LogMatchmakingJoined()
    {
        LogTime("lastMatchmakingJoined");
    }

    public static void LogBattleStarted()
    {
        LogTime("lastBattleStarted");
    }

    public static void LogBattleEnded()
    {
        LogTime("lastBattleEnded");
    }

    /// <summary>
    /// Keeps the time of the user's latest step in their private user data.
    /// </summary>
    private static void LogTime(string key)
    {
        // The round-trip "o" format keeps the UTC time exact to the tick and parses back to the
        // same value.
        UpdateUserCustomData(new Dictionary<string, string> { { key, DateTime.UtcNow.ToString("o") } }, false, true);
    }
}
