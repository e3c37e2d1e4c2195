// Stand-in for Steamworks.NET's SteamAPI, SteamUser, SteamApps and SteamFriends: a local Steam client that is running, with a signed-in user who owns no DLC.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        internal static readonly List<Action> Pending = new List<Action>();
        internal static bool Initialized;

        public static bool IsSteamRunning()
        {
            return true;
        }

        public static bool Init()
        {
            Initialized = IsSteamRunning();
            return Initialized;
        }

        /// <summary>Delivers the callbacks queued since the last call (the game calls this once a frame).</summary>
        public static void RunCallbacks()
        {
            Action[] due = Pending.ToArray();
            Pending.Clear();
            foreach (Action deliver in due)
            {
                deliver();
            }
        }

        internal static void RequireInit()
        {
            if (!Initialized)
            {
                throw new InvalidOperationException("Steamworks is not initialized.");
            }
        }
    }

    public static class SteamUser
    {
        /// <summary>The signed-in Steam user of this machine.</summary>
        internal static readonly CSteamID LocalUser = new CSteamID(76561198000000001UL);
        private static uint s_nextTicket = 1;

        public static CSteamID GetSteamID()
        {
            SteamAPI.RequireInit();
            return LocalUser;
        }

        /// <summary>The ticket is 12 bytes: the Steam id (8, little-endian) then the ticket handle (4); Invalid when the buffer is too small.</summary>
        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
        {
            SteamAPI.RequireInit();
            pcbTicket = 0;
            if (pTicket == null || cbMaxTicket < 12 || pTicket.Length < 12)
            {
                return HAuthTicket.Invalid;
            }
            var ticket = new HAuthTicket(s_nextTicket++);
            BitConverter.GetBytes(LocalUser.m_SteamID).CopyTo(pTicket, 0);
            BitConverter.GetBytes(ticket.m_HAuthTicket).CopyTo(pTicket, 8);
            pcbTicket = 12;
            SteamAuthTickets.Issued.Add(Convert.ToHexString(pTicket, 0, 12));
            return ticket;
        }
    }

    public static class SteamApps
    {
        public static bool BIsDlcInstalled(AppId_t appID)
        {
            SteamAPI.RequireInit();
            return SteamOwnership.Owned.Contains(appID.m_AppId);
        }

        public static bool BIsSubscribedApp(AppId_t appID)
        {
            SteamAPI.RequireInit();
            return SteamOwnership.Owned.Contains(appID.m_AppId);
        }
    }

    public static class SteamFriends
    {
        /// <summary>Opens the overlay at the app's store page; GameOverlayActivated_t (active) follows if it was closed.</summary>
        public static void ActivateGameOverlayToStore(AppId_t nAppID, EOverlayToStoreFlag eFlag)
        {
            SteamAPI.RequireInit();
            SteamOverlay.Open(nAppID.m_AppId);
        }
    }
}
