using System;

/// <summary>
/// Tracks the toggled panel that is open: opening one that closes others hides the open one first.
/// </summary>
public static class ToggledUIManager
{
    public static event Action<ToggledUI> ToggledUIShown;
    public static event Action<ToggledUI> ToggledUIHidden;

    public static ToggledUI ActiveUI { get; private set; }

    public static bool HasActiveUI
    {
        get { return ActiveUI != null; }
    }

    /// <summary>
    /// False while the open panel keeps others from opening over it.
    /// </summary>
    public static bool CanOpenOthers
    {
        get { return !HasActiveUI || ActiveUI.ClosesOthersOnOpen || !ActiveUI.IsShown; }
    }

    public static void Init()
    {
        ActiveUI = null;
    }

    /// <summary>
    /// Hides the open panel unless it is the one given.
    /// </summary>
    public static void Hide(ToggledUI except)
    {
        if (HasActiveUI && ActiveUI != except)
        {
            ActiveUI.Hide();
        }
    }

    public static void NotifyStateSwap(ToggledUI ui)
    {
        ActiveUI = ui;
    }

    internal static void NotifyShowing(ToggledUI ui)
    {
        if (ui.ClosesOthersOnOpen)
        {
            Hide(ui);
        }
    }

    internal static void NotifyShown(ToggledUI ui)
    {
        if (ui.ClosesOthersOnOpen)
        {
            ActiveUI = ui;
        }
        ToggledUIShown?.Invoke(ui);
    }

    internal static void NotifyHidden(ToggledUI ui)
    {
        if (ActiveUI == ui)
        {
            ActiveUI = null;
        }
        ToggledUIHidden?.Invoke(ui);
    }
}
