using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using App.Alerts;
using OrderTypes;

namespace App.Portfolio
{
    /// <summary>
    /// The names the portfolio-management positions table reads the cache by: the cache is the
    /// connection's portfolio manager, and also the store of the target allocations (the weights the
    /// account's model portfolio gives each instrument).
    /// </summary>
    public partial class PortfolioCache
    {
        /// <summary>
        /// The subscribers of GetTargetAllocations, each with the handlers it stands behind on the
        /// model events, so that Unsubscribe with an equal delegate takes them off again.
        /// </summary>
        private readonly Dictionary<Action, Action<PortfolioSnapshot>> allocationListeners = new Dictionary<Action, Action<PortfolioSnapshot>>();

        /// <summary>
        /// The position's actual share in its account's portfolio, as the server's realtime
        /// portfolio statistics send it (the instrument's allocation item); null when none came.
        /// </summary>
        public PortfolioStatisticsItem GetPositionShare(IInstrument instrument, Account account)
        {
            return Metrics.GetInstrumentAllocation(instrument, account);
        }

        /// <summary>The target allocations: this cache (Find, Subscribe, Unsubscribe).</summary>
        public PortfolioCache GetTargetAllocations()
        {
            return this;
        }

        /// <summary>
        /// Calls the handler whenever the target allocations may have changed: a model came or
        /// changed, or the group's accounts (and so the account's model) changed.
        /// </summary>
        public void Subscribe(Action handler)
        {
            if (handler == null)
                return;
            Action<PortfolioSnapshot> onModel = model => handler();
            lock (allocationListeners)
            {
                if (allocationListeners.ContainsKey(handler))
                    return;
                allocationListeners[handler] = onModel;
            }
            ModelSnapshot += onModel;
            ModelUpdated += onModel;
            AccountsChanged += handler;
        }

        public void Unsubscribe(Action handler)
        {
            if (handler == null)
                return;
            Action<PortfolioSnapshot> onModel;
            lock (allocationListeners)
            {
                if (!allocationListeners.TryGetValue(handler, out onModel))
                    return;
                allocationListeners.Remove(handler);
            }
            ModelSnapshot -= onModel;
            ModelUpdated -= onModel;
            AccountsChanged -= handler;
        }
    
        // The portfolio groups panel's listeners: a model received or changed (ModelSnapshot), a model updated (ModelUpdated),
        // and the groups' account sets reloaded (AccountsChanged).

        /// <summary>
        /// The account groups of the user's portfolio group (the current group's group manager: which
        /// group each account is assigned to, and the accounts of each model); null while there is no
        /// current group.
        /// </summary>
        public PortfolioGroups.GroupManager getCallingCtxGroup() => CurrentGroup?.EventSource;
    }
}
