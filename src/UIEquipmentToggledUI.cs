/*
 * A toggled equipment screen that also shows a 3D preview and opens on a chosen tab. Show can take
 * over from another active UI that shares this GameObject instead of reopening it, and Hide also
 * turns off the preview.
 */
using UnityEngine;

public class UIEquipmentToggledUI : KeyToggledUI
{
    [SerializeField]
    private GameObject _preview = null;
    [SerializeField]
    private UIEquipmentTabsController _tabController = null;
    [SerializeField]
    private UIEquipmentTab _tabToShow = UIEquipmentTab.Inventory;

    protected override void Awake()
    {
        // The preview is unparented and placed at world position (0, 10000, 0) before the base
        // Awake runs.
        _preview.transform.SetParent(null);
        _preview.transform.position = Vector3.up * 10000;
        base.Awake();
    }

    public override void Show(bool force = false)
    {
        // Nothing opens while the manager forbids opening other UIs, and the preview stays as it
        // was.
        if (!ToggledUIManager.CanOpenOthers)
        {
            return;
        }

        // Another toggled UI on this same GameObject is active. The state is swapped and the shown
        // event raised without running base.Show.
        if (ToggledUIManager.HasActiveUI && ToggledUIManager.ActiveUI != this && ToggledUIManager.ActiveUI.gameObject == gameObject)
        {
            ToggledUIManager.ActiveUI.IsShown = false;
            ToggledUIManager.NotifyStateSwap(this);
            RaiseShown();
            IsShown = true;
        }
        else
        {
            base.Show(force);
        }

        _preview.SetActive(true);
        _tabController.SwitchToTab(_tabToShow);
    }

    public override void Hide()
    {
        base.Hide();
        _preview.SetActive(false);
    }
}
