using System;
using System.Collections.Generic;
using Accounts2;
using Charting;
using com.TalnoNor.Trading.cache;
using Trading.Routing;
using TradeHistory;
using DataSourceInstrumentCache = App.DataSource.InstrumentCache;

namespace App.Panels
{
    /// <summary>
    /// The change listeners the asset balances panel registers with the session: executed trades
    /// (the data cache's trade cache), changed assets (its AssetChanged) and updated accounts (the
    /// account store's AccountUpdated). Each asset and account handler is wrapped once, so the same
    /// handler (an equal delegate) takes the wrapper off again.
    /// </summary>
    public static class AssetListeners
    {
        private static readonly Dictionary<Core2.AssetEventHandler, TradeHistory.AssetEventHandler> assetHandlers =
            new Dictionary<Core2.AssetEventHandler, TradeHistory.AssetEventHandler>();
        private static readonly Dictionary<AccountManager.AccountUpdatedHandler, AccountEventHandler> accountHandlers =
            new Dictionary<AccountManager.AccountUpdatedHandler, AccountEventHandler>();

        /// <summary>
        /// The data cache behind an order book: the book the session hands out is its active data
        /// cache's open orders cache.
        /// </summary>
        private static DataCache2 CacheOf(IOrderBook book)
        {
            return TradeApplication.Instance?.TradeManager?.DCache;
        }

        /// <summary>Calls the handler for every trade the book's data cache receives.</summary>
        public static void AddTradeListener(this IOrderBook book, Core2.TradeEventHandler handler)
        {
            DataCache2 cache = CacheOf(book);
            if (cache?.TradeCache == null || handler == null)
                return;
            cache.TradeCache.OrderUpdated += handler;
        }

        public static void RemoveTradeListener(this IOrderBook book, Core2.TradeEventHandler handler)
        {
            DataCache2 cache = CacheOf(book);
            if (cache?.TradeCache != null)
                cache.TradeCache.OrderUpdated -= handler;
        }

        /// <summary>Calls the handler for every asset of the session's data cache that is added or changed.</summary>
        public static void AddAssetListener(this UserSession session, Core2.AssetEventHandler handler)
        {
            DataCache2 cache = session?.DCache;
            if (cache == null || handler == null)
                return;
            TradeHistory.AssetEventHandler wrapper;
            lock (assetHandlers)
            {
                if (assetHandlers.ContainsKey(handler))
                    return;
                wrapper = (sender, asset) => handler(sender, asset);
                assetHandlers[handler] = wrapper;
            }
            cache.AssetChanged += wrapper;
        }

        public static void RemoveAssetListener(this UserSession session, Core2.AssetEventHandler handler)
        {
            TradeHistory.AssetEventHandler wrapper;
            lock (assetHandlers)
            {
                if (handler == null || !assetHandlers.TryGetValue(handler, out wrapper))
                    return;
                assetHandlers.Remove(handler);
            }
            DataCache2 cache = session?.DCache;
            if (cache != null)
                cache.AssetChanged -= wrapper;
        }

        /// <summary>The account store's account updates (AccountUpdated).</summary>
        public static void AddAccountUpdated(this IAccountRepository accounts, AccountManager.AccountUpdatedHandler handler)
        {
            if (accounts == null || handler == null)
                return;
            AccountEventHandler wrapper;
            lock (accountHandlers)
            {
                if (accountHandlers.ContainsKey(handler))
                    return;
                wrapper = (sender, acc) => handler(sender, acc);
                accountHandlers[handler] = wrapper;
            }
            accounts.AddAccountListener(wrapper);
        }

        public static void RemoveAccountUpdated(this IAccountRepository accounts, AccountManager.AccountUpdatedHandler handler)
        {
            AccountEventHandler wrapper;
            lock (accountHandlers)
            {
                if (handler == null || !accountHandlers.TryGetValue(handler, out wrapper))
                    return;
                accountHandlers.Remove(handler);
            }
            accounts?.RemoveAccountListener(wrapper);
        }

        /// <summary>The data cache's core caches (routes, instruments), as a panel reaches them.</summary>
        public static DataCacheCore GetCore(this DataCache2 cache)
        {
            return new DataCacheCore(cache);
        }
    }

    /// <summary>The account store's names of its update handler: an account of a data cache changed.</summary>
    public static class AccountManager
    {
        public delegate void AccountUpdatedHandler(DataCache2 sender, Account acc);
    }

    /// <summary>The route and instrument caches of one data cache.</summary>
    public sealed class DataCacheCore
    {
        private readonly DataCache2 cache;

        public DataCacheCore(DataCache2 cache)
        {
            this.cache = cache;
        }

        public RouteCaches.IRouteLookup GetRouteCache()
        {
            return cache.RouteCache;
        }

        public DataSourceInstrumentCache GetInstrumentCache()
        {
            return cache.Instruments;
        }
    }
}
