// Stand-in for the PlayFab SDK's PlayFab.ClientModels: catalog, store, inventory, purchase and receipt models.
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.ClientModels
{
    public class CatalogItemConsumableInfo
    {
        public uint? UsageCount;
        public uint? UsagePeriod;
    }

    /// <summary>
    /// The SDK's class also has BundledResultTables, which is missing here.
    /// </summary>
    public class CatalogItemBundleInfo
    {
        public List<string> BundledItems;
        public Dictionary<string, uint> BundledVirtualCurrencies;
    }

    /// <summary>
    /// The SDK's CatalogItem also has Tags, ItemImageUrl, IsTradable, Container and
    /// RealCurrencyPrices, which this stub lacks.
    /// </summary>
    public class CatalogItem
    {
        public string ItemId;
        public string ItemClass;
        public string CatalogVersion;
        public string DisplayName;
        public string Description;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public string CustomData;
        public CatalogItemConsumableInfo Consumable;
        public CatalogItemBundleInfo Bundle;
        public bool IsStackable;
    }

    public class GetCatalogItemsRequest : PlayFabRequestCommon
    {
        public string CatalogVersion;
    }

    public class GetCatalogItemsResult : PlayFabResultCommon
    {
        public List<CatalogItem> Catalog;
    }

    public class StoreItem
    {
        public string ItemId;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public uint? DisplayPosition;
    }

    public class StoreMarketingModel
    {
        public string DisplayName;
        public string Description;
        public object Metadata;
    }

    public class GetStoreItemsRequest : PlayFabRequestCommon
    {
        public string CatalogVersion;
        public string StoreId;
    }

    public class GetStoreItemsResult : PlayFabResultCommon
    {
        public string CatalogVersion;
        public string StoreId;
        public List<StoreItem> Store;
        public StoreMarketingModel MarketingData;
    }

    public class ItemInstance
    {
        public string ItemId;
        public string ItemInstanceId;
        public string ItemClass;
        public DateTime? PurchaseDate;
        public DateTime? Expiration;
        public int? RemainingUses;
        public int? UsesIncrementedBy;
        public string CatalogVersion;
        public string BundleParent;
        public string DisplayName;
        public string UnitCurrency;
        public uint UnitPrice;
        public List<string> BundleContents;
        public Dictionary<string, string> CustomData;
    }

    public class GetUserInventoryRequest : PlayFabRequestCommon
    {
    }

    public class GetUserInventoryResult : PlayFabResultCommon
    {
        public List<ItemInstance> Inventory;
        public Dictionary<string, int> VirtualCurrency;
    }

    public class PurchaseItemRequest : PlayFabRequestCommon
    {
        public string CatalogVersion;
        public string StoreId;
        public string ItemId;
        public string VirtualCurrency;
        public int Price;
        public string CharacterId;
    }

    public class PurchaseItemResult : PlayFabResultCommon
    {
        public List<ItemInstance> Items;
    }

    public class ValidateGooglePlayPurchaseRequest : PlayFabRequestCommon
    {
        public string ReceiptJson;
        public string Signature;
        public string CurrencyCode;
        public uint? PurchasePrice;
    }

    public class ValidateGooglePlayPurchaseResult : PlayFabResultCommon
    {
    }

    public class ValidateIOSReceiptRequest : PlayFabRequestCommon
    {
        public string ReceiptData;
        public string CurrencyCode;
        public int PurchasePrice;
    }

    public class ValidateIOSReceiptResult : PlayFabResultCommon
    {
    }
}
