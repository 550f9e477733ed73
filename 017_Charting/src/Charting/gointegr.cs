/*
 * Draws chart overlays and indicators. IndicatorsRenderer draws a list of overlay sub-windows on
 * top of the main chart and passes mouse and context-menu events down to their renderers.
 * TimelinePreview draws a small rounded tooltip above the pointer. The tooltip holds a miniature
 * cluster chart, drawn through its PreviewPanel and ClusterPreview, and a date caption.
 * VolumeProfileIndicator cuts the series time span into periods of calcPeriod times stepVal,
 * builds one price-level profile per period from history, and keeps the matching period current
 * from live quotes. On every draw it recomputes each period's pixel bounds before drawing its
 * bars.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using ChartStyles;
using ConversionOptions = global::Charting.RenderSettings;
using ChartSelection = Charting3.TimeFrameInfo;
using DataProcessor = Charting.ChartActionProcessor;
// A bar's cluster data (its price levels) is the chart's bar info's.
using BarData = Charting.BarInfo;
// A period of the period-by-period profile is the chart's volume breakdown of that period.
using VolumeBin = Charting.VolumeBreakdown;
// The cluster history of the period-by-period profile is the data cache's history provider; the
// bars it reads are the bar store's (IBarCollection).
using ClusterProvider = Charting.ClusterHistoryServices.HistoryProvider;
using ClusterHistory = Charting3.IBarCollection;

namespace Charting
{
    public partial class IndicatorsRenderer : ChartIndicatorBase
    {
        /// <summary>
        /// Starts with no overlays. The chart is kept so UpdateLayout can copy the main window's
        /// bounds.
        /// </summary>
        public IndicatorsRenderer(AdvancedChartControl chart)
        {
            AdvChartItems = new List<SubWindow>();
            chartPlot = chart;
        }

        /// <summary>
        /// For each overlay this copies the chart's scale settings, prepares draw parameters
        /// carrying the overlay's symbol and series, may add a last-price label, and then draws the
        /// overlay. Inactive overlays are pinned to the main window's visible max and min and to
        /// its scale type, so they share its price axis. Active overlays keep their own range.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
		{
            // advParams must be a DrawParams that carries the chart; any other type fails this
            // cast.
            DrawParams par = (DrawParams)advParams;
            AdvancedChartControl chart = par.Chart;
            ChartWindow chartWindow = chart.ChartWindow;
            for (int i = 0; i < AdvChartItems.Count; i++)
            {
                if (!AdvChartItems[i].fkb.IsActive)
                {
                    AdvChartItems[i].SetMinMaxScale(chartWindow.MaxVisibleQuoteType, chartWindow.MinVisibleQuoteType, null, false);
                    AdvChartItems[i].fkb.Container.DataMode = chart.ScaleSettings.ScaleType;
                }

                AdvChartItems[i].fkb.Container.InterdependentAxisMode = chart.ScaleSettings.InterdependentAxisMode;

                // Instrument and series are set on the clone rather than on par, so each overlay
                // starts from the caller's values.
                DrawParams newParams = par.Clone();
                newParams.Instrument = AdvChartItems[i].fkb.Symbol;
                newParams.SeriesRenderer = AdvChartItems[i].fkb.Series;

                // A price label is added only for the selected overlay or an inactive one, and
                // only when the instrument has a last quote.
                if (AdvChartItems[i].fkb.ShowMarker && newParams.Instrument != null)
                {
                    if (AdvChartItems[i].fkb == AdvChartItems[i].fkb.Chart.SelectedOverlay || !AdvChartItems[i].fkb.IsActive)
                    {
                        if (newParams.Instrument.LastQuote != null)
                        {
                            // The price starts as the bid. HistoryType 4 switches it to the
                            // last-trade price and 1000 switches it to the ask; any other value
                            // keeps the bid.
                            double price = newParams.Instrument.LastQuote.BidSpread(newParams.Account, newParams.Instrument);
                            int priceType = AdvChartItems[i].fkb.HistoryType;
                            if (priceType == 4)
                                price = newParams.Instrument.LastQuote.LastSpread(newParams.Account, newParams.Instrument);
                            else if (priceType == 1000)
                                price = newParams.Instrument.LastQuote.AskSpread(newParams.Account, newParams.Instrument);

                            string priceText = newParams.Instrument.formatPrice(price, true);
                            ChartSeries2 series = AdvChartItems[i].fkb.Series.Series as ChartSeries2;
                            if (series != null)
                            {
                                // Percent scale converts the price and rewrites the text with two
                                // decimals, so a scaled value of 1.5 shows "1.50%". Relative scale
                                // converts only the position and keeps the instrument-formatted
                                // text. Other scales leave both as they are.
                                switch (series.Settings.ScaleType)
                                {
                                    case DataMode.Percent:
                                        price = series.Settings.RelativeScale.ToScale(price);
                                        priceText = price.ToString("N2") + "%";
                                        break;
                                    case DataMode.Relative:
                                        price = series.Settings.RelativeScale.ToScale(price);
                                        break;
                                }
                            }

                            // An active overlay's label goes into its own cloned parameters. An
                            // inactive overlay's label goes into the caller's list, which outlives
                            // this loop.
                            if (AdvChartItems[i].fkb.IsActive)
                            {
                                newParams.Labels.Add(new ChartDrawItem(MarkerKind.Price, price, AdvChartItems[i].fkb.LineBrush, priceText, null, null, null, -1));
                            }
                            else if (advParams is DrawParams)
                            {
                                ((DrawParams)advParams).Labels.Add(new ChartDrawItem(MarkerKind.Price, price, AdvChartItems[i].fkb.LineBrush, priceText, null, null, null, -1));
                            }
                        }
                    }
                }

                // The chart's PlotInfo is passed as the container instead of the windowsContainer
                // argument.
                AdvChartItems[i].DrawWindow(gr, chart.PlotInfo, newParams);
            }
        }

        /// <summary>
        /// The getter always returns true. A value set here is stored in the base class but never
        /// read back through this property.
        /// </summary>
        public override bool UseInAutoscale
        {
            get
            {
                return true;
            }
            set
            {
                base.UseInAutoscale = value;
            }
        }

        /// <summary>
        /// Re-autoscales every overlay without drawing anything.
        /// </summary>
        public void RecalculateAll()
        {
            for (int i = 0; i < AdvChartItems.Count; i++)
            {
                AdvChartItems[i].Autoscale();
            }
        }

        /// <summary>
        /// Returns the union of the ranges of visible, inactive overlays whose series take part in
        /// autoscale. For example, ranges 10–20 and 15–30 give min 10 and max 30 with true. When
        /// nothing contributes, it returns false and leaves min at double.MaxValue and max at
        /// double.MinValue.
        /// </summary>
        public override bool FindMinMax(out double min, out double max, ChartWindow window)
        {
            bool flag = true;
            bool result = false;
            min = double.MaxValue;
            max = double.MinValue;
            if (AdvChartItems.Count == 0)
            {
                return result;
            }

            foreach (SubWindow chartItem in AdvChartItems)
            {
                if (!chartItem.fkb.IsActive
                    && chartItem.fkb.Series.Visible)
                {
                    AdvancedChartRenderer series = chartItem.fkb.Series;
                    double m;
                    double m2;
                    if (series.UseInAutoscale && series.FindMinMax(out m, out m2, chartItem))
                    {
                        if (m < min) { min = m; }
                        if (m2 > max) { max = m2; }
                        result |= flag;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The base gets the event first. If the base does not handle it, each renderer of each
        /// overlay gets it in list order, and the loop stops at the first one that returns true.
        /// Mouse down and mouse up below follow the same rule.
        /// </summary>
        public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            bool result = base.ProcessMouseMove(e);
            if (!result)
            {
                for (int i = 0; i < AdvChartItems.Count; i++)
                {
                    for (int j = 0; j < AdvChartItems[i].Renderers.Count; j++)
                    {
                        result = AdvChartItems[i].Renderers[j].ProcessMouseMove(e);
                        if (result) return result;
                    }
                }
            }
            return result;
        }

        public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {
            bool result = base.ProcessMouseDown(e);
            if (!result)
            {
                for (int i = 0; i < AdvChartItems.Count; i++)
                {
                    for (int j = 0; j < AdvChartItems[i].Renderers.Count; j++)
                    {
                        result = AdvChartItems[i].Renderers[j].ProcessMouseDown(e);
                        if (result) return result;
                    }
                }
            }
            return result;
        }

        public override bool ProcessMouseUp(ChartHitMouseEventArgs e)
        {
            bool result = base.ProcessMouseUp(e);
            if (!result)
            {
                for (int i = 0; i < AdvChartItems.Count; i++)
                {
                    for (int j = 0; j < AdvChartItems[i].Renderers.Count; j++)
                    {
                        result = AdvChartItems[i].Renderers[j].ProcessMouseUp(e);
                        if (result) return result;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Enter and leave return nothing, so they are broadcast to the base and then to every
        /// renderer of every overlay.
        /// </summary>
        public override void ProcessMouseEnter(EventArgs e)
        {
            base.ProcessMouseEnter(e);
            for (int i = 0; i < AdvChartItems.Count; i++)
            {
                for (int j = 0; j < AdvChartItems[i].Renderers.Count; j++)
                {
                    AdvChartItems[i].Renderers[j].ProcessMouseEnter(e);
                }
            }
        }

        public override void ProcessMouseLeave(EventArgs e)
        {
            base.ProcessMouseLeave(e);
            for (int i = 0; i < AdvChartItems.Count; i++)
            {
                for (int j = 0; j < AdvChartItems[i].Renderers.Count; j++)
                {
                    AdvChartItems[i].Renderers[j].ProcessMouseLeave(e);
                }
            }
        }

        /// <summary>
        /// A menu from the base wins. Otherwise the first non-null menu from any overlay renderer
        /// is returned, or null if none has one.
        /// </summary>
        public override System.Windows.Forms.ContextMenuStrip GetContextMenu(MouseEventArgs e, AdvancedChartBase chart)
        {
            ContextMenuStrip cms = base.GetContextMenu(e, chart);
            if (cms == null)
            {
                for (int i = 0; i < AdvChartItems.Count; i++)
                {
                    for (int j = 0; j < AdvChartItems[i].Renderers.Count; j++)
                    {
                        cms = AdvChartItems[i].Renderers[j].GetContextMenu(e, chart);
                        if (cms != null) return cms;
                    }
                }
            }
            return cms;
        }

        /// <summary>
        /// Every overlay takes the full bounds of the main chart window and then re-lays itself
        /// out, so all overlays cover the same area.
        /// </summary>
        public void UpdateLayout()
        {
            for (int i = 0; i < AdvChartItems.Count; i++)
            {
                AdvChartItems[i].Bounds = chartPlot.ChartWindow.Bounds;
                AdvChartItems[i].OnLayout(null);
            }
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();

            foreach (SubWindow chartItem in AdvChartItems)
                chartItem.ThemeChanged();
        }

        public override void Dispose()
        {
            chartPlot = null;
            base.Dispose();
        }

        #region Fields

        public List<SubWindow> AdvChartItems { get; set; }
        protected internal AdvancedChartControl chartPlot;

        #endregion
    }
    public partial class TimelinePreview : ChartIndicatorBase, ChildTool
    {
        /// <summary>
        /// Write-only. The value is kept as the y of the tooltip's pointer tip, and Draw places the
        /// panel's bottom edge at this y.
        /// </summary>
        public int PointerY
        {
            set { mouseCoordinate = value; }
        }

        /// <summary>
        /// Shown only when both the base flag and the timelinePreview setting are on. SetEnabled
        /// and the property callback can hide the preview without touching the base flag.
        /// </summary>
        public override bool Visible
        {
            get { return base.Visible && timelinePreview; }
            set { base.Visible = value; }
        }

        /// <summary>
        /// The default panel is 150 by 104 pixels. The chart container is 4 pixels shorter, which
        /// leaves room for the pointer triangle. The 10-pixel caption strip gets the font height in
        /// ThemeChanged. ThemeChanged must run before Draw because Draw reads timelineFont.
        /// </summary>
        public TimelinePreview(AdvancedChartControl chart, int width = 150, int height = 104)
        {
            hashbrush = new SolidBrush(Color.Empty);

            tooltipBounds = new Rectangle(Point.Empty, new Size(width, height));
            containerBounds = new Rectangle(tooltipBounds.Location, new Size(tooltipBounds.Width, tooltipBounds.Height - 4));
            infoItemBounds = new Rectangle(containerBounds.Location, new Size(containerBounds.Width, 10));
            chartPlot = chart;
            InfoItem = new ClusterPreview(chart);
            tooltipContainer = new PreviewPanel(null, null, null);
            tooltipContainer.PlotInfo = chart.PlotInfo;
            tooltipContainer.Bounds = tooltipBounds;
            tooltipContainer.Renderers.Add(InfoItem);

            formatStr = new StringFormat();
            formatStr.Alignment = StringAlignment.Center;
            timelinePreview = true;
            Visible = false;
        }

        /// <summary>
        /// Refreshes the caption font, text brush and border pen from the active theme, sizes the
        /// caption strip to the font, and forces the cluster font to 4 points.
        /// </summary>
        public override void ThemeChanged()
        {
            InfoItem.ThemeChanged();

            timelineFont = AppHost.AppContext2.GetInstance().FontList.GetFont();
            tooltipTextBrush = ThemeManager.Instance.ActiveTheme.Brushes.TooltipForeBrush;
            tooltipBorderPen = ThemeManager.Instance.ActiveTheme.Brushes.WindowActiveBorderPen;
            infoItemBounds.Height = timelineFont.Height;
            InfoItem.InfoFont = new System.Drawing.Font(InfoItem.InfoFont.FontFamily, 4);
        }

        /// <summary>
        /// Nothing is drawn without a window, DrawParams or ChartSeries2 series, or while the main
        /// price renderer is in Profile mode.
        /// </summary>
        public override void Draw(System.Drawing.Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (Visible)
            {
                DrawParams par = advParams as DrawParams;
                window = chartPlot.ChartWindow;
                var info = InfoItem.Series as ChartSeries2;
                if (window == null || par == null || info == null || chartPlot.MainPriceRenderer.dhv == AdvancedChartDrawingType.Profile)
                    return;

                // The preview takes the main renderer's drawing type so the miniature matches the
                // chart.
                InfoItem.dhv = chartPlot.MainPriceRenderer.dhv;

                int xPos;

                // Centres the panel on the mouse x and clamps it into the window. With a 150-pixel
                // panel in an 800-pixel window: x 50 gives 0, x 760 gives 649, and x 400 gives
                // 325.
                if ((par.MouseLocation.X - tooltipBounds.Width / 2) < 0)
                    xPos = 0;
                else if ((par.MouseLocation.X + tooltipBounds.Width / 2) >= (window.Bounds.Width - 1))
                    xPos = window.Bounds.Width - tooltipBounds.Width - 1;
                else xPos = (par.MouseLocation.X - tooltipBounds.Width / 2);

                tooltipBounds.Location = new Point(xPos, mouseCoordinate - tooltipBounds.Height);
                containerBounds.Location = tooltipBounds.Location;
                // Puts the caption near the container's bottom. With SizeInPoints 9 and Height 14
                // the offset is 9 + (14 − 9) / 2 = 11, plus 5, so the caption sits 16 pixels above
                // the bottom.
                infoItemBounds.Location = new Point(containerBounds.X, containerBounds.Y + containerBounds.Height - ((int)timelineFont.SizeInPoints + (timelineFont.Height - (int)timelineFont.SizeInPoints) / 2) - 5);


                // The miniature chart fills the container except for the caption strip.
                tooltipContainer.Bounds = new Rectangle(containerBounds.Location, new Size(containerBounds.Width, containerBounds.Height - infoItemBounds.Height));
                tooltipContainer.Autoscale();
                // Bar width is scaled by the whole-number ratio of the window widths, with a
                // minimum of 1. For a 1600-pixel window and a 150-pixel panel, 1600 / 150 gives
                // 10, so a bar width of 20 becomes 2.
                tooltipContainer.BarWidth = Math.Max(Math.Round(window.BarWidth / (window.ClientRectangle.Width / tooltipContainer.ClientRectangle.Width)), 1);
                // The lines below read LastBar and VisibleBarCount after this call, which is given
                // chartPlot.downPos.
                AdvancedChartControl.ClampWindowBars(tooltipContainer, info, chartPlot.downPos, -1);

                // For example, LastBar 120 and VisibleBarCount 20 give 101.
                int width = (int)(tooltipContainer.LastBar - tooltipContainer.VisibleBarCount) + 1;
                info.BuildBarInfos(width, tooltipContainer.LastBar, chartPlot.CurrentInstrument);

                // The background brush follows the chart's back colour and changes only when that
                // colour changes.
                if (chartPlot.BackColor != hashbrush.Color)
                {
                    hashbrush.Color = chartPlot.BackColor;
                }

                // Order matters. The rounded background is filled first, then the pointer
                // triangle, whose tip is the pointer and whose base corners are 4 pixels up and 4
                // pixels to each side. The miniature chart comes next, and the border is drawn
                // last so the content cannot cover it.
                App.Runtime.ThemeManager.DrawRoundedPanelCorners(gr, containerBounds, 8, "", hashbrush, Color.Empty, null, false, null, null, false, false);

                Point pathPosition = new Point(par.MouseLocation.X, mouseCoordinate);
                Point pathPositionLeftPoint = new Point(par.MouseLocation.X + 4, mouseCoordinate - 4);
                Point pathPositionRightPoint = new Point(par.MouseLocation.X - 4, mouseCoordinate - 4);

                gr.FillPolygon(hashbrush, new Point[] { pathPosition, pathPositionLeftPoint, pathPositionRightPoint });
                gr.DrawLines(tooltipBorderPen, new Point[] { pathPositionRightPoint, pathPosition, pathPositionLeftPoint });

                tooltipContainer.DrawWindow(gr, windowsContainer, par);

                App.Runtime.ThemeManager.DrawRoundedPanelCorners(gr, containerBounds, 8, "", null, Color.Empty, tooltipBorderPen, false, null, null, false, false);

                // The caption uses the time of the preview's last bar, read as UTC ticks.
                DateTime dateOfCurrentValue = new DateTime(par.Chart.CurrentSeries.GetTimeExact(tooltipContainer.LastBar, 0), DateTimeKind.Utc);
                // Year 1 means the time lookup gave no date, so a dash is shown instead.
                // The bar's time as the chart captions a bar for its period (client time zone).
                string dateText = (dateOfCurrentValue.Year > 1) ? Charting3.PeriodHelper.FormatDateByPeriod(dateOfCurrentValue, par.Chart.CurrentTimeFrame.Period, Charting.AppContext.Instance.GetSession(), UserSession.Current.DCache) : "-";
                gr.DrawString(dateText, timelineFont, tooltipTextBrush, infoItemBounds, formatStr);
            }
        }

        /// <summary>
        /// Hiding goes through the setter, which clears the base flag. The preview stays hidden
        /// until something sets Visible again.
        /// </summary>
        public override void ProcessMouseLeave(EventArgs e)
        {
            // -- Tooltip -- Mouse is Out of Chart Area
            Visible = false;

            base.ProcessMouseLeave(e);
        }

        public override void Dispose()
        {
            chartPlot = null;
            tooltipContainer = null;
            InfoItem = null;
            base.Dispose();
        }

        /// <summary>
        /// Adds a single boolean item, "property.TimelinePreview", to the base properties, in the
        /// localized Additional group with sort index 4.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList series = base.Properties;

                string subCategory = "#3#" + Localization2.Translate("property.SeparatorGroup.Additional");
                PropertyItem pp = new PropertyItem("property.TimelinePreview", timelinePreview, 4, "property.appearance");
                pp.ParentGroup = subCategory;
                pp.IsVisible = true;
                pp.SortIndex = 4;
                series.Add(pp);

                return series;
            }
        }
        /// <summary>
        /// The flag changes only when the item is present and non-null. The 4-point font is
        /// reapplied after InfoItem.callBack, so the preview keeps its small cluster font whatever
        /// that call sets.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            PropertyItem pp = PropertyItem.Find(properties, "property.TimelinePreview");
            if (pp != null && pp.Value != null)
                timelinePreview = (bool)pp.Value;
            InfoItem.callBack(properties);
            InfoItem.InfoFont = new System.Drawing.Font(InfoItem.InfoFont.FontFamily, 4);
            base.callBack(properties);
        }

        /// <summary>
        /// Sets the same flag as the property, which gates the Visible getter.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            timelinePreview = enabled;
        }

        #region Fields

        protected internal AdvancedChartControl chartPlot;
        protected internal Rectangle containerBounds;
        protected internal StringFormat formatStr;
        public ClusterPreview InfoItem { get; set; }
        public PreviewPanel PreviewWindow => tooltipContainer;
        protected internal Rectangle infoItemBounds;
        protected internal int mouseCoordinate;
        protected internal Font timelineFont;
        protected internal bool timelinePreview;
        protected internal Pen tooltipBorderPen;
        protected internal Rectangle tooltipBounds;

        #endregion

        #region Fields the code above uses

        protected internal SolidBrush hashbrush;
        protected internal PreviewPanel tooltipContainer;
        protected internal SolidBrush tooltipTextBrush;

        #endregion
    }

    /// <summary>
    /// The chart window the tooltip draws into. It draws no pointers, and its font limits are
    /// reapplied on every layout.
    /// </summary>
    public class PreviewPanel : ChartWindow
    {
        public PreviewPanel(PriceScaleRenderer2 priceScaleRenderer, ChartToolManager toolsRenderer, PriceScaleRenderer2 leftPriceScaleRenderer) : base(priceScaleRenderer, toolsRenderer, leftPriceScaleRenderer)
        {
            
        }

        /// <summary>
        /// Left empty so the preview shows no pointer markers.
        /// </summary>
        protected override void DrawAllPointers(Graphics gr, DrawParams par)
        {
        }

        /// <summary>
        /// Runs after base.OnLayout so these values stand on every layout: a minimum font size of
        /// 2, and 1 for the maximum, default and step.
        /// </summary>
        public override void OnLayout(LayoutInfo info = null)
        {
            base.OnLayout(info);
            this.MinFontSize = 2;
            this.MaxFontSize = this.DefaultFontSize = this.FontStep = 1;
        }

        #region Fields

        public int FontStep { get; set; }
        public int MinFontSize { get; set; }

        #endregion

        #region Fields

        public int DefaultFontSize { get; set; }

        #endregion

        #region Fields

        public int MaxFontSize { get; set; }

        #endregion

        #region Fields the code above uses

        /// <summary>
        /// Set from the chart's PlotInfo by the TimelinePreview constructor.
        /// </summary>
        public ChartWindowManager PlotInfo { get; set; }

        #endregion
    }


    /// <summary>
    /// A cluster renderer whose DrawClusterText does nothing, so the preview shows clusters without
    /// their text.
    /// </summary>
    public class ClusterPreview : AdvancedChartRenderer
    {
        public ClusterPreview(AdvancedChartControl chart) : base(chart)
        {
        }

        protected override void DrawClusterText(Graphics gr, BarData.PriceCluster cluster, bool drawElipsis, double price, ref float startTextX, float textYTop, float valueWidth, float clusterWidth, int clustersCount, int index, int mulSignWidth)
        {
                
        }

        #region Fields

        /// <summary>The font of the cluster texts (clusterFont), which the preview sets small.</summary>
        public Font InfoFont { get => clusterFont; set => clusterFont = value; }

        #endregion
    }

    public partial class VolumeProfileIndicator : VolumeProfileRenderer
    {
        /// <summary>
        /// True when at least one period has at least one price level. An empty profile list gives
        /// false.
        /// </summary>
        public override bool HasData
        {
            get
            {
                return VolumeProfiles.Where(si => si._historicalPnLCumulated.Count > 0).Count() > 0;
            }
        }
        /// <summary>
        /// Defaults to one-day periods with a step of 1. bytesestimator is the settings object that
        /// CalcBounds passes to TimeToPixel.
        /// </summary>
        public VolumeProfileIndicator(AdvancedChartControl chart, CashItemSettings cashItemSettings, ChartWindow ww, DataProcessor processor) : base(chart, null, cashItemSettings, ww, processor)
        {
            VolumeProfiles = new List<VolumeBin>();
            priceStep = (PriceStepMode)95;
            calcPeriod = TimePeriods.Day;
            stepVal = 1;
            bytesestimator = new ConversionOptions(true);
        }

        /// <summary>
        /// Skipped while the chart's volume profile is off or this renderer is hidden. Bounds are
        /// recomputed on every draw so they follow scrolling and zoom. Drawing is clipped to the
        /// client area, and the clip is reset at the end.
        /// </summary>
        public override void Draw(System.Drawing.Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (!Chart.VolumeProfileActive || !Visible)
                return;
            Rectangle clientRect = window.ClientRectangle;

            CalcBounds(window, clientRect);

            gr.SetClip(clientRect);

            foreach (var profile in VolumeProfiles)
            {
                // Skips periods that CalcBounds emptied, periods lying fully outside the area
                // horizontally, and periods that never received a price.
                if (profile.bounds.Width == 0 || profile.bounds.Right <= clientRect.X || profile.bounds.X >= clientRect.Right)
                    continue;

                if (double.IsNaN(profile.MinPrice) && double.IsNaN(profile.MaxPrice))
                    continue;

                // The totals are overwritten for each period just before that period's DrawBars
                // call.
                ProfileTotalPositive = profile.TotalPositive;
                ProfileTotalNegative = profile.TotalNegative;
                DrawBars(gr, window, profile.bounds, profile.levels, profile.values, profile._historicalPnLCumulated.Count,
                    profile.maxAbs, Chart.CurrentInstrument, profile.MinPrice, profile.MaxPrice);
            }
            gr.ResetClip();
        }

        /// <summary>
        /// Aligns the series EndTime down to a multiple of stepVal units and then walks backwards
        /// one period at a time until the series StartTime. The newest period is added first, so
        /// the list runs from newest to oldest. The oldest period's start is raised to StartTime,
        /// and the newest period's end is not limited to EndTime.
        /// </summary>
        private void AccumulateData()
        {
            ChartSeries2 volumeProfile = this.Series as ChartSeries2;

            if (volumeProfile == null) return;
         
            System.DateTime start = volumeProfile.EndTime;
            long period = 0;
            int remainder = 0;
            switch (calcPeriod)
            {
                case TimePeriods.Day:
                    // Days are aligned from day 1 of the month. With step 3, day 17 gives
                    // remainder 16 % 3 = 1, so the period starts on day 16. The length is one day
                    // in 100-nanosecond ticks.
                    remainder = (start.Day - 1) % stepVal;
                    start = Charting.AppContext.Instance.GetSettings().ToLocalTime(
                        new DateTime(start.Year, start.Month, start.Day - remainder),
                        UserSession.Current.DCache);
                    period = 864000000000;
                    break;
                case TimePeriods.Hour:
                    // With step 4, 14:37 gives remainder 2, so the period starts at 12:00. The
                    // length is one hour in ticks.
                    remainder = start.Hour % stepVal;
                    start = new DateTime(start.Year, start.Month, start.Day, start.Hour - remainder, 0, 0);
                    period = 36000000000;
                    break;
                case TimePeriods.Minute:
                    // With step 15, 10:52 gives remainder 7, so the period starts at 10:45. The
                    // length is one minute in ticks.
                    remainder = start.Minute % stepVal;
                    start = new DateTime(start.Year, start.Month, start.Day, start.Hour, start.Minute - remainder, 0);
                    period = 600000000;
                    break;
                case TimePeriods.Week:
                    // Moves back to Monday of the current week, counting Sunday as the seventh
                    // day.
                    start = Charting.AppContext.Instance.GetSettings().ToLocalTime(new DateTime(start.Year, start.Month, start.Day).AddDays(-(((int)start.DayOfWeek + 6) % 7)),
                        UserSession.Current.DCache);
                    // One week in ticks. A Wednesday (DayOfWeek 3) goes back (3 + 6) % 7 = 2 days,
                    // and a Sunday (0) goes back 6 days.
                    period = 6048000000000;
                    break;
            }
            long deltaPeriod = period * stepVal;
            System.DateTime dtn, dtk;
            dtk = new System.DateTime();


            // Example with one-day periods, StartTime Mar 8 09:00 and EndTime Mar 10 14:00,
            // ignoring any local-time shift. The periods are Mar 10–11, then Mar 9–10, then Mar 8
            // 09:00–Mar 9. The loop then ends because Mar 7 plus one day is not after Mar 8 09:00.
            do
            {
                dtn = start;
                dtk = dtn.AddTicks(deltaPeriod);                
                if (dtk < volumeProfile.StartTime)
                    break;
                if (dtn < volumeProfile.StartTime)
                    dtn = volumeProfile.StartTime;

                var item = new VolumeBin();
                item.from = dtn;
                item.to = dtk;

                VolumeProfiles.Add(item);

                start = start.AddTicks(-deltaPeriod);
            } while (start.AddTicks(deltaPeriod) > volumeProfile.StartTime);
        }
        /// <summary>
        /// Rebuilds every period under the lock on VolumeProfiles. The finally block clears
        /// IsLoading on every exit, including the early returns.
        /// </summary>
        protected override void LoadData(Object obj)
        {
            if (!(this.Series is ChartSeries2))
                return;

            try
            {
                lock (VolumeProfiles)
                {
                    if (dataSource == null)
                        return;

                    useTickPriceMode = IsUseTickPriceMode();
                    // When the profile period is no longer than the chart's bars (see
                    // IsUseTickPriceMode), the profiles are cleared instead of rebuilt.
                    if (!useTickPriceMode)
                    {
                        ClearData();

                        AccumulateData();

                        ClusterProvider source = GetDataProvider();
                        if (source != null)
                        {
                            // Periods are built from newest to oldest, each from the bar
                            // collection over its own time range with the current pip size. Its
                            // min and max prices come back through the out parameters.
                            foreach (VolumeBin volumeProfile in VolumeProfiles)
                            {
                                ClusterSelection selection = source.GetSelection(DataSource, Chart.CurrentAccount, volumeProfile.from.Ticks, volumeProfile.to.Ticks, null, false);
                                volumeProfile._historicalPnLCumulated = Charting3.VolumeStatistics.BuildProfileWithRange((ClusterHistory)DataSource, volumeProfile.from, volumeProfile.to, pipsSize,
                                    out volumeProfile.MinPrice, out volumeProfile.MaxPrice);

                                volumeProfile.Compute(Chart.CurrentInstrument, volumeMode, customAmount);

                                // Stops after the first period whose history request is still
                                // pending. Older periods keep the state AccumulateData gave them.
                                if (selection != null && selection.HasPendingRequest())
                                    break;
                            }
                        }
                    }
                    else
                        ClearData();
                }
                loadThread = null;
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Applies one live quote to the period that contains its time. Only Quote3Message quotes
        /// are used.
        /// </summary>
        protected override void UpdateProfile(QuoteMessage message)
        {
            Quote3Message q = message as Quote3Message;
            if (q == null)
                return;

            VolumeBin profile = null;
            // Ищем VolumeProfile, котоырй содержит информацию, пришедшую с сервера
            foreach (VolumeBin vp in VolumeProfiles)
            {
                // Both ends are inclusive, so a quote exactly on a boundary matches two
                // neighbouring periods. The last match wins, and because the list is newest-first
                // that is the older period. For example, periods Mar 10–11 and Mar 9–10 with a
                // quote at Mar 10 00:00 update the Mar 9–10 period.
                if (vp.from <= q.cTime && vp.to >= q.cTime)
                {
                    profile = vp;
                }
            }

            if (profile == null)
                return;
            

            // The step is customStep when the price step is Custom or no instrument is known.
            // Otherwise it is the instrument's minimum pip size.
            double priceStepVal = (this.PriceStep == PriceStepMode.Custom || Chart == null || 
                Chart.CurrentInstrument == null) ? customStep : 
                (double)Chart.CurrentInstrument.MinimumPipsSize(false);
           
            // The level key is the price rounded to that step in Nearest mode. Min and max below
            // track the raw price.
            double displayedPrice = global::Charting3.VolumeStatistics.RoundPrice(q.Price, priceStepVal, Charting3.VolumeStatistics.RoundingMode.Nearest, null);

            double price = q.Price;
            // Обновляем min/max цены
            if (double.IsNaN(profile.MinPrice))
                profile.MinPrice = price;
            if (double.IsNaN(profile.MaxPrice))
                profile.MaxPrice = price;
            
            if (price > profile.MaxPrice)
            {
                profile.MaxPrice = price;
                maxValue = Math.Max(maxValue, profile.MaxPrice);
            }
            else if (price < profile.MinPrice)
            {
                profile.MinPrice = price;
                minValue = Math.Min(minValue, profile.MinPrice);
            }

            Charting3.VolumeStatistics cluster;
            // A level is created the first time its rounded price is seen. The quote is then
            // added, and the period's totals are recomputed.
            if (!profile._historicalPnLCumulated.TryGetValue(displayedPrice, out cluster))
                profile._historicalPnLCumulated[displayedPrice] = (cluster = new Charting3.VolumeStatistics());
            
            cluster.newQuote(q);
            
            profile.Compute(Chart.CurrentInstrument, volumeMode, customAmount);
        }

        /// <summary>
        /// Recomputes the totals of every period for the given instrument, using the current volume
        /// mode and custom amount.
        /// </summary>
        protected override void CacheData(Trading.Orders.IInstrument instr)
        {
            foreach (VolumeBin vp in VolumeProfiles)
            {
                vp.Compute(instr, volumeMode, customAmount);
            }
        }

        /// <summary>
        /// Gives each period its pixel rectangle for the visible time span, which runs from the
        /// start of the first visible bar to the end of the last. Periods without levels, or lying
        /// outside that span, get Rectangle.Empty, and Draw skips them. The test is strict, so a
        /// period ending exactly at the first visible time is dropped.
        /// </summary>
        private void CalcBounds(ChartWindow window, Rectangle clientRect)
        {
            if (window == null)
                return;

            ChartSeries2 volumeProfile = this.Series as ChartSeries2;

            if (volumeProfile == null) return;

            // Half the bar width in whole pixels; a bar width of 9 gives 4.
            int dx = (int)window.BarWidth / 2;
            decimal v0 = 0, v1 = 0;

            // Рассчитываем смещения баров 
            volumeProfile.GetBarBounds(window.LastBar - (int)window.VisibleBarCount, ref v0, ref v1);

            DateTime dt0 = new DateTime((long)v0);
            volumeProfile.GetBarBounds(window.LastBar, ref v0, ref v1);
            DateTime dt1 = new DateTime((long)v1);

            foreach (VolumeBin vp in VolumeProfiles)
            {
                if (vp._historicalPnLCumulated.Count == 0 || vp.to <= dt0 || vp.from >= dt1)
                    vp.bounds = Rectangle.Empty;
                else
                {
                    // The rectangle starts half a bar right of the period's start pixel and ends
                    // half a bar right of its end pixel. For example, start pixel 100, end pixel
                    // 300 and bar width 10 give left 105 and width 300 − 105 + 5 = 200, covering
                    // 105 to 305.
                    int left = (int)window.PositionToPixels.TimeToPixel(vp.from.Ticks, bytesestimator) + dx;
                    int top = clientRect.Top;
                    int right = (int)window.PositionToPixels.TimeToPixel(vp.to.Ticks, bytesestimator);
                    int bottom = clientRect.Bottom;

                    vp.bounds = new Rectangle(left, top, right - left + dx, bottom - top);
                }
            }
        }
        /// <summary>
        /// Compares the profile period in seconds (calcPeriod times stepVal) with the chart's bar
        /// period. Returns true when no time frame is set. It also returns true when the profile
        /// period is no longer than the bar period in one of three cases: a default-data base frame
        /// with a positive period other than 2011; a non-tick range or volume frame; or any
        /// non-tick default-data frame. In every other case it returns false.
        /// </summary>
        private bool IsUseTickPriceMode()
        {
            ChartSelection filter = Chart.CurrentTimeFrame;

            int seconds = ChartSelection.GetFilterSeconds(calcPeriod, stepVal);
            if (ChartSelection.NotSetFilter(filter, null) ||
                (filter.ChartDataType == ChartDataType.Default && filter.GetKind() == SelectionKind.Base && filter.GetPeriodSeconds() > 0 && filter.GetPeriodSeconds() != 2011 && seconds <= filter.GetPeriodSeconds()))
            {
                return true;
            }

            TimePeriods interval = filter.GetTimePeriod();

            if (filter.GetKind() == SelectionKind.Range || filter.GetKind() == SelectionKind.Volume)
            {
                if (interval != TimePeriods.Tick && seconds <= filter.GetPeriodSeconds())
                    return true;
            }

            if (filter.ChartDataType == ChartDataType.Default && interval != TimePeriods.Tick
                && seconds <= filter.GetPeriodSeconds())
                return true;

            return false;
        }

        /// <summary>
        /// Date borders are always treated as valid for this indicator.
        /// </summary>
        protected override bool IsDateTimeBordersValid()
        {
            return true;
        }

        /// <summary>
        /// Safe before VolumeProfiles is assigned; otherwise it empties the list.
        /// </summary>
        protected override void ClearData()
        {
            if (VolumeProfiles == null)
                return;

            VolumeProfiles.Clear();
        }

        /// <summary>
        /// Adds two items: a period combo and a step value. The combo's values 2 to 5 are cast
        /// straight to TimePeriods in AdditionalCallback, so they stand for Minute, Hour, Day and
        /// Week.
        /// </summary>
        protected override ArrayList AdditionalProperties(string prefix, string separatorGroup, string group, bool visible)
        {
            ArrayList results = new ArrayList();
            PropertyItem pp = new PropertyItem(prefix + "VolumeProfile.CalculatingPeriod", (int)calcPeriod, 185, group);
            pp.IsVisible = visible;
            pp.IsVisible = Visible;
            pp.SortIndex = 7;
            pp.ParentGroup = separatorGroup;
            pp.DecimalPlaces = 0;
            pp.EditorKind = PropertyEditorKind.ComboBox;
            pp.Items = new object[] { new Utils.ComboItem(Localization2.Translate("enum.DateTimeStepPeriodType.Minute"), 2),
                new Utils.ComboItem(Localization2.Translate("enum.DateTimeStepPeriodType.Hour"), 3),
                new Utils.ComboItem(Localization2.Translate("enum.DateTimeStepPeriodType.Day"), 4),
                new Utils.ComboItem(Localization2.Translate("enum.DateTimeStepPeriodType.Week"), 5)};
            results.Add(pp);

            pp = new PropertyItem(prefix + "VolumeProfile.StepValue", stepVal, 0, group);
            pp.IsVisible = visible;
            pp.IsVisible = Visible;
            pp.SortIndex = 8;
            pp.ParentGroup = separatorGroup;
            // A minimum of 1 keeps the editor from offering 0, which AccumulateData uses as a
            // modulo divisor.
            pp.MinValue = 1d;

            results.Add(pp);

            return results;
        }

        /// <summary>
        /// Only int values are accepted. With the new settings the indicator either requests a
        /// reload or clears the profiles when the period is no longer than the chart's bars.
        /// </summary>
        protected override void AdditionalCallback(ArrayList properties, string prefix)
        {
            PropertyItem pp = PropertyItem.Find(properties, prefix + "VolumeProfile.CalculatingPeriod");
            if (pp != null && pp.Value is int)
                calcPeriod = (TimePeriods)(int)pp.Value;

            pp = PropertyItem.Find(properties, prefix + "VolumeProfile.StepValue");
            if (pp != null && pp.Value is int)
                stepVal = (int)pp.Value;

            useTickPriceMode = IsUseTickPriceMode();
            if (!useTickPriceMode)
            {
                RequestLoad();
            }
            else
                ClearData();
        }

        /// <summary>
        /// Besides the other profile options, the list includes the two items added by
        /// AdditionalProperties.
        /// </summary>
        protected override string[] AssignedPropertyForVisible(string prefix)
        {
            return new string[] { prefix + "VolumeProfile.Filter.Active", prefix + "VolumeProfile.PriceStep", prefix + "VolumeProfile.HistogramColor.Positive", prefix + "VolumeProfile.HistogramColor.Negative",  prefix + "VolumeProfile.HistogramColor.MaxValue", 
                prefix + "VolumeProfile.LabelVisibility", prefix + "property.VolumeProfile.FontColor", prefix + "VolumeProfile.ResultType", prefix + "VolumeProfile.CalculatingPeriod", prefix + "VolumeProfile.StepValue"};
        }

        #region Fields

        /// <summary>
        /// Passed to TimeToPixel when computing period bounds.
        /// </summary>
        protected internal ConversionOptions bytesestimator;
        /// <summary>
        /// The unit of one period; stepVal is how many units one period spans.
        /// </summary>
        protected internal TimePeriods calcPeriod;
        protected internal int stepVal;
        /// <summary>
        /// Cached result of IsUseTickPriceMode, refreshed on every load and every property
        /// callback.
        /// </summary>
        protected internal bool useTickPriceMode;
        /// <summary>
        /// Ordered newest to oldest. LoadData holds the lock on this list while rebuilding it.
        /// </summary>
        public List<VolumeBin> VolumeProfiles { get; set; }

        #endregion

        #region Fields the code above uses

        public bool IsIncorrectPeriod { get; set; }

        #endregion
    }
}
