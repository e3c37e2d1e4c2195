using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Chimera.Core;
using Chimera.Core.Serialization;
using Chimera.Core.Store;
using UnityEngine;

namespace Chimera.Unity.Store
{
    /// <summary>
    /// KoPurchaseManager manages all aspects of making a purchase. This includes managing/giving rewards.
    /// This class can be subclassed to allow for different game-specific reward/purchase structures. You can
    /// reimplement in order to:
    /// - Give rewards
    /// - Determine what items are currently offered (e.g. limit the number per day)
    /// - Determine how much an item costs (e.g. sales/offers)
    /// </summary>
    [ImportPermissions(ImportFlags.USE_ATTRIBUTES, typeof(KoSaveSystem))]
    public abstract class KoPurchaseManager : KoBehaviourSingletonModule<KoPurchaseManager>, IEventListener, ISavableSystem, ILoadableModuleWithSettings
    {
        [EnumMask]
        public PurchaseCompleteSaveMode purchaseCompleteSaveMode = PurchaseCompleteSaveMode.SaveOnSuccessful | PurchaseCompleteSaveMode.ForceSaveCloudForIAPs;
        public string purchaseItemStaticPath = "StaticData/PurchaseItems";

        [Header("IAP")]
        public bool acknowledgeIAPsOnSave = true;
        /// <summary>
        /// Read only in Initialize. Changing it later has no effect until Initialize runs again.
        /// </summary>
        public bool restoreOnStart = true;

        [Header("General")]
        public bool automaticallyClaimRepeatables = false;

        public KoInventory purchaseInventory = new KoInventory(nameof(KoPurchaseManager));

        public bool IsRestoringPurchases { get; private set; } = false;

        public bool IsPurchaseInProgress { get; protected set; }

        protected Dictionary<string, KoPurchaseItem> purchaseItems;

        /// <summary>
        /// Derived data, never saved. It is rebuilt from purchaseItemContexts.
        /// </summary>
        private Dictionary<HashedString, int> purchasedTags = new Dictionary<HashedString, int>();
        private Dictionary<HashedString, KoPurchaseItemContext> purchaseItemContexts = new Dictionary<HashedString, KoPurchaseItemContext>();
        /// <summary>
        /// Ordered, and entries can be removed from the middle. GetItemForIAPID lets the last match
        /// win.
        /// </summary>
        private LinkedList<PendingIAPRestore> pendingIAPRestores = new LinkedList<PendingIAPRestore>();

        /// <summary>
        /// Override with a finite value in seconds of scaled time to let WaitForPurchase fail with
        /// 2002.
        /// </summary>
        public virtual float PurchaseTimeout { get { return float.MaxValue; } }

        /// <summary>
        /// Reference to the secure local wallet.
        /// </summary>
        /// <value>The secure local wallet.</value>
        public abstract IWallet<HashedString> SecureWallet { get; }
        public virtual IIAPStore iapStore { get; set; }
        /// <summary>
        /// An optional source that is queried when 'RestorePurchasesFromInventory' is called.
        /// </summary>
        /// <value>The purchase restore source.</value>
        public virtual IPurchaseRestoreSource purchaseRestoreSource { get; set; }

        protected KoPurchaseManager() { }

        protected override void OnDestroy()
        {
            // Unsubscribes from whichever store is assigned now. A store assigned after Initialize
            // was never subscribed.
            if (iapStore != null)
            {
                iapStore.onProductPurchaseCompleted -= this.IAPPurchaseCompleted;
            }
            base.OnDestroy();
        }


        /// <summary>
        /// Progress of the single IAP that WaitForPurchase is waiting on.
        /// </summary>
        protected struct IAPPurchaseRequest
        {
            public string iapMasterID;
            public KoPurchaseResult result;
            public bool isComplete;
        }

        /// <summary>
        /// Persisted through Save and Load, so keep both fields serializable.
        /// </summary>
        protected struct PendingIAPRestore
        {
            public string iapMasterID;
            public string preferredPurchaseItemID;
        }

        private const string SAVE_KEY_PURCHASE_ITEM_CONTEXTS = "KoPurchaseManager:purchaseItemContexts";
        private const string SAKE_KEY_PENDING_IAPS = "KoPurchaseManager:pendingIAPs";

        /// <summary>
        /// Event fired at the beginning of the purchase (e.g. button press start)
        /// Params:  0 => Reference to the item being purchased
        ///          1 => Reference to the KoPurchaseInit instance passed on to the purchase process
        /// </summary>
        public const string START_PURCHASE = "STARTPURCHASE";
        /// <summary>
        /// Event fired when a successful purchase is made. 
        /// Params: 0 => reference to the item being purchase
        ///         1 => reference to the results of the purchase
        ///         2 => the amount of the item being purchased (the quantity)
        ///         3 => the KoPurchaseInit instance passed on to the purchase process
        /// </summary>
        public const string COMPLETED_PURCHASE = "COMPLETEDPURCHASE";

        /// <summary>
        /// Event fired when a user has claimed a reward after having completed a purchase on the game shop.
        /// Params:  0 => Reference to the IRepeatableReward instance being claimed
        /// </summary>
        public const string REPEATABLE_REWARD_CLAIMED = "REPEATABLE_REWARD_CLAIMED";

        [ObsoleteInSdkVersion("2.5.0")]
        public delegate void PurchaseCompleteCallback(KoPurchaseItem item, KoPurchaseResult result, double scalar);

        public delegate void PurchaseCompleteCallbackWithInit(KoPurchaseInit purchaseInit, KoPurchaseResult purchaseResult);

        protected void OnEditorAwake()
        {
            Initialize();
        }

        public bool blockNewModulesUntilDone { get { return true; } }
        public bool waitForNoModulesBeforeStarting { get { return true; } }

        public override System.Collections.IEnumerator LoadModule(LoadModuleContext context)
        {
            // Initialize must come before Load: the tag rebuild in Load resolves items through
            // purchaseItems and counts nothing while it is empty.
            Initialize();
            if (KoSaveSystem.exists)
            {
                KoSaveSystem.instance.RegisterSystem(this);
                Load(KoSaveSystem.instance.lastLoadingContext);
            }

            context.isSuccessful = true;

            yield break;
        }

        public override int loadPriority { get { return 1000; } }

        /// <summary>
        /// Clears only the per-item contexts. Pending IAP restores and tag counts keep their values
        /// until the next Load or rebuild.
        /// </summary>
        public virtual void ResetData()
        {
            this.purchaseItemContexts.Clear();
        }

        public virtual void Save(KoSavingContext context)
        {
            context.SaveObject(SAVE_KEY_PURCHASE_ITEM_CONTEXTS, purchaseItemContexts);
            // The linked list is saved as a List, keeping its order. Load rebuilds it in the same
            // order.
            context.SaveObject(SAKE_KEY_PENDING_IAPS, new List<PendingIAPRestore>(pendingIAPRestores));
        }

        public virtual void Load(KoLoadingContext context)
        {
            // A missing key loads empty collections, and both fields are replaced with new
            // instances.
            purchaseItemContexts = context.LoadObject(SAVE_KEY_PURCHASE_ITEM_CONTEXTS, new Dictionary<HashedString, KoPurchaseItemContext>());
            pendingIAPRestores = new LinkedList<PendingIAPRestore>(context.LoadObject(SAKE_KEY_PENDING_IAPS, new List<PendingIAPRestore>()));

            ReconstructPurchasedTagList();
        }

        // USEFUL API CALLS //
        /// <summary>
        /// Returns the number of times a specified tag has been purchased by the user.
        /// </summary>
        /// <returns>The times item has been purchased.</returns>
        /// <param name="item">Item.</param>
        public int GetTimesTagHasBeenPurchased(string purchaseTag)
        {
            int result = 0;

            if (purchasedTags != null)
            {
                // A null tag is looked up as the empty string, so it returns 0 instead of
                // throwing.
                purchasedTags.TryGetValue(purchaseTag ?? string.Empty, out result);
            }

            return result;
        }

        /// <summary>
        /// Find an item based on its ID
        /// </summary>
        /// <param name="purchaseItemID"></param>
        /// <returns></returns>
        public virtual KoPurchaseItem GetPurchaseItem(string purchaseItemID)
        {
            KoPurchaseItem result = null;

            if (purchaseItems != null)
            {
                // Dictionary lookups throw on a null key, so a null ID is looked up as the empty
                // string and returns null.
                purchaseItems.TryGetValue(purchaseItemID ?? string.Empty, out result);
            }
            return result;
        }

        /// <summary>
        /// Determines what is offered to a player at any given time
        /// </summary>
        /// <param name="shopItemID">The unique ID of the shop item (not the purchase item)</param>
        /// <param name="variantID">ID of the shop item variant (not the purchase item variant)</param>
        /// <returns>The shop item data.</returns>
        public virtual IShopItem GetShopItemData(string shopItemID, string variantID = null)
        {
            KoLogger.LogError("Store", $"{nameof(GetShopItemData)} has not been overloaded and will always return null");
            return null;
        }

        /// <summary>
        /// Get an purchase item for a specific IAP master ID.
        /// </summary>
        /// <param name="iapMasterID"></param>
        /// <returns></returns>
        public virtual KoPurchaseItem GetItemForIAPID(string iapMasterID)
        {
            KoPurchaseItem result = null;

            for (var node = pendingIAPRestores.First; node != null; node = node.Next)
            {
                var pendingRestore = node.Value;
                // There is no break, so the last matching pending entry wins. A later entry whose
                // item ID is not in purchaseItems resets result to null, and the fallback scan
                // then decides.
                if (pendingRestore.iapMasterID == iapMasterID)
                {
                    purchaseItems.TryGetValue(pendingRestore.preferredPurchaseItemID, out result);
                }
            }

            if (result == null)
            {
                // Takes the first item in dictionary enumeration order whose unmodified cost
                // carries this IAP ID. Requires Initialize to have loaded purchaseItems.
                foreach (KoPurchaseItem item in purchaseItems.Values)
                {
                    if (item.UnmodifiedCost.iapID == iapMasterID)
                    {
                        result = item;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Attempts to process the provided reward and triggers the reward grants.
        /// </summary>
        /// <returns><c>true</c>, if item was given, <c>false</c> otherwise.</returns>
        /// <param name="item">Item.</param>
        public virtual bool GiveItem(KoPurchaseItem item)
        {
            bool result = false;

            if (item != null)
            {
                switch (item.RewardBehaviour)
                {
                    case KoPurchaseRewardBehaviour.Immediate:
                        if (KoRewardManager.exists)
                        {
                            result = true;
                            // A null Rewards list awards nothing but still returns true.
                            for (int i = 0; item.Rewards != null && i < item.Rewards.Count; i++)
                            {
                                var reward = item.Rewards[i];
                                reward.SetMetaData("reason", "Purchase");
                                KoRewardManager.instance.Award(reward);
                            }
                        }
                        else
                        {
                            KoLogger.LogError("Store", $"[KoPurchaseManager] {nameof(GiveItem)}: The reward behaviour is set to `{item.RewardBehaviour}` but KoRewardManager is not in the scene");
                        }
                        break;
                    // The reward is queued as a repeatable in purchaseInventory instead of
                    // awarded, and the method still returns false.
                    case KoPurchaseRewardBehaviour.ClaimOnDate:
                        var repeatableReward = new RepeatableRewardByDate(item);
                        purchaseInventory.AddItem(repeatableReward);
                        break;
                    default:
                        KoLogger.LogError("Store", $"[KoPurchaseManager] {nameof(GiveItem)}: Unknown purchase reward behaviour `{item.RewardBehaviour}`");
                        break;
                }

                // The context is updated for every non-null item, whether or not a reward was
                // awarded or the behaviour was known.
                var itemContext = GetPurchaseItemContext(item);
                if (itemContext != null)
                {
                    // Math.Max keeps the count at least 1. A negative stored value, or
                    // int.MaxValue wrapping on +1, becomes 1.
                    itemContext.timesPurchased = Math.Max(1, itemContext.timesPurchased + 1);
                    itemContext.timesInteracted++;
                    itemContext.lastTimePurchased = itemContext.lastTimeInteracted = DateTime.Now;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the purchase item context. One is automatically created if no valid instance exists for the specified item ID.
        /// </summary>
        /// <param name="purchaseItem">Purchase item.</param>
        /// <returns>The purchase item context.</returns>
        public KoPurchaseItemContext GetPurchaseItemContext(KoPurchaseItem purchaseItem)
        {
            KoPurchaseItemContext result = null;

            if (purchaseItem != null)
            {
                if (!purchaseItemContexts.TryGetValue(purchaseItem.ID, out result))
                {
                    result = new KoPurchaseItemContext(purchaseItem.ID);
                    purchaseItemContexts.Add(purchaseItem.ID, result);
                }
            }

            return result;
        }

        /// <summary>
        /// Deducts the given currency from the player balance. Note: This function does not do any kind of checking. If you attempt
        /// to take more currency from the player wallet than they have, their balance WILL dip below zero.
        /// </summary>
        /// <param name="currency">Currency.</param>
        public virtual void DeductCurrency(Cost cost)
        {
            if (cost != null)
            {
                foreach (var pair in cost.Currencies)
                    SecureWallet.ImposeAddNegativeCurrency(pair.Key, -pair.Value);
            }
        }

        /// <summary>
        /// Gets the relative cost of the item when a 'scalar' is applied, this is useful to get data for a view, when scaling
        /// 'itemAmount' would not be applicable.
        /// </summary>
        /// <returns>The relative item cost.</returns>
        /// <param name="item">Item.</param>
        /// <param name="scalar">Scalar.</param>
        public virtual Cost GetCostAfterModifiers(KoPurchaseItem purchaseItem, double scalar = 1.0)
        {
            // A null item yields an empty Cost rather than null.
            return purchaseItem != null ? purchaseItem.UnmodifiedCost * scalar : new Cost();
        }

        /// <summary>
        /// Returns whether or not the provided cost can be purchased. This uses currency, if any, and whether or not the player has a valid
        /// IAP item if a valid IAP bundle is provided.
        /// </summary>
        /// <returns><c>true</c>, if purchase was caned, <c>false</c> otherwise.</returns>
        /// <param name="cost">Cost.</param>
        public virtual bool CanPurchase(Cost cost)
        {
            bool result = false;

            // Expects a non-null cost; kind is read without a check, unlike HasEnoughCurrency.
            switch (cost.kind)
            {
                case Cost.Kind.Free:
                    result = true;
                    break;
                case Cost.Kind.Currency:
                    result = HasEnoughCurrency(cost);
                    break;
                case Cost.Kind.InAppPurchase:
                    // An IAP counts as purchasable only when the store is initialized and reports
                    // a non-empty price for the ID.
                    result = iapStore != null && iapStore.isInitialized && !string.IsNullOrEmpty(iapStore.GetProductCost(cost.iapID));
                    break;
                case Cost.Kind.Advert:
                    result = false;
                    KoLogger.LogError("Store", $"[KoPurchaseManager] Ad cost type is currently not supported");
                    break;
                default:
                    result = false;
                    KoLogger.LogError("Store", $"[KoPurchaseManager] Unknown cost kind: {cost.kind}");
                    break;
            }

            return result;
        }

        public virtual bool CanPurchase(KoPurchaseItem item)
        {
            // A null item, or one without a cost, counts as purchasable.
            bool result = true;

            if (item != null && item.UnmodifiedCost != null)
            {
                result = CanPurchase(item.UnmodifiedCost);
            }

            return result;
        }

        /// <summary>
        /// Determines if the player has enough currency in their inventory to match the provided bundle's cost.
        /// </summary>
        /// <returns><c>true</c>, if enough currency was purchased, <c>false</c> otherwise.</returns>
        /// <param name="cost">Cost.</param>
        public virtual bool HasEnoughCurrency(Cost cost)
        {
            bool result = false;
            if (cost != null)
            {
                result = true;
                if (cost.Currencies != null)
                {
                    foreach (var pair in cost.Currencies)
                    {
                        // After the first currency falls short, the result stays false and the
                        // remaining entries skip the wallet lookup. A cost with no currencies
                        // passes.
                        if (result == true)
                            result = SecureWallet[pair.Key] >= pair.Value;
                    }
                }
            }
            else
            {
                Debug.LogError("[PurchaseManager] HasEnoughCurrency: provided cost is null");
            }

            return result;
        }

        /// <summary>
        /// Determines whether or not the player can afford the provided purchase item.
        /// </summary>
        /// <returns><c>true</c>, if enough currency was purchased, <c>false</c> otherwise.</returns>
        /// <param name="item">Item.</param>
        public virtual bool HasEnoughCurrency(KoPurchaseItem item)
        {
            // A null item, or one without a cost, counts as affordable.
            bool result = true;

            if (item != null && item.UnmodifiedCost != null)
            {
                result = HasEnoughCurrency(item.UnmodifiedCost);
            }

            return result;
        }

        /// <summary>
        /// Purchases the specified purchase item. Only uses the 'itemAmount' and 'cost' properties of the item. This
        /// function will call the providedCallback when the purchase is complete itemAmount the spend has
        /// been deducted (assuming success) and rewards given.
        /// </summary>
        /// <param name="item">Item.</param>
        /// <param name="scalar">Scalar.</param>
        [ObsoleteInSdkVersion("2.5.0")]
        public virtual void PurchaseItem(KoPurchaseItem item, PurchaseCompleteCallback callback, double scalar = 1.0)
        {
            // purchaseReason is left at its default.
            var purchaseInit = new KoPurchaseInit()
            {
                costScalar = scalar,
                purchaseItem = item,
                purchaseOrigin = null
            };

            // The wrapper lambda is never null, so a null callback through this overload still
            // runs the purchase instead of taking the "callback is null" path.
            PurchaseItem(purchaseInit, (init, result) =>
            {
                if (callback != null)
                    callback(init.purchaseItem, result, init.costScalar);
            });
        }

        /// <summary>
        /// Purchases the specified purchase item. This function will call the providedCallback 
        /// when the purchase is complete itemAmount the spend has been deducted (assuming success) and rewards given.
        /// This is a replacement function for the PurchaseItem that doesn't have the 'KoPurchaseInit' parameter.
        /// </summary>
        /// <param name="interactionContext">Init.</param>
        /// <param name="callback">Callback.</param>
        public virtual void PurchaseItem(KoPurchaseInit purchaseInit, PurchaseCompleteCallbackWithInit callback)
        {
            var scalar = purchaseInit.costScalar;
            var item = purchaseInit.purchaseItem;
            var result = new KoPurchaseResult
            {
                resultCode = 0
            };

            // Fired before any validation, even for a null item or callback. Every path below
            // still dispatches COMPLETED_PURCHASE.
            KoEvents.DispatchEvent(START_PURCHASE, item, purchaseInit);

            if (callback != null)
            {
                if (item != null)
                {
                    var adjustedPurchaseCost = GetCostAfterModifiers(item, scalar);

                    // We're about to start this, don't start it twice.
                    if (result.isSuccessful == true && IsPurchaseInProgress == true)
                    {
                        result.resultCode = 1002;
                    }

                    if (result.isSuccessful == true && (item.RewardBehaviour == KoPurchaseRewardBehaviour.Unassigned || !Enum.IsDefined(typeof(KoPurchaseRewardBehaviour), item.RewardBehaviour)))
                    {
                        result.resultCode = 1004;
                    }

                    if (result.isSuccessful == true && HasEnoughCurrency(adjustedPurchaseCost) == false)
                    {
                        result.resultCode = 1001;
                    }
                    else
                    {
                        // Reached whenever this check did not flag missing currency, including
                        // when an earlier check already failed.
                        result.currencySpent = adjustedPurchaseCost;
                    }

                    if (result.isSuccessful == true)
                    {
                        StartCoroutine(WaitForPurchase(purchaseInit, callback, result));
                    }
                    else
                    {
                        if (callback != null)
                        {
                            KoLogger.LogError($"[PurchaseManager] {nameof(PurchaseItem)}: one or more errors occured during preprocessing. Failed purchase with error `{PurchaseResultConstants.GetResultCodeName(result.resultCode)}`");
                            callback(purchaseInit, result);
                            // This dispatch sends three parameters, while WaitForPurchase also
                            // passes the KoPurchaseInit as a fourth. Listeners must not assume
                            // index 3 is present.
                            KoEvents.DispatchEvent(COMPLETED_PURCHASE, item, result, scalar);
                        }
                    }
                }
                else
                {
                    KoLogger.LogError($"[PurchaseManager] {nameof(PurchaseItem)}: The provided item is null");

                    result.resultCode = 1003;
                    callback(purchaseInit, result);

                    KoEvents.DispatchEvent(COMPLETED_PURCHASE, item, result, scalar);
                }
            }
            else
            {
                KoLogger.LogError($"[PurchaseManager] {nameof(PurchaseItem)}: The callback is null");
                KoEvents.DispatchEvent(COMPLETED_PURCHASE, item, result, scalar);
            }
        }

        /// <summary>
        /// Returns whether a purchase can be restored for a given IAP master ID.
        /// </summary>
        /// <returns><c>true</c>, if restore item with IAP master I was canned, <c>false</c> otherwise.</returns>
        /// <param name="masterID">Master I.</param>
        public virtual bool CanRestoreItemWithMasterID(string masterID)
        {
            bool result = false;
            if (iapStore != null && iapStore.isInitialized)
            {
                // Store IDs are mapped to the unmodified master ID before the item lookup. An
                // unknown ID gives false.
                var unmodifiedID = iapStore.GetUnmodifiedMasterID(masterID);
                if (!string.IsNullOrEmpty(unmodifiedID))
                {
                    var item = GetItemForIAPID(unmodifiedID);
                    if (item != null)
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        public IEnumerator RestorePurchasesFromInventory()
        {
            if (purchaseRestoreSource != null)
            {
                IsRestoringPurchases = true;

                KoLogger.Log("Store", $"[KoPurchaseManager] {nameof(RestorePurchasesFromInventory)}: Waiting to restore purchases");

                // There is no timeout: this waits until both the restore source and the store
                // report initialized.
                yield return new WaitUntil(() => purchaseRestoreSource.IsInitialized && iapStore != null && iapStore.isInitialized);

                KoLogger.Log("Store", $"[KoPurchaseManager] {nameof(RestorePurchasesFromInventory)}: Requesting unused purchase items");

                // IsRestoringPurchases is cleared only inside this callback. If the source never
                // calls back, a running IAP purchase keeps waiting until PurchaseTimeout.
                yield return StartCoroutine(purchaseRestoreSource.GetUnusedPurchaseItems(delegate (IList<string> newItemIDs)
                 {
                     ProductsRestoredByMasterID(newItemIDs);
                     this.IsRestoringPurchases = false;
                 }));
            }
            else
            {
                KoLogger.LogWarning("Store", $"[KoPurchaseManager] {nameof(RestorePurchasesFromInventory)}: No PurchaseInventory exists");
            }
        }

        /// <summary>
        /// Initializes all properties and fields as well as registers event listeners.
        /// </summary>
        protected virtual void Initialize()
        {
            if (iapStore != null)
            {
                iapStore.onProductPurchaseCompleted += this.IAPPurchaseCompleted;
            }

            if (!string.IsNullOrEmpty(purchaseItemStaticPath))
            {
                // ToDictionary throws on duplicate or null item IDs. With an empty path,
                // purchaseItems keeps its previous value.
                purchaseItems = KoAssetLoader.LoadJsonData<List<KoPurchaseItem>>(purchaseItemStaticPath).ToDictionary(data => data.ID);
            }

            // Ties IAP acknowledgement to a successful save, not to the grant itself.
            KoEvents.RegisterEventListener("gameSavedSuccessfully", this, OnGameSaved);
            KoEvents.RegisterEventListener(COMPLETED_PURCHASE, this, OnCompletedPurchase);

            if (restoreOnStart)
            {
                KoEvents.RegisterEventListener("loader|LOADING_COMPLETE", this, delegate () { this.StartCoroutine(RestorePurchasesFromInventory()); });
            }

            ReconstructPurchasedTagList();
        }

        /// <summary>
        /// This method should call the required IAP processes for the platform.
        /// Once the purchase is completed, one can call ProductsRestoredByMasterIDs
        /// </summary>
        /// <param name="iapID"></param>
        protected virtual void BeginIAP(string iapID, KoPurchaseInit purchaseInit)
        {
            // Replaces the shared request. This relies on IsPurchaseInProgress to keep a second
            // IAP from starting meanwhile.
            iapPurchaseRequest = new IAPPurchaseRequest();
            iapPurchaseRequest.iapMasterID = iapID;

            if (iapStore != null)
            {
                KoLogger.Log("Store", $"[KoPurchaseManager] {nameof(BeginIAP)}: Using IIAPStore \"{iapStore.GetType().Name}\"");

                if (iapStore.isInitialized)
                {
                    var context = new KoRevenuePurchaseContext(iapID, purchaseInit.purchaseOrigin, purchaseInit.purchaseReason);
                    // The pending restore is recorded only once the store finalizes the product
                    // ID. The preferred item ID lets GetItemForIAPID pick this item when several
                    // items share one IAP ID.
                    context.onInAppPurchaseIDFinalized += delegate (KoRevenueEvent revenueEvent)
                    {
                        pendingIAPRestores.AddLast(new PendingIAPRestore()
                        {
                            iapMasterID = revenueEvent.unmodifiedProductMasterID,
                            preferredPurchaseItemID = purchaseInit.purchaseItem.ID
                        });

                        // Registered inside the finalize handler, so a failed purchase drops its
                        // pending entry only if the ID was finalized first. The removal drops the
                        // first entry with that master ID.
                        context.onInAppPurchaseCompleted += delegate (KoRevenueEvent _, KoPurchaseResult purchaseResult)
                        {
                            if (!purchaseResult.isSuccessful)
                            {
                                RemovePendingRevenueTransaction(revenueEvent.unmodifiedProductMasterID);
                            }
                        };
                    };

                    iapStore.StartPurchase(context);
                }
                else
                {
                    iapPurchaseRequest.isComplete = true;
                    iapPurchaseRequest.result.resultCode = 2001;

                    KoLogger.LogError("Store", $"[KoPurchaseManager] {nameof(BeginIAP)}: The IIAPStore has not initialized yet");
                }
            }
            else
            {
                iapPurchaseRequest.isComplete = true;
                iapPurchaseRequest.result.resultCode = 1101;

                KoLogger.LogError("Store", $"[KoPurchaseManager] {nameof(BeginIAP)}: There is no IIAPStore to process the real-money transaction");
            }
        }

        /// <summary>
        /// Waits the for purchase.
        /// </summary>
        /// <param name="item">Item.</param>
        /// <param name="scalar">Scalar.</param>
        /// <param name="callback">Callback.</param>
        protected virtual IEnumerator WaitForPurchase(KoPurchaseInit purchaseInit, PurchaseCompleteCallbackWithInit callback, KoPurchaseResult result)
        {
            var scalar = purchaseInit.costScalar;
            var item = purchaseInit.purchaseItem;

            // StartCoroutine runs this up to the first yield before PurchaseItem returns, so a
            // second PurchaseItem call in the same frame already sees the flag and fails with
            // 1002. Currency purchases never yield and finish within that call.
            IsPurchaseInProgress = true;

            // A non-empty iapID sends the item down the IAP path whatever its cost kind is.
            if (!string.IsNullOrEmpty(item.UnmodifiedCost.iapID))
            {
                BeginIAP(item.UnmodifiedCost.iapID, purchaseInit);

                float timeWaited = 0.0f;
                // The loop ends once the request is complete and no restore is running, or as soon
                // as the request's result fails. The IAP result is read from the shared
                // iapPurchaseRequest, not from the result passed in.
                while ((iapPurchaseRequest.isComplete == false || this.IsRestoringPurchases == true) && iapPurchaseRequest.result.isSuccessful == true)
                {
                    yield return new WaitForFixedUpdate();

                    // Counts scaled game time after each fixed update. With the default
                    // PurchaseTimeout of float.MaxValue, the 2002 timeout is effectively never
                    // reached.
                    timeWaited += Time.deltaTime;
                    if (timeWaited > PurchaseTimeout)
                    {
                        iapPurchaseRequest.result.resultCode = 2002;
                        break;
                    }
                }

                // The IAP result replaces the preprocessing result, so currencySpent is not
                // carried over, and no currency is ever deducted on the IAP path.
                result = iapPurchaseRequest.result;

                if (iapPurchaseRequest.result.isSuccessful == false)
                {
                    // Just fail here.
                }
                else if (purchaseRestoreSource == null)
                {
                    KoLogger.LogWarning("Store", $"[KoPurchaseManager] IAP completely successfully, however no PurchaseInventory exists. Giving the item directly (unsecure)");
                    GiveItem(item);
                }
            }
            else if (item.UnmodifiedCost.kind == Cost.Kind.Advert)
            {
                result.resultCode = 1104;
            }
            else
            {
                if (result.isSuccessful == true)
                {
                    // Deducts the cost checked during preprocessing without checking the balance
                    // again.
                    DeductCurrency(result.currencySpent);
                    GiveItem(item);
                }
            }

            callback(purchaseInit, result);
            KoEvents.DispatchEvent(COMPLETED_PURCHASE, item, result, scalar, purchaseInit);

            // Cleared only after the callback and COMPLETED_PURCHASE, so a purchase started from
            // inside the callback is rejected with 1002.
            IsPurchaseInProgress = false;
        }

        /// <summary>
        /// Process IAPs returned from a system
        /// </summary>
        /// <param name="iapStoreIDs"></param>
        protected void ProductsRestoredByMasterID(IList<string> iapStoreIDs)
        {
            if (iapStoreIDs != null)
            {
                for (int i = 0; i < iapStoreIDs.Count; i++)
                {
                    var masterID = iapStoreIDs[i];
                    if (!string.IsNullOrEmpty(masterID))
                    {
                        var item = GetItemForIAPID(masterID);
                        // The item is looked up before its pending entry is removed, so the
                        // preferred item recorded by BeginIAP still decides the grant. The entry
                        // is removed even when no item matches.
                        RemovePendingRevenueTransaction(masterID);

                        if (item != null)
                        {
                            KoLogger.Log("Store", $"[KoPurchaseManager] Adding IAP \"{masterID}\" (item \"{item.ID}\") to the inventory");
                            GiveItem(item);
                        }
                        else
                        {
                            KoLogger.LogError("Store", $"[KoPurchaseManager] Unable to add IAP \"{masterID}\" to the inventory because no matching item was found");
                        }
                    }
                    else
                    {
                        KoLogger.LogError("Store", $"[KoPurchaseManager] Unable to add IAP \"{iapStoreIDs[i]}\" because no master ID was found for it");
                    }
                }
            }

            // Tag counts are recomputed only here, in Load and in Initialize. GiveItem alone does
            // not update them.
            ReconstructPurchasedTagList();
        }

        protected void ReconstructPurchasedTagList()
        {
            // Sums timesPurchased per tag across all contexts. Example: item A tags [x] bought 2
            // times, item B tags [x, y] bought 3 times gives x = 5, y = 3. Contexts whose item is
            // no longer in purchaseItems are skipped, and a tag listed twice on one item counts
            // twice.
            purchasedTags.Clear();
            foreach (var context in this.purchaseItemContexts.Values)
            {
                KoPurchaseItem item = GetPurchaseItem(context.purchaseItemID);
                if (context.timesPurchased > 0 && item != null && item.Tags != null)
                {
                    item.Tags.ForEach((string tag) =>
                    {
                        int value = 0;
                        purchasedTags.TryGetValue(tag, out value);
                        purchasedTags[tag] = value = value + context.timesPurchased;
                    });
                }
            }
        }

        protected void RemovePendingRevenueTransaction(string unmodifiedMasterID)
        {
            LinkedListNode<PendingIAPRestore> node;
            for (node = pendingIAPRestores.First; node != null; node = node.Next)
            {
                var unfulfilledTransaction = node.Value;
                if (unfulfilledTransaction.iapMasterID == unmodifiedMasterID)
                {
                    pendingIAPRestores.Remove(node);
                    break;
                }
            }
        }

        /// <summary>
        /// Request for handling an IAP purchase. Only Non-Null if the item to purchase is an IAP.
        /// </summary>
        /// <value>The iap purchase request.</value>
        protected IAPPurchaseRequest iapPurchaseRequest;

        /// <summary>
        /// This function should be called by the IAP system once a purchase is completed and validated.
        /// It handles taking free previously purchased items added to the queue and then at the end tries to
        /// release what we just purchased
        /// </summary>
        /// <param name="iapStoreID">IapStoreID.</param>
        protected virtual void IAPPurchaseCompleted(string iapMasterID, KoPurchaseResult result)
        {
            iapPurchaseRequest.iapMasterID = iapMasterID;
            iapPurchaseRequest.result = result;
            iapPurchaseRequest.isComplete = true;

            // Starting the restore here sets IsRestoringPurchases before the coroutine's first
            // yield, so WaitForPurchase, already seeing isComplete, keeps waiting until the
            // restore callback has granted the item. The restore also starts when the result
            // failed.
            if (purchaseRestoreSource != null)
            {
                StartCoroutine(RestorePurchasesFromInventory());
            }

            if (!result.isSuccessful)
            {
                Debug.LogFormat("Could not purchase item \"{0}\", with error \"{1}\"", iapMasterID, PurchaseResultConstants.GetResultCodeName(result.resultCode));
            }
        }

        protected virtual void OnGameSaved()
        {
            if (acknowledgeIAPsOnSave && iapStore != null)
            {
                var amount = iapStore.AcknowledgePurchases();
                if (amount > 0)
                {
                    KoLogger.Log("Store", $"[KoPurchaseManager] Acknowledged {amount} IAPs");
                }
            }
        }

        protected virtual void OnCompletedPurchase(EventParamsInfo epi)
        {
            var item = epi.GetParameter<KoPurchaseItem>(0, null);
            var result = epi.GetParameter<KoPurchaseResult>(1);
            var isForIAP = !String.IsNullOrEmpty(item?.UnmodifiedCost.iapID);

            // Runs on every completed purchase, failed ones included, and claims all repeatables
            // claimable now, not only those from this item.
            if (automaticallyClaimRepeatables && KoRewardManager.exists)
            {
                var repeatables = purchaseInventory.GetItemsOfType<IRepeatableReward>(new KoRepeatableRewardClaimableRestriction(true));
                for (int i = 0; i < repeatables.Count; i++)
                {
                    var repeatable = repeatables[i];
                    if (repeatable != null && repeatable.IsClaimableNow())
                    {
                        foreach (var reward in repeatable.Claim())
                        {
                            reward.SetMetaData("reason", "Purchase");
                            KoRewardManager.instance.Award(reward);
                        }

                        KoEvents.DispatchEvent(REPEATABLE_REWARD_CLAIMED, repeatable);
                        KoLogger.Debug("Store", $"Claimed repeatable reward. ID `{repeatable.id}`, uses remaining {repeatable.usesRemaining}");

                        if (repeatable.isExpired)
                        {
                            purchaseInventory.RemoveItem(repeatable);
                        }
                    }
                }
            }

            if (KoSaveSystem.exists)
            {
                // Default mode example: a successful IAP purchase saves and forces the cloud save;
                // a failed one saves nothing. The force-cloud flags only apply when one of the
                // save flags matched.
                var mayForceSaveInSuccess = (result.isSuccessful && (purchaseCompleteSaveMode & PurchaseCompleteSaveMode.SaveOnSuccessful) != 0);
                var mayForceSaveInFail = (!result.isSuccessful && (purchaseCompleteSaveMode & PurchaseCompleteSaveMode.SaveOnFailure) != 0);
                var mustForceVowSafeSave =
                    (isForIAP && (purchaseCompleteSaveMode & PurchaseCompleteSaveMode.ForceSaveCloudForIAPs) != 0)
                    || (!isForIAP && (purchaseCompleteSaveMode & PurchaseCompleteSaveMode.ForceSaveCloudForNoneIAPs) != 0);

                if (mayForceSaveInSuccess || mayForceSaveInFail)
                {
                    if (mustForceVowSafeSave)
                    {
                        // DateTime's default is its earliest value, which makes the last cloud
                        // save look as old as possible before Save runs.
                        KoSaveSystem.instance.lastCloudSaveTime = new DateTime();
                    }

                    KoLogger.Log("Store", $"[KoPurchaseManager] Purchase completed. Saving to local & cloud sources (if applicable)");
                    KoSaveSystem.instance.Save();
                }
            }
        }

        /// <summary>
        /// Distinct bits, so any combination can be set through the EnumMask field.
        /// </summary>
        public enum PurchaseCompleteSaveMode
        {
            SaveOnSuccessful = 1 << 0,
            SaveOnFailure = 1 << 1,
            ForceSaveCloudForIAPs = 1 << 2,
            ForceSaveCloudForNoneIAPs = 1 << 3
        }
    }
}
