/*
 * Drives LoginManager's account flows against the simulated PlayFab title, checking each outcome
 * and the "LastLoginMethod" preference it leaves. Watch routes LoginManager's events into the one
 * field _result, and Await runs a single call and pumps the host until an event writes it. Because
 * of that, calls go one at a time, and each test hooks the extra success events it waits on.
 */
using System;
using PlayFab;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AccountTests : TestWorld
    {
        /// <summary>
        /// A fixed word from a success handler or the error from UserLoginFailed; null means no
        /// answer has come back yet.
        /// </summary>
        private string _result;

        private void Watch()
        {
            PlayFabSettings.TitleId = "title";
            LoginManager.Init();
            LoginManager.UserLoginSucceeded += id => _result = "logged in";
            LoginManager.UserLoginFailed += error => _result = error;
        }

        /// <summary>
        /// Clearing first stops a value left by the previous step from ending the wait early; if no
        /// event fires before RunUntil's limit of 20, null comes back and the caller's Assert.Equal
        /// fails.
        /// </summary>
        private string Await(Action call)
        {
            _result = null;
            call();
            UnityHost.RunUntil(() => _result != null, 20);
            return _result;
        }

        [Fact]
        public void AccountMadeWithEmailLogsInByEmailOrUsernameAndKeepsTheLastMethod()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            Watch();
            LoginManager.UserAccountCreationSucceeded += () => _result = "created";
            LoginManager.SendAccountRecoveryEmailSucceeded += () => _result = "mailed";

            Assert.Equal("logged in", Await(() => LoginManager.CreateAccount("secret1", "snail@example.com", "snailfan")));
            // Account creation logs in too, and that login is recorded as "Playfab" rather than
            // "Email".
            Assert.Equal("Playfab", PlayerPrefs.GetString("LastLoginMethod"));
            Assert.Equal("logged in", Await(() => LoginManager.LoginWithEmail("snail@example.com", "secret1")));
            Assert.Equal("Email", PlayerPrefs.GetString("LastLoginMethod"));
            // A failed login keeps the recorded method at "Email".
            Assert.Equal("InvalidUsernameOrPassword", Await(() => LoginManager.Login("snailfan", "wrong1")));
            Assert.Equal("Email", PlayerPrefs.GetString("LastLoginMethod"));
            Assert.Equal("logged in", Await(() => LoginManager.Login("snailfan", "secret1")));
            Assert.Equal("mailed", Await(() => LoginManager.SendAccountRecoveryEmail("snail@example.com")));
            Assert.Contains("snail@example.com", PlayFabTitle.RecoveryEmailsSent);
        }

        [Fact]
        public void DeviceAccountTakesAnEmailAndLetsTheDeviceGo()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            Watch();
            LoginManager.AddUsernamePasswordSucceeded += () => _result = "linked email";
            LoginManager.UnlinkSeamlessAccountSucceeded += () => _result = "unlinked";
            LoginManager.LinkSeamlessAcountSucceeded += () => _result = "linked device";

            // No account exists for this device yet, so this fails, but two frames later the
            // player is expected to be logged in by device id.
            Assert.Equal("AccountNotFound", Await(() => LoginManager.LoginSeamlessly(false)));
            UnityHost.RunFrames(2);
            Assert.True(LoginManager.IsLoggedIn);
            Assert.Equal("DeviceID", PlayerPrefs.GetString("LastLoginMethod"));
            Assert.Equal("linked email", Await(() => LoginManager.LinkEmailAccount("snail@example.com", "secret1")));
            Assert.Equal("unlinked", Await(LoginManager.UnlinkSeamlessAccount));
            // Unlinking clears the custom id on the title's current account.
            Assert.Null(PlayFabTitle.CurrentAccount.CustomId);
            Assert.Equal("linked device", Await(LoginManager.LinkSeamlessAccount));
            Assert.Equal("logged in", Await(() => LoginManager.LoginWithEmail("snail@example.com", "secret1")));
        }

        [Fact]
        public void SteamLoginGoesByTheSteamTicketAndFacebookFailsWithNobodyLoggedIn()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            Watch();

            Assert.Equal("logged in", Await(LoginManager.LoginWithSteam));
            Assert.Equal("Steam", PlayerPrefs.GetString("LastLoginMethod"));
            // Facebook login fails here and keeps "Steam" as the recorded method.
            Assert.NotEqual("logged in", Await(LoginManager.LoginWithFacebook));
            Assert.Equal("Steam", PlayerPrefs.GetString("LastLoginMethod"));
        }
    }
}
