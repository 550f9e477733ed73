/*
 * Holds the per-run state that a script indicator's runtime functions read and write: the
 * instrument, its spreads and precision, bar counts, the account and the indicator's output lines.
 * The Indicator field must be set before Attach, because Attach looks up the instrument and counts
 * bars through that field rather than through its argument. Attach fills the other references,
 * clears the per-run caches and raises Updated. The messaging helpers format their arguments into
 * one string and hand it to the notifier or the chart object table, and Dispose releases
 * everything and removes the attached series.
 */
namespace ScriptEngine
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using Charting;
    using Charting3;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.cash;
    using com.TalnoNor.Trading.message;
    using com.TalnoNor.Trading.util;
    using Indicators;
    using OrderTypes;
    using ProjectModel;
    using Runtime.ScriptSystem;
    using Runtime.Shared;
    using TradeHistory;
    using LorbeVik.Cache.Instruments;
    using ScriptNotifier = Runtime.Script.ScriptNotifications;

    public class ScriptContext : IDisposable
    {
        /// <summary>
        /// Exchange rate currency symbol.
        /// </summary>
        private static Dictionary<string, bool> m_ecHashTable;

        public ScriptIndicator Indicator;
        public CustomColumnFactory DataFeed;
        public double BidSpread;
        public double AskSpread;
        public FieldType PriceField;
        public int Period;
        public ChartHost Series;
        public QuoteCache Session;
        public DataCache2 DataCache;
        private ClientSettings m_theLastMonth;
        public TradeApplication Context;
        public DateTime QuoteTime;
        /// <summary>
        /// The script runs in a pass of an optimization (set by the back tester on each run).
        /// </summary>
        public bool IsOptimization;

        /// <summary>
        /// Path to sound folder, used by the "PlaySound" function
        /// </summary>
        public static string DataPath;

        public static string AssemblyDirectory;

        public string RouteName = "";
        internal List<ChartHost> AttachedSeries = new List<ChartHost>();
        private Hashtable instrumentsFromSymbols = new Hashtable();
        private Dictionary<InstrumentDescription, InstrumentSlot> m_instrumentTableChangeCounter = new Dictionary<InstrumentDescription, InstrumentSlot>();
        private long serverTimeOffset = Utils.ServerTime.Ticks - Utils.ServerUtcTime.Ticks;
        public string Prefix = "";
        public string Suffix = "";
        private ActiveTradeManager.PlacedFrom _PlacedFrom = ActiveTradeManager.PlacedFrom.TRADINGSYSTEMLIST;
        private int tempLastUpdateTime = -1;
        public double MinDelta;
        public int Precision;
        public bool IsEnabled;
        public int LocalCurrentBar;
        internal IInstrument basicInstrSpecial;
        internal static string BigDataWarning;

        public static List<GlobalValue> GlobalValues = new List<GlobalValue>();
        public ProtectiveOrder TradeSnapshot;
        public Position2 OrderSnapshot;
        internal FileHandleTable resolver;
        public int LinesCount;
        private Account m_ScriptedAccount;

        /// <summary>
        /// Initializes the file resolver.
        /// </summary>
        public void InitializeResolver()
        {
            resolver = new FileHandleTable(Indicator);
        }

        private List<GlobalValue> scriptGlobals = new List<GlobalValue>();

        /// <summary>
        /// Runs once per process, before any instance is used; the currency table and the data path
        /// are shared by all contexts.
        /// </summary>
        static ScriptContext()
        {
            BigDataWarning = "Accessing data bigger than {0} bars isn't guaranteed during backtest";
            m_ecHashTable = new Dictionary<string, bool>();
            m_ecHashTable["AUD"] = true;
            m_ecHashTable["CAD"] = true;
            m_ecHashTable["CHF"] = true;
            m_ecHashTable["DKK"] = true;
            m_ecHashTable["EUR"] = true;
            m_ecHashTable["GBP"] = true;
            m_ecHashTable["JPY"] = true;
            m_ecHashTable["HKD"] = true;
            m_ecHashTable["MXN"] = true;
            m_ecHashTable["NOK"] = true;
            m_ecHashTable["NZD"] = true;
            m_ecHashTable["RUR"] = true;
            m_ecHashTable["SEK"] = true;
            m_ecHashTable["SGD"] = true;
            m_ecHashTable["TRY"] = true;
            m_ecHashTable["USD"] = true;
            m_ecHashTable["ZAR"] = true;
            m_ecHashTable["PLN"] = true;
            m_ecHashTable["XAG"] = true;
            m_ecHashTable["XAU"] = true;
            GlobalValues = new List<GlobalValue>();
            DataPath = ActiveTradeManager.GetDataPath();

            // The assembly location lookup is guarded so that a failure leaves AssemblyDirectory
            // empty instead of failing type initialization.
            try
            {
                AssemblyDirectory = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
            }
            catch
            {
                AssemblyDirectory = "";
            }
        }

        internal ScriptContext()
        {
            this.scriptGlobals = new List<GlobalValue>();
        }

        public event Action Updated;

        /// <summary>
        /// With a parent host the spreads are adjusted through its spread settings; without one the
        /// raw bid and ask from the quote are stored as they are.
        /// </summary>
        public void UpdateSpreads(Quote1Message q1)
        {
            ChartHost thisDataHub = Indicator.Parent;
            if (thisDataHub != null)
            {
                BidSpread = q1.BidSpread(thisDataHub.SpreadSettings);
                AskSpread = q1.AskSpread(thisDataHub.SpreadSettings);
            }
            else
            {
                BidSpread = q1.Bid;
                AskSpread = q1.Ask;
            }
            QuoteTime = q1.cTime;
        }

        /// <summary>
        /// Prefers the last quote from the parent's quote cache and falls back to the cached
        /// instrument's last quote. When neither exists, spreads become 0 and QuoteTime becomes the
        /// zero-tick DateTime, so callers can tell no quote has arrived yet.
        /// </summary>
        public void UpdateSpreads()
        {
            if (Indicator?.Parent == null)
            {
                return;
            }
            var quote = Indicator.Parent.Quotes?.GetLastQuote(Indicator.InstrumentDescription);
            if (quote == null && basicInstrSpecial != null)
            {
                quote = basicInstrSpecial.LastQuote;
            }
            if (quote != null)
            {
                BidSpread = quote.BidSpread(Indicator.Parent.SpreadSettings);
                AskSpread = quote.AskSpread(Indicator.Parent.SpreadSettings);
                QuoteTime = quote.cTime;
            }
            else
            {
                BidSpread = AskSpread = 0;
                QuoteTime = new DateTime(0);
            }
        }

        /// <summary>
        /// Copies the run settings from the given indicator. When the indicator has no parent,
        /// Session falls back to the trade manager's active cache; when Session is null, DataCache
        /// is null too, so the instrument lookup yields null, MinDelta becomes -1 and Precision
        /// becomes 0.
        /// </summary>
        public void Attach(ScriptIndicator scriptInd)
        {
            if (scriptInd == null)
                return;
            RouteName = scriptInd?.QuoteRoute?.RouteName;
            Context = TradeApplication.Instance;
            Period = scriptInd.Period;
            Series = scriptInd.MainSeries;
            Session = scriptInd.Parent != null ? scriptInd.Parent.Quotes : Context.TradeManager.ActiveCache;
            DataCache = Session != null ? Session.vendorCatalog : null;
            m_theLastMonth = TradeApplication.Instance.Session;
            PriceField = Series == null ? default(FieldType) : (FieldType)Series.HistoryType;
            basicInstrSpecial = GetInstrument(Indicator.InstrumentDescription);
            MinDelta = basicInstrSpecial != null ? basicInstrSpecial.MinDelta : -1.0;
            Precision = basicInstrSpecial != null ? basicInstrSpecial.getPrecision() : 0;
            // The caches are cleared on every attach so that lookups from an earlier run are not
            // reused for the new one.
            scriptGlobals.Clear();
            instrumentsFromSymbols.Clear();
            m_instrumentTableChangeCounter.Clear();
            // Spreads are read at attach time only in live mode or for indicator projects; in
            // other cases they stay unchanged until UpdateSpreads is called.
            if (scriptInd.CurrentMode == WatchKind.Live || scriptInd.ProjectType == ProjectType.Indicator)
            {
                UpdateSpreads();
            }
            RefreshBarCount();

            // Raised last, so that handlers see the fully populated context.
            this.Updated?.Invoke();
        }

        /// <summary>
        /// Indicator projects count bars through Indicator.BarCount; other projects use the main
        /// series count. When Series is null for a non-indicator project, LocalCurrentBar keeps its
        /// previous value.
        /// </summary>
        public void RefreshBarCount()
        {
            if (Indicator.Type == ProjectType.Indicator)
                LocalCurrentBar = Indicator.BarCount;
            else
            if (Series != null)
            {
                LocalCurrentBar = Series.Count;
            }
        }

        /// <summary>
        /// Looks up an instrument once per description, first in the data cache and then in the
        /// trade connection's cache. A failed lookup is cached as null as well, so later calls
        /// return null without searching again.
        /// </summary>
        private IInstrument GetInstrument(InstrumentDescription instrDescr)
        {
            if (instrDescr == null)
                return null;

            if (!instrumentsFromSymbols.ContainsKey(instrDescr))
            {
                if (DataCache != null)
                {
                    IInstrument instr;
                    instr = DataCache.Instruments.FindInstrument(instrDescr);

                    if (instr == null)
                        instr = DataCache.TradeConnection.DCache.Instruments.FindInstrument(instrDescr);
                    // Subscription happens only on the first successful lookup in live mode,
                    // because later calls are answered from the cache.
                    if (instr != null && Indicator.CurrentMode == WatchKind.Live)
                        Indicator.SubscribeInstrument(instr?.InstrumentDescription, SubscriptionFlags.Quotes | SubscriptionFlags.Instrument);

                    instrumentsFromSymbols[instrDescr] = instr;
                    return instr;
                }
                else
                    return null;
            }
            else
                return (IInstrument)instrumentsFromSymbols[instrDescr];
        }

        /// <summary>
        /// For an indicator project's main series the indicator's own bar count is used instead of
        /// the series length.
        /// </summary>
        public int GetCount(ChartHost ci)
        {
            if (Indicator.Type == ProjectType.Indicator && ci == Indicator.MainSeries)
            {
                return Indicator.BarCount;
            }
            else
            {
                return ci.Count;
            }
        }

        /// <summary>
        /// Scans the bars from index start for the highest value (or the lowest when minimal is
        /// set) and returns how many bars lie between it and the newest bar. It returns -1 when
        /// start is past the data and 0 for a negative price type, and a count of zero or less
        /// means all bars. Ties move the result to the later index. Example: 10 bars, start 2 and
        /// count 3 scan indices 2 to 4; a maximum at 4 gives 10 - 1 - 4 = 5.
        /// </summary>
        public int BarsSinceExtreme(ChartHost ci, PriceType priceType, int count, int start, bool minimal)
        {
            int availableDataCount = GetCount(ci);

            start = Math.Max(start, 0);
            if (start >= availableDataCount)
                return -1;

            if ((int)priceType < 0)
                return 0;

            if (count == 0 || count < 0)
                count = availableDataCount;

            int offset = start;
            int to = Math.Min(start + count, availableDataCount);
            // In backtests the scan stops at absolute index 2000, whatever start and count ask
            // for.
            if (Indicator.CurrentMode == WatchKind.Backtest)
                to = Math.Min(to, 2000);

            double value = ci[start, priceType];
            for (int index = start + 1; index < to; index++)
            {
                var newValue = ci[index, priceType];
                if (minimal)
                {
                    if (newValue <= value)
                    {
                        value = newValue;
                        offset = index;
                    }
                }
                else
                {
                    if (newValue >= value)
                    {
                        value = newValue;
                        offset = index;
                    }
                }
            }
            return availableDataCount - 1 - offset;
        }

        /// <summary>
        /// Offset counts back from the newest value: with a vector length of 100, offset 0 writes
        /// index 99 and offset 5 writes index 94. Out-of-range line or offset values throw instead
        /// of being clamped.
        /// </summary>
        internal void SetValue(int line, int offset, double value)
        {
            if (line < 0 || line >= Indicator.Data.Length)
                throw new ArgumentOutOfRangeException("line");

            IDoubleVector gd = this.Indicator.Data[line];
            if (offset < 0 || offset >= gd.Length)
                throw new ArgumentOutOfRangeException("offset");

            //graph value must not be NaN
            if (double.IsNaN(value))
            {
                value = 0;
            }
            gd[gd.Length - 1 - offset] = value;
        }

        /// <summary>
        /// Uses the same back-from-the-end addressing as SetValue, so offset 0 reads the last
        /// element.
        /// </summary>
        internal double GetValue(int line, int offset)
        {
            if (line < 0 || line >= Indicator.Data.Length)
                throw new ArgumentOutOfRangeException("line");

            IDoubleVector gd = this.Indicator.Data[line];
            if (offset < 0 || offset >= gd.Length)
                throw new ArgumentOutOfRangeException("offset");

            return gd[gd.Length - 1 - offset];
        }

        /// <summary>
        /// Treats the raw ticks as a DateTime and converts it through the session settings'
        /// ToUtcTime with the data cache and the flag false, then returns the resulting ticks.
        /// </summary>
        internal long ToLocalTicks(long time)
        {
            return m_theLastMonth.ToUtcTime(new DateTime(time), DataCache, false).Ticks;
        }

        public ActiveTradeManager.PlacedFrom PlacedFrom 
        { 
            get 
            {
                return _PlacedFrom;              
            } 
            // When Utils.IsScaled is set, the assigned value is ignored and CONSOLE is stored
            // instead.
            set
            {
                if (Utils.IsScaled) { _PlacedFrom = ActiveTradeManager.PlacedFrom.CONSOLE; return; }
                _PlacedFrom = value;
            }
        }

        /// <summary>
        /// Uses the sum of processed quotes and queued trade and order-book messages as a change
        /// marker and recalculates the default account profit only when that sum differs from the
        /// last call. Because tempLastUpdateTime starts at -1, the first call always recalculates.
        /// </summary>
        public void RefreshDisplay()
        {
            var messagesNumber = DataFeed.QuotesProcessed + DataFeed.TradeMessages.Count + DataFeed.OrderBookMessages.Count;
            if (messagesNumber == tempLastUpdateTime)
            {
                return;
            }
            ((PositionOrderCache)DataCache.OpenOrdersCache).UpdateDefaultAccountProfit();
            tempLastUpdateTime = messagesNumber;
        }

        /// <summary>
        /// Picks the account in this order: the scripted account, the data feed's account, the
        /// first non-null account of a used series, the account found by the value of
        /// Utils.ImagesFolder, and the first filtered account; it returns null when all of these
        /// fail. Once a data feed is present, its account is returned even when it is null.
        /// </summary>
        public Account GetAccount()
        {
            if (m_ScriptedAccount != null)
                return m_ScriptedAccount;

            if (DataFeed != null)
                return DataFeed.Account;

            foreach (ChartHost dataHub in this.Indicator.UsedSeries)
            {
                var account = dataHub.getAccount();
                if (account != null)
                    return account;
            }
            var trAccount = DataCache.AccountCache.FindAccount(Utils.ImagesFolder);
            if (trAccount != null)
                return trAccount;
            var accounts = DataCache.AccountCache.GetFilteredAccounts(true, true, false);
            if (accounts.Count > 0)
            {
                return accounts[0];
            }

            return null;
        }

        /// <summary>
        /// Does nothing for non-visual indicators. Each formatted argument is followed by a space,
        /// so the text ends with a trailing space.
        /// </summary>
        public void WriteComment(params object[] args)
        {
            if (!Indicator.IsVisual)
                return;

            string msg = "";
            for (int i = 0; i < args.Length; i++)
            {
                msg = msg + Runtime.ScriptSystem.Convert.FormatValue(args[i], Runtime.ScriptSystem.Convert.DoubleDigits.FullPrecision) + " ";
            }

            SymbolInfo cursGraphs = Indicator.SymbolTable;
            // The "comment_tool" object is created once; later calls only replace its text.
            if (cursGraphs.FindObject(Indicator, "comment_tool") == -1)
            {
                cursGraphs.CreateObject(Indicator, "comment_tool", 23, 0, 0L, 0d, 0L, 0d, 0L, 0d);
                cursGraphs.SetObjectDouble(Indicator, "comment_tool", 102, 0d);
                cursGraphs.SetObjectDouble(Indicator, "comment_tool", 103, 0d);
            }
            cursGraphs.SetObjectText(Indicator, "comment_tool", msg, 0, "", int.MinValue);
        }

        /// <summary>
        /// Unlike WriteComment, the formatted arguments are joined without separators, and an empty
        /// argument list still sends an empty message.
        /// </summary>
        public void SendAlert(params object[] args)
        {
            string msg = "";
            for (int i = 0; i < args.Length; i++)
            {
                msg += Runtime.ScriptSystem.Convert.FormatValue(args[i], Runtime.ScriptSystem.Convert.DoubleDigits.FullPrecision);
            }
            // Notifier exceptions are logged and swallowed, so a failing alert does not stop the
            // script.
            try
            {
                ScriptNotifier.SendAlert(Context, Indicator, msg, DataFeed);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// A name without a backslash is looked up under the sounds folder. When the file can't be
        /// resolved, the unresolved name is passed on anyway, and nothing is played when no string
        /// callback is registered.
        /// </summary>
        public void PlaySound(string fileName)
        {
            if (!fileName.Contains("\\"))
            {
                fileName = "sounds\\" + fileName;
            }
            string path;
            if (FileHandleTable.TryFindFile(Path.GetDirectoryName(fileName), Path.GetFileName(fileName), out path))
            {
                fileName = path;
            }
            if (Utils.StringCallback != null)
                Utils.StringCallback(fileName);
        }

        /// <summary>
        /// Returns without notifying when no arguments are given; otherwise the arguments are
        /// joined like in SendAlert and exceptions are logged.
        /// </summary>
        public void Notify(params object[] args)
        {
            if (args.Length == 0)
            {
                return;
            }

            string msg = "";
            for (int i = 0; i < args.Length; i++)
            {
                msg += Runtime.ScriptSystem.Convert.FormatValue(args[i], Runtime.ScriptSystem.Convert.DoubleDigits.FullPrecision);
            }
            try
            {
                ScriptNotifier.Notify(Context, Indicator, msg, DataFeed);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        public void SetLineStyle(int index, int draw_style, int line_width, int clr)
        {
            this.Indicator.LineStyles[index] = draw_style;
            this.Indicator.SetLineWidth(index, line_width);
            int color = Runtime.ScriptSystem.Convert.FromRGB(clr);
            // FromRGB returning int.MaxValue means no color is set, and the line keeps its current
            // color.
            if (color != int.MaxValue)
                this.Indicator.SetLineColor(index, color);
        }

        /// <summary>
        /// Updates the first constant line that has the same row number. Otherwise it adds a new
        /// line, padded with zeros to the length of the first data line so that it lines up with
        /// the existing lines.
        /// </summary>
        public void SetRowValue(int rowNumber, double value)
        {
            for (int i = 0; i < this.Indicator.Data.Length; ++i)
            {
                var line = this.Indicator.Data[i] as ConstantSeries;
                if (line != null && line.RowNumber == rowNumber)
                {
                    line.Value = value;
                    return;
                }
            }

            // LinesCount is raised before it is used, so LinesCount - 1 is the new line's slot.
            ++(this.Indicator.LinesCount);
            var newLine = new ConstantSeries(value, rowNumber, this.Indicator.FirstBar, this.Indicator.LastBar);
            for (int i = 0; i < this.Indicator.Data[0].Length; ++i)
                newLine.Vector.Add(0);
            ((IVectorCollection)this.Indicator)[this.Indicator.LinesCount - 1] = newLine;

        }

        public bool RegisterInstrument(InstrumentDescription instrDescr, SubscriptionFlags service)
        {
            return Indicator.SubscribeInstrument(instrDescr, service);
        }

        public bool RemoveInstrument(InstrumentDescription instrDescr, SubscriptionFlags service)
        {
            return Indicator.UnsubscribeInstrument(instrDescr, service);
        }

        /// <summary>
        /// Drops every reference, so any later use of this context meets null fields.
        /// </summary>
        public void Dispose()
        {
            m_theLastMonth = null;
            m_ScriptedAccount = null;
            TradeSnapshot = null;
            OrderSnapshot = null;

            Indicator = null;
            Context = null;
            DataCache = null;
            Session = null;
            Series = null;
            DataFeed = null;
            basicInstrSpecial = null;

            if (resolver != null)
            {
                resolver.Dispose();
                resolver = null;
            }

            m_instrumentTableChangeCounter.Clear();
            instrumentsFromSymbols.Clear();

            // Errors while removing attached series are swallowed; when one occurs, the Clear
            // below is skipped and the list keeps its entries.
            try
            {
                foreach (ChartHost usedHub in this.AttachedSeries)
                {
                    usedHub.Remove();
                }
                this.AttachedSeries.Clear();
            }
            catch
            { }
        }

        /// <summary>
        /// Order numbers come from a static counter shared by all contexts, so they rise in
        /// creation order across every instance.
        /// </summary>
        private class InstrumentSlot
        {
            public InstrumentDescription Description;
            public int orderNumber;
            private static int CurrentOrderNumber;

            public InstrumentSlot(InstrumentDescription correct)
            {
                orderNumber = CurrentOrderNumber;
                CurrentOrderNumber++;
                Description = correct;
            }
        }
    }
}
