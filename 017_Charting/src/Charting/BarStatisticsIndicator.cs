/*
 * Draws a table of per-bar volume statistics docked under the chart, with one column per visible
 * bar, one row per visible mode, and a header column of mode names in the price-scale area to the
 * right. Each Draw first rebuilds per-mode min/max ranges (DetermineBoundaries). It then walks the
 * bars from right to left, and DrawRow fills each cell through GetCalculatedVolumeValue, which
 * tints the background by where the value falls in that range. The statistics come from a cash
 * calculator reached through the item's vendor catalog. ScheduleCalculation runs that calculator
 * on a pool thread, and the ActiveSeries setter moves the listener registration whenever the
 * underlying item changes. Row visibility and colours live in modeSettings: Properties/callBack
 * and the context menu edit it, and ResetModeSettings rebuilds it, after which ThemeChanged must
 * run because it indexes every mode. The row count from one Draw sets the row height of the next
 * Draw and of GetTooltip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using MenuAction = global::Charting.ChartActionType;
using ContextMenuFactory = global::Charting.ChartAction;
using DataProcessor = global::Charting.ChartActionProcessor;
using TextFormats = Localization.TextFormats;
// The statistics read the volume format and sizes of the series' instrument (the field tableSettings).
using TableSettings = Trading.Orders.IInstrument;
// The chart's cluster history services (HistoryProvider, CashCalculator).
using TimeIntervalUtils = global::Charting.ClusterHistoryServices;

namespace Charting
{
    public partial class BarStatisticsIndicator : ChartIndicatorBase, IChartElement, IQuoteListener
    {
        static BarStatisticsIndicator()
        {
            // This order is the top-to-bottom row order used by DrawRow, DrawHeader and
            // GetTooltip, and the item order of the context menu. It differs from the insertion
            // order in ResetModeSettings and from the enum order that Properties and callBack
            // walk.
            modeList = new VolumeMode[]
            {
                VolumeMode.trades,
                VolumeMode.totalVolume,
                VolumeMode.buyVolume,
                VolumeMode.sellVolume,
                VolumeMode.buyVolumePercent,
                VolumeMode.sellVolumePercent,
                VolumeMode.delta,
                VolumeMode.deltaPercent,
                VolumeMode.averageTotalSize,
                VolumeMode.averageBuySize,
                VolumeMode.averageSellSize,
                VolumeMode.customTotalVolumePercent,
                VolumeMode.customBuytVolumePercent,
                VolumeMode.customSellVolumePercent
            };
        }

        private partial class CellDrawInfo
        {
            /// <summary>
            /// Holds the result of GetCalculatedVolumeValue for one cell: the text to draw and an
            /// optional background brush.
            /// </summary>
            public CellDrawInfo()
            {
            }

        #region Fields

        /// <summary>
        /// Left null when the mode has no recorded range or the range collapses (max equals min);
        /// DrawRow then skips the fill and draws only text and grid.
        /// </summary>
        public SolidBrush Background { get; set; }
        /// <summary>
        /// Either the formatted value or "..." when the formatted text is wider than the cell.
        /// </summary>
        public string Str { get; set; }

        #endregion
    }

        public partial class VolumeModeStyle
        {
            /// <summary>
            /// Both colours start as Color.Empty, whose alpha is 0, so shading computed from them
            /// is fully transparent until ThemeChanged or callBack assigns real colours.
            /// </summary>
            public VolumeModeStyle()
            {
                PositiveColor = Color.Empty;
                NegativeColor = Color.Empty;
            }

        #region Fields

        /// <summary>
        /// Used only for modes with HasPositiveNegative, and only for values at or below zero.
        /// </summary>
        public Color NegativeColor { get; set; }
        public Color PositiveColor { get; set; }
        /// <summary>The row is shown; the row's values can be negative (shown in two colours).</summary>
        public bool Visible { get; set; }
        /// <summary>
        /// ResetModeSettings sets this for delta and deltaPercent only. For those modes the shading
        /// range is split at zero: positive values use PositiveColor over 0..max, and other values
        /// use NegativeColor over min..0.
        /// </summary>
        public bool HasPositiveNegative { get; set; }

        #endregion
    }

        /// <summary>
        /// These wrap the colours of the existing brushes and pens, so a new colour takes effect on
        /// the next draw without creating new GDI objects.
        /// </summary>
        System.Drawing.Color fontColor { get => fontBrush.Color; set => fontBrush.Color = value; }
        System.Drawing.Color gridColor { get => gridPen.Color; set => gridPen.Color = value; }
        System.Drawing.Color headerFontColor { get => headerFontBrush.Color; set => headerFontBrush.Color = value; }
        System.Drawing.Color headerGridColor { get => headerPen.Color; set => headerPen.Color = value; }
        System.Drawing.Color headerColor { get => headerBrush.Color; set => headerBrush.Color = value; }

        /// <summary>
        /// Returns the live dictionary, not a copy, so changes made through it affect drawing
        /// directly. ResetModeSettings replaces the dictionary, so a reference taken before a reset
        /// no longer tracks the indicator.
        /// </summary>
        public IDictionary<VolumeMode, VolumeModeStyle> VolumeModeStyles { get => modeSettings; }

        public DataGridViewContentAlignment HeaderAlignment
        {
            get => alignment;
            set
            {
                alignment = value;
                // The value cells in DrawRow use this format. The header cells always use
                // TextFormats.CenterCenter, whatever alignment is set.
                format = Assets.NativeGdi.GetStringFormat(alignment);
            }
        }

        /// <summary>
        /// Measures the same "..." string that Draw uses to decide whether a bar column is wide
        /// enough to show any statistics.
        /// </summary>
        public SizeF EllipsisSize => chart.CreateGraphics().MeasureString("...", font);

        /// <summary>
        /// Write-only. Calculate reads the field when it runs, so a token set after a calculation
        /// has started is seen only by later runs.
        /// </summary>
        public CancellationToken CancelToken
        {
            set => cancellationToken = value;
        }

        /// <summary>
        /// The setter always updates Series, but it moves the listener only when the underlying
        /// item changes. Unregistering has to happen before cashItem is replaced, because
        /// UnregisterTableListener finds the calculator through cashItem and removes this listener
        /// for that item. Setting null leaves cashItem null, so GetTableFromInfo returns null and
        /// nothing is registered.
        /// </summary>
        public ChartSeries2 ActiveSeries
        {
            get => (ChartSeries2)Series;
            set
            {
                Series = value;
                Charting3.ChartHost newItem = value?.CashItem;
                if (cashItem != newItem)
                {
                    UnregisterTableListener();
                    cashItem = newItem;
                    tableSettings = GetTableSettings();
                    RegisterTableListner();
                }
            }
        }

        /// <summary>
        /// Does nothing without an item. Otherwise it stops any running calculation, ignoring
        /// whatever that throws, and starts a new one only when the item passes
        /// IsValidForAggregation. An invalid item therefore ends up with the old calculation
        /// stopped and none running.
        /// </summary>
        public void ScheduleCalculation()
        {
            if (cashItem != null)
            {
                try
                {
                    CancelCalculation();
                }
                catch { }
                if (Charting3.VolumeStatistics.IsValidForAggregation(cashItem, false))
                    calculatingTask = AppHost.ThreadPoolHost.Run(new WaitCallback(Calculate));
            }

        }

        /// <summary>
        /// Calculate also sets calculatingTask to null when it finishes, so a null value means no
        /// calculation is in flight.
        /// </summary>
        public void CancelCalculation()
        {
            if (calculatingTask != null)
            {
                calculatingTask.Abort();
                calculatingTask = null;
            }
        }

        /// <summary>
        /// Finds the instrument for the item's description. It uses the history collection's
        /// catalog when the vendor catalog belongs to one, and otherwise the current session's
        /// instrument cache. Returns null when there is no item, no quote cache or no vendor
        /// catalog.
        /// </summary>
        TableSettings GetTableSettings()
        {
            TableSettings tableSettings = null;
            if (cashItem != null)
            {
                TradeHistory.QuoteCache source = cashItem.Quotes;
                TradeHistory.DataCache2 data = source == null ? null : source.GetVendorCatalog();
                if (data != null)
                {
                    if (HistoryCollection.Of(data) != null)
                    {
                        tableSettings = ((App.DataSource.InstrumentCache)HistoryCollection.Of(data).GetCatalog()).FindInstrument(cashItem.InstrumentDescription);
                    }
                    else
                    {
                        tableSettings = UserSession.Current.GetInstrumentCache().FindInstrument(cashItem.InstrumentDescription);
                    }
                }
            }
            return tableSettings;
        }

        /// <summary>
        /// Brushes and pens start with empty colours, and ThemeChanged fills them at the end.
        /// ResetModeSettings has to run before ThemeChanged, which indexes modeSettings for every
        /// mode. Localize runs after the final modeNames dictionary is in place, so every mode gets
        /// a name.
        /// </summary>
        public BarStatisticsIndicator(CashItemSettings cashSettings, AdvancedChartControl chart)
            : base()
        {
            fontBrush = new SolidBrush(Color.Empty);
            gridPen = Utils.CreatePen(Color.Empty, 1, 0);
            headerFontBrush = new SolidBrush(Color.Empty);
            headerPen = Utils.CreatePen(Color.Empty, 1, 0);
            headerBrush = new SolidBrush(Color.Empty);
            alignment = DataGridViewContentAlignment.MiddleCenter;
            calculatedVolumeModes = new Dictionary<VolumeMode, VolumeRange>();

            this.cashSettings = cashSettings;
            this.chart = chart;

            // While hidden, Draw returns at once and Size reports a height of 0. Visible is
            // normally switched on through callBack.
            Visible = false;

            this.modeNames = new Dictionary<VolumeMode, string>();

            ResetModeSettings();

            this.modeNames = new Dictionary<VolumeMode, string>();

            format = Assets.NativeGdi.GetStringFormat(alignment);


            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// Builds a fresh entry for each of the 14 modes, with four of them visible by default:
        /// trades, totalVolume, delta and averageTotalSize. DrawRow, DrawHeader and ThemeChanged
        /// index modeSettings[m] directly, so a mode missing here would throw KeyNotFoundException.
        /// Colours stay empty until ThemeChanged runs.
        /// </summary>
        void ResetModeSettings()
        {
            modeSettings = new Dictionary<VolumeMode, VolumeModeStyle>();

            modeSettings[VolumeMode.trades] = new VolumeModeStyle() { Visible = true };
            modeSettings[VolumeMode.totalVolume] = new VolumeModeStyle() { Visible = true };
            modeSettings[VolumeMode.delta] = new VolumeModeStyle() { Visible = true, HasPositiveNegative = true };
            modeSettings[VolumeMode.averageTotalSize] = new VolumeModeStyle() { Visible = true };
            modeSettings[VolumeMode.buyVolume] = new VolumeModeStyle();
            modeSettings[VolumeMode.sellVolume] = new VolumeModeStyle();
            modeSettings[VolumeMode.buyVolumePercent] = new VolumeModeStyle();
            modeSettings[VolumeMode.sellVolumePercent] = new VolumeModeStyle();
            modeSettings[VolumeMode.deltaPercent] = new VolumeModeStyle() { HasPositiveNegative = true };
            modeSettings[VolumeMode.averageBuySize] = new VolumeModeStyle();
            modeSettings[VolumeMode.averageSellSize] = new VolumeModeStyle();
            modeSettings[VolumeMode.customTotalVolumePercent] = new VolumeModeStyle();
            modeSettings[VolumeMode.customBuytVolumePercent] = new VolumeModeStyle();
            modeSettings[VolumeMode.customSellVolumePercent] = new VolumeModeStyle();
        }

        /// <summary>
        /// Left clicks, and clicks outside the header column stored by the last Draw, get the base
        /// menu. Before the first Draw panelRect is empty, so every click goes to the base menu.
        /// Otherwise the menu holds one checkable item per mode in modeList order, followed by
        /// Close and Reset.
        /// </summary>
        public override ContextMenuStrip GetContextMenu(MouseEventArgs e, AdvancedChartBase chart)
        {
            if (e.Button == MouseButtons.Left || !panelRect.Contains(e.Location))
                return base.GetContextMenu(e, chart);

            List<Menus.MenuItem> items = new List<Menus.MenuItem>();
            foreach (VolumeMode mode in modeList)
            {
                items.Add(new Menus.MenuItem(ContextMenuFactory.Create(MenuAction.BarStatisticsMode, mode, true)));
            }

            items.Add(new Menus.MenuItem(ContextMenuFactory.Create(MenuAction.Close, null, true)));
            items.Add(new Menus.MenuItem(ContextMenuFactory.Create(MenuAction.Reset, null, true)));


            // A plain strip, as the chart's plates build their menus (ChartPlates): it has no
            // hidden-items submenu (the chart menu's AddHiddenItemsMenu = false).
            contextMenuStrip = new ContextMenuStrip();
            // The chart argument is cast through object to AdvancedChartControl, so a different
            // AdvancedChartBase would throw InvalidCastException here.
            DataProcessor.BuildContextMenu(contextMenuStrip, items, (IChartHost)(AdvancedChartControl)(object)chart);

            for (int i = 0; i < contextMenuStrip.Items.Count; i++)
            {
                if ((contextMenuStrip.Items[i] is ToolStripMenuItem))
                {
                    ((ToolStripMenuItem)contextMenuStrip.Items[i]).CheckOnClick = true;

                }
            }

            // Each call builds a new strip and attaches the handler to it, so the handler is never
            // attached twice to the same strip.
            contextMenuStrip.ItemClicked += contextMenu_Click;

            return contextMenuStrip;
        }

        /// <summary>
        /// Reset restores the default rows, then reapplies theme colours and names, because a fresh
        /// modeSettings has empty colours. The enabling logic keeps at least one row visible. With
        /// exactly one visible mode, that mode's item is disabled so it cannot be unchecked. With
        /// exactly two, every item is enabled again. With three or more, nothing is changed.
        /// Example: only trades visible means the trades item is greyed out.
        /// </summary>
        void contextMenu_Click(object sender, ToolStripItemClickedEventArgs e)
        {
            List<VolumeMode> visibleModes = VolumeModeStyles.Where(el => el.Value.Visible).Select(el => el.Key).ToList();
            // The smallest number of visible rows the menu allows.
            const int MIN_MODES_COUNT = 1;

            if (((ContextMenuFactory)e.ClickedItem.Tag).Action == MenuAction.Reset)
            {
                ResetModeSettings();
                ThemeChanged();
                Localize();
                contextMenuStrip?.Hide();
            }

            if (visibleModes.Count == MIN_MODES_COUNT || visibleModes.Count == MIN_MODES_COUNT + 1)
            {
                ContextMenuStrip strip = sender as ContextMenuStrip;
                IChartHost chart = (IChartHost)strip.Tag;

                for (int i = 0; i < strip.Items.Count; i++)
                {
                    ToolStripMenuItem menuItem = strip.Items[i] as ToolStripMenuItem;
                    if (menuItem == null)
                        continue;

                    if (visibleModes.Count == MIN_MODES_COUNT + 1)
                    {
                        menuItem.Enabled = true;
                        continue;
                    }
                    ContextMenuFactory menuItemTag = menuItem.Tag as ContextMenuFactory;
                    // True only for the item whose Details is the VolumeMode equal to the single
                    // visible mode. Close and Reset carry null Details and are never disabled
                    // here.
                    bool res = menuItemTag != null && menuItemTag.Details != null && menuItemTag.Details is VolumeMode && (VolumeMode)menuItemTag.Details == visibleModes[0];
                    if (res)
                        menuItem.Enabled = false;
                }
            }

        }

        /// <summary>
        /// Unregisters before clearing cashItem, because UnregisterTableListener finds the
        /// calculator through cashItem.
        /// </summary>
        public override void Dispose()
        {
            UnregisterTableListener();
            cashItem = null;
            cashSettings = null;
            tableSettings = null;
            base.Dispose();
        }

        /// <summary>
        /// Cell size is measured from "...", and Draw stops when even that does not fit in one
        /// bar's spacing. Row height comes from lastPanelRows of the previous draw. On the first
        /// draw it is 0, so cells have zero height, and the row count returned by DrawRow corrects
        /// the next draw. Example: a client height of 100 with 4 visible rows gives 25 per row.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (!Visible || (cashItem == null))
                return;

            DrawParams panelDrawParams = (DrawParams)advParams;

            SizeF size = gr.MeasureString("...", font);

            cellHeight = size.Height;
            cellWidth = size.Width;

            panelWidth = (float)window.BarSpacing;

            Rectangle clientRect = Rectangle;

            // When bars are too narrow, neither columns nor header are drawn, and panelRect and
            // panelWidthScreen keep their values from the last full draw.
            if (size.Width > (float)window.BarSpacing)
                return;

            ChartSeries2 serie = ActiveSeries;
            if (serie == null || window.Owner == null || serie.CashItem == null) return;
            // When this is true, info stays null for every bar, so every column shows only its
            // grid.
            bool skipCalculations = serie.CashItem.TimeFrame.GetChartType() == 0 && serie.CashItem.TimeFrame.HistoryType != 4;

            // Clipping to the client rectangle cuts off columns that extend past its left edge.
            // The finally block removes the clip again before the header is drawn outside it.
            gr.SetClip(clientRect);

            float rowHeight = 0;
            if (lastPanelRows != 0)
                rowHeight = (float)clientRect.Height / (float)lastPanelRows;
            try
            {
                float indicatorWidth = (float)window.BarSpacing;

                // Columns are laid out right to left. With Right = 800 and a spacing of 10,
                // LastBar occupies 790–800, LastBar−1 occupies 780–790, and so on.
                float indicatorLeft = clientRect.Right - indicatorWidth;
                window.Owner.UpdateChartStartDataInfo(serie == null ? null : serie.Settings, gr, tableSettings);
                // Ranges are rebuilt on every draw, before any cell is shaded, so the shading
                // follows the current data.
                DetermineBoundaries(window);
                for (int i = 0; i < window.VisibleBarCount; i++)
                {
                    // A bar whose interval is null still gets its grid cells, which keeps the
                    // columns aligned.
                    int index = serie.GetIndex(window.LastBar - i, CompareMode.Exact);
                    Charting3.BaseInterval interval = cashItem.GetInterval(index);
                    Charting3.VolumeStatistics info;
                    if (interval == null || skipCalculations)
                        info = null;
                    else
                        info = interval.Info;

                    // Every column returns the same count because visibility does not change
                    // during the loop. When VisibleBarCount is 0, lastPanelRows keeps its old
                    // value.
                    lastPanelRows = DrawRow(gr, window, info, clientRect, indicatorLeft, indicatorWidth, rowHeight, serie);
                    indicatorLeft -= indicatorWidth;
                }
            }
            catch (Exception ex)
            {
                // A failure in the bar loop is shown to the user instead of propagating. The clip
                // is still reset, and the header is still drawn afterwards.
                Utils.ShowException(ex);
            }

            finally
            {
                gr.ResetClip();
            }


            // The header column is as wide as the price scale and sits just right of the client
            // rectangle. panelRect is the hit area GetContextMenu tests.
            panelWidthScreen = panelDrawParams.screenWidth.PriceScaleWidth;
            panelRect = new Rectangle(clientRect.Right, clientRect.Top, (int)panelWidthScreen, clientRect.Height);

            DrawHeader(gr, clientRect.Right, clientRect.Top, clientRect.Bottom, panelWidthScreen, rowHeight);
        }

        /// <summary>
        /// The cellWidth and cellHeight parameters shadow the fields of the same name. The clip is
        /// one pixel wider than the column because a 1-pixel DrawRectangle puts its right edge at x
        /// + width, which an exact clip would cut off.
        /// </summary>
        void DrawHeader(Graphics gr, float left, float top, float bottom, float cellWidth, float cellHeight)
        {

            try
            {
                gr.SetClip(new RectangleF(left, top, cellWidth + 1, bottom - top));
                int rowDrawed = 0;

                RectangleF cellRect = new RectangleF(left, 0, cellWidth, cellHeight);
                foreach (VolumeMode m in modeList)
                {
                    if (!modeSettings[m].Visible)
                        continue;

                    cellRect.Y = top + (rowDrawed * cellHeight);
                    gr.FillRectangle(headerBrush, cellRect.X, cellRect.Y, cellRect.Width, cellRect.Height);
                    gr.DrawRectangle(headerPen, cellRect.X, cellRect.Y, cellRect.Width, cellRect.Height);
                    gr.DrawString(modeNames[m], font, headerFontBrush, cellRect, TextFormats.CenterCenter);
                    rowDrawed++;
                }
            }
            finally
            {
                gr.ResetClip();
            }
        }

        /// <summary>
        /// Returns the number of visible modes, which Draw stores as lastPanelRows. With null info
        /// only the grid borders are drawn.
        /// </summary>
        int DrawRow(Graphics gr, ChartWindow window, Charting3.VolumeStatistics info, Rectangle clientRect, float x, float width, float height, ChartSeries2 tableIndicator)
        {
            int rowDrawed = 0;
            RectangleF cellRect = new RectangleF(x, 0, width, height);
            foreach (VolumeMode m in modeList)
            {
                if (!modeSettings[m].Visible)
                    continue;

                cellRect.Y = clientRect.Top + (rowDrawed * height);
                // The row counter advances before the info check, so blank cells stay level with
                // their header rows.
                rowDrawed++;

                if (info != null)
                {
                    CellDrawInfo arb = GetCalculatedVolumeValue(info, m, gr, cellRect.Width, tableIndicator);

                    if (arb.Background != null)
                        gr.FillRectangle(arb.Background, cellRect.X, cellRect.Y, cellRect.Width, cellRect.Height);

                    gr.DrawString(arb.Str, font, fontBrush, cellRect, format);
                }

                gr.DrawRectangle(gridPen, cellRect.X, cellRect.Y, cellRect.Width, cellRect.Height);
            }
            return rowDrawed;
        }

        /// <summary>
        /// Returns 0 when hidden, or when the bar spacing from the last Draw is not wider than
        /// "...". Otherwise it is rows × text height; for example, 4 rows of height 15 give 60.
        /// Before the first Draw all the inputs are 0.
        /// </summary>
        int GetPanelRowsHeight()
        {
            if (!Visible || !(panelWidth > cellWidth)) return 0;

            return (int)(lastPanelRows * cellHeight);
        }

        /// <summary>
        /// Returns the widest localized name among the visible modes, rounded up to whole pixels,
        /// or 0 when no mode is visible. It needs font (set by ThemeChanged) and modeNames (set by
        /// Localize).
        /// </summary>
        public int GetLabelWidth(Graphics gr)
        {
            int maxPanelWidth = 0;
            foreach (VolumeMode m in modeList)
            {
                if (!modeSettings[m].Visible)
                    continue;
                maxPanelWidth = Math.Max(maxPanelWidth, (int)Math.Ceiling(gr.MeasureString(modeNames[m], font).Width));
            }

            return maxPanelWidth;
        }

        /// <summary>
        /// The value arrives boxed and is unboxed as double, so only a boxed double works here.
        /// Text wider than the cell is replaced by "...".
        /// </summary>
        string FormatVolume(object value, VolumeMode mode, Graphics gr, float availableWidth)
        {
            string str = ChartSeries2.FormatVolume((double)value, mode, tableSettings);
            if (gr.MeasureString(str, font).Width <= availableWidth)
                return str;

            return "...";
        }

        /// <summary>
        /// Picks the statistic for the mode, formats it, then tints the cell by its position in the
        /// mode's range. For a one-colour mode with a positive value, alpha = A·(v−min)/(max−min).
        /// Example: min 0, max 200, v 50, A 255 gives 63.75, which rounds to 64. For values at or
        /// below zero the fraction is inverted.
        /// </summary>
        CellDrawInfo GetCalculatedVolumeValue(Charting3.VolumeStatistics info, VolumeMode mode, Graphics gr, float cellWidth, ChartSeries2 tableIndicator)
        {
            CellDrawInfo arb = new CellDrawInfo();
            double value = 0;

            switch (mode)
            {
                case VolumeMode.trades:
                    value = info == null ? 0 : info.TradeCount;
                    break;
                case VolumeMode.totalVolume:
                    value = info == null ? 0 : info.TotalVolume;
                    break;
                case VolumeMode.buyVolume:
                    value = info == null ? 0 : info.BuyVolume;
                    break;
                case VolumeMode.sellVolume:
                    value = info == null ? 0 : info.SellVolume;
                    break;
                case VolumeMode.averageTotalSize:
                    {
                        value = info == null ? 0 : info.AverageSize;
                        break;
                    }
                case VolumeMode.averageBuySize:
                    {
                        value = info == null ? 0 : info.AverageBuySize;
                        break;
                    }
                case VolumeMode.averageSellSize:
                    {
                        value = info == null ? 0 : info.AverageSellSize;
                        break;
                    }
                case VolumeMode.buyVolumePercent:
                    value = info == null ? 0 : info.BuyPercent;
                    break;
                case VolumeMode.sellVolumePercent:
                    value = info == null ? 0 : info.SellPercent;
                    break;
                case VolumeMode.delta:
                    value = info == null ? 0 : info.Delta;
                    break;
                case VolumeMode.deltaPercent:
                    value = info == null ? 0 : info.DeltaPercent;
                    break;
                // The custom amount is passed through ChartDrawingUtils.ConvertLotsValue before the
                // percentage is taken. The boundary pass in DetermineBoundaries passes the raw
                // setting instead, so the two can be on different scales.
                case VolumeMode.customTotalVolumePercent: value = (info == null) ? 0 : info.PercentAbove(ChartDrawingUtils.ConvertLotsValue(tableSettings, ActiveSeries.Settings.CustomTotalAmount, false)); break;
                case VolumeMode.customBuytVolumePercent: value = (info == null) ? 0 : info.BuyPercentAbove(ChartDrawingUtils.ConvertLotsValue(tableSettings, ActiveSeries.Settings.CustomBuyAmount, false)); break;
                case VolumeMode.customSellVolumePercent: value = (info == null) ? 0 : info.SellPercentAbove(ChartDrawingUtils.ConvertLotsValue(tableSettings, ActiveSeries.Settings.CustomSellAmount, false)); break;
            }

            arb.Str = FormatVolume(value, mode, gr, cellWidth);

            // No shading when the mode has no range, which happens when no interval in
            // DetermineBoundaries had statistics, or when every value in the range was equal.
            if (calculatedVolumeModes.ContainsKey(mode))
            {
                double min = calculatedVolumeModes[mode].Min;
                double max = calculatedVolumeModes[mode].Max;
                if (max != min)
                {
                    Color color;
                    if (!modeSettings[mode].HasPositiveNegative)
                    {
                        color = modeSettings[mode].PositiveColor;
                    }
                    else
                    {
                        // For a two-colour mode, a positive value is scaled over 0..max. Any other
                        // value is scaled over min..0, so deeper negatives get more opaque.
                        // Example: min −120, v −30 gives 255·(1 − 90/120) ≈ 64, v −120 gives 255,
                        // and v 0 gives 0.
                        if (value > 0)
                        {
                            min = 0;
                            color = modeSettings[mode].PositiveColor;
                        }
                        else
                        {
                            max = 0;
                            color = modeSettings[mode].NegativeColor;
                        }
                    }
                    // The half range can collapse to zero, for example a positive value when the
                    // recorded max is 0. Such cells get no background, which also avoids dividing
                    // by zero.
                    if (max != min)
                    {
                        int alpha = value > 0 ? (int)Math.Round(color.A * ((value - min) / (max - min)), 0) : (int)Math.Round(color.A * (1 - (value - min) / (max - min)), 0);
                        // The value can fall outside the recorded range, and Color.FromArgb throws
                        // for an alpha outside 0..255, so alpha is clamped first.
                        if (alpha > 255)
                            alpha = 255;
                        else if (alpha < 0)
                            alpha = 0;
                        arb.Background = new SolidBrush(System.Drawing.Color.FromArgb(alpha, color));
                    }

                }

            }

            return arb;
        }

        /// <summary>
        /// Clears the ranges, then folds in the interval of each of the active series' indicator
        /// items whose SourceIndex is non-negative and below the count of item.b. Items that fail
        /// these checks are skipped. If none pass, no range exists and no cell is shaded.
        /// </summary>
        void DetermineBoundaries(ChartWindow window)
        {
            calculatedVolumeModes.Clear();
            for (int n = 0; n < ActiveSeries.IndicatorItems.Count; n++)
            {
                int index = ActiveSeries.IndicatorItems[n].SourceIndex;
                Charting3.ChartHost item = cashItem;
                if (index >= 0 && item != null)
                {
                    if (item.b.Count > index)
                        DetermineBoundaries(item.b[index]);

                }
            }
        }


        /// <summary>
        /// Seeds min and max from the first value seen for each mode and widens them with later
        /// ones. Example: deltas of 30, −10 and 70 give min −10 and max 70. An interval without
        /// statistics contributes nothing. It walks every enum value, not modeList.
        /// </summary>
        void DetermineBoundaries(Charting3.BaseInterval bi)
        {
            if (bi == null)
                return;

            double value = 0;
            Charting3.VolumeStatistics info = bi.Info;
            if (info != null)
            {
                foreach (VolumeMode mode in Enum.GetValues(typeof(VolumeMode)))
                {
                    switch (mode)
                    {
                        case VolumeMode.trades: value = info.TradeCount; break;
                        case VolumeMode.totalVolume: value = info.TotalVolume; break;
                        case VolumeMode.buyVolume: value = info.BuyVolume; break;
                        case VolumeMode.sellVolume: value = info.SellVolume; break;
                        case VolumeMode.averageTotalSize: value = info.AverageSize; break;
                        case VolumeMode.averageBuySize: value = info.AverageBuySize; break;
                        case VolumeMode.averageSellSize: value = info.AverageSellSize; break;
                        case VolumeMode.buyVolumePercent: value = info.BuyPercent; break;
                        case VolumeMode.sellVolumePercent: value = info.SellPercent; break;
                        case VolumeMode.delta: value = info.Delta; break;
                        case VolumeMode.deltaPercent: value = info.DeltaPercent; break;
                        case VolumeMode.customTotalVolumePercent: value = (info == null) ? 0 : info.PercentAbove(ActiveSeries.Settings.CustomTotalAmount); break;
                        case VolumeMode.customBuytVolumePercent: value = (info == null) ? 0 : info.BuyPercentAbove(ActiveSeries.Settings.CustomBuyAmount); break;
                        case VolumeMode.customSellVolumePercent: value = (info == null) ? 0 : info.SellPercentAbove(ActiveSeries.Settings.CustomSellAmount); break;
                    }
                    if (!calculatedVolumeModes.ContainsKey(mode))
                    {
                        calculatedVolumeModes[mode] = new VolumeRange();
                        calculatedVolumeModes[mode].Min = value;
                        calculatedVolumeModes[mode].Max = value;
                    }
                    else
                    {
                        calculatedVolumeModes[mode].Min = Math.Min(calculatedVolumeModes[mode].Min, value);
                        calculatedVolumeModes[mode].Max = Math.Max(calculatedVolumeModes[mode].Max, value);
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same catalog path as GetTableSettings and returns null at the first missing
        /// step. Calculate and listener registration do nothing when it returns null.
        /// </summary>
        TimeIntervalUtils.CashCalculator GetTableFromInfo()
        {
            if (cashItem == null || cashItem.Quotes == null) return null;

            TradeHistory.DataCache2 data = cashItem.Quotes.GetVendorCatalog();
            if (data == null || HistoryCollection.Of(data) == null) return null;


            return HistoryCollection.Of(data).GetCashCalculator();
        }

        /// <summary>
        /// Runs on the pool thread started by ScheduleCalculation. It asks the calculator to
        /// compute from the open time of interval 0 up to the current server time, passing
        /// cancellationToken. It clears calculatingTask when it returns.
        /// </summary>
        void Calculate(object obj)
        {
            if (cashItem == null) return;
            TimeIntervalUtils.CashCalculator tableCollection = GetTableFromInfo();
            if (tableCollection != null)
                tableCollection.Calculate(cashItem, chart.CurrentAccount, cashItem.GetOpenTime(0), Utils.ServerTime.Ticks, cancellationToken, false);
            calculatingTask = null;
        }

        /// <summary>
        /// Quotes trigger no work in this indicator.
        /// </summary>
        void IQuoteListener.newQuote(QuoteMessage message)
        {

        }

        /// <summary>
        /// Registers this indicator for the current cashItem with that item's calculator. It has to
        /// be paired with UnregisterTableListener while the same cashItem is in place.
        /// </summary>
        void RegisterTableListner()
        {
            TimeIntervalUtils.CashCalculator tableCollection = GetTableFromInfo();
            if (tableCollection != null)
                tableCollection.AddListener(this, cashItem);
        }

        void UnregisterTableListener()
        {
            TimeIntervalUtils.CashCalculator tableCollection = GetTableFromInfo();
            if (tableCollection != null)
                tableCollection.RemoveListener(this, cashItem);
        }

        /// <summary>
        /// Always docked at the bottom; assignments are ignored.
        /// </summary>
        public DockStyle Docking
        {
            get => DockStyle.Bottom;
            set { }
        }

        /// <summary>
        /// Only the height carries meaning: the rows × text height from the last Draw. Assignments
        /// are ignored.
        /// </summary>
        public Size Size
        {
            get => new Size(0, GetPanelRowsHeight());
            set { }
        }

        /// <summary>
        /// The host assigns this area. Draw clips to it, and GetTooltip measures rows from it.
        /// </summary>
        public Rectangle Rectangle
        {
            get => rectangle;
            set => rectangle = value;
        }

        /// <summary>
        /// All modes share one negative colour, while each mode gets its own positive colour. Every
        /// mode in modeSettings is indexed directly, so it must hold all 14. Running this
        /// overwrites colours chosen through callBack. The header grid colour ends as the fixed
        /// ARGB value set after the theme's value.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();

            foreach (KeyValuePair<VolumeMode, VolumeModeStyle> entry in this.modeSettings)
            {

                entry.Value.NegativeColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_BarStatistics_NegativeHighLightColor;
            }
            modeSettings[VolumeMode.delta].PositiveColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_BarStatistics_Delta_PositiveHighLightColor;
            modeSettings[VolumeMode.deltaPercent].PositiveColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_BarStatistics_DeltaPercent_PositiveHighLightColor;
            modeSettings[VolumeMode.totalVolume].PositiveColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_BarStatistics_TotalVolume_PositiveHighLightColor;
            modeSettings[VolumeMode.buyVolume].PositiveColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_BarStatistics_BuyVolume_PositiveHighLightColor;
            modeSettings[VolumeMode.sellVolume].PositiveColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_BarStatistics_SellVolume_PositiveHighLightColor;
            modeSettings[VolumeMode.averageTotalSize].PositiveColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_BarStatistics_AverageTotalSize_PositiveHighLightColor;
            modeSettings[VolumeMode.averageBuySize].PositiveColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_BarStatistics_AverageBuySize_PositiveHighLightColor;
            modeSettings[VolumeMode.averageSellSize].PositiveColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_BarStatistics_AverageSellSize_PositiveHighLightColor;
            modeSettings[VolumeMode.customTotalVolumePercent].PositiveColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_BarStatistics_CustomTotalVolumePercent_PositiveHighLightColor;
            modeSettings[VolumeMode.customBuytVolumePercent].PositiveColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_BarStatistics_CustomBuyVolumePercent_PositiveHighLightColor;
            modeSettings[VolumeMode.customSellVolumePercent].PositiveColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_BarStatistics_CustomSellVolumePercent_PositiveHighLightColor;
            modeSettings[VolumeMode.trades].PositiveColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_BarStatistics_Trades_PositiveHighLightColor;
            modeSettings[VolumeMode.buyVolumePercent].PositiveColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_BarStatistics_BuyVolumePercent_PositiveHighLightColor;
            modeSettings[VolumeMode.sellVolumePercent].PositiveColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_BarStatistics_SellVolumePercent_PositiveHighLightColor;

            gridColor = ThemeManager.Instance.ActiveTheme.Colors.TableGridColor;
            fontColor = ThemeManager.Instance.ActiveTheme.Colors.TableForeColor;
            headerFontColor = ThemeManager.Instance.ActiveTheme.Colors.TableHeaderForeColor;
            headerGridColor = ThemeManager.Instance.ActiveTheme.Colors.TableGridColor;

            // Every measurement and every drawn string uses this font, so Draw and GetLabelWidth
            // depend on ThemeChanged having run.
            font = AppHost.AppContext2.GetInstance().FontList.GetVisualFont();
            headerGridColor = System.Drawing.Color.FromArgb(0x33, 0x33, 0x33);
            headerColor = ThemeManager.Instance.ActiveTheme.Colors.TableHeaderBackColor;
        }

        /// <summary>
        /// Adds this indicator's settings to the base list. Colours are passed as ARGB ints and the
        /// custom amounts as doubles, which are the types callBack casts back to. Modes are listed
        /// in enum order, with their colour pairs sorted from 20 upward after the fixed items at
        /// sort indexes 0–9. Each mode also gets a visibility item in the "property.hidden"
        /// category.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                const string CatName = "property.BarStatistics";
                ArrayList parameters = base.Properties;

                // These starting values are always replaced, because C# requires the out
                // parameters to be assigned by the called method.
                int decimals = 2;
                double increment = 0.01;
                ChartDrawingUtils.GetPrecisionAndIncrement(tableSettings ?? cashSettings.Instrument, out decimals, out increment, global::com.TalnoNor.Trading.cache.ProductType.General);


                var visibleProp = new ChartStyles.PropertyItem("property.BarStatistics.Visible", Visible, 4, CatName) { SortIndex = 0 };
                // Each dependent item is also created with activated = Visible, so it is active
                // only while the table is shown. Each colour pair is appended to this list inside
                // the loop below.
                visibleProp.DependentNames.AddRange(new string[] { "property.BarStatistics.CustomTotalAmount", "property.BarStatistics.CustomBuyAmount", "property.BarStatistics.CustomSellAmount", "property.BarStatistics.FontColor", "property.BarStatistics.GridColor", "property.BarStatistics.HeaderFontColor", "property.BarStatistics.HeaderGridColor" });
                parameters.Add(visibleProp);

                ChartStyles.PropertyItem pt = new ChartStyles.PropertyItem("property.BarStatistics.CustomTotalAmount", cashSettings.CustomTotalAmount, 1, CatName) { activated = Visible, SortIndex = 1 };
                pt.MinValue = 0d;
                pt.Increment = increment;
                pt.DecimalPlaces = decimals;
                parameters.Add(pt);
                pt = new ChartStyles.PropertyItem("property.BarStatistics.CustomBuyAmount", cashSettings.CustomBuyAmount, 1, CatName) { activated = Visible, SortIndex = 2 };
                pt.MinValue = 0d;
                pt.Increment = increment;
                pt.DecimalPlaces = decimals;
                parameters.Add(pt);
                pt = new ChartStyles.PropertyItem("property.BarStatistics.CustomSellAmount", cashSettings.CustomSellAmount, 1, CatName) { activated = Visible, SortIndex = 3 };
                pt.MinValue = 0d;
                pt.Increment = increment;
                pt.DecimalPlaces = decimals;
                parameters.Add(pt);


                pt = new ChartStyles.PropertyItem("property.BarStatistics.FontColor", fontColor.ToArgb(), 2, CatName) { activated = Visible, SortIndex = 6 };
                parameters.Add(pt);
                pt = new ChartStyles.PropertyItem("property.BarStatistics.GridColor", gridColor.ToArgb(), 2, CatName) { activated = Visible, SortIndex = 7 };
                parameters.Add(pt);
                pt = new ChartStyles.PropertyItem("property.BarStatistics.HeaderFontColor", headerFontColor.ToArgb(), 2, CatName) { activated = Visible, SortIndex = 8 };
                parameters.Add(pt);
                pt = new ChartStyles.PropertyItem("property.BarStatistics.HeaderGridColor", headerGridColor.ToArgb(), 2, CatName) { activated = Visible, SortIndex = 9 };
                parameters.Add(pt);

                int counter = 20;
                string catName = Localization2.Translate("property.BarStatistics.Colors");
                foreach (VolumeMode mode in Enum.GetValues(typeof(VolumeMode)))
                {
                    if (!modeSettings.ContainsKey(mode))
                        continue;

                    string name = $"property.BarStatistics.{mode}";
                    var val = new global::Charting.ColorPair(modeSettings[mode].PositiveColor, modeSettings[mode].NegativeColor);
                    // Only two-colour modes get the Positive/Negative captions. The others are
                    // shown as a single colour.
                    val.Title = modeSettings[mode].HasPositiveNegative ? Localization2.Translate("property.BarStatistics.Positive") : "";
                    val.Subtitle = modeSettings[mode].HasPositiveNegative ? Localization2.Translate("property.BarStatistics.Negative") : "";
                    val.SetSingleColor(!modeSettings[mode].HasPositiveNegative);
                    pt = new ChartStyles.PropertyItem(name, val, 183, CatName) { activated = Visible, SortIndex = counter++, Group = catName };
                    parameters.Add(pt);
                    visibleProp.DependentNames.Add(pt.Name);

                    // callBack looks up these exact key strings, so renaming a key has to change
                    // both places.
                    pt = new ChartStyles.PropertyItem($"property.BarStatistics.{mode}.Visability", modeSettings[mode].Visible, 4, "property.hidden") { activated = Visible };
                    parameters.Add(pt);
                }
                return parameters;
            }
        }

        /// <summary>
        /// Applies each setting found in the list and leaves the rest unchanged. The casts assume
        /// the value types produced by Properties: bool for visibility, double for amounts, int
        /// ARGB for colours and ColorPair for mode colours.
        /// </summary>
        public override void callBack(ArrayList v)
        {
            base.callBack(v);

            ChartStyles.PropertyItem pt = ChartStyles.PropertyItem.Find(v, "property.BarStatistics.Visible");
            if (pt != null)
                Visible = (bool)pt.Value;

            pt = ChartStyles.PropertyItem.Find(v, "property.BarStatistics.CustomTotalAmount");
            if (pt != null)
                cashSettings.CustomTotalAmount = (double)pt.Value;

            pt = ChartStyles.PropertyItem.Find(v, "property.BarStatistics.CustomBuyAmount");
            if (pt != null)
                cashSettings.CustomBuyAmount = (double)pt.Value;
            pt = ChartStyles.PropertyItem.Find(v, "property.BarStatistics.CustomSellAmount");
            if (pt != null)
                cashSettings.CustomSellAmount = (double)pt.Value;

            pt = ChartStyles.PropertyItem.Find(v, "property.BarStatistics.FontColor");
            if (pt != null)
                fontColor = Color.FromArgb((int)pt.Value);

            pt = ChartStyles.PropertyItem.Find(v, "property.BarStatistics.GridColor");
            if (pt != null)
                gridColor = Color.FromArgb((int)pt.Value);
            pt = ChartStyles.PropertyItem.Find(v, "property.BarStatistics.HeaderFontColor");
            if (pt != null)
                headerFontColor = Color.FromArgb((int)pt.Value);
            pt = ChartStyles.PropertyItem.Find(v, "property.BarStatistics.HeaderGridColor");
            if (pt != null)
                headerGridColor = Color.FromArgb((int)pt.Value);

            pt = ChartStyles.PropertyItem.Find(v, "property.BarStatistics.HeaderGridColor");
            if (pt != null)
                headerGridColor = Color.FromArgb((int)pt.Value);

            foreach (VolumeMode mode in Enum.GetValues(typeof(VolumeMode)))
            {
                if (!modeSettings.ContainsKey(mode))
                    continue;

                pt = ChartStyles.PropertyItem.Find(v, $"property.BarStatistics.{mode}");
                if (pt != null)
                {
                    // FirstColor maps to positive and SecondColor to negative, matching the
                    // argument order of the ColorPair built in Properties.
                    modeSettings[mode].PositiveColor = ((global::Charting.ColorPair)pt.Value).FirstColor;
                    modeSettings[mode].NegativeColor = ((global::Charting.ColorPair)pt.Value).SecondColor;
                }
                pt = ChartStyles.PropertyItem.Find(v, $"property.BarStatistics.{mode}.Visability");
                if (pt != null)
                {
                    modeSettings[mode].Visible = (bool)pt.Value;
                }
            }
        }

        /// <summary>
        /// Fills a name for every mode. DrawHeader and GetLabelWidth index modeNames[m] directly,
        /// so each mode in modeList needs an entry here.
        /// </summary>
        public override void Localize()
        {
            this.modeNames[VolumeMode.trades] = Localization2.Translate("property.VolumeMode.Short.Trades");
            this.modeNames[VolumeMode.totalVolume] = Localization2.Translate("property.VolumeMode.Short.TotalVolume");
            this.modeNames[VolumeMode.buyVolume] = Localization2.Translate("property.VolumeMode.Short.BuyVolume");
            this.modeNames[VolumeMode.sellVolume] = Localization2.Translate("property.VolumeMode.Short.SellVolume");
            this.modeNames[VolumeMode.buyVolumePercent] = Localization2.Translate("property.VolumeMode.Short.BuyVolumePercent");
            this.modeNames[VolumeMode.sellVolumePercent] = Localization2.Translate("property.VolumeMode.Short.SellVolumePercent");
            this.modeNames[VolumeMode.delta] = Localization2.Translate("property.VolumeMode.Short.Delta");
            this.modeNames[VolumeMode.deltaPercent] = Localization2.Translate("property.VolumeMode.Short.DeltaPercent");
            this.modeNames[VolumeMode.averageTotalSize] = Localization2.Translate("property.VolumeMode.Short.AverageTotalSize");
            this.modeNames[VolumeMode.averageBuySize] = Localization2.Translate("property.VolumeMode.Short.AverageBuySize");
            this.modeNames[VolumeMode.averageSellSize] = Localization2.Translate("property.VolumeMode.Short.AverageSellSize");
            this.modeNames[VolumeMode.customTotalVolumePercent] = Localization2.Translate("property.VolumeMode.Short.CustomTotalVolumePercent");
            this.modeNames[VolumeMode.customBuytVolumePercent] = Localization2.Translate("property.VolumeMode.Short.CustomBuyVolumePercent");
            this.modeNames[VolumeMode.customSellVolumePercent] = Localization2.Translate("property.VolumeMode.Short.CustomSellVolumePercent");

            cautionText = Localization2.Translate("chart.BarStatistics.Caution");
            base.Localize();
        }

        /// <summary>
        /// Hit-tests the header column strictly between Rectangle.Right and Rectangle.Right +
        /// panelWidthScreen. It steps through the visible modes in modeList order, using the same
        /// row height as Draw. Example: height 100 with 4 rows puts y = 30 in the second visible
        /// mode. Points exactly on a row border fall through to the base tooltip.
        /// </summary>
        internal override ChartTooltip GetTooltip(ChartHitMouseEventArgs e)
        {
            if (e.X > Rectangle.Right && e.X < Rectangle.Right + panelWidthScreen)
            {
                if (lastPanelRows != 0)
                {
                    // calculate row height
                    double rowHeight = (Rectangle.Height) / (double)lastPanelRows;

                    // loop through mode rows
                    double top = Rectangle.Top;
                    double bottom = top + rowHeight;
                    foreach (VolumeMode m in modeList)
                    {
                        if (modeSettings[m].Visible)
                        {
                            if ((e.Y > top) && (e.Y < bottom))
                                return new ChartTooltip(Localization2.Translate("property.BarStatistics." + m), TooltipTypes.TooltipAlignment.Best, default(Rectangle));

                            top = bottom;
                            bottom += rowHeight;
                        }
                    }
                }
            }

            return base.GetTooltip(e);
        }

        #region Fields

        protected internal DataGridViewContentAlignment alignment;
        /// <summary>
        /// Per-mode min/max, rebuilt at the start of each Draw and read while shading cells.
        /// </summary>
        protected internal Dictionary<VolumeMode, VolumeRange> calculatedVolumeModes;
        protected internal CancellationToken cancellationToken;
        /// <summary>
        /// The item whose intervals are drawn. Only the ActiveSeries setter and Dispose change it.
        /// </summary>
        protected internal Charting3.ChartHost cashItem;
        protected internal CashItemSettings cashSettings;
        protected internal string cautionText;
        /// <summary>
        /// Height and width of "..." measured in the last Draw. GetPanelRowsHeight and BarSize use
        /// them.
        /// </summary>
        protected internal float cellHeight;
        protected internal float cellWidth;
        /// <summary>The size of one statistics cell (the width a bar needs to show its statistics).</summary>
        public System.Drawing.SizeF BarSize => new System.Drawing.SizeF(cellWidth, cellHeight);
        protected internal AdvancedChartControl chart;
        protected internal ContextMenuStrip contextMenuStrip;
        protected internal Font font;
        protected internal SolidBrush fontBrush;
        protected internal SolidBrush headerBrush;
        protected internal SolidBrush headerFontBrush;
        /// <summary>
        /// Visible row count from the last Draw. It sets the next Draw's row height and the tooltip
        /// rows.
        /// </summary>
        protected internal int lastPanelRows;
        protected internal Dictionary<VolumeMode, string> modeNames;
        /// <summary>The rows the table can show, in order, and how each is shown.</summary>
        protected internal static VolumeMode[] modeList;
        protected internal Dictionary<VolumeMode, VolumeModeStyle> modeSettings;
        /// <summary>
        /// The header column area from the last full Draw, which GetContextMenu tests clicks
        /// against.
        /// </summary>
        protected internal Rectangle panelRect;
        protected internal float panelWidthScreen;
        protected internal Rectangle rectangle;
        /// <summary>
        /// The instrument looked up for cashItem. The volume formatting and custom-amount
        /// conversion use it.
        /// </summary>
        protected internal Trading.Orders.IInstrument tableSettings;

        #endregion

        #region Fields

        /// <summary>
        /// Bar spacing from the last Draw, compared against cellWidth to decide whether the panel
        /// takes any height.
        /// </summary>
        protected internal float panelWidth;

        #endregion

        #region Fields

        /// <summary>
        /// The pool thread of the running calculation, or null when none is running.
        /// </summary>
        protected internal System.Threading.Thread calculatingTask;
        protected internal StringFormat format;

        #endregion
    }
}
