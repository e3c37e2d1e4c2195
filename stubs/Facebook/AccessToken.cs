// Stand-in for the Facebook SDK's AccessToken: the signed-in user's token; there is none here.
using System;

namespace Facebook.Unity
{
    public class AccessToken
    {
        private AccessToken()
        {
        }

        public static AccessToken CurrentAccessToken { get; private set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public DateTime ExpirationTime { get; private set; }
    }
}
