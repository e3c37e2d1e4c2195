// Stand-in for PlayFab's servers: the title's catalog, stores, inventory, wallet, receipt validation, statistics and leaderboards.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static partial class PlayFabTitle
    {
        /// <summary>A catalog item by id (null version: the primary catalog), or null.</summary>
        public static CatalogItem FindCatalogItem(string catalogVersion, string itemId)
        {
            List<CatalogItem> catalog;
            Catalogs.TryGetValue(catalogVersion ?? PrimaryCatalogVersion, out catalog);
            return catalog?.FirstOrDefault(i => i.ItemId == itemId);
        }

        /// <summary>Adds an item to the inventory as PlayFab grants it: uses for a consumable, a bundle's currencies and items unpacked.</summary>
        internal static List<ItemInstance> Grant(Account account, CatalogItem item, string unitCurrency, uint unitPrice)
        {
            var granted = new List<ItemInstance>();
            int? uses = item.Consumable?.UsageCount == null ? (int?)null : (int)item.Consumable.UsageCount.Value;
            ItemInstance stack = item.IsStackable && uses != null ? account.Inventory.FirstOrDefault(i => i.ItemId == item.ItemId) : null;
            if (stack != null)
            {
                stack.RemainingUses += uses;
                stack.UsesIncrementedBy = uses;
                granted.Add(stack);
                return granted;
            }
            var instance = new ItemInstance
            {
                ItemId = item.ItemId,
                ItemInstanceId = (0x1D00000000000000UL + ++_lastInstanceNumber).ToString("X16"),
                ItemClass = item.ItemClass,
                CatalogVersion = item.CatalogVersion,
                DisplayName = item.DisplayName,
                PurchaseDate = DateTime.UtcNow,
                Expiration = item.Consumable?.UsagePeriod == null ? (DateTime?)null : DateTime.UtcNow.AddSeconds(item.Consumable.UsagePeriod.Value),
                RemainingUses = uses,
                UnitCurrency = unitCurrency,
                UnitPrice = unitPrice
            };
            account.Inventory.Add(instance);
            granted.Add(instance);
            if (item.Bundle != null)
            {
                if (item.Bundle.BundledVirtualCurrencies != null)
                {
                    foreach (KeyValuePair<string, uint> currency in item.Bundle.BundledVirtualCurrencies)
                    {
                        Credit(account, currency.Key, (int)currency.Value);
                    }
                }
                instance.BundleContents = new List<string>();
                foreach (string bundledId in item.Bundle.BundledItems ?? new List<string>())
                {
                    CatalogItem bundled = FindCatalogItem(item.CatalogVersion, bundledId);
                    if (bundled == null)
                    {
                        continue;
                    }
                    List<ItemInstance> contents = Grant(account, bundled, null, 0);
                    contents[0].BundleParent = contents[0].BundleParent ?? instance.ItemInstanceId;
                    instance.BundleContents.Add(bundledId);
                    granted.AddRange(contents);
                }
            }
            return granted;
        }

        internal static void Credit(Account account, string currency, int amount)
        {
            int balance;
            account.VirtualCurrency.TryGetValue(currency, out balance);
            account.VirtualCurrency[currency] = balance + amount;
        }

        internal static GetCatalogItemsResult GetCatalogItems(GetCatalogItemsRequest request, Account caller)
        {
            List<CatalogItem> catalog;
            Catalogs.TryGetValue(request.CatalogVersion ?? PrimaryCatalogVersion, out catalog);
            return new GetCatalogItemsResult { Catalog = Copy(catalog) ?? new List<CatalogItem>() };
        }

        private static GetStoreItemsResult FindStore(string storeId, string catalogVersion)
        {
            GetStoreItemsResult store;
            if (!Stores.TryGetValue(storeId, out store) || (catalogVersion != null && catalogVersion != store.CatalogVersion))
            {
                throw Error(PlayFabErrorCode.StoreNotFound, "Store not found");
            }
            return store;
        }

        internal static GetStoreItemsResult GetStoreItems(GetStoreItemsRequest request, Account caller)
        {
            Require(!string.IsNullOrEmpty(request.StoreId), "StoreId is required");
            GetStoreItemsResult store = FindStore(request.StoreId, request.CatalogVersion);
            return new GetStoreItemsResult
            {
                StoreId = store.StoreId,
                CatalogVersion = store.CatalogVersion,
                Store = Copy(store.Store),
                MarketingData = Copy(store.MarketingData)
            };
        }

        internal static GetUserInventoryResult GetUserInventory(GetUserInventoryRequest request, Account caller)
        {
            return new GetUserInventoryResult
            {
                Inventory = Copy(caller.Inventory),
                VirtualCurrency = new Dictionary<string, int>(caller.VirtualCurrency)
            };
        }

        /// <summary>The price list an item sells at: the store's when a store is named, else the catalog's.</summary>
        private static Dictionary<string, uint> PricesOf(CatalogItem item, string storeId)
        {
            if (storeId == null)
            {
                return item.VirtualCurrencyPrices ?? new Dictionary<string, uint>();
            }
            StoreItem entry = FindStore(storeId, item.CatalogVersion).Store.FirstOrDefault(s => s.ItemId == item.ItemId);
            if (entry == null)
            {
                throw Error(PlayFabErrorCode.ItemNotFound, "Item not found in the store");
            }
            return entry.VirtualCurrencyPrices ?? new Dictionary<string, uint>();
        }

        /// <summary>Debits the wallet and grants the item, as a purchase in a virtual currency; throws the purchase's errors.</summary>
        private static List<ItemInstance> Purchase(Account account, CatalogItem item, string storeId, string currency, int? expectedPrice)
        {
            uint price;
            if (!StartingBalances.ContainsKey(currency))
            {
                throw Error(PlayFabErrorCode.InvalidVirtualCurrency, "Not a virtual currency of this title: " + currency);
            }
            if (!PricesOf(item, storeId).TryGetValue(currency, out price))
            {
                throw Error(PlayFabErrorCode.WrongVirtualCurrency, "This item is not for sale in " + currency);
            }
            if (expectedPrice != null && expectedPrice.Value != price)
            {
                throw Error(PlayFabErrorCode.WrongPrice, "The price does not match the item's price");
            }
            int balance;
            account.VirtualCurrency.TryGetValue(currency, out balance);
            if (balance < price)
            {
                throw Error(PlayFabErrorCode.InsufficientFunds, "Insufficient funds");
            }
            account.VirtualCurrency[currency] = balance - (int)price;
            return Grant(account, item, currency, price);
        }

        internal static PurchaseItemResult PurchaseItem(PurchaseItemRequest request, Account caller)
        {
            Require(!string.IsNullOrEmpty(request.ItemId) && !string.IsNullOrEmpty(request.VirtualCurrency), "ItemId and VirtualCurrency are required");
            CatalogItem item = FindCatalogItem(request.CatalogVersion, request.ItemId);
            if (item == null)
            {
                throw Error(PlayFabErrorCode.ItemNotFound, "Item not found");
            }
            return new PurchaseItemResult { Items = Copy(Purchase(caller, item, request.StoreId, request.VirtualCurrency, request.Price)) };
        }

        /// <summary>Accepts a receipt the store stand-in issued, once, and grants the catalog item it was issued for.</summary>
        private static void Redeem(Account account, string receipt, string currency, uint price)
        {
            string productId;
            if (receipt == null || !IssuedReceipts.TryGetValue(receipt, out productId))
            {
                throw Error(PlayFabErrorCode.InvalidReceipt, "The store did not issue this receipt");
            }
            if (_usedReceipts.Contains(receipt))
            {
                throw Error(PlayFabErrorCode.ReceiptAlreadyUsed, "This receipt has already been redeemed");
            }
            CatalogItem item = FindCatalogItem(null, productId);
            if (item == null)
            {
                throw Error(PlayFabErrorCode.ItemNotFound, "No catalog item for product " + productId);
            }
            _usedReceipts.Add(receipt);
            Grant(account, item, currency, price);
        }

        internal static ValidateGooglePlayPurchaseResult ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Account caller)
        {
            Require(!string.IsNullOrEmpty(request.ReceiptJson), "ReceiptJson is required");
            Redeem(caller, request.ReceiptJson, request.CurrencyCode, request.PurchasePrice ?? 0);
            return new ValidateGooglePlayPurchaseResult();
        }

        internal static ValidateIOSReceiptResult ValidateIOSReceipt(ValidateIOSReceiptRequest request, Account caller)
        {
            Require(!string.IsNullOrEmpty(request.ReceiptData), "ReceiptData is required");
            Redeem(caller, request.ReceiptData, request.CurrencyCode, (uint)Math.Max(0, request.PurchasePrice));
            return new ValidateIOSReceiptResult();
        }

        // ---- Statistics and leaderboards ----

        private static List<StatisticValue> StatisticValues(Account account, List<string> names)
        {
            return account.Statistics.Where(s => names == null || names.Count == 0 || names.Contains(s.Key))
                .Select(s => new StatisticValue { StatisticName = s.Key, Value = s.Value }).ToList();
        }

        internal static GetPlayerStatisticsResult GetPlayerStatistics(GetPlayerStatisticsRequest request, Account caller)
        {
            return new GetPlayerStatisticsResult { Statistics = StatisticValues(caller, request.StatisticNames) };
        }

        internal static UpdatePlayerStatisticsResult UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Account caller)
        {
            Require(request.Statistics != null && request.Statistics.Count > 0, "Statistics are required");
            Require(request.Statistics.All(s => !string.IsNullOrEmpty(s.StatisticName)), "StatisticName is required");
            // Every client write is accepted and overwrites the stored value, where PlayFab
            // refuses client writes unless the title allows them and combines values by the
            // statistic's aggregation method (last, sum, min or max).
            request.Statistics.ForEach(s => caller.Statistics[s.StatisticName] = s.Value);
            return new UpdatePlayerStatisticsResult();
        }

        /// <summary>Every player holding the statistic (plus the one given, at 0 if they lack it), best first.</summary>
        private static List<PlayerLeaderboardEntry> Ranking(string statisticName, Account include)
        {
            Require(!string.IsNullOrEmpty(statisticName), "StatisticName is required");
            List<PlayerLeaderboardEntry> ranking = Accounts.Values
                .Where(a => a.Statistics.ContainsKey(statisticName) || a == include)
                .Select(a => new PlayerLeaderboardEntry
                {
                    PlayFabId = a.PlayFabId,
                    DisplayName = a.DisplayName,
                    StatValue = a.Statistics.TryGetValue(statisticName, out int value) ? value : 0
                })
                .OrderByDescending(e => e.StatValue).ThenBy(e => e.PlayFabId, StringComparer.Ordinal).ToList();
            for (int i = 0; i < ranking.Count; i++)
            {
                ranking[i].Position = i;
            }
            return ranking;
        }

        internal static GetLeaderboardResult GetLeaderboard(GetLeaderboardRequest request, Account caller)
        {
            int count = Math.Min(100, request.MaxResultsCount ?? 10);
            return new GetLeaderboardResult
            {
                Leaderboard = Ranking(request.StatisticName, null).Skip(Math.Max(0, request.StartPosition)).Take(count).ToList()
            };
        }

        internal static GetLeaderboardAroundPlayerResult GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Account caller)
        {
            Account target = Target(request.PlayFabId, caller);
            int count = Math.Min(100, request.MaxResultsCount ?? 10);
            List<PlayerLeaderboardEntry> ranking = Ranking(request.StatisticName, target);
            int index = ranking.FindIndex(e => e.PlayFabId == target.PlayFabId);
            int start = Math.Max(0, Math.Min(index - count / 2, ranking.Count - count));
            return new GetLeaderboardAroundPlayerResult { Leaderboard = ranking.Skip(start).Take(count).ToList() };
        }
    }
}
