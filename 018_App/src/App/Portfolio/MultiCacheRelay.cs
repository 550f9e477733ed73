/*
 * Passes on the five portfolio notifications of a data cache's DepthCache through events of its
 * own, so listeners can attach here instead of to the cache. Subscribe wires one cache's events to
 * private handlers. Each handler raises the matching public event with the same arguments, and
 * does nothing when no listener is attached.
 */
using com.TalnoNor.Trading.commons.cache.PortfolioManagement;
using TradeHistory;
using System;

namespace App.Portfolio
{
    internal class MultiCacheRelay : INotificationSource
    {
        private readonly TradingDataManager dataManager;

        public MultiCacheRelay(TradingDataManager multiDataCache)
        {
            dataManager = multiDataCache;
        }

        public event Action<PortfolioSnapshot> ModelUpdated;

        public event Action<PortfolioSnapshot> ModelSnapshot;

        public event Action<int, string> ErrorReceived;

        public event Action<int, string> RejectReceived;

        public event Action AccountsChanged;

        /// <summary>
        /// Nothing here ever detaches these handlers, so each call adds another set. Subscribing
        /// the same cache twice raises every event twice, and subscribing several caches merges all
        /// of their notifications into these events.
        /// </summary>
        public void Subscribe(DataCache2 dataCache)
        {
            dataCache.DepthCache.ModelSnapshot += OnModelSnapshot;
            dataCache.DepthCache.ModelUpdated += OnModelUpdated;
            dataCache.DepthCache.ErrorReceived += OnErrorReceived;
            dataCache.DepthCache.RejectReceived += OnRejectReceived;
            dataCache.DepthCache.AccountsChanged += OnAccountsChanged;
        }

        private void OnErrorReceived(int modelId, string accountId)
        {
            ErrorReceived?.Invoke(modelId, accountId);
        }

        private void OnRejectReceived(int modelId, string accountId)
        {
            RejectReceived?.Invoke(modelId, accountId);
        }

        private void OnModelUpdated(PortfolioSnapshot model)
        {
            ModelUpdated?.Invoke(model);
        }

        private void OnModelSnapshot(PortfolioSnapshot model)
        {
            ModelSnapshot?.Invoke(model);
        }

        private void OnAccountsChanged()
        {
            AccountsChanged?.Invoke();
        }
    }
}
