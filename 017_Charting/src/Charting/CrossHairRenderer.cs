/*
 * Draws the chart's cursor cross-hair: a horizontal line across the hovered window, a vertical
 * line through every window, a price plate on the price axis (plus a left-edge plate for a
 * selected overlay) and a time plate on the time scale. Draw is the entry point. It runs a chain
 * of early exits, refreshes window-sized cached line bitmaps through UpdateCacheBitmaps, then
 * calls the Draw helpers in a fixed order. The pens and bitmaps are shared state: setters and
 * ThemeChanged update the pens and reset cachedClientRect to Empty, so the next Draw rebuilds the
 * bitmaps. ProcessMouseMove records the mouse point that Draw tests against the title and legend
 * areas.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using App.CumulativeCharts;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;
using Instruments;
// The shared text layouts of the chart's plates.
using GraphicsHelpers = Rendering;

namespace Charting
{
    public class CrossHairRenderer : ChartIndicatorBase
    {
        #region private fields
        /// <summary>
        /// Client rectangle the window-sized bitmaps were last built for. Setting it to
        /// Rectangle.Empty makes UpdateCacheBitmaps rebuild them on the next Draw.
        /// </summary>
        private Rectangle cachedClientRect;
        private Bitmap cachedHorizontalLineDash;
        private Bitmap cachedTimeLineDash;
        private Bitmap cachedVerticalLineDash;
        /// <summary>
        /// Drawn with horizontalLinePen and HorizontalLineWidth pixels wide, so the horizontal
        /// settings shape this vertical strip.
        /// </summary>
        private Bitmap cachedVerticalLine;
        /// <summary>
        /// Drawn with verticalLinePen and VerticalLineWidth pixels tall; DrawHorizontalLine blits
        /// it at the cursor row.
        /// </summary>
        private Bitmap cachedHorizontalLine;
        private Pen horizontalCursorPenLine;
        private Pen timeCursorPenLine;
        private Pen verticalLinePen;
        private Pen horizontalLinePen;
        private Pen cursorPen;
        private Pen crossPen;
        private Pen verticalCursorPenLine;
        private SolidBrush priceFontBrush;
        private SolidBrush timeFontBrush;
        private SolidBrush priceBackBrush;
        private Color timePlateBackColor;
        private int verticalLineStyle;
        private int horizontalLineStyle;
        private int verticalLineWidth;
        private int horizontalLineWidth;
        private Color verticalLineColor;
        private Color horizontalLineColor;
        private bool _drawHorizontalLine;
        private bool _drawVerticalLine;
        protected ChartControl parentChart;
        /// <summary>
        /// Last mouse location from ProcessMouseMove. Draw checks it against the window title area
        /// and the selected overlay's legend.
        /// </summary>
        private Point _clientMousePoint;
        /// <summary>
        /// When set, this replaces FormatPrice for the main price plate. It also counts as a price
        /// source in Draw when there is no instrument.
        /// </summary>
        public Func<double, string> priceFormatter;

        /// <summary>
        /// Selects what CreateCacheBitmaps rebuilds: All rebuilds the window-sized set, and
        /// Vertical rebuilds only the vertical cursor line.
        /// </summary>
        private enum CacheBitmapType
        {
            All = 0,
            Vertical = 1
        }
        #endregion

        #region Default constructor
        public CrossHairRenderer(ChartControl chart)
        {
            cachedClientRect = Rectangle.Empty;
            horizontalCursorPenLine = Pens.Blue;
            timeCursorPenLine = Pens.Blue;
            verticalLinePen = new Pen(Color.Empty);
            horizontalLinePen = new Pen(Color.Empty);
            cursorPen = new Pen(Color.Empty);
            crossPen = new Pen(Color.Empty);
            verticalCursorPenLine = Pens.Blue;
            priceFontBrush = new SolidBrush(Color.White);
            timeFontBrush = new SolidBrush(Color.White);
            priceBackBrush = new SolidBrush(Color.Empty);
            verticalLineColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_TrackCursorPriceColor;
            horizontalLineColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_TrackCursorTimeColor;
            _drawHorizontalLine = true;
            _drawVerticalLine = true;
            _clientMousePoint = Point.Empty;
            parentChart = chart;
            // ThemeChanged runs before InitLineStyles, so the style and width setters rebuild the
            // pens with the theme colours already in place; the colours assigned above are
            // overwritten by it.
            ThemeChanged();
            InitLineStyles();
        }

        private void InitLineStyles()
        {
            // The cursor and cross pens get style 0. Both lines then start at style 4 and width 1,
            // and each setter refreshes its pen.
            Utils.ApplyLineStyle(cursorPen, 0);
            Utils.ApplyLineStyle(crossPen, 0);
            VerticalLineStyle = 4;
            HorizontalLineStyle = 4;
            VerticalLineWidth = 1;
            HorizontalLineWidth = 1;
        }
        #endregion

        #region public properties

        public int VerticalLineStyle
        {
            get { return verticalLineStyle; }
            set
            {
                verticalLineStyle = value;
                UpdateVerticalPen();
                // Clearing the cached rectangle makes the next Draw redraw the bitmaps with the
                // updated pen.
                cachedClientRect = Rectangle.Empty;
            }
        }

        public int HorizontalLineStyle
        {
            get { return horizontalLineStyle; }
            set
            {
                horizontalLineStyle = value;
                UpdateHorizontalPen();
                cachedClientRect = Rectangle.Empty;
            }
        }

        public Color VerticalLineColor
        {
            get { return verticalLineColor; }
            set
            {
                verticalLineColor = value;
                UpdateVerticalPen();
                cachedClientRect = Rectangle.Empty;
            }
        }

        public int VerticalLineWidth
        {
            get { return verticalLineWidth; }
            set
            {
                verticalLineWidth = value;
                // The cache is cleared so the next draw rebuilds cachedHorizontalLine at the new
                // width.
                UpdateVerticalPen();
                cachedClientRect = Rectangle.Empty;
            }
        }

        public int HorizontalLineWidth
        {
            get { return horizontalLineWidth; }
            set
            {
                horizontalLineWidth = value;
                // There is no cache reset here: cachedVerticalLine, the only bitmap using this
                // width, is recreated on every DrawVerticalLines call anyway.
                UpdateHorizontalPen();
            }
        }

        public Color HorizontalLineColor
        {
            get { return horizontalLineColor; }
            set
            {
                horizontalLineColor = value;
                UpdateHorizontalPen();
                cachedClientRect = Rectangle.Empty;
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Copies colour, width and dash style into horizontalLinePen, which draws the vertical
        /// cursor strip. crossPen takes the same colour, so whichever of the two Update methods ran
        /// last decides crossPen's colour.
        /// </summary>
        private void UpdateHorizontalPen()
        {
            horizontalLinePen.Color = horizontalLineColor;
            crossPen.Color = horizontalLineColor;
            horizontalLinePen.Width = (float)HorizontalLineWidth;
            Utils.ApplyLineStyle(horizontalLinePen, horizontalLineStyle);
        }

        private void UpdateVerticalPen()
        {
            verticalLinePen.Color = verticalLineColor;
            crossPen.Color = verticalLineColor;
            verticalLinePen.Width = (float)VerticalLineWidth;
            Utils.ApplyLineStyle(verticalLinePen, verticalLineStyle);
        }

        /// <summary>
        /// True while the chart has an active drawing that is not a TradeMarker; Draw returns early
        /// in that case.
        /// </summary>
        private bool IsDrawingInProgress(AdvancedChartControl chart)
        {
            return chart != null && chart.DrawingTool != null && chart.DrawingTool.ActiveDrawing != null && !(chart.DrawingTool.ActiveDrawing is TradeMarker);
        }

        [DebuggerStepThrough]
        private void CreateCacheBitmaps(Rectangle clientR, CacheBitmapType cacheBitmapType)
        {
            int width = clientR.Width;
            int height = clientR.Height;

            try
            {
                if (horizontalCursorPenLine != null && width > 50)
                {
                    if (cacheBitmapType == CacheBitmapType.All)
                    {
                        cachedHorizontalLineDash?.Dispose();
                        cachedHorizontalLineDash = new Bitmap(clientR.Width, 1);
                        Graphics g = Graphics.FromImage(cachedHorizontalLineDash);
                        g.DrawLine(horizontalCursorPenLine, 0, 0, 2 * width, 1);
                        g.Dispose();

                        cachedTimeLineDash?.Dispose();
                        cachedTimeLineDash = new Bitmap(clientR.Width, 1);
                        Graphics g2 = Graphics.FromImage(cachedTimeLineDash);
                        g2.DrawLine(timeCursorPenLine, 0, 0, 2 * width, 1);
                        g2.Dispose();

                        cachedVerticalLineDash?.Dispose();
                        cachedVerticalLineDash = new Bitmap(1, height);
                        Graphics g3 = Graphics.FromImage(cachedVerticalLineDash);
                        g3.DrawLine(verticalCursorPenLine, 0, 0, 0, height - 13);
                        g3.Dispose();

                        cachedHorizontalLine?.Dispose();
                        // The bitmap height is VerticalLineWidth, so a width of 3 gives a strip 3
                        // pixels tall, while the pen draws from row 0.
                        cachedHorizontalLine = new Bitmap(clientR.Width, VerticalLineWidth);
                        Graphics g4 = Graphics.FromImage(cachedHorizontalLine);
                        g4.DrawLine(verticalLinePen, 0, 0, 2 * width, 1);
                        g4.Dispose();
                    }
                    else if (cacheBitmapType == CacheBitmapType.Vertical)
                    {
                        cachedVerticalLine?.Dispose();
                        // Sized to the current window's height, so each window in
                        // DrawVerticalLines gets a line of exactly its own height.
                        cachedVerticalLine = new Bitmap(HorizontalLineWidth, height);
                        Graphics g = Graphics.FromImage(cachedVerticalLine);
                        g.DrawLine(horizontalLinePen, 0, 0, 0, height);
                        g.Dispose();
                    }
                }
            }
            catch (InvalidOperationException) { }
        }

        /// <summary>
        /// Picks the text for a Y value by scale mode. Price windows and sub-windows use the series
        /// ScaleType, and any other window formats Y as a plain price. For example, in
        /// StockPriceChange mode 1.234 gives "1.23%". A null series or an unhandled mode returns an
        /// empty string.
        /// </summary>
        private static string FormatPrice(ChartWindow window, DrawParams drawParams, Trading.Orders.IInstrument instrument, double HoverWindowYValue, ChartSeries2 cashItemSeries)
        {
            string formattedValue = string.Empty;

            if (cashItemSeries != null)
            {
                DataMode priceRepresentation = window.IsPriceWindow || window is SubWindow ? cashItemSeries.Settings.ScaleType : DataMode.StockPrice;
                switch (priceRepresentation)
                {
                    case DataMode.StockPrice:
                        {
                            // Snaps the value to the instrument's point size before formatting it.
                            double roundedPrice = Convert.ToDouble(instrument.RoundPriceToNearestPointSize(HoverWindowYValue));
                            formattedValue = instrument.formatPrice(roundedPrice, true);
                        } break;
                    case DataMode.StockPriceChange:
                        formattedValue = HoverWindowYValue.ToString("N2") + "%";
                        break;
                    case DataMode.StockPriceIncrement:
                        // In Increment mode Y is on the series log scale, so FromScale converts it
                        // back to a price before rounding.
                        formattedValue = instrument.formatPrice(instrument.roundPrice(cashItemSeries.Settings.LogScale.FromScale(HoverWindowYValue)), true);
                        break;
                }
            }

            return formattedValue;
        }
        #endregion

        #region public methods

        /// <summary>
        /// The order of steps matters. The horizontal line and price plates come first, then the
        /// vertical lines, and the time plate last. Hovering a range tool or a cumulative date
        /// range returns after the vertical lines, which skips only the time plate.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            DrawParams drawParams = advParams as DrawParams;
            if (drawParams == null)
                return;

            AdvancedChartControl chart = drawParams.Chart;
            double hoverX = drawParams.HoverXValue;
            // With no window but the mouse over the time scale, the last window is used and the
            // hover time is recomputed from the mouse X. This lets the vertical line and time
            // plate still follow the cursor there.
            if (window == null && chart.WindowManager.TimeScale.Bounds.Contains(chart.MouseLocation))
            {
                window = chart.WindowManager.Windows[chart.WindowManager.Windows.Count - 1];
                hoverX = (double)window.Scaler.PixelToTime(chart.MouseLocation.X);
            }

            if (window == null || !Visible)
                return;

            bool hasPriceSource = drawParams.Instrument != null || priceFormatter != null;
            // hoverX is in ticks. A value of 0 or less, or of DateTime.MaxValue.Ticks or more, is
            // not a usable time, so nothing is drawn.
            if (!chart.HasCorrectData || !hasPriceSource || hoverX <= 0d || hoverX >= DateTime.MaxValue.Ticks)
                return;
            // Outside the chart the cross-hair is drawn only when global cursor tracking is on (the
            // charts' synchronised cursor: another chart hands this one its hover time) and there
            // is a valid hover time.
            if (!(chart.IsMouseInside || Utils.syncCrossHair && drawParams.HoverXValue > 0d) || IsDrawingInProgress(chart))
                return;

            // The cross-hair is hidden while the navigator is dragging in zoom mode and while the
            // mouse is over the magnifier.
            if (chart.Navigator.IsDragging && chart.Navigator.IsZooming)
                return;
            if (chart.Magnifier != null && chart.Magnifier.HitTest(drawParams.MouseLocation))
                return;

            Trading.Orders.IInstrument instrument = drawParams.Instrument;
            Rectangle clientRect = window.ClientRectangle;
            // Rebuilds the cached bitmaps only if this window's client rectangle differs from the
            // last one.
            UpdateCacheBitmaps(clientRect);

            if (drawParams.MouseLocation != Point.Empty)
            {
                DrawHorizontalLine(gr, clientRect, drawParams.MouseLocation.Y);

                // In the main window with an empty plate toolbar, the title area height becomes
                // the top margin in DrawPriceLabel, so no price plate is drawn inside that band.
                int windowExtraHeightDelta = 0;
                if (window == chart.MainWindow)
                {
                    PlateToolbar toolbar = window.FindPrimaryRenderer<PlateToolbar>();
                    windowExtraHeightDelta = toolbar != null && toolbar.IsEmpty ? window.TitleArea.Bounds.Height : 0;
                }

                string formattedValue = priceFormatter != null ? priceFormatter(drawParams.HoverYValue) : FormatPrice(window, drawParams, instrument, drawParams.HoverYValue, (ChartSeries2)drawParams.SeriesRenderer.Series);

                // The plate sits just right of the client area, on the price axis, centred on the
                // cursor row. With font height 14 and mouse Y 200, its top is 200 - 7 - 1 = 192,
                // and it is plateFont.Height + 2 tall.
                Rectangle lastPriceRect = new Rectangle(clientRect.Right,
                         drawParams.MouseLocation.Y - parentChart.priceScaleRendererSettings.font.Height / 2 - 1,
                         window.PriceAxisWidth - 2,
                         parentChart.priceScaleRendererSettings.plateFont.Height + 2);

                bool overOrders;
                // The mouse counts as over orders only between the order renderer's top and
                // bottom, and there the main price plate is left out.
                if (chart.OrderRenderer != null && chart.OrderRenderer.Visible && chart.MouseLocation.Y >= chart.OrderRenderer.Rectangle.Top)
                    overOrders = chart.MouseLocation.Y <= chart.OrderRenderer.Rectangle.Bottom;
                else
                    overOrders = false;

                // The plate is also left out while the mouse is in the title area. A null
                // TitleArea yields null, which is not true, so the plate is drawn.
                if (!overOrders && window.TitleArea?.Bounds.Contains(_clientMousePoint) != true)
                    DrawPriceLabel(gr, clientRect, lastPriceRect, windowExtraHeightDelta, formattedValue);

                // A selected overlay gets its own plate at x = 0, on the window's left edge,
                // unless the mouse is over its legend.
                if (chart.SelectedOverlay != null && chart.SelectedOverlay.LegendArea != null && !chart.SelectedOverlay.LegendArea.Bounds.Contains(_clientMousePoint))
                {
                    string overlayValue = FormatPrice(chart.SelectedOverlay.Window, drawParams, chart.SelectedOverlay.Symbol, chart.SelectedOverlay.Window.Scaler.PriceToPixel(chart.MouseLocation.Y), (ChartSeries2)chart.SelectedOverlay.Series.Series);
                    Rectangle overlayPriceRect = new Rectangle(0,
                         drawParams.MouseLocation.Y - parentChart.priceScaleRendererSettings.font.Height / 2 - 1,
                         window.PriceAxisWidth - 2,
                         parentChart.priceScaleRendererSettings.plateFont.Height + 2);
                    DrawPriceLabel(gr, clientRect, overlayPriceRect, windowExtraHeightDelta, overlayValue);
                }

                DrawVerticalLines(gr, windowsContainer, clientRect, drawParams.MouseLocation.X);

                if (chart.PeriodRangeTool.Renderer.IsHovered || chart.CompareRangeTool.Renderer.IsHovered || chart.RangeToolbar.Renderer.IsHovered)
                    return;

                foreach (ChartIndicatorBase renderer in chart.MainWindow.AllRenderers.Where(x => x is CumulativeDateRange))
                {
                    if (((CumulativeDateRange)renderer).IsHovered)
                        return;
                }

                if (window != null)
                {
                    // TimeToBar returns a double, and the int cast drops any fraction before the
                    // bar's exact time is looked up.
                    double barIndex = window.Scaler.TimeToBar((decimal)(long)hoverX);
                    // The ticks from GetTimeExact are taken as UTC.
                    DateTime dtm = new DateTime(chart.CurrentSeries.GetTimeExact((int)barIndex, 0), DateTimeKind.Utc);
                    // Year 1 means no time was found for the bar, and "-" is shown instead.
                    // The bar's time as the chart captions a bar for its period (client time zone).
                    string timeFormated = dtm.Year > 1 ? Charting3.PeriodHelper.FormatDateByPeriod(dtm, chart.CurrentTimeFrame.Period, Charting.AppContext.Instance.GetSession(), UserSession.Current.DCache) : "-";

                    DrawTimeLabel(gr, clientRect, drawParams.MouseLocation.X, timeFormated);
                }
            }
        }

        /// <summary>
        /// Draws only when the plate's top is below clientRect.Y + topDelta and its bottom is above
        /// the client bottom, so a plate cut off at either edge is skipped. For a non-default
        /// language the text rectangle moves up one pixel before the centred text is drawn.
        /// </summary>
        protected void DrawPriceLabel(Graphics gr, Rectangle clientRect, Rectangle lastPriceRect, int topDelta, string formattedValue)
        {
            if (lastPriceRect.Y > clientRect.Y + topDelta && lastPriceRect.Bottom < clientRect.Bottom)
            {
                gr.FillRectangle(priceBackBrush, lastPriceRect);
                if (!Localization.Localizer.IsDefaultLanguage())
                    lastPriceRect.Y -= 1;

                gr.DrawString(formattedValue, parentChart.priceScaleRendererSettings.plateFont, priceFontBrush, lastPriceRect, GraphicsHelpers.StringFormats.Centered);
            }
        }

        /// <summary>
        /// The plate width is the measured text width plus 5, centred on x. For example, text 60
        /// wide at x = 300 gives a 65-wide plate starting at 300 - 32 = 268. Inflate(0, -1) trims
        /// one pixel from the top and bottom within the time scale.
        /// </summary>
        protected void DrawTimeLabel(Graphics gr, Rectangle clientRect, int x, string timeFormated)
        {
            Rectangle timeScaleRect = parentChart.TimeScaleRect;
            SizeF r = gr.MeasureString(timeFormated, parentChart.timeScaleRendererSettings.font);
            r.Width += 5f;

            Rectangle timePlateRect = new Rectangle(x - (int)(r.Width / 2f), timeScaleRect.Top, (int)r.Width, timeScaleRect.Height);
            timePlateRect.Inflate(0, -1);

            // The plate is drawn only if it fits strictly inside the client rectangle
            // horizontally, so near either edge the time plate disappears rather than being
            // clipped.
            if (timePlateRect.Left > clientRect.Left && timePlateRect.Right < clientRect.Right)
            {
                // draws the bounding rectangle
                AppHost.AppContext2.DrawRoundedRectangle(gr, timePlateRect, 2, "", timePlateBackColor, timePlateBackColor, Color.Empty, null, false, null, null, false, false);
                if (!Localization.Localizer.IsDefaultLanguage())
                    timePlateRect.Y -= 1;

                gr.DrawString(timeFormated, parentChart.timeScaleRendererSettings.font, timeFontBrush, timePlateRect, GraphicsHelpers.StringFormats.Centered);
            }
        }

        /// <summary>
        /// Draws the line at x through every window with positive height, rebuilding
        /// cachedVerticalLine per window to match its height. This runs only when vertical lines
        /// are on and x lies strictly inside the hovered window's client rectangle.
        /// </summary>
        protected void DrawVerticalLines(Graphics gr, ChartWindowManager windowsContainer, Rectangle clientRect, int x)
        {
            if (_drawVerticalLine && x > clientRect.Left && x < clientRect.Right)
            {
                for (int i = 0; i < windowsContainer.Windows.Count; i++)
                {
                    Rectangle accessableClientRectangle = windowsContainer.Windows[i].ClientRectangle;
                    if (accessableClientRectangle.Height > 0)
                    {
                        CreateCacheBitmaps(accessableClientRectangle, CacheBitmapType.Vertical);
                        gr.DrawImageUnscaled(cachedVerticalLine, x, accessableClientRectangle.Y);
                    }
                }
            }
        }

        /// <summary>
        /// Blits the cached strip at row y from the client's left edge, only when y is strictly
        /// inside the client rectangle and horizontal lines are on.
        /// </summary>
        protected void DrawHorizontalLine(Graphics gr, Rectangle clientRect, int y)
        {
            if (y > clientRect.Y && y < clientRect.Bottom && _drawHorizontalLine)
                gr.DrawImageUnscaled(cachedHorizontalLine, clientRect.X, y);
        }

        /// <summary>
        /// Skips zero-height rectangles and unchanged ones, so a steady window costs no redraw of
        /// the bitmaps.
        /// </summary>
        protected void UpdateCacheBitmaps(Rectangle clientRect)
        {
            if (cachedClientRect != clientRect && clientRect.Height > 0)
            {
                CreateCacheBitmaps(clientRect, CacheBitmapType.All);
                cachedClientRect = clientRect;
            }
        }

        /// <summary>
        /// A middle click calls TrackCursorInvert on the parent chart, and the event still goes on
        /// to the base handler.
        /// </summary>
        public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Middle)
            {
                parentChart.TrackCursorInvert();
            }
            return base.ProcessMouseDown(e);
        }

        public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            _clientMousePoint = e.Location;
            return base.ProcessMouseMove(e);
        }

        /// <summary>
        /// Drops the formatter delegate and the chart reference before base disposal.
        /// </summary>
        public override void Dispose()
        {
            priceFormatter = null;
            parentChart = null;
            base.Dispose();
        }

        /// <summary>
        /// Exposes one line-style item built from the vertical settings, with its check box showing
        /// the horizontal-line flag. It also exposes the font colour as an ARGB int; callBack reads
        /// both items back.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList properties = base.Properties;
                string group = "#-2#" + Localization2.Translate("property.SeparatorGroup.CrossHair");

                ChartStyles.LineStyle lineStyle = new ChartStyles.LineStyle(VerticalLineColor, VerticalLineStyle, VerticalLineWidth);
                lineStyle.ShowCheckBox = true;
                lineStyle.visible = _drawHorizontalLine;

                ChartStyles.PropertyItem item = new ChartStyles.PropertyItem("property.trackShowCrossHair", lineStyle, 187, "property.appearance");
                item.Group = group;
                item.SortIndex = 0;
                properties.Add(item);

                item = new ChartStyles.PropertyItem("property.crossHairFontColor", timeFontBrush.Color.ToArgb(), 2, "property.appearance");
                item.Group = group;
                item.SortIndex = 1;
                properties.Add(item);

                return properties;
            }
        }

        /// <summary>
        /// One line style drives both directions. Any earlier separate vertical and horizontal
        /// colour, style, width and visibility therefore end up equal. Each assignment goes through
        /// the setters, which refresh the pens and clear the bitmap cache.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            ChartStyles.PropertyItem item = ChartStyles.PropertyItem.Find(properties, "property.trackShowCrossHair");
            if (item != null && item.Value is ChartStyles.LineStyle)
            {
                VerticalLineColor = HorizontalLineColor = ((ChartStyles.LineStyle)item.Value).lineColor;
                VerticalLineStyle = HorizontalLineStyle = ((ChartStyles.LineStyle)item.Value).dashStyle;
                VerticalLineWidth = HorizontalLineWidth = ((ChartStyles.LineStyle)item.Value).width;
                _drawHorizontalLine = _drawVerticalLine = ((ChartStyles.LineStyle)item.Value).visible;
            }

            item = ChartStyles.PropertyItem.Find(properties, "property.crossHairFontColor");
            if (item != null)
            {
                // The colour arrives as the ARGB int that Properties stored. It goes into new
                // brushes for both the price and time plates.
                Color fontColor = Color.FromArgb((int)item.Value);
                timeFontBrush = new SolidBrush(fontColor);
                priceFontBrush = new SolidBrush(fontColor);
            }
        }

        /// <summary>
        /// Re-reads the theme colours through the colour setters so the pens follow, and takes the
        /// plate brushes from ChartStyles.BrushCache. It then clears cachedClientRect so the
        /// bitmaps are redrawn in the new colours.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            ThemeColors colors = ThemeManager.Instance.ActiveTheme.Colors;
            VerticalLineColor = colors.Chart_TrackCursorPriceColor;
            HorizontalLineColor = colors.Chart_TrackCursorTimeColor;
            priceFontBrush = ChartStyles.BrushCache.GetBrush(colors.Chart_TrackCursorPriceFontColor);
            timeFontBrush = ChartStyles.BrushCache.GetBrush(colors.Chart_TrackCursorTimeFontColor);
            priceBackBrush = ChartStyles.BrushCache.GetBrush(colors.Chart_PriceScalePlateBackgroundColor);
            timePlateBackColor = colors.Chart_TimeScalePlateBackgroundColor;
            cachedClientRect = Rectangle.Empty;
        }
        #endregion

        #region Fields

        public bool TrackHorizontal { get; set; }
        public bool TrackVertical { get; set; }

        #endregion

        #region Fields the code above uses

        public bool IsLocked { get; set; }
        /// <summary>
        /// This is the same flag DrawHorizontalLine checks, and callBack also overwrites it.
        /// </summary>
        public bool ShowHorizontal { get => _drawHorizontalLine; set => _drawHorizontalLine = value; }

        #endregion

        #region Fields the code above uses

        /// <summary>
        /// This is the same flag DrawVerticalLines checks, and callBack sets it together with the
        /// horizontal one.
        /// </summary>
        public bool ShowVertical { get => _drawVerticalLine; set => _drawVerticalLine = value; }

        #endregion
    }
}
