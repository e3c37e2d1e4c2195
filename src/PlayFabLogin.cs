/*
 * Wraps each PlayFab client call in one method and turns its callbacks into events. Every login
 * path goes through OnLoggedIn, which stores the PlayFab id and session ticket that UserId and
 * IsLoggedIn read. Registration stores the same two values itself, then raises account-creation
 * success followed by login success. Linking, unlinking and recovery email only raise their own
 * events and change no stored state.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// PlayFab's account operations behind OwrNetworkLogin. A failure hands on the PlayFabErrorCode
/// name. A device login that finds no account reports AccountNotFound and then creates the device's
/// account, so a first launch ends logged in.
/// </summary>
public class PlayFabLogin : OwrNetworkLogin
{
    public override event Action<string> UserLoginSucceeded;
    public override event Action<string> UserLoginFailed;
    public override event Action UserAccountCreationSucceeded;
    public override event Action<string> UserAccountCreationFailed;
    public event Action AddUsernamePasswordSucceeded;
    public event Action<string> AddUsernamePasswordFailed;
    public event Action LinkSeamlessAccountSucceeded;
    public event Action<string> LinkSeamlessAcountFailed;
    public event Action UnlinkSeamlessAccountSucceeded;
    public event Action<string> UnlinkSeamlessAccountFailed;
    public event Action SendAccountRecoveryEmailSucceeded;
    public event Action<string> SendAccountRecoveryEmailFailed;

    /// <summary>
    /// Written only on a successful login or registration.
    /// </summary>
    private string _userId;

    public override string SessionTicket { get; protected set; }

    public override string UserId
    {
        get { return _userId; }
    }

    public override bool IsLoggedIn
    {
        // A non-empty ticket is the only test of being logged in.
        get { return !string.IsNullOrEmpty(SessionTicket); }
    }

    private static string DeviceId
    {
        // Unity's device identifier serves as the PlayFab custom id, so the device reaches the
        // same account for as long as that identifier holds.
        get { return SystemInfo.deviceUniqueIdentifier; }
    }

    public override void LoginSeamlessly(bool createAccount)
    {
        var request = new LoginWithCustomIDRequest { TitleId = PlayFabSettings.TitleId, CustomId = DeviceId, CreateAccount = createAccount };
        // The failure is reported before the retry, so listeners see AccountNotFound first. The
        // retry passes true, so it cannot loop: if it fails as well, createAccount is true and no
        // further retry is made.
        PlayFabClientAPI.LoginWithCustomID(request, OnLoggedIn, error =>
        {
            OnLoginFailed(error);
            if (!createAccount && error.Error == PlayFabErrorCode.AccountNotFound)
            {
                LoginSeamlessly(true);
            }
        });
    }

    public override void Login(string username, string password)
    {
        var request = new LoginWithPlayFabRequest { TitleId = PlayFabSettings.TitleId, Username = username, Password = password };
        PlayFabClientAPI.LoginWithPlayFab(request, OnLoggedIn, OnLoginFailed);
    }

    public override void LoginWithEmail(string email, string password)
    {
        var request = new LoginWithEmailAddressRequest { TitleId = PlayFabSettings.TitleId, Email = email, Password = password };
        PlayFabClientAPI.LoginWithEmailAddress(request, OnLoggedIn, OnLoginFailed);
    }

    public override void LoginWithSteam(string ticket)
    {
        // Steam and Facebook logins create a missing account straight away, unlike the device
        // login, which first tries without creating one.
        var request = new LoginWithSteamRequest { TitleId = PlayFabSettings.TitleId, SteamTicket = ticket, CreateAccount = true };
        PlayFabClientAPI.LoginWithSteam(request, OnLoggedIn, OnLoginFailed);
    }

    public void LoginWithFacebook()
    {
        // Without a current Facebook access token, the request is sent with a null token.
        string token = Facebook.Unity.AccessToken.CurrentAccessToken == null ? null : Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
        var request = new LoginWithFacebookRequest { TitleId = PlayFabSettings.TitleId, AccessToken = token, CreateAccount = true };
        PlayFabClientAPI.LoginWithFacebook(request, OnLoggedIn, OnLoginFailed);
    }

    public override void CreateAccount(string password, string email, string username = "")
    {
        var request = new RegisterPlayFabUserRequest
        {
            TitleId = PlayFabSettings.TitleId,
            Password = password,
            Email = email,
            Username = string.IsNullOrEmpty(username) ? null : username,
            RequireBothUsernameAndEmail = false
        };
        // Registration returns its own ticket, so it is stored here just as OnLoggedIn does, and
        // both the creation and login events fire, in that order.
        PlayFabClientAPI.RegisterPlayFabUser(request, result =>
        {
            _userId = result.PlayFabId;
            SessionTicket = result.SessionTicket;
            UserAccountCreationSucceeded?.Invoke();
            UserLoginSucceeded?.Invoke(_userId);
        }, error => UserAccountCreationFailed?.Invoke(error.Error.ToString()));
    }

    public override void LinkEmailAccount(string email, string password)
    {
        // This adds username and password credentials to the account that is logged in, with the
        // username derived from the email.
        var request = new AddUsernamePasswordRequest { Email = email, Password = password, Username = UsernameFrom(email) };
        PlayFabClientAPI.AddUsernamePassword(request, result => AddUsernamePasswordSucceeded?.Invoke(),
            error => AddUsernamePasswordFailed?.Invoke(error.Error.ToString()));
    }

    public void LinkSeamlessAccount()
    {
        // ForceLink false asks PlayFab not to move this device id from another account it is
        // already linked to.
        var request = new LinkCustomIDRequest { CustomId = DeviceId, ForceLink = false };
        PlayFabClientAPI.LinkCustomID(request, result => LinkSeamlessAccountSucceeded?.Invoke(),
            error => LinkSeamlessAcountFailed?.Invoke(error.Error.ToString()));
    }

    public void UnlinkSeamlessAccount()
    {
        var request = new UnlinkCustomIDRequest { CustomId = DeviceId };
        PlayFabClientAPI.UnlinkCustomID(request, result => UnlinkSeamlessAccountSucceeded?.Invoke(),
            error => UnlinkSeamlessAccountFailed?.Invoke(error.Error.ToString()));
    }

    public void SendAccountRecoveryEmail(string email)
    {
        var request = new SendAccountRecoveryEmailRequest { TitleId = PlayFabSettings.TitleId, Email = email };
        PlayFabClientAPI.SendAccountRecoveryEmail(request, result => SendAccountRecoveryEmailSucceeded?.Invoke(),
            error => SendAccountRecoveryEmailFailed?.Invoke(error.Error.ToString()));
    }

    /// <summary>
    /// PlayFab wants a username beside the email: the email's letters and digits, at most 20.
    /// </summary>
    private static string UsernameFrom(string email)
    {
        var letters = new System.Text.StringBuilder();
        foreach (char c in email ?? string.Empty)
        {
            if (char.IsLetterOrDigit(c) && letters.Length < 20)
            {
                letters.Append(c);
            }
        }
        return letters.ToString();
    }

    private void OnLoggedIn(LoginResult result)
    {
        // Both values are overwritten on every login, so a later login with another account
        // replaces the earlier session.
        _userId = result.PlayFabId;
        SessionTicket = result.SessionTicket;
        UserLoginSucceeded?.Invoke(_userId);
    }

    private void OnLoginFailed(PlayFabError error)
    {
        UserLoginFailed?.Invoke(error.Error.ToString());
    }
}
