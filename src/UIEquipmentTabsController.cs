/*
 * Switches the equipment screen between inventory and shop by turning one set of objects on and
 * the other off. The two buttons and outside callers all go through SwitchToTab, which then raises
 * TabSwitched.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class UIEquipmentTabsController : MonoBehaviour
{
    [SerializeField]
    private GameObject[] _inventoryTabItems = null;
    [SerializeField]
    private GameObject[] _shopTabItems = null;

    [SerializeField]
    private Button _inventoryButton = null;
    [SerializeField]
    private Button _shopButton = null;

    private event Action<UIEquipmentTab> _tabSwitched = null;
    public event Action<UIEquipmentTab> TabSwitched
    {
        add { _tabSwitched += value; }
        remove { _tabSwitched -= value; }
    }

    private void Awake()
    {
        // The listeners are lambdas, so RemoveListener could not detach them; they live as long as
        // the buttons do.
        _inventoryButton.onClick.AddListener(() => SwitchToTab(UIEquipmentTab.Inventory));
        _shopButton.onClick.AddListener(() => SwitchToTab(UIEquipmentTab.ItemShop));
    }

    public void SwitchToTab(UIEquipmentTab tab)
    {
        switch (tab)
        {
            case UIEquipmentTab.Inventory:
                SwitchToInventoryTab();
                break;
            case UIEquipmentTab.ItemShop:
                SwitchToShopTab();
                break;
            default:
                Debug.LogError("Error: No case for equipment tab " + tab);
                break;
        }

        // Raised even for an unhandled tab value, after the error is logged and no objects have
        // changed.
        if (_tabSwitched != null)
        {
            _tabSwitched(tab);
        }
    }

    /// <summary>
    /// The chosen tab's objects are activated before the other tab's objects are deactivated.
    /// </summary>
    private void SwitchToInventoryTab()
    {
        SetListActiveState(_inventoryTabItems, true);
        SetListActiveState(_shopTabItems, false);
    }
    

    private void SwitchToShopTab()
    {
        SetListActiveState(_shopTabItems, true);
        SetListActiveState(_inventoryTabItems, false);
    }

    private void SetListActiveState(GameObject[] list, bool isActive)
    {
        foreach (var obj in list)
        {
            obj.SetActive(isActive);
        }
    }
}
