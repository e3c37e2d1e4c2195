// Stand-in for the PlayFab SDK's PlayFab.ClientModels: login, account, user data and title data models.
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.ClientModels
{
    public enum UserDataPermission
    {
        Private,
        Public
    }

    /// <summary>
    /// The SDK's class also has GetCharacterInventories, GetCharacterList, GetPlayerProfile and
    /// ProfileConstraints, which this stub lacks.
    /// </summary>
    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetUserAccountInfo;
        public bool GetUserInventory;
        public bool GetUserVirtualCurrency;
        public bool GetUserData;
        public List<string> UserDataKeys;
        public bool GetUserReadOnlyData;
        public List<string> UserReadOnlyDataKeys;
        public bool GetTitleData;
        public List<string> TitleDataKeys;
        public bool GetPlayerStatistics;
        public List<string> PlayerStatisticNames;
    }

    public class GetPlayerCombinedInfoResultPayload
    {
        public UserAccountInfo AccountInfo;
        public List<ItemInstance> UserInventory;
        public Dictionary<string, int> UserVirtualCurrency;
        public Dictionary<string, UserDataRecord> UserData;
        public uint UserDataVersion;
        public Dictionary<string, UserDataRecord> UserReadOnlyData;
        public uint UserReadOnlyDataVersion;
        public Dictionary<string, string> TitleData;
        public List<StatisticValue> PlayerStatistics;
    }

    /// <summary>
    /// The SDK's LoginResult also carries EntityToken and SettingsForUser, which are absent here.
    /// </summary>
    public class LoginResult : PlayFabResultCommon
    {
        public string PlayFabId;
        public string SessionTicket;
        public bool NewlyCreated;
        public DateTime? LastLoginTime;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class LoginWithCustomIDRequest : PlayFabRequestCommon
    {
        public string TitleId;
        public string CustomId;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithPlayFabRequest : PlayFabRequestCommon
    {
        public string TitleId;
        public string Username;
        public string Password;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithEmailAddressRequest : PlayFabRequestCommon
    {
        public string TitleId;
        public string Email;
        public string Password;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithSteamRequest : PlayFabRequestCommon
    {
        public string TitleId;
        public string SteamTicket;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithFacebookRequest : PlayFabRequestCommon
    {
        public string TitleId;
        public string AccessToken;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class RegisterPlayFabUserRequest : PlayFabRequestCommon
    {
        public string TitleId;
        public string Username;
        public string Email;
        public string Password;
        public string DisplayName;
        public bool? RequireBothUsernameAndEmail;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class RegisterPlayFabUserResult : PlayFabResultCommon
    {
        public string PlayFabId;
        public string SessionTicket;
        public string Username;
    }

    public class AddUsernamePasswordRequest : PlayFabRequestCommon
    {
        public string Username;
        public string Email;
        public string Password;
    }

    public class AddUsernamePasswordResult : PlayFabResultCommon
    {
        public string Username;
    }

    public class SendAccountRecoveryEmailRequest : PlayFabRequestCommon
    {
        public string Email;
        public string TitleId;
    }

    public class SendAccountRecoveryEmailResult : PlayFabResultCommon
    {
    }

    public class LinkCustomIDRequest : PlayFabRequestCommon
    {
        public string CustomId;
        public bool? ForceLink;
    }

    public class LinkCustomIDResult : PlayFabResultCommon
    {
    }

    public class UnlinkCustomIDRequest : PlayFabRequestCommon
    {
        public string CustomId;
    }

    public class UnlinkCustomIDResult : PlayFabResultCommon
    {
    }

    public class UserTitleInfo
    {
        public string DisplayName;
        public DateTime Created;
        public DateTime? FirstLogin;
        public DateTime? LastLogin;
        public bool? isBanned;
    }

    public class UserPrivateAccountInfo
    {
        public string Email;
    }

    public class UserCustomIdInfo
    {
        public string CustomId;
    }

    public class UserSteamInfo
    {
        public string SteamId;
    }

    /// <summary>
    /// The SDK's UserAccountInfo also holds other linked-account records, such as FacebookInfo and
    /// GoogleInfo, which this stub lacks, although it offers LoginWithFacebook.
    /// </summary>
    public class UserAccountInfo
    {
        public string PlayFabId;
        public DateTime Created;
        public string Username;
        public UserTitleInfo TitleInfo;
        public UserPrivateAccountInfo PrivateInfo;
        public UserCustomIdInfo CustomIdInfo;
        public UserSteamInfo SteamInfo;
    }

    public class GetAccountInfoRequest : PlayFabRequestCommon
    {
        public string PlayFabId;
        public string Username;
        public string Email;
        public string TitleDisplayName;
    }

    public class GetAccountInfoResult : PlayFabResultCommon
    {
        public UserAccountInfo AccountInfo;
    }

    public class GetPlayerCombinedInfoRequest : PlayFabRequestCommon
    {
        public string PlayFabId;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class GetPlayerCombinedInfoResult : PlayFabResultCommon
    {
        public string PlayFabId;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon
    {
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon
    {
        public string DisplayName;
    }

    public class UserDataRecord
    {
        public string Value;
        public DateTime LastUpdated;
        public UserDataPermission? Permission;
    }

    public class GetUserDataRequest : PlayFabRequestCommon
    {
        public string PlayFabId;
        public List<string> Keys;
    }

    public class GetUserDataResult : PlayFabResultCommon
    {
        public Dictionary<string, UserDataRecord> Data;
        public uint DataVersion;
    }

    public class UpdateUserDataRequest : PlayFabRequestCommon
    {
        public Dictionary<string, string> Data;
        public List<string> KeysToRemove;
        public UserDataPermission? Permission;
    }

    public class UpdateUserDataResult : PlayFabResultCommon
    {
        public uint DataVersion;
    }

    public class GetTitleDataRequest : PlayFabRequestCommon
    {
        public List<string> Keys;
    }

    public class GetTitleDataResult : PlayFabResultCommon
    {
        public Dictionary<string, string> Data;
    }

    public class GetPhotonAuthenticationTokenRequest : PlayFabRequestCommon
    {
        public string PhotonApplicationId;
    }

    public class GetPhotonAuthenticationTokenResult : PlayFabResultCommon
    {
        public string PhotonCustomAuthenticationToken;
    }

    public class GetTimeRequest : PlayFabRequestCommon
    {
    }

    public class GetTimeResult : PlayFabResultCommon
    {
        public DateTime Time;
    }
}
