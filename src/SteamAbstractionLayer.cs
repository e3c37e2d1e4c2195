using System;
using Steamworks;

/// <summary>
/// The game's side of Steam: the session ticket for a Steam login.
/// </summary>
public static class SteamAbstractionLayer
{
    private const int MaxTicketSize = 1024;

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
}
