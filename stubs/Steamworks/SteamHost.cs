// The Steam side that the stand-in plays (not Steamworks API): what the user owns, the overlay the user closes, and the Web API's ticket check.
using System.Collections.Generic;

namespace Steamworks
{
    /// <summary>DLC ownership. Nothing is owned unless a test's own call says so.</summary>
    public static class SteamOwnership
    {
        internal static readonly HashSet<uint> Owned = new HashSet<uint>();

        /// <summary>Owning a DLC that was not owned sends DlcInstalled_t (delivered at the next RunCallbacks), as a purchase does.</summary>
        public static void SetOwned(uint appId, bool owned)
        {
            if (owned && Owned.Add(appId))
            {
                Callback<DlcInstalled_t>.Post(new DlcInstalled_t { m_nAppID = new AppId_t(appId) });
            }
            else if (!owned)
            {
                Owned.Remove(appId);
            }
        }

        public static bool IsOwned(uint appId)
        {
            return Owned.Contains(appId);
        }

        /// <summary>Back to the start: no DLC owned, overlay closed, no callbacks waiting, no tickets issued.</summary>
        public static void Reset()
        {
            Owned.Clear();
            SteamOverlay.IsActive = false;
            SteamOverlay.StoreAppId = 0;
            SteamAPI.Pending.Clear();
            SteamAuthTickets.Issued.Clear();
        }
    }

    /// <summary>The Steam overlay as the user sees it.</summary>
    public static class SteamOverlay
    {
        public static bool IsActive { get; internal set; }

        /// <summary>The app whose store page the overlay last showed (0 if none).</summary>
        public static uint StoreAppId { get; internal set; }

        internal static void Open(uint storeAppId)
        {
            StoreAppId = storeAppId;
            if (!IsActive)
            {
                IsActive = true;
                Callback<GameOverlayActivated_t>.Post(new GameOverlayActivated_t { m_bActive = 1 });
            }
        }

        /// <summary>The user closes the overlay: GameOverlayActivated_t (inactive) at the next RunCallbacks.</summary>
        public static void Close()
        {
            if (IsActive)
            {
                IsActive = false;
                Callback<GameOverlayActivated_t>.Post(new GameOverlayActivated_t { m_bActive = 0 });
            }
        }
    }

    /// <summary>Steam's Web API check of a session ticket (what a game server or PlayFab asks).</summary>
    public static class SteamAuthTickets
    {
        internal static readonly HashSet<string> Issued = new HashSet<string>();

        /// <summary>True, with the owner's Steam id, for a hex ticket that this Steam client issued.</summary>
        public static bool TryAuthenticate(string hexTicket, out ulong steamId)
        {
            steamId = 0;
            string ticket = (hexTicket ?? "").ToUpperInvariant();
            if (!Issued.Contains(ticket))
            {
                return false;
            }
            steamId = System.BitConverter.ToUInt64(System.Convert.FromHexString(ticket), 0);
            return true;
        }
    }
}
