// Stand-in for the Facebook SDK's FB (Facebook.Unity): initialises locally; nobody is logged in and a login ends cancelled.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null && AccessToken.CurrentAccessToken.ExpirationTime > DateTime.UtcNow; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        /// <summary>Reports an app launch to Facebook; there is no Facebook here, so nothing goes out.</summary>
        public static void ActivateApp()
        {
            RequireInit();
        }

        /// <summary>No Facebook user is signed in on this machine: the login dialog ends cancelled, with no token.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            RequireInit();
            callback?.Invoke(new LoginResult());
        }

        private static void RequireInit()
        {
            if (!IsInitialized)
            {
                throw new NullReferenceException("Facebook object is not yet loaded.  Did you call FB.Init()?");
            }
        }

        private sealed class LoginResult : ILoginResult
        {
            public string Error
            {
                get { return null; }
            }

            public bool Cancelled
            {
                get { return true; }
            }

            public string RawResult
            {
                get { return "{\"cancelled\":true}"; }
            }

            public AccessToken AccessToken
            {
                get { return null; }
            }
        }
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }
}
