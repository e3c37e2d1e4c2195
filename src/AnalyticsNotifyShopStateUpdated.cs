/*
 * Records shop-opened and shop-closed events as this component is enabled and disabled. Each event
 * is tagged with StoreId from the UIItemShopManager found in the parents during Awake, read again
 * at each event.
 */
using Analytics;
using Analytics.Schemas;
using Lobby;
using UnityEngine;

public class AnalyticsNotifyShopStateUpdated : MonoBehaviour
{
    private UIItemShopManager _shopManager;
    private string _storeId { get { return _shopManager.StoreId; } }

    void Awake()
    {
        _shopManager = GetComponentInParent<UIItemShopManager>();
    }

    void OnEnable()
    {
        AnalyticsManager.RecordEvent(new ShopOpenedEvent(_storeId));
    }

    void OnDisable()
    {
        AnalyticsManager.RecordEvent(new ShopClosedEvent(_storeId));
    }
}
