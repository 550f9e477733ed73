/*
 * Renders a chart overlay box of label/value rows, such as bar number, date, time, OHLC, change,
 * volume and funding, for either the bar under the mouse or the latest bar. The user can drag the
 * box or dock it to the chart's top, bottom or right edge. Each Draw first fills item values from
 * the chart series through UpdateData and UpdateItemsValue, then measures labels and values and
 * places the box in UpdateClientRect, and finally paints each row with DrawItem and DrawItemValue.
 * The rows shown are the items listed under lastDataType in the static InitDrawItems table whose
 * Enabled and Visible flags are both set. The mouse handlers share bounds, Docked,
 * mouseDownLocation, onMouse, isMouseLeave and the drag state with Draw, and callBack and
 * Properties save and restore layout, colors and item visibility as property items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.cash;
using __n207e792794091da86ed3932c;
using __n96041a226a964465808f2859;
using MenuAction = global::Charting.ChartActionType;
using ContextMenuFactory = global::Charting.ChartAction;
using DataProcessor = Charting.ChartActionProcessor;
// A synthetic (several-instrument) instrument: it has no volume or ticks of its own.
using NAMB = Trading.Orders.PortfolioInstrument;

namespace Charting
{
    /// <include file='doc\TAInfoWindow.uex' path='docs/doc[@for="TAInfoWindow"]/*' />
    public partial class DataBoxWindow : ChartIndicatorBase, ChartStyles.ChildTool, IAutoscaleSource, IChartElement2
    {
        #region Fields

        /// <summary>
        /// Width of the two-column layout: both columns' label and value widths summed, minus 8.
        /// For example, 40+60+35+50 gives 177. ProcessMouseMove also uses it to place the box
        /// against the right edge.
        /// </summary>
        protected virtual int GetUndockedWidth { get { return this.firstKeyWidth + this.firstValueWidth + this.secondKeyWidth + secondValueWidth - 8; } }

        /// <summary>
        /// True for top or bottom docking, where all items sit in one horizontal row. In every
        /// other mode the items stack in up to two columns. DrawItem, DrawItemValue and
        /// UpdateClientRect all branch on this.
        /// </summary>
        private bool IsVerticalOrientation { get { return Docked == DockMode.Bottom || Docked == DockMode.Top; } }
        #endregion

        #region Properties
        /// <include file='doc\TAInfoWindow.uex' path='docs/doc[@for="TAInfoWindow.DockingVariants"]/*' />
        
        public virtual DockMode Docked { get { return docked; } set { docked = value; dockedChanged = true; } }

        /// <include file='doc\TAInfoWindow.uex' path='docs/doc[@for="TAInfoWindow.Font"]/*' />
        public virtual Font Font
        {
            set
            {
                // Setting the same font again does nothing. Otherwise the setter rebuilds the bold
                // title font, hands the font to every item so their measured widths follow it, and
                // sets the row height to the font height plus 8, so a 13-pixel font gives 21-pixel
                // rows.
                if (font == value)
                    return;
                font = value;
                titleFont?.Dispose();
                titleFont = new Font(value, FontStyle.Bold);
                foreach (InfoWindowItemType key in drawItems.Keys)
                    drawItems[key].Font = font;
                rowHeight = font.Height + 8;
            }
            get { return font; }
        }
        /// <include file='doc\TAInfoWindow.uex' path='docs/doc[@for="TAInfoWindow.BackColor"]/*' />
        public System.Drawing.Color BackColor
        {
            get { return backColor; }
            // The previous brush is disposed before its replacement is created, so the background
            // brush always matches backColor. ThemeChanged and callBack both go through this
            // setter.
            set { backColor = value; backBrush?.Dispose(); backBrush = new SolidBrush(value); }
        }

        /// <include file='doc\TAInfoWindow.uex' path='docs/doc[@for="TAInfoWindow.ValueForeColor"]/*' />
        public System.Drawing.Color ValueForeColor
        {
            get { return valueForeColor; }
            // Draw uses this brush for any item whose own ValueForeBrush is null.
            set { valueForeColor = value; valueForeBrush = new SolidBrush(value); }
        }

        /// <include file='doc\TAInfoWindow.uex' path='docs/doc[@for="TAInfoWindow.LabelForeColor"]/*' />
        public System.Drawing.Color KeyForeColor
        {
            get { return keyForeColor; }
            // The label brush is used for every item that has no KeyForeBrush of its own.
            set { keyForeColor = value; keyForeBrush?.Dispose(); keyForeBrush = new SolidBrush(value); }
        }


        /// <include file='doc\TAInfoWindow.uex' path='docs/doc[@for="TAInfoWindow.NegativeForeBrush"]/*' />
        public SolidBrush NegativeValueBrush
        {
            get { return negativeForeBrush; }
            // GetValueForeBrushByNumber returns this brush for values below zero. The brush is
            // stored exactly as given.
            set { negativeForeBrush = value; }
        }

        /// <include file='doc\TAInfoWindow.uex' path='docs/doc[@for="TAInfoWindow.PositiveForeBrush"]/*' />
        public SolidBrush PositiveValueBrush
        {
            get { return positiveForeBrush; }
            // GetValueForeBrushByNumber returns this brush for values above zero.
            set { positiveForeBrush = value; }
        }

        /// <include file='doc\TAInfoWindow.uex' path='docs/doc[@for="TAInfoWindow.Instrument"]/*' />
        public Trading.Orders.IInstrument Instrument
        {
            get { return instrument; }
            set
            {
                // Clearing sets every item back to "---" and its minimum value width, so values
                // from the previous instrument are not shown; the next Draw recomputes them.
                instrument = value;
                ClearItems();
            }
        }

        /// <include file='doc\TAInfoWindow.uex' path='docs/doc[@for="TAInfoWindow.Account"]/*' />
        public com.TalnoNor.Trading.cache.Account Account
        {
            get { return account; }
            set
            {
                // The account feeds DailyChange and Funding, so the values are cleared here just
                // as they are for a new instrument.
                account = value;
                ClearItems();
            }
        }

        /// <include file='doc\TAInfoWindow.uex' path='docs/doc[@for="TAInfoWindow.ShortName"]/*' />
        public bool ShortMode
        {
            get { return shortName; }
            // Localize rebuilds all labels, so the short or full form takes effect at once.
            set { shortName = value; Localize(); }
        }

        #endregion

        #region Constructor

        /// <include file='doc\TAInfoWindow.uex' path='docs/doc[@for="TAInfoWindow.TAInfoWindow$1"]/*' />
        public DataBoxWindow(ChartWindow window)
        {
            // The order of the following steps matters. Draw needs the item dictionary, the font
            // and rowHeight, and the theme brushes, and all of them are set up here.
            displayVariants = DisplayVariant.SeparateWindow;
            lastDataType = ItemGroup.None;
            docked = DockMode.Top;
            // Items in this set do not read the selected bar, so UpdateItemsValue keeps filling
            // them even when the bar index is out of range.
            shortenedGlobalControls = new HashSet<InfoWindowItemType>() { InfoWindowItemType.Funding, InfoWindowItemType.Countdown, InfoWindowItemType.DailyChange };
            // The Font setter below walks drawItems, so the item dictionary has to be built first.
            drawItems = InitItems();
            // Starts with the full item group. UpdateData later switches to the Cash group for
            // some series.
            lastDataType = ItemGroup.All;

            chartWindow = window;

            // Goes through the Font setter, which also sets rowHeight and every item's font.
            Font = AppHost.AppContext2.GetInstance().FontList.GetValueFont();
            sFormat = new StringFormat(StringFormatFlags.NoWrap);
            sFormat.Trimming = StringTrimming.EllipsisCharacter;

            // An item whose localization key is hidden is disabled. That removes it from drawing
            // and from the view properties.
            foreach (KeyValuePair<InfoWindowItemType, InfoWindowItem> pair in drawItems)
                pair.Value.Enabled = !Localization.Localizer.IsHidden("chart.infoWindow.Items." + pair.Key.ToString());

            // DockTo sets top docking and a starting location. UpdateClientRect still recomputes
            // the position on every draw.
            DockTo(window);

            Localize();
            // Creates the background, value, label and sign brushes from the active theme.
            ThemeChanged();
        }

        static DataBoxWindow()
        {
            // Maps each ItemGroup to its item types in display order. UpdateItemsValue and
            // GetCandidatesToDraw index this table by lastDataType, so every group used there
            // needs an entry. The None group yields an empty box.
            InitDrawItems = new Dictionary<ItemGroup, List<InfoWindowItemType>>()
            {
                { ItemGroup.All, new List<InfoWindowItemType>() { InfoWindowItemType.Bars, InfoWindowItemType.Date, InfoWindowItemType.Time, InfoWindowItemType.Open, InfoWindowItemType.High, InfoWindowItemType.Low, InfoWindowItemType.Close, InfoWindowItemType.HighLow, InfoWindowItemType.Change, InfoWindowItemType.DailyChange, InfoWindowItemType.Ticks, InfoWindowItemType.Volume, InfoWindowItemType.Funding, InfoWindowItemType.Countdown } }
                , { ItemGroup.Cash, new List<InfoWindowItemType>() { InfoWindowItemType.Ask, InfoWindowItemType.Bid, InfoWindowItemType.Bars, InfoWindowItemType.Date, InfoWindowItemType.Time } }
                , { ItemGroup.Options, new List<InfoWindowItemType>() { InfoWindowItemType.IntrinsicPnL, InfoWindowItemType.PnL, InfoWindowItemType.Delta, InfoWindowItemType.Gamma, InfoWindowItemType.Vega, InfoWindowItemType.Theta, InfoWindowItemType.Rho, InfoWindowItemType.WhatIf } }
                , { ItemGroup.Drawdown, new List<InfoWindowItemType>() { InfoWindowItemType.Date, InfoWindowItemType.Drawdown } }
                , { ItemGroup.Balance, new List<InfoWindowItemType>() { InfoWindowItemType.Date, InfoWindowItemType.PortfolioBalance } }
                , { ItemGroup.None, new List<InfoWindowItemType>() }
            };

            // The icons and cursors are static and shared by all instances. The registered handler
            // reloads them whenever the base theme changes.
            LoadIcons();
            ThemeManager.Instance.AddBaseThemeHandler(LoadIcons, true);
        }
        #endregion

        #region Methods

        /// <include file='doc\TAInfoWindow.uex' path='docs/doc[@for="TAInfoWindow.TopIndent"]/*' />
        public static int GetLowestBottomDocked(ChartWindow window)
        {
            // Returns the largest Bottom among this window's visible data boxes that are docked at
            // the top, or 0 when there are none. Hidden boxes and boxes docked elsewhere are
            // ignored.
            List<DataBoxWindow> list = window.AllRenderers.OfType<DataBoxWindow>().ToList();

            int result = 0;
            foreach (DataBoxWindow tA in list)
            {
                if (tA.Visible && tA.Docked == DockMode.Top)
                    if (tA.bounds.Bottom > result)
                        result = tA.bounds.Bottom;
            }

            return result;
        }

        /// <include file='doc\TAInfoWindow.uex' path='docs/doc[@for="TAInfoWindow.Initialize$1"]/*' />
        public void DockTo(ChartWindow window)
        {
            Docked = DockMode.Top;
            // The location is one pixel right of window.fhe and GetTopCorrection below window.fhf.
            bounds.Location = new Point(window.fhe + 1, window.fhf + GetTopCorrection());
        }

        /// <summary>
        /// To get Correction of Chart Rectangle Top
        /// </summary>
        /// <returns></returns>
        internal virtual int GetTopCorrection()
        {
            // Keeps the box below a non-empty PlateToolbar. A 24-pixel-high toolbar gives 25; no
            // toolbar, or an empty one, gives 1.
            PlateToolbar mAChart = chartWindow.FindPrimaryRenderer<PlateToolbar>();
            if (mAChart == null || mAChart.IsEmpty)
                return 1;

            return mAChart.Bounds.Height + 1;
        }

        /// <summary>
        /// To get Correction of Chart Rectangle Bottom
        /// </summary>
        /// <returns></returns>
        internal virtual int GetBottomCorrection()
        {
            // Bottom docking uses a fixed one-pixel margin, and overrides can change it.
            return 1;
        }

        /// <include file='doc\TAInfoWindow.uex' path='docs/doc[@for="TAInfoWindow.Draw$1"]/*' />
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            // Nothing is drawn for a null window, the Hidden variant or an invisible box.
            if (window == null || displayVariants == DisplayVariant.Hidden || !this.Visible)
                return;

            // Any exception while updating or drawing is swallowed, so the chart paint carries on
            // without the box.
            try
            {
                // Values are refreshed first because UpdateClientRect measures the value strings
                // to size the columns.
                UpdateData(advParams);

                List<InfoWindowItem> listToDraw = UpdateClientRect(gr, window);

                int x;
                int y;

                // In SeparateWindow mode the text starts 8 pixels right of and 7 pixels below the
                // box corner. Right docking recomputes x from the chart's right edge instead.
                if (displayVariants == DisplayVariant.SeparateWindow)
                {
                    x = bounds.X + 10 - 2;
                    y = bounds.Y;
                    y += 10 - 3;

                    if (Docked == DockMode.Right)
                    {
                        x = window.ClientRectangle.Right - bounds.Width + 10 - 3;
                    }
                }
                else
                {
                    // In cursor-attached mode nothing is drawn while the pointer is outside the
                    // chart.
                    if (isMouseLeave)
                        return;

                    // The box follows the cursor, offset 15 pixels down and right, and is marked
                    // as undocked.
                    bounds.Location = new Point(mouseDownLocation.X + 15, mouseDownLocation.Y + 15);
                    Docked = DockMode.None;


                    // If the box would cross the right edge it flips to the left of the cursor,
                    // and if it also overflows the bottom it flips above the cursor. For example,
                    // with the cursor at x 900, a width of 200 and a right edge at 1000, 915+200
                    // overflows, so x becomes 900-15-200 = 685.
                    if (mouseDownLocation.X + 15 + bounds.Width >= window.ClientRectangle.Right)
                    {
                        bounds.X = mouseDownLocation.X - 15 - bounds.Width;
                        if (mouseDownLocation.Y + 15 + bounds.Height + window.fhf > window.ClientRectangle.Bottom)
                            bounds.Y = mouseDownLocation.Y - 15 - bounds.Height;
                    }


                    // These final clamps keep the box inside the chart's bottom and right edges,
                    // even after a flip.
                    if (bounds.Bottom > window.ClientRectangle.Height + window.fhf)
                        bounds.Y = window.ClientRectangle.Height + window.fhf - bounds.Height;

                    if (bounds.Right > window.ClientRectangle.Right)
                        bounds.X = window.ClientRectangle.Right - bounds.Width;

                    x = bounds.X + 10 - 2;
                    y = bounds.Y + 10 - 3;

                }

                gr.FillRectangle(backBrush, bounds);

                // The item rectangle is a struct passed by value, so DrawItem's changes to it stay
                // local. Only x and y carry the position from one item to the next, while curY
                // keeps the top row for starting the second column.
                Rectangle item = new Rectangle(x, y, 0, rowHeight);
                int curY = bounds.Y + 10 - 3;

                foreach (InfoWindowItem drawItem in listToDraw)
                    DrawItem(gr, drawItem, ref x, ref y, item, curY);

                gr.ResetClip();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Draws one label/value pair at curX/curY and moves the cursor on for the next item.
        /// </summary>
        protected virtual void DrawItem(Graphics gr, InfoWindowItem item, ref int curX, ref int curY, Rectangle rect, int curY1)
        {
            // Holds the item's starting x. In column mode DrawItemValue returns x to this value,
            // so the next row starts under this label.
            int xCached = curX;

            rect.Y = curY;
            rect.X = curX;
            rect.Width = item.LabelWidth;
            // A label that starts past the chart's right edge is skipped entirely, and one that
            // straddles the edge is narrowed to end at it.
            if (rect.Left >= chartWindow.ClientRectangle.Right)
                return;

            if (rect.Right > chartWindow.ClientRectangle.Right)
                rect.Width = chartWindow.ClientRectangle.Right - rect.Left;

            // An item's own key brush overrides the shared label brush.
            gr.DrawString(item.Label, item.Font,
                    ((item.KeyForeBrush == null) ? keyForeBrush : item.KeyForeBrush), rect, sFormat);


            // горизонтальный отступ
            bool twoColumns = curX > bounds.X + firstKeyWidth;
            // Row mode advances by this item's own label width. Column mode advances by the widest
            // label in the item's column, so the values line up. An item counts as being in the
            // second column once curX has moved past the first column's label width.
            int twoColumnsOffset = IsVerticalOrientation ? item.LabelWidth : (twoColumns ? secondKeyWidth : firstKeyWidth);

            curX += twoColumnsOffset;

            rect.X = curX;
            rect.Width = item.ValueWidth;
            // The value gets the same right-edge skipping and narrowing as the label.
            if (rect.Left - 2 >= chartWindow.ClientRectangle.Right)
                return;

            if (rect.Right > chartWindow.ClientRectangle.Right)
                rect.Width = chartWindow.ClientRectangle.Right - rect.Left;

            DrawItemValue(gr, item, ref curX, ref curY, xCached, rect);

            // In column mode, when the next row would pass the bottom of the box, the cursor moves
            // right by the first column's width minus 10 and returns to the top row, which starts
            // the second column. UpdateClientRect sizes the box to the taller column, so with 5
            // plain items the second column starts after the third item.
            if (!IsVerticalOrientation && curY + this.rowHeight > bounds.Bottom)
            {
                curX += firstKeyWidth + firstValueWidth - 10;
                curY = curY1;
            }
        }

        protected virtual void DrawItemValue(Graphics gr, InfoWindowItem item, ref int curX, ref int curY, int xCached, Rectangle rect)
        {

            // An empty value prints as "---". An item's own value brush, such as the sign colors
            // set for Change and DailyChange, overrides the shared one.
            gr.DrawString((string.IsNullOrEmpty(item.Value) ? "---" : item.Value), this.font,
                ((item.ValueForeBrush == null) ? valueForeBrush : item.ValueForeBrush), rect, sFormat);

            // In row mode x keeps advancing past the value and y stays the same. In column mode y
            // moves down one row and x returns to the item's starting x.
            curX += item.ValueWidth;

            // вертикальный отступ
            curY += IsVerticalOrientation ? 0 : rowHeight;

            curX = IsVerticalOrientation ? curX : xCached;
        }

        /// <include file='doc\TAInfoWindow.uex' path='docs/doc[@for="TAInfoWindow.UpdateData$1"]/*' />
        protected virtual void UpdateData(object obj)
        {
            // Without a current instrument in the window, the previous values stay as they are.
            if (chartWindow.fid.CurrentInstrument == null)
                return;

            // advParams is cast to DrawParams, and only a ChartSeries2 behind its series renderer
            // produces new values.
            ChartSeries2 cashItemSeries = ((DrawParams)obj).SeriesRenderer.Series as ChartSeries2;
            if (cashItemSeries == null) return;

            // The Close label switches to Settlement when three things hold: the period is a
            // non-zero multiple of 1440, the instrument is a future or an option, and the session
            // rules allow the settlement-price function. The label is rewritten only when this
            // flag changes.
            bool isDaily = cashItemSeries.CashItem.Period != 0 && cashItemSeries.CashItem.Period % 1440 == 0 && (this.instrument.InstrType == InstrumentTypeEnum.FUTURES || this.instrument.InstrType == InstrumentTypeEnum.OPTIONS) && UserSession.Current.DCache.Rules.IsAllowed("FUNCTION_USE_SETTLEMENT_PRICE_INSTEAD_CLOSE");
            if (isCloseSettlement != isDaily)
            {
                isCloseSettlement = isDaily;
                UpdateCloseLabel();
            }

            // The next flags choose between the Cash and All item groups, using the window's
            // series kind, the instrument's default history type and the current period.
            ChartSeriesKind dataType = chartWindow.fid.hwi;
            int defaultChartType = chartWindow.fid.CurrentInstrument.DefaultChartHistoryType;
            int chartRange = chartWindow.fid.CurrentCashItem.Period;

            bool isBarCash = dataType == ChartSeriesKind.Cash || dataType == ChartSeriesKind.Undefined;
            bool isCashCandle = dataType == ChartSeriesKind.Default && (defaultChartType == 1
                                                                  || defaultChartType == 1000
                                                                  || defaultChartType == 1001);
            bool isTickData = dataType == ChartSeriesKind.Tick || (dataType == ChartSeriesKind.Default && defaultChartType == 4);
            // isCommonCondition holds for tick data, or for a period below -1 with cash or
            // cash-candle data.
            bool isCommonCondition = ((chartRange < -1) && (isBarCash || isCashCandle)) || isTickData;

            // Only a series whose period is 0 or less, that does not meet isCommonCondition and
            // that has the default ChartDataType gets the Cash group (Ask, Bid, Bars, Date, Time).
            // Every other series gets All.
            lastDataType = (cashItemSeries.CashItem.Period <= 0 && !isCommonCondition && cashItemSeries.CashItem.ChartDataType == default(ChartDataType))
                ? ItemGroup.Cash
                : ItemGroup.All;

            // By default the latest bar is shown. While the pointer is over the chart, the bar
            // under the pointer's x is used instead; that index may be out of range, and
            // UpdateItemsValue handles that case.
            int barIndex = cashItemSeries.Count - 1;

            if (!isMouseLeave)
                barIndex = (int)cashItemSeries.TimeToIndex(chartWindow.fie.PixelToTime(mouseDownLocation.X), null);

            UpdateItemsValue(barIndex, cashItemSeries);
        }

        protected virtual void UpdateCloseLabel()
        {
            // Swaps the Close row's label between the settlement text and the normal Close text.
            if (isCloseSettlement)
                drawItems[InfoWindowItemType.Close].Label = Localization2.Translate("chart.infoWindow.Items.Settlement");
            else
                drawItems[InfoWindowItemType.Close].Label = Localization2.Translate("chart.infoWindow.Items." + InfoWindowItemType.Close.ToString());
        }

        /// <summary>
        /// Picks the shared value brush for null, NaN or zero, the positive brush for values above
        /// zero and the negative brush for values below.
        /// </summary>
        private SolidBrush GetValueForeBrushByNumber(double? value)
        {
            if (value == null || double.IsNaN(value.Value) || value == 0)
                return this.valueForeBrush;
            if (value > 0)
                return this.positiveForeBrush;
            return this.negativeForeBrush;
        }

        private void UpdateItemsValue(int barIndex, ChartSeries2 cashItemSeries)
        {
            // An out-of-range index such as -1 or Count is replaced by 0 so series lookups stay
            // valid. isWrongIndex then marks the bar-based items to show "---".
            bool isWrongIndex = (barIndex >= cashItemSeries.Count || barIndex < 0);

            if (isWrongIndex)
                barIndex = 0;

            if (cashItemSeries != null && instrument != null)
            {
                // ScaleType decides how the price items are turned into text below.
                DataMode priceState = cashItemSeries.Settings.ScaleType;
                // Only items of the current group are computed. Hidden items keep their old
                // values.
                foreach (InfoWindowItemType item in InitDrawItems[lastDataType])
                {
                    if (!drawItems[item].Visible) continue;
                    // Funding, Countdown and DailyChange still update for an invalid bar. All
                    // other items show "---" with the default brush.
                    if (isWrongIndex && !shortenedGlobalControls.Contains(item))
                    {
                        drawItems[item].Value = "---";
                        drawItems[item].ValueForeBrush = null;
                        continue;
                    }

                    // text and value start fresh for each item. A price item in a scale mode not
                    // listed below gets an empty string.
                    string text = string.Empty;
                    double value = double.NaN;

                    switch (item)
                    {
                        case InfoWindowItemType.Bars:
                            // Counts bars back from the newest: with 100 bars, index 97 shows 2
                            // and the newest bar shows 0.
                            var cachedBarIndexToBack = (cashItemSeries.Count - 1 - barIndex);
                            drawItems[item].Value = cachedBarIndexToBack.ToString();
                            break;

                        case InfoWindowItemType.Date:
                            long val = cashItemSeries.GetTimeExact(barIndex, 0);
                            int? historyType = cashItemSeries.CashItem?.Period;

                            // Periods that IsTimeframeCommonChart accepts show the bar's trading
                            // day. Other periods show the bar time converted to local time.
                            if (IsTimeframeCommonChart(historyType))
                            {
                                // The bar's trading day (the same rule the series gives its bars' TradingDay).
                                var barTime = TradingDayCalculator.GetTradingDay(new DateTime(val), instrument, historyType.Value);
                                var strDateTime = barTime.ToShortDateString();
                                drawItems[item].Value = strDateTime;
                                break;
                            }

                            drawItems[item].Value = Charting.AppContext.Instance.GetSettings().ToLocalTime(new DateTime(val),
                                UserSession.Current.DCache).ToShortDateString();
                            break;

                        case InfoWindowItemType.Time:
                            // Time is left blank for the periods that show a trading day.
                            // Otherwise it is the bar time in local time.
                            if (IsTimeframeCommonChart(cashItemSeries.CashItem?.Period))
                            {
                                drawItems[item].Value = string.Empty;   
                                break;
                            }

                            drawItems[item].Value = Charting.AppContext.Instance.GetSettings().ToLocalTime(new DateTime(cashItemSeries.GetTimeExact(barIndex, 0)),
                                UserSession.Current.DCache).ToLongTimeString();
                            break;

                        case InfoWindowItemType.Open:
                        case InfoWindowItemType.Close:
                        case InfoWindowItemType.High:
                        case InfoWindowItemType.Low:
                        case InfoWindowItemType.HighLow:

                            // The series columns read here are 1 open, 2 close, 3 high and 4 low.
                            switch (item)
                            {
                                case InfoWindowItemType.Open:
                                    value = cashItemSeries.GetValue(barIndex, 1);
                                    break;
                                case InfoWindowItemType.Close:
                                    value = cashItemSeries.GetValue(barIndex, 2);
                                    break;
                                case InfoWindowItemType.High:
                                    value = cashItemSeries.GetValue(barIndex, 3);
                                    break;
                                case InfoWindowItemType.Low:
                                    value = cashItemSeries.GetValue(barIndex, 4);
                                    break;
                                case InfoWindowItemType.HighLow:
                                    double high = cashItemSeries.GetValue(barIndex, 3);
                                    double low = cashItemSeries.GetValue(barIndex, 4);
                                    // The difference is computed in decimal, so binary rounding in
                                    // the doubles does not reach the text: 1.3 - 1.1 gives 0.2
                                    // rather than 0.20000000000000018. A NaN high or low yields
                                    // NaN.
                                    value = (!double.IsNaN(high) && !double.IsNaN(low)) ? (double)((decimal)high - (decimal)low) : double.NaN;
                                    break;
                            }

                            // Prices mode uses the instrument's price format, and Profit prints
                            // two decimals followed by a percent sign. Logarithmic and Ticks map
                            // the scaled value back through their scale before formatting, and
                            // Ticks also passes the result through roundPrice.
                            switch (priceState)
                            {
                                case DataMode.Prices:
                                    text = instrument.formatPrice(value, true);
                                    break;
                                case DataMode.Profit:
                                    text = value.ToString("N2") + "%";
                                    break;
                                case DataMode.Logarithmic:
                                    text = instrument.formatPrice(cashItemSeries.Settings.LogScale.FromScale(value), true);
                                    break;
                                case DataMode.Ticks:
                                    text = instrument.formatPrice(instrument.roundPrice(cashItemSeries.Settings.InverseLogScale.FromScale(value)), true);
                                    break;
                            }
                            drawItems[item].Value = text;
                            break;

                        case InfoWindowItemType.DailyChange:
                            // DailyChange comes from the instrument's Level1 data for the account
                            // rather than from the selected bar, and it is colored by its sign.
                            var dailyChange = this.instrument.Level1.getChangePercent(account);
                            drawItems[item].ValueForeBrush = this.GetValueForeBrushByNumber(dailyChange);
                            drawItems[item].Value = this.instrument.Level1.strChangePercent(account, "F2");
                            break;

                        case InfoWindowItemType.Change:
                            {
                                // The bar's percentage change from open to close: open 50 and
                                // close 51 give (51-50)/50*100 = 2.00. In Ticks mode both prices
                                // are first mapped back through the inverse scale.
                                double open = cashItemSeries.GetValue(barIndex, 1);
                                double close = cashItemSeries.GetValue(barIndex, 2);

                                if (priceState == DataMode.Ticks)
                                {
                                    open = cashItemSeries.Settings.InverseLogScale.FromScale(open);
                                    close = cashItemSeries.Settings.InverseLogScale.FromScale(close);
                                }

                                double difValue = Math.Round((close - open) / Math.Abs(open) * 100, 2);

                                // A NaN open prints "---". The brush follows the sign of the
                                // rounded percentage.
                                drawItems[item].Value = double.IsNaN(open) ? "---" : difValue.ToString("f2");

                                drawItems[item].ValueForeBrush = GetValueForeBrushByNumber(difValue);
                                break;
                            }

                        case InfoWindowItemType.Ticks:
                        case InfoWindowItemType.Volume:

                            // Volume and Ticks show "---" for this instrument type.
                            if (this.instrument is NAMB)
                            {
                                drawItems[item].Value = "---";
                                break;
                            }

                            double? vol = null;
                            long? ticks = null;

                            // The bar index is translated through GetIndex before the cash item
                            // looks up the volume and tick count. Either value may stay null.
                            cashItemSeries.CashItem.GetVolumeAndTicks(cashItemSeries.GetIndex(barIndex, default(CompareMode)), ref vol, ref ticks);

                            if (item == InfoWindowItemType.Volume)
                            {
                                drawItems[item].Value = vol.HasValue ? AccountMetrics.GetVolumeUnit(this.instrument, vol.Value, false, global::com.TalnoNor.Trading.cache.ProductType.General) : "---";
                            }
                            else if (item == InfoWindowItemType.Ticks)
                            {
                                // A tick count of zero, or no tick count, prints "---".
                                drawItems[item].Value = (ticks.HasValue && ticks.Value > 0) ? ticks.ToString() : "---";
                            }
                            break;

                        case InfoWindowItemType.Ask:
                        {
                            // Ask is read from series column 2 and Bid from column 1. Each is
                            // formatted as a price, and NaN shows as "---".
                            double val_ask = cashItemSeries.GetValue(barIndex, 2);
                            string text_ask = (!double.IsNaN(val_ask)) ? instrument.formatPrice(val_ask, true) : "---";
                            drawItems[item].Value = text_ask;
                        }
                        break;
                        case InfoWindowItemType.Bid:
                        {
                            double val_bid = cashItemSeries.GetValue(barIndex, 1);
                            string text_bid = (!double.IsNaN(val_bid)) ? instrument.formatPrice(val_bid, true) : "---";
                            drawItems[item].Value = text_bid;
                        }
                        break;
                        case InfoWindowItemType.Funding:
                            {
                                // A NaN funding rate prints "---". Otherwise the raw number is
                                // printed with " %" appended and no further formatting.
                                double funding = FundingRates.GetFundingRate(this.account, this.instrument);
                                drawItems[item].Value = !double.IsNaN(funding) ? (funding + " %") : "---";
                            }
                            break;
                        case InfoWindowItemType.Countdown:
                            {
                                // Shows the Level1 next-settlement text, or "---" when it is null.
                                drawItems[item].Value = instrument.Level1.StrNextFundingSettlement ?? "---";
                            }
                            break;
                    }
                }
            }
            else
            {
                // With no instrument, every item is reset to "---".
                ClearItems();
            }
        }

        /// <summary>
        /// True for a non-zero period that is a multiple of 525960 or of 1440; null and 0 give
        /// false. For example, 2880 qualifies and 60 does not.
        /// </summary>
        private bool IsTimeframeCommonChart(int? period)
        {
            if (period == null) return false;

            return period != 0 && ((period % 525960 == 0) || (period % 1440 == 0));
        }

        protected virtual List<InfoWindowItem> UpdateClientRect(Graphics gr, ChartWindow window)
        {
            // Keeps only the enabled and visible items of the current group, in group order. This
            // same list is returned to Draw.
            List<InfoWindowItem> listCandidatesToDraw = new List<InfoWindowItem>();
            totalWidth = 0;

            foreach (InfoWindowItem item in GetCandidatesToDraw())
            {
                if (item.Enabled && item.Visible)
                    listCandidatesToDraw.Add(item);
            }

            // Splits the items into two columns, with the first column taking the extra item: 5
            // items give 3 and 2, and 1 item gives 1 and 0.
            int cnt = (listCandidatesToDraw.Count + 1) / 2;
            List<InfoWindowItem> firstColumnList = listCandidatesToDraw.Take(cnt).ToList();
            List<InfoWindowItem> secondColumnList = listCandidatesToDraw.Skip(cnt).ToList();

            // Column widths start at 10 and grow to fit the widest label and value. The indents
            // added to each value width are 10 on the left and 5 on the right in column mode, and
            // 5 and 0 in row mode.
            firstKeyWidth = 10;
            firstValueWidth = 10;

            int additionalOffset = IsVerticalOrientation ? 0 : 5;
            int additionalHeightOffset = IsVerticalOrientation ? 5 : 10;

            foreach (InfoWindowItem item in firstColumnList)
            {
                // Label width is the measured text plus 5, clamped to 10..300, and it is replaced
                // on every layout.
                int itemWidth = item.SetLabelWidth((int)gr.MeasureString(item.Label, item.Font).Width + 5);
                int itemHeight = item.MeasureValueWidth(Docked, additionalHeightOffset, additionalOffset);

                // SetValueWidth only grows a value width unless dockedChanged forces a reset, so
                // the box does not narrow as values change from bar to bar.
                if (itemHeight > 0)
                    itemHeight = item.SetValueWidth(itemHeight, dockedChanged);
               
                // In row mode every label and value adds to one running width.
                if (IsVerticalOrientation)
                    totalWidth += itemWidth + itemHeight;

                firstKeyWidth = Math.Max(firstKeyWidth, itemWidth);
                this.firstValueWidth = Math.Max(this.firstValueWidth, itemHeight);
            }

            secondKeyWidth = 10;
            secondValueWidth = 10;

            foreach (InfoWindowItem item in secondColumnList)
            {
                int itemWidth = item.SetLabelWidth((int)gr.MeasureString(item.Label, item.Font).Width + 5);
                int itemHeight = item.MeasureValueWidth(Docked, additionalHeightOffset, additionalOffset);

                if (itemHeight > 0)
                    itemHeight = item.SetValueWidth(itemHeight, dockedChanged);

                if (IsVerticalOrientation)
                    totalWidth += itemWidth + itemHeight;

                secondKeyWidth = Math.Max(this.secondKeyWidth, itemWidth);
                secondValueWidth = Math.Max(this.secondValueWidth, itemHeight);
            }

            Rectangle window_client_rect = window.ClientRectangle;

            // Row mode: the width is the sum of the item widths plus 10, capped at the chart width
            // minus 1. The box sits at the top below GetTopCorrection, or at the bottom above
            // GetBottomCorrection, and is one row high plus padding.
            if (IsVerticalOrientation)
            {
                totalWidth += 10;
                totalWidth = Math.Min(totalWidth, Math.Max(0, window_client_rect.Width - 1));

                if (Docked == DockMode.Top)
                    bounds.Location = new Point(window_client_rect.X + 1, GetTopCorrection());
                else
                {
                    bounds.X = window_client_rect.X + 1;
                    bounds.Y = window_client_rect.Bottom - GetBottomCorrection() - bounds.Height;
                }

                bounds.Height = this.rowHeight + 10 - 2;
            }
            else
            {
                // Column mode: the width comes from the four column widths, and the box is pushed
                // back inside the chart.
                totalWidth = GetUndockedWidth;

                if (Docked == DockMode.Right)
                    bounds.X = window_client_rect.Right - bounds.Width - 1;

                // A box that overflows the bottom moves up when the chart is tall enough.
                // Otherwise it falls back to top docking, as it also does when it is at least as
                // wide as the chart.
                if (bounds.Bottom > window_client_rect.Bottom)
                {
                    if (window_client_rect.Height >= bounds.Height)
                        bounds.Y = window_client_rect.Bottom - bounds.Height - 1;
                    else
                        Docked = DockMode.Top;
                }

                if (bounds.Width >= window_client_rect.Width)
                    Docked = DockMode.Top;

                if (bounds.X < window_client_rect.X)
                    bounds.X = window_client_rect.X;

                if (bounds.Right > window_client_rect.Right)
                    bounds.X -= bounds.Right - window_client_rect.Right;

                // fhf and fhe act as the minimum y and x for the box.
                if (bounds.Y < window.fhf)
                    bounds.Y = window.fhf;

                if (bounds.X < window.fhe)
                    bounds.X = window.fhe;

                // The height is the taller column plus 12 pixels of padding.
                bounds.Height = GetBoundsHeight(listCandidatesToDraw) + 10 + 2;
            }

            bounds.Width = this.totalWidth;
            // This layout uses up the forced width reset. listToDrawCount lets ProcessMouseMove
            // estimate the box height.
            dockedChanged = false;
            listToDrawCount = listCandidatesToDraw.Count;

            return listCandidatesToDraw;
        }

        /// <summary>
        /// Returns the group's items in table order, hidden ones included; UpdateClientRect filters
        /// them.
        /// </summary>
        protected virtual List<InfoWindowItem> GetCandidatesToDraw()
        {
            List<InfoWindowItem> result = new List<InfoWindowItem>();
            foreach (InfoWindowItemType item in InitDrawItems[lastDataType])
                result.Add(drawItems[item]);

            return result;
        }

        /// <include file='doc\TAInfoWindow.uex' path='docs/doc[@for="TAInfoWindow.ProcessMouseDown$1"]/*' />
        public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {
            // Non-left clicks, and clicks while the box is hidden or invisible, go to the base
            // handler.
            if (displayVariants == DisplayVariant.Hidden || e.Button != System.Windows.Forms.MouseButtons.Left || !Visible)
            {
                return base.ProcessMouseDown(e);
            }

            // Any left click resets the drag state. A click inside the box while the pointer is
            // over it starts a drag, records the click point as the origin for movement deltas,
            // and consumes the event.
            nm_mousePosition = DragState.Chart;

            if (onMouse && bounds.Contains(e.Location))
            {
                mouseDownLocation = e.Location;

                nm_mousePosition = DragState.Item_Minimize;

                return true;
            }

            return base.ProcessMouseDown(e);
        }

        public bool IntersectsOtherWindow(System.Drawing.Rectangle rect)
        {
            // Tests the rectangle against every other DataBoxWindow among the window's renderers.
            // ProcessMouseMove uses this to refuse moves that would overlap another box.
            foreach (ChartIndicatorBase r in chartWindow.Renderers.Where<ChartIndicatorBase>(IsOtherDataBox))
            {
                if (((DataBoxWindow)r).bounds.IntersectsWith(rect))
                    return true;
            }

            return false;
        }

        /// <include file='doc\TAInfoWindow.uex' path='docs/doc[@for="TAInfoWindow.ProcessMouseMove$1"]/*' />
        public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            if (displayVariants == DisplayVariant.Hidden || !this.Visible)
                return false;

            // Saved so that a move ending on top of another box can be undone at the end.
            Point oldBoundsLocation = bounds.Location;

            bool flag = false;

            // Runs only while dragging. The box moves by the pointer delta since the last event
            // unless that would overlap another box. The docking rules below are then checked in
            // order, and the first one that matches wins.
            if (nm_mousePosition == DragState.Item_Minimize)
            {
                var xDiff = e.Location.X - mouseDownLocation.X;
                var yDiff = e.Location.Y - mouseDownLocation.Y;

                if (!IntersectsOtherWindow(new System.Drawing.Rectangle(bounds.X + xDiff, bounds.Y + yDiff, bounds.Width, bounds.Height)))
                {
                    bounds.X += xDiff;
                    bounds.Y += yDiff;
                }

                var inverseWidth = GetUndockedWidth;
                // Estimates the undocked height as item count times row height. When that reaches
                // the chart height, dragging down from top docking switches to bottom docking, and
                // dragging up from bottom docking switches back.
                int cachedListSize = listToDrawCount * rowHeight;
                if (yDiff != 0 && Docked == DockMode.Top && yDiff > 0 && cachedListSize >= chartWindow.ClientRectangle.Height)
                {
                    Docked = DockMode.Bottom;
                }
                else if (yDiff != 0 && Docked == DockMode.Bottom && yDiff < 0 && cachedListSize >= chartWindow.ClientRectangle.Height)
                {
                    Docked = DockMode.Top;
                }
                else if (e.Location.Y < chartWindow.ClientRectangle.Y || bounds.Y < chartWindow.ClientRectangle.Y)
                {
                    // When the pointer or the box is above the chart, a right-docked box stays
                    // right and pins to the top offset. Any other box docks to the top at the
                    // chart's left edge.
                    if (Docked == DockMode.Right)
                        bounds.Y = GetTopCorrection();
                    else
                    {
                        Docked = DockMode.Top;
                        bounds.Location = new Point(chartWindow.ClientRectangle.X, GetTopCorrection());
                    }
                }
                else if (e.Location.Y > chartWindow.ClientRectangle.Bottom - rowHeight || bounds.Bottom > chartWindow.ClientRectangle.Bottom)
                {
                    // When the pointer is within one row of the chart bottom, or the box is past
                    // it, a right-docked box pins its y to the bottom. Any other box docks to the
                    // bottom at the chart's left edge.
                    if (Docked == DockMode.Right)
                        bounds.Y = (chartWindow.ClientRectangle.Bottom - GetBottomCorrection());
                    else
                    {
                        Docked = DockMode.Bottom;
                        bounds.X = chartWindow.ClientRectangle.X;
                        bounds.Y = chartWindow.ClientRectangle.Bottom - GetBottomCorrection();
                    }
                }
                else if ((Docked == DockMode.Top && bounds.Y > GetTopCorrection()) || !onMouse && ((chartWindow.ClientRectangle.Contains(e.Location) && isMouseLeave)))
                {
                    // A top-docked box dragged lower undocks at the pointer. So does a box whose
                    // pointer comes back into the chart after leaving while not over it. If that
                    // spot overlaps another box, the box moves to the top offset.
                    Docked = DockMode.None;
                    mouseDownLocation = e.Location;
                    bounds.Location = mouseDownLocation;

                    if (IntersectsOtherWindow(bounds))
                        bounds.Y = GetTopCorrection();
                }
                else if (Docked == DockMode.Bottom && yDiff < 0)
                {
                    // Dragging a bottom-docked box upward undocks it with its bottom edge near the
                    // pointer, using the estimated height.
                    Docked = DockMode.None;
                    mouseDownLocation = e.Location;
                    bounds.Location = new Point(mouseDownLocation.X, mouseDownLocation.Y - cachedListSize);
                }
                else if (Docked == DockMode.Right && xDiff < 0)
                {
                    // Dragging a right-docked box to the left undocks it.
                    Docked = DockMode.None;
                }
                else if (Docked == DockMode.Right && xDiff > 0)
                {
                    // Dragging a right-docked box to the right keeps it docked, PriceAxisWidth in
                    // from the chart's right edge.
                    bounds.X = chartWindow.ClientRectangle.Right - chartWindow.PriceAxisWidth;
                }
                else if (Docked != DockMode.None)
                {
                    // Other docked boxes keep their x at the chart's left edge.
                    bounds.X = chartWindow.ClientRectangle.X;
                }
                else
                {
                    // An undocked box is kept one pixel inside the left edge. Near the right edge
                    // it docks right, GetUndockedWidth from that edge, if the spot is free.
                    if (e.Location.X < chartWindow.ClientRectangle.X + 1 || bounds.X < chartWindow.ClientRectangle.X + 1)
                        bounds.X = chartWindow.ClientRectangle.X + 1;
                    else if (e.Location.X > chartWindow.ClientRectangle.Right - inverseWidth - 1)
                    {
                        if (!IntersectsOtherWindow(new Rectangle(chartWindow.ClientRectangle.Right - inverseWidth - 1, bounds.Y + 1, bounds.Width, bounds.Height)))
                        {
                            Docked = DockMode.Right;
                            bounds.X = chartWindow.ClientRectangle.Right - inverseWidth - 1;
                        }
                    }
                }

                // Marks the event as handled so the base handler is skipped.
                flag = true;
            }

            // Outside cursor-attached mode, a move that ends on top of another box restores the
            // old location. Otherwise the pointer becomes the origin for the next delta.
            if (displayVariants != DisplayVariant.AttachedToCursor && IntersectsOtherWindow(bounds))
            {
                bounds.Location = oldBoundsLocation;
            }
            else
                mouseDownLocation = e.Location;

            // Leaving the chart during a drag counts as a mouse leave. Otherwise the hover flag
            // tracks whether the pointer is inside the box.
            if (!chartWindow.ClientRectangle.Contains(e.Location) && nm_mousePosition == DragState.Item_Minimize)
                ProcessMouseLeave(e);
            else
            {
                this.isMouseLeave = false;
                this.onMouse = bounds.Contains(e.Location);
            }

            return flag || base.ProcessMouseMove(e);
        }

        /// <include file='doc\TAInfoWindow.uex' path='docs/doc[@for="TAInfoWindow.ProcessMouseUp$1"]/*' />
        public override bool ProcessMouseUp(ChartHitMouseEventArgs e)
        {
            if (displayVariants == DisplayVariant.Hidden || e.Button != System.Windows.Forms.MouseButtons.Left || !this.Visible)
                return base.ProcessMouseUp(e);

            // Ends any drag, and the base handler still runs.
            nm_mousePosition = DragState.Chart;
            return base.ProcessMouseUp(e);
        }

        /// <include file='doc\TAInfoWindow.uex' path='docs/doc[@for="TAInfoWindow.ProcessMouseDoubleClick$1"]/*' />
        public override bool ProcessMouseDoubleClick(ChartHitMouseEventArgs e)
        {
            // Double clicks on the box are consumed so they do not reach the chart.
            if (bounds.Contains(e.Location))
                return true;
            return base.ProcessMouseDoubleClick(e);
        }

        /// <include file='doc\TAInfoWindow.uex' path='docs/doc[@for="TAInfoWindow.ProcessMouseLeave$1"]/*' />
        public override void ProcessMouseLeave(System.EventArgs e)
        {
            // After a leave, UpdateData falls back to the latest bar and cursor-attached drawing
            // stops.
            this.isMouseLeave = true;
            this.onMouse = false;
        }

        /// <include file='doc\TAInfoWindow.uex' path='docs/doc[@for="TAInfoWindow.Localize$1"]/*' />
        public override void Localize()
        {
            // Each label key is "chart.infoWindow.Items." plus the item type name. A label is
            // translated when Localizer.IsHidden reports its key; otherwise an empty label falls
            // back to the type name.
            foreach (KeyValuePair<InfoWindowItemType, InfoWindowItem> item in drawItems)
            {
                String text = "chart.infoWindow.Items." + item.Key.ToString();

                if (Localization.Localizer.IsHidden(text))
                    item.Value.Label = Localization2.Translate(text);
                else if (string.IsNullOrEmpty(item.Value.Label))
                    item.Value.Label = item.Key.ToString();
            }

            // Reapplies the settlement label, since the loop may have replaced it.
            if (isCloseSettlement)
                UpdateCloseLabel();

            // Short mode compares each label with its translated full text. Change becomes "%" and
            // then "%:" through the final else branch, and DailyChange takes its .Short text. Bars
            // keeps its first character other than '#' plus a colon. HighLow keeps the first
            // letters on each side of the dash, so a translation of "High - Low" gives "H-L:". Any
            // other label keeps its first character, so "Open" gives "O:".
            if (shortName)
            {
                foreach (InfoWindowItem item in drawItems.Values)
                {
                    // Above short names
                    if (item.Label == Localization2.Translate("chart.infoWindow.Items.Change"))
                        item.Label = "%";

                    if (item.Label == Localization2.Translate("chart.infoWindow.Items.DailyChange"))
                        item.Label = Localization2.Translate("chart.infoWindow.Items.DailyChange.Short");
                    // Default
                    else if (item.Label == Localization2.Translate("chart.infoWindow.Items.Bars"))
                        item.Label = item.Label.First(c => c != '#').ToString() + ":";
                    else if (item.Label == Localization2.Translate("chart.infoWindow.Items.HighLow"))
                        item.Label = string.Format("{0}-{1}:", item.Label.First(c => c != '#'), item.Label.Substring(item.Label.IndexOf("-") + 1).TrimStart().First());
                    else
                        item.Label = item.Label[0].ToString() + ":";
                }
            }
        }

        public override void ThemeChanged()
        {
            // Applies the active theme's colors through the property setters, which rebuild the
            // label, value and background brushes. The sign brushes come from the table's up and
            // down colors.
            BackColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_InfoWindowBackColor;
            ValueForeColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_InfoWindowForeColor;
            KeyForeColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_InfoWindowForeColor;
            NegativeValueBrush = ChartStyles.BrushFactory.CreateSolidBrush(ThemeManager.Instance.ActiveTheme.Colors.TableValueDownForeColor);
            PositiveValueBrush = ChartStyles.BrushFactory.CreateSolidBrush(ThemeManager.Instance.ActiveTheme.Colors.TableValueUpForeColor);
        }

        public static void LoadIcons()
        {
            // Reloads the static icons and cursors from the active theme. The static constructor
            // calls this once and registers it as a base-theme handler.
            closeDefaultBitmap = ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.infowindow.16x16_icon_close.png", false);
            minimizeDefaultBitmap = ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.infowindow.16x16_icon_minimize_default.png", false);
            maximizeDefaultBitmap = ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.infowindow.16x16_icon_maximize_default.png", false);

            hoverCursor = Assets.ImageCache.yh(ThemeManager.Instance.ActiveTheme.Chart_HoverCursor, 0, 0);
            grabCursor = Assets.ImageCache.yh(ThemeManager.Instance.ActiveTheme.Chart_GrabCursor_FourWay_Path, 0, 0);
        }

        /// <include file='doc\TAInfoWindow.uex' path='docs/doc[@for="TAInfoWindow.GetContextMenu$1"]/*' />
        public override ContextMenuStrip GetContextMenu(MouseEventArgs e, AdvancedChartBase chart)
        {
            // The box offers its own menu only when the pointer is over a visible, non-hidden box.
            // The menu has properties, delete this, delete all (not in cursor-attached mode), a
            // short-mode toggle checked to match ShortMode, and an icons entry, with separators
            // between groups.
            if (onMouse && displayVariants != DisplayVariant.Hidden && this.Visible)
            {
                List<Menus.MenuItem> items = new List<Menus.MenuItem>();
                items.Add(new Menus.MenuItem(ContextMenuFactory.ezc(MenuAction.PROPERTIES, null, true)));
                items.Add(new Menus.MenuItem(ContextMenuFactory.ezc(MenuAction.DELETE_THIS, this, true)));
                items.Add(new Menus.MenuItem(ContextMenuFactory.ezc(MenuAction.SEPARATOR, null, true)));
                if (displayVariants != DisplayVariant.AttachedToCursor)
                    items.Add(new Menus.MenuItem(ContextMenuFactory.ezc(MenuAction.DELETE_ALL, this, true)));
                items.Add(new Menus.MenuItem(ContextMenuFactory.ezc(MenuAction.MDI_INFOWINDOW_SHOW_ONLY_BASIC, this, true)) { IsChecked = ShortMode });
                items.Add(new Menus.MenuItem(ContextMenuFactory.ezc(MenuAction.SEPARATOR, null, true)));
                items.Add(new Menus.MenuItem(ContextMenuFactory.ezc(MenuAction.MDI_ICONS_CLS, this, true)));

                ContextMenuStrip menu = new ContextMenuStrip();
                DataProcessor.BuildContextMenu(menu, items, (IChartHost)chart);
                return menu;
            }

            return base.GetContextMenu(e, chart);
        }

        /// <include file='doc\TAInfoWindow.uex' path='docs/doc[@for="TAInfoWindow.Dispose$1"]/*' />
        public override void Dispose()
        {
            // Drops the references to the instrument and chart window, then disposes the label,
            // value and background brushes and the title font.
            this.instrument = null;
            this.chartWindow = null;
            backBrush?.Dispose();
            valueForeBrush?.Dispose();
            keyForeBrush?.Dispose();
            titleFont?.Dispose();
            base.Dispose();
        }

        #endregion

        #region IPersistantObject Members

        public override void callBack(ArrayList properties)
        {
            // Restores saved settings by name. Each property is applied only when it is found with
            // the expected type. An exception from any of them, such as a position that is not an
            // int, skips the remaining ones.
            try
            {
                ChartStyles.PropertyItem item = ChartStyles.PropertyItem.Find(properties, "property.infoWindow_fore_back_color");
                if (item != null && item.Value is global::Charting.ColorPair)
                {
                    // The color pair sets the label color from its first color and the background
                    // from its second.
                    global::Charting.ColorPair share_color = (global::Charting.ColorPair)item.Value;
                    KeyForeColor = share_color.FirstColor;
                    BackColor = share_color.SecondColor;
                }

                object value;

                item = ChartStyles.PropertyItem.Find(properties, "property.infoWindow_value_fore_color");
                if (item != null)
                {
                    value = item.Value;
                    // Colors are stored as ARGB integers, matching the ToArgb values that the
                    // property getters write.
                    if (value is int) ValueForeColor = Color.FromArgb((int)value);
                }

                item = ChartStyles.PropertyItem.Find(properties, "property.infoWindow_negative_value_fore_color");
                if (item != null)
                {
                    value = item.Value;
                    if (value is int) NegativeValueBrush = ChartStyles.BrushFactory.CreateSolidBrush(Color.FromArgb((int)value));
                }

                item = ChartStyles.PropertyItem.Find(properties, "property.infoWindow_positive_value_fore_color");
                if (item != null)
                {
                    value = item.Value;
                    if (value is int) PositiveValueBrush = ChartStyles.BrushFactory.CreateSolidBrush(Color.FromArgb((int)value));
                }

                // Docking and position use the keys that GetBaseProperties writes.
                item = ChartStyles.PropertyItem.Find(properties, "infowindow_Docked");
                if (item != null && item.Value is int)
                    Docked = (DockMode)(int)item.Value;

                item = ChartStyles.PropertyItem.Find(properties, "infowindow_fx");
                if (item != null)
                    bounds.X = (int)item.Value;

                item = ChartStyles.PropertyItem.Find(properties, "infowindow_fy");
                if (item != null)
                    bounds.Y = (int)item.Value;

                // Item visibility keys are "Is" plus the type name plus "Visible", for example
                // IsVolumeVisible.
                foreach (KeyValuePair<InfoWindowItemType, InfoWindowItem> pair in drawItems)
                {
                    item = ChartStyles.PropertyItem.Find(properties, "Is" + pair.Key.ToString() + "Visible");
                    if (item != null && item.Value is bool)
                        pair.Value.Visible = (bool)item.Value;
                }

                item = ChartStyles.PropertyItem.Find(properties, "chart.infoWindow.displayVariants");
                if (item != null && item.Value is int)
                    displayVariants = (DisplayVariant)(int)item.Value;

                item = ChartStyles.PropertyItem.Find(properties, "chart.infoWindow.shortMode");
                // ShortMode goes through its setter, so the labels are localized again.
                if (item != null && item.Value is bool)
                    ShortMode = (bool)item.Value;
            }
            catch
            {
            }

            // Values are cleared after restoring, so text and widths are rebuilt on the next draw.
            ClearItems();
        }

        public override System.Collections.ArrayList Properties
        {
            get
            {
                // Concatenates the base, visibility, view and color properties. The "#0#", "#1#"
                // and "#2#" prefixes are put in front of the translated separator group names.
                System.Collections.ArrayList result = new System.Collections.ArrayList();
                result.AddRange(GetBaseProperties());
                result.AddRange(GetVisibilityProperties("property.Data Box", "#0#" + Localization2.Translate("property.VisibilitySeparatorGroup")));
                result.AddRange(GetViewProperties("property.Data Box", "#1#" + Localization2.Translate("property.ViewSeparatorGroup")));
                result.AddRange(GetFontColorsProperties("property.Data Box", "#2#" + Localization2.Translate("property.ColorsSeparatorGroup")));
                return result;
            }
        }

        protected ArrayList GetBaseProperties()
        {
            // Hidden properties that save the value color, the docking mode and the box position.
            return new ArrayList() {
                new ChartStyles.PropertyItem("oldColor", ValueForeColor.ToArgb(), 2, "property.hidden"),
                new ChartStyles.PropertyItem("infowindow_Docked", (int)Docked, 0, "property.hidden"),
                new ChartStyles.PropertyItem("infowindow_fx", bounds.X, 0, "property.hidden"),
                new ChartStyles.PropertyItem("infowindow_fy", bounds.Y, 0, "property.hidden"),
            };

        }

        protected virtual ArrayList GetVisibilityProperties(string group, string separatorGroup = null)
        {
            ArrayList result = new ArrayList();

            // A combo for the display variant with the choices SeparateWindow, AttachedToCursor
            // and Hidden. Its dependent names are short mode, the fore/back color pair and every
            // item's visibility property.
            ChartStyles.PropertyItem comboProp = new ChartStyles.PropertyItem("chart.infoWindow.displayVariants", (int)this.displayVariants, 185, group);
            comboProp.ParentGroup = separatorGroup;
            comboProp.SortIndex = 0;

            comboProp.ArgAsObject = new com.TalnoNor.Trading.util.Utils.ComboItem[] {
                new com.TalnoNor.Trading.util.Utils.ComboItem(Localization2.Translate("chart.infoWindow.displayVariants.SeparateWindow"), (int)DisplayVariant.SeparateWindow)
                , new com.TalnoNor.Trading.util.Utils.ComboItem(Localization2.Translate("chart.infoWindow.displayVariants.AttachedToCursor"), (int)DisplayVariant.AttachedToCursor)
                , new com.TalnoNor.Trading.util.Utils.ComboItem(Localization2.Translate("chart.infoWindow.displayVariants.Hidden"), (int)DisplayVariant.Hidden)
            };

            /// short mode for items here
            comboProp.DependentNames.AddRange(
                new string[] { "chart.infoWindow.shortMode", "property.infoWindow_fore_back_color" }
            );

            comboProp.__nc886bc6262302a859163d5fb = 0;
            comboProp.SortIndex = 0;

            foreach (KeyValuePair<InfoWindowItemType, InfoWindowItem> pair in drawItems)
                comboProp.DependentNames.Add("Is" + pair.Key.ToString() + "Visible");

            result.Add(comboProp);

            // The short-mode checkbox, sorted directly after the combo.
            ChartStyles.PropertyItem boolProp = new ChartStyles.PropertyItem("chart.infoWindow.shortMode", this.ShortMode, 4, group)
            {
                SortIndex = 1,
            };
            boolProp.CompareValue = new int[]
            {
                1
                ,2
            };

            boolProp.ParentGroup = separatorGroup;
            result.Add(boolProp);

            return result;
        }

        protected virtual ArrayList GetViewProperties(string group, string separatorGroup = null)
        {
            ArrayList result = new ArrayList();

            int num = 2;
            // One visibility checkbox per enabled item, except Ask, Bid and any item whose
            // property key the localizer hides. They are numbered from sort index 2 in dictionary
            // order and hidden in the editor while the box is Hidden.
            foreach (var item in drawItems)
            {
                var name = "Is" + item.Key.ToString() + "Visible";

                if (item.Value.Enabled
                    && item.Key != InfoWindowItemType.Ask
                    && item.Key != InfoWindowItemType.Bid
                    && !Localization.Localizer.IsHidden("property." + name))
                {
                    ChartStyles.PropertyItem boolProp = new ChartStyles.PropertyItem(name, drawItems[item.Key].Visible, 4, group);

                    // The Close checkbox takes the settlement caption while settlement mode is on.
                    if (item.Key.ToString() == InfoWindowItemType.Close.ToString() && isCloseSettlement)
                        boolProp.Caption = Localization2.Translate("property.IsSettlementVisible");

                    boolProp.SortIndex = num++;
                    boolProp.ParentGroup = separatorGroup;
                    boolProp.CompareValue = new int[]
                    {
                        1
                       ,2
                    };
                    boolProp.IsVisible = this.displayVariants != DisplayVariant.Hidden;

                    result.Add(boolProp);
                }
            }

            return result;
        }

        protected virtual ArrayList GetFontColorsProperties(string group, string separatorGroup = null)
        {
            ArrayList result = new ArrayList();

            // The label/background color pair, followed by the value, positive and negative
            // colors. Each is hidden in the editor while the box is Hidden, and callBack reads
            // them back under the same names.
            ChartStyles.PropertyItem bp = new ChartStyles.PropertyItem("property.infoWindow_fore_back_color", new global::Charting.ColorPair(KeyForeColor, BackColor), 183, group)
            {
                CompareValue = new int[]
                    {
                        1
                        ,2
                    },

                SortIndex = 1,
                Tooltip = Localization2.Translate("property.infoWindow_fore_back_color.tooltip"),
                ParentGroup = separatorGroup,
                IsVisible = displayVariants != DisplayVariant.Hidden
            };

            result.Add(bp);

            result.Add(new ChartStyles.PropertyItem(
                        "property.infoWindow_value_fore_color",
                        this.ValueForeColor.ToArgb(),
                        2,
                        group)
            {
                CompareValue = new int[]
                    {
                        1
                        ,2
                    },

                SortIndex = 4,
                ParentGroup = separatorGroup,
                IsVisible = displayVariants != DisplayVariant.Hidden
            });

            result.Add(new ChartStyles.PropertyItem(
                        "property.infoWindow_positive_value_fore_color",
                        this.PositiveValueBrush.Color.ToArgb(),
                        2,
                        group)
            {
                CompareValue = new int[]
                    {
                        1
                        ,2
                    },

                SortIndex = 5,
                ParentGroup = separatorGroup,
                IsVisible = displayVariants != DisplayVariant.Hidden
            });

            result.Add(new ChartStyles.PropertyItem(
                        "property.infoWindow_negative_value_fore_color",
                        this.NegativeValueBrush.Color.ToArgb(),
                        2,
                        group)
            {
                CompareValue = new int[]
                    {
                        1
                        ,2
                    },

                SortIndex = 6,
                ParentGroup = separatorGroup,
                IsVisible = displayVariants != DisplayVariant.Hidden
            });

            return result;
        }

        #endregion

        #region ICursorableObject Members

        internal override Cursor GetCursor(ChartHitMouseEventArgs e)
        {
            // Returns the grab cursor during a drag, the hover cursor over a separate-window box,
            // and null otherwise.
            if (this.nm_mousePosition == DragState.Item_Minimize)
                return grabCursor;

            if (onMouse && displayVariants != DisplayVariant.Hidden && displayVariants == DisplayVariant.SeparateWindow)
            {
                return hoverCursor;
            }

            return null;
        }
        #endregion

        #region ITooltipableObject Members
        internal override ChartTooltip GetTooltip(ChartHitMouseEventArgs e)
        {
            // The box shows no tooltip.
            return null;
        }
        #endregion

        protected virtual Dictionary<InfoWindowItemType, InfoWindowItem> InitItems()
        {
                // Creates one item per type, and the constructor argument sets its starting
                // visibility. Bars, Date, Time, HighLow, Change, DailyChange, Funding and
                // Countdown start hidden until saved settings, the user or SetItemVisible turn
                // them on.
                Dictionary<InfoWindowItemType, InfoWindowItem> result = new Dictionary<InfoWindowItemType, InfoWindowItem>()
            {
                { InfoWindowItemType.Bars, new InfoWindowItem(false) }
                , { InfoWindowItemType.Date, new InfoWindowItem(false) }
                , { InfoWindowItemType.Time, new InfoWindowItem(false) }
                , { InfoWindowItemType.Open, new InfoWindowItem(true) }
                , { InfoWindowItemType.High, new InfoWindowItem(true) }
                , { InfoWindowItemType.Low, new InfoWindowItem(true) }
                , { InfoWindowItemType.Close, new InfoWindowItem(true) }
                , { InfoWindowItemType.HighLow, new InfoWindowItem(false) }
                , { InfoWindowItemType.Change, new InfoWindowItem(false) }
                , { InfoWindowItemType.DailyChange, new InfoWindowItem(false) }
                , { InfoWindowItemType.Ticks, new InfoWindowItem(true) }
                , { InfoWindowItemType.Volume, new InfoWindowItem(true) }
                , { InfoWindowItemType.Ask, new InfoWindowItem(true) }
                , { InfoWindowItemType.Bid, new InfoWindowItem(true) }
                , { InfoWindowItemType.Funding, new InfoWindowItem(false) }
                , { InfoWindowItemType.Countdown, new InfoWindowItem(false) }
            };

            return result;
        }

        protected virtual void ClearItems()
        {
            foreach (InfoWindowItem item in drawItems.Values)
            {
                // Resets the text and forces the value width back to its minimum of 10.
                item.Value = "---";
                item.SetValueWidth(0, true);
            }
        }

        protected virtual int GetBoundsHeight(List<InfoWindowItem> listToDraw)
        {
            // Uses the same column split as UpdateClientRect and returns the taller column's
            // summed row heights. For example, 5 plain items at a row height of 21 give max(63,
            // 42) = 63.
            int result1 = listToDraw.Count;

            int result = (result1 + 1) / 2;

            int num = 0;
            int num2 = 0;

            for (int i = 0; i < result; i++)
            {
                num += listToDraw[i].GetRowHeight(docked, rowHeight);
            }

            for (int j = result; j < result1; j++)
            {
                num2 += listToDraw[j].GetRowHeight(docked, rowHeight);
            }

            return Math.Max(num, num2);
        }

        public void SetItemVisible(InfoWindowItemType type, bool isVisible)
        {
            // Types that are not in the dictionary are ignored.
            if (drawItems.ContainsKey(type) && drawItems[type] != null)
            {
                drawItems[type].Visible = isVisible;
            }
        }

        private bool IsOtherDataBox(ChartIndicatorBase r)
        {
            // Filter for IntersectsOtherWindow that matches other DataBoxWindow instances only.
            return r is DataBoxWindow && r != this;
        }
        #region InfoWindow classes
        protected partial class InfoWindowItem
        {
            public InfoWindowItem()
            {
                Visible = true;
                Enabled = true;
            }

            /// <summary>
            /// Enabled starts true, and Visible takes the argument.
            /// </summary>
            public InfoWindowItem(bool visible)
            {
                Visible = true;
                Enabled = true;
                Visible = visible;
            }

            /// <summary>
            /// Write-only: disposes and replaces the item's own value brush, which overrides the
            /// window's brush when drawing.
            /// </summary>
            public System.Drawing.Color ValueBrush
            {
                set
                {
                    if (ValueForeBrush != null)
                        ValueForeBrush.Dispose();

                    ValueForeBrush = new SolidBrush(value);
                }
            }

            public System.Drawing.Color KeyBrush
            {
                set
                {
                    if (KeyForeBrush != null)
                        KeyForeBrush.Dispose();

                    KeyForeBrush = new SolidBrush(value);
                }
            }

            public int LabelWidth
            {
                get { return labelWidth; }
            }

            /// <summary>
            /// Clamps to 10..300, so 4 becomes 10 and 350 becomes 300. With the default forceReset
            /// every call replaces the width; with false the width only grows.
            /// </summary>
            public int SetLabelWidth(int newLabelWidth, bool forceReset = true)
            {
                int num = Math.Max(newLabelWidth, 10);
                num = Math.Min(num, 300);

                if (labelWidth < num | forceReset)
                    labelWidth = num;

                return labelWidth;
            }

            /// <include file='doc\TAInfoWindow.uex' path='docs/doc[@for="TAInfoWindow.InfoWindowItem.ValueBoundsWidth"]/*' />
            public int ValueWidth
            {
                get { return valueWidth; }
            }

            /// <include file='doc\TAInfoWindow.uex' path='docs/doc[@for="TAInfoWindow.InfoWindowItem.MeasureValueBoundsWidth$1"]/*' />
            public virtual int MeasureValueWidth(DockMode docking, int leftIndent = 0, int rightIndent = 0)
            {
                // Measures the text as it will be drawn, using "---" for an empty value, and adds
                // both indents.
                return TextRenderer.MeasureText((string.IsNullOrEmpty(Value) ? "---" : Value), Font).Width + leftIndent + rightIndent;
            }

            /// <include file='doc\TAInfoWindow.uex' path='docs/doc[@for="TAInfoWindow.InfoWindowItem.SetValueBoundsWidth$1"]/*' />
            public virtual int SetValueWidth(int newValueWidth, bool forceReset = false)
            {
                // Uses the same 10..300 clamp, but by default the width only grows. forceReset
                // lets it shrink, for example from 120 to 80.
                int num = Math.Max(newValueWidth, 10);
                num = Math.Min(num, 300);

                if (valueWidth < num | forceReset)
                    valueWidth = num;

                return valueWidth;
            }

            /// <include file='doc\TAInfoWindow.uex' path='docs/doc[@for="TAInfoWindow.InfoWindowItem.MeasureBoundsHeight$1"]/*' />
            public virtual int GetRowHeight(DockMode docking, int rowHeight)
            {
                // A plain item is one row high in every docking mode.
                return rowHeight;
            }

        #region Fields

        /// <summary>
        /// Enabled is set from localization at construction, and Visible is the user's choice. An
        /// item is drawn only when both are true.
        /// </summary>
        public bool Enabled { get; set; }
        public SolidBrush KeyForeBrush { get; set; }
        public string Label { get; set; }
        protected internal int labelWidth;
        public string Value { get; set; }
        public SolidBrush ValueForeBrush { get; set; }
        protected internal SolidBrush valueForeground;
        protected internal int valueWidth;
        public bool Visible { get; set; }

        #endregion
    }

        protected partial class MultiLineItem : InfoWindowItem
        {
            /// <summary>
            /// Disposes the old per-line brushes and creates one brush per color. A null list
            /// leaves the brushes empty.
            /// </summary>
            public List<System.Drawing.Color> ValueColors
            {
                get { return valueColors; }
                set
                {
                    valueColors = value;

                    if (valueBrushes.Count > 0)
                    {
                        foreach (var ii in valueBrushes)
                        {
                            ii.Dispose();
                        }
                        valueBrushes.Clear();
                    }
                    if (value == null)
                        return;

                    foreach (var ii in value)
                    {
                        valueBrushes.Add(new SolidBrush(ii));
                    }
                }
            }

            public MultiLineItem()
            {
                lines = new List<string>();
                lineOffsets = new List<int>();
                lineFlags = new List<bool>();
                valueBrushes = new List<SolidBrush>();
            }

            /// <summary>
            /// With no lines it measures like a plain item. Otherwise it takes the widest line plus
            /// the indents, multiplied by the line count when docked, because docked lines sit side
            /// by side. Two docked lines of 40 and 55 pixels with indents 5 and 0 give (55+5)*2 =
            /// 120.
            /// </summary>
            public override int MeasureValueWidth(DockMode docking, int leftIndent = 0, int rightIndent = 0)
            {
                if (lines.Count == 0)
                    return base.MeasureValueWidth(docking, leftIndent, rightIndent);

                maxStrLegth = 0;
                foreach (var ii in lines)
                {
                    maxStrLegth = Math.Max(maxStrLegth, TextRenderer.MeasureText(ii, Font).Width);
                }

                int result = maxStrLegth + leftIndent + rightIndent;

                if (docking != DockMode.None)
                    result *= lines.Count;

                return result;
            }

            /// <summary>
            /// Undocked, each line takes its own row, with a minimum of one row. Docked, the item
            /// is one row high.
            /// </summary>
            public override int GetRowHeight(DockMode docking, int rowHeight)
            {
                if (docking != DockMode.None)
                    return rowHeight;

                return rowHeight * Math.Max(1, lines.Count);
            }

            /// <summary>
            /// Clamps to 10..400 and always replaces the width, so a multi-line value width can
            /// also shrink.
            /// </summary>
            public override int SetValueWidth(int newValueWidth, bool forceReset = false)
            {
                int num = Math.Max(newValueWidth, 10);
                num = Math.Min(num, 400);
                valueWidth = num;

                return valueWidth;
            }

        #region Fields

        public bool IsAvailable { get; set; }
        public bool IsVisible { get; set; }
        protected internal List<bool> lineFlags;
        protected internal List<int> lineOffsets;
        protected internal List<string> lines;
        protected internal int maxStrLegth;
        protected internal List<SolidBrush> valueBrushes;
        protected internal List<Color> valueColors;
        public string ValueText { get; set; }

        #endregion
    }
        #endregion

        #region Fields the code above uses

        protected internal com.TalnoNor.Trading.cache.Account account;
        protected internal SolidBrush backBrush;
        protected internal Color backColor;
        /// <summary>
        /// The box rectangle in chart client coordinates. Draw, UpdateClientRect and the mouse
        /// handlers all read and move it.
        /// </summary>
        protected internal Rectangle bounds;
        protected internal ChartWindow chartWindow;
        protected internal static Bitmap closeDefaultBitmap;
        protected internal DockMode docked;
        /// <summary>
        /// Set by the Docked setter and cleared by UpdateClientRect once it has forced the value
        /// widths to be measured again.
        /// </summary>
        protected internal bool dockedChanged;
        /// <summary>
        /// Widest label and value in the first column, recomputed on each layout. The second-column
        /// fields below work the same way.
        /// </summary>
        protected internal int firstKeyWidth;
        protected internal int firstValueWidth;
        protected internal Font font;
        protected internal static Cursor grabCursor;
        protected internal static Cursor hoverCursor;
        /// <summary>
        /// The static table of items by group, built once in the static constructor.
        /// </summary>
        public static Dictionary<ItemGroup, List<InfoWindowItemType>> InitDrawItems { get; set; }
        protected internal Trading.Orders.IInstrument instrument;
        protected internal bool isCloseSettlement;
        /// <summary>
        /// isMouseLeave is true after the pointer leaves the chart, and onMouse is true while the
        /// pointer is inside the box.
        /// </summary>
        protected internal bool isMouseLeave;
        protected internal SolidBrush keyForeBrush;
        protected internal Color keyForeColor;
        /// <summary>
        /// Number of items drawn in the last layout.
        /// </summary>
        protected internal int listToDrawCount;
        protected internal static Bitmap maximizeDefaultBitmap;
        protected internal static Bitmap minimizeDefaultBitmap;
        /// <summary>
        /// The last pointer position. It is the origin for drag deltas, the anchor for
        /// cursor-attached mode and the point used to look up the bar.
        /// </summary>
        protected internal Point mouseDownLocation;
        protected internal SolidBrush negativeForeBrush;
        /// <summary>
        /// Item_Minimize while a drag is in progress, Chart otherwise.
        /// </summary>
        protected internal DragState nm_mousePosition;
        protected internal bool onMouse;
        protected internal SolidBrush positiveForeBrush;
        /// <summary>
        /// Font height plus 8, set by the Font setter.
        /// </summary>
        protected internal int rowHeight;
        protected internal int secondKeyWidth;
        protected internal int secondValueWidth;
        protected internal StringFormat sFormat;
        /// <summary>
        /// Items that are still computed when the bar index is invalid.
        /// </summary>
        protected internal HashSet<InfoWindowItemType> shortenedGlobalControls;
        protected internal bool shortName;
        protected internal Font titleFont;
        /// <summary>
        /// Box width from the last layout, copied into bounds.Width.
        /// </summary>
        protected internal int totalWidth;
        protected internal SolidBrush valueForeBrush;
        protected internal Color valueForeColor;

        #endregion

        #region Fields the code above uses

        public bool ButtonVisible { get; set; }

        #endregion
    }
}
