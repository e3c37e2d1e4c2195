/*
 * Shows a highlight image when the configured store has any item that the player can afford in GP
 * and does not yet own. Store items arrive through StoreManager's fetch event, or in Awake if the
 * store was already fetched, and every currency change repeats the check against the saved item
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UICanAffordShopItemGraphic : MonoBehaviour {
    [SerializeField]
    private string _storeId;
    [SerializeField]
    private Image _canAffordImage;

    private List<BaseProfile> _storeItems;

    private void Awake()
    {
        StoreManager.StoreFetchSucceeded += OnStoreFetchSucceeded;
        CurrencyManager.CurrencyChanged += OnCurrencyChanged;

        // Handles a store that was fetched before this object woke, since its fetch event has
        // already fired.
        StoreData store = StoreManager.GetStore(_storeId);
        if (store != null)
        {
            OnStoreFetchSucceeded(_storeId, store);
        }
    }

    private void OnDestroy()
    {
        StoreManager.StoreFetchSucceeded -= OnStoreFetchSucceeded;
        CurrencyManager.CurrencyChanged -= OnCurrencyChanged;
    }

    private void OnStoreFetchSucceeded(string storeId, StoreData storeData)
    {
        if (storeId != _storeId)
        {
            return;
        }

        // Keeps a snapshot of the items; a later fetch for this store replaces it.
        _storeItems = storeData.Items.ToList();
        UpdateDisplay();
    }

    private void OnCurrencyChanged(Enums.CurrencyType type, int amount)
    {
        UpdateDisplay();
    }

    private void UpdateDisplay()
    {
        // Until store data arrives, the image keeps its current state.
        if (_storeItems == null)
        {
            return;
        }

        // An empty store gives false and hides the image.
        var anyAffordableAndNotOwned = _storeItems.Any(item => {
            return CurrencyManager.CanAfford(Enums.CurrencyType.GP, item.FirstCostAmount) && !item.IsOwned;
        });

        _canAffordImage.enabled = anyAffordableAndNotOwned;
    }
}
