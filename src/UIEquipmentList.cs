/*
 * Builds the equipment list from the user's inventory and a loadout and keeps the row order
 * matching a type-filter dropdown. Rows appear only when both the loadout (from Init) and the
 * inventory (from the fetch event) are present, whichever arrives last. Each row belongs to a
 * per-type ToggleGroup, and its selection changes call TrySet or TryUnset on the loadout before
 * the list re-raises them as ItemSelected or ItemUnselected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using Analytics;
using Analytics.Schemas;
using ObjectExtensions;


public class UIEquipmentList : MonoBehaviour
{
    [SerializeField]
    private UIEquipmentItem _prefab = null;
    [SerializeField]
    private TMP_Dropdown _itemFilter = null;
    [SerializeField]
    private List<Constants.ItemType> _filterOptions = null;

    private ILoadout _loadout = null;
    /// <summary>
    /// One inner list per inventory entry; only the first element of each inner list produces a
    /// row.
    /// </summary>
    private List<List<InventoryItem>> _inventoryItems;
    private Dictionary<Constants.ItemType, ToggleGroup> _toggleGroupsByType = new Dictionary<Constants.ItemType, ToggleGroup>();
    /// <summary>
    /// Built once, on the first OnFilterChanged, from each filter type's index. Every item type
    /// shown must appear in _filterOptions, or Sort's lookup throws KeyNotFoundException.
    /// </summary>
    private Dictionary<Constants.ItemType, int> _typeSortOrder;

    /// <summary>
    /// Both maps are replaced on each Populate. Dictionary.Add throws on a repeated profile or
    /// GameItemId, so both must be unique across the inventory.
    /// </summary>
    private Dictionary<BaseProfile, UIEquipmentItem> _profileToItemMap = new Dictionary<BaseProfile, UIEquipmentItem>();
    private Dictionary<string, UIEquipmentItem> _gameItemIdToItemMap = new Dictionary<string, UIEquipmentItem>();

    private event Action<UIEquipmentItem> _itemSelected = null;
    public event Action<UIEquipmentItem> ItemSelected
    {
        add { _itemSelected += value; }
        remove { _itemSelected -= value; }
    }

    private event Action<UIEquipmentItem> _itemUnselected = null;
    public event Action<UIEquipmentItem> ItemUnselected
    {
        add { _itemUnselected += value; }
        remove { _itemUnselected -= value; }
    }

    /// <summary>
    /// Subscribing before the IsFullyLoaded check covers an inventory that is already loaded as
    /// well as one that arrives later.
    /// </summary>
    private void Awake()
    {
        UserInventoryManager.FetchInventorySucceeded += OnFetchInventorySucceeded;

        if (UserInventoryManager.IsFullyLoaded) 
        {
            OnFetchInventorySucceeded();
        }
    }

    private void Start()
    {
        // Options are added in _filterOptions order, so dropdown index i means _filterOptions[i],
        // and index 0 selects the default sort.
        var filterOptions = new List<TMP_Dropdown.OptionData>();
        foreach (var filterOption in _filterOptions)
        {
            filterOptions.Add(new TMP_Dropdown.OptionData(filterOption.ToString()));
        }
        _itemFilter.options = filterOptions;

        _itemFilter.onValueChanged.AddListener(OnFilterChanged);
    }

    private void OnDestroy()
    {
        if (_itemFilter != null)
        {
            _itemFilter.onValueChanged.RemoveListener(OnFilterChanged);
        }

        UserInventoryManager.FetchInventorySucceeded -= OnFetchInventorySucceeded;
    }

    private void OnFetchInventorySucceeded()
    {
        _inventoryItems = UserInventoryManager.Inventory;
        Populate();
        // Re-applies the dropdown's current choice after Populate reset the order, without
        // recording analytics.
        OnFilterChanged(_itemFilter.value, false);
    }

    /// <summary>
    /// Only the one-argument overload, called by the dropdown listener, records analytics. Internal
    /// refreshes pass false.
    /// </summary>
    private void OnFilterChanged(int option, bool recordEvent)
    {
        if (recordEvent)
        {
            AnalyticsManager.RecordEvent(new InventorySortedEvent(_filterOptions[option]));
        }

        if (_typeSortOrder == null)
        {
            _typeSortOrder = new Dictionary<Constants.ItemType, int>();

            for (int i = 0; i < _filterOptions.Count; i++)
            {
                var itemType = _filterOptions[i];
                _typeSortOrder.Add(itemType, i);
            }
        }

        var items = _profileToItemMap.Values.ToList();

        // For example, with options [Weapon, Armor] and option 1, Armor rows move to the top and
        // the rest keep the default order.
        if (option > 0)
        {
            var itemType = _filterOptions[option];
            items.Sort(SortTypeToTop(itemType));
        }
        else
        {
            items.Sort(Sort);
        }

        // The sorted index becomes the sibling index, which sets the on-screen order under this
        // transform.
        for (int i = 0; i < items.Count; i++)
        {
            items[i].transform.SetSiblingIndex(i);
        }
    }

    private void OnFilterChanged(int option) { OnFilterChanged(option, true); }

    /// <summary>
    /// Orders by type index ascending, then rarity descending, then name. For example, two Weapon
    /// rows with rarity 3 and rarity 1 put rarity 3 first, and equal rarities fall back to the
    /// names.
    /// </summary>
    private int Sort(UIEquipmentItem a, UIEquipmentItem b)
    {
        int typeSort = _typeSortOrder[a.profile.ProfileType].CompareTo(_typeSortOrder[b.profile.ProfileType]);
        if (typeSort != 0)
        {
            return typeSort;
        }

        int raritySort = b.profile.Rarity.CompareTo(a.profile.Rarity);
        if (raritySort != 0)
        {
            return raritySort;
        }

        return a.profile.Name.CompareTo(b.profile.Name);
    }

    /// <summary>
    /// Rows of itemType rank before all others, and Sort breaks ties within each side.
    /// </summary>
    private Comparison<UIEquipmentItem> SortTypeToTop(Constants.ItemType itemType)
    {
        return (a, b) =>
        {
            if (a.profile.ProfileType == itemType && b.profile.ProfileType == itemType)
            {
                return Sort(a, b);
            }
            else if (a.profile.ProfileType == itemType)
            {
                return -1;
            }
            else if (b.profile.ProfileType == itemType)
            {
                return 1;
            }
            return Sort(a, b);
        };
    }

    public void Init(ILoadout loadout)
    {
        _loadout = loadout;
        Populate();
    }

    public void Populate()
    {
        // Returns quietly until both Init and the inventory fetch have supplied data.
        if (_loadout == null || _inventoryItems == null)
        {
            return;
        }

        transform.DestroyChildren();
        _profileToItemMap = new Dictionary<BaseProfile, UIEquipmentItem>();
        _gameItemIdToItemMap = new Dictionary<string, UIEquipmentItem>();

        foreach (var inventoryItemList in _inventoryItems)
        {
            if (inventoryItemList == null || inventoryItemList.Count < 1)
            {
                continue;
            }

            PopulateInventoryItem(inventoryItemList);
        }

        // Resets to the default order; OnFetchInventorySucceeded then re-applies the dropdown
        // value.
        OnFilterChanged(0, false);
    }

    private void PopulateInventoryItem(List<InventoryItem> list)
    {
        PopulateItemFromProfile(list[0].Profile());
    }

    private void PopulateItemFromProfile(BaseProfile profile)
    {
        // Null profiles and in-app-purchase items get no row.
        if (profile == null || profile.ProfileType == Constants.ItemType.inAppPurchase) { return; }

        UIEquipmentItem item = Instantiate(_prefab, this.transform);
        _profileToItemMap.Add(profile, item);
        _gameItemIdToItemMap.Add(profile.GameItemId, item);
        item.Init(profile, GetToggleGroupForType(profile.ProfileType));
        // The handlers are attached before isOn is set, so an already-equipped item also passes
        // through EquipmentItemSelected and TrySet.
        item.Selected += EquipmentItemSelected;
        item.Unselected += EquipmentItemUnselected;

        if (_loadout.IsEquippedLobby(profile))
        {
            item.Toggle.isOn = true;
        }
    }

    /// <summary>
    /// Creates one group per item type on first use, under the list's parent. Turning on one toggle
    /// turns off the others in its group, which raises their Unselected events. allowSwitchOff lets
    /// every toggle of a type be off at once.
    /// </summary>
    private ToggleGroup GetToggleGroupForType(Constants.ItemType type)
    {
        ToggleGroup group;
        if (!_toggleGroupsByType.TryGetValue(type, out group))
        {
            GameObject toggleGroupObject = new GameObject($"ToggleGroup - {type}");
            toggleGroupObject.transform.SetParent(this.transform.parent);
            group = toggleGroupObject.AddComponent<ToggleGroup>();
            group.allowSwitchOff = true;

            _toggleGroupsByType.Add(type, group);
        }
        return group;
    }

    /// <summary>
    /// Only turns rows on for items equipped in _loadout; rows are turned off only through their
    /// toggle group.
    /// </summary>
    public void UpdateEquipment(ILoadout loadout)
    {
        var items = _profileToItemMap.Values.ToList();
        for (int i = 0; i < items.Count; i++)
        {
            UIEquipmentItem item = items[i];
            var profile = item.profile;
            if (_loadout.IsEquippedLobby(profile))
            {
                item.Toggle.isOn = true;
            }
        }
    }

    private void EquipmentItemSelected(UIEquipmentItem item)
    {
        // The loadout is updated before outside listeners are told, so they see the new state.
        _loadout.TrySet(item.profile, true);

        if (_itemSelected != null)
        {
            _itemSelected(item);
        }
    }

    private void EquipmentItemUnselected(UIEquipmentItem item)
    {
        _loadout.TryUnset(item.profile, true);

        if (_itemUnselected != null)
        {
            _itemUnselected(item);
        }
    }
}
