using System;
using System.Collections;
using System.Collections.Generic;

namespace Chimera.Core.Store
{
    /// <summary>
    /// The player's balances by currency.
    /// </summary>
    public interface IWallet<T>
    {
        double this[T currency] { get; }

        /// <summary>
        /// Adds the amount (negative to take) even when the balance goes below zero.
        /// </summary>
        void ImposeAddNegativeCurrency(T currency, double amount);
    }

    /// <summary>
    /// The platform's real-money store.
    /// </summary>
    public interface IIAPStore
    {
        bool isInitialized { get; }

        /// <summary>
        /// Raised with the product's master ID and the outcome when a purchase ends.
        /// </summary>
        event Action<string, KoPurchaseResult> onProductPurchaseCompleted;

        /// <summary>
        /// The product's localized price; empty when the store does not sell it.
        /// </summary>
        string GetProductCost(string iapMasterID);

        string GetUnmodifiedMasterID(string masterID);

        void StartPurchase(KoRevenuePurchaseContext context);

        /// <summary>
        /// Confirms the finished purchases to the store; the number confirmed.
        /// </summary>
        int AcknowledgePurchases();
    }

    /// <summary>
    /// Where purchases made but not yet given (such as on another device) are found.
    /// </summary>
    public interface IPurchaseRestoreSource
    {
        bool IsInitialized { get; }

        /// <summary>
        /// Calls back with the master IDs of the products not yet given.
        /// </summary>
        IEnumerator GetUnusedPurchaseItems(Action<IList<string>> callback);
    }

    /// <summary>
    /// An offer as a shop shows it.
    /// </summary>
    public interface IShopItem
    {
    }
}
