// Stand-in for the PlayFab SDK's PlayFabError and PlayFabErrorCode (the codes the game and its managers meet).
namespace PlayFab
{
    public enum PlayFabErrorCode
    {
        Success = 0,
        Unknown = 1,
        ConnectionError = 2,
        JsonParseError = 3,
        InvalidParams = 1000,
        AccountNotFound = 1001,
        AccountBanned = 1002,
        InvalidUsernameOrPassword = 1003,
        InvalidTitleId = 1004,
        InvalidEmailAddress = 1005,
        EmailAddressNotAvailable = 1006,
        InvalidUsername = 1007,
        InvalidPassword = 1008,
        UsernameNotAvailable = 1009,
        InvalidSteamTicket = 1010,
        AccountAlreadyLinked = 1011,
        LinkedAccountAlreadyClaimed = 1012,
        InvalidFacebookToken = 1013,
        AccountNotLinked = 1014,
        InvalidReceipt = 1021,
        ReceiptAlreadyUsed = 1022,
        InvalidVirtualCurrency = 1026,
        WrongVirtualCurrency = 1027,
        WrongPrice = 1028,
        InvalidAccount = 1041,
        ItemNotFound = 1047,
        NameNotAvailable = 1058,
        InsufficientFunds = 1059,
        NotAuthenticated = 1074,
        StoreNotFound = 1075,
        InternalServerError = 1110,
        CloudScriptNotFound = 1135,
        InvalidEmailOrPassword = 1142
    }

    public class PlayFabError
    {
        public string ApiEndpoint;
        public int HttpCode;
        public string HttpStatus;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public object CustomData;

        public string GenerateErrorReport()
        {
            // Only the endpoint and the message go into the report here, while the SDK's report
            // also adds each entry of ErrorDetails, a field this stub does not have.
            return ApiEndpoint + ": " + ErrorMessage;
        }
    }
}
