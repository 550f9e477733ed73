/*
 * Holds the chart-side data types for loading history, filtering quotes and building
 * spread-adjusted market depth. HistoryRequest describes one history load: instrument keys, a tick
 * range, flags and a shared progress holder that LoadProgress turns into status text.
 * HistoryCatalog, HistoryFile and HistoryFileComparer describe stored history and order it by
 * time. CashFilter decides from its broker ids and volume mode whether a quote passes, and
 * round-trips through JSON. SpreadBook takes level-2 quotes for one instrument into a raw bid book
 * and a raw ask book, and reprices them into a bid book and an ask book for each spread plan,
 * created on first request.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using App.Alerts;
using Core.Json;
using TradeHistory;
using OrderTypes;

using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.message;

using Newtonsoft.Json;

using LorbeVik.Cache.Instruments;

namespace Charting3
{
    public partial class HistoryRequest
    {
        public int Priority;
        public EventHandler UserInDataHandler;
        /// <summary>Called when the reload the request started has finished (set once by the chart source).</summary>
        public EventHandler Callback;
        public string Comment;

        /// <summary>
        /// The access token of the cluster the history stream for this request is opened on; the
        /// cluster processor stamps it before it sends the request.
        /// </summary>
        private string clusterToken;

        public void SetClusterToken(string token) { clusterToken = token; }

        public string GetClusterToken() { return clusterToken; }
        public string InstrumentsAccount;
        string m_RouteId;
        string m_TradableId;
        InstrumentDescription m_InstrumentDescription;
        IInstrument m_Instrument;
        bool m_IsEnabled;
        bool m_IsLoaded;
        bool m_IsReady;
        int? m_Limit;
        public Action<List<BaseInterval>> RepeatNotifier;
        TimeFrameInfo m_Options;
        bool m_IsPinned;
        string m_Label;
        bool m_IsHistoryLoaded;
        bool m_IsTicksLoaded;
        bool m_IsRealtime;
        bool m_IsSpread;
        bool m_IsOnline;
        bool m_IsRecalculated;
        LoadProgress m_Progress;

        /// <summary>
        /// Ticks of the requested range. A value of -1 at either end marks it unset, and HasRange
        /// is true only when neither end is -1.
        /// </summary>
        public long StartTicks = -1L;
        public long EndTicks = -1L;

        /// <summary>
        /// New requests start visible on the chart, auto-updating and in Partial mode, which has
        /// the same value as Backward and Desc.
        /// </summary>
        bool m_ShowOnChart = true;
        bool m_AutoUpdate = true;
        RequestMode m_Mode = RequestMode.Partial;

        #region Public Props
        public string RouteId
        {
            get { return m_RouteId; }
            set { m_RouteId = value; }
        }

        public string TradableId
        {
            get { return m_TradableId; }
            set { m_TradableId = value; }
        }

        public InstrumentDescription Description
        {
            get { return m_InstrumentDescription; }
            private set { m_InstrumentDescription = value; }
        }

        public IInstrument Instrument
        {
            get { return m_Instrument; }
        }

        public Boolean IsEnabled
        {
            get { return m_IsEnabled; }
            set { m_IsEnabled = value; }
        }

        /// <summary>
        /// new DateTime(long) throws ArgumentOutOfRangeException for negative ticks, so this getter
        /// throws while StartTicks is still -1. Read it only when HasRange is true.
        /// </summary>
        public System.DateTime StartTime
        {
            get { return new System.DateTime(StartTicks); }
        }

        /// <summary>
        /// Same rule as StartTime: this throws while EndTicks is still -1.
        /// </summary>
        public System.DateTime EndTime
        {
            get { return new System.DateTime(EndTicks); }
        }

        public Boolean IsLoaded
        {
            get { return m_IsLoaded; }
            set { m_IsLoaded = value; }
        }

        public Boolean IsReady
        {
            get { return m_IsReady; }
            set { m_IsReady = value; }
        }

        public Boolean ShowOnChart
        {
            get { return m_ShowOnChart; }
            set { m_ShowOnChart = value; }
        }

        public Boolean AutoUpdate
        {
            get { return m_AutoUpdate; }
            set { m_AutoUpdate = value; }
        }

        public bool HasRange
        {
            get
            {
                return StartTicks != -1 && EndTicks != -1;
            }
        }

        public RequestMode Mode
        {
            get { return m_Mode; }
            set { m_Mode = value; }
        }

        public int? Limit
        {
            get { return m_Limit; }
            set { m_Limit = value; }
        }

        public TimeFrameInfo Options
        {
            get { return m_Options; }
            set { m_Options = value; }
        }

        public Boolean IsPinned
        {
            get { return m_IsPinned; }
            set { m_IsPinned = value; }
        }

        public string Label
        {
            get { return m_Label; }
            set { m_Label = value; }
        }

        public Boolean IsHistoryLoaded
        {
            get { return m_IsHistoryLoaded; }
            set { m_IsHistoryLoaded = value; }
        }

        public Boolean IsTicksLoaded
        {
            get { return m_IsTicksLoaded; }
            set { m_IsTicksLoaded = value; }
        }

        public Boolean IsRealtime
        {
            get { return m_IsRealtime; }
            set { m_IsRealtime = value; }
        }

        public Boolean IsSpread
        {
            get { return m_IsSpread; }
            set { m_IsSpread = value; }
        }

        public Boolean IsOnline
        {
            get { return m_IsOnline; }
            set { m_IsOnline = value; }
        }

        public Boolean IsRecalculated
        {
            get { return m_IsRecalculated; }
            set { m_IsRecalculated = value; }
        }

        public LoadProgress Progress
        {
            get
            {
                return m_Progress;
            }
            set
            {
                m_Progress = value;
            }
        }

        #endregion

        /// <summary>
        /// Options is created here, so a request built by either constructor starts with a non-null
        /// Options. The copy constructor then replaces it with the source's duplicate.
        /// </summary>
        public HistoryRequest()
        {
            Options = new TimeFrameInfo();
        }

        /// <summary>
        /// Options becomes hp.Options.Duplicate(), so hp.Options must not be null. The delegate
        /// fields, Instrument and Progress are assigned as references, so the copy calls the same
        /// handlers as the source and reports into the same LoadProgress object.
        /// </summary>
        public HistoryRequest(HistoryRequest hp) : this()
        {
            RouteId = hp.RouteId;
            TradableId = hp.TradableId;
            m_Instrument = hp.Instrument;
            Priority = hp.Priority;
            UserInDataHandler = hp.UserInDataHandler;
            Callback = hp.Callback;
            Comment = hp.Comment;
            IsEnabled = hp.IsEnabled;
            StartTicks = hp.StartTicks;
            EndTicks = hp.EndTicks;
            Options = hp.Options.Duplicate();
            IsLoaded = hp.IsLoaded;
            InstrumentsAccount = hp.InstrumentsAccount;
            IsReady = hp.IsReady;
            ShowOnChart = hp.ShowOnChart;
            AutoUpdate = hp.AutoUpdate;
            Label = hp.Label;
            IsHistoryLoaded = hp.IsHistoryLoaded;
            IsTicksLoaded = hp.IsTicksLoaded;
            IsRealtime = hp.IsRealtime;
            IsSpread = hp.IsSpread;
            Mode = hp.Mode;
            IsRecalculated = hp.IsRecalculated;
            Limit = hp.Limit;
            RepeatNotifier = hp.RepeatNotifier;
            Progress = hp.Progress;
            Description = hp.Description;
        }

        /// <summary>
        /// Takes TradableId, Description and RouteId from the instrument so the key fields match
        /// it, and stores the route as its ToString() text. The instrument must not be null,
        /// because its members are read at once.
        /// </summary>
        public void SetInstrument(IInstrument instrument)
        {
            m_Instrument = instrument;
            this.TradableId = instrument.TradableId;
            Description = instrument.InstrumentDescription;
            this.RouteId = instrument.RouteId.ToString();
        }

        /// <summary>
        /// Joins the tradable id and the route id with a colon and writes null parts as empty
        /// strings. For example, TradableId "ABC" with RouteId null gives "ABC:", and both null
        /// give ":".
        /// </summary>
        public string GetKey()
        {
            string tradableId = this.TradableId != null ? this.TradableId : "";
            string routeId = this.RouteId != null ? this.RouteId : "";

            return String.Join(":", new string[] { tradableId, routeId });
        }

        /// <summary>
        /// Both overloads do nothing while Progress is null, so callers can report stages without
        /// checking that a progress holder was attached.
        /// </summary>
        public void SetProgressState(HistoryPeriod action)
        {
            if (Progress != null)
            {
                Progress.Stage = action;
            }
        }

        public void SetProgressState(HistoryPeriod action, int percent)
        {
            if (Progress != null)
            {
                Progress.Stage = action;
                Progress.ProcessedHistoryPercent = percent;
            }
        }

        /// <summary>
        /// The order the stores read history in: Forward (oldest first; with a limit the oldest
        /// records are kept) or Backward (with a limit the newest records are kept).
        /// </summary>
        public enum RequestMode
        {
            /// <summary>
            /// Full and Partial are the only distinct values, and the other five names are aliases.
            /// RequestMode.Asc == RequestMode.Full and RequestMode.Desc == RequestMode.Partial are
            /// both true, so a switch can list only one name per value.
            /// </summary>
            Full = 0,
            Partial = 1,
            Forward = Full,
            Ascending = Full,
            Asc = Full,
            Backward = Partial,
            Desc = Partial,
        }
    }

    /// <summary>
    /// A mutable holder that HistoryRequest copies share by reference. SetProgressState writes
    /// Stage and the percent, and GetStatusText turns the fields into text.
    /// </summary>
    public class LoadProgress
    {
        public string StatusText;

        public int ProcessedTicks;
        public int ProcessedHistoryPercent;

        public HistoryPeriod Stage;

        /// <summary>
        /// Only BuildHistory and LoadHistoryPercent embed counters. With ProcessedHistoryPercent 40
        /// and ProcessedTicks 1200, BuildHistory ends in "Processed history 40%... Processed ticks
        /// 1200...". An unlisted stage gives an empty string, and the StatusText field is never
        /// read here.
        /// </summary>
        public string GetStatusText()
        {
            switch (Stage)
            {
                case HistoryPeriod.Sorting:
                    return "Analize intervals...";
                case HistoryPeriod.Build:
                    return "Build aggreagtion...";
                case (HistoryPeriod.BuildHistory):
                    return string.Format("Build aggreagtion... Processed history {0}%... Processed ticks {1}...",
                        ProcessedHistoryPercent,
                        ProcessedTicks);
                case HistoryPeriod.Loading:
                    return "Loading...";
                case HistoryPeriod.LoadHistory:
                    return "Load history from server...";
                case HistoryPeriod.LoadHistoryPercent:
                    return string.Format("Load history from server... {0}%", ProcessedHistoryPercent);
                default:
                    return "";
            }
        }
    }

    /// <summary>
    /// Describes one history folder for a symbol and exchange. Only FolderPath is set by the
    /// constructor; counts, sizes, time bounds and Files are filled through the public members.
    /// </summary>
    public class HistoryCatalog : IComparable<HistoryCatalog>
    {
        string m_folderPath;
        string m_symbol;
        string m_exchange;
        bool m_isValid;
        int m_fileCount;
        long m_totalBytes;
        DateTime m_lastWrite;
        DateTime m_firstTime;
        DateTime m_lastTime;
        DateTime m_scanTime;
        Int32 m_depth;
        public Int32 Width;
        public Int32 Height;
        Int32 m_version;
        public Int32 Offset;
        Int32 m_level;

        public string FolderPath
        {
            get { return m_folderPath; }
            set { m_folderPath = value; }
        }

        public string Symbol
        {
            get { return m_symbol; }
            set { m_symbol = value; }
        }

        public string Exchange
        {
            get { return m_exchange; }
            set { m_exchange = value; }
        }

        public bool IsValid
        {
            get { return m_isValid; }
            set { m_isValid = value; }
        }

        string m_suffix = "";
        ChartElements m_kind = ChartElements.All;
        public List<HistoryFile> Files = new List<HistoryFile>();

        public HistoryCatalog(string historyFolder)
        {
            this.m_folderPath = historyFolder;

        }

        public int FileCount
        {
            get { return m_fileCount; }
            set { m_fileCount = value; }
        }

        public long TotalBytes
        {
            get { return m_totalBytes; }
            set { m_totalBytes = value; }
        }

        public DateTime LastWrite
        {
            get { return m_lastWrite; }
            set { m_lastWrite = value; }
        }

        public DateTime FirstTime
        {
            get { return m_firstTime; }
            set { m_firstTime = value; }
        }

        public DateTime LastTime
        {
            get { return m_lastTime; }
            set { m_lastTime = value; }
        }

        public DateTime ScanTime
        {
            get { return m_scanTime; }
            set { m_scanTime = value; }
        }

        public Int32 Depth
        {
            get { return m_depth; }
            set { m_depth = value; }
        }

        public Int32 Version
        {
            get { return m_version; }
            set { m_version = value; }
        }

        public Int32 Level
        {
            get { return m_level; }
            set { m_level = value; }
        }

        public string Suffix
        {
            get { return m_suffix; }
            set { m_suffix = value; }
        }

        public ChartElements Kind
        {
            get { return m_kind; }
            set { m_kind = value; }
        }

        /// <summary>
        /// Orders catalogs by LastWrite alone, so sorting puts the least recently written catalog
        /// first. Catalogs with equal LastWrite compare as equal.
        /// </summary>
        public int CompareTo(HistoryCatalog other)
        {
            return m_lastWrite.CompareTo(other.m_lastWrite);
        }
    }

    public class HistoryFileComparer : IComparer<HistoryFile>
    {
        #region IComparer<HistoryFile> Members

        /// <summary>
        /// Two files are ordered by start time, then by end time. This returns 0 only when both
        /// files have the same start and the same end.
        /// </summary>
        public int Compare(HistoryFile file1, HistoryFile file2)
        {
            int result = DateTime.Compare(file1.StartTime, file2.StartTime);
            if (result == 0)
            {
                result = DateTime.Compare(file1.EndTime, file2.EndTime);
            }
            return result;
        }

        #endregion
    }

    public class HistoryFile : IComparable<HistoryFile>
    {
        public readonly string Path;
        public readonly DateTime StartTime;
        public readonly DateTime EndTime;
        public readonly int BarCount;

        public HistoryFile(string Path, DateTime StartTime, DateTime EndTime, int count)
        {
            this.Path = Path;
            this.StartTime = StartTime;
            this.EndTime = EndTime;
            this.BarCount = count;
        }

        /// <summary>
        /// Uses the current culture's short date and long time patterns, so the text depends on the
        /// machine's culture settings.
        /// </summary>
        public override string ToString()
        {
            return
            this.StartTime.ToShortDateString() + " " +
            this.StartTime.ToLongTimeString() + " - " +
            this.EndTime.ToShortDateString() + " " +
            this.EndTime.ToLongTimeString();
        }

        #region IComparable<HistoryFile> Members

        /// <summary>
        /// Compares start times only, so two files that start together compare equal even when
        /// their ends differ. Use HistoryFileComparer when the end time must break the tie.
        /// </summary>
        public int CompareTo(HistoryFile other)
        {
            return this.StartTime.CompareTo(other.StartTime);
        }

        #endregion
    }

    public class PriceLevel : IComparable<PriceLevel>
    {
        public double Volume;
        public double Price;
        public int Side;

        /// <summary>
        /// Price alone decides the order, with Volume and Side ignored, so levels of different Side
        /// at the same price compare equal.
        /// </summary>
        public int CompareTo(PriceLevel other)
        {
            return this.Price.CompareTo(other.Price);
        }
                
        public PriceLevel(double price, double volume, int side)
        {
            this.Volume = volume;
            this.Price = price;
            this.Side = side;
        }
    }

    /// <summary>
    /// Newtonsoft.Json attributes name the three private fields enabled, brokerids and volumeMode,
    /// and the computed properties carry JsonIgnore, so only those three fields map to JSON.
    /// </summary>
    public class CashFilter
    {
        [JsonProperty("enabled")]
        private bool _enabled;

        [JsonProperty("brokerids")]
        private List<int> _brokerids;

        [JsonProperty("volumeMode")]
        private VolumeMode _volumeMode;

        [JsonIgnore]
        public int BrokerCount
        {
            get
            {
                if (_brokerids == null)
                {
                    return 0;
                }
                return _brokerids.Count;
            }
        }

        [JsonIgnore]
        public bool IsEnabled
        {
            get
            {
                return _enabled;
            }
        }

        /// <summary>
        /// Returns a new disabled filter on every read, with no broker ids and Delta mode. A
        /// disabled filter passes every quote.
        /// </summary>
        public static CashFilter Default
        {
            get
            {
                return new CashFilter(false, null, VolumeMode.Delta);
            }
        }

        public string ToJson()
        {
            return JsonHelper.Serialize(this);
        }

        public static CashFilter FromJson(string str)
        {
            return JsonHelper.Deserialize<CashFilter>(str);
        }

        /// <summary>
        /// An enabled filter given null ids gets an empty list, so IsAllowed has a list to search;
        /// with that empty list every quote that carries broker data is rejected. A disabled filter
        /// may keep null, which BrokerCount and ToString report as no ids.
        /// </summary>
        public CashFilter(bool enabled, List<int> brokerIds, VolumeMode volumeMode)
        {
            _enabled = enabled;
            _brokerids = brokerIds;
            _volumeMode = volumeMode;

            if (enabled && _brokerids == null)
            {
                _brokerids = new List<int>();
            }
        }

        /// <summary>
        /// Looks up each stored id in the broker collection that the data cache returns for the
        /// instrument and takes its DisplayText, keeping the id order. A null collection or a null
        /// id list gives an empty list.
        /// </summary>
        public List<string> GetBrokerNames(IInstrument instrument)
        {
            var echo = TradeApplication.Instance.TradeManager.DCache.GetBrokers(instrument);
            if (echo == null || _brokerids == null)
            {
                return new List<string>();
            }

            return _brokerids.Select(x => echo[x].DisplayText).ToList();
        }

        /// <summary>
        /// A disabled filter passes everything, and an enabled one rejects a missing broker field.
        /// BuyVolume checks only High16, SellVolume checks only Low16, and any other mode, Delta
        /// included, passes when either half is listed. For example, ids {7} with High16 3 and
        /// Low16 7 pass in Delta and SellVolume but not in BuyVolume.
        /// </summary>
        public bool IsAllowed(PackedFieldId? brokers)
        {
            if (!_enabled)
            {
                return true;
            }

            if (!brokers.HasValue)
            {
                return false;
            }

            switch (_volumeMode)
            {
                case VolumeMode.BuyVolume:
                    return _brokerids.Contains(brokers.Value.High16);
                case VolumeMode.SellVolume:
                    return _brokerids.Contains(brokers.Value.Low16);
                default:
                    return _brokerids.Contains(brokers.Value.High16) || _brokerids.Contains(brokers.Value.Low16);
            }
        }

        /// <summary>
        /// Only messages whose Type is 4 are filtered; they are cast to Quote3Message and their
        /// Brokers field is checked. Every other message type passes unchanged.
        /// </summary>
        public bool IsAllowed(QuoteMessage message)
        {
            if (!_enabled)
            {
                return true;
            }

            if (message.Type != 4)
            {
                return true;
            }

            return IsAllowed(((Quote3Message)message).Brokers);
        }

        public override string ToString()
        {
            return string.Format("Enabled: {0} Ids:{1}", _enabled, string.Join(",", _brokerids ?? new List<int>()));
        }
    }

    /// <summary>
    /// Exposes a chart host as an IDoubleVector whose Length follows the host's Count. The element
    /// indexer throws on both read and write, so callers can use only Length and AccessSync, a lock
    /// object separate for each row.
    /// </summary>
    public class CashRow : IDoubleVector
    {
        private ChartHost m_cashItem;
        private int m_whatRow;
        private object m_syncObject = new object();

        public CashRow(ChartHost cashItem, int whatRow)
        {
            m_cashItem = cashItem;
            m_whatRow = whatRow;
        }

        public object AccessSync { get { return m_syncObject; } }

        public int Length { get { return m_cashItem.Count; } }

        public double this[int index]
        {
            get { throw new Exception("CashRow access denied?"); }
            set { throw new Exception("CashRow access denied!"); }
        }
    }

    /// <summary>
    /// Implements IQuoteListener by ignoring every quote it receives.
    /// </summary>
    internal class NullQuoteListener : IQuoteListener
    {
        internal NullQuoteListener()
        {

        }

        public void newQuote(QuoteMessage message)
        {

        }
    }

    public partial class SpreadBook : IQuoteListener
    {
        private InstrumentDescription m_InstrumentDescription = null;
        private IInstrument m_instrument = null;
        
        /// <summary>
        /// Raw bid book with no spread item, fed by side 1 quotes and used as the reference for
        /// every derived bid book.
        /// </summary>
        private QuoteCacheBase _cacheClean;

        /// <summary>
        /// Derived bid books, one per spread plan, created on first request and refilled from the
        /// raw bid book.
        /// </summary>
        private Dictionary<SpreadPlan, QuoteCacheBase> _spreadP;

        /// <summary>
        /// Raw ask book with no spread item, fed by side 2 quotes.
        /// </summary>
        private QuoteCacheBase _cacheAsks;

        /// <summary>
        /// Derived ask books, one per spread plan, refilled from the raw ask book.
        /// </summary>
        private Dictionary<SpreadPlan, QuoteCacheBase> _spreadO;

        /// <summary>
        /// A null plan, or one that IsNotEmptyPlan rejects for this instrument, gets the raw bid
        /// book itself. Otherwise the plan's book is created on first use and MDCacheChanged fills
        /// it, rebuilding every derived book on both sides and not only the new one. Later calls
        /// return the stored book.
        /// </summary>
        public QuoteCacheBase GetBidBook(SpreadPlan sp)
        {
            if (sp == null || !sp.IsNotEmptyPlan(m_InstrumentDescription))
            {
                return _cacheClean;
            }

            if (!_spreadP.TryGetValue(sp, out var result))
            {
                result = QuoteCacheBase.Create(sp.GetItem(m_InstrumentDescription), ScaleMode.BID, MarketType());
                _spreadP[sp] = result;
                MDCacheChanged();
            }

            return result;
        }

        /// <summary>
        /// Returns Exchange only when the route found for the instrument has SortedMD set to true.
        /// A missing instrument, data cache, route cache or route, or a null or false flag, gives
        /// OTC.
        /// </summary>
        private LabelVisibility MarketType()
        {
            var _cachines = m_instrument?.DataCache?.RouteCache?.FindRouteById(m_InstrumentDescription.RouteId);
            if (_cachines == null || !_cachines.SortedMD.HasValue || !_cachines.SortedMD.Value)
            {
                return LabelVisibility.OTC;
            }

            return LabelVisibility.Exchange;
        }

        public QuoteCacheBase GetBidBook(Account account)
        {
            return GetBidBook(account?.SpreadPlan);
        }

        /// <summary>
        /// Works like GetBidBook but for the ask side, using ScaleMode.ASK and the _spreadO map.
        /// </summary>
        public QuoteCacheBase GetAskBook(SpreadPlan sp)
        {
            if (sp == null || !sp.IsNotEmptyPlan(m_InstrumentDescription))
            {
                return _cacheAsks;
            }

            if (!_spreadO.TryGetValue(sp, out var cashBalanceInnerEntry))
            {
                cashBalanceInnerEntry = QuoteCacheBase.Create(sp.GetItem(m_InstrumentDescription), ScaleMode.ASK, MarketType());
                _spreadO[sp] = cashBalanceInnerEntry;
                MDCacheChanged();
            }

            return cashBalanceInnerEntry;
        }

        public QuoteCacheBase GetAskBook(Account account)
        {
            return GetAskBook(account?.SpreadPlan);
        }

        /// <summary>
        /// Empties both raw books and drops every derived book. The next GetBidBook or GetAskBook
        /// call for a plan builds a fresh book from whatever the raw books hold then.
        /// </summary>
        public void ClearBooks()
        {
            _cacheClean.Reset();

            _spreadP.Clear();

            _cacheAsks.Reset();

            _spreadO.Clear();
        }

        public SpreadBook(InstrumentDescription instrDescription)
        {
            m_InstrumentDescription = instrDescription;

            // Assigned before the raw books are created because MarketType reads m_instrument; if
            // it were still null, both raw books would be created as OTC.
            m_instrument = TradeApplication.Instance?.TradeManager?.Instruments[instrDescription];

            //стакан чистый
            _cacheClean = QuoteCacheBase.Create(null, ScaleMode.BID, MarketType());

            _cacheAsks = QuoteCacheBase.Create(null, ScaleMode.ASK, MarketType());

            _spreadP = new Dictionary<SpreadPlan, QuoteCacheBase>();
            _spreadO = new Dictionary<SpreadPlan, QuoteCacheBase>();
        }

        /// <summary>
        /// Quotes for another tradable id or quote route are ignored, and every remaining message
        /// is cast to Quote2Message. A message without Thail is applied as one row with spread
        /// work. With Thail, the parent and its copies form a batch: a FullRefresh batch first
        /// empties both raw books, rows get per-row spread work only in an Incremental batch, and a
        /// FullRefresh batch ends with one full rebuild of the derived books.
        /// </summary>
        public void newQuote(QuoteMessage message)
        {
            if (message.TradableId != m_InstrumentDescription.TradableId)
            {
                return;
            }

            if (message.QuoteRouteId != m_InstrumentDescription.QuoteRouteId)
            {
                return;
            }

            var m_quote2Msg = (Quote2Message)message;

            if (m_quote2Msg.Thail == null)
            {
                UpdateQuote2(m_quote2Msg);
                return;
            }
            else
            {
                if (m_quote2Msg.Update == Level2Update.FullRefresh)
                {
                    _cacheClean.Reset();
                    _cacheAsks.Reset();
                }
            }

            //сначала обрабатывается родительская котировка
            UpdateQuote2(m_quote2Msg, m_quote2Msg.Update == Level2Update.Incremental);

            //а потом ее сыновние копии
            var copies = m_quote2Msg.Thail;
            for (int i = 0; i < copies.Length; i++)
            {
                UpdateQuote2(copies[i], m_quote2Msg.Update == Level2Update.Incremental);
            }

            if (m_quote2Msg.Update == Level2Update.FullRefresh)
            {
                MDCacheChanged();
            }
        }

        /// <summary>
        /// Для расчет спредовых котировок, которые еще отсутствуют в кэше
        /// </summary>
        private void MDCacheChanged()
        {
            // Nothing to do without derived books. Otherwise index 0 of each sorted raw book gives
            // the reference bid and ask, or 0 for an empty side. Each derived book is reset and
            // refilled by repricing every raw level of its side. For example, raw bids 100 and
            // 99.5, ask 101, and a plan whose CalcBid(100, 101) is 99.75 give derived bids 99.75
            // and 99.25 before rounding, outside mode 1000 and tick mode.
            if ((_spreadP.Count == 0) && (_spreadO.Count == 0))
            {
                return;
            }

            double baseBid = 0, baseAsk = 0;
            List<QuoteItem> rawBid = null, rawAsk = null;

            if (_cacheClean.Count > 0)
            {
                rawBid = _cacheClean.GetSortedItems(GridFlags.None);
                baseBid = rawBid[0].QuoteMessage.Price;
            }

            if (_cacheAsks.Count > 0)
            {
                rawAsk = _cacheAsks.GetSortedItems(GridFlags.None);
                baseAsk = rawAsk[0].QuoteMessage.Price;
            }

            {
                foreach (var inner in _spreadP.Values)
                {
                    inner.Reset();

                    for (int i = 0; rawBid != null && i < rawBid.Count; i++)
                    {
                        inner.ApplyQuote(CurrentQuote(rawBid[i].QuoteMessage, inner.SpreadItem, baseBid, baseAsk));
                    }
                }
            }

            {
                foreach (var inner in _spreadO.Values)
                {
                    inner.Reset();

                    for (int i = 0; rawAsk != null && i < rawAsk.Count; i++)
                    {
                        inner.ApplyQuote(CurrentQuote(rawAsk[i].QuoteMessage, inner.SpreadItem, baseBid, baseAsk));
                    }
                }
            }
        }

        private void UpdateQuote2(Quote2Message q2Msg, bool calcSpread = true)
        {
            // prev_bid and prev_ask are read before ApplyQuote changes a book, so the top can be
            // compared before and after the update. They stay 0 when no spread work runs, because
            // they are then never compared.
            bool hasSpread = calcSpread && ((_spreadP.Count > 0) || (_spreadO.Count > 0));
            double prev_bid = hasSpread && _cacheClean.Count > 0 ? _cacheClean.GetSortedItems(GridFlags.None)[0].QuoteMessage.Price : 0;
            double prev_ask = hasSpread && _cacheAsks.Count > 0 ? _cacheAsks.GetSortedItems(GridFlags.None)[0].QuoteMessage.Price : 0;

            // Side 1 goes to the bid book and side 2 to the ask book; any other side changes
            // neither book.
            if (q2Msg.Side == 1)
            {
                _cacheClean.ApplyQuote(q2Msg);
            }
            else if (q2Msg.Side == 2)
            {
                _cacheAsks.ApplyQuote(q2Msg);
            }

            //Для расчета спредивых цен
            if (calcSpread)
            {
                if ((_spreadP.Count > 0) || (_spreadO.Count > 0))
                {
                    double best_bid = 0, best_ask = 0;
                    Quote2Message bestBidQuote = null, bestAskQuote = null;

                    if (_cacheClean.Count > 0)
                    {
                        bestBidQuote = _cacheClean.GetSortedItems(GridFlags.None)[0].QuoteMessage;
                        best_bid = bestBidQuote.Price;
                    }

                    if (_cacheAsks.Count > 0)
                    {
                        bestAskQuote = _cacheAsks.GetSortedItems(GridFlags.None)[0].QuoteMessage;
                        best_ask = bestAskQuote.Price;
                    }

                    // When the best bid or ask price moved, every spread book is rebuilt from scratch.
                    // Otherwise, if the changed row is not the best bid, only that row is re-priced
                    // into each spread bid book, using the current best bid and ask as reference. If
                    // it is the best bid, every spread level on both sides is re-applied through
                    // UpdateQuote.
                    if (best_bid != prev_bid || best_ask != prev_ask)
                    {
                        MDCacheChanged();
                    }
                    else if (q2Msg.Side == 1) //BID
                    {
                        // Reprices only this row into every derived bid book at the unchanged
                        // reference prices.
                        if (bestBidQuote != q2Msg)
                        {
                            foreach (var inner in _spreadP.Values)
                            {
                                inner.ApplyQuote(CurrentQuote(q2Msg, inner.SpreadItem, best_bid, best_ask));
                            }
                        }

                        // The null case covers a bid book that this update left empty.
                        if (bestBidQuote == q2Msg || bestBidQuote == null)
                        {
                            UpdateQuote(best_bid, best_ask);
                        }
                    }
                    else if (q2Msg.Side == 2)
                    {
                        if (bestAskQuote != q2Msg)
                        {
                            foreach (var inner in _spreadO.Values)
                            {
                                inner.ApplyQuote(CurrentQuote(q2Msg, inner.SpreadItem, best_bid, best_ask));
                            }
                        }

                        if (bestAskQuote == q2Msg || bestAskQuote == null)
                        {
                            UpdateQuote(best_bid, best_ask);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Re-applies every raw bid level to every derived bid book, and every raw ask level to
        /// every derived ask book, at the given reference prices. Unlike MDCacheChanged it does not
        /// reset the derived books first.
        /// </summary>
        private void UpdateQuote(double bid, double ask)
        {
            foreach (QuoteItem l in _cacheClean.GetSortedItems(GridFlags.None))
            {
                foreach (QuoteCacheBase inner in _spreadP.Values)
                {
                    inner.ApplyQuote(CurrentQuote(l.QuoteMessage, inner.SpreadItem, bid, ask));
                }
            }

            foreach (QuoteItem l in _cacheAsks.GetSortedItems(GridFlags.None))
            {
                foreach (QuoteCacheBase inner in _spreadO.Values)
                {
                    inner.ApplyQuote(CurrentQuote(l.QuoteMessage, inner.SpreadItem, bid, ask));
                }
            }
        }

        /// <summary>
        /// Расчет информацию из спреда в фактическую котировку
        /// </summary>
        private Quote2Message CurrentQuote(Quote2Message basis, SpreadItem si, double best_bid, double best_ask)
        {
            // Without a spread item the raw message itself is returned, not a copy. With one, the
            // result is a new message copied from basis, so the entry in the raw book keeps its
            // price.
            if (si != null)
            {
                Quote2Message result = new Quote2Message();

                // When the instrument asks for unspread prices in depth, the raw price is written
                // into basis.NonSpreadPrice before copying, so the copy keeps the original price
                // next to its adjusted one. This also changes the raw message.
                if (m_instrument != null ? m_instrument.UseUnsprededPriceInMarketDepthOE : false)
                {
                    basis.NonSpreadPrice = basis.Price;
                }

                basis.CopyMessageTo(result);

                // Outside mode 1000, the plan computes a new best price from both references, and
                // every level on that side moves by the same distance. The plain path adds the
                // price difference: best bid 100, CalcBid 99.75 and a level at 99.5 give 99.25.
                // The tick path runs for a ticks measure on a CachedInstrument with more than one
                // variableTicks entry. It counts the ticks between old and new best, signs the
                // count by direction and steps that far from this level's own price with
                // CalculatePrice.
                if (si.SpreadMode != 1000)
                {
                    var useTickCompare = si.SpreadMeasure == DataMode.SPREAD_MES_TICKS && m_instrument is Trading.Orders.CachedInstrument && ((Trading.Orders.CachedInstrument)m_instrument).variableTicks.Count > 1;

                    if (basis.Side == 1)
                    {
                        if (useTickCompare)
                        {
                            var newBestBid = si.CalcBid(best_bid, best_ask, m_instrument);
                            var tickCount = m_instrument.CaclulateTicks(best_bid, (decimal)newBestBid - (decimal)best_bid, false) * Math.Sign((decimal)newBestBid - (decimal)best_bid);
                            result.Price = (double)m_instrument.CalculatePrice(result.Price, tickCount, false);
                        }
                        else
                        {
                            result.Price += si.CalcBid(best_bid, best_ask, m_instrument) - best_bid;
                        }
                    }
                    else if (basis.Side == 2)
                    {
                        if (useTickCompare)
                        {
                            var newBestAsk = si.CalcAsk(best_bid, best_ask, m_instrument);
                            var tickCount = m_instrument.CaclulateTicks(best_ask, (decimal)newBestAsk - (decimal)best_ask, false) * Math.Sign((decimal)newBestAsk - (decimal)best_ask);
                            result.Price = (double)m_instrument.CalculatePrice(result.Price, tickCount, false);
                        }
                        else
                        {
                            result.Price += si.CalcAsk(best_bid, best_ask, m_instrument) - best_ask;
                        }
                    }
                }
                else
                {
                    // In mode 1000, the level's own price goes through CalcBid with an ask of 0.0,
                    // or through CalcAsk with a bid of 0.0, rather than being shifted by the
                    // change at the top.
                    if (basis.Side == 1)
                    {
                        result.Price = si.CalcBid(result.Price, 0.0, m_instrument);
                    }
                    else if (basis.Side == 2)
                    {
                        result.Price = si.CalcAsk(0.0, result.Price, m_instrument);
                    }
                }

                // Every adjusted price is rounded to the instrument's point size when the
                // instrument is known; otherwise the computed value is kept as it is.
                if (m_instrument != null)
                {
                    result.Price = (double)m_instrument.RoundPriceToNearestPointSize(result.Price);
                }

                return result;
            }

            return basis;
        }
    }

    /// <summary>
    /// A quote item built without a quote message that holds a scalper order's LevelGroup in Info.
    /// It starts with IsNew set to true.
    /// </summary>
    public class ScalperOrder : QuoteItem
    {
        public LevelGroup Info;

        public ScalperOrder(LevelGroup scalperOrderInfo) : base(null, -1, true)
        {
            Info = scalperOrderInfo;

            IsNew = true;
        }

        public bool IsNew;
    }

}
