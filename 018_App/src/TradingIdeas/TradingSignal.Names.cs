using System;
using com.TalnoNor.Trading.cache;
using Trading.Orders;
using PriceType = App.Alerts.OffsetType;

namespace TradingIdeas
{
    /// <summary>
    /// The names the trading-idea controls read the signal by (its instrument, prices, product,
    /// order type, read state, text and times).
    /// </summary>
    public partial class TradingSignal
    {
        /// <summary>The product the user picked for the idea (the override), else the idea's own.</summary>
        public ProductType SelectedProductType
        {
            get { return ProductTypeOverride ?? Product; }
            set { ProductTypeOverride = value; }
        }

        public bool IsUnread => !IsSeen;

        private DateTime? expirationTime;

        /// <summary>When the idea ends: its time plus its lifetime, unless set (a removed idea ends at once).</summary>
        public DateTime ExpirationTime
        {
            get { return expirationTime ?? SignalTime.AddMinutes(LifetimeMinutes); }
            set { expirationTime = value; }
        }

        /// <summary>
        /// The signal as the ideas cache holds it now: a signal has no versions apart from its updates, which
        /// the cache applies to the signal it keeps under this id (the cache the signal resolves its
        /// instrument with); this signal when the cache holds none.
        /// </summary>
        public TradingSignal GetLatestVersion()
        {
            return global::Charting.UserSession.Current.DCache?.quoteCache?.GetSignal(Id) ?? this;
        }
    }
}
