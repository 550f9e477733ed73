/*
 * Draws a grid of per-bar trade statistics docked at the bottom of a chart, with one column per
 * visible bar, one row per enabled statistic and a header column of row labels to the right. On
 * each Draw it recomputes every statistic's min and max over the series' intervals, fills each
 * cell with the formatted value and a shade scaled to that range, and stores the visible row
 * count, which Size, GetTooltip and the next Draw use to size the rows. The statistics come from a
 * background thread started by ScheduleUpdate, which hands the work to the CashAcked object of the
 * series' cache group. The CashItemSeries setter moves the listener registration on that object to
 * the new depth series, and Dispose removes it. Row visibility and colours live in mode2Color:
 * initDictionary creates the entries, ThemeChanged colours them, and Properties with callBack, or
 * the header context menu, edit them.
 */
namespace Charting {
    using System;
    using System.Drawing;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Collections;
    using System.Linq;
    using System.Threading;
    using com.TalnoNor.Trading.cash;
    using com.TalnoNor.Trading;
    using com.TalnoNor.Trading.util;
    using com.TalnoNor.Trading.message;
    using AppCore;
    using TimeUtils;
    using Side;
    using DrawingEnums;
    using Localization;
    using ChartModel;
    using ChartMenus;
    using ExtendedControls;
    using Formatting;

    /// <summary>
    /// Implements IDockable so the host can stack it under the chart by its Size, and
    /// ILevel2Listener, whose quote callback is left empty.
    /// </summary>
    public class BarStatisticsRenderer : ChartElement, IDockable, ILevel2Listener {
        /// <summary>
        /// Fixed row order shared by the cells, the header labels, the tooltip hit test and the
        /// context menu, so row N means the same statistic in each of them.
        /// </summary>
        private static readonly VolumeMode[] modes = new VolumeMode[] { VolumeMode.Trades, VolumeMode.TotalVolume, VolumeMode.BuyVolume, VolumeMode.SellVolume, VolumeMode.BuyVolumePercent, VolumeMode.SellVolumePercent, VolumeMode.Delta, VolumeMode.DeltaPercent, VolumeMode.AverageTotalSize, VolumeMode.AverageBuySize, VolumeMode.AverageSellSize, VolumeMode.CustomTotalVolumePercent, VolumeMode.CustomBuyVolumePercent, VolumeMode.CustomSellVolumePercent };

        private ButtonStripExtended contextMenu;
        /// <summary>
        /// Depth series behind the assigned CashSeries that supplies each bar's statistics; the
        /// renderer's listener registration is tied to it.
        /// </summary>
        private DepthSeries chartBars;
        /// <summary>
        /// Aggregation options for the current symbol, used to format values, scale the custom
        /// amounts and set spacing in the property editor.
        /// </summary>
        private AggregationOptions cash;
        private Font textFont;
        /// <summary>
        /// Height of the "..." text, measured on each draw and used by visibleLinesRows to turn the
        /// row count into pixels.
        /// </summary>
        private float cellHeight;
        private float maxTextWidth;
        /// <summary>
        /// Window width from the last draw; the grid only reports a height while this is larger
        /// than maxTextWidth.
        /// </summary>
        private float availableSize;
        private SolidBrush backTextBrush;
        private Pen backPen;
        private SolidBrush foreTextBrush;
        private Pen foreGridPen;
        private SolidBrush headBackBrush;
        private IChartSettings cashSettings;
        private AdvancedChart2 chart;
        /// <summary>
        /// Localized short labels per statistic, drawn in the header column and measured by
        /// MeasureWidth.
        /// </summary>
        private Dictionary<VolumeMode, string> headMap;
        /// <summary>
        /// Per-statistic visibility, colours and single or two-colour shading; every statistic in
        /// modes must have an entry because lookups index it directly.
        /// </summary>
        private Dictionary<VolumeMode, ModeStyle> mode2Color;
        /// <summary>
        /// Holds the number of visible rows counted in the last drawing pass; it is 0 until the
        /// first pass with bars finishes.
        /// </summary>
        private int cashCellWidth;
        /// <summary>
        /// Header column area from the last draw; right-clicks inside it open the statistics menu.
        /// </summary>
        private Rectangle cashCellRect;
        private StringFormat textFormat;
        private DataGridViewContentAlignment textAlignment;
        private string cashCaution;
        /// <summary>
        /// Per-statistic range over the series' intervals, cleared and rebuilt at the start of each
        /// Draw and read by func to scale cell shading.
        /// </summary>
        private Dictionary<VolumeMode, MinMax> mode2maxMin;
        /// <summary>
        /// Header column width taken from the layout during Draw; GetTooltip uses it to hit-test
        /// the labels.
        /// </summary>
        private int headerWidth;
        /// <summary>
        /// Token handed to the background calculation so the caller can stop it.
        /// </summary>
        private CancellationToken tokenCalc;
        /// <summary>
        /// Worker thread for the current calculation; barCalc sets it to null when it ends and
        /// CancelUpdate aborts it.
        /// </summary>
        private Thread tCalc;
        /// <summary>
        /// Area the grid is drawn in, set by the host through the Rectangle property.
        /// </summary>
        private Rectangle rectangle;

        /// <summary>
        /// These colour properties read and write the colour of the shared brush or pen, so a
        /// change applies to the next draw without creating new drawing objects.
        /// </summary>
        private Color ColorFore {
            get { return backTextBrush.Color; }
            set { backTextBrush.Color = value; }
        }
        private Color ColorGridMain {
            get { return backPen.Color; }
            set { backPen.Color = value; }
        }

        private Color ColorHeadFore {
            get { return foreTextBrush.Color; }
            set { foreTextBrush.Color = value; }
        }
        private Color ColorHeadGrid {
            get { return foreGridPen.Color; }
            set { foreGridPen.Color = value; }
        }

        private Color ColorHead {
            get { return headBackBrush.Color; }
            set { headBackBrush.Color = value; }
        }
        /// <summary>
        /// Exposes the live mode2Color dictionary, so changes made through it alter what is drawn.
        /// </summary>
        public IDictionary<VolumeMode, ModeStyle> ModeSettings {
            get {
                return mode2Color;
            }
        }

        /// <summary>
        /// Setting the alignment rebuilds textFormat, which is the format used for cell text.
        /// </summary>
        public DataGridViewContentAlignment TextAlignment {
            get { return textAlignment; }
            set {
                textAlignment = value;
                textFormat = AlignmentFormats.FromAlignment(textAlignment);
            }
        }

        /// <summary>
        /// Measures the "..." ellipsis with a temporary Graphics from the chart; this is the same
        /// width Draw needs before it draws anything.
        /// </summary>
        public SizeF TextSize {
            get {
                using (Graphics g = chart.CreateGraphics()) {
                    return g.MeasureString("...", textFont);
                }
            }
        }
        /// <summary>
        /// Write-only; the token is read by barCalc when the calculation starts.
        /// </summary>
        public CancellationToken CancelToken {
            set { tokenCalc = value; }
        }

        /// <summary>
        /// Setting a series with a different source moves the loaded-listener from the old depth
        /// series to the new one and refreshes the aggregation; setting one with the same source
        /// only replaces chartItem.
        /// </summary>
        public CashSeries CashItemSeries {
            get {
                return (CashSeries)chartItem;
            }
            set {
                chartItem = value;
                DepthSeries _chartBars = value != null ? value.Source : null;
                if (chartBars != _chartBars) {
                    // Must run before chartBars is reassigned, since removeCashLoaded looks up the
                    // acked object and unregisters using the current chartBars.
                    removeCashLoaded();
                    chartBars = _chartBars;
                    cash = getCashInterval();
                    addCashLoaded();
                }
            }
        }
        /// <summary>
        /// Restarts the background statistics calculation: any running thread is aborted first, and
        /// a new one starts only if history is available for the series.
        /// </summary>
        public void ScheduleUpdate() {
            if (chartBars != null) {
                // Exceptions from aborting the old thread are discarded so that a failed cancel
                // does not stop the new calculation from starting.
                try {
                    CancelUpdate();
                }
                catch (Exception) {
                }

                // With no history for the series nothing is started, and tCalc stays null after
                // the cancel.
                if (CashInfo.IsHistoryAvailable(chartBars, false))
                {
                    tCalc = ThreadRunner.StartNew(new WaitCallback(barCalc));
                }
            }
        }
        /// <summary>
        /// Aborts the worker thread, if there is one, and forgets it; a thread that has already
        /// finished has cleared tCalc itself.
        /// </summary>
        public void CancelUpdate() {
            if (tCalc != null) {
                tCalc.Abort();
                tCalc = null;
            }
        }
        /// <summary>
        /// Finds the aggregation for the series' symbol on the cache group's instrument, or on the
        /// default group's instrument when the cache has no group; returns null without a series,
        /// hub or cache.
        /// </summary>
        private AggregationOptions getCashInterval() {
            AggregationOptions lut = null;
            if (chartBars != null) {
                QuoteSubscriptionHub localStore = chartBars.SubscriptionHub;
                DataCacheBase local = localStore != null ? localStore.GetCache() : null;
                if (local != null) {
                    if (local.GetGroup() != null) {
                        lut = ((Level2Instrument)local.GetGroup().GetInstrument()).GetAggregation(chartBars.GetActualSymbol());
                    }
                    else {
                        lut = ((Level2Instrument)ServiceLocator.Instance().DefaultGroup.GetInstrument()).GetAggregation(chartBars.GetActualSymbol());
                    }
                }
            }

            return lut;
        }

        /// <summary>
        /// The pens and brushes start with Color.Empty and get real colours from ThemeChanged; the
        /// grid starts hidden until the Visible property is set.
        /// </summary>
        public BarStatisticsRenderer(IChartSettings cashSettings, AdvancedChart2 chart) {
            backPen = Utils.CreatePenOptimized(Color.Empty, 1, 0);
            backTextBrush = new SolidBrush(Color.Empty);
            foreGridPen = Utils.CreatePenOptimized(Color.Empty, 1, 0);
            foreTextBrush = new SolidBrush(Color.Empty);
            headBackBrush = new SolidBrush(Color.Empty);

            textAlignment = DataGridViewContentAlignment.MiddleCenter;
            mode2maxMin = new Dictionary<VolumeMode, MinMax>();

            this.cashSettings = cashSettings;
            this.chart = chart;
            Visible = false;
            headMap = new Dictionary<VolumeMode, string>();

            // initDictionary has to run before ThemeChanged, which indexes mode2Color for each
            // statistic, and headMap has to exist before Localize fills it.
            initDictionary();
            headMap = new Dictionary<VolumeMode, string>();

            // Builds the text format from the default centred alignment, since the field is not
            // set through the TextAlignment property here.
            textFormat = AlignmentFormats.FromAlignment(textAlignment);
            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// Recreates the style table with defaults: Trades, TotalVolume, Delta and AverageTotalSize
        /// visible; Delta and DeltaPercent shaded in two colours. Colours stay empty until
        /// ThemeChanged runs.
        /// </summary>
        private void initDictionary() {
            mode2Color = new Dictionary<VolumeMode, ModeStyle>();
            mode2Color[VolumeMode.Trades] = new ModeStyle { Visible = true };
            mode2Color[VolumeMode.TotalVolume] = new ModeStyle { Visible = true };
            mode2Color[VolumeMode.Delta] = new ModeStyle { Visible = true, DoubleColor = true };
            mode2Color[VolumeMode.AverageTotalSize] = new ModeStyle { Visible = true };
            mode2Color[VolumeMode.BuyVolume] = new ModeStyle();
            mode2Color[VolumeMode.SellVolume] = new ModeStyle();
            mode2Color[VolumeMode.BuyVolumePercent] = new ModeStyle();
            mode2Color[VolumeMode.SellVolumePercent] = new ModeStyle();
            mode2Color[VolumeMode.DeltaPercent] = new ModeStyle { DoubleColor = true };
            mode2Color[VolumeMode.AverageBuySize] = new ModeStyle();
            mode2Color[VolumeMode.AverageSellSize] = new ModeStyle();
            mode2Color[VolumeMode.CustomTotalVolumePercent] = new ModeStyle();
            mode2Color[VolumeMode.CustomBuyVolumePercent] = new ModeStyle();
            mode2Color[VolumeMode.CustomSellVolumePercent] = new ModeStyle();
        }

        /// <summary>
        /// Builds the statistics menu only for a non-left click inside the header column from the
        /// last draw; any other click falls through to the base element's menu.
        /// </summary>
        public override ContextMenuStrip GetContextMenu(MouseEventArgs e, ChartControl chart) {
            if (e.Button != MouseButtons.Left && cashCellRect.Contains(e.Location)) {
                List<ContextMenuEntry> items = new List<ContextMenuEntry>();

                // One checkable entry per statistic in row order, followed by Properties and
                // Reset.
                foreach (VolumeMode mode in modes)
                    items.Add(new ContextMenuEntry(MenuItemFactory.Create(MenuItemKind.CashMode, mode, true)));

                items.Add(new ContextMenuEntry(MenuItemFactory.Create(MenuItemKind.Properties, null, true)));
                items.Add(new ContextMenuEntry(MenuItemFactory.Create(MenuItemKind.Reset, null, true)));

                contextMenu = new ButtonStripExtended();
                contextMenu.IconVisible = false;
                ContextMenuBuilder.patchContextMenu(contextMenu, items, (AdvancedChart2)chart);
                // CheckOnClick lets each statistic entry toggle its own check mark when clicked.
                foreach (ToolStripItem item in contextMenu.Items) {
                    ToolStripMenuItem subitem = item as ToolStripMenuItem;
                    if (subitem != null) {
                        subitem.CheckOnClick = true;
                    }
                }

                contextMenu.addAdditionalMenuItemClickListener((sender, e2) => {
                    // Collects the statistics that are visible when the click arrives, before the
                    // Reset branch below rebuilds the table.
                    List<VolumeMode> visibles = ModeSettings.Where(el => el.Value.Visible).Select(el => el.Key).ToList();
                    // Reset restores the default rows, colours and labels and closes the menu.
                    if (((MenuItemFactory)e2.ClickedItem.Tag).Id == MenuItemKind.Reset) {
                        initDictionary();
                        ThemeChanged();
                        Localize();
                        contextMenu?.Hide();
                    }

                    // When only one row is left visible, its menu entry is disabled so that the
                    // last row cannot be hidden. When two are visible, all entries are enabled
                    // again.
                    if (visibles.Count == 1 || visibles.Count == 2) {
                        ContextMenuStrip strip = sender as ContextMenuStrip;
                        foreach (object _item in strip.Items) {
                            ToolStripMenuItem subitem = _item as ToolStripMenuItem;
                            if (subitem != null) {
                                if (visibles.Count == 2) {
                                    subitem.Enabled = true;
                                    continue;
                                }

                                // Only entries tagged with a VolumeMode value are compared with
                                // the single visible statistic; Properties and Reset have no
                                // value.
                                MenuItemFactory _info = subitem.Tag as MenuItemFactory;
                                if (_info != null && _info.Value != null && _info.Value is VolumeMode && ((VolumeMode)_info.Value) == visibles[0]) {
                                    subitem.Enabled = false;
                                }
                            }
                        }
                    }
                });
                return contextMenu;
            }
            return base.GetContextMenu(e, chart);
        }

        /// <summary>
        /// Unregisters the listener and stops the worker while chartBars is still set, because both
        /// lookups go through it; after that it drops references and disposes the owned pens and
        /// brushes.
        /// </summary>
        public override void Dispose() {
            removeCashLoaded();
            CancelUpdate();
            chartBars = null;
            cashSettings = null;
            cash = null;
            backPen.Dispose();
            backTextBrush.Dispose();
            foreGridPen.Dispose();
            foreTextBrush.Dispose();
            headBackBrush.Dispose();
            base.Dispose();
        }
        /// <summary>
        /// Draws the cells for each visible bar inside Rectangle, then the header column just to
        /// the right of it, with row heights derived from the previous pass's row count.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null) {
            if (Visible && chartBars != null) {

                DrawParams _args = (DrawParams)advParams;
                // The ellipsis width is the narrowest text a cell can show; if the window is
                // narrower than that, nothing is drawn.
                SizeF _txtSize = gr.MeasureString("...", textFont);

                cellHeight = _txtSize.Height;
                maxTextWidth = _txtSize.Width;
                availableSize = window.Width;
                Rectangle clientRect = Rectangle;
                if (_txtSize.Width > window.Width) {
                    return;
                }

                CashSeries cashItemSerie = CashItemSeries;
                if (cashItemSerie == null || window.Candleseries == null || cashItemSerie.Source == null) {
                    return;
                }

                // With realtime history that is not marked as unavailable, the bars get no
                // statistics: cells are drawn with grid lines only.
                bool isRealTime = cashItemSerie.Source.DataFeed.GetCurrentHistoryType() == HistoryType.Realtime && !(cashItemSerie.Source.DataFeed.HistoryLoadState == DataSources.Enums.HistoryLoadType.NotAvaliable);
                gr.SetClip(clientRect);
                float cellWidth = 0;
                // Row height is the area's height divided by the row count from the previous pass.
                // Example: a height of 60 with 4 rows gives 15 px. While the count is still 0, the
                // height stays 0.
                if (cashCellWidth != 0) {
                    cellWidth = (float)clientRect.Height / (float)cashCellWidth;
                }
                try {
                    // Columns run right to left with the window's width for each. Example: Right
                    // at 400 and width 40 put the first column at x 360, the next at 320.
                    float width = window.Width;
                    float y = clientRect.Right - width;
                    window.Candleseries.BeforeDrawingWindow(cashItemSerie != null ? cashItemSerie.Settings : null, gr, cash);
                    // The ranges are rebuilt before any cell is drawn, so the shading in this
                    // frame is scaled over the series' current intervals.
                    calculateMinMax(window);
                    for (int i = 0; i < window.BarWidth; i++) {
                        // Bar i is counted back from IntervalBegin, so the newest visible bar sits
                        // in the rightmost column.
                        int barIndex = cashItemSerie.GetVisibleBarsIndex(window.IntervalBegin - i, SearchMode.Exact);
                        DepthInterval ci = chartBars.GetInterval(barIndex);
                        // A missing interval or a realtime feed leaves info null, which draws an
                        // empty cell.
                        CashInfo info = ci != null && !isRealTime ? ci.Info : null;
                        // Each column returns the same count of visible rows; the last one is kept
                        // for sizing, tooltips and the next draw.
                        cashCellWidth = called(gr, window, info, clientRect, y, width, cellWidth, cashItemSerie);
                        y -= width;
                    }
                }
                catch (Exception exc) {
                    Utils.printException(exc);
                }
                finally {
                    gr.ResetClip();
                }

                // The header rectangle is saved so that GetContextMenu can hit-test right-clicks
                // against it.
                headerWidth = _args.Layout.HeaderWidth;
                this.cashCellRect = new Rectangle(clientRect.Right, clientRect.Top, headerWidth, clientRect.Height);
                drawCashHeader(gr, clientRect.Right, clientRect.Top, clientRect.Bottom, headerWidth, cellWidth);
            }
        }

        /// <summary>
        /// Here cellWidth receives the header width and cellHeight the row height; the visible
        /// labels are stacked from top, one per row.
        /// </summary>
        private void drawCashHeader(Graphics gr, float left, float top, float bottom, float cellWidth, float cellHeight) {
            try {
                // The clip is one pixel wider than the column so the right edge of the grid
                // rectangles is not cut off.
                gr.SetClip(new RectangleF(left, top, cellWidth + 1, bottom - top));

                int visibleLinesRows = 0;
                RectangleF r = new RectangleF(left, 0, cellWidth, cellHeight);
                foreach (VolumeMode mode in modes) {
                    // Only visible rows advance the counter, so hidden statistics leave no gap
                    // between the labels.
                    r.Y = top + visibleLinesRows * cellHeight;
                    if (mode2Color[mode].Visible) {
                        gr.FillRectangle(headBackBrush, r.X, r.Y, r.Width, r.Height);
                        gr.DrawRectangle(foreGridPen, r.X, r.Y, r.Width, r.Height);
                        gr.DrawString(headMap[mode], textFont, foreTextBrush, r, Utils.stringFormat);
                        visibleLinesRows++;
                    }
                }
            }
            finally {
                gr.ResetClip();
            }
        }

        /// <summary>
        /// Draws one bar's column at x, stacking a cell for each visible statistic; it returns how
        /// many rows it drew, which Draw stores as the row count.
        /// </summary>
        private int called(Graphics gr, ChartWindow2 window, CashInfo info, Rectangle clientRect, float x, float width, float height, CashSeries cashItemSerie) {
            int idx = 0;
            RectangleF r = new RectangleF(x, 0, width, height);
            foreach (VolumeMode mode in modes) {
                if (mode2Color[mode].Visible) {
                    // Row positions count only visible statistics, which matches the order of the
                    // header labels.
                    r.Y = clientRect.Top + idx * height;
                    idx++;
                    // Without statistics for the bar, only the grid outline is drawn.
                    if (info != null) {
                        CellContent tc = func(info, mode, gr, r.Width, cashItemSerie);
                        if (tc.sb != null) {
                            gr.FillRectangle(tc.sb, r.X, r.Y, r.Width, r.Height);
                            // func creates a new brush for every shaded cell; it is disposed here
                            // right after the fill.
                            tc.sb.Dispose();
                        }
                        gr.DrawString(tc.text, textFont, backTextBrush, r, textFormat);
                    }
                    gr.DrawRectangle(backPen, r.X, r.Y, r.Width, r.Height);
                }
            }
            return idx;
        }

        /// <summary>
        /// Pixel height the grid asks for: visible rows times the text height, cut to an int.
        /// Example: 4 rows at 15.2 gives 60. It returns 0 when hidden or when the window cannot fit
        /// "...".
        /// </summary>
        private int visibleLinesRows() {
            if (Visible && availableSize > maxTextWidth) {
                return ((int)(cashCellWidth * cellHeight));
            }
            return (0);
        }

        /// <summary>
        /// Width of the widest visible header label, rounded up; hidden statistics do not count.
        /// </summary>
        public int MeasureWidth(Graphics gr) {
            int max = 0;
            foreach (VolumeMode mode in modes) {
                if (mode2Color[mode].Visible) {
                    max = Math.Max(max, (int)Math.Ceiling(gr.MeasureString(headMap[mode], textFont).Width));
                }
            }
            return max;
        }
        /// <summary>
        /// Formats the value for the statistic using the symbol's aggregation, and falls back to
        /// "..." when the text is wider than the cell.
        /// </summary>
        private string double2cashText(object value, VolumeMode mode, Graphics gr, float availableWidth) {
            string text = string.Empty;
            text = CashSeries.FormatVolume((double)value, mode, cash);
            if (gr.MeasureString(text, textFont).Width <= availableWidth) {
                return (text);
            }
            return ("...");
        }
        /// <summary>
        /// Produces the text for one cell and, when the statistic has a non-flat range, a brush
        /// whose alpha scales with the value's position in that range.
        /// </summary>
        private CellContent func(CashInfo info, VolumeMode mode, Graphics gr, float cellWidth, CashSeries cashItemSerie) {
            CellContent _tc = new CellContent();

            double dvalue = 0;
            switch (mode) {
                case VolumeMode.Trades:
                    dvalue = info == null ? 0 : info.Trades;
                    break;
                case VolumeMode.TotalVolume:
                    dvalue = info == null ? 0 : info.TotalVolume;
                    break;
                case VolumeMode.BuyVolume:
                    dvalue = info == null ? 0 : info.BuyVolume;
                    break;
                case VolumeMode.SellVolume:
                    dvalue = info == null ? 0 : info.SellVolume;
                    break;
                case VolumeMode.BuyVolumePercent:
                    dvalue = info == null ? 0 : info.BuyVolumePercent();
                    break;
                case VolumeMode.SellVolumePercent:
                    dvalue = info == null ? 0 : info.SellVolumePercent();
                    break;
                case VolumeMode.Delta:
                    dvalue = info == null ? 0 : info.Delta();
                    break;
                case VolumeMode.DeltaPercent:
                    dvalue = info == null ? 0 : info.DeltaPercent();
                    break;
                case VolumeMode.AverageTotalSize:
                    dvalue = info == null ? 0 : info.AvgTotalSize();
                    break;
                case VolumeMode.AverageBuySize:
                    dvalue = info == null ? 0 : info.AvgBuyTotalSize();
                    break;
                case VolumeMode.AverageSellSize:
                    dvalue = info == null ? 0 : info.AvgSellTotalSize();
                    break;
                case VolumeMode.CustomTotalVolumePercent:
                    // Custom percentages are measured against the configured amount for the
                    // series, scaled by the symbol's aggregation.
                    dvalue = info == null ? 0 : info.CustomTotalVolumePercent(RectangleHelper.ScaleAmount(cash, CashItemSeries.Settings.CustomTotalAmount, false));
                    break;
                case VolumeMode.CustomBuyVolumePercent:
                    dvalue = info == null ? 0 : info.CustomBuyVolumePercent(RectangleHelper.ScaleAmount(cash, CashItemSeries.Settings.CustomBuyAmount, false));
                    break;
                case VolumeMode.CustomSellVolumePercent:
                    dvalue = info == null ? 0 : info.CustomSellVolumePercent(RectangleHelper.ScaleAmount(cash, CashItemSeries.Settings.CustomSellAmount, false));
                    break;
            }
            _tc.text = double2cashText(dvalue, mode, gr, cellWidth);
            // No range exists before calculateMinMax has seen an interval with statistics, and
            // then the cell gets text only.
            if (mode2maxMin.ContainsKey(mode)) {
                double min = mode2maxMin[mode].Min;
                double max = mode2maxMin[mode].Max;
                // A flat range (max equal to min) would divide by zero, so such cells stay
                // unshaded.
                if (max != min) {
                    Color color;
                    if (!mode2Color[mode].DoubleColor) {
                        color = mode2Color[mode].PosColor;
                    }
                    else {
                        // In two-colour rows, a positive value is scaled over 0..max in the
                        // positive colour, and zero or a negative value over min..0 in the
                        // negative colour.
                        if (dvalue > 0) {
                            min = 0;
                            color = mode2Color[mode].PosColor;
                        }
                        else {
                            max = 0;
                            color = mode2Color[mode].NegColor;
                        }
                    }
                    if (max != min) {
                        // The opacity is the color's alpha times the value's share of the range.
                        // Positive example: with alpha 200, a value of 50 and the range 0..100,
                        // the result is 100. In two-colour rows, for values of 0 or below the share is inverted.
                        // Negative example: with a value of -50 and the range -200..0, 1 -
                        // (150/200) gives 0.25, which is an alpha of 50. The result is clamped to
                        // 0..255 because values can fall outside the range.
                        int alpha = dvalue > 0 || !mode2Color[mode].DoubleColor ? (int)Math.Round((double)color.A * ((dvalue - min) / (max - min)), 0) : (int)Math.Round((double)color.A * (1.0d - (dvalue - min) / (max - min)), 0);
                        if (alpha > 255) alpha = 255;
                        else if (alpha < 0) alpha = 0;
                        _tc.sb = new SolidBrush(Color.FromArgb(alpha, color));
                    }
                }
            }
            return _tc;
        }

        /// <summary>
        /// Rebuilds the per-statistic ranges from every interval in the displayed series, mapping
        /// each one to its depth interval by IndexInGroup.
        /// </summary>
        private void calculateMinMax(ChartWindow2 window) {
            mode2maxMin.Clear();
            for (int i = 0; i < CashItemSeries.Intervals.Count; i++) {
                int idx = CashItemSeries.Intervals[i].IndexInGroup;
                DepthSeries _chartBars = chartBars;
                // chartBars is read once into a local, so the bounds check and the indexing below
                // use the same series; negative or out-of-range indexes are skipped.
                if (idx >= 0 && _chartBars != null && _chartBars.GetIntervals().Count > idx) {
                    calculateMinMax(_chartBars.GetIntervals()[idx]);
                }
            }
        }

        /// <summary>
        /// Folds one interval's statistics into the ranges; intervals without statistics leave the
        /// ranges as they are.
        /// </summary>
        private void calculateMinMax(DepthInterval bi) {
            if (bi == null)
                return;
            double value = 0;
            CashInfo info = bi.Info;
            if (info != null) {
                // Walks every VolumeMode value, not just the fixed row list, so ranges exist for
                // hidden statistics too.
                foreach (VolumeMode mode in Enum.GetValues(typeof(VolumeMode))) {
                    switch (mode) {
                        case VolumeMode.Trades:
                            value = info.Trades;
                            break;
                        case VolumeMode.TotalVolume:
                            value = info.TotalVolume;
                            break;
                        case VolumeMode.BuyVolume:
                            value = info.BuyVolume;
                            break;
                        case VolumeMode.SellVolume:
                            value = info.SellVolume;
                            break;
                        case VolumeMode.BuyVolumePercent:
                            value = info.BuyVolumePercent();
                            break;
                        case VolumeMode.SellVolumePercent:
                            value = info.SellVolumePercent();
                            break;
                        case VolumeMode.Delta:
                            value = info.Delta();
                            break;
                        case VolumeMode.DeltaPercent:
                            value = info.DeltaPercent();
                            break;
                        case VolumeMode.AverageTotalSize:
                            value = info.AvgTotalSize();
                            break;
                        case VolumeMode.AverageBuySize:
                            value = info.AvgBuyTotalSize();
                            break;
                        case VolumeMode.AverageSellSize:
                            value = info.AvgSellTotalSize();
                            break;
                        case VolumeMode.CustomTotalVolumePercent:
                            value = info == null ? 0 : info.CustomTotalVolumePercent(RectangleHelper.ScaleAmount(cash, CashItemSeries.Settings.CustomTotalAmount, false));
                            break;
                        case VolumeMode.CustomBuyVolumePercent:
                            value = info == null ? 0 : info.CustomBuyVolumePercent(RectangleHelper.ScaleAmount(cash, CashItemSeries.Settings.CustomBuyAmount, false));
                            break;
                        case VolumeMode.CustomSellVolumePercent:
                            value = info == null ? 0 : info.CustomSellVolumePercent(RectangleHelper.ScaleAmount(cash, CashItemSeries.Settings.CustomSellAmount, false));
                            break;
                    }
                    // The first value seen sets both ends of the range; later ones widen it.
                    // Example: 3, 7, 5 give min 3 and max 7.
                    if (!mode2maxMin.ContainsKey(mode)) {
                        mode2maxMin[mode] = new MinMax();
                        mode2maxMin[mode].Min = value;
                        mode2maxMin[mode].Max = value;
                    }
                    else {
                        mode2maxMin[mode].Min = Math.Min(mode2maxMin[mode].Min, value);
                        mode2maxMin[mode].Max = Math.Max(mode2maxMin[mode].Max, value);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the statistics service of the cache group behind the series, or null when the
        /// series, hub, cache or group is missing.
        /// </summary>
        private CashAcked getCashAcked() {
            if (chartBars == null || chartBars.SubscriptionHub == null) {
                return null;
            }
            DataCacheBase group = chartBars.SubscriptionHub.GetCache();
            if (group == null || group.GetGroup() == null) {
                return null;
            }
            return group.GetGroup().GetCashAcked();
        }

        /// <summary>
        /// Worker body: asks the service to compute statistics for the series from the open time of
        /// bar 0 up to the current time, passing the cancellation token, then clears tCalc.
        /// </summary>
        private void barCalc(object obj) {
            DepthSeries _chartBars = chartBars;
            if (_chartBars == null) {
                return;
            }
            CashAcked acked = getCashAcked();
            if (acked != null) {
                // Without a service, nothing is computed, yet tCalc is still cleared.
                acked.BarStatisticCalculated(_chartBars, _chartBars.GetOpenTime(0)
                    ,Utils.CurrentTime().Ticks, tokenCalc, false);
            }
            tCalc = null;
        }

        /// <summary>
        /// Quotes are not used; statistics arrive through the bar-statistic listener instead.
        /// </summary>
        void ILevel2Listener.newQuote(QuoteMessage message) { }

        /// <summary>
        /// Registers for load notifications on the current chartBars; called after chartBars is
        /// set.
        /// </summary>
        private void addCashLoaded() {
            CashAcked acked = getCashAcked();
            if (acked != null) {
                acked.AddBarStatisticLoadedListener(this, chartBars);
            }
        }
        /// <summary>
        /// Unregisters using the current chartBars, so it must run before that field changes.
        /// </summary>
        private void removeCashLoaded() {
            CashAcked acked = getCashAcked();
            if (acked != null) {
                acked.RemoveBarStatisticLoadedListener(this, chartBars);
            }
        }

        /// <summary>
        /// Always docks at the bottom; assignments are ignored.
        /// </summary>
        public System.Windows.Forms.DockStyle Docking {
            get {
                return System.Windows.Forms.DockStyle.Bottom;
            }
            set {
            }
        }

        /// <summary>
        /// Only the height matters to the host: the grid reports 0 width and the row count times
        /// the text height, and assignments are ignored.
        /// </summary>
        public Size Size {
            get {
                return new Size(0, visibleLinesRows());
            }
            set {
            }
        }

        public Rectangle Rectangle {
            get {
                return rectangle;
            }
            set {
                rectangle = value;
            }
        }

        /// <summary>
        /// All statistics share the theme's negative colour, and each one gets its own positive
        /// colour; the colours for the text, grid and header come from the table skin.
        /// </summary>
        public override void ThemeChanged() {
            base.ThemeChanged();
            foreach (KeyValuePair<VolumeMode, ModeStyle> kv in mode2Color) {
                kv.Value.NegColor = ThemeProvider.ThemeManager().Skin.Chart_BarStatistics_NegativeHighLightColor;
            }

            mode2Color[VolumeMode.Delta].PosColor = ThemeProvider.ThemeManager().Skin.Chart_BarStatistics_Delta_PositiveHighLightColor;
            mode2Color[VolumeMode.DeltaPercent].PosColor = ThemeProvider.ThemeManager().Skin.Chart_BarStatistics_DeltaPercent_PositiveHighLightColor;
            mode2Color[VolumeMode.TotalVolume].PosColor = ThemeProvider.ThemeManager().Skin.Chart_BarStatistics_TotalVolume_PositiveHighLightColor;
            mode2Color[VolumeMode.BuyVolume].PosColor = ThemeProvider.ThemeManager().Skin.Chart_BarStatistics_BuyVolume_PositiveHighLightColor;
            mode2Color[VolumeMode.SellVolume].PosColor = ThemeProvider.ThemeManager().Skin.Chart_BarStatistics_SellVolume_PositiveHighLightColor;
            mode2Color[VolumeMode.AverageTotalSize].PosColor = ThemeProvider.ThemeManager().Skin.Chart_BarStatistics_AverageTotalSize_PositiveHighLightColor;
            mode2Color[VolumeMode.AverageBuySize].PosColor = ThemeProvider.ThemeManager().Skin.Chart_BarStatistics_AverageBuySize_PositiveHighLightColor;
            mode2Color[VolumeMode.AverageSellSize].PosColor = ThemeProvider.ThemeManager().Skin.Chart_BarStatistics_AverageSellSize_PositiveHighLightColor;
            mode2Color[VolumeMode.CustomTotalVolumePercent].PosColor = ThemeProvider.ThemeManager().Skin.Chart_BarStatistics_CustomTotalVolumePercent_PositiveHighLightColor;
            mode2Color[VolumeMode.CustomBuyVolumePercent].PosColor = ThemeProvider.ThemeManager().Skin.Chart_BarStatistics_CustomBuyVolumePercent_PositiveHighLightColor;
            mode2Color[VolumeMode.CustomSellVolumePercent].PosColor = ThemeProvider.ThemeManager().Skin.Chart_BarStatistics_CustomSellVolumePercent_PositiveHighLightColor;
            mode2Color[VolumeMode.Trades].PosColor = ThemeProvider.ThemeManager().Skin.Chart_BarStatistics_Trades_PositiveHighLightColor;
            mode2Color[VolumeMode.BuyVolumePercent].PosColor = ThemeProvider.ThemeManager().Skin.Chart_BarStatistics_BuyVolumePercent_PositiveHighLightColor;
            mode2Color[VolumeMode.SellVolumePercent].PosColor = ThemeProvider.ThemeManager().Skin.Chart_BarStatistics_SellVolumePercent_PositiveHighLightColor;

            ColorGridMain = ThemeProvider.ThemeManager().Skin.TableGridColor;

            ColorFore = ThemeProvider.ThemeManager().Skin.TableForeColor;
            ColorHeadFore = ThemeProvider.ThemeManager().Skin.TableHeaderForeColor;
            ColorHeadGrid = ThemeProvider.ThemeManager().Skin.TableGridColor;

            textFont = ThemeProvider.ThemeManager().Skin.Font_12px_bold;

            // The header grid ends up a fixed dark grey in place of the theme value assigned
            // above; callBack can change it later.
            ColorHeadGrid = Color.FromArgb(51, 51, 51);
            ColorHead = ThemeProvider.ThemeManager().Skin.TableHeaderBackColor;
        }

        /// <summary>
        /// Builds the property editor entries: the visibility switch, custom amounts, text and grid
        /// colours, then one colour pair and one hidden visibility flag per statistic.
        /// </summary>
        public override System.Collections.ArrayList Properties {
            get {
                string catigory = "property.BarStatistics";
                ArrayList _list = base.Properties;

                int osNumSymbols = 2;
                double osSpacing = 0.01;
                // Step size and decimal places for the custom amount editors come from the
                // symbol's aggregation spacing.
                RectangleHelper.GetSpacing(cash, out osNumSymbols, out osSpacing, Utils.OwnSpacing);

                DynProperty visibleProp = new DynProperty("property.BarStatistics.Visible", Visible, 4, catigory);
                visibleProp.SortIndex = 0;
                // Names the properties tied to the Visible switch; each statistic's colour entry
                // is added below as well.
                visibleProp.AssignedProperty.AddRange(new string[] { "property.BarStatistics.CustomTotalAmount", "property.BarStatistics.CustomBuyAmount", "property.BarStatistics.CustomSellAmount", "property.BarStatistics.FontColor", "property.BarStatistics.GridColor", "property.BarStatistics.HeaderFontColor", "property.BarStatistics.HeaderGridColor" });
                _list.Add(visibleProp);

                DynProperty prop = new DynProperty("property.BarStatistics.CustomTotalAmount", cashSettings.CustomTotalAmount, 1, catigory);
                prop.Enabled = Visible;
                prop.SortIndex = 1;
                prop.Minimal = 0;
                // Custom amounts cannot go below zero and change by the symbol's spacing.
                prop.Increment = osSpacing;
                prop.DecimalPlaces = osNumSymbols;
                _list.Add(prop);

                prop = new DynProperty("property.BarStatistics.CustomBuyAmount", cashSettings.CustomBuyAmount, 1, catigory);
                prop.Enabled = Visible;
                prop.SortIndex = 2;
                prop.Minimal = 0;
                prop.Increment = osSpacing;
                prop.DecimalPlaces = osNumSymbols;
                _list.Add(prop);

                prop = new DynProperty("property.BarStatistics.CustomSellAmount", cashSettings.CustomSellAmount, 1, catigory);
                prop.Enabled = Visible;
                prop.SortIndex = 3;
                prop.Minimal = 0;
                prop.Increment = osSpacing;
                prop.DecimalPlaces = osNumSymbols;
                _list.Add(prop);


                // Colours are passed as ARGB ints, and callBack turns them back with
                // Color.FromArgb.
                prop = new DynProperty("property.BarStatistics.FontColor", ColorFore.ToArgb(), 2, catigory);
                prop.Enabled = Visible;
                prop.SortIndex = 6;
                _list.Add(prop);

                prop = new DynProperty("property.BarStatistics.GridColor", ColorGridMain.ToArgb(), 2, catigory);
                prop.Enabled = Visible;
                prop.SortIndex = 7;
                _list.Add(prop);

                prop = new DynProperty("property.BarStatistics.HeaderFontColor", ColorHeadFore.ToArgb(), 2, catigory);
                prop.Enabled = Visible;
                prop.SortIndex = 8;
                _list.Add(prop);

                prop = new DynProperty("property.BarStatistics.HeaderGridColor", ColorHeadGrid.ToArgb(), 2, catigory);
                prop.Enabled = Visible;
                prop.SortIndex = 9;
                _list.Add(prop);
                int propIdx = 20;
                string sepGroup = Localizer.GetString("property.BarStatistics.Colors");
                // Each statistic gets a colour pair: the second colour and both labels are only
                // active for two-colour rows, and the sort index counts up from 20 in enum order.
                foreach (VolumeMode cn in Enum.GetValues(typeof(VolumeMode))) {
                    if (mode2Color.ContainsKey(cn)) {
                        prop = new DynProperty("property.BarStatistics." + cn.ToString(), new PairColor(mode2Color[cn].PosColor, mode2Color[cn].NegColor)
                        {
                            ColorText1 = mode2Color[cn].DoubleColor ? Localizer.GetString("property.BarStatistics.Positive") : "",
                            ColorText2 = mode2Color[cn].DoubleColor ? Localizer.GetString("property.BarStatistics.Negative") : "",
                            DisableColor2 = !mode2Color[cn].DoubleColor
                        }, 183, catigory);
                        prop.Enabled = Visible;
                        prop.SortIndex = propIdx++;
                        prop.SeparatorGroup = sepGroup;
                        _list.Add(prop);
                        visibleProp.AssignedProperty.Add(prop.Name);

                        // Per-statistic visibility goes into the hidden category; callBack reads
                        // it back under the same name.
                        prop = new DynProperty("property.BarStatistics." + cn.ToString() + ".Visability", mode2Color[cn].Visible, 4, "property.hidden");
                        prop.Enabled = Visible;
                        _list.Add(prop);
                    }
                }
                return _list;
            }
        }

        /// <summary>
        /// Applies edited properties by name, and any property missing from the list leaves its
        /// current value. The casts must match the value types Properties put in.
        /// </summary>
        public override void callBack(System.Collections.ArrayList v) {
            base.callBack(v);
            DynProperty prop = DynProperty.FindProperty(v, "property.BarStatistics.Visible");
            if (prop != null) {
                Visible = (bool)prop.Value;
            }

            prop = DynProperty.FindProperty(v, "property.BarStatistics.CustomTotalAmount");
            if (prop != null) {
                cashSettings.CustomTotalAmount = (double)prop.Value;
            }

            prop = DynProperty.FindProperty(v, "property.BarStatistics.CustomBuyAmount");
            if (prop != null) {
                cashSettings.CustomBuyAmount = (double)prop.Value;
            }

            prop = DynProperty.FindProperty(v, "property.BarStatistics.CustomSellAmount");
            if (prop != null) {
                cashSettings.CustomSellAmount = (double)prop.Value;
            }

            prop = DynProperty.FindProperty(v, "property.BarStatistics.FontColor");
            if (prop != null) {
                ColorFore = Color.FromArgb((int)prop.Value);
            }
            prop = DynProperty.FindProperty(v, "property.BarStatistics.GridColor");
            if (prop != null) {
                ColorGridMain = Color.FromArgb((int)prop.Value);
            }
            prop = DynProperty.FindProperty(v, "property.BarStatistics.HeaderFontColor");
            if (prop != null) {
                ColorHeadFore = Color.FromArgb((int)prop.Value);
            }
            prop = DynProperty.FindProperty(v, "property.BarStatistics.HeaderGridColor");
            if (prop != null) {
                ColorHeadGrid = Color.FromArgb((int)prop.Value);
            }
            prop = DynProperty.FindProperty(v, "property.BarStatistics.HeaderGridColor");
            if (prop != null) {
                ColorHeadGrid = Color.FromArgb((int)prop.Value);
            }
            // Colour pairs and visibility flags are only read for statistics that have a style
            // entry.
            foreach (VolumeMode mode in Enum.GetValues(typeof(VolumeMode))) {
                if (mode2Color.ContainsKey(mode)) {
                    prop = DynProperty.FindProperty(v, "property.BarStatistics." + mode.ToString());
                    if (prop != null) {
                        mode2Color[mode].PosColor = ((PairColor)prop.Value).Color1;
                        mode2Color[mode].NegColor = ((PairColor)prop.Value).Color2;
                    }
                    prop = DynProperty.FindProperty(v, "property.BarStatistics." + mode.ToString() + ".Visability");
                    if (prop != null) {
                        mode2Color[mode].Visible = ((bool)prop.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the header labels and the caution text in the current language; the header
        /// labels are read when the header is drawn and when MeasureWidth measures it.
        /// </summary>
        public override void Localize() {
            headMap[VolumeMode.Trades] = Localizer.GetString("property.VolumeMode.Short.Trades");
            headMap[VolumeMode.TotalVolume] = Localizer.GetString("property.VolumeMode.Short.TotalVolume");
            headMap[VolumeMode.BuyVolume] = Localizer.GetString("property.VolumeMode.Short.BuyVolume");
            headMap[VolumeMode.SellVolume] = Localizer.GetString("property.VolumeMode.Short.SellVolume");
            headMap[VolumeMode.BuyVolumePercent] = Localizer.GetString("property.VolumeMode.Short.BuyVolumePercent");
            headMap[VolumeMode.SellVolumePercent] = Localizer.GetString("property.VolumeMode.Short.SellVolumePercent");
            headMap[VolumeMode.Delta] = Localizer.GetString("property.VolumeMode.Short.Delta");
            headMap[VolumeMode.DeltaPercent] = Localizer.GetString("property.VolumeMode.Short.DeltaPercent");
            headMap[VolumeMode.AverageTotalSize] = Localizer.GetString("property.VolumeMode.Short.AverageTotalSize");
            headMap[VolumeMode.AverageBuySize] = Localizer.GetString("property.VolumeMode.Short.AverageBuySize");
            headMap[VolumeMode.AverageSellSize] = Localizer.GetString("property.VolumeMode.Short.AverageSellSize");
            headMap[VolumeMode.CustomTotalVolumePercent] = Localizer.GetString("property.VolumeMode.Short.CustomTotalVolumePercent");
            headMap[VolumeMode.CustomBuyVolumePercent] = Localizer.GetString("property.VolumeMode.Short.CustomBuyVolumePercent");
            headMap[VolumeMode.CustomSellVolumePercent] = Localizer.GetString("property.VolumeMode.Short.CustomSellVolumePercent");
            cashCaution = Localizer.GetString("chart.BarStatistics.Caution");
            base.Localize();
        }
        /// <summary>
        /// Shows the full name of the statistic whose header label is under the mouse, using the
        /// same row height as Draw: the area's height divided by the stored row count.
        /// </summary>
        internal override TooltipInfo GetTooltip(ChartMouseEventArgs e) {
            if (e.X > Rectangle.Right && e.X < Rectangle.Right + headerWidth && cashCellWidth != 0) {
                // Example: a height of 60 with 4 visible rows gives 15-px bands, so Y at Top+20
                // lands on the second visible statistic.
                double cellHeight = (((double)Rectangle.Height) / ((double)cashCellWidth));
                double refYUp = Rectangle.Top;
                double refYDown = refYUp + cellHeight;
                foreach (VolumeMode mode in modes) {
                    if (mode2Color[mode].Visible) {
                        // The bounds are strict, so a point exactly on a row border gets no
                        // tooltip from this loop.
                        if (e.Y > refYUp && e.Y < refYDown) {
                            return new TooltipInfo(Localizer.GetString("property.BarStatistics." + mode.ToString()), TooltipIcon.System, default(Rectangle));
                        }
                        else {
                            refYUp = refYDown;
                            refYDown += cellHeight;
                        }
                    }
                }
            }
            return (base.GetTooltip(e));
        }

        /// <summary>
        /// Result of func: the cell text and an optional shading brush that the caller fills with
        /// and then disposes.
        /// </summary>
        private class CellContent {
            public SolidBrush sb;
            public string text;
        }

        /// <summary>
        /// Display settings of one statistic row: shown or hidden, the positive colour, and the
        /// negative colour, which is used only when DoubleColor splits the shading by sign.
        /// </summary>
        public class ModeStyle {
            public bool Visible;
            public Color PosColor;
            public Color NegColor;
            public bool DoubleColor;

            public ModeStyle() {
                PosColor = Color.Empty;
                NegColor = Color.Empty;
            }
        }
    }
}
