/*
 * Loads the boot scene against the simulated PlayFab title, Photon server and API server, and
 * checks where it ends: the Lobby scene on a fresh device, or the popup for a refused login, a
 * ban, an outdated client or unavailable servers. RunBoot registers and loads the scene, then
 * pumps frames until one of the boot scene's popups shows or Lobby is active, and returns that
 * popup's field name, or null. The room tests boot first and then drive PhotonConnectionManager
 * through a disconnect, a leave during a reconnect, and a create and a join.
 */
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class BootTests : TestWorld
    {
        /// <summary>
        /// Static and fed by every RunBoot call; the fresh-device test expects it to hold exactly
        /// one boot's six labels.
        /// </summary>
        private static readonly System.Collections.Generic.List<string> Progress = new System.Collections.Generic.List<string>();

        private static string RunBoot()
        {
            // Hooked before the scene loads so the first label, "Loading 0%", is caught.
            BootScene.ProgressLabel.Shown += Progress.Add;
            UnityHost.RegisterScene(BootScene.Name, BootScene.Build);
            SceneManager.LoadScene(BootScene.Name);
            string popup = null;
            // If several popups are shown, the one found last in PopupsByField is kept; when Lobby
            // is reached first, or RunUntil's limit of 4000 runs out, null is returned.
            UnityHost.RunUntil(() =>
            {
                foreach (var pair in BootScene.PopupsByField)
                {
                    if (pair.Value.IsShown)
                    {
                        popup = pair.Key;
                    }
                }
                return popup != null || SceneManager.GetActiveScene().name == "Lobby";
            }, 4000);
            return popup;
        }

        [Fact]
        public void BootFromAFreshDeviceEndsInTheLobby()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            Assert.Null(RunBoot());

            Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
            Assert.Equal(new[] { "Loading 0%", "Logging in 20%", "Connecting to server 48%", "Setting up 65%", "Connecting to lobby 83%", "Entering lobby 100%" }, Progress);
            Assert.True(LoginManager.IsLoggedIn);
            Assert.Equal("DeviceID", PlayerPrefs.GetString("LastLoginMethod"));
            Assert.Equal("Lobby", PhotonNetwork.room.Name);
            Assert.True(APIConnectionManager.LoggedIn);
        }

        [Fact]
        public void TheBootRaisesNetworkFullyInitializedOnce()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            int raised = 0;
            // Hooked before the boot so its raise is counted; a second raise would leave 2.
            NetworkInitializationManager.NetworkFullyInitialized += () => raised++;

            Assert.Null(RunBoot());
            Assert.Equal(1, raised);
        }

        [Fact]
        public void RoomRequestsQueuedWhileDisconnectedRunOnceConnected()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            RunBoot();
            PhotonConnectionManager rooms = PhotonConnectionManager.Instance;

            // The room is asked for while disconnected, so it has to be held until the connection
            // is back; the test waits up to 50 for being in Practice.
            rooms.DisconnectFromPhoton();
            rooms.CreateRoom(new Room("Practice", new RoomOptions { MaxPlayers = 4 }));
            Assert.True(UnityHost.RunUntil(() => PhotonNetwork.inRoom && PhotonNetwork.room.Name == "Practice", 50));

            // A reconnect disconnects at once while the leave waits to be back on the master server.
            bool reconnected = false;
            rooms.LeaveRoom();
            // One frame starts the leave, so IsLeavingRoom is true when the reconnect is asked
            // for.
            UnityHost.RunFrames(1);
            Assert.True(rooms.IsLeavingRoom);
            rooms.ReconnectToPhoton(() => reconnected = true, null);
            Assert.True(UnityHost.RunUntil(() => reconnected, 50));
        }

        [Fact]
        public void AfterTheBootRoomsAreLeftCreatedAndJoined()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            RunBoot();
            PhotonConnectionManager rooms = PhotonConnectionManager.Instance;
            string seen = null;
            rooms.LeftRoom += () => seen = "left";
            rooms.CreatedRoom += room => seen = "created " + room.Name;
            rooms.JoinedRoom += room => seen = "joined " + room.Name;

            rooms.LeaveRoom();
            Assert.True(UnityHost.RunUntil(() => seen == "left", 50));
            rooms.CreateRoom(new Room("Practice", new RoomOptions { MaxPlayers = 4 }));
            Assert.True(UnityHost.RunUntil(() => PhotonNetwork.inRoom && PhotonNetwork.room.Name == "Practice", 50));
            // The server creates Arena directly, so JoinRoom joins a room that already exists.
            PhotonServer.CreateRoom("Arena");
            rooms.JoinRoom("Arena");
            Assert.True(UnityHost.RunUntil(() => seen == "joined Arena", 50));
        }

        [Fact]
        public void RefusedLoginShowsTheLoginFailedPopup()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            // The device already has an account, so the boot logs in, and the title refuses logins
            // with InternalServerError.
            PlayFab.PlayFabTitle.AddAccount(SystemInfo.deviceUniqueIdentifier);
            PlayFab.PlayFabTitle.RefuseLoginsWith = PlayFab.PlayFabErrorCode.InternalServerError;

            Assert.Equal("_loginFailedPopup", RunBoot());
        }

        [Fact]
        public void AFreshDeviceWhoseAccountCreationIsRefusedShowsTheLoginFailedPopup()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            // Without an account the boot has to create one, and that request meets the same
            // refusal.
            PlayFab.PlayFabTitle.RefuseLoginsWith = PlayFab.PlayFabErrorCode.InternalServerError;

            Assert.Equal("_loginFailedPopup", RunBoot());
        }

        [Fact]
        public void BannedAccountShowsTheBannedPopup()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            PlayFab.PlayFabTitle.AddAccount(SystemInfo.deviceUniqueIdentifier).Banned = true;

            Assert.Equal("_accountBannedPopup", RunBoot());
        }

        [Fact]
        public void OlderClientThanTheTitleAsksShowsTheUpdatePopup()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            // A title gameVersion of "2" counts as newer than this client, so the boot stops at
            // the update popup and never loads Lobby.
            PlayFab.PlayFabTitle.TitleData["gameVersion"] = "2";

            Assert.Equal("_updateGameVersionPopup", RunBoot());
            Assert.NotEqual("Lobby", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ServersMarkedUnavailableStopTheBootForPlayers()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            PlayFab.PlayFabTitle.TitleData["serversUnavailable"] = "true";

            Assert.Equal("_serverUnavailablePopup", RunBoot());
        }
    }
}
