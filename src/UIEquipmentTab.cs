/// <summary>
/// The tabs of the equipment menu.
/// </summary>
public enum UIEquipmentTab
{
    Inventory,
    ItemShop
}
