namespace ObjectExtensions
{
    public static class InventoryItemExtensions
    {
        /// <summary>
        /// The catalog profile of the item, or null when the catalog has none (bundles are not
        /// looked up here).
        /// </summary>
        public static BaseProfile Profile(this InventoryItem item)
        {
            return ProfileManager.Instance.GetUnknownProfile(item.GameItemId);
        }
    }
}
