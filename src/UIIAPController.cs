/*
 * Builds the in-app purchase store and runs one purchase at a time through a processing overlay.
 * Awake creates one store item per IAP profile and listens to its click. A click shows the
 * overlay, starts a 60 second timeout and subscribes to the static IAPController events before
 * calling BuyProduct. Success stops the timeout and refreshes the user inventory before showing
 * the success popup, failure shows the failed popup, and the timeout only unsubscribes and hides
 * the overlay.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using Utils;

public class UIIAPController : MonoBehaviour
{
    [SerializeField] private Transform _storeItemContainer;
    [SerializeField] private UIIAPStoreItem _iapStoreItemPrefab;

    [SerializeField] private GameObject _processingOverlay;
    [SerializeField] private GameObject _purchaseSuccessfulPopup;
    [SerializeField] private GameObject _purchaseFailedPopup;

    private void Awake()
    {
        PopulateIAPStoreItems();
    }

    private void PopulateIAPStoreItems()
    {
        var all_iaps = ProfileManager.Instance.IAPProfiles.Values;

        foreach (var iap in all_iaps)
        {
            var store_item = Instantiate(_iapStoreItemPrefab, _storeItemContainer);
            store_item.Populate(iap);
            // Each item raises its product id, which becomes the productId passed to BuyProduct.
            store_item.Clicked += StartIAPPurchase;
        }
    }

    private void StartIAPPurchase(string productId)
    {
        Debug.Log("[UIIAPController] Starting IAP - " + productId);

        _processingOverlay.SetActive(true);

        // The timeout is the only coroutine started here, so StopAllCoroutines in the result
        // handlers cancels just it.
        StartCoroutine(PurchaseTimeoutRoutine());

        // Subscribed before BuyProduct so a result raised during the call is still caught.
        IAPController.PurchaseSucceeded += OnPurchaseSucceeded;
        IAPController.PurchaseFailed += OnPurchaseFailed;

        IAPController.BuyProduct(productId);
    }

    private void OnPurchaseSucceeded()
    {
        Debug.Log("[UIIAPController] IAP Purchase Completed!");

        // Unsubscribes from both events so a later purchase's result is not handled twice.
        IAPController.PurchaseSucceeded -= OnPurchaseSucceeded;
        IAPController.PurchaseFailed -= OnPurchaseFailed;

        StopAllCoroutines();

        UserInventoryManager.FetchInventoryFailed += OnFetchInventoryFailed;
        UserInventoryManager.FetchInventorySucceeded += OnFetchInventorySucceeded;
        // The success popup waits for this fetch so it is shown after the inventory refresh has
        // run.
        UserInventoryManager.FetchUserInventory();
    }

    private void OnFetchInventorySucceeded()
    {
        UserInventoryManager.FetchInventoryFailed -= OnFetchInventoryFailed;
        UserInventoryManager.FetchInventorySucceeded -= OnFetchInventorySucceeded;

        _processingOverlay.SetActive(false);
        _purchaseSuccessfulPopup.SetActive(true);
    }

    private void OnFetchInventoryFailed()
    {
        UserInventoryManager.FetchInventoryFailed -= OnFetchInventoryFailed;
        UserInventoryManager.FetchInventorySucceeded -= OnFetchInventorySucceeded;

        UserInventoryManager.FetchUserInventory();

        _processingOverlay.SetActive(false);
        _purchaseSuccessfulPopup.SetActive(true);
    }

    private void OnPurchaseFailed()
    {
        Debug.Log("[UIIAPController] IAP Purchase Failed");

        IAPController.PurchaseSucceeded -= OnPurchaseSucceeded;
        IAPController.PurchaseFailed -= OnPurchaseFailed;

        StopAllCoroutines();

        _processingOverlay.SetActive(false);
        _purchaseFailedPopup.SetActive(true);
    }

    private IEnumerator PurchaseTimeoutRoutine()
    {
        yield return new WaitForSeconds(60.0f);

        IAPController.PurchaseSucceeded -= OnPurchaseSucceeded;
        IAPController.PurchaseFailed -= OnPurchaseFailed;

        _processingOverlay.SetActive(false);
    }

    private void OnDestroy()
    {
        // The events are static and would otherwise keep calling into a destroyed component.
        IAPController.PurchaseSucceeded -= OnPurchaseSucceeded;
        IAPController.PurchaseFailed -= OnPurchaseFailed;

        UserInventoryManager.FetchInventoryFailed -= OnFetchInventoryFailed;
        UserInventoryManager.FetchInventorySucceeded -= OnFetchInventorySucceeded;
    }
}
