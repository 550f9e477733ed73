using System.Collections.Generic;
using Charting3;
using Trading.Orders;

namespace Charting
{
    /// <summary>
    /// The chart's parts (the action processor, the renderers, the tools) reach the chart's
    /// members under other names; each one here is one of the members of AdvancedChartControl.
    /// </summary>
    public partial class AdvancedChartControl : IActionProcessorOwner
    {
        IAdvancedChartActions IActionProcessorOwner.ActionProcessor => this.ActionProcessor;

        #region tool modes, link group, volume modes (action processor)

        /// <summary>The indicator window whose price scale is selected (null: the main window's).</summary>
        public SubWindow YAxisSelectedWindow { get; set; }
        /// <summary>The indicator windows, each with its own price scale.</summary>
        public List<SubWindow> YAxisWindows => this.WindowsContainer == null ? new List<SubWindow>() : System.Linq.Enumerable.ToList(System.Linq.Enumerable.OfType<SubWindow>(this.WindowsContainer.Windows));

        /// <summary>A drawing tool stays armed after a drawing is finished.</summary>
        public bool StayInDrawingMode { get; set; }

        /// <summary>The link group of the chart (charts of one group refresh together); null: none.</summary>
        public string LinkKey { get; set; }

        /// <summary>The volume modes ticked in the chart's volume menu.</summary>
        public VolumeModeChoice VolumeSettings { get; } = new VolumeModeChoice();

        /// <summary>The volume modes of the volume menu, each with its check mark (total volume on at start).</summary>
        public class VolumeModeChoice
        {
            public class Item
            {
                public bool IsChecked { get; set; }
            }

            public VolumeModeChoice()
            {
                foreach (com.TalnoNor.Trading.cash.VolumeMode mode in System.Enum.GetValues(typeof(com.TalnoNor.Trading.cash.VolumeMode)))
                {
                    if (!Modes.ContainsKey(mode))
                        Modes[mode] = new Item { IsChecked = mode == com.TalnoNor.Trading.cash.VolumeMode.TotalVolume };
                }
            }

            public Dictionary<com.TalnoNor.Trading.cash.VolumeMode, Item> Modes { get; } = new Dictionary<com.TalnoNor.Trading.cash.VolumeMode, Item>();
        }
#endregion
#region model, time frame, instrument, settings
        /// <summary>The main series' price scale settings (scale type: normal, logarithmic, percent; its converters).</summary>
        public CashItemSettings PriceScale => this.CurrentSeries?.Settings;

        #endregion

#region tools
        public ChartSeriesKind hwi => this.ChartModel.hxy;
#endregion
#region renderers
        /// <summary>The chart's range controls and magnifier as the cross-hair asks them (ChartRangeTools.cs: none is shown in this program).</summary>
        public ChartRangeTool PeriodRangeTool { get; } = new ChartRangeTool();
        public ChartRangeTool CompareRangeTool { get; } = new ChartRangeTool();
        public ChartRangeTool RangeToolbar { get; } = new ChartRangeTool();
        public ChartMagnifier Magnifier { get; set; }

        /// <summary>
        /// The layout the bar statistics table's header column takes its width from: the price
        /// scale layout of the chart, measured again for the table when it draws (the settings and
        /// instrument handed in are the chart's main series', which the layout measures with).
        /// </summary>
        /// <summary>
        /// The back tester's names: ClearData drops the bars of the main series (a restarted run),
        /// Reset removes the indicators and/or the drawings before a run, Options holds whether
        /// the chart follows the back tester's selected instrument, InteractionMode marks a chart
        /// that only shows (a replay), TradeMarkers the trade the trades list selected.
        /// </summary>
        public void ClearData()
        {
            this.CurrentCashItem?.Clear();
            this.RequestRedraw();
        }

        public void Reset(bool removeIndicators, bool removeDrawings)
        {
            if (removeIndicators)
                this.RemoveAllIndicators(true, false);
            if (removeDrawings && this.Layout != null)
                foreach (ChartWindow window in this.Layout.Windows)
                    window.ToolManager?.RemoveAllTools();
            this.RequestRedraw();
        }

        public ChartOptions Options { get; } = new ChartOptions();

        public ChartInput.InteractionMode InteractionMode { get; set; } = ChartInput.InteractionMode.Normal;

        public ChartTradeMarkers TradeMarkers { get; } = new ChartTradeMarkers();

        /// <summary>
        /// A read-only panel's switches (Trading Central's chart): the handler of the chart's
        /// external requests (none when set null) and the chart's data store options.
        /// </summary>
        public object ExternalHandler { get; set; }
        public ChartDataOptions DataManager { get; } = new ChartDataOptions();

        public LayoutInfo TableLayout { get; private set; }

        /// <summary>
        /// The main window's plates panel (the indicator panel the add-alert button keeps clear of);
        /// an empty panel of its own while the window has none, so the button's checks find one.
        /// </summary>
        public PlateToolbar indicatorPanel => this.MainWindow2?.FindPrimaryRenderer<PlateToolbar>() ?? (emptyPlatePanel ?? (emptyPlatePanel = new PlateToolbar(this)));
        private PlateToolbar emptyPlatePanel;

        /// <summary>The last-price marker of the main window (the add-alert button shows while it does).</summary>
        public LastPriceIndicator priceIndicatorParams => this.MainWindow2?.FindRendererOfType<LastPriceIndicator>();

        public void UpdateChartStartDataInfo(CashItemSettings settings, System.Drawing.Graphics gr, Trading.Orders.IInstrument instrument)
        {
            TableLayout = this.GetAdvancedChartPriceScaleLayoutInfo(gr);
        }
        public ChartScrollBar Navigator => this.WindowsContainer?.Navigator;

        #endregion

        #region the chart panel's and the back tester's names

        /// <summary>
        /// The chart as the chart panel makes it: with the panel's feature switches, whose answers (the functions the
        /// server allows) are the program's context's; the chart takes that context (the one instance).
        /// </summary>
        public AdvancedChartControl(ChartStyles.ChartPanelContext context, global::FeatureToggles toggles)
            : this(context, Charting.AppContext.Instance)
        {
        }
        /// <summary>
        /// Scrolls so that the bar of the time is the first bar of the main window (the back
        /// tester's "view trade on chart"); a time before the first bar leaves the view as it is,
        /// as EnsureTimeVisible does.
        /// </summary>
        public void JumpToTime(System.DateTime time, ChartNavigation.BarPosition position)
        {
            if (this.CurrentSeries == null)
                return;
            int bar = (int)this.MainWindow2.Converter.TimeToBar((decimal)time.Ticks);
            if (bar > 0)
                this.CheckAndSeti1((double)(bar + this.MainWindow2.VisibleBarCount - 1), false, null, null, false, false);
        }

        /// <summary>
        /// The synced charts' scroll (another chart panel passes its position on): the time (ticks)
        /// is centred, as EnsureTimeVisible's centre mode; the price is not used, the price scale follows the bars.
        /// </summary>
        public void ScrollTo(long time, double price)
        {
            this.EnsureTimeVisible(new System.DateTime(time), EnsureVisibleMode.Center);
        }

        /// <summary>Recomputes the scales and repaints (after the back tester moved the view).</summary>
        public void RecalcView()
        {
            this.CalculateMinMax();
            this.RequestRedraw();
        }

        /// <summary>
        /// The visible time range as ticks (Min = its start, Max = its end), as the object manager
        /// compares a drawing's points (times in ticks) against it.
        /// </summary>
        public ChartStyles.ValueRange<double> GetVisibleTimeRange()
        {
            System.DateTime begin, end;
            this.GetVisibleTimeRange(out begin, out end);
            return new ChartStyles.ValueRange<double>(begin.Ticks, end.Ticks);
        }
        /// <summary>The drawing type of the main series (candles, bars, line, renko ...), as the panel's style combo shows it and its
        /// header names it after the instrument.</summary>
        public com.TalnoNor.Trading.AdvancedChartNamespace.AdvancedChartDrawingType GetDrawingType() { return this.ChartModel.DrawingType; }

        /// <summary>
        /// Whether the order entry beside the chart is shown. The chart only keeps the choice; the panel shows or
        /// hides its order entry from it after its own trading checks.
        /// </summary>
        private bool orderEntryVisible;
        public bool IsOrderEntryVisible() { return this.orderEntryVisible; }
        public void SetOrderEntryVisible(bool visible) { this.orderEntryVisible = visible; }

        /// <summary>No bars are loaded (the order entry's quantity bar stays hidden until there are).</summary>
        public bool IsDataEmpty => this.CurrentSeries == null || this.CurrentSeries.Count == 0;

        /// <summary>A handler called whenever the chart's windows are laid out again (the windows container's WindowsResized).</summary>
        public void AddLayoutChangedHandler(System.Action handler) { this.WindowsContainer.WindowsResized += AsUpdateCallback(handler); }
        /// <summary>After the chart is disposed (its windows container dropped) there is nothing to remove the handler from.</summary>
        public void RemoveLayoutChangedHandler(System.Action handler) { if (this.WindowsContainer != null) this.WindowsContainer.WindowsResized -= AsUpdateCallback(handler); }

        /// <summary>The same method as an UpdateCallback, equal for equal handlers, so removing one finds what was added.</summary>
        private static ChartStyles.UpdateCallback AsUpdateCallback(System.Action handler)
        {
            if (handler == null)
                return null;
            return handler.Target == null
                ? (ChartStyles.UpdateCallback)System.Delegate.CreateDelegate(typeof(ChartStyles.UpdateCallback), handler.Method)
                : (ChartStyles.UpdateCallback)System.Delegate.CreateDelegate(typeof(ChartStyles.UpdateCallback), handler.Target, handler.Method);
        }

        #endregion

        #region disposal

        private bool chartDisposing;

        /// <summary>
        /// Set when the chart's disposal begins (before the control itself is disposed), so the
        /// chart's host calls answer neutrally from then on.
        /// </summary>
        public new bool IsDisposed
        {
            get { return this.chartDisposing || base.IsDisposed; }
            private set { this.chartDisposing = value; }
        }

        #endregion

        #region history loading

        /// <summary>
        /// How a load shows: NotStarted marks the chart as loading for each load that is not quiet;
        /// Loading keeps the "no data" text away while a load runs without marking the chart.
        /// </summary>
        public HistoryLoadStage HistoryLoadState { get; set; } = HistoryLoadStage.NotStarted;

        /// <summary>The text of the running history load.</summary>
        public HistoryInfoProvider HistoryInfoProvider { get; } = new HistoryInfoProvider();

        #endregion

        #region trades behind the analysis studies

        /// <summary>
        /// The studies that need the trades behind the bars: volume bars, bar statistics and the
        /// volume profiles.
        /// </summary>
        public bool HasAnalysisRenderers =>
            (this.VolumeRenderer != null && this.VolumeRenderer.Visible)
            || (this.JumpRenderer != null && this.JumpRenderer.Visible)
            || this.VolumeProfileActive;

        /// <summary>
        /// No study needs the trades any more: the series stops loading them.
        /// </summary>
        public void OnAnalysisHidden()
        {
            this.CurrentSeries?.StopWorkers();
        }

        #endregion
    }
}
