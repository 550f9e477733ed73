using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using com.TalnoNor.Trading.message;
using tt = com.TalnoNor.Trading.cache;
namespace OrderTypes
{
    /// <summary>
    /// Tracks at most one load thread: StartLoad stops the previous one before starting the next,
    /// and a finished worker clears loadThread only while that field still refers to the worker
    /// itself.
    /// </summary>
    public class AccountDataLoader : IDisposable
    {
        /// <summary>
        /// Handlers are added and removed with a compare-and-swap retry loop, so concurrent
        /// subscribe and unsubscribe calls from different threads do not overwrite each other;
        /// delegates are immutable, so each attempt builds a new combined delegate.
        /// </summary>
        public event Action<List<AccountSummary>> AccountsLoaded
        {
            add
            {
                var action = this.accountsLoaded;
                Action<List<AccountSummary>> action2;
                do
                {
                    action2 = action;
                    Action<List<AccountSummary>> value2 = (Action<List<AccountSummary>>)Delegate.Combine(action2, value);
                    // CompareExchange returns the value it actually found; if another thread
                    // changed the field after it was read, that value differs from action2 and the
                    // loop retries with it.
                    action = Interlocked.CompareExchange<Action<List<AccountSummary>>>(ref this.accountsLoaded, value2, action2);
                }
                while (action != action2);
            }
            // Same retry loop as add, using Delegate.Remove; removing a handler that was never
            // added leaves the invocation list as it was.
            remove
            {
                var action = this.accountsLoaded;
                Action<List<AccountSummary>> action2;
                do
                {
                    action2 = action;
                    Action<List<AccountSummary>> value2 = (Action<List<AccountSummary>>)Delegate.Remove(action2, value);
                    action = Interlocked.CompareExchange<Action<List<AccountSummary>>>(ref this.accountsLoaded, value2, action2);
                }
                while (action != action2);
            }
        }
        /// <summary>
        /// The data manager is kept so that it can be handed to every AccountSummary the loader
        /// builds, which later uses it to resolve its instrument asset.
        /// </summary>
        public AccountDataLoader(TradeHistory.TradingDataManager multiDataCache)
        {
            this.dataManager = multiDataCache;
        }
        /// <summary>
        /// May be called at any time: a load still running is stopped first, then a new background
        /// thread receives the account list as its state argument.
        /// </summary>
        public void StartLoad(List<string> omnibusAccounts)
        {
            this.StopLoading();
            // The thread is remembered so that StopLoading, a later StartLoad or Dispose can abort
            // it.
            this.loadThread = TradeHistory.ThreadRunner.StartBackground(new WaitCallback(this.LoadAccounts), omnibusAccounts);
        }
        /// <summary>
        /// Runs on the background thread. It makes two bulk store calls for all accounts, then
        /// builds rows in the order of the input list; each entry is handled on its own, so a
        /// duplicated account number yields a duplicated row.
        /// </summary>
        private void LoadAccounts(object param)
        {
            List<string> omnibusAccounts = param as List<string>;
            List<AccountSummary> list = new List<AccountSummary>();
            Dictionary<string, AccountStatistics> dictionary = this.dataManager.PositionsStore.GetAccountStatistics(omnibusAccounts);
            Dictionary<string, AccountValues> dictionary2 = this.dataManager.PositionsStore.GetAccountValues(omnibusAccounts);
            foreach (string text in omnibusAccounts)
            {
                AccountStatistics statistics;
                // An account missing from the statistics gets a fresh object, so its pending and
                // active counts read as 0.
                if (!dictionary.TryGetValue(text, out statistics))
                {
                    statistics = new AccountStatistics();
                }
                AccountValues values;
                // An account missing from the values gets a fresh object: every measure reads 0
                // and InstrumentId is null, so that row's InstrumentAsset stays null and its
                // measure columns show the not-available text.
                if (!dictionary2.TryGetValue(text, out values))
                {
                    values = new AccountValues();
                }
                // Measures are copied across unformatted; turning them into price text happens
                // later, in AccountSummary.GetField.
                list.Add(new AccountSummary(this.dataManager)
                {
                    AccountNumber = text,
                    Measure1 = values.Measure1,
                    Measure2 = values.Measure2,
                    Measure3 = values.Measure3,
                    Measure4 = values.Measure4,
                    Measure5 = values.Measure5,
                    Measure6 = values.Measure6,
                    Measure7 = values.Measure7,
                    Measure8 = values.Measure8,
                    Measure9 = values.Measure9,
                    PendingOrderCount = statistics.PendingCount,
                    ActiveOrderCount = statistics.ActiveCount,
                    InstrumentId = values.InstrumentId
                });
            }
            // This is raised on the worker thread, and it is skipped when nobody has subscribed.
            var handler = this.accountsLoaded;
            if (handler != null)
            {
                handler(list);
            }
            // Clears loadThread only if it still points at this thread; if StartLoad has already
            // stored a newer thread, that reference is left in place.
            Interlocked.CompareExchange<Thread>(ref this.loadThread, null, Thread.CurrentThread);
        }
        /// <summary>
        /// Aborts the tracked thread and forgets it; any exception thrown by Abort is swallowed,
        /// and the field is then not cleared.
        /// </summary>
        private void StopLoading()
        {
            if (this.loadThread == null)
            {
                return;
            }
            try
            {
                this.loadThread.Abort();
                this.loadThread = null;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Disposal only stops a load in progress; handlers attached to AccountsLoaded stay
        /// attached.
        /// </summary>
        public void Dispose()
        {
            this.StopLoading();
        }
        /// <summary>
        /// Thread of the load in progress; null before the first load, after StopLoading, or once
        /// the worker has finished.
        /// </summary>
        private Thread loadThread;
        private TradeHistory.TradingDataManager dataManager;
        private Action<List<AccountSummary>> accountsLoaded;
    }
    /// <summary>
    /// One row of account data: raw measures and counts, plus an instrument id whose asset supplies
    /// the price formatting for the measures.
    /// </summary>
    public class AccountSummary : IDisposable
    {
        public string InstrumentId
        {
            get
            {
                return this.instrumentId;
            }
            set
            {
                // Changing the id drops the cached asset, so the next InstrumentAsset read looks
                // it up again under the new name.
                this.instrumentId = value;
                this.instrumentAsset = null;
            }
        }
        public tt.Asset InstrumentAsset
        {
            get
            {
                // Resolved lazily and cached. The lookup runs only while nothing is cached and the
                // id is non-empty; a lookup that returns null caches nothing, so it is tried again
                // on every read.
                if (this.instrumentAsset == null && !string.IsNullOrEmpty(this.instrumentId))
                {
                    TradeHistory.TradingDataManager manager = this.dataManager;
                    // A missing data manager or cache yields null instead of an exception.
                    this.instrumentAsset = ((manager != null && manager.DCache != null) ? manager.DCache.FindAssetByName(this.instrumentId) : null);
                }
                return this.instrumentAsset;
            }
        }
        private string NotAvailableText
        {
            get
            {
                // Translated on every read, so the text follows the current localization.
                return Charting.Localization2.Translate("general.N_A");
            }
        }
        public AccountSummary(TradeHistory.TradingDataManager multiDataCache)
        {
            this.dataManager = multiDataCache;
        }
        /// <summary>
        /// Returns the display text for one column. Measure columns go through the asset's
        /// truncating price formatter, count columns use int.ToString with the current culture, and
        /// any selector not listed returns the empty default; the account-number and instrument-id
        /// columns return the stored string, which may be null.
        /// </summary>
        public string GetField(ChartStyle accountFeature)
        {
            string text = "";
            switch (accountFeature)
            {
                case ChartStyle.AccountNumber:
                    text = this.AccountNumber;
                    break;
                case ChartStyle.Measure1:
                    // For example, with an InstrumentId the cache does not know, InstrumentAsset
                    // is null, the ?. stops there and the text becomes the translated N/A string;
                    // the ?? also applies when the formatter itself returns null.
                    text = this.InstrumentAsset?.formatTruncatePrice(this.Measure1) ?? this.NotAvailableText;
                    break;
                case ChartStyle.Measure2:
                    text = this.InstrumentAsset?.formatTruncatePrice(this.Measure2) ?? this.NotAvailableText;
                    break;
                case ChartStyle.Measure3:
                    text = this.InstrumentAsset?.formatTruncatePrice(this.Measure3) ?? this.NotAvailableText;
                    break;
                case ChartStyle.Measure4:
                    text = this.InstrumentAsset?.formatTruncatePrice(this.Measure4) ?? this.NotAvailableText;
                    break;
                case ChartStyle.Measure5:
                    text = this.InstrumentAsset?.formatTruncatePrice(this.Measure5) ?? this.NotAvailableText;
                    break;
                case ChartStyle.Measure6:
                    text = this.InstrumentAsset?.formatTruncatePrice(this.Measure6) ?? this.NotAvailableText;
                    break;
                case ChartStyle.Measure7:
                    text = this.InstrumentAsset?.formatTruncatePrice(this.Measure7) ?? this.NotAvailableText;
                    break;
                case ChartStyle.Measure8:
                    text = this.InstrumentAsset?.formatTruncatePrice(this.Measure8) ?? this.NotAvailableText;
                    break;
                case ChartStyle.Measure9:
                    text = this.InstrumentAsset?.formatTruncatePrice(this.Measure9) ?? this.NotAvailableText;
                    break;
                case ChartStyle.PendingOrders:
                    text = this.PendingOrderCount.ToString();
                    break;
                case ChartStyle.ActiveOrders:
                    text = this.ActiveOrderCount.ToString();
                    break;
                case ChartStyle.InstrumentId:
                    text = this.InstrumentId;
                    break;
            }
            return text;
        }
        public void Dispose()
        {
        }
        /// <summary>
        /// Aborts a refresh thread that is still tracked, ignoring any failure to abort, and then
        /// starts and tracks a new one.
        /// </summary>
        public void Refresh()
        {
            if (this.refreshThread != null)
            {
                try
                {
                    this.refreshThread.Abort();
                    this.refreshThread = null;
                }
                catch
                {
                }
            }
            this.refreshThread = TradeHistory.ThreadRunner.StartBackground(new WaitCallback(this.RefreshWorker));
        }
        private void RefreshWorker(object param)
        {
            this.refreshThread = null;
        }
        /// <summary>
        /// The account key this row was built for; the account-number column shows it.
        /// </summary>
        public string AccountNumber;
        /// <summary>The row's account login (= AccountNumber), as the omnibus blotter reads it.</summary>
        public string Login => AccountNumber;
        /// <summary>
        /// The nine measures are copied unchanged from AccountValues, and GetField shows each of
        /// them as a price of the row's instrument.
        /// </summary>
        public double Measure1;
        public double Measure2;
        public double Measure3;
        public double Measure4;
        public double Measure5;
        public double Measure6;
        public double Measure7;
        public double Measure8;
        public double Measure9;
        /// <summary>
        /// Copied from AccountStatistics.PendingCount and ActiveCount.
        /// </summary>
        public int PendingOrderCount;
        public int ActiveOrderCount;
        private string instrumentId;
        /// <summary>
        /// Cache behind InstrumentAsset; null means not yet resolved or not found.
        /// </summary>
        private tt.Asset instrumentAsset;
        private Thread refreshThread;
        private TradeHistory.TradingDataManager dataManager;
    }
    /// <summary>
    /// Per-account order counts returned by the positions store; LoadAccounts builds a default
    /// instance, with both counts 0, for any account that is missing.
    /// </summary>
    public class AccountStatistics : IDisposable
    {
        public void Dispose()
        {
        }
        public string Label;
        public string Note;
        public int ActiveCount;
        public int PendingCount;
    }
    /// <summary>
    /// Per-account measures and instrument id returned by the positions store; LoadAccounts copies
    /// all nine measures and InstrumentId but not Title.
    /// </summary>
    public class AccountValues
    {
        public string Title;
        public double Measure1;
        public double Measure2;
        public double Measure3;
        public double Measure4;
        public double Measure5;
        public double Measure6;
        public double Measure7;
        public double Measure8;
        public double Measure9;
        public string InstrumentId;
    }
    public partial class ProtectiveOrder : PositionBase
    {
        /// <summary>
        /// Raw stop-loss value as received; SlPriceType decides whether it is an absolute price or
        /// a distance. NaN, the initial value, means no stop loss, and then every derived level and
        /// tick property for it returns NaN.
        /// </summary>
        public double StopLossPrice
        {
            get
            {
                return this.stopLossPrice;
            }
            private set
            {
                this.stopLossPrice = value;
            }
        }
        /// <summary>
        /// Raw stop-loss limit value, NaN when absent; unless SlPriceType is Price, it is read as a
        /// distance from StopLossLevel.
        /// </summary>
        public double StopLossLimitPrice
        {
            get
            {
                return this.stopLossLimitPrice;
            }
            private set
            {
                this.stopLossLimitPrice = value;
            }
        }
        /// <summary>
        /// Raw take-profit value, NaN when absent, read according to TpPriceType.
        /// </summary>
        public double TakeProfitPrice
        {
            get
            {
                return this.takeProfitPrice;
            }
            private set
            {
                this.takeProfitPrice = value;
            }
        }
        /// <summary>
        /// Kind of both the stop-loss and stop-loss-limit values; only ApplyOpenOrder sets it.
        /// </summary>
        public App.Alerts.OffsetType SlPriceType
        {
            get
            {
                return this.slPriceType;
            }
            private set
            {
                this.slPriceType = value;
            }
        }
        public App.Alerts.OffsetType TpPriceType
        {
            get
            {
                return this.tpPriceType;
            }
            private set
            {
                this.tpPriceType = value;
            }
        }
        /// <summary>
        /// Absolute stop-loss price. The Price and Offset kinds return the raw value; any other
        /// kind is a distance from the order price converted by the instrument, negated when
        /// Operation is 10000. A raw 20 thus becomes CalculatePrice(Price, -20, true) for that
        /// operation and CalculatePrice(Price, 20, true) for any other.
        /// </summary>
        public double StopLossLevel
        {
            get
            {
                bool flag = double.IsNaN(this.StopLossPrice);
                double result;
                if (flag)
                {
                    result = double.NaN;
                }
                else
                {
                    if (this.SlPriceType != App.Alerts.OffsetType.Price && this.SlPriceType != App.Alerts.OffsetType.Offset)
                    {
                        result = (double)this.Instrument.CalculatePrice(this.Price, (decimal)this.StopLossPrice * ((this.Operation == 10000) ? -1 : 1), true);
                    }
                    else
                    {
                        result = this.StopLossPrice;
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Absolute stop-loss limit price. Only the Price kind returns the raw value; every other
        /// kind, Offset included, is a distance measured from StopLossLevel rather than from the
        /// order price, with the same sign rule of negating it when Operation is 10000.
        /// </summary>
        public double StopLossLimitLevel
        {
            get
            {
                bool flag = double.IsNaN(this.StopLossLimitPrice);
                double result;
                if (flag)
                {
                    result = double.NaN;
                }
                else
                {
                    if (this.SlPriceType != App.Alerts.OffsetType.Price)
                    {
                        result = (double)this.Instrument.CalculatePrice(this.StopLossLevel, (decimal)this.StopLossLimitPrice * ((this.Operation == 10000) ? -1 : 1), true);
                    }
                    else
                    {
                        result = this.StopLossLimitPrice;
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Absolute take-profit price, built like StopLossLevel but with the opposite sign: the
        /// distance is kept as is when Operation is 10000 and negated otherwise.
        /// </summary>
        public double TakeProfitLevel
        {
            get
            {
                bool flag = double.IsNaN(this.TakeProfitPrice);
                double result;
                if (flag)
                {
                    result = double.NaN;
                }
                else
                {
                    if (this.TpPriceType != App.Alerts.OffsetType.Price && this.TpPriceType != App.Alerts.OffsetType.Offset)
                    {
                        result = (double)this.Instrument.CalculatePrice(this.Price, (decimal)this.TakeProfitPrice * ((this.Operation == 10000) ? 1 : (-1)), true);
                    }
                    else
                    {
                        result = this.TakeProfitPrice;
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Stop-loss distance in ticks. For the Price kind it is computed from the order price
        /// using stop price minus order price, so the sign is kept; for every other kind the raw
        /// value already counts as the distance and is returned unchanged.
        /// </summary>
        public double StopLossTicks
        {
            get
            {
                bool flag = double.IsNaN(this.StopLossPrice);
                double result;
                if (flag)
                {
                    result = double.NaN;
                }
                else
                {
                    if (this.SlPriceType == App.Alerts.OffsetType.Price)
                    {
                        // The subtraction is done in decimal, so for example 1.1000 minus 1.0980
                        // gives exactly 0.0020 before tick conversion, with no binary rounding
                        // residue.
                        result = (double)this.Instrument.CaclulateTicks(this.Price, (decimal)this.StopLossPrice - (decimal)this.Price, true);
                    }
                    else
                    {
                        result = this.StopLossPrice;
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Any kind other than Price already holds a distance and returns it. For the Price kind,
        /// ticks are computed from StopLossLevel using level minus limit, and the sign is then
        /// adjusted by operation and side.
        /// </summary>
        public double StopLossLimitTicks
        {
            get
            {
                bool flag = double.IsNaN(this.StopLossLimitPrice);
                double result;
                if (flag)
                {
                    result = double.NaN;
                }
                else
                {
                    if (this.SlPriceType != App.Alerts.OffsetType.Price)
                    {
                        result = this.StopLossLimitPrice;
                    }
                    else
                    {
                        double num = this.StopLossLevel;
                        double num2 = (double)this.Instrument.CaclulateTicks(num, (decimal)num - (decimal)this.StopLossLimitPrice, true);
                        // The sign flips when the limit lies above the level for Operation 10000,
                        // or below it for Operation 10001. Example: level 100, limit 101,
                        // Operation 10000: level minus limit is -1, it is converted to ticks, and
                        // that tick count is negated because the limit is above the level.
                        if ((this.Operation == 10000 && this.StopLossLimitPrice > num) || (this.Operation == 10001 && this.StopLossLimitPrice < num))
                        {
                            num2 = -num2;
                        }
                        result = num2;
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Same rule as StopLossTicks, applied to the take-profit value and TpPriceType.
        /// </summary>
        public double TakeProfitTicks
        {
            get
            {
                bool flag = double.IsNaN(this.TakeProfitPrice);
                double result;
                if (flag)
                {
                    result = double.NaN;
                }
                else
                {
                    if (this.TpPriceType == App.Alerts.OffsetType.Price)
                    {
                        result = (double)this.Instrument.CaclulateTicks(this.Price, (decimal)this.TakeProfitPrice - (decimal)this.Price, true);
                    }
                    else
                    {
                        result = this.TakeProfitPrice;
                    }
                }
                return result;
            }
        }
        public override bool HasStopLossLimit
        {
            get
            {
                return !double.IsNaN(this.StopLossLimitPrice);
            }
        }
        /// <summary>
        /// True only for order type 10033 with an activation flag that is present and true; a null
        /// flag counts as not activated.
        /// </summary>
        public override bool IsActivatedLimit
        {
            get
            {
                bool flag = this.OrderType == 10033 && this.IsActivated != null;
                bool value;
                if (flag)
                {
                    value = this.IsActivated.Value;
                }
                else
                {
                    value = false;
                }
                return value;
            }
        }
        /// <summary>
        /// HasSL, HasTP and HasStopLossLimit test only whether the raw value is present, whatever
        /// its kind; HasSlTrailingStop also requires SlPriceType TrailingStop.
        /// </summary>
        public override bool HasSL
        {
            get
            {
                return !double.IsNaN(this.StopLossPrice);
            }
        }
        public override bool HasSlTrailingStop
        {
            get
            {
                return !double.IsNaN(this.StopLossPrice) && this.SlPriceType == App.Alerts.OffsetType.TrailingStop;
            }
        }
        public override bool HasTP
        {
            get
            {
                return !double.IsNaN(this.TakeProfitPrice);
            }
        }
        /// <summary>
        /// Numeric type code, set by the constructors and ApplyOpenOrder and tested by IsSLOrder,
        /// IsTPOrder, IsActivatedLimit and the trailing logic in newQuote.
        /// </summary>
        public int OrderType
        {
            get
            {
                return this.orderType;
            }
            private set
            {
                this.orderType = value;
            }
        }
        /// <summary>
        /// Id of the position this order belongs to. The field starts as null, and only the exact
        /// string "-1" is treated as no position, by StopOrder and by newQuote.
        /// </summary>
        public string PositionId2
        {
            get
            {
                return this.positionId;
            }
            set
            {
                this.positionId = value;
            }
        }
        /// <summary>
        /// Every assignment raises StatusChanged, even when the value is unchanged, and does so
        /// synchronously on the setter's thread.
        /// </summary>
        public LorbeVik.Cache.Orders.OrderStatus Status
        {
            get
            {
                return this.status;
            }
            set
            {
                this.status = value;
                this.RaiseStatusChanged();
            }
        }
        /// <summary>
        /// Starts as an empty string until ApplyOpenOrder replaces it.
        /// </summary>
        public string RemoteId
        {
            get
            {
                return this.remoteId;
            }
            private set
            {
                this.remoteId = value;
            }
        }
        public bool IsModified
        {
            get
            {
                return this.isModified;
            }
            set
            {
                this.isModified = value;
            }
        }
        /// <summary>
        /// Filled part of Amount; RemainingQuantity subtracts it.
        /// </summary>
        public double FilledQuantity
        {
            get
            {
                return this.filledQuantity;
            }
            private set
            {
                this.filledQuantity = value;
            }
        }
        public double FilledPrice
        {
            get
            {
                return this.filledPrice;
            }
            private set
            {
                this.filledPrice = value;
            }
        }
        /// <summary>
        /// Secondary price copied from the message's StopLimit field; GetStopPrice and
        /// StopLimitText read it, and it is not the same value as StopLossPrice.
        /// </summary>
        public double StopLimit
        {
            get
            {
                return this.stopLimit;
            }
            private set
            {
                this.stopLimit = value;
            }
        }
        /// <summary>
        /// Validity code as received; nothing here interprets it.
        /// </summary>
        public int TimeInForce
        {
            get
            {
                return this.timeInForce;
            }
            private set
            {
                this.timeInForce = value;
            }
        }
        public DateTime ExpireTime
        {
            get
            {
                return this.expireTime;
            }
            private set
            {
                this.expireTime = value;
            }
        }
        public string ShortName
        {
            get
            {
                return this.shortName;
            }
            private set
            {
                this.shortName = value;
            }
        }
        public string DisplaySymbol
        {
            get
            {
                return this.displaySymbol;
            }
            private set
            {
                this.displaySymbol = value;
            }
        }
        /// <summary>
        /// Attributes live in a per-order Hashtable, and reading a name that was never set returns
        /// null rather than throwing.
        /// </summary>
        protected object GetAttribute(string name)
        {
            return this.attributes[name];
        }
        /// <summary>
        /// Setting an existing name replaces its value; a null name makes the Hashtable throw.
        /// </summary>
        protected void SetAttribute(string name, object value)
        {
            this.attributes[name] = value;
        }
        /// <summary>
        /// Copies the delegate to a local first, so an unsubscribe on another thread cannot null
        /// the field between the check and the call; handlers run synchronously on the caller's
        /// thread.
        /// </summary>
        public void RaiseUpdated()
        {
            Charting.SettingsChangedHandler handler = this.updated;
            if (handler != null)
            {
                handler();
            }
        }
        /// <summary>
        /// Same compare-and-swap subscription loop as AccountsLoaded.
        /// </summary>
        public event Charting.SettingsChangedHandler Updated
        {
            add
            {
                Charting.SettingsChangedHandler handler = this.updated;
                Charting.SettingsChangedHandler handler2;
                do
                {
                    handler2 = handler;
                    Charting.SettingsChangedHandler value2 = (Charting.SettingsChangedHandler)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<Charting.SettingsChangedHandler>(ref this.updated, value2, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                Charting.SettingsChangedHandler handler = this.updated;
                Charting.SettingsChangedHandler handler2;
                do
                {
                    handler2 = handler;
                    Charting.SettingsChangedHandler value2 = (Charting.SettingsChangedHandler)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<Charting.SettingsChangedHandler>(ref this.updated, value2, handler2);
                }
                while (handler != handler2);
            }
        }
        /// <summary>
        /// Same loop again; RaiseStatusChanged invokes it with this order as the sender.
        /// </summary>
        public event EventHandler StatusChanged
        {
            add
            {
                EventHandler eventHandler = this.statusChanged;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.statusChanged, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler eventHandler = this.statusChanged;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.statusChanged, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }
        /// <summary>
        /// Called by the Status setter, and public so the event can also be raised without
        /// assigning a status.
        /// </summary>
        public void RaiseStatusChanged()
        {
            EventHandler eventHandler = this.statusChanged;
            if (eventHandler != null)
            {
                eventHandler(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Id of the order or position this order is attached to. The field starts as "-1";
        /// BoundOrder looks it up, HasBoundOrder compares it with "-1", and GetBindToId turns null
        /// or empty into "-1".
        /// </summary>
        public string BoundOrderId
        {
            get
            {
                return this.boundOrderId;
            }
            set
            {
                this.boundOrderId = value;
            }
        }
        public string OcoGroupId
        {
            get
            {
                return this.ocoGroupId;
            }
            set
            {
                this.ocoGroupId = value;
            }
        }
        public string ClientOrderId
        {
            get
            {
                return this.clientOrderId;
            }
            set
            {
                this.clientOrderId = value;
            }
        }
        /// <summary>
        /// Sets ShortName from the instrument, or to empty without one, and derives DisplaySymbol
        /// by removing a slash only when it is the fourth character: "EUR/USD" becomes "EURUSD",
        /// while "AB/CD" stays unchanged. Both values are snapshots and change only when this
        /// method runs again.
        /// </summary>
        public void UpdateSymbols()
        {
            this.ShortName = ((this.Instrument != null) ? this.Instrument.ShortName : string.Empty);
            this.DisplaySymbol = this.ShortName;
            if (this.DisplaySymbol != null && this.DisplaySymbol.Length > 3 && this.DisplaySymbol[3] == '/')
            {
                this.DisplaySymbol = this.DisplaySymbol.Remove(3, 1);
            }
        }
        public double DisclosedQuantity
        {
            get
            {
                return this.disclosedQuantity;
            }
            private set
            {
                this.disclosedQuantity = value;
            }
        }
        /// <summary>
        /// Computed on every read and not clamped at zero; for example, Amount 10 with 4 filled
        /// gives 6.
        /// </summary>
        public double RemainingQuantity
        {
            get
            {
                return this.Amount - this.FilledQuantity;
            }
        }
        /// <summary>
        /// When the session flag is on, the amount goes to LotLimits.FormatVolume with its flag
        /// set. Otherwise it is multiplied by the instrument's lot size: whole results use the
        /// integer formatter, and fractional ones go back to FormatVolume with the flag off.
        /// </summary>
        public string QuantityText
        {
            get
            {
                bool showInLots = TradeHistory.TradeApplication.Instance.Session.IsEnabled;
                string result;
                if (showInLots)
                {
                    result = Trading.Orders.LotLimits.FormatVolume(this.Instrument, this.Amount, true, this.ProductCategory);
                }
                else
                {
                    double num = this.Amount * this.Instrument.LotSize;
                    long num2 = (long)num;
                    // Comparing the product with its long truncation finds whole numbers. For
                    // example, 0.5 times 100000 is 50000, an exact long printed by FormatLong,
                    // while 0.5 times 3 is 1.5 and goes to FormatVolume.
                    if (num == (double)num2)
                    {
                        TradeHistory.NumberFormatter formatter = new TradeHistory.NumberFormatter();
                        result = formatter.FormatLong(num2);
                    }
                    else
                    {
                        result = Trading.Orders.LotLimits.FormatVolume(this.Instrument, num, false, this.ProductCategory);
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Needs Instrument to be set; the same holds for StopLimitText and QuantityText.
        /// </summary>
        public string PriceText
        {
            get
            {
                return this.Instrument.formatPrice(this.Price, true);
            }
        }
        public string StopLimitText
        {
            get
            {
                return this.Instrument.formatPrice(this.StopLimit, true);
            }
        }
        public bool IsAutoTrade
        {
            get
            {
                return this.isAutoTrade;
            }
            private set
            {
                this.isAutoTrade = value;
            }
        }
        public bool IsManaged
        {
            get
            {
                return this.isManaged;
            }
            private set
            {
                this.isManaged = value;
            }
        }
        public bool IsRealActive
        {
            get
            {
                return this.isRealActive;
            }
            private set
            {
                this.isRealActive = value;
            }
        }
        /// <summary>
        /// Acts only when the price actually changes: it stores the price and raises Changed. For a
        /// stop-loss order whose bound order is a Position2, it also tells the open-orders cache
        /// that this position's stop loss changed, and that cache must then be a PositionOrderCache
        /// for the cast to succeed.
        /// </summary>
        internal void SetPrice(double newPrice)
        {
            // Exact double comparison, so assigning the same value again raises nothing.
            if (this.Price != newPrice)
            {
                this.Price = newPrice;
                this.RaiseChanged();
                PositionBase boundOrder = this.BoundOrder;
                if (this.DataCache != null && this.IsSLOrder)
                {
                    Position2 position = boundOrder as Position2;
                    if (position != null)
                    {
                        ((TradeHistory.PositionOrderCache)this.DataCache.OpenOrdersCache).RaiseStopLossChanged(position);
                    }
                }
            }
        }
        /// <summary>
        /// Compares with "-1" only, so a null or empty id counts as bound here, whereas GetBindToId
        /// would report "-1" for it.
        /// </summary>
        protected bool HasBoundOrder
        {
            get
            {
                return this.boundOrderId != "-1";
            }
        }
        public string OrderCreatedByUser
        {
            get
            {
                return this.orderCreatedByUser;
            }
            set
            {
                this.orderCreatedByUser = value;
            }
        }
        /// <summary>
        /// Builds an order from explicit values: tradable and route ids come from instr, which must
        /// not be null; creation time is DateTime.MinValue, and no quote subscription is made here.
        /// </summary>
        public ProtectiveOrder(TradeHistory.DataCache2 dataCache, App.Alerts.QuoteController quoteController, string orderNumber, int orderType, int buySell, double price, double amount, tt.Account account, IInstrument instr, string bindTo) : base(dataCache, quoteController, orderNumber, instr.TradableId, instr.RouteId, account, amount, price, buySell, DateTime.MinValue)
        {
            this.OrderType = orderType;
            this.Instrument = instr;
            this.BoundOrderId = bindTo;
        }
        /// <summary>
        /// Builds an order from message fields and subscribes to quotes at once. Tag comes from the
        /// base PositionId parsed as an integer, and it becomes 0 when parsing fails or PositionId
        /// is null.
        /// </summary>
        public ProtectiveOrder(TradeHistory.DataCache2 dataCache, App.Alerts.QuoteController quoteController, string orderNumber, string tradableId, int type, double amount, double price, int operation, int validity, string bindTo, DateTime created, bool active, int routeId, tt.Account acc) : base(dataCache, quoteController, orderNumber, tradableId, routeId, acc, amount, price, operation, created)
        {
            this.OrderType = type;
            this.TimeInForce = validity;
            this.boundOrderId = bindTo;
            this.IsManaged = active;
            int num;
            int.TryParse(this.PositionId, out num);
            this.Tag = num;
            this.Subscribe();
        }
        /// <summary>
        /// Tells newQuote whether the last trade price replaces bid and ask as AveragePrice. A null
        /// instrument or the default price source gives false, Trades always gives true, and
        /// Level1MainOnly gives true only when there is no current session period or that period is
        /// not the main one; any other source gives false.
        /// </summary>
        public static bool ShouldUseSessionQuotes(IInstrument instrument)
        {
            bool result;
            if (instrument == null)
            {
                result = false;
            }
            else
            {
                if (instrument.CurPriceSource == default(tt.CurPriceSource))
                {
                    result = false;
                }
                else
                {
                    tt.CurPriceSource curPriceSource = instrument.CurPriceSource;
                    if (curPriceSource == tt.CurPriceSource.Trades)
                    {
                        result = true;
                    }
                    else
                    {
                        if (curPriceSource == tt.CurPriceSource.Level1MainOnly)
                        {
                            tt.SessionPeriod currentSessionPeriod = instrument.Session.CurrentSessionPeriod;
                            bool flag5 = currentSessionPeriod == null || !currentSessionPeriod.IsMain;
                            result = flag5;
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Unsubscribes from quotes only when an instrument and a data cache exist and the cache's
        /// trade connection is not the trade panel's trade manager; otherwise disposal does
        /// nothing.
        /// </summary>
        public override void Dispose()
        {
            if (this.Instrument != null && this.DataCache != null && this.DataCache.TradeConnection != TradeHistory.TradeApplication.TradePanel.TradeManager)
            {
                this.Unsubscribe();
            }
        }
        /// <summary>
        /// Processes an incoming quote. A type 1 message is used directly; for types 32 and 4 the
        /// instrument's last valid quote is used, and without one the message is ignored, as is
        /// every other type. The chosen quote sets ReferencePrice and AveragePrice, may move a
        /// trailing price, and ends with Changed.
        /// </summary>
        public override void newQuote(QuoteMessage mess)
        {
            Quote1Message lastQuote = null;
            bool flag = mess.Type == 32 || mess.Type == 4;
            bool flag2 = false;
            if (flag)
            {
                lastQuote = this.Instrument.GetLastQuote(tt.QuoteValid.Last);
                if (lastQuote != null)
                {
                    flag2 = true;
                }
            }
            if (mess.Type == 1 || flag2)
            {
                Quote1Message quote1Message = mess.Type == 1 ? ((Quote1Message)mess) : lastQuote;
                double lastPrice = this.Instrument.Level1.getLastPrice(this.Account);
                // A missing bid or ask is replaced by the last price; a present one is adjusted
                // for the account and instrument through the spread methods.
                double num = double.IsNaN(quote1Message.Bid) ? lastPrice : quote1Message.BidSpread(this.Account, this.Instrument);
                double num2 = double.IsNaN(quote1Message.Ask) ? lastPrice : quote1Message.AskSpread(this.Account, this.Instrument);
                // ReferencePrice takes the ask side for Operation 10000 and the bid side
                // otherwise, and falls back to the last price if that side is still NaN.
                this.ReferencePrice = ((this.Operation == 10000) ? num2 : num);
                if (double.IsNaN(this.ReferencePrice))
                {
                    this.ReferencePrice = lastPrice;
                }
                // AveragePrice takes the side opposite to ReferencePrice unless session quotes
                // apply; in that case it becomes the last price and keeps its old value when the
                // last price is NaN.
                if (!ProtectiveOrder.ShouldUseSessionQuotes(this.Instrument))
                {
                    this.AveragePrice = ((this.Operation == 10000) ? num : num2);
                    this.priceUpdated = true;
                    if (double.IsNaN(this.AveragePrice))
                    {
                        this.AveragePrice = lastPrice;
                    }
                }
                else
                {
                    if (!double.IsNaN(lastPrice))
                    {
                        this.AveragePrice = lastPrice;
                        this.priceUpdated = true;
                    }
                }
                // Trailing runs only when the cache allows it, the type is 10034, the order is
                // marked really active, and it is bound to an order or belongs to a position.
                if (this.DataCache.allowTrailingStopOnQuote && this.OrderType == 10034 && this.IsRealActive)
                {
                    if (this.boundOrderId != "-1" || this.PositionId2 != "-1")
                    {
                        // The price moves only one way and only on a better candidate. For
                        // Operation 10000 the candidate is reference plus offset and must be
                        // lower: offset 0.5, price 101, reference 100.2 gives 100.7, which
                        // replaces 101, while reference 100.8 gives 101.3 and changes nothing. A
                        // price of 0 counts as unset and takes any non-zero candidate.
                        if (this.Operation == 10000)
                        {
                            double num3 = this.ReferencePrice + this.TrailingOffset;
                            if (num3 < this.Price || (this.Price == 0.0 && num3 != 0.0))
                            {
                                // Written straight to Price rather than through SetPrice, so only
                                // Updated is raised here and the stop-loss-changed notification is
                                // not sent.
                                this.Price = num3;
                                this.RaiseUpdated();
                            }
                        }
                        else
                        {
                            // The other operations trail upward: offset 0.5, price 99, reference
                            // 99.8 gives 99.3, which is higher, so the price becomes 99.3.
                            double num4 = this.ReferencePrice - this.TrailingOffset;
                            if (num4 > this.Price || (this.Price == 0.0 && num4 != 0.0))
                            {
                                this.Price = num4;
                                this.RaiseUpdated();
                            }
                        }
                    }
                }
                // Raised for every quote that was used, whether or not any price changed.
                this.RaiseChanged();
            }
        }

        /// <summary>
        /// Sets AveragePrice and ReferencePrice from the instrument's last quote with no spread
        /// adjustment: for Operation 10000 the ask and the bid respectively, and the reverse
        /// otherwise. Both stay untouched when there is no last quote.
        /// </summary>
        public double RefreshFromLastQuote()
        {
            Quote1Message lastQuote = this.Instrument.LastQuote;
            double result;
            if (lastQuote == null)
            {
                result = 0.0;
            }
            else
            {
                if (this.Operation == 10000)
                {
                    this.AveragePrice = lastQuote.Ask;
                    this.ReferencePrice = lastQuote.Bid;
                }
                else
                {
                    this.AveragePrice = lastQuote.Bid;
                    this.ReferencePrice = lastQuote.Ask;
                }
                result = 0.0;
            }
            return result;
        }
        /// <summary>
        /// A managed order is never a stop-loss order; otherwise the type must be 10073, 10072,
        /// 10034 or 10033, and StopOrder must find an open position for PositionId2.
        /// </summary>
        public virtual bool IsSLOrder
        {
            get
            {
                bool isManaged = this.IsManaged;
                bool result;
                if (isManaged)
                {
                    result = false;
                }
                else
                {
                    if (this.OrderType != 10073 && this.OrderType != 10072 && this.OrderType != 10034 && this.OrderType != 10033)
                    {
                        result = false;
                    }
                    else
                    {
                        result = (this.StopOrder != null);
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Same rule as IsSLOrder, for the types 10030 and 10071.
        /// </summary>
        public virtual bool IsTPOrder
        {
            get
            {
                bool isManaged = this.IsManaged;
                bool result;
                if (isManaged)
                {
                    result = false;
                }
                else
                {
                    if (this.OrderType != 10030 && this.OrderType != 10071)
                    {
                        result = false;
                    }
                    else
                    {
                        result = (this.StopOrder != null);
                    }
                }
                return result;
            }
        }
        public bool IsProtective
        {
            get
            {
                return this.IsSLOrder || this.IsTPOrder;
            }
        }

        /// <summary>A stop-loss or take-profit order of a parent (= IsProtective), as the scalper's tools ask it.</summary>
        public bool IsStopOrTakeOrder() => this.IsProtective;

        /// <summary>A stop-type order: stop, trailing stop or stop limit (the types whose price is a trigger).</summary>
        public bool IsStopOrder() => this.OrderType == 10073 || this.OrderType == 10034 || this.OrderType == 10072;

        /// <summary>The id of the order or position this one is bound to (= BoundOrderId).</summary>
        public string GetBoundPositionId() => this.BoundOrderId;

        /// <summary>The order's own stop-loss order (its bound SL child), null when it has none.</summary>
        public ProtectiveOrder GetStopLossOrder() => this.GetLinkedOrders().FirstOrDefault(o => o.IsSLOrder);
        /// <summary>
        /// A protective order gets an empty list. Otherwise every order in the trade manager's
        /// layer store is scanned on each call, and those whose BoundOrderId equals this order's
        /// base PositionId, not PositionId2, are returned.
        /// </summary>
        public List<ProtectiveOrder> GetLinkedOrders()
        {
            bool isProtective = this.IsProtective;
            List<ProtectiveOrder> result;
            if (isProtective)
            {
                result = new List<ProtectiveOrder>();
            }
            else
            {
                result = TradeHistory.TradeApplication.Instance.TradeManager.LayerStore.GetAllOrders(true).Where(new Func<ProtectiveOrder, bool>(this.IsBoundToThis)).ToList<ProtectiveOrder>();
            }
            return result;
        }
        /// <summary>
        /// Looks boundOrderId up among positions first and, when none is found, returns whatever
        /// the order lookup gives; DataCache must be set.
        /// </summary>
        public PositionBase BoundOrder
        {
            get
            {
                PositionBase order = this.DataCache.OpenOrdersCache.FindPositionBy(this.boundOrderId);
                if (order == null)
                {
                    order = this.DataCache.OpenOrdersCache.FindOrder(this.boundOrderId);
                }
                return order;
            }
        }
        /// <summary>
        /// Returns null for the "-1" id without a lookup; IsSLOrder and IsTPOrder rely on this
        /// property to require an open position.
        /// </summary>
        public Position2 StopOrder
        {
            get
            {
                bool flag = this.PositionId2 == "-1";
                Position2 result;
                if (flag)
                {
                    result = null;
                }
                else
                {
                    result = this.DataCache.OpenOrdersCache.FindPosition(this.PositionId2);
                }
                return result;
            }
        }
        /// <summary>
        /// Appends "-SL" or "-TP"; for example "1234" with isStop true gives "1234-SL".
        /// TryParseBoundOrderId reverses this.
        /// </summary>
        public static string BuildBoundOrderId(string orderNumber, bool isStop)
        {
            return string.Format("{0}-{1}", orderNumber, isStop ? "SL" : "TP");
        }
        /// <summary>
        /// Strips a trailing "-SL" or "-TP", three characters, and reports which one it was:
        /// "1234-TP" gives "1234", isStop false and true as the result. Any other id comes back
        /// unchanged with false; orderId must not be null.
        /// </summary>
        public static bool TryParseBoundOrderId(string orderId, out string boundOrderId, out bool isStop)
        {
            bool flag = orderId.EndsWith("-SL") || orderId.EndsWith("-TP");
            bool result;
            if (flag)
            {
                boundOrderId = orderId.Remove(orderId.Length - 3);
                isStop = orderId.EndsWith("-SL");
                result = true;
            }
            else
            {
                boundOrderId = orderId;
                isStop = false;
                result = false;
            }
            return result;
        }
        public DateTime LastUpdateTime
        {
            get
            {
                return this.lastUpdateTime;
            }
            set
            {
                this.lastUpdateTime = value;
            }
        }
        /// <summary>
        /// Distance newQuote keeps between ReferencePrice and the trailing price; ApplyOpenOrder
        /// copies it from the message.
        /// </summary>
        public double TrailingOffset
        {
            get
            {
                return this.trailingOffset;
            }
            set
            {
                this.trailingOffset = value;
            }
        }
        public string ExternalId
        {
            get
            {
                return this.externalId;
            }
            set
            {
                this.externalId = value;
            }
        }
        public int? ExternalStatus
        {
            get
            {
                return this.externalStatus;
            }
            set
            {
                this.externalStatus = value;
            }
        }
        /// <summary>
        /// Null when the message carried no value; IsActivatedLimit treats null as false.
        /// </summary>
        public bool? IsActivated
        {
            get
            {
                return this.isActivated;
            }
            set
            {
                this.isActivated = value;
            }
        }
        public double AverageFilledPrice
        {
            get
            {
                return this.averageFilledPrice;
            }
            internal set
            {
                this.averageFilledPrice = value;
            }
        }
        public LorbeVik.Cache.Orders.OrderExecutionType? ExecutionType
        {
            get
            {
                return this.executionType;
            }
            internal set
            {
                this.executionType = value;
            }
        }
        /// <summary>
        /// Overwrites the order's state from one open-order message and raises Changed once at the
        /// end; Instrument is not touched. Status is replaced only when the message has one, and
        /// then StatusChanged fires before Changed.
        /// </summary>
        internal void ApplyOpenOrder(OpenOrderMessage message)
        {
            this.Amount = message.Quantity;
            this.BoundOrderId = message.BoundToOrderId;
            this.OcoGroupId = message.OCOGroupID;
            this.TimeInForce = message.TimeInForce;
            this.Price = message.Price;
            this.OrderType = message.OrderType;
            this.CreatedAt = message.UTCDateTime;
            this.Account = this.DataCache.AccountCache.FindAccount(message.Account);
            this.Comment = message.Comment;
            this.IsAutoTrade = message.AutoTradeOrder;
            this.FilledQuantity = message.SharesFilled;
            this.FilledPrice = message.EverageFilledPrice;
            // StopLoss and TakeProfit are base members set from the message's limit fields,
            // separate from the StopLossPrice and TakeProfitPrice values and their kinds set
            // below.
            this.StopLoss = message.StopLossLimit;
            this.TakeProfit = message.TakeProfitLimit;
            this.ExpireTime = message.ExpireTime;
            this.TrailingOffset = message.TrStopOffset;
            this.Profit = message.InitMargin;
            this.DisclosedQuantity = message.DisClosedQuantity;
            this.ExternalId = message.ExternalId;
            this.ExternalStatus = message.ExternalStatus;
            this.IsActivated = message.IsActivated;
            this.ContractCount = message.OrderGroupId;
            this.OrderCreatedByUser = message.OrderCreatedByUser;
            this.IsRealActive = message.RealActive;
            this.ClientOrderId = message.ClientOrderId;
            this.TakeProfitPrice = message.TakeProfitPriceValue;
            this.StopLossPrice = message.StopLossPriceValue;
            this.StopLossLimitPrice = message.StopLossLimitPriceValue;
            this.TpPriceType = message.TakeProfitPriceType;
            this.SlPriceType = message.StopLossPriceType;
            this.AverageFilledPrice = message.AverageFilledPrice;
            this.RemoteId = message.RemoteID;
            this.PositionId2 = message.PositionId;
            this.StopLimit = message.StopLimit;
            this.LastUpdateTime = message.LastUpdateTime;
            // With no status in the message, the previous status is kept.
            if (message.OrderStatus != null)
            {
                this.Status = message.OrderStatus.Value;
            }
            this.ProductCategory = message.ProductType;
            this.ExecutionType = message.ExecutionType;
            this.slTpTriggerPrice = message.SLTPTriggerPrice;
            this.slTriggerPrice = message.SLTriggerPrice;
            this.tpTriggerPrice = message.TPTriggerPrice;
            this.RaiseChanged();
        }
        private bool IsBoundToThis(ProtectiveOrder order)
        {
            return order.BoundOrderId == this.PositionId;
        }
        /// <summary>
        /// Marker for no binding: it matches boundOrderId's default and the "-1" the class compares
        /// against.
        /// </summary>
        protected const string NoBinding = "-1";
        /// <summary>
        /// NaN marks each of these three values as absent until ApplyOpenOrder sets them.
        /// </summary>
        private double stopLossPrice = double.NaN;
        private double stopLossLimitPrice = double.NaN;
        private double takeProfitPrice = double.NaN;
        private App.Alerts.OffsetType slPriceType;
        private App.Alerts.OffsetType tpPriceType;
        private int orderType;
        private string positionId;
        private LorbeVik.Cache.Orders.OrderStatus status;
        private string remoteId = "";
        private bool isModified;
        private double filledQuantity;
        private double filledPrice;
        private double stopLimit;
        private int timeInForce;
        private DateTime expireTime;
        private string shortName;
        private string displaySymbol;
        private Charting.SettingsChangedHandler updated;
        private EventHandler statusChanged;
        private string ocoGroupId;
        private string clientOrderId;
        private double disclosedQuantity;
        private bool isAutoTrade;
        private bool isManaged;
        private bool isRealActive;
        public com.TalnoNor.Trading.commons.TriggerPrice? slTpTriggerPrice;
        /// <summary>
        /// The price kind that triggers this order when it is itself a stop loss or take profit.
        /// </summary>
        public com.TalnoNor.Trading.commons.TriggerPrice? TriggerType => this.slTpTriggerPrice;

        // The getters the orders panels and the order entry call.
        public string GetId() => this.PositionId;

        public override int GetOrderType() => this.OrderType;

        public LorbeVik.Cache.Orders.OrderStatus GetStatus() => this.Status;

        public double GetTrailingDistance() => this.TrailingOffset;

        /// <summary>
        /// Returns the same value as GetStatus; GetExpireTime and GetExpirationDate likewise both
        /// return ExpireTime, and GetDisclosedQuantity and GetDisplayQuantity both return
        /// DisclosedQuantity.
        /// </summary>
        public LorbeVik.Cache.Orders.OrderStatus GetOrderStatus() => this.Status;

        public int GetTimeInForce() => this.TimeInForce;

        public DateTime GetExpirationDate() => this.ExpireTime;

        public DateTime GetExpireTime() => this.ExpireTime;

        /// <summary>The shown (disclosed) part of the order's quantity; 0 when all of it is shown.</summary>
        public double GetDisplayQuantity() => this.DisclosedQuantity;

        /// <summary>
        /// Returns StopLimit, the message's stop limit field, not the stop-loss value.
        /// </summary>
        public double GetStopPrice() => this.StopLimit;

        public double GetFilledQuantity() => this.FilledQuantity;

        public double GetRemainingQuantity() => this.RemainingQuantity;

        public double GetDisclosedQuantity() => this.DisclosedQuantity;

        public double GetAverageFillPrice() => this.AverageFilledPrice;

        public string GetRemoteId() => this.RemoteId;

        public string GetOcoGroupId() => this.OcoGroupId;

        /// <summary>The id of the order this one is bound to; "-1" when none.</summary>
        public string GetBindToId() => string.IsNullOrEmpty(this.BoundOrderId) ? "-1" : this.BoundOrderId;

        public string GetExternalOrderId() => this.ExternalId;

        public int? GetExternalStatus() => this.ExternalStatus;

        /// <summary>The position the order belongs to.</summary>
        public string GetPositionId() => this.PositionId2;

        public IInstrument BaseInstrument => this.Instrument;

        public string GetRoute() => this.RouteName;

        public string GetTraderId() => this.OrderCreatedByUser;

        public double GetStopLossPrice() => this.StopLossPrice;

        /// <summary>The stop-loss value as set (NaN: none; its kind is SlPriceType), = GetStopLossPrice.</summary>
        public double GetStopLoss() => this.StopLossPrice;

        /// <summary>The take-profit value as set (NaN: none; its kind is TpPriceType), = GetTakeProfitPrice.</summary>
        public double GetTakeProfit() => this.TakeProfitPrice;

        public double GetTakeProfitPrice() => this.TakeProfitPrice;

        /// <summary>The take-profit's price (NaN when the order has none), as the scalper's take-profit marker reads it.</summary>
        public double GetTpPrice() => this.HasTP ? this.TakeProfit : double.NaN;

        public double GetStopLossLimitPrice() => this.StopLossLimitPrice;

        /// <summary>The stop-loss limit value as set (NaN: none), = GetStopLossLimitPrice.</summary>
        public double GetStopLossLimit() => this.StopLossLimitPrice;

        /// <summary>
        /// The offsets are the tick properties: computed in ticks from the order price for
        /// Price-kind values, and the raw distance for any other kind.
        /// </summary>
        public double GetStopLossOffset() => this.StopLossTicks;

        public double GetTakeProfitOffset() => this.TakeProfitTicks;

        public double GetStopLossLimitOffset() => this.StopLossLimitTicks;

        /// <summary>
        /// Trigger kinds for each leg, copied from the message; PriceTrigger and TriggerType both
        /// return the combined slTpTriggerPrice.
        /// </summary>
        public com.TalnoNor.Trading.commons.TriggerPrice? StopLossTrigger => this.slTriggerPrice;

        public com.TalnoNor.Trading.commons.TriggerPrice? TakeProfitTrigger => this.tpTriggerPrice;

        public com.TalnoNor.Trading.commons.TriggerPrice? PriceTrigger => this.slTpTriggerPrice;

        public double GetTrailingOffset() => this.TrailingOffset;
        public com.TalnoNor.Trading.commons.TriggerPrice? slTriggerPrice;
        public com.TalnoNor.Trading.commons.TriggerPrice? tpTriggerPrice;
        /// <summary>
        /// Set to true by newQuote whenever AveragePrice is taken from a quote.
        /// </summary>
        public bool priceUpdated;
        private Hashtable attributes = new Hashtable();
        private string boundOrderId = "-1";
        /// <summary>
        /// NaN until the first quote newQuote uses, and the base for the trailing price there.
        /// </summary>
        public double ReferencePrice = double.NaN;
        private string orderCreatedByUser = "";
        private DateTime lastUpdateTime;
        private double trailingOffset;
        private string externalId;
        private int? externalStatus;
        private bool? isActivated;
        private double averageFilledPrice;
        private LorbeVik.Cache.Orders.OrderExecutionType? executionType;
        public string Note;
    }
}
