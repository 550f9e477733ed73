/*
 * Builds an options analyzer chart with a numeric X axis. Its main window draws a zero line, a
 * time line, an intrinsic line and five simulation lines, all scaled by one shared SeriesScaler.
 * An OptionPnLChart sub-panel has its own left-docked scale. Each zoom, pan, wheel step and axis
 * reset on the main window is followed by the matching call on the P&L panel, so both views move
 * together. SetSeries and SetWindowSeries first fit a window's value range to the new data through
 * SetUP, then hand the series to the renderers and request a repaint. Properties and callBack
 * round-trip line styles and pass the same list on to the greeks box, the P&L panel and the trader
 * view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Analysis;
using App.CumulativeCharts;
using AppHost;
using Charting;
using ChartStyles;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.util;
using TooltipTypes;

namespace AdvancedCharts
{
    // The chart's UI context, not the global one of the panels.
    using AppContext2 = AppHost.AppContext2;

    [Wrapper("AdvancedChartAnalyzer")]
    public class AdvancedChartAnalyzer : XYAxlesChart, ChildTool
    {
        /// <summary>
        /// True when at least one of the eight series given to the last SetSeries call had a point.
        /// It is cleared on every call, including a null one, and HasCorrectData reports it.
        /// </summary>
        private bool hasData;

        private bool isInitialized;

        /// <summary>
        /// Secondary P&amp;L panel built on typeScaleRenderer. It receives every zoom, pan, reset
        /// and refresh that the main window gets.
        /// </summary>
        private OptionPnLChart pnlChart;

        /// <summary>
        /// Draws the P&amp;L panel's window inside the main window; OptionsPanelVisible reads and
        /// writes its Visible flag.
        /// </summary>
        private SubChartRenderer subChartRenderer;

        /// <summary>
        /// Left-docked scale, 25 pixels wide, that shares PriceScale.Owner. Its Window is the
        /// P&amp;L window while the options panel is shown and the main window otherwise, and
        /// PrecisionLabel measures that window.
        /// </summary>
        private ChartTypeScaleRenderer typeScaleRenderer;

        public PriceLine UnderlierPanel { get; private set; }

        public DateRangeController ProbabilityView { get; private set; }

        public App.CumulativeCharts.LineSeriesRenderer ZeroLineSeries { get; private set; }

        public App.CumulativeCharts.LineSeriesRenderer IntrinsicSeries { get; private set; }

        public App.CumulativeCharts.LineSeriesRenderer TimeLineSeries { get; private set; }

        /// <summary>
        /// Five simulation line renderers, filled from series indices 3 to 7 both in the
        /// constructor and in SetSeries.
        /// </summary>
        public IList<App.CumulativeCharts.LineSeriesRenderer> SimulationSeries { get; private set; }

        public ZoomableChartWindow MainWindow
        {
            get
            {
                // The cast throws if the main window is not a ZoomableChartWindow;
                // AdvancedChartWindowFactory creates windows of that type.
                return (ZoomableChartWindow)this.AdvanceSplitContainer;
            }
        }

        public bool OptionsPanelVisible 
        {
            get 
            {
                return this.subChartRenderer.Visible;
            }

            set 
            { 
                this.subChartRenderer.Visible = value;

                // The secondary scale follows whichever window is on screen: the P&L window when
                // the panel is shown, the main window when it is hidden.
                if (this.subChartRenderer.Visible)
                {
                    this.typeScaleRenderer.Window = this.subChartRenderer.TargetWindow;
                }
                else
                {
                    this.typeScaleRenderer.Window = this.AdvanceSplitContainer;
                }

                // The crosshair converter switches as well, so its secondary readout is computed
                // against the same window as the scale beside it.
                if ( this.CrossHair != null )
                {
                    this.CrossHair.Converter = this.typeScaleRenderer.Window.Converter;
                }
            }
        }

        public OptionsTraderAnalyzer OptionTraderView { get; private set; }

        public override int YPrecision
        {
            get
            {
                return base.YPrecision;
            }

            set
            {
                // The value is adjusted against the main window's visible range before it reaches
                // the base, so near-zero prices get more decimals.
                int precision = value;
                this.FixPrecision(ref precision, this.AdvanceSplitContainer);
                base.YPrecision = precision;
            }
        }

        /// <summary>
        /// Write-only. The precision is adjusted against whichever window the secondary scale uses
        /// now, then applied as the secondary format of both the crosshair and the scale settings.
        /// </summary>
        public int PrecisionLabel
        {
            set
            {
                int precision = value;
                this.FixPrecision(ref precision, this.typeScaleRenderer.Window);
                string strFormat = ColumnFormatter.Format(precision, "");


                if (this.CrossHair != null)
                {
                    this.CrossHair.SecondaryFormat = strFormat;
                }

                if (this.ScaleSettings != null)
                {
                    this.ScaleSettings.SecondaryFormat = strFormat;
                }
            }
        }

        #region Constructor
        /// <summary>
        /// constructor intializes instance of AdvancedChartAnalyzer class
        /// </summary>
        /// <param name="series">initial series</param>
        public AdvancedChartAnalyzer(List<ChartSeries> series, OptionTrader optionTrader)
            : base(null)
        {

            // The base gets null, so the series are wired up here; the X axis is numeric, not
            // time-based.
            AdvanceSplitContainer.HasNumericXAxis = true;

            // This single SeriesScaler is shared by the price scale, the secondary scale and every
            // line renderer, so all of them scale alike; SetSeries replaces it.
            this.PriceScale.Owner = new SeriesScaler(series);

            this.PriceScale.Window = this.AdvanceSplitContainer;

            this.PriceScale.Docking = System.Windows.Forms.DockStyle.Right;

            this.CrossHair.LabelDock = DockStyle.Right;

            // The default series renderer, grid, axis labels and tools panel are taken out of the
            // scroller, and the vertical scroll bar, zoom buttons and secondary scale are added in
            // their place.
            AdvancedChartScroller.Elements.Remove(this.SeriesRenderer);

            ChartScrollBar verticalScrollBar = AdvancedChartScroller.ScrollBar;

            verticalScrollBar.Visible = true;

            this.AdvancedChartScroller.Elements.Add(verticalScrollBar);

            ZoomButtonsRenderer zoomButtons = AdvancedChartScroller.ZoomButtons;

            zoomButtons.Visible = true;

            this.AdvancedChartScroller.Elements.Add(zoomButtons);

            this.AdvancedChartScroller.Elements.Remove(this.GridPanelRenderer);

            this.AdvancedChartScroller.Elements.Remove(this.AxisLabelsRenderer);

            this.AdvancedChartScroller.Elements.Remove(this.ChartToolsPanel);

            this.typeScaleRenderer = new ChartTypeScaleRenderer(this.ScaleSettings);

            this.typeScaleRenderer.Docking = System.Windows.Forms.DockStyle.Left;

            this.typeScaleRenderer.Size = new System.Drawing.Size(25, 0);

            this.typeScaleRenderer.Owner = this.PriceScale.Owner;

            this.AdvancedChartScroller.Elements.Add(this.typeScaleRenderer);

            this.pnlChart = new OptionPnLChart(this.typeScaleRenderer);

            this.subChartRenderer = new SubChartRenderer();

            this.subChartRenderer.TargetWindow = this.pnlChart.PnLWindow;

            // Inserted at index 0, so the P&L sub-window comes ahead of the renderers added below.
            this.AdvanceSplitContainer.Renderers.Insert(0, this.subChartRenderer);

            // The crosshair starts on the P&L window's converter; OptionsPanelVisible switches it
            // later.
            this.CrossHair.Converter = this.pnlChart.PnLWindow.Converter;


            // Each scroller layout update resizes the P&L panel to the main chart rectangle.
            this.AdvancedChartScroller.LayoutUpdated += this.OnScrollerUpdated;

            // These are disposed only after their removal from the scroller above, so the scroller
            // no longer lists them.
            this.GridPanelRenderer.Dispose();
            this.AxisLabelsRenderer.Dispose();
            this.ChartToolsPanel.Dispose();


            this.UnderlierPanel = new PriceLine();
            this.AdvanceSplitContainer.Renderers.Add(this.UnderlierPanel);

            // Series slots are fixed by position: 0 is the zero line, 1 the time line, 2 the
            // intrinsic line and 3 to 7 the simulations. A missing slot gets an empty
            // HistoryTable, so a list of two series yields six empty renderers.
            this.ZeroLineSeries = this.CreateSeriesView( series.Count > 0 ? series[0] : new HistoryTable() );
            this.AdvanceSplitContainer.Renderers.Add(this.ZeroLineSeries);

            this.TimeLineSeries = this.CreateSeriesView( series.Count > 1 ? series[1] : new HistoryTable() );
            this.AdvanceSplitContainer.Renderers.Add(this.TimeLineSeries);

            this.IntrinsicSeries = this.CreateSeriesView( series.Count > 2 ? series[2] : new HistoryTable() );
            this.AdvanceSplitContainer.Renderers.Add(this.IntrinsicSeries);

            this.SimulationSeries = new List<App.CumulativeCharts.LineSeriesRenderer>();

            for (int index = 0; index < 5; index++ )
            {
                App.CumulativeCharts.LineSeriesRenderer renderer = this.CreateSeriesView( series.Count > 3 + index ? series[3 + index] : new HistoryTable() );

                this.SimulationSeries.Add(renderer);
                this.AdvanceSplitContainer.Renderers.Add(renderer);
            }

            this.OptionTraderView = new OptionsTraderAnalyzer(optionTrader);

            this.AdvanceSplitContainer.Renderers.Add(this.OptionTraderView);

            this.isInitialized = true;
        }

        #endregion

        private void OnScrollerUpdated()
        {
            // Keeps the P&L panel's rectangle equal to the main window's chart rectangle after
            // each layout change.
            this.pnlChart.SetPanelRect(this.AdvanceSplitContainer.ChartRectangle);
        }

        protected override ChartWindow AdvancedChartWindowFactory(PriceScaleRenderer2 priceScaleRenderer, ChartToolManager toolsRenderer)
        {
            return new ZoomableChartWindow(priceScaleRenderer, toolsRenderer);
        }

        protected override ChartScrollBar AdvancedChartScrollerRendererFactory(ChartView chart)
        {
            return new ChartScrollCalculator(chart);
        }

        protected override ChartScale PointsCoverterFactory(ChartSeriesBase series)
        {
            // Point conversion always uses the main window, whatever series is passed in.
            return new AnalyzerPointsCoverter(this.MainWindow);
        }

        protected override HorizontalScaleRenderer TimeRendererFactory(ChartScaleSettings settings)
        {
            // The horizontal scale draws for the main window.
            return new HorizontalScaleRenderer(settings) { TargetWindow = this.AdvanceSplitContainer };
        }

        protected override void InitWindows()
        {
            base.InitWindows();

            // Both panels are inserted at index 0, so the greeks window, inserted second, ends up
            // ahead of the probability view in the panel list.
            this.AdvanceSplitContainer.Panels.Insert(0, this.ProbabilityView = new DateRangeController(this, new DateRangeSettings()));

            GreeksInfoWindow greeksWindow = new GreeksInfoWindow(this.AdvanceSplitContainer);

            // The greeks window also serves as DataBox, which Properties, callBack and Dispose
            // use.
            this.DataBox = greeksWindow;

            this.AdvanceSplitContainer.Panels.Insert(0, greeksWindow);

            this.AdvanceSplitContainer.Renderers.Add(new ZoomSelectionTool(this));

            this.ProbabilityView.Title = "Probability";
        }


        public Font GetAxisFont()
        {
            return this.ScaleSettings.Font;
        }

        public string GetAxisText()
        {
            return this.ScaleSettings.GetAxisFormat(AxisKind.Horizontal);
        }

        #region Public methods

        public void SetSeries(List<ChartSeries> series)
        {
            // hasData is cleared first, so a null list leaves the chart reporting no data.
            this.hasData = false;

            if (series == null)
                return;

            // Needs at least eight series, read by fixed position as in the constructor. The main
            // window's range is fitted first. A new SeriesScaler then replaces the shared one, and
            // each renderer's Owner is pointed at it, because renderers keep the scaler they were
            // given until it is reassigned.
            this.SetUP(this.MainWindow, series);

            this.PriceScale.Owner = new SeriesScaler(series);

            this.ZeroLineSeries.Series = series[0];

            this.ZeroLineSeries.Owner = this.PriceScale.Owner;

            // OR-ing keeps hasData true once any series has a point.
            this.hasData |= series[0].Count > 0;

            this.TimeLineSeries.Series = series[1];

            this.TimeLineSeries.Owner = this.PriceScale.Owner;

            this.hasData |= series[1].Count > 0;

            this.IntrinsicSeries.Series = series[2];

            this.IntrinsicSeries.Owner = this.PriceScale.Owner;

            this.hasData |= series[2].Count > 0;

            for (int index = 0; index < 5; index++)
            {
                this.SimulationSeries[index].Series = series[3 + index];

                this.SimulationSeries[index].Owner = this.PriceScale.Owner;

                this.hasData |= series[3 + index].Count > 0;
            }

            this.PaintScheduler.NeedsRepaint = true;
        }

        public void SetWindowSeries(List<ChartSeries> series)
        {
            if (series == null)
                return;

            // Same range fitting as SetSeries, but against the P&L window, before the panel takes
            // the series.
            this.SetUP((ZoomableChartWindow)this.pnlChart.PnLWindow, series);

            this.pnlChart.SetSeries(series);

            this.PaintScheduler.NeedsRepaint = true;
        }

        public void UpdateRangeTexts(double?[] p)
        {
            // Returns without changes when there is no probability view or no sticks. Otherwise p
            // must have at least as many entries as there are sticks, matched by index.
            if (this.ProbabilityView == null || this.ProbabilityView.Settings == null ||
                this.ProbabilityView.Settings.Sticks == null ||
                this.ProbabilityView.Settings.Sticks.Count == 0)
                return;

            for (int index = 0; index < this.ProbabilityView.Settings.Sticks.Count; index++)
            {
                 DateRangeStick dateStick = this.ProbabilityView.Settings.Sticks[index];

                 // A null entry marks the stick as having no data and shows the localized
                 // not-enough-data text instead of a value.
                 dateStick.NoData = !p[index].HasValue;

                 if (!p[index].HasValue)
                 {
                     dateStick.AdditionalText = Localizer.Localized("OptionTraderAnalyzer.NotEnoughData");
                 }
                 else
                 {
                     // For expiration-based probability the text is numbered from 1. For example,
                     // index 0 with 0.25 gives "1: " followed by 0.25 formatted as a percent with
                     // two decimals. Other calculation types get only ": " before the percentage.
                     dateStick.AdditionalText =
                     (this.ProbabilityView.CalculationType ==
                         ProbabilityCalculationType.Expirations ?
                     (index + 1) + ": " : ": ") + p[index].Value.ToString("P2");
                 }
            }

            this.PaintScheduler.NeedsRepaint = true;
        }

        protected App.CumulativeCharts.LineSeriesRenderer CreateSeriesView(ChartSeries serie)
        {
            // Each new renderer takes the current shared scaler; renderers made before a scaler
            // change keep the old one.
            return new App.CumulativeCharts.LineSeriesRenderer(serie) { Owner = this.PriceScale.Owner };
        }

        /// <summary>
        /// Fits a window's value range to the data. The first point of each non-empty series is
        /// taken as its minimum and the last as its maximum, so column 0 is expected to ascend. For
        /// example, series spanning 1..5 and 3..9 give MinValue 1 and MaxValue 9; if every series
        /// is empty, both become 0.
        /// </summary>
        private void SetUP(ZoomableChartWindow window, List<ChartSeries> series)
        {
            double? minValue = null, maxValue = null;

            foreach (var serie in series)
            {
                if (serie.Count == 0)
                    continue;

                double min = serie.GetValue(0, 0);
                if (!minValue.HasValue || (minValue > min))
                {
                    minValue = min;
                }


                double max = serie.GetValue(serie.Count - 1, 0);
                if (!maxValue.HasValue || (maxValue < max))
                {
                    maxValue = max;
                }
            }

            window.MinValue = minValue.GetValueOrDefault();
            window.MaxValue = maxValue.GetValueOrDefault();

            // An empty view, whose two ends are equal as before any data arrives, opens to the
            // full data range.
            if (window.ViewMin == window.ViewMax)
            {
                window.ViewMin = window.MinValue;
                window.ViewMax = window.MaxValue;
            }

            // Clamps the view inside the data range. A view of 0..4 over data 1..9 becomes 1..4,
            // while a view of 10..12 becomes 10..9, which the check below resets.
            window.ViewMin = Math.Max(window.ViewMin, window.MinValue);
            window.ViewMax = Math.Min(window.ViewMax, window.MaxValue);

            // A view that does not overlap the data range falls back to the full data range.
            if (window.ViewMin > window.ViewMax)
            {
                window.ViewMin = window.MinValue;
                window.ViewMax = window.MaxValue;
            }
        }

        #endregion

        #region Override Public methods

        public override bool CheckAndSeti1(double newI1, bool allowChangeBarsToRight, ChartWindow window = null,
            ChartSeries series = null, bool allowAddNewBars = false, bool isScrolling = false)
        {
            // Converts the value distance from the view's right edge into pixels: newI1 12,
            // ViewMax 10 and a horizontal scale of 5 move the view by 10. Only newI1 is used.
            return this.AdvanceSplitContainer.MoveX((newI1 -
                this.MainWindow.ViewMax) * this.AdvanceSplitContainer.HorizontalScale);
        }

        public override void ZoomIn()
        {
            base.ZoomIn();

            // The P&L panel zooms in step with the main window.
            this.pnlChart.ZoomInChart();
        }

        public override void ZoomOut()
        {
            base.ZoomOut();

            this.pnlChart.ZoomOutChart();
        }

        public override void ZoomToRectangle(Rectangle rect, Point startPoint)
        {
            // Both views zoom to the same rectangle; startPoint is not used.
            this.AdvanceSplitContainer.ZoomToRectangle(rect);

            this.pnlChart.ZoomToRect(rect);
        }

        public void ResetAxis(AxisKind axis)
        {
            // A missing price scale passes a null provider to ResetScales.
            ValueScaler provider = this.PriceScale != null ? this.PriceScale.Owner : null;

            // All resets both the main window and the P&L panel here, and may reset them again
            // below, depending on which flags it carries.
            if (axis == AxisKind.All)
            {
                this.MainWindow.ResetScales(provider);
                this.pnlChart.ResetPanelScales();
            }

            // Without the Secondary flag, the main window is reset, and the P&L panel too unless
            // the Horizontal flag is set. With the Secondary flag, only the window under the
            // secondary scale is reset.
            if ((axis & AxisKind.Secondary) != AxisKind.Secondary)
            {
                this.MainWindow.ResetScales(provider);

                if ((axis & AxisKind.Horizontal) != AxisKind.Horizontal)
                {
                    this.pnlChart.ResetPanelScales();
                }
            }
            else
            {
                this.typeScaleRenderer.Window.ResetScales(provider);
            }
        }

        #endregion

        #region DockingWindowMouseEvents

        public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            // Outside a window-moving drag, the base handles the move alone.
            if (this.mouseOperation != MouseMode.ChartWindowsMoving)
                return base.ProcessMouseMove(e);

            // X uses start minus current while Y uses current minus start, so a drag to the right
            // gives a negative X delta. The same two deltas pan the P&L panel.
            double delta = this.mouseMovingStartLocation.X - e.X;

            this.AdvanceSplitContainer.MoveX(delta);

            double delta2 = e.Location.Y - this.mouseMovingStartLocation.Y;

            this.AdvanceSplitContainer.MoveY(delta2);

            this.pnlChart.PanBy(delta, delta2);

            // The start point advances to each new location, so every move pans only by the
            // distance since the previous one.
            this.mouseMovingStartLocation = e.Location;

            this.UpdateCursor(e);

            e.Handled = true;

            // The base still runs after the pan, with Handled already set.
            return base.ProcessMouseMove(e);
        }

        public override bool ProcessMouseDoubleClick(ChartHitMouseEventArgs e)
        {
            // Hit tests run in order: the plot or time axis resets all axes, the price scale
            // resets Horizontal and Vertical, and the secondary scale resets Secondary. A click
            // anywhere else returns false unhandled.
            if (this.AdvanceSplitContainer.ChartRectangle.Contains(e.Location) ||
                this.TimeAxisRenderer.Rectangle.Contains(e.Location))
            {
                this.ResetAxis(AxisKind.All);
                e.Handled = true; return true;
            }

            if (this.PriceScale.Rectangle.Contains(e.Location))
            {
                this.ResetAxis(AxisKind.Horizontal | AxisKind.Vertical);
                e.Handled = true; return true;
            }

            if (this.typeScaleRenderer.Rectangle.Contains(e.Location))
            {
                this.ResetAxis(AxisKind.Secondary);
                e.Handled = true; return true;
            }

            return false;
        }

        public override bool ProcessMouseWheel(System.Windows.Forms.MouseEventArgs e)
        {
            Rectangle r = this.AdvanceSplitContainer.ClientRectangle;

            if (r.Contains(e.Location))
            {
                // The wheel delta is halved, divided by the window width and negated. A delta of
                // 120 over 600 pixels gives -0.1, and that coefficient zooms both the main window
                // and the P&L panel at the cursor.
                double zoomCoefficient = -(e.Delta / 2.0) / r.Width;

                this.AdvanceSplitContainer.ZoomToCursor(zoomCoefficient, e.Location);

                this.pnlChart.ZoomAtCursor(zoomCoefficient, e.Location);

                return true;
            }

            // Wheel events outside the main window go to the base.
            return base.ProcessMouseWheel(e);
        }

        public override bool HasCorrectData
        {
            get
            {
                return this.hasData;
            }
        }

        public override void ThemeChanged()
        {
            if (this.TimeLineSeries != null)
            {
                // Theme colors are reapplied with width 1 for the time line and 2 for the
                // intrinsic line, replacing any style set earlier through callBack.
                this.TimeLineSeries.ColorStyleWidth = new LineStyle(AppContext2.Instance().AppTheme.Colors.OptionMasterAnalyzerPnLColor, ColorUsing.Fillbrush, 1);
            }

            if (this.IntrinsicSeries != null)
            {
                this.IntrinsicSeries.ColorStyleWidth = new LineStyle(AppContext2.Instance().AppTheme.Colors.OptionMasterAnalyzerIntrinsicPnLColor, ColorUsing.Fillbrush, 2);
            }

            if (this.pnlChart != null)
            {
                this.pnlChart.ThemeChanged();
            }

            this.ProbabilityView.Settings.Color = AppContext2.Instance().AppTheme.Colors.Chart_BarPatternSelectionColor;

            // The base runs last, after the analyzer's own colors are set.
            base.ThemeChanged();
        }

        protected override void Dispose(bool disposing)
        {
            // The greeks window is disposed and its reference cleared before the base disposal
            // runs.
            if (this.DataBox != null)
            {
                this.DataBox.Dispose();
                this.DataBox = null;
            }
           
            base.Dispose(disposing);
        }

        #endregion

        #region Drawing Methods

        public override void CalculateMinMax()
        {
            base.CalculateMinMax();

            // After the base recomputes the ranges, the P&L panel is refreshed to match.
            this.pnlChart.RefreshPanel();
        }

        #endregion

        #region Utils

        /// <summary>
        /// Fix string format precision if scale prices are near zero
        /// </summary>
        /// <param name="precision">number of signs after dot</param>
        /// <param name="window">window whose visible price range is checked</param>
        private void FixPrecision(ref int precision, ChartWindow window)
        {
            // Kept so the requested value can be restored when the adjusted one would reach 10 or
            // more.
            int userDefinedPrecision = precision;

            // Prices at the bottom and top edges of the window's client area.
            double zeroPrice =
                window.Converter.PointToPrice(window.ClientRectangle.Bottom);

            double topPrice = window.Converter.PointToPrice(window.ClientRectangle.Y);

            // One digit fewer than requested, but never below 0.
            int prec = precision - 1 >= 0 ? precision - 1 : 0;

            // When a nonzero edge price rounds to 0 at that digit count, precision becomes 2 plus
            // the larger magnitude of the truncated log10 of the edge prices. Example: precision
            // 2, bottom 0.004, top 10. At 1 digit 0.004 rounds to 0; its log10 of -2.39 truncates
            // to -2, magnitude 2, and 10 gives 1, so precision becomes 4. A zero edge contributes
            // the requested precision instead.
            if ((zeroPrice != 0 && Math.Round(zeroPrice, prec) == 0) ||
                (topPrice != 0 && Math.Round(topPrice, prec) == 0))
            {
                precision = Math.Max(
                    zeroPrice != 0 ? Math.Abs((int)(Math.Log10(System.Math.Abs(zeroPrice)))) : precision,
                    topPrice != 0 ? Math.Abs((int)(Math.Log10(System.Math.Abs(topPrice)))) : precision) + 2;
            }


            // Results of 10 or more fall back to the caller's value.
            precision = precision < 10 ? precision : userDefinedPrecision;
        }

        #endregion

        public System.Collections.ArrayList Properties
        {
            get
            {
                // Builds the list from this chart's four line styles, under the Appearance
                // category with indices 0 to 3, followed by the greeks window's and the trader
                // view's properties.
                System.Collections.ArrayList list = new System.Collections.ArrayList();

                string strCategory = "#0#" + Localizer.Localized("property.SeparatorGroup.Appearance");

                // Each item holds a copy of the current style with UseColor off, so editing the
                // item does not touch the renderer until callBack applies it.
                LineStyle color = this.IntrinsicSeries.ColorStyleWidth;

                PropertyItem property1 = new PropertyItem("property.Intrinsic",
                    new LineStyle(color.Color, color.ColorUsing, color.Width) { UseColor = false },
                187, "property.Options analyzer"); property1.FormattedCategory = strCategory;

                property1.Index = 0;

                list.Add(property1);

                color = this.TimeLineSeries.ColorStyleWidth;

                PropertyItem property2 = new PropertyItem("property.TimeLine",
                    new LineStyle(color.Color, color.ColorUsing, color.Width) { UseColor = false },
                187, "property.Options analyzer"); property2.FormattedCategory = strCategory;

                property2.Index = 1;

                list.Add(property2);

                color = this.ZeroLineSeries.ColorStyleWidth;

                PropertyItem property3 = new PropertyItem("property.ZeroLine",
                    new LineStyle(color.Color, color.ColorUsing, color.Width) { UseColor = false },
                187, "property.Options analyzer"); property3.FormattedCategory = strCategory;

                property3.Index = 2;

                list.Add(property3);

                color = this.UnderlierPanel.Style;

                PropertyItem property4 = new PropertyItem("property.UnderlierPrice",
                    new LineStyle(color.Color, color.ColorUsing, color.Width) { UseColor = false },
                187, "property.Options analyzer"); property4.FormattedCategory = strCategory;

                property4.Index = 3;

                list.Add(property4);

                strCategory = "#1#" + Localizer.Localized("property.SeparatorGroup.ProbabilitySimulations");

                list.AddRange(this.DataBox.Properties);
                list.AddRange(this.OptionTraderView.Properties);

                return list;
            }
        }

        public void callBack(System.Collections.ArrayList properties)
        {
            // Each style is looked up by the same key that Properties used and applied only when
            // its value is a LineStyle; a missing or differently typed entry leaves that line
            // unchanged.
            PropertyItem property = PropertyItem.Find(properties, "property.Intrinsic");

            if (property != null && property.GetValue() is LineStyle)
            {
                this.IntrinsicSeries.ColorStyleWidth = (property.GetValue() as LineStyle);
            }

            property = PropertyItem.Find(properties, "property.TimeLine");

            if (property != null && property.GetValue() is LineStyle)
            {
                this.TimeLineSeries.ColorStyleWidth = (property.GetValue() as LineStyle);
            }


            property = PropertyItem.Find(properties, "property.ZeroLine");

            if (property != null && property.GetValue() is LineStyle)
            {
                this.ZeroLineSeries.ColorStyleWidth = (property.GetValue() as LineStyle);
            }

            property = PropertyItem.Find(properties, "property.UnderlierPrice");

            if (property != null && property.GetValue() is LineStyle)
            {
                this.UnderlierPanel.Style = (property.GetValue() as LineStyle);
            }

            // The whole list is then passed to the greeks window, the P&L panel and the trader
            // view.
            this.DataBox.callBack(properties);

            this.pnlChart.callBack(properties);

            this.OptionTraderView.callBack(properties);
        }

        #region Fields

        /// <summary>
        /// The main chart window; MainWindow reads it as a ZoomableChartWindow.
        /// </summary>
        public ChartWindow AdvanceSplitContainer { get; set; }
        public GreeksInfoWindow DataBox { get; set; }
        /// <summary>
        /// Mouse location at the previous step of a window drag, updated on each move.
        /// </summary>
        protected internal Point mouseMovingStartLocation;
        public ChartScaleSettings ScaleSettings { get; set; }

        #endregion

        #region Fields

        /// <summary>
        /// Current mouse operation; only ChartWindowsMoving makes ProcessMouseMove pan the views.
        /// </summary>
        protected internal MouseMode mouseOperation;

        #endregion
    }
}
