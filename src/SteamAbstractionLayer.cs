using System;
using System.Collections;
using Steamworks;

/// <summary>
/// The game's side of Steam: the session ticket for a Steam login, the DLC store page in the
/// overlay, and the overlay's state and DLC purchases, from Steam's callbacks, which a persistent
/// RunnerObject coroutine delivers each frame once anything listens.
/// </summary>
public static class SteamAbstractionLayer
{
    private const int MaxTicketSize = 1024;

    private static Callback<DlcInstalled_t> _dlcInstalled;
    private static Callback<GameOverlayActivated_t> _overlayActivated;

    private static event Action<BundleProfile> _dlcPurchased;
    /// <summary>
    /// A DLC that Steam reports bought, as its bundle; a DLC of no loaded bundle is not reported.
    /// </summary>
    public static event Action<BundleProfile> DLCPurchased
    {
        add { ListenToSteam(); _dlcPurchased += value; }
        remove { _dlcPurchased -= value; }
    }

    private static event Action<bool> _steamOverlayStateChanged;
    /// <summary>
    /// True when the overlay opens, false when it closes.
    /// </summary>
    public static event Action<bool> SteamOverlayStateChanged
    {
        add { ListenToSteam(); _steamOverlayStateChanged += value; }
        remove { _steamOverlayStateChanged -= value; }
    }

    private static bool EnsureInitialized()
    {
        return SteamAPI.IsSteamRunning() && SteamAPI.Init();
    }

    /// <summary>
    /// The ticket as hex, as PlayFab's Steam login takes it; empty when Steam is not running.
    /// </summary>
    public static string GetAuthSessionTicket()
    {
        if (!EnsureInitialized())
        {
            return string.Empty;
        }
        var ticket = new byte[MaxTicketSize];
        uint length;
        SteamUser.GetAuthSessionTicket(ticket, ticket.Length, out length);
        return BitConverter.ToString(ticket, 0, (int)length).Replace("-", string.Empty);
    }

    /// <summary>
    /// Opens the DLC's store page in the Steam overlay; nothing happens when Steam is not running.
    /// </summary>
    public static void OpenSteamDLCStorePage(uint dlcAppId)
    {
        if (EnsureInitialized())
        {
            SteamFriends.ActivateGameOverlayToStore(new AppId_t(dlcAppId), EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
        }
    }

    private static void ListenToSteam()
    {
        if (_dlcInstalled != null || !EnsureInitialized())
        {
            return;
        }
        _dlcInstalled = Callback<DlcInstalled_t>.Create(OnDlcInstalled);
        _overlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
        RunnerObject.RunCoroutine(RunCallbacks, true);
    }

    private static IEnumerator RunCallbacks()
    {
        while (true)
        {
            SteamAPI.RunCallbacks();
            yield return null;
        }
    }

    private static void OnDlcInstalled(DlcInstalled_t installed)
    {
        BundleProfile bundle = ProfileManager.Instance.GetDLCBundleByAppId(installed.m_nAppID.m_AppId);
        if (bundle != null)
        {
            _dlcPurchased?.Invoke(bundle);
        }
    }

    private static void OnGameOverlayActivated(GameOverlayActivated_t overlay)
    {
        _steamOverlayStateChanged?.Invoke(overlay.m_bActive != 0);
    }
}
