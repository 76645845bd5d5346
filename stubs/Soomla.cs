// Stand-in for the Soomla store, a billing service: it answers unpaid; only a test's own call gives an item or raises a purchase.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
    public interface IStoreAssets
    {
        PurchasableVirtualItem[] GetGoods();
    }

    public class MarketItem
    {
        public string ProductId;
    }

    public abstract class PurchaseType
    {
    }

    public class PurchaseWithMarket : PurchaseType
    {
        public MarketItem MarketItem;

        public PurchaseWithMarket(string productId)
        {
            MarketItem = new MarketItem { ProductId = productId };
        }
    }

    public abstract class PurchasableVirtualItem
    {
        public string ItemId;
        public PurchaseType PurchaseType;
    }

    public class LifetimeVG : PurchasableVirtualItem
    {
        public LifetimeVG(string itemId, PurchaseType purchaseType)
        {
            ItemId = itemId;
            PurchaseType = purchaseType;
        }
    }

    public static class StoreEvents
    {
        public static Action OnSoomlaStoreInitialized = delegate { };
        public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };
    }

    public static class SoomlaStore
    {
        public static void Initialize(IStoreAssets storeAssets)
        {
            StoreInfo.goods = storeAssets.GetGoods();
            StoreEvents.OnSoomlaStoreInitialized();
        }
    }

    public static class StoreInfo
    {
        internal static PurchasableVirtualItem[] goods;

        public static PurchasableVirtualItem GetPurchasableItemWithProductId(string productId) => Array.Find(goods, item => ((PurchaseWithMarket)item.PurchaseType).MarketItem.ProductId == productId);
    }

    // Balances last for the whole run, as a device's store keeps them.
    public static class StoreInventory
    {
        private static Dictionary<string, int> balances = new Dictionary<string, int>();

        /// <summary>
        /// Unlike Soomla, which starts the market's purchase flow, buying here only logs, so no
        /// balance changes and OnMarketPurchase is not raised.
        /// </summary>
        public static void BuyItem(string itemId) => Debug.Log("Store: " + itemId + " was not paid");
        public static int GetItemBalance(string itemId) => balances.GetValueOrDefault(itemId);
        public static void GiveItem(string itemId, int amount) => balances[itemId] = GetItemBalance(itemId) + amount;
    }
}
