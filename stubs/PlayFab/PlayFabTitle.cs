// Stand-in for PlayFab's servers: one in-process, resettable title (accounts, sessions, user and title data; content from PlayFab/Data/*.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using PlayFab.Internal;

namespace PlayFab
{
    public static partial class PlayFabTitle
    {
        public sealed class Account
        {
            public string PlayFabId;
            public DateTime Created;
            public DateTime? FirstLogin;
            public DateTime? LastLogin;
            public string CustomId;
            public string Username;
            public string Email;
            public string Password;
            public string SteamId;
            public string DisplayName;
            /// <summary>A banned account's logins fail with AccountBanned.</summary>
            public bool Banned;
            public readonly Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>();
            public readonly Dictionary<string, UserDataRecord> ReadOnlyData = new Dictionary<string, UserDataRecord>();
            public uint DataVersion;
            public uint ReadOnlyDataVersion;
            public readonly List<ItemInstance> Inventory = new List<ItemInstance>();
            public readonly Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
            public readonly Dictionary<string, int> Statistics = new Dictionary<string, int>();

            /// <summary>Read-only data is written by the server side only (here: by a test), public by default so other players can read it.</summary>
            public void SetReadOnlyData(string key, string value, UserDataPermission permission = UserDataPermission.Public)
            {
                ReadOnlyData[key] = new UserDataRecord { Value = value, LastUpdated = DateTime.UtcNow, Permission = permission };
                ReadOnlyDataVersion++;
            }

            public bool Owns(string itemId)
            {
                return Inventory.Any(i => i.ItemId == itemId);
            }
        }

        public sealed class HackerReport
        {
            public string ReporterId;
            public string ReportedPlayFabId;
            public string Parameters;
            public DateTime Time;
        }

        internal sealed class TitleError : Exception
        {
            public readonly PlayFabErrorCode Code;

            public TitleError(PlayFabErrorCode code, string message) : base(message)
            {
                Code = code;
            }

            public PlayFabError ToPlayFabError(string api, object customData)
            {
                bool unauthorized = Code == PlayFabErrorCode.NotAuthenticated;
                return new PlayFabError
                {
                    ApiEndpoint = api,
                    HttpCode = unauthorized ? 401 : Code == PlayFabErrorCode.InternalServerError ? 500 : 400,
                    HttpStatus = unauthorized ? "Unauthorized" : Code == PlayFabErrorCode.InternalServerError ? "InternalServerError" : "BadRequest",
                    Error = Code,
                    ErrorMessage = Message,
                    CustomData = customData
                };
            }
        }

        private sealed class CatalogFile
        {
            public string CatalogVersion;
            public List<CatalogItem> Catalog;
        }

        private sealed class CurrencyFile
        {
            public string CurrencyCode;
            public string DisplayName;
            public int InitialDeposit;
        }

        private sealed class NewPlayerFile
        {
            public List<string> StarterItems;
        }

        public static readonly Dictionary<string, string> TitleData = new Dictionary<string, string>();
        /// <summary>Catalogs by version; a request without a version reads PrimaryCatalogVersion.</summary>
        public static readonly Dictionary<string, List<CatalogItem>> Catalogs = new Dictionary<string, List<CatalogItem>>();
        public static string PrimaryCatalogVersion { get; private set; }
        public static readonly Dictionary<string, GetStoreItemsResult> Stores = new Dictionary<string, GetStoreItemsResult>();
        /// <summary>The title's virtual currencies and the balance each new player starts with.</summary>
        public static readonly Dictionary<string, int> StartingBalances = new Dictionary<string, int>();
        /// <summary>Catalog items granted to every new player (the title's player-created rule).</summary>
        public static readonly List<string> StarterItems = new List<string>();
        public static readonly List<TitleNewsItem> News = new List<TitleNewsItem>();
        public static readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
        /// <summary>Receipts the store stand-in issued (receipt text, as the client sends it → product id). Only these validate, each once.</summary>
        public static readonly Dictionary<string, string> IssuedReceipts = new Dictionary<string, string>();
        /// <summary>Asked with a DLC app id (decimal) by PerformDLCValidation. Default: the Steam stand-in answers (it owns nothing unless a test's own call bought it).</summary>
        public static Func<string, bool> IsDlcOwned;
        /// <summary>Set by a test to make every login fail with this error, as an outage would.</summary>
        public static PlayFabErrorCode? RefuseLoginsWith;
        /// <summary>Asked with a Steam auth ticket by LoginWithSteam: the Steam id it belongs to, or null. Default: the user of a ticket that the Steam stand-in issued.</summary>
        public static Func<string, string> SteamIdForTicket;
        public static readonly List<HackerReport> HackerReports = new List<HackerReport>();
        /// <summary>PlayFabIds of the players that ran SendEmptyLobbyNotification.</summary>
        public static readonly List<string> EmptyLobbyNotifications = new List<string>();
        public static readonly List<string> RecoveryEmailsSent = new List<string>();

        private static readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> _photonTokens = new Dictionary<string, string>();
        private static readonly HashSet<string> _usedReceipts = new HashSet<string>();
        private static ulong _lastPlayerNumber;
        private static ulong _lastInstanceNumber;

        static PlayFabTitle()
        {
            ResetState();
        }

        public static string DataDirectory
        {
            get { return Path.Combine(AppContext.BaseDirectory, "PlayFab", "Data"); }
        }

        /// <summary>Where GetContentDownloadUrl's keys point: its URLs are file:// URLs of files in here.</summary>
        public static string ContentDirectory
        {
            get { return Path.Combine(DataDirectory, "Content"); }
        }

        /// <summary>The account the client is logged in as, or null.</summary>
        public static Account CurrentAccount
        {
            get { return AuthenticateSessionTicket(PlayFabClientAPI.SessionTicket); }
        }

        /// <summary>Back to the data files' content: no accounts, no sessions, nothing pending, hooks at their defaults; the client is logged out.</summary>
        public static void Reset()
        {
            PlayFabHttp.Clear();
            PlayFabClientAPI.ForgetAllCredentials();
            ResetState();
        }

        private static void ResetState()
        {
            Accounts.Clear();
            _sessions.Clear();
            _photonTokens.Clear();
            _usedReceipts.Clear();
            IssuedReceipts.Clear();
            HackerReports.Clear();
            EmptyLobbyNotifications.Clear();
            RecoveryEmailsSent.Clear();
            IsDlcOwned = appId => Steamworks.SteamOwnership.IsOwned(uint.Parse(appId));
            SteamIdForTicket = ticket => Steamworks.SteamAuthTickets.TryAuthenticate(ticket, out ulong steamId) ? steamId.ToString() : null;
            RefuseLoginsWith = null;
            _lastPlayerNumber = 0;
            _lastInstanceNumber = 0;
            LoadData();
        }

        /// <summary>Makes a player as account creation does (starting balances, starter items), e.g. a second player for a test.</summary>
        public static Account AddAccount(string customId = null, string displayName = null)
        {
            // Here ids count up from a fixed base and restart at every Reset, so the same sequence
            // of calls always gets the same ids. Ids from the real service are assigned by its
            // servers and cannot be predicted this way.
            var account = new Account
            {
                PlayFabId = (0x5A11C0DE00000000UL + ++_lastPlayerNumber).ToString("X16"),
                Created = DateTime.UtcNow,
                CustomId = customId,
                DisplayName = displayName
            };
            Accounts.Add(account.PlayFabId, account);
            foreach (KeyValuePair<string, int> balance in StartingBalances)
            {
                account.VirtualCurrency[balance.Key] = balance.Value;
            }
            foreach (CatalogItem item in StarterItems.Select(id => FindCatalogItem(null, id)).Where(i => i != null))
            {
                Grant(account, item, null, 0);
            }
            return account;
        }

        /// <summary>The account a session ticket belongs to (as the server API's AuthenticateSessionTicket), or null.</summary>
        public static Account AuthenticateSessionTicket(string sessionTicket)
        {
            string playFabId;
            Account account;
            if (sessionTicket != null && _sessions.TryGetValue(sessionTicket, out playFabId) && Accounts.TryGetValue(playFabId, out account))
            {
                return account;
            }
            return null;
        }

        /// <summary>Whether Photon custom authentication with this user id and token should pass.</summary>
        public static bool IsPhotonTokenValid(string playFabId, string token)
        {
            string owner;
            return token != null && _photonTokens.TryGetValue(token, out owner) && owner == playFabId;
        }

        private static void LoadData()
        {
            TitleData.Clear();
            foreach (KeyValuePair<string, string> entry in Read<Dictionary<string, string>>("TitleData.json"))
            {
                TitleData[entry.Key] = entry.Value;
            }
            Catalogs.Clear();
            var catalog = Read<CatalogFile>("Catalog.json");
            catalog.Catalog.ForEach(i => i.CatalogVersion = catalog.CatalogVersion);
            Catalogs[catalog.CatalogVersion] = catalog.Catalog;
            PrimaryCatalogVersion = catalog.CatalogVersion;
            Stores.Clear();
            foreach (GetStoreItemsResult store in Read<List<GetStoreItemsResult>>("Stores.json"))
            {
                store.CatalogVersion = store.CatalogVersion ?? PrimaryCatalogVersion;
                Stores[store.StoreId] = store;
            }
            StartingBalances.Clear();
            foreach (CurrencyFile currency in Read<List<CurrencyFile>>("Currencies.json"))
            {
                StartingBalances[currency.CurrencyCode] = currency.InitialDeposit;
            }
            StarterItems.Clear();
            StarterItems.AddRange(Read<NewPlayerFile>("NewPlayer.json").StarterItems);
            News.Clear();
            News.AddRange(Read<List<TitleNewsItem>>("News.json"));
        }

        private static T Read<T>(string file)
        {
            string path = Path.Combine(DataDirectory, file);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("PlayFab stand-in data missing (is stubs/PlayFab/Data copied to the output?)", path);
            }
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
        }

        private static T Copy<T>(T value)
        {
            return value == null ? value : JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));
        }

        private static TitleError Error(PlayFabErrorCode code, string message)
        {
            return new TitleError(code, message);
        }

        private static void Require(bool condition, string message)
        {
            if (!condition)
            {
                throw Error(PlayFabErrorCode.InvalidParams, message);
            }
        }

        private static Account Find(Func<Account, bool> match)
        {
            return Accounts.Values.FirstOrDefault(match);
        }

        private static bool Same(string a, string b)
        {
            return a != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        // ---- Login and account ----

        private static void RequireTitleId(string titleId)
        {
            if (string.IsNullOrEmpty(titleId ?? PlayFabSettings.TitleId))
            {
                throw Error(PlayFabErrorCode.InvalidTitleId, "Must have PlayFabSettings.TitleId set to call this method");
            }
        }

        private static LoginResult Login(Account account, bool newlyCreated, GetPlayerCombinedInfoRequestParams info)
        {
            if (RefuseLoginsWith.HasValue)
            {
                throw Error(RefuseLoginsWith.Value, "The service refused the login");
            }
            if (account.Banned)
            {
                throw Error(PlayFabErrorCode.AccountBanned, "The account making this request is currently banned");
            }
            DateTime? previousLogin = account.LastLogin;
            account.LastLogin = DateTime.UtcNow;
            account.FirstLogin = account.FirstLogin ?? account.LastLogin;
            string ticket = string.Format("{0}-{1:N}", account.PlayFabId, Guid.NewGuid());
            _sessions[ticket] = account.PlayFabId;
            return new LoginResult
            {
                PlayFabId = account.PlayFabId,
                SessionTicket = ticket,
                NewlyCreated = newlyCreated,
                LastLoginTime = previousLogin,
                InfoResultPayload = info == null ? null : CombinedInfo(account, account, info)
            };
        }

        private static LoginResult LoginOrCreate(Account account, bool? createAccount, Func<Account> create, GetPlayerCombinedInfoRequestParams info)
        {
            if (account != null)
            {
                return Login(account, false, info);
            }
            if (createAccount != true)
            {
                throw Error(PlayFabErrorCode.AccountNotFound, "User not found");
            }
            return Login(create(), true, info);
        }

        internal static LoginResult LoginWithCustomID(LoginWithCustomIDRequest request, Account caller)
        {
            RequireTitleId(request.TitleId);
            Require(!string.IsNullOrEmpty(request.CustomId), "CustomId is required");
            return LoginOrCreate(Find(a => a.CustomId == request.CustomId), request.CreateAccount,
                () => AddAccount(request.CustomId), request.InfoRequestParameters);
        }

        internal static LoginResult LoginWithPlayFab(LoginWithPlayFabRequest request, Account caller)
        {
            RequireTitleId(request.TitleId);
            Require(!string.IsNullOrEmpty(request.Username) && !string.IsNullOrEmpty(request.Password), "Username and Password are required");
            Account account = Find(a => Same(a.Username, request.Username));
            if (account == null)
            {
                throw Error(PlayFabErrorCode.AccountNotFound, "User not found");
            }
            if (account.Password != request.Password)
            {
                throw Error(PlayFabErrorCode.InvalidUsernameOrPassword, "Invalid username or password");
            }
            return Login(account, false, request.InfoRequestParameters);
        }

        internal static LoginResult LoginWithEmailAddress(LoginWithEmailAddressRequest request, Account caller)
        {
            RequireTitleId(request.TitleId);
            Require(!string.IsNullOrEmpty(request.Email) && !string.IsNullOrEmpty(request.Password), "Email and Password are required");
            Account account = Find(a => Same(a.Email, request.Email));
            if (account == null)
            {
                throw Error(PlayFabErrorCode.AccountNotFound, "User not found");
            }
            if (account.Password != request.Password)
            {
                throw Error(PlayFabErrorCode.InvalidEmailOrPassword, "Invalid email address or password");
            }
            return Login(account, false, request.InfoRequestParameters);
        }

        internal static LoginResult LoginWithSteam(LoginWithSteamRequest request, Account caller)
        {
            RequireTitleId(request.TitleId);
            string steamId = string.IsNullOrEmpty(request.SteamTicket) ? null : SteamIdForTicket?.Invoke(request.SteamTicket);
            if (steamId == null)
            {
                throw Error(PlayFabErrorCode.InvalidSteamTicket, "Steam could not authenticate the ticket");
            }
            return LoginOrCreate(Find(a => a.SteamId == steamId), request.CreateAccount, () =>
            {
                Account created = AddAccount();
                created.SteamId = steamId;
                return created;
            }, request.InfoRequestParameters);
        }

        internal static LoginResult LoginWithFacebook(LoginWithFacebookRequest request, Account caller)
        {
            RequireTitleId(request.TitleId);
            Require(!string.IsNullOrEmpty(request.AccessToken), "AccessToken is required");
            // The real service passes the access token to Facebook to check it. This stub never
            // looks at the token, so every Facebook login fails with InvalidFacebookToken, even
            // one with a valid token.
            throw Error(PlayFabErrorCode.InvalidFacebookToken, "Facebook rejected the access token: no Facebook user is logged in");
        }

        private static void CheckUsername(string username)
        {
            if (username == null || !Regex.IsMatch(username, "^[A-Za-z0-9]{3,20}$"))
            {
                throw Error(PlayFabErrorCode.InvalidUsername, "Username must be 3 to 20 letters or digits");
            }
            if (Find(a => Same(a.Username, username)) != null)
            {
                throw Error(PlayFabErrorCode.UsernameNotAvailable, "Username not available");
            }
        }

        private static void CheckEmail(string email)
        {
            if (email == null || !Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
            {
                throw Error(PlayFabErrorCode.InvalidEmailAddress, "Email address is not valid");
            }
            if (Find(a => Same(a.Email, email)) != null)
            {
                throw Error(PlayFabErrorCode.EmailAddressNotAvailable, "Email address not available");
            }
        }

        private static void CheckPassword(string password)
        {
            if (password == null || password.Length < 6 || password.Length > 100)
            {
                throw Error(PlayFabErrorCode.InvalidPassword, "Password must be between 6 and 100 characters");
            }
        }

        private static void CheckDisplayName(string displayName, Account owner)
        {
            Require(displayName != null && displayName.Length >= 3 && displayName.Length <= 25, "DisplayName must be between 3 and 25 characters");
            if (Find(a => a != owner && Same(a.DisplayName, displayName)) != null)
            {
                throw Error(PlayFabErrorCode.NameNotAvailable, "Name not available");
            }
        }

        internal static RegisterPlayFabUserResult RegisterPlayFabUser(RegisterPlayFabUserRequest request, Account caller)
        {
            RequireTitleId(request.TitleId);
            bool requireBoth = request.RequireBothUsernameAndEmail ?? true;
            Require(!string.IsNullOrEmpty(request.Username) || !string.IsNullOrEmpty(request.Email), "Username or Email is required");
            if (requireBoth || !string.IsNullOrEmpty(request.Username))
            {
                CheckUsername(request.Username);
            }
            if (requireBoth || !string.IsNullOrEmpty(request.Email))
            {
                CheckEmail(request.Email);
            }
            CheckPassword(request.Password);
            if (request.DisplayName != null)
            {
                CheckDisplayName(request.DisplayName, null);
            }
            Account account = AddAccount(null, request.DisplayName);
            account.Username = string.IsNullOrEmpty(request.Username) ? null : request.Username;
            account.Email = string.IsNullOrEmpty(request.Email) ? null : request.Email;
            account.Password = request.Password;
            LoginResult login = Login(account, true, request.InfoRequestParameters);
            return new RegisterPlayFabUserResult { PlayFabId = account.PlayFabId, SessionTicket = login.SessionTicket, Username = account.Username };
        }

        internal static AddUsernamePasswordResult AddUsernamePassword(AddUsernamePasswordRequest request, Account caller)
        {
            if (caller.Username != null || caller.Email != null)
            {
                throw Error(PlayFabErrorCode.AccountAlreadyLinked, "This account already has a username and password");
            }
            CheckUsername(request.Username);
            CheckEmail(request.Email);
            CheckPassword(request.Password);
            caller.Username = request.Username;
            caller.Email = request.Email;
            caller.Password = request.Password;
            return new AddUsernamePasswordResult { Username = caller.Username };
        }

        internal static SendAccountRecoveryEmailResult SendAccountRecoveryEmail(SendAccountRecoveryEmailRequest request, Account caller)
        {
            RequireTitleId(request.TitleId);
            if (request.Email == null || !Regex.IsMatch(request.Email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
            {
                throw Error(PlayFabErrorCode.InvalidEmailAddress, "Email address is not valid");
            }
            if (Find(a => Same(a.Email, request.Email)) == null)
            {
                throw Error(PlayFabErrorCode.AccountNotFound, "No account has this email address");
            }
            // This stub only records the address in RecoveryEmailsSent and sends no email, while
            // the real service emails the player.
            RecoveryEmailsSent.Add(request.Email);
            return new SendAccountRecoveryEmailResult();
        }

        internal static LinkCustomIDResult LinkCustomID(LinkCustomIDRequest request, Account caller)
        {
            Require(!string.IsNullOrEmpty(request.CustomId), "CustomId is required");
            Account owner = Find(a => a.CustomId == request.CustomId);
            if (owner != null && owner != caller)
            {
                if (request.ForceLink != true)
                {
                    throw Error(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "This custom ID is already linked to another account");
                }
                owner.CustomId = null;
            }
            if (caller.CustomId != null && caller.CustomId != request.CustomId)
            {
                throw Error(PlayFabErrorCode.AccountAlreadyLinked, "This account is already linked to another custom ID");
            }
            caller.CustomId = request.CustomId;
            return new LinkCustomIDResult();
        }

        internal static UnlinkCustomIDResult UnlinkCustomID(UnlinkCustomIDRequest request, Account caller)
        {
            if (caller.CustomId == null || (request.CustomId != null && request.CustomId != caller.CustomId))
            {
                throw Error(PlayFabErrorCode.AccountNotLinked, "This custom ID is not linked to the account");
            }
            caller.CustomId = null;
            return new UnlinkCustomIDResult();
        }

        private static UserAccountInfo AccountInfo(Account account, bool self)
        {
            return new UserAccountInfo
            {
                PlayFabId = account.PlayFabId,
                Created = account.Created,
                Username = account.Username,
                TitleInfo = new UserTitleInfo
                {
                    DisplayName = account.DisplayName,
                    Created = account.Created,
                    FirstLogin = account.FirstLogin,
                    LastLogin = account.LastLogin,
                    isBanned = account.Banned
                },
                PrivateInfo = self ? new UserPrivateAccountInfo { Email = account.Email } : null,
                CustomIdInfo = self && account.CustomId != null ? new UserCustomIdInfo { CustomId = account.CustomId } : null,
                SteamInfo = account.SteamId != null ? new UserSteamInfo { SteamId = account.SteamId } : null
            };
        }

        private static Account Target(string playFabId, Account caller)
        {
            if (playFabId == null)
            {
                return caller;
            }
            Account target;
            if (!Accounts.TryGetValue(playFabId, out target))
            {
                throw Error(PlayFabErrorCode.AccountNotFound, "User not found");
            }
            return target;
        }

        internal static GetAccountInfoResult GetAccountInfo(GetAccountInfoRequest request, Account caller)
        {
            Account target = request.PlayFabId != null ? Target(request.PlayFabId, caller)
                : request.Username != null ? Find(a => Same(a.Username, request.Username))
                : request.Email != null ? Find(a => Same(a.Email, request.Email))
                : request.TitleDisplayName != null ? Find(a => Same(a.DisplayName, request.TitleDisplayName))
                : caller;
            if (target == null)
            {
                throw Error(PlayFabErrorCode.AccountNotFound, "User not found");
            }
            return new GetAccountInfoResult { AccountInfo = AccountInfo(target, target == caller) };
        }

        private static GetPlayerCombinedInfoResultPayload CombinedInfo(Account target, Account caller, GetPlayerCombinedInfoRequestParams info)
        {
            bool self = target == caller;
            var payload = new GetPlayerCombinedInfoResultPayload();
            if (info.GetUserAccountInfo)
            {
                payload.AccountInfo = AccountInfo(target, self);
            }
            if (info.GetUserInventory && self)
            {
                payload.UserInventory = Copy(target.Inventory);
            }
            if (info.GetUserVirtualCurrency && self)
            {
                payload.UserVirtualCurrency = new Dictionary<string, int>(target.VirtualCurrency);
            }
            if (info.GetUserData)
            {
                payload.UserData = Records(target.Data, info.UserDataKeys, self);
                payload.UserDataVersion = target.DataVersion;
            }
            if (info.GetUserReadOnlyData)
            {
                payload.UserReadOnlyData = Records(target.ReadOnlyData, info.UserReadOnlyDataKeys, self);
                payload.UserReadOnlyDataVersion = target.ReadOnlyDataVersion;
            }
            if (info.GetTitleData)
            {
                payload.TitleData = TitleValues(info.TitleDataKeys);
            }
            if (info.GetPlayerStatistics)
            {
                payload.PlayerStatistics = StatisticValues(target, info.PlayerStatisticNames);
            }
            return payload;
        }

        internal static GetPlayerCombinedInfoResult GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request, Account caller)
        {
            Require(request.InfoRequestParameters != null, "InfoRequestParameters is required");
            Account target = Target(request.PlayFabId, caller);
            return new GetPlayerCombinedInfoResult { PlayFabId = target.PlayFabId, InfoResultPayload = CombinedInfo(target, caller, request.InfoRequestParameters) };
        }

        internal static UpdateUserTitleDisplayNameResult UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Account caller)
        {
            CheckDisplayName(request.DisplayName, caller);
            caller.DisplayName = request.DisplayName;
            return new UpdateUserTitleDisplayNameResult { DisplayName = caller.DisplayName };
        }

        // ---- User and title data ----

        /// <summary>Another player sees only the public records.</summary>
        private static Dictionary<string, UserDataRecord> Records(Dictionary<string, UserDataRecord> data, List<string> keys, bool self)
        {
            return data.Where(r => (self || r.Value.Permission == UserDataPermission.Public) && (keys == null || keys.Count == 0 || keys.Contains(r.Key)))
                .ToDictionary(r => r.Key, r => Copy(r.Value));
        }

        internal static GetUserDataResult GetUserData(GetUserDataRequest request, Account caller)
        {
            Account target = Target(request.PlayFabId, caller);
            return new GetUserDataResult { Data = Records(target.Data, request.Keys, target == caller), DataVersion = target.DataVersion };
        }

        internal static GetUserDataResult GetUserReadOnlyData(GetUserDataRequest request, Account caller)
        {
            Account target = Target(request.PlayFabId, caller);
            return new GetUserDataResult { Data = Records(target.ReadOnlyData, request.Keys, target == caller), DataVersion = target.ReadOnlyDataVersion };
        }

        internal static UpdateUserDataResult UpdateUserData(UpdateUserDataRequest request, Account caller)
        {
            if (request.Data != null)
            {
                foreach (KeyValuePair<string, string> entry in request.Data)
                {
                    Require(!string.IsNullOrEmpty(entry.Key), "Data keys must not be empty");
                    if (entry.Value == null)
                    {
                        caller.Data.Remove(entry.Key);
                    }
                    else
                    {
                        caller.Data[entry.Key] = new UserDataRecord
                        {
                            Value = entry.Value,
                            LastUpdated = DateTime.UtcNow,
                            Permission = request.Permission ?? UserDataPermission.Private
                        };
                    }
                }
            }
            if (request.KeysToRemove != null)
            {
                request.KeysToRemove.ForEach(k => caller.Data.Remove(k));
            }
            caller.DataVersion++;
            return new UpdateUserDataResult { DataVersion = caller.DataVersion };
        }

        private static Dictionary<string, string> TitleValues(List<string> keys)
        {
            return TitleData.Where(d => keys == null || keys.Count == 0 || keys.Contains(d.Key)).ToDictionary(d => d.Key, d => d.Value);
        }

        internal static GetTitleDataResult GetTitleData(GetTitleDataRequest request, Account caller)
        {
            return new GetTitleDataResult { Data = TitleValues(request.Keys) };
        }

        // ---- Misc ----

        internal static GetTitleNewsResult GetTitleNews(GetTitleNewsRequest request, Account caller)
        {
            return new GetTitleNewsResult { News = Copy(News.OrderByDescending(n => n.Timestamp).Take(request.Count ?? 10).ToList()) };
        }

        internal static GetContentDownloadUrlResult GetContentDownloadUrl(GetContentDownloadUrlRequest request, Account caller)
        {
            Require(!string.IsNullOrEmpty(request.Key), "Key is required");
            string root = Path.GetFullPath(ContentDirectory) + Path.DirectorySeparatorChar;
            string path = Path.GetFullPath(Path.Combine(root, request.Key));
            Require(path.StartsWith(root, StringComparison.Ordinal), "Key must name a file of the title's content");
            return new GetContentDownloadUrlResult { URL = new Uri(path).AbsoluteUri };
        }

        internal static GetPhotonAuthenticationTokenResult GetPhotonAuthenticationToken(GetPhotonAuthenticationTokenRequest request, Account caller)
        {
            Require(!string.IsNullOrEmpty(request.PhotonApplicationId), "PhotonApplicationId is required");
            string token = Guid.NewGuid().ToString("N").ToUpperInvariant();
            _photonTokens[token] = caller.PlayFabId;
            return new GetPhotonAuthenticationTokenResult { PhotonCustomAuthenticationToken = token };
        }

        internal static GetTimeResult GetTime(GetTimeRequest request, Account caller)
        {
            // This stub reads the local machine's clock, while the real call returns the PlayFab
            // server's time.
            return new GetTimeResult { Time = DateTime.UtcNow };
        }
    }
}
