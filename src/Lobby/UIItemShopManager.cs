/*
 * Drives one store screen: on Start it requests the store set in _storeId, and when that fetch
 * succeeds it passes the returned items, in order, to the serialized shop item slots. Clicking a
 * slot opens the purchase popup for that slot's profile. Static manager events keep the slots
 * current: an inventory fetch or a failed purchase redraws every slot, and a successful purchase
 * passes the bought item's profile to the loadout. Handlers are attached in Awake and detached in
 * OnDestroy, so a destroyed screen gets no further events.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lobby
{
    public class UIItemShopManager : MonoBehaviour
    {
        [SerializeField] private string _storeId;

        [SerializeField] private UIPurchaseItemPopup _purchaseItemPopup;

        [SerializeField] private List<UIItemShopItem> _shopItems;

        /// <summary>
        /// Taken from EquipmentManager in Awake; each successfully purchased item is passed to it.
        /// </summary>
        private ILoadout _loadout;

        //--------------------------------------------
        // Accessors

        public string StoreId => _storeId;

        //--------------------------------------------
        // Unity events

        private void Awake()
        {
            StoreManager.StoreFetchSucceeded += OnStoreFetchSucceeded;
            StoreManager.StoreFetchFaield += OnStoreFetchFailed;
            UserInventoryManager.FetchInventorySucceeded += UpdateStoreItems;
            PurchasingManager.PurchaseGameItemSucceeded += OnPurchaseSuccess;
            PurchasingManager.PurchaseGameItemFailed += OnPurchaseFailed;

            _loadout = EquipmentManager.Loadout;
        }

        private void Start()
        {
            foreach (var uiItemShopItem in _shopItems)
            {
                uiItemShopItem.Clicked += OnShopItemClicked;
            }

            StoreManager.FetchStore(_storeId);
        }
        
        private void OnDestroy()
        {
            StoreManager.StoreFetchSucceeded -= OnStoreFetchSucceeded;
            StoreManager.StoreFetchFaield -= OnStoreFetchFailed;
            UserInventoryManager.FetchInventorySucceeded -= UpdateStoreItems;
            PurchasingManager.PurchaseGameItemSucceeded -= OnPurchaseSuccess;
            PurchasingManager.PurchaseGameItemFailed -= OnPurchaseFailed;
        }

        private void OnStoreFetchSucceeded(string storeId, StoreData storeData)
        {
            var index = 0;
            // Items are matched to slots by position, so item 0 goes to slot 0 and so on; a store
            // with 5 items and 4 slots logs one error for the fifth item, and any extra slots keep
            // whatever they showed before.
            foreach (var baseProfile in storeData.Items)
            {
                if (index < _shopItems.Count && _shopItems[index] != null)
                {
                    _shopItems[index].Display(baseProfile);
                }
                else
                {
                    Debug.LogError("Store Item to Shop Item Mismatch!!");
                }

                index++;
            }
        }

        private void OnStoreFetchFailed(string error)
        {
        }

        private void OnShopItemClicked(BaseProfile profile)
        {
            _purchaseItemPopup.Display(profile);
        }

        private void UpdateStoreItems()
        {
            foreach (var uiItemShopItem in _shopItems)
            {
                uiItemShopItem.UpdateDisplay();
            }
        }

        private void OnPurchaseSuccess(string gameItemId, Enums.CurrencyType currencyType)
        {
            var unknownProfile = ProfileManager.Instance.GetUnknownProfile(gameItemId);
            _loadout.TrySet(unknownProfile, true);
        }

        private void OnPurchaseFailed(string error)
        {
            UpdateStoreItems();
        }
    }
}
