// Stand-in for the PlayFab SDK's PlayFabClientAPI: each call is answered by the in-process PlayFabTitle on a later frame.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.Internal;
using PlayFab.SharedModels;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        private static string _sessionTicket;

        internal static string SessionTicket
        {
            get { return _sessionTicket; }
        }

        public static bool IsClientLoggedIn()
        {
            return !string.IsNullOrEmpty(_sessionTicket);
        }

        public static void ForgetAllCredentials()
        {
            _sessionTicket = null;
        }

        /// <summary>
        /// Every method here ignores extraHeaders, whereas the SDK adds them to the HTTP request.
        /// The login and registration calls also neither fill TitleId from settings nor check it,
        /// whereas the SDK throws a PlayFabException when no title id is set.
        /// </summary>
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/LoginWithCustomID", request, resultCallback, errorCallback, customData, false, PlayFabTitle.LoginWithCustomID);
        }

        public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/LoginWithPlayFab", request, resultCallback, errorCallback, customData, false, PlayFabTitle.LoginWithPlayFab);
        }

        public static void LoginWithEmailAddress(LoginWithEmailAddressRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/LoginWithEmailAddress", request, resultCallback, errorCallback, customData, false, PlayFabTitle.LoginWithEmailAddress);
        }

        public static void LoginWithSteam(LoginWithSteamRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/LoginWithSteam", request, resultCallback, errorCallback, customData, false, PlayFabTitle.LoginWithSteam);
        }

        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/LoginWithFacebook", request, resultCallback, errorCallback, customData, false, PlayFabTitle.LoginWithFacebook);
        }

        public static void RegisterPlayFabUser(RegisterPlayFabUserRequest request, Action<RegisterPlayFabUserResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/RegisterPlayFabUser", request, resultCallback, errorCallback, customData, false, PlayFabTitle.RegisterPlayFabUser);
        }

        public static void SendAccountRecoveryEmail(SendAccountRecoveryEmailRequest request, Action<SendAccountRecoveryEmailResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/SendAccountRecoveryEmail", request, resultCallback, errorCallback, customData, false, PlayFabTitle.SendAccountRecoveryEmail);
        }

        public static void AddUsernamePassword(AddUsernamePasswordRequest request, Action<AddUsernamePasswordResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            // A call like this one, made without a login, fails here only on a later frame,
            // through errorCallback with NotAuthenticated. The SDK instead throws a
            // PlayFabException from the call itself when no player is logged in.
            Send("/Client/AddUsernamePassword", request, resultCallback, errorCallback, customData, true, PlayFabTitle.AddUsernamePassword);
        }

        public static void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/LinkCustomID", request, resultCallback, errorCallback, customData, true, PlayFabTitle.LinkCustomID);
        }

        public static void UnlinkCustomID(UnlinkCustomIDRequest request, Action<UnlinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/UnlinkCustomID", request, resultCallback, errorCallback, customData, true, PlayFabTitle.UnlinkCustomID);
        }

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/GetAccountInfo", request, resultCallback, errorCallback, customData, true, PlayFabTitle.GetAccountInfo);
        }

        public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request, Action<GetPlayerCombinedInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/GetPlayerCombinedInfo", request, resultCallback, errorCallback, customData, true, PlayFabTitle.GetPlayerCombinedInfo);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/UpdateUserTitleDisplayName", request, resultCallback, errorCallback, customData, true, PlayFabTitle.UpdateUserTitleDisplayName);
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/GetUserData", request, resultCallback, errorCallback, customData, true, PlayFabTitle.GetUserData);
        }

        public static void GetUserReadOnlyData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/GetUserReadOnlyData", request, resultCallback, errorCallback, customData, true, PlayFabTitle.GetUserReadOnlyData);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/UpdateUserData", request, resultCallback, errorCallback, customData, true, PlayFabTitle.UpdateUserData);
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/GetTitleData", request, resultCallback, errorCallback, customData, true, PlayFabTitle.GetTitleData);
        }

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/GetCatalogItems", request, resultCallback, errorCallback, customData, true, PlayFabTitle.GetCatalogItems);
        }

        public static void GetStoreItems(GetStoreItemsRequest request, Action<GetStoreItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/GetStoreItems", request, resultCallback, errorCallback, customData, true, PlayFabTitle.GetStoreItems);
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/GetUserInventory", request, resultCallback, errorCallback, customData, true, PlayFabTitle.GetUserInventory);
        }

        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/PurchaseItem", request, resultCallback, errorCallback, customData, true, PlayFabTitle.PurchaseItem);
        }

        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/ValidateGooglePlayPurchase", request, resultCallback, errorCallback, customData, true, PlayFabTitle.ValidateGooglePlayPurchase);
        }

        public static void ValidateIOSReceipt(ValidateIOSReceiptRequest request, Action<ValidateIOSReceiptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/ValidateIOSReceipt", request, resultCallback, errorCallback, customData, true, PlayFabTitle.ValidateIOSReceipt);
        }

        public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/GetPlayerStatistics", request, resultCallback, errorCallback, customData, true, PlayFabTitle.GetPlayerStatistics);
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/UpdatePlayerStatistics", request, resultCallback, errorCallback, customData, true, PlayFabTitle.UpdatePlayerStatistics);
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/GetLeaderboard", request, resultCallback, errorCallback, customData, true, PlayFabTitle.GetLeaderboard);
        }

        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/GetLeaderboardAroundPlayer", request, resultCallback, errorCallback, customData, true, PlayFabTitle.GetLeaderboardAroundPlayer);
        }

        public static void GetTitleNews(GetTitleNewsRequest request, Action<GetTitleNewsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/GetTitleNews", request, resultCallback, errorCallback, customData, true, PlayFabTitle.GetTitleNews);
        }

        public static void GetContentDownloadUrl(GetContentDownloadUrlRequest request, Action<GetContentDownloadUrlResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/GetContentDownloadUrl", request, resultCallback, errorCallback, customData, true, PlayFabTitle.GetContentDownloadUrl);
        }

        public static void GetPhotonAuthenticationToken(GetPhotonAuthenticationTokenRequest request, Action<GetPhotonAuthenticationTokenResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/GetPhotonAuthenticationToken", request, resultCallback, errorCallback, customData, true, PlayFabTitle.GetPhotonAuthenticationToken);
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/ExecuteCloudScript", request, resultCallback, errorCallback, customData, true, PlayFabTitle.ExecuteCloudScript);
        }

        public static void GetTime(GetTimeRequest request, Action<GetTimeResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("/Client/GetTime", request, resultCallback, errorCallback, customData, true, PlayFabTitle.GetTime);
        }

        /// <summary>Queues the call: the title answers it in the next frame's Update, for the session held when it was made.</summary>
        private static void Send<TRequest, TResult>(string api, TRequest request, Action<TResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData, bool needsLogin, Func<TRequest, PlayFabTitle.Account, TResult> handler)
            where TRequest : PlayFabRequestCommon where TResult : PlayFabResultCommon
        {
            string ticket = _sessionTicket;
            PlayFabHttp.Enqueue(() =>
            {
                TResult result;
                try
                {
                    PlayFabTitle.Account caller = PlayFabTitle.AuthenticateSessionTicket(ticket);
                    if (needsLogin && caller == null)
                    {
                        throw new PlayFabTitle.TitleError(PlayFabErrorCode.NotAuthenticated, "This API method requires a logged-in player");
                    }
                    if (request == null)
                    {
                        throw new PlayFabTitle.TitleError(PlayFabErrorCode.InvalidParams, "Invalid input parameters");
                    }
                    result = handler(request, caller);
                }
                catch (PlayFabTitle.TitleError e)
                {
                    errorCallback?.Invoke(e.ToPlayFabError(api, customData));
                    return;
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                    errorCallback?.Invoke(new PlayFabTitle.TitleError(PlayFabErrorCode.InternalServerError, e.Message).ToPlayFabError(api, customData));
                    return;
                }
                string newTicket = (result as LoginResult)?.SessionTicket ?? (result as RegisterPlayFabUserResult)?.SessionTicket;
                if (newTicket != null)
                {
                    _sessionTicket = newTicket;
                }
                result.Request = request;
                result.CustomData = customData;
                resultCallback?.Invoke(result);
            });
        }
    }
}
