using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using ProjectModel;
using Runtime.Script;
using Runtime.Shared;
using ScriptHosting;
using TradeHistory;

namespace Indicators
{
    /// <summary>
    /// A script that runs as an indicator on a chart. The chart's series (Parent) gives the bars;
    /// each output line is a vector that gets one slot a bar, written by the script through
    /// ScriptContext.SetValue. Refresh re-initialises the script and replays the bars: every bar
    /// is NextBar (Update with TickStatus.History) followed by OnQuote (Update with
    /// TickStatus.IsQuote), as IndicatorBase.Refresh_Action does for the built-in indicators.
    /// Live, the series calls NextBar(…, false) on a new bar and OnQuote on each quote; Complete
    /// runs when the indicator is removed.
    /// </summary>
    public partial class ScriptIndicator : ScriptHost, IScriptItem, IVectorCollection, AppPaths.ISettingsGroup
    {
        private ObjectVector lines = new ObjectVector(0);
        private int linesCount;
        private string[] lineNames = new string[0];
        private int[] lineColors = new int[0];
        private int[] lineWidths = new int[0];
        private Charting3.ChartHost parent;
        private Charting3.TimeFrameInfo timeFrameInfo = new Charting3.TimeFrameInfo();
        private LorbeVik.Cache.Instruments.InstrumentDescription instrumentDescription;
        private string name;
        private ScriptErrorHandler onError;
        private readonly object accessSync = new object();

        public ScriptIndicator()
        {
            BarStamps = new IndicatorBarStamps(this);
            LinesCount = 1;
        }

        #region Lines

        /// <summary>
        /// Number of output lines. Setting it keeps the values and settings of the lines that stay
        /// and adds empty lines up to the new count.
        /// </summary>
        public virtual int LinesCount
        {
            get { return linesCount; }
            set
            {
                int count = Math.Max(0, value);
                var newLines = new ObjectVector(count);
                for (int i = 0; i < count; i++)
                    newLines[i] = i < lines.Length ? lines[i] : NewLine();
                lines = newLines;
                lineNames = Resize(lineNames, count, i => "line" + (i + 1));
                lineColors = Resize(lineColors, count, i => Color.Blue.ToArgb());
                lineWidths = Resize(lineWidths, count, i => 1);
                LineStyles = Resize(LineStyles, count, i => 0);
                ShowLines = Resize(ShowLines, count, i => true);
                LineArrowCode = Resize(LineArrowCode, count, i => 0);
                BeginLineIndex = Resize(BeginLineIndex, count, i => 0);
                EmptyIndicatorValue = Resize(EmptyIndicatorValue, count, i => 0.0);
                var newMarkers = new IndicatorLine[count];
                for (int i = 0; i < count; i++)
                    newMarkers[i] = Lines != null && i < Lines.Length ? Lines[i] : new IndicatorLine(this, i);
                Lines = newMarkers;
                while (FirstBar.Count < count) FirstBar.Add(0);
                while (LastBar.Count < count) LastBar.Add(0);
                linesCount = count;
            }
        }

        private IDoubleVector NewLine()
        {
            var line = new VectorBase();
            // A line added while bars exist starts with one empty slot a bar.
            int bars = linesCount > 0 && lines.Length > 0 ? lines[0].Length : 0;
            for (int i = 0; i < bars; i++)
                line.Add(0);
            return line;
        }

        private static T[] Resize<T>(T[] array, int count, Func<int, T> fill)
        {
            var result = new T[count];
            for (int i = 0; i < count; i++)
                result[i] = array != null && i < array.Length ? array[i] : fill(i);
            return result;
        }

        public virtual string[] LineNames => lineNames;

        /// <summary>
        /// Chart style code of each line (Runtime.Script.LineStyle).
        /// </summary>
        public int[] LineStyles = new int[0];

        /// <summary>
        /// Whether each line is drawn.
        /// </summary>
        public bool[] ShowLines = new bool[0];

        /// <summary>
        /// Symbol code of each line's markers.
        /// </summary>
        public int[] LineArrowCode = new int[0];

        /// <summary>
        /// Per line, the offset of the bar from which the line is drawn.
        /// </summary>
        public int[] BeginLineIndex = new int[0];

        /// <summary>
        /// Per line, the value at which the line is not drawn.
        /// </summary>
        public double[] EmptyIndicatorValue = new double[0];

        /// <summary>
        /// Per line, the time shift in bars (the first-bar shift of each line).
        /// </summary>
        public List<int> FirstBar = new List<int>();

        /// <summary>
        /// Per line, the value shift added when the line is drawn.
        /// </summary>
        public List<double> LastBar = new List<double>();

        /// <summary>
        /// Markers of each line.
        /// </summary>
        public IndicatorLine[] Lines;

        public IndicatorBarStamps BarStamps { get; private set; }

        /// <summary>
        /// Whether the indicator is drawn in a window of its own.
        /// </summary>
        public bool SeparateWindow;

        public int[] LineColors => lineColors;

        public int[] LineWidths => lineWidths;

        public void SetLineColor(int index, int color)
        {
            if (index >= 0 && index < lineColors.Length)
                lineColors[index] = color;
        }

        public void SetLineWidth(int index, int width)
        {
            if (index >= 0 && index < lineWidths.Length)
                lineWidths[index] = width;
        }

        private string shortName;

        /// <summary>
        /// Short name shown on the chart; the script's name when none is set.
        /// </summary>
        public string GetIndicatorShortName()
        {
            return string.IsNullOrEmpty(shortName) ? Name : shortName;
        }

        public void SetIndicatorShortName(string value)
        {
            shortName = value;
        }

        /// <summary>
        /// Digits of the values shown in the data window; -1 takes the instrument's.
        /// </summary>
        public int IndicatorsDigits { get; set; } = -1;

        #endregion

        #region Data

        public IVectorCollection Data => this;

        /// <summary>The values of line index (the chart's renderer reads them).</summary>
        public IDoubleVector this[int index]
        {
            get { return lines[index]; }
            set { lines[index] = value; }
        }

        /// <summary>The number of lines.</summary>
        public int Length => lines.Length;

        object IVectorCollection.AccessSync => accessSync;

        /// <summary>
        /// Bars computed so far.
        /// </summary>
        public int BarCount => lines.Length > 0 ? lines[0].Length : 0;

        public int Count => BarCount;

        public double GetValue(int index)
        {
            return lines[0][lines[0].Length - 1 - index];
        }

        public double GetValue()
        {
            return GetValue(0);
        }

        public void SetValue(int index, double value)
        {
            lines[0][lines[0].Length - 1 - index] = value;
        }

        public void SetValue(double value)
        {
            SetValue(0, value);
        }

        #endregion

        #region Chart

        public virtual Charting3.ChartHost Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        /// <summary>
        /// The series the script reads as its history.
        /// </summary>
        public Charting3.ChartHost MainSeries => parent;

        /// <summary>
        /// Series the script uses besides its main one.
        /// </summary>
        public List<Charting3.ChartHost> UsedSeries { get; } = new List<Charting3.ChartHost>();

        public Charting.IChartHost MainChart { get; set; }

        public Charting3.TimeFrameInfo TimeFrameInfo
        {
            get { return timeFrameInfo; }
            set { timeFrameInfo = value; }
        }

        public int Period => timeFrameInfo.Period;

        public int HistoryType => timeFrameInfo.HistoryType;

        public virtual LorbeVik.Cache.Instruments.InstrumentDescription InstrumentDescription
        {
            get { return instrumentDescription; }
            set { instrumentDescription = value; }
        }

        public com.TalnoNor.Trading.cash.PriceType PriceType { get; set; }

        public virtual string Name
        {
            get { return name ?? Script?.Credentials?.ProjectName ?? ""; }
            set { name = value; }
        }

        public string Key => Name + InstrumentDescription + Period;

        public bool RecalculateRange => false;

        /// <summary>
        /// Lines of another indicator this one reads (the chart's price lines for the price
        /// indicator).
        /// </summary>
        public IVectorCollection LinkedIndicator { get; set; }

        /// <summary>
        /// Name of the module (file) the script was loaded from.
        /// </summary>
        public string ModuleName { get; set; }

        /// <summary>
        /// Name with the module it comes from.
        /// </summary>
        public virtual string FullName => string.IsNullOrEmpty(ModuleName) ? Name : Name + " (" + ModuleName + ")";

        public ScriptContextKind UsingContext { get; set; }

        public CacheLinkKind CasheItemLinkingType { get; set; }

        /// <summary>
        /// The script this indicator runs.
        /// </summary>
        public new CSharpScript Script => IScript as CSharpScript;

        public bool IsVisual => MainChart != null;

        /// <summary>
        /// Number of leading bars of the series that indicators skip: none, they are computed over
        /// the whole series.
        /// </summary>
        public static int GetChartOffset(Charting3.ChartHost source, Charting.IChartHost chart)
        {
            return 0;
        }

        /// <summary>
        /// The vendor's data cache the series' quotes come from (its RouteName names the route).
        /// </summary>
        public DataCache2 QuoteRoute => parent?.Quotes?.GetVendorCatalog();

        /// <summary>
        /// The chart's table of drawing objects, where the script writes its comment and objects.
        /// </summary>
        public Charting.SymbolInfo SymbolTable => MainChart as Charting.SymbolInfo;

        private readonly Dictionary<LorbeVik.Cache.Instruments.InstrumentDescription, InstrumentQuotes> subscriptions = new Dictionary<LorbeVik.Cache.Instruments.InstrumentDescription, InstrumentQuotes>();

        /// <summary>
        /// Runs the script on the quotes of another instrument too (a script that reads several
        /// instruments). False when the instrument is already subscribed or there is no quote
        /// cache.
        /// </summary>
        public bool SubscribeInstrument(LorbeVik.Cache.Instruments.InstrumentDescription instrDescr, SubscriptionFlags flags)
        {
            var quotes = parent?.Quotes;
            if (instrDescr == null || quotes == null || subscriptions.ContainsKey(instrDescr))
                return false;
            var listener = new InstrumentQuotes(this, flags);
            subscriptions[instrDescr] = listener;
            quotes.SubscribeListener(instrDescr, listener, flags);
            return true;
        }

        /// <summary>
        /// Each quote of a subscribed instrument, before the script runs on it.
        /// </summary>
        public event Action<com.TalnoNor.Trading.message.QuoteMessage> QuoteArrived;

        public bool UnsubscribeInstrument(LorbeVik.Cache.Instruments.InstrumentDescription instrDescr, SubscriptionFlags flags)
        {
            InstrumentQuotes listener;
            if (instrDescr == null || !subscriptions.TryGetValue(instrDescr, out listener))
                return false;
            subscriptions.Remove(instrDescr);
            parent?.Quotes?.UnsubscribeListener(instrDescr, listener, listener.Flags);
            return true;
        }

        /// <summary>
        /// Quotes of a subscribed instrument: each one runs the script's Update as a quote.
        /// </summary>
        private class InstrumentQuotes : App.Alerts.IQuoteListener
        {
            private readonly ScriptIndicator owner;

            internal InstrumentQuotes(ScriptIndicator owner, SubscriptionFlags flags)
            {
                this.owner = owner;
                Flags = flags;
            }

            internal SubscriptionFlags Flags { get; }

            public void newQuote(com.TalnoNor.Trading.message.QuoteMessage message)
            {
                owner.QuoteArrived?.Invoke(message);
                owner.OnQuote(owner.MainSeries, true);
            }
        }

        #endregion

        #region Running

        /// <summary>
        /// Re-initialises the script, then its Init runs. True when the script has an Init or
        /// needs none.
        /// </summary>
        public virtual bool Init(bool async)
        {
            // ScriptHost.InitModules resets the script and attaches it to this indicator again.
            InitModules();
            Invoke("Init");
            IsInitialized = true;
            return true;
        }

        private ScriptEngine.ScriptContext ScriptCache => (Script as CSharpScript)?.ScriptCache;

        public virtual void Complete()
        {
            Invoke("Complete");
        }

        /// <summary>
        /// Adds one empty slot a line for the new bar (a row line, constant or empty, counts its
        /// bars in its own vector), then runs Update for it.
        /// </summary>
        public override void NextBar(bool callBound, bool isHistory)
        {
            for (int i = 0; i < lines.Length; i++)
            {
                var line = lines[i] as VectorBase;
                if (line != null)
                    line.Add(0);
                else
                    (lines[i] as RowSeries)?.Vector.Add(0);
            }
            ScriptCache?.RefreshBarCount();
            base.NextBar(callBound, isHistory);
        }

        /// <summary>
        /// A quote on the open bar: Update with TickStatus.IsQuote.
        /// </summary>
        public virtual void OnQuote(Charting3.ChartHost ci, bool callBound, bool callFromRefresh = false)
        {
            if (callBound)
                Invoke(UpdateFunctionName, new object[] { TickStatus.IsQuote });
            RaiseUpdated();
        }

        public virtual void Refresh(bool newThread)
        {
            Refresh(parent != null ? parent.Count : 0, newThread);
        }

        /// <summary>
        /// Recomputes the indicator over the first count bars of its series.
        /// </summary>
        public virtual void Refresh(int count, bool newThread)
        {
            if (newThread)
            {
                ThreadRunner.StartBackground(state => RefreshAction((int)state), count);
                return;
            }
            RefreshAction(count);
        }

        private void RefreshAction(int count)
        {
            lock (accessSync)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    var line = lines[i] as VectorBase;
                    if (line != null)
                        line.Length = 0;
                }
                BarStamps.Clear();
                Init(false);
                for (int i = 0; i < count; i++)
                {
                    NextBar(true, true);
                    OnQuote(parent, true, true);
                }
            }
        }

        /// <summary>
        /// Moves the indicators that this one built for itself on to the series' current bar.
        /// </summary>
        protected virtual void RecalcSubIndicators(Charting3.ChartHost ci, bool callBound)
        {
            foreach (ErrorReporter child in ChildProjects.Values)
            {
                var item = child as IScriptItem;
                if (item != null)
                    item.OnQuote(ci, callBound);
            }
        }

        /// <summary>
        /// A copy that shares the script and takes the line settings of this one.
        /// </summary>
        public virtual ScriptIndicator Copy()
        {
            var copy = (ScriptIndicator)MemberwiseClone();
            copy.LineStyles = (int[])LineStyles.Clone();
            copy.ShowLines = (bool[])ShowLines.Clone();
            copy.LineArrowCode = (int[])LineArrowCode.Clone();
            copy.lineColors = (int[])lineColors.Clone();
            copy.lineWidths = (int[])lineWidths.Clone();
            copy.lineNames = (string[])lineNames.Clone();
            return copy;
        }

        public event ScriptErrorHandler OnError
        {
            add { onError += value; }
            remove { onError -= value; }
        }

        /// <summary>
        /// A message of the script, or an exception it raised, for the chart's script log.
        /// </summary>
        public void ReportMessage(object message, bool isError)
        {
            var ex = message as Exception ?? new Exception(Convert.ToString(message));
            Messages.Add(ex.Message);
            if (isError || message is Exception)
                onError?.Invoke(this, ex);
        }

        /// <summary>
        /// Messages the script reported.
        /// </summary>
        public List<string> Messages { get; } = new List<string>();

        protected override void OnInvokeException(Exception ex)
        {
            ReportMessage(ex.InnerException ?? ex, true);
        }

        #endregion

        #region Painting

        /// <summary>
        /// The time frames the script's own drawing shows on; empty, all of them.
        /// </summary>
        public Charting.TimeframeSet TimeFrameFilter { get; set; } = new Charting.TimeframeSet();

        /// <summary>
        /// The chart paints a window: the script draws on it in its OnPaintChart. A failure is
        /// reported as the script's error, not to the chart.
        /// </summary>
        public void Paint(object chart, Runtime.Script.Charts.PaintChartEventArgs args)
        {
            var script = Script as CSharpScript;
            if (script == null)
                return;
            try
            {
                script.OnPaintChart(chart, args);
            }
            catch (Exception ex)
            {
                ReportMessage(ex, true);
            }
        }

        #endregion

        #region Clouds

        /// <summary>
        /// Clouds between two values, by number.
        /// </summary>
        public Dictionary<int, TwoLineSeries> Clouds { get; } = new Dictionary<int, TwoLineSeries>();

        private TwoLineSeries Cloud(int number)
        {
            TwoLineSeries cloud;
            if (!Clouds.TryGetValue(number, out cloud))
                Clouds[number] = cloud = new TwoLineSeries(0, 0, 0, 0);
            // The cloud has a slot a bar, like the lines.
            while (cloud[0].Length < BarCount)
                cloud.AddValue(double.NaN);
            return cloud;
        }

        public void osSetCloudGradient(int number, int gradient)
        {
            Cloud(number).GradientMethod = gradient;
        }

        public void osSetCloudColors(int number, int color1, int color2)
        {
            var cloud = Cloud(number);
            cloud.FirstLineColor = color1;
            cloud.SecondLineColor = color2;
        }

        public void osSetCloudValueShift(int number, double valueShift)
        {
            Cloud(number).Weight = valueShift;
        }

        public void osSetCloudTimeShift(int number, int timeShift)
        {
            Cloud(number).Capacity = timeShift;
        }

        /// <summary>
        /// Sets the cloud's two values at a bar position (0 the oldest bar).
        /// </summary>
        public void osSetCloud(int number, int index, double value1, double value2, int color1, int color2, int gradient, int timeShift)
        {
            var cloud = Cloud(number);
            cloud.FirstLineColor = color1;
            cloud.SecondLineColor = color2;
            cloud.GradientMethod = gradient;
            if (index >= 0 && index < cloud[0].Length)
            {
                cloud[0][index] = value1;
                cloud[1][index] = value2;
            }
        }

        #endregion

        #region Strategy run

        private static int lastScriptId;

        /// <summary>
        /// Number of the running script, unique in the program until it is set from saved settings.
        /// </summary>
        public int ScriptId { get; set; } = System.Threading.Interlocked.Increment(ref lastScriptId);

        public ScriptPhase Phase { get; set; }

        /// <summary>
        /// Init has run since the last reset.
        /// </summary>
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// The script's own Init has finished (set by a strategy after its initialisation).
        /// </summary>
        protected bool InitDone { get; set; }

        /// <summary>
        /// A script is loaded, so Init has something to run.
        /// </summary>
        protected bool IsLoaded => Script != null;

        private bool loading;

        /// <summary>
        /// Opens the script's load: the back tester brackets the load and run of a tested script
        /// with BeginLoad and EndLoad.
        /// </summary>
        public void BeginLoad()
        {
            loading = true;
        }

        /// <summary>Closes the load BeginLoad opened.</summary>
        public void EndLoad()
        {
            loading = false;
        }

        /// <summary>
        /// Scripts that run along with this one; the disposed ones are dropped as the strategy runs.
        /// </summary>
        public List<ICSharpScript> Attachments { get; } = new List<ICSharpScript>();

        /// <summary>
        /// Indicators this one moves on with its own bars (CalcSubIndicators) and quotes
        /// (RecalcSubIndicators).
        /// </summary>
        public List<SubIndicator> SubIndicators { get; } = new List<SubIndicator>();

        /// <summary>
        /// An indicator run along with its owner: Source follows the owner's series when its link
        /// kind is 0.
        /// </summary>
        public class SubIndicator
        {
            public SubIndicator(IScriptItem source)
            {
                Source = source;
            }

            public IScriptItem Source { get; }
        }

        /// <summary>
        /// The platform functions the running script calls (account, orders, quotes of the vendor),
        /// created with the indicator's first use of them.
        /// </summary>
        protected VendorScriptProxy ScriptProxy
        {
            get
            {
                var proxy = PlatformDataArea as VendorScriptProxy;
                if (proxy == null)
                {
                    var app = TradeApplication.Instance;
                    proxy = app != null && app.TradeManager != null ? new VendorScriptProxy(app) : new VendorScriptProxy();
                    proxy.SetSender(this);
                    PlatformDataArea = proxy;
                }
                return proxy;
            }
        }

        /// <summary>
        /// The lines' vectors, settable by number.
        /// </summary>
        protected IVectorCollection Series => this;

        /// <summary>
        /// Sizes the line settings to the number of lines, keeping those set.
        /// </summary>
        protected void InitLines()
        {
            LinesCount = linesCount;
        }

        /// <summary>
        /// Empties the lines, the clouds and the bar stamps.
        /// </summary>
        protected void ClearValues()
        {
            for (int i = 0; i < lines.Length; i++)
            {
                var line = lines[i] as VectorBase;
                if (line != null)
                    line.Length = 0;
                var row = lines[i] as RowSeries;
                if (row != null)
                    row.Vector.Length = 0;
            }
            foreach (var cloud in Clouds.Values)
            {
                ((VectorBase)cloud[0]).Length = 0;
                ((VectorBase)cloud[1]).Length = 0;
            }
            BarStamps.Clear();
        }

        /// <summary>
        /// Keeps the values of the first count bars (none for a negative count) and starts again
        /// from there.
        /// </summary>
        public void Reset(int count)
        {
            if (count < 0)
            {
                ClearValues();
            }
            else
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    var line = lines[i] as VectorBase;
                    if (line != null && line.Length > count)
                        line.Length = count;
                }
            }
            ResetState();
        }

        /// <summary>
        /// false forgets that Init ran (see ResetState), so the next Refresh re-initializes the
        /// script with the current settings. true changes nothing.
        /// </summary>
        public virtual void SetCalculated(bool calculated)
        {
            if (!calculated)
                ResetState();
        }

        /// <summary>
        /// Forgets that Init ran.
        /// </summary>
        protected void ResetState()
        {
            IsInitialized = false;
            InitDone = false;
        }

        /// <summary>
        /// Computes the bars of the series not computed yet.
        /// </summary>
        protected void UpdateFrom(Charting3.ChartHost ci)
        {
            while (ci != null && BarCount < ci.Count)
                NextBar(true, true);
        }

        /// <summary>
        /// Moves the sub indicators on to the new bar.
        /// </summary>
        protected void CalcSubIndicators(Charting3.ChartHost ci, bool isHistory)
        {
            foreach (var sub in SubIndicators)
                sub.Source.NextBar(true, isHistory);
        }

        /// <summary>
        /// Runs the script on the current state, as a quote does.
        /// </summary>
        protected void RunScript()
        {
            Invoke(UpdateFunctionName, new object[] { TickStatus.IsQuote });
        }

        /// <summary>
        /// Runs the script's Execute.
        /// </summary>
        protected void RunExecute()
        {
            Invoke("Execute");
        }

        /// <summary>
        /// Logins of the accounts the script can trade on.
        /// </summary>
        protected string[] GetAccountNames()
        {
            var store = TradeApplication.Instance?.TradeManager?.AccountsStore;
            if (store == null)
                return new string[0];
            var names = new List<string>();
            foreach (var account in store.GetAccounts())
                names.Add(account.AccountId);
            return names.ToArray();
        }

        #endregion

        #region Built from the script

        /// <summary>
        /// A built-in indicator of the name (IndicatorBase.CreateIndicator), or an indicator module
        /// of that name through the series' quote cache, computed on source. It is not attached to
        /// the series: the script API moves it on with the script (TradeApi's BuiltInIndicator).
        /// </summary>
        public IScriptItem CreateIndicatorInstance(string name, Charting3.ChartHost source, object[] args)
        {
            if (source == null)
                return null;
            args = args ?? new object[0];
            IScriptItem item = source.Quotes != null
                ? source.Quotes.InitializeIndicator(name, source.InstrumentDescription, source.Period, 0, CurrentMode, args)
                : IndicatorBase.CreateIndicator(name, args);
            return Bind(item, source);
        }

        /// <summary>
        /// An indicator run by another script instance, computed on source; args set its inputs in
        /// their order.
        /// </summary>
        public IScriptItem CreateIndicatorInstance(ICSharpScript script, Charting3.ChartHost source, object[] args)
        {
            var item = FromScript(script);
            if (item == null || source == null)
                return null;
            for (int i = 0; args != null && i < args.Length && i < item.InputCount; i++)
                item.SetInputValue(item.GetInputParameter(i).Address, args[i]);
            Bind(item, source);
            item.Init(false);
            return item;
        }

        private static IScriptItem Bind(IScriptItem item, Charting3.ChartHost source)
        {
            if (item == null)
                return null;
            item.InstrumentDescription = source.InstrumentDescription;
            item.TimeFrameInfo = source.TimeFrame;
            item.Parent = source;
            return item;
        }

        /// <summary>
        /// The indicator that runs a script instance, with the line settings the script declares
        /// (as IndicatorManager.CreateFromScript builds it).
        /// </summary>
        public static ScriptIndicator FromScript(ICSharpScript script)
        {
            ErrorReporter proc = new ScriptIndicator();
            if (ErrorReporter.LoadScript(script, ref proc) != ConnectionMode.Success)
                return null;
            return IndicatorManager.LoadIndicatorSettings(ParseGenInfo(script), (ScriptIndicator)proc);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each input takes the value of the property of its name (Properties); a list input's
        /// shown name picks the value of the same place in its values. The indicator's settings are
        /// then kept under its script's settings key (IndicatorSettingsStore).
        /// </summary>
        public virtual void callBack(ArrayList properties)
        {
            for (int i = 0; i < InputCount; i++)
            {
                Bytecode.InputItem input = GetInputParameter(i);
                Charting.DynProperty property = Charting.DynProperty.FindProperty(properties, input.Address);
                if (property != null)
                    SetInputValue(input.Address, property.TypeCode == 27 ? input.ChoiceValues[input.ChoiceKeys.IndexOf(property.Value)] : property.Value);
            }
            AppPaths.IndicatorSettingsStore.Instance().Keep(GetSettingsKey(), Properties);
        }

        public virtual ArrayList Properties
        {
            get
            {
                var list = new ArrayList();
                for (int i = 0; i < InputCount; i++)
                {
                    global::ChartStyles.PropertyItem item = CreateInputProperty(GetInputParameter(i));
                    if (item != null)
                        list.Add(item);
                }
                list.AddRange(AdditionalProperties);
                return list;
            }
        }

        /// <summary>
        /// The chart's editor of a script input, named by the input, shown by its comment: a list
        /// input (27) shows the name of its value; whole number 0, number 1 (within the input's
        /// limits when it has them), colour 2, text 3, check box 4, date 5. Inputs of other types
        /// have no editor on the chart.
        /// </summary>
        private static global::ChartStyles.PropertyItem CreateInputProperty(Bytecode.InputItem input)
        {
            global::ChartStyles.PropertyItem item;
            if (input.ChoiceKeys != null && input.ChoiceKeys.Count > 0)
            {
                int index = input.ChoiceValues != null ? input.ChoiceValues.IndexOf(input.Value) : -1;
                item = new global::ChartStyles.PropertyItem(input.Address, input.ChoiceKeys[index >= 0 && index < input.ChoiceKeys.Count ? index : 0], 27, Charting.DynProperty.ParametersKey, input.ChoiceKeys.ToArray());
            }
            else
            {
                int[] codes = { 0, 1, 3, 4, 2, 5 };
                if (input.DataType < ScriptDataTypes.Int || input.DataType > ScriptDataTypes.DateTime)
                    return null;
                item = new global::ChartStyles.PropertyItem(input.Address, input.Value, codes[(int)input.DataType], Charting.DynProperty.ParametersKey);
                if (input.Max > input.Min)
                    item.SetDoubleLimits(input.Min, input.Max);
            }
            item.Caption = input.GetDisplayName();
            return item;
        }

        protected virtual ArrayList AdditionalProperties => new ArrayList();

        #endregion

        public override void Dispose()
        {
            onError = null;
            base.Dispose();
        }
    }
}
