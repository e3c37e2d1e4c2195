/*
 * Records an inventory-opened event each time this component is enabled, and an inventory-closed
 * event carrying EquipmentManager.CurrentLoadout each time it is disabled.
 */
using Analytics;
using Analytics.Schemas;
using UnityEngine;

public class AnalyticsNotifyInventoryStateUpdated : MonoBehaviour
{
    void OnEnable()
    {
        AnalyticsManager.RecordEvent(new InventoryOpenedEvent());
    }

    void OnDisable()
    {
        AnalyticsManager.RecordEvent(new InventoryClosedEvent(EquipmentManager.CurrentLoadout));
    }
}
