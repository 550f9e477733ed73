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
        public GAIB GetInstrument() { return Instrument; }

        /// <summary>
        /// The part of the signal resolved after its message arrives: the instrument (null until
        /// ResolveInstrument has found it), and the loading of it.
        /// </summary>
        public GAIB GetDetails() { return Instrument; }

        /// <summary>The signal's title (Remarks holds the wire's TradingSignalTitle).</summary>
        public string GetTitle() { return Remarks; }

        /// <summary>The product the user picked for the idea (the override), else the idea's own.</summary>
        public ProductType SelectedProductType
        {
            get { return ProductTypeOverride ?? Product; }
            set { ProductTypeOverride = value; }
        }

        public bool IsUnread => !IsSeen;

        public void MarkSeen() { SetSeen(true); }

        /// <summary>The idea's comment (Description holds the wire's Comment; Remarks is its title).</summary>
        public string GetComment() { return Description; }

        private DateTime? expirationTime;

        /// <summary>When the idea ends: its time plus its lifetime, unless set (a removed idea ends at once).</summary>
        public DateTime ExpirationTime
        {
            get { return expirationTime ?? SignalTime.AddMinutes(LifetimeMinutes); }
            set { expirationTime = value; }
        }

        public Account GetAccount() { return Account; }

        public void SetAccount(Account account) { Account = account; }

        /// <summary>
        /// The signal as the ideas cache holds it now: a signal has no versions apart from its updates, which
        /// the cache applies to the signal it keeps under this id (the cache the signal resolves its
        /// instrument with); this signal when the cache holds none.
        /// </summary>
        public TradingSignal GetLatestVersion()
        {
            return hv.AppContext.axjs.ugo.DCache?.quoteCache?.GetSignal(Id) ?? this;
        }
    }
}
