/*
 * Supplies data-source details for an instrument. DataSourceInfo is a record of nine display
 * strings. InstrumentDataSourceWatcher follows one instrument at a time, decides whether its
 * source may be shown, and manages its quote subscription. ApplyInstrument is the entry point: it
 * drops the old subscription, computes entitlement and the source state, and subscribes only when
 * the view is expanded. Each quote raises OnNewQuote, and callers then call GetInfo to rebuild the
 * strings from the instrument's calculator; Dispose releases the subscription.
 */
using System;
using com.TalnoNor.Trading.message;
using Trading.Orders;
using bq;
using ap;

namespace App.Trading.MultiInstruments
{
    public class DataSourceInfo
    {
        private string mDataSourceName;
        public string DataSourceName
        {
            get { return mDataSourceName; }
            set { mDataSourceName = value; }
        }

        private string mDataSourceVendor;
        public string DataSourceVendor
        {
            get { return mDataSourceVendor; }
            set { mDataSourceVendor = value; }
        }

        private string mDataSourceDelay;
        public string DataSourceDelay
        {
            get { return mDataSourceDelay; }
            set { mDataSourceDelay = value; }
        }

        private string mDataTelroNextus;
        public string DataTelroNextus
        {
            get { return mDataTelroNextus; }
            set { mDataTelroNextus = value; }
        }

        private string mDataSourceLevel;
        public string DataSourceLevel
        {
            get { return mDataSourceLevel; }
            set { mDataSourceLevel = value; }
        }

        private string mDataSourceUpdates;
        public string DataSourceUpdates
        {
            get { return mDataSourceUpdates; }
            set { mDataSourceUpdates = value; }
        }

        private string mDataSourceCode;
        public string DataSourceCode
        {
            get { return mDataSourceCode; }
            set { mDataSourceCode = value; }
        }

        private string mDataSourceMode;
        public string DataSourceMode
        {
            get { return mDataSourceMode; }
            set { mDataSourceMode = value; }
        }

        private string mDataSourceNote;
        public string DataSourceNote
        {
            get { return mDataSourceNote; }
            set { mDataSourceNote = value; }
        }

        public static DataSourceInfo CreateNotAvailable()
        {
            // Every field gets the same localized "not available" text, so a view can show it
            // without null checks.
            string na = global::Charting.Localization2.Translate("general.N_A");
            return new DataSourceInfo()
            {
                DataSourceName = na,
                DataSourceVendor = na,
                DataSourceDelay = na,
                DataTelroNextus = na,
                DataSourceLevel = na,
                DataSourceUpdates = na,
                DataSourceCode = na,
                DataSourceMode = na,
                DataSourceNote = na,
            };
        }

        /// <summary>
        /// Copies all nine values from the source, including nulls; the source must not be null.
        /// </summary>
        public void CopyFrom(DataSourceInfo from)
        {
            DataSourceName = from.DataSourceName;
            DataSourceVendor = from.DataSourceVendor;
            DataSourceDelay = from.DataSourceDelay;
            DataTelroNextus = from.DataTelroNextus;
            DataSourceLevel = from.DataSourceLevel;
            DataSourceUpdates = from.DataSourceUpdates;
            DataSourceCode = from.DataSourceCode;
            DataSourceMode = from.DataSourceMode;
            DataSourceNote = from.DataSourceNote;
        }
    }

    internal sealed class InstrumentDataSourceWatcher : IQuoteSource, IDisposable, IQuoteListener
    {
        private IInstrument mInstrument;
        /// <summary>
        /// Instrument
        /// </summary>
        public IInstrument Instrument
        {
            get { return mInstrument; }
        }

        private bool mIsAllowDataSource;
        /// <summary>
        /// Permission of connection to source of data
        /// </summary>
        public bool IsAllowDataSource
        {
            get { return mIsAllowDataSource; }
            private set { mIsAllowDataSource = value; }
        }

        private DataTelroNexte mDataSourceAllowedState;
        /// <summary>
        /// Source setup correctness verification status
        /// </summary>
        public DataTelroNexte DataSourceAllowedState
        {
            get { return mDataSourceAllowedState; }
            private set { mDataSourceAllowedState = value; }
        }

        /// <summary>
        /// Static, so one value is shared by all watchers; it is set once in the static constructor
        /// and stays null when the localization key is absent.
        /// </summary>
        private static readonly String mCustomText;
        /// <summary>
        /// Custom displayed text
        /// </summary>
        public String CustomText
        {
            get { return mCustomText; }
        }

        /// <summary>
        /// Whether the data is delayed
        /// </summary>
        public bool IsDelayedDataSource
        {
            get
            {
                // Reports the calculator's HasDayBarUpdates result, and false when there is no
                // instrument or calculator.
                return mInstrument?.DataSourceCalculator?.HasDayBarUpdates() ?? false;
            }
        }

        static InstrumentDataSourceWatcher()
        {
            // When this key exists, CustomText is non-empty, and Subscribe and Unsubscribe both
            // return early for every watcher.
            if (Localizer.HasKey("controls.DataSource.CustomText"))
                mCustomText = global::Charting.Localization2.Translate("controls.DataSource.CustomText");
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public InstrumentDataSourceWatcher()
        {
        }

        /// <summary>
        /// Indicates about instrument change
        /// </summary>
        /// <param name="inst">New instrument</param>
        /// <param name="collapsed">Whether the source selection form is folded</param>
        /// <returns> whether it is necessary to wait for update from the source</returns>
        public bool ApplyInstrument(IInstrument inst, bool collapsed)
        {
            // The object casts force a reference comparison; reapplying the same instrument,
            // including null twice, keeps the current subscription and returns true.
            if ((object)inst == (object)this.mInstrument)
                return true;
            // The old instrument is released before mInstrument is replaced, because Unsubscribe
            // acts on the current Instrument.
            Unsubscribe();
            mInstrument = inst;
            // Entitlement is false when the instrument, its data cache or its risk cache is
            // missing.
            this.IsAllowDataSource = mInstrument?.DataCache?.TradeRiskCache?.IsInstrumentEntitled(mInstrument) ?? false;
            this.DataSourceAllowedState = GetDataSourceAllowedState();
            // An expanded view with an unusable source returns false without subscribing. A
            // collapsed view always returns true and never subscribes here.
            if (DataSourceAllowedState != DataTelroNexte.OK_SRC && !collapsed)
                return false;
            if (!collapsed)
                Subscribe();
            return true; ;
        }

        /// <summary>
        /// Subscription to the Quote stream for the updating data source info
        /// </summary>
        public void Subscribe()
        {
            // Subscribes only when there is an instrument, it is entitled, no custom text replaces
            // the data, and the source state is OK_SRC.
            IInstrument inst = this.Instrument;
            if (inst == null)
                return;
            if (!IsAllowDataSource)
                return;
            if (!String.IsNullOrEmpty(this.CustomText))
                return;
            if (DataSourceAllowedState != DataTelroNexte.OK_SRC)
                return;
            inst.SubscribeListener(this, TradeHistory.SubscriptionFlags.Quote, TradeHistory.SubscriptionSource.Request, true);
        }

        /// <summary>
        /// Unsubscribe from the Quote stream
        /// </summary>
        public void Unsubscribe()
        {
            IInstrument inst = this.Instrument;
            if (inst == null)
                return;
            // This mirrors the custom-text check in Subscribe, since with custom text no
            // subscription was made.
            if (!String.IsNullOrEmpty(this.CustomText))
                return;
            inst.UnsubscribeListener(this, TradeHistory.SubscriptionFlags.Quote, TradeHistory.SubscriptionSource.Request);
        }

        private DataSourceInfo mRow;

        /// <summary>
        /// Returns data source state
        /// </summary>
        public DataSourceInfo GetInfo()
        {
            // The cached row is cleared on each quote; without one the strings are rebuilt from
            // the calculator on every call.
            if (mRow != null)
                return mRow;
            var calc = Instrument?.DataSourceCalculator;
            if (calc == null)
                return DataSourceInfo.CreateNotAvailable();
            // Fills the nine fields in order from the calculator's last price and size, day high,
            // bid and bid size, day low, ask and ask size, and day close texts.
            return new DataSourceInfo()
            {
                DataSourceName = calc.GetLastPrice(),
                DataSourceVendor = calc.GetLastSize(),
                DataSourceDelay = calc.GetDayHighText(),
                DataTelroNextus = calc.GetBidText(),
                DataSourceLevel = calc.GetBidSizeText(),
                DataSourceUpdates = calc.GetDayLowText(),
                DataSourceCode = calc.GetAskText(),
                DataSourceMode = calc.GetAskSizeText(),
                DataSourceNote = calc.GetDayCloseText(),
            };
        }

        public void newQuote(QuoteMessage message)
        {
            // Clears the cached row before notifying, so handlers that call GetInfo get fresh
            // values.
            mRow = null;
            OnNewQuote?.Invoke();
        }

        /// <summary>
        /// Quote arrival callback
        /// </summary>
        public event Action OnNewQuote;

        /// <summary>
        /// The checks run in order: no instrument or an empty source gives MISSING_SRC; a source
        /// that links to the instrument itself with no supported routes gives WRONG_ROUTE_SRC;
        /// anything else gives OK_SRC.
        /// </summary>
        private DataTelroNexte GetDataSourceAllowedState()
        {
            if (mInstrument == null)
                return DataTelroNexte.MISSING_SRC;
            if (mInstrument.InstrumentDescription.IsDataSourceEmpty())
                return DataTelroNexte.MISSING_SRC;
            if (mInstrument.InstrumentDescription.IsDataSourceLinkHimself() && mInstrument.RoutesSupported.Count == 0)
                return DataTelroNexte.WRONG_ROUTE_SRC;
            return DataTelroNexte.OK_SRC;
        }

        /// <summary>
        /// Clearing of resources
        /// </summary>
        public void Dispose()
        {
            // Releases the quote subscription on the current instrument; the instrument reference
            // is kept.
            this.Unsubscribe();
        }
    }
}
