/*
 * Draws a ruler on a chart while the right mouse button is held, then shows the price at the start
 * point and a box of bars, elapsed time, price change, ticks and profit beside the end point.
 * ProcessMouseDown sets both endpoints to the click location, and ProcessMouseMove moves the end
 * point and asks the chart to redraw. ProcessMouseUp lets a real drag consume the release and also
 * clears the measuring flag. Draw marks the tool as measuring whenever it renders. FitLocation
 * keeps both label boxes inside the window and away from a floating info window. Brushes come from
 * the theme or from the chart style callback.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using App.Drawing;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using __n207e792794091da86ed3932c;

namespace Charting
{
    internal partial class RulerTool : ChartIndicatorBase
    {
        public override void Draw(Graphics gr, ChartWindow ww, ChartWindowManager windowsContainer, object advParams = null)
        {
            DrawParams drawParams = (DrawParams)advParams;

            // An empty start point means there is no measurement: ProcessMouseLeave resets the
            // points to Empty, and a click at exactly (0,0) is also treated as none. Drawing
            // happens only while the right button is physically down, so nothing is left on screen
            // after release.
            if (czt != Point.Empty && !IsSuppressed && drawParams != null && drawParams.Instrument != null &&
                drawParams.Settings.RulerEnabled && IsRightButtonPressed)
            {
                //if we have just a big release mouse up, we don't want to display anything
                if (Math.Abs(czt.X - czu.X) > 5 || Math.Abs(czt.Y - czu.Y) > 5)
                {
                    Font font = AppHost.AppContext2.GetInstance().FontList.GetLabelFont();
                    ChartSeries2 series = drawParams.SeriesRenderer.Series as ChartSeries2;
                    // Both endpoints must lie inside the window's client area; if either is
                    // outside, nothing is drawn for this pass.
                    if (ww.ClientRectangle.Contains(czt))
                        if (ww.ClientRectangle.Contains(czu) && series != null)
                        {
                            // Draw sets the flag that IsMeasuring reports; ProcessMouseUp and
                            // ProcessMouseLeave clear it.
                            czv = true;
                            gr.SmoothingMode = SmoothingMode.AntiAlias;
                            //draw points
                            gr.FillEllipse(czq, czt.X - 3, czt.Y - 3, 6, 6);
                            gr.FillEllipse(czq, czu.X - 3, czu.Y - 3, 6, 6);
                            gr.DrawLine(czr, czt, czu);

                            // Both Y pixels are read through the window's scale object; in Percent
                            // and Logarithmic modes the switch below converts them back before
                            // rounding.
                            double startPrice = ww.fie.PriceToPixel(czt.Y);
                            double endPrice = ww.fie.PriceToPixel(czu.Y);

                            string startPriceText = string.Empty, endPriceText = string.Empty;

                            // Text is built per scale type. Price formats directly, and Percent
                            // shows the raw scale value with a % sign before converting it through
                            // LogScale. Logarithmic converts through InverseLogScale first and
                            // then formats. Any other scale type leaves both texts empty.
                            switch (series.Settings.ScaleType)
                            {
                                case DataMode.Price:
                                    startPriceText = drawParams.Instrument.formatPrice(startPrice, true);
                                    endPriceText = drawParams.Instrument.formatPrice(endPrice, true);
                                    break;
                                case DataMode.Percent:
                                    startPriceText = startPrice.ToString("N2") + "%";
                                    endPriceText = endPrice.ToString("N2") + "%";
                                    startPrice = series.Settings.LogScale.FromScale(startPrice);
                                    endPrice = series.Settings.LogScale.FromScale(endPrice);
                                    break;
                                case DataMode.Logarithmic:
                                    startPrice = series.Settings.InverseLogScale.FromScale(startPrice);
                                    endPrice = series.Settings.InverseLogScale.FromScale(endPrice);
                                    startPriceText = drawParams.Instrument.formatPrice(startPrice, true);
                                    endPriceText = drawParams.Instrument.formatPrice(endPrice, true);
                                    break;
                            }

                            // Rounding to the instrument's price step happens after conversion, so
                            // the delta, percent and profit all use on-grid prices.
                            startPrice = drawParams.Instrument.roundPrice(startPrice);
                            endPrice = drawParams.Instrument.roundPrice(endPrice);

                            DataBoxWindow infoWindow = ww.fid.ChartSession;

                            // The start label sits 5 px right of and 6 px above the start point,
                            // then is moved by FitLocation with a 15 px indent.
                            Point labelLocation = new Point(czt.X + 5, czt.Y - 6);
                            SizeF textSize = gr.MeasureString(startPriceText, font);
                            Rectangle rect = new Rectangle(labelLocation, textSize.ToSize());

                            rect.Location = FitLocation(rect, ww, infoWindow.csb, infoWindow.displayVariants == DataBoxWindow.DisplayVariant.Floating, 15);

                            gr.FillRectangle(czo, rect);
                            gr.DrawString(startPriceText, font, czp, rect.Location);

                            string barsLabel = Localization2.Translate("Chart.Ruler.Bars:");
                            string barsText = "";
                            string timeLabel = "Δ" + Localization2.Translate("Chart.Ruler.Time:");
                            string timeText = "";
                            string priceLabel = "Δ" + Localization2.Translate("Chart.Ruler.Price:");
                            string ticksLabel = Localization2.Translate("Chart.Ruler.Ticks:");
                            string ticksText = "";
                            string profitLabel = Localization2.Translate("Chart.Ruler.Profit:");
                            string profitText = "";

                            // The absolute difference is formatted first, and the tick count below
                            // is parsed back from this text. For example, "0.0025" with a PipsSize
                            // of 0.0001 gives 25 ticks.
                            string priceDiffText = drawParams.Instrument.formatPrice(Math.Abs(endPrice - startPrice), true);
                            string percentText = PriceTimeMeasure.FormatPercentChange(endPrice, startPrice);
                            string priceText = priceDiffText + " " + percentText;

                            double ticks = Convert.ToDouble(priceDiffText) / (double)drawParams.Instrument.PipsSize;

                            Trading.Orders.IInstrument symbol = drawParams.Instrument;
                            Account account = drawParams.Account;
                            // The rate from the symbol's quote currency into the account's base
                            // currency for a long position (the data cache's cross rates).
                            // With no account the cross price is 1.0; with an account but no data
                            // cache it also falls back to 1.0 through the null-conditional and
                            // null-coalescing operators.
                            decimal crossPrice = account == null ? 1.0m : (decimal)(account.FDataCache?.CrossRates.GetCrossPriceForPositionType(symbol, account.Currency, 10000, account) ?? 1.0);
                            // The profit is the second item of the risk calculation for a fixed
                            // amount of 10000 moving from startPrice to endPrice. It uses the same
                            // amount as the cross-rate lookup, and its absolute value is
                            // displayed.
                            decimal profit = (RiskCalculation.RiskCalculator.CalculatePriceRisk(new RiskCalculation.PriceRiskParams(symbol, account, 10000, 1.0m, (decimal)startPrice, crossPrice, (decimal)endPrice, null, null, ProductType.General)).Item2);

                            // With an account, the value is formatted by the account; without one,
                            // it falls back to two fixed decimals.
                            profitText = drawParams.Account != null ? drawParams.Account.formatTruncatePrice((double)Math.Abs(profit)) : Math.Abs(profit).ToString("f2");

                            // Times come from the X pixels and are mapped to series indexes, so
                            // the bar count is the index distance regardless of drag direction.
                            // TimeSpan takes the raw time difference as 100-nanosecond ticks.
                            long startTime = (long)ww.fie.PixelToTime(czt.X);
                            int startIndex = (int)series.TimeToIndex(startTime, null);
                            long endTime = (long)ww.fie.PixelToTime(czu.X);
                            int endIndex = (int)series.TimeToIndex(endTime, null);
                            TimeSpan timeSpan = new TimeSpan(Math.Abs(startTime - endTime));

                            ticksText = ticks.ToString();
                            barsText = Math.Abs(startIndex - endIndex).ToString();
                            timeText = Utils.FormatTimeSpan(timeSpan); // the default format: the non-zero days, hours, minutes, seconds

                            // Each column width is set by its longest string by character count. A
                            // tie keeps the later candidate, and "__" adds a gap before the
                            // values. For example, labels of lengths 7, 8, 6 and 5 pick the
                            // 8-character one.
                            string labelColumn = priceLabel.Length > ticksLabel.Length ? priceLabel : ticksLabel;
                            labelColumn = labelColumn.Length > timeLabel.Length ? labelColumn : timeLabel;
                            labelColumn = labelColumn.Length > barsLabel.Length ? labelColumn : barsLabel;
                            labelColumn = labelColumn + "__";
                            string valueColumn = priceText.Length > ticksText.Length ? priceText : ticksText;
                            valueColumn = valueColumn.Length > profitText.Length ? valueColumn : profitText;
                            valueColumn = valueColumn.Length > timeText.Length ? valueColumn : timeText;
                            valueColumn = valueColumn.Length > barsText.Length ? valueColumn : barsText;

                            int labelX = czu.X + 5;
                            textSize = gr.MeasureString(labelColumn, font);
                            int valueX = (int)textSize.Width + labelX;

                            // The box has five rows, or four when the profit label is hidden by
                            // localization. With a 14 px font, that is 70 px or 56 px tall.
                            int rowCount = Localization.Localizer.IsHidden("Chart.Ruler.Profit:") ? 4 : 5;

                            int boxX = labelX;
                            int boxY = czu.Y;

                            // The box width is the measured width of the combined longest label
                            // and value plus 10 px of padding.
                            rect = new Rectangle(boxX, boxY - 0,
                                (int)(textSize = gr.MeasureString(labelColumn + valueColumn, font)).Width + 10, rowCount * font.Height);

                            rect.Location = FitLocation(rect, ww, infoWindow.csb, infoWindow.displayVariants == DataBoxWindow.DisplayVariant.Floating, 15);

                            // The column positions are recomputed from the fitted location,
                            // because FitLocation may have moved the box left of the end point.
                            labelX = rect.Location.X + 5;
                            textSize = gr.MeasureString(labelColumn, font);
                            valueX = (int)textSize.Width + labelX;

                            gr.FillRectangle(czo, rect);

                            gr.DrawString(barsLabel, font, czp, labelX, rect.Location.Y + 0 );
                            gr.DrawString(timeLabel, font, czp, labelX, rect.Location.Y + 1*font.Height);
                            gr.DrawString(priceLabel, font, czp, labelX, rect.Location.Y + 2*font.Height);
                            gr.DrawString(ticksLabel, font, czp, labelX, rect.Location.Y + 3*font.Height);
                            if (!Localization.Localizer.IsHidden("Chart.Ruler.Profit:")) 
                            {
                                gr.DrawString(profitLabel, font, czp, labelX, rect.Location.Y + 4*font.Height);
                            }

                            gr.DrawString(barsText, font, czp, valueX, rect.Location.Y + 0);
                            // An empty or null time text is shown as "---" so the row is never
                            // blank.
                            gr.DrawString(string.IsNullOrEmpty(timeText) ? "---" : timeText, font, czp, valueX, rect.Location.Y + 1 * font.Height);
                            gr.DrawString(priceText, font, czp, valueX, rect.Location.Y + 2 * font.Height);
                            gr.DrawString(ticksText, font, czp, valueX, rect.Location.Y + 3 * font.Height);
                            if (!Localization.Localizer.IsHidden("Chart.Ruler.Profit:"))
                            {
                                gr.DrawString(profitText, font, czp, valueX, rect.Location.Y + 4 * font.Height);
                            }
                        }
                }
            }
        }

        /// <summary>
        /// Returns a new location for rect; the caller's rectangle is a copy and is not changed.
        /// The steps run in order: step off the info window, flip above if past the bottom, flip
        /// left if past the right, then pin to the info window's right edge if at or past the left.
        /// Info-window moves apply only when considerInfowindowrect is true. For example, with
        /// X=700, width 120 and window right 800, Right is 820, so X becomes 580, and then 559 when
        /// the info window floats and ident is 15.
        /// </summary>
        Point FitLocation(Rectangle rect, ChartWindow window, Rectangle InfowindowRect, bool considerInfowindowrect, int ident)
        {
            //Don't move into infoWindowRect
            if (InfowindowRect.IntersectsWith(rect) & considerInfowindowrect)
                rect.Location = new Point(rect.Location.X - ident + 5 - rect.Width, rect.Location.Y + ident);

            //Draw bottom
            if (rect.Bottom >= window.ClientRectangle.Bottom)
            {
                // Flipping up by the box height puts its bottom edge at the original top.
                rect.Location = new Point(rect.Location.X, rect.Location.Y - rect.Height);
                if (considerInfowindowrect) rect.Location = new Point(rect.Location.X, rect.Location.Y - ident * 2);
                //Don't move into infoWindowRect
                if (InfowindowRect.IntersectsWith(rect) & considerInfowindowrect)
                    rect.Location = new Point(rect.Location.X - InfowindowRect.Height - ident * 2, rect.Location.Y + ident);
            }
            //Draw right
            if (rect.Right >= window.ClientRectangle.Right)
            {
                // Flipping left by the box width puts its right edge at the original left.
                rect.Location = new Point(rect.Location.X - rect.Width, rect.Location.Y);
                if (considerInfowindowrect) rect.Location = new Point(rect.Location.X - ident - 6, rect.Location.Y);
                //Don't move into infoWindowRect
                if (InfowindowRect.IntersectsWith(rect) & considerInfowindowrect)
                    rect.Location = new Point(rect.Location.X - InfowindowRect.Height - ident, rect.Location.Y + ident);
            }

            //Draw left
            if (rect.Left <= window.ClientRectangle.Left)
            {
                //set position under infowindow
                rect.X = InfowindowRect.Right + ident;
            }
            // The left check comes last, so it overrides any earlier shift that pushed the box
            // past the left edge.
            return rect.Location;
        }

        /// <summary>
        /// When set, mouse handlers stop starting or extending a measurement, and Draw renders
        /// nothing.
        /// </summary>
        public bool IsSuppressed
        {
            get
            {
                return czs;
            }

            set
            {
                czs = value;
            }
        }

        /// <summary>
        /// This reads the live mouse state rather than an event, so it stays correct even if a
        /// mouse-up event is missed.
        /// </summary>
        bool IsRightButtonPressed
        {
            get
            {
                return Control.MouseButtons == MouseButtons.Right;
            }
        }

        /// <summary>
        /// Returning false leaves the right click available to other handlers, such as a context
        /// menu. Both points start equal, so the 5 px threshold elsewhere begins from zero.
        /// </summary>
        public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Right && !IsSuppressed)
                { czt = czu = e.Location; return false; }

            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Marking the event and calling the base lets the chart repaint while the end point
        /// follows the cursor.
        /// </summary>
        public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            try
            {
                if (IsRightButtonPressed && !IsSuppressed)
                {
                    czu = e.Location;
                    // The same flag is set on a consumed mouse-up.
                    e.fat = true;
                    return base.ProcessMouseMove(e);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
            return false;
        }

        public override bool ProcessMouseUp(ChartHitMouseEventArgs e)
        {
            try
            {
                // A drag longer than 5 px on either axis consumes the release, so a normal
                // right-click action does not also run. Smaller moves, or a suppressed tool, fall
                // through to the base handler.
                if (e.Button == MouseButtons.Right)
                    if (Math.Abs(czt.X - czu.X) > 5 || Math.Abs(czt.Y - czu.Y) > 5)
                    {
                        //if we have just a big release mouse up, we don't want to display anything
                        if (!IsSuppressed)
                        { e.fat = true; return true; }
                    }
                return base.ProcessMouseUp(e);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
            finally
            {
                // The finally block clears measuring on every release, including early returns and
                // exceptions.
                czv = false;
            }
            return false;
        }

        public override void ProcessMouseLeave(EventArgs e)
        {
            // Resetting to Empty makes Draw's first check fail until the next right-button press.
            czt = czu = Point.Empty;
            czv = false;
        }

        public bool IsMeasuring
        {
            get
            {
                return czv;
            }
        }

        public override void callBack(ArrayList v)
        {
            base.callBack(v);
            // The style property gives a color pair: the first color becomes the text brush, and
            // the second becomes the label background.
            ChartStyles.PropertyItem property = ChartStyles.PropertyItem.Find(v,
                "property.infoWindow_fore_back_color");
            if (property != null && property.Value is global::Charting.ColorPair)
            {
                global::Charting.ColorPair colors = (global::Charting.ColorPair)property.Value;
                czp = new SolidBrush(colors.FirstColor);
                SolidBrush backBrush = new SolidBrush(colors.SecondColor);
                // The endpoint brush and line pen follow the new background only when its color
                // differs from the current one. That comparison must happen before czo is
                // replaced.
                if (backBrush.Color != czo.Color)
                {
                    czq = backBrush;
                    czr = new Pen(backBrush);
                }
                czo = backBrush;
            }
        }

        public override void ThemeChanged()
        {
            // After these assignments, czo is the fore-color brush, czp the back-color brush, and
            // czq and czr are the theme's default tool brush and pen.
            czp = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Chart_InfoWindowBackColor);
            czq = czo = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Chart_InfoWindowForeColor);
            czq = ThemeManager.Instance.ActiveTheme.Brushes.ChartToolsDefaultBrush;
            czr = ThemeManager.Instance.ActiveTheme.Brushes.ChartToolsDefaultPen;
        }

        #region Fields

        /// <summary>
        /// Background fill for both label boxes.
        /// </summary>
        protected internal SolidBrush czo;
        /// <summary>
        /// Text brush for labels and values.
        /// </summary>
        protected internal SolidBrush czp;
        /// <summary>
        /// Fill for the two endpoint dots.
        /// </summary>
        protected internal SolidBrush czq;
        /// <summary>
        /// Pen for the line between the endpoints.
        /// </summary>
        protected internal Pen czr;
        /// <summary>
        /// Backing flag for IsSuppressed.
        /// </summary>
        protected internal bool czs;
        /// <summary>
        /// Start point, set on right mouse down.
        /// </summary>
        protected internal Point czt;
        /// <summary>
        /// End point, updated on mouse move.
        /// </summary>
        protected internal Point czu;
        /// <summary>
        /// Set while Draw renders a measurement and read through IsMeasuring.
        /// </summary>
        protected internal bool czv;

        #endregion
    }
}
