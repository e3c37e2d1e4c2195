/*
 * Shared static array of shop identifiers, holding a single entry.
 */
using UnityEngine;

namespace Constants {
    public static class ItemShopConstants {
        public static readonly string[] ShopIds = { "ItemShop" };
    }
}
