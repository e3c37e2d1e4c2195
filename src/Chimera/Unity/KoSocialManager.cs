/*
 * Authenticates the local user with Unity's active social platform while the module loads, and
 * exposes the signed-in user's id and name once that succeeds. LoadModule stamps requestTime,
 * calls Authenticate with OnAuthenticationCallback, and, when waitForAuthentication is set, waits
 * until the callback has set isLoaded or authenticateTimeout seconds have passed. The static
 * hasAlreadyLoaded flag makes later LoadModule calls in the same run skip authentication. The load
 * is reported successful whatever the outcome.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SceneManagement;
using Chimera.Core;

namespace Chimera.Unity
{
    /// <summary>
    /// Manages social calls to their respective platforms. GameCenter, Google Play Game Services, etc
    /// </summary>
    [KoModuleName("KoSocialManager")]
    [KoModuleGuid("f23fe00d-3901-4612-9e46-c59beafa91f4")]
    [KoModuleDescription("Manages social calls to their respective platforms. GameCenter, Google Play Game Services, etc")]
    [KoModulePriority(1)]
    [KoModuleSupportedPlatforms("Android", "iOS", "Editor")]
    public class KoSocialManager : KoNonBehaviourSingletonModule<KoSocialManager>, ILoadableModuleWithSettings
    {
        /// <summary>
        /// Set only by OnAuthenticationCallback, so it stays false when no request was made or no
        /// reply has come; it records that a reply arrived, not that it succeeded.
        /// </summary>
        public bool isLoaded
        {
            get;
            private set;
        }

        public static bool isLoggedInAndReady
        {
            get
            {
                // All three checks must hold; an authenticated user whose id is the string "1000"
                // is still treated as not ready.
                return (Social.Active != null && Social.localUser.authenticated && Social.localUser.id != "1000");
            }
        }

        public static string userID
        {
            get
            {
                // userID and userName both return null rather than platform values until
                // isLoggedInAndReady is true.
                if(isLoggedInAndReady)
                {
                    return Social.localUser.id;
                }
                return null;
            }
        }

        public static string userName
        {
            get
            {
                if(isLoggedInAndReady)
                {
                    return Social.localUser.userName;
                }
                return null;
            }
        }

        /// <summary>
        /// Seconds counted from requestTime; with the default 25, a load whose callback never comes
        /// resumes about 25 seconds after Authenticate was called.
        /// </summary>
        public float authenticateTimeout = 25;
        public bool waitForAuthentication = true;

        public bool blockNewModulesUntilDone { get { return true; } }
        public bool waitForNoModulesBeforeStarting { get { return false; } }
        DateTime requestTime;

        private static bool hasAlreadyLoaded = false; // Ignore relaunching since it's not baked to a scene

        public override IEnumerator LoadModule(LoadModuleContext context)
        {
        
            if(Social.Active != null)
            {
                if(Social.localUser != null)
                {
                    // Authentication is tried only when the platform and local user exist, the
                    // user is not yet authenticated and no earlier load has run; otherwise the
                    // coroutine finishes at once.
                    if (!Social.localUser.authenticated && !hasAlreadyLoaded)
                    {
                        // Stamped before Authenticate so both the timeout and the logged duration
                        // are measured from the request.
                        requestTime = DateTime.Now;
                        KoLogger.Log("Social", "[KoSocialManager] Attempting to log into social platform");
                        Social.localUser.Authenticate(this.OnAuthenticationCallback);
                        if(waitForAuthentication)
                        {
                            // WaitUntil checks the predicate each frame, so the module load stays
                            // blocked until a reply or the timeout.
                            yield return new WaitUntil(() => { return AuthenticationDoneLoading(); });
                        }
                    }
                }
            }

            // Set even when no request was made, so every later load in this run skips
            // authentication.
            hasAlreadyLoaded = true;

            context.isSuccessful = true;
        }

        /// <summary>
        /// Returns true once the callback has fired, or once the time since requestTime reaches
        /// authenticateTimeout; 25.1 seconds elapsed against a 25 second timeout ends the wait
        /// without a reply.
        /// </summary>
        bool AuthenticationDoneLoading()
        {
            if(isLoaded)
            {
                return true;
            }

            DateTime now = DateTime.Now;
            double timeDelta = (now - requestTime).TotalSeconds;

            return timeDelta >= authenticateTimeout;
        }

        /// <summary>
        /// Marks loading done whether or not authentication succeeded; successful is only logged.
        /// </summary>
        void OnAuthenticationCallback(bool successful)
        {
            isLoaded = true;
            DateTime now = DateTime.Now;
            KoLogger.Log("Social", string.Format("[KoSocialManager] Connected to user with result: {0}, in {1} seconds", successful, (now-requestTime).TotalSeconds));
        }
    }
}
