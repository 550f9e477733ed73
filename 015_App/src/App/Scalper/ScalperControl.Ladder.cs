/*
 * Renders the scalper's info panel and hover price labels, builds the price ladder from the order
 * book, keeps bounded quote and trade histories, and sends modified orders. BuildLadder calls
 * CollectLevels once per book side, then walks the price scale tick by tick, emitting ask rows
 * from the top, empty rows across the spread, then bid rows, and carries size changes over from
 * the previous ladder. OnTimerTick rebuilds the ladder only while ladderDirty is set and decays
 * the change counters on every tick. OnQuote1 and OnQuote3 append to lock-guarded histories, using
 * the bestBid and bestAsk that BuildLadder last stored. SubmitModifiedOrder picks an order type
 * and time-in-force code and sends a replacement order through the order's data cache.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;

namespace App.Scalper
{
    public partial class ScalperControl : Control, ILocalizable, IQuoteListener, IThemeable, Localization.ISettingsConsumer
    {
        /// <summary>
        /// Paints the info panel: background, a highlight behind the selected quantity preset,
        /// three preset values with their labels, optional stop-loss and take-profit cells, and
        /// then grid borders over every cell. The cell rectangles are fields, so each temporary
        /// change to them below is undone before the method returns.
        /// </summary>
        private void DrawDepthBars(Graphics gr)
        {
            // When the panel is hidden, nothing is painted and the cell fields are left as they
            // are.
            if (this.infoPanelHidden)
            {
                return;
            }
            gr.FillRectangle(this.infoBackBrush, this.infoBounds);
            Brush labelBrush = this.labelBrush;
            Brush valueBrush = this.valueBrush;
            // Passed as the second brush to every DrawText call in this method.
            Brush brush = null;
            Brush marketDepth_Scalper_Info_SLTPBackGroundBrush = AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Scalper_Info_SLTPBackGroundBrush;
            // Only indexes 0, 1 and 2 get a highlight; any other value leaves all three quantity
            // cells unhighlighted.
            if (this.selectedQuantityIndex == 0)
            {
                gr.FillRectangle(marketDepth_Scalper_Info_SLTPBackGroundBrush, this.quantityCell1);
            }
            else if (this.selectedQuantityIndex == 1)
            {
                gr.FillRectangle(marketDepth_Scalper_Info_SLTPBackGroundBrush, this.quantityCell2);
            }
            else if (this.selectedQuantityIndex == 2)
            {
                gr.FillRectangle(marketDepth_Scalper_Info_SLTPBackGroundBrush, this.quantityCell3);
            }
            // Every cell moves down one pixel while text is drawn. The matching decrements further
            // down restore them before the borders are drawn. If the two blocks are not kept in
            // step, the shared rectangles drift by a pixel on every paint.
            this.quantityCell1.Y++;
            this.quantityCell2.Y++;
            this.quantityCell3.Y++;
            this.infoCell4.Y++;
            this.infoCell5.Y++;
            this.infoCell6.Y++;
            this.infoCell7.Y++;
            this.stopLossCell.Y++;
            this.takeProfitCell.Y++;
            // The multiplier passed to each preset's Format is 1 when the user shows quantities in
            // lots, otherwise the instrument's LotSize. For example, with lots off and LotSize
            // 100, Format receives 100.
            int num = AppContext2.AppContext.CurrentUser().GetPreferences().ShowQuantityInLots() ? 1 : this.instrumentData.LotSize;
            AppContext2.ThemeManager.DrawText(this.quantityPresets[0].Format(num), this.infoFont, gr, valueBrush, brush, this.quantityCell1, Utils.CenteredFormat, AppContext2.TextAlignment.Middle);
            // The value is centred across the full cell. The cell is then narrowed by 3 pixels on
            // each side so the right-aligned label sits 3 pixels inside the edge, and Inflate(3,
            // 0) restores the original width.
            this.quantityCell1.Inflate(-3, 0);
            AppContext2.ThemeManager.DrawText(this.quantityLabel1, this.infoFont, gr, labelBrush, brush, this.quantityCell1, Utils.FarFormat, AppContext2.TextAlignment.Middle);
            this.quantityCell1.Inflate(3, 0);
            AppContext2.ThemeManager.DrawText(this.quantityPresets[1].Format(num), this.infoFont, gr, valueBrush, brush, this.quantityCell2, Utils.CenteredFormat, AppContext2.TextAlignment.Middle);
            this.quantityCell2.Inflate(-3, 0);
            AppContext2.ThemeManager.DrawText(this.quantityLabel2, this.infoFont, gr, labelBrush, brush, this.quantityCell2, Utils.FarFormat, AppContext2.TextAlignment.Middle);
            this.quantityCell2.Inflate(3, 0);
            AppContext2.ThemeManager.DrawText(this.quantityPresets[2].Format(num), this.infoFont, gr, valueBrush, brush, this.quantityCell3, Utils.CenteredFormat, AppContext2.TextAlignment.Middle);
            this.quantityCell3.Inflate(-3, 0);
            AppContext2.ThemeManager.DrawText(this.quantityLabel3, this.infoFont, gr, labelBrush, brush, this.quantityCell3, Utils.FarFormat, AppContext2.TextAlignment.Middle);
            this.quantityCell3.Inflate(3, 0);
            // Stop-loss and take-profit cells are drawn only when bracket info is enabled. Each
            // side also has its own visibility flag.
            if (this.showBracketInfo)
            {
                if (this.showStopLoss)
                {
                    // The stop-loss cell gets the highlight background only when IsBidEnabled is
                    // true, and the take-profit cell only when IsAskEnabled is true. The label is
                    // drawn in either case.
                    if (this.IsBidEnabled)
                    {
                        gr.FillRectangle(AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Scalper_Info_SLTPBackGroundBrush, this.stopLossCell);
                    }
                    this.stopLossCell.Inflate(-3, 0);
                    AppContext2.ThemeManager.DrawText(this.stopLossLabel, this.infoFont, gr, labelBrush, brush, this.stopLossCell, Utils.FarFormat, AppContext2.TextAlignment.Middle);
                    this.stopLossCell.Inflate(3, 0);
                }
                if (this.showTakeProfit)
                {
                    if (this.IsAskEnabled)
                    {
                        gr.FillRectangle(AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Scalper_Info_SLTPBackGroundBrush, this.takeProfitCell);
                    }
                    this.takeProfitCell.Inflate(-3, 0);
                    AppContext2.ThemeManager.DrawText(this.takeProfitLabel, this.infoFont, gr, labelBrush, brush, this.takeProfitCell, Utils.FarFormat, AppContext2.TextAlignment.Middle);
                    this.takeProfitCell.Inflate(3, 0);
                }
                // The offsets are drawn after both labels, centred in the same cells. Each double
                // offset is converted to decimal for formatOffset.
                if (this.showStopLoss)
                {
                    AppContext2.ThemeManager.DrawText(this.CurrentInstrument.formatOffset((decimal)this.stopLossOffset, true, false), this.infoFont, gr, valueBrush, brush, this.stopLossCell, Utils.CenteredFormat, AppContext2.TextAlignment.Middle);
                }
                if (this.showTakeProfit)
                {
                    AppContext2.ThemeManager.DrawText(this.CurrentInstrument.formatOffset((decimal)this.takeProfitOffset, true, false), this.infoFont, gr, valueBrush, brush, this.takeProfitCell, Utils.CenteredFormat, AppContext2.TextAlignment.Middle);
                }
            }
            // Undoes the one-pixel shift so the borders, and the next paint, use the unshifted
            // rectangles.
            this.quantityCell1.Y--;
            this.quantityCell2.Y--;
            this.quantityCell3.Y--;
            this.infoCell4.Y--;
            this.infoCell5.Y--;
            this.infoCell6.Y--;
            this.infoCell7.Y--;
            this.stopLossCell.Y--;
            this.takeProfitCell.Y--;
            // Borders are drawn last so they sit over the backgrounds and text.
            gr.DrawRectangle(this.gridPen, this.quantityCell1);
            gr.DrawRectangle(this.gridPen, this.quantityCell2);
            gr.DrawRectangle(this.gridPen, this.quantityCell3);
            gr.DrawRectangle(this.gridPen, this.infoCell4);
            gr.DrawRectangle(this.gridPen, this.infoCell5);
            gr.DrawRectangle(this.gridPen, this.infoCell6);
            gr.DrawRectangle(this.gridPen, this.infoCell7);
            gr.DrawRectangle(this.gridPen, this.stopLossCell);
            gr.DrawRectangle(this.gridPen, this.takeProfitCell);
        }

        /// <summary>
        /// Draws buy and sell hints next to the cursor only when cursor labels are on, trading is
        /// active and something is under the mouse. Hovering the bid or ask column shows modify
        /// texts in modify mode and place texts otherwise. Any other hit kind draws nothing. The
        /// variable block holds the buy text and message holds the sell text.
        /// </summary>
        private void DrawCursorLabels(Graphics gr)
        {
            if (this.showCursorLabels && this.IsTradingActive && this.hoverHit != null)
            {
                Point p = new Point(this.hoverHit.X, this.hoverHit.Y);
                string block = string.Empty;
                string message = string.Empty;
                bool overPriceColumn = this.hoverHit.Kind == HitTestKind.BidColumn || this.hoverHit.Kind == HitTestKind.AskColumn;
                if (this.modifyMode && overPriceColumn)
                {
                    // In the alternate layout, the alternative modify texts are used.
                    block = (Utils.IsAlternateLayout ? this.modifyBuyTextAlt : this.modifyBuyText);
                    message = (Utils.IsAlternateLayout ? this.modifySellTextAlt : this.modifySellText);
                }
                else if (overPriceColumn)
                {
                    block = this.placeBuyText;
                    message = this.placeSellText;
                }
                else
                {
                    return;
                }
                ScalperControl.DrawPriceLabels(gr, block, message, p);
            }
        }

        /// <summary>
        /// Draws the sell label below and to the right of the cursor, and the buy label below it
        /// ending at the cursor's X, so the two sit on either side of the pointer. Each label is
        /// its measured text width plus 10 wide and 16 high, and a null or empty text is skipped.
        /// Example: mouse at (200,100), sell text 40 wide and buy text 30 wide give sell
        /// (210,115,50,16) and buy (160,115,40,16).
        /// </summary>
        public static void DrawPriceLabels(Graphics gr, string buyText, string sellText, Point mouseLocation)
        {
            if (!string.IsNullOrEmpty(sellText))
            {
                Rectangle buttonBounds = Rectangle.Empty;
                buttonBounds.Location = new Point(mouseLocation.X + 10, mouseLocation.Y + 15);
                buttonBounds.Width = (int)gr.MeasureString(sellText, ScalperControl.labelFont).Width + 10;
                buttonBounds.Height = 16;
                // The button body is filled with the side's brush and outlined in black, with 7
                // passed as the corner argument, and the text is then centred in white.
                AppContext2.ThemeManager.DrawAdvancedStyleButton(gr, ScalperControl.sellLabelBrush, Pens.Black, buttonBounds, null, AdvancedButtonGroupLocation.None, true, 7);
                gr.DrawString(sellText, ScalperControl.labelFont, Brushes.White, buttonBounds, Utils.CenteredFormat);
            }
            if (!string.IsNullOrEmpty(buyText))
            {
                Rectangle buttonBounds2 = Rectangle.Empty;
                buttonBounds2.Width = (int)gr.MeasureString(buyText, ScalperControl.labelFont).Width + 10;
                buttonBounds2.Height = 16;
                buttonBounds2.Location = new Point(mouseLocation.X - buttonBounds2.Width, mouseLocation.Y + 15);
                AppContext2.ThemeManager.DrawAdvancedStyleButton(gr, ScalperControl.buyLabelBrush, Pens.Black, buttonBounds2, null, AdvancedButtonGroupLocation.None, true, 7);
                gr.DrawString(buyText, ScalperControl.labelFont, Brushes.White, buttonBounds2, Utils.CenteredFormat);
            }
        }

        /// <summary>
        /// Returns the Level1 bid rounded to the instrument's point size. It returns 0.0 when there
        /// is no last quote or when the bid is -1 or NaN, so callers receive 0.0 for "no price".
        /// BuildLadder uses this as the fallback for bestBid.
        /// </summary>
        public static double GetBidPrice(Calendar.Instrument2 instrument, Account acc)
        {
            double result = 0.0;
            if (instrument.LastQuote != null)
            {
                double bid = instrument.Level1.getBid(acc);
                if (bid != -1.0 && !double.IsNaN(bid))
                {
                    result = (double)instrument.RoundPriceToNearestPointSize(bid);
                }
            }
            return result;
        }

        /// <summary>
        /// Mirrors GetBidPrice for the ask side, with the same 0.0 result when there is no quote or
        /// the ask is -1 or NaN.
        /// </summary>
        public static double GetAskPrice(Calendar.Instrument2 instrument, Account acc)
        {
            double result = 0.0;
            if (instrument.LastQuote != null)
            {
                double ask = instrument.Level1.getAsk(acc);
                if (ask != -1.0 && !double.IsNaN(ask))
                {
                    result = (double)instrument.RoundPriceToNearestPointSize(ask);
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the ladder rows ordered from highest to lowest price: ask rows, then spread rows,
        /// then bid rows. It returns an empty list when the scale interval is zero or there is no
        /// order book. It writes the whole-book size totals to the two ref parameters and, as a
        /// side effect, replaces bestBid and bestAsk.
        /// </summary>
        private List<PriceLevel> BuildLadder(ref double bidFullSum, ref double askFullSum, List<PriceLevel> previousItems)
        {
            List<PriceLevel> list = new List<PriceLevel>();
            if (this.priceScale.Interval == 0.0)
            {
                return list;
            }
            Calendar.MarketPairQuote book = Calendar.ProductLookup.GetOrderBook(this.instrumentData, this.CurrentAccount);
            if (book == null)
            {
                return list;
            }
            CoreTypes.OrderedCollection bids = book.Bids;
            CoreTypes.OrderedCollection asks = book.Offers;
            // num3 is the top price of the scale and num4 is the lowest price that fits in the
            // ladder height, rounded down to the interval. Together they bound the visible window.
            double num3 = this.priceScale.GetTopPrice();
            double num4 = this.priceScale.RoundPriceToIntervalLesser(this.ladderBounds.Height);
            // Per-side accumulators filled by CollectLevels: num5/num6 hold the largest size,
            // num7/num8 the smallest, num9/num10 the in-range sum, num11/num12 the whole-book sum,
            // and num13/num14 the size lying beyond the window where cumulative depth starts. All
            // start at zero because CollectLevels only adds to them.
            double num5 = 0.0;
            double num6 = 0.0;
            double num7 = 0.0;
            double num8 = 0.0;
            double num9 = 0.0;
            double num10 = 0.0;
            if (this.bestBid == this.bestAsk)
            {
                this.bestAsk = (double)this.instrumentData.CalculatePrice(this.bestAsk, 1M, true);
            }
            double num11 = 0.0;
            double num12 = 0.0;
            double num13 = 0.0;
            double num14 = 0.0;
            // Bids pass -1 as maxBidPrice. Asks pass the bestBid left by the previous build, which
            // reaches the price consolidation.
            List<PriceLevel> list2 = this.CollectLevels(bids, num3, num4, true, ref num5, ref num9, ref num11, ref num7, ref num13, -1.0);
            List<PriceLevel> list3 = this.CollectLevels(asks, num3, num4, false, ref num6, ref num10, ref num12, ref num8, ref num14, this.bestBid);
            // bestBid becomes the rounded price of the first collected bid level. With no visible
            // bid levels, it falls back to the Level1 bid, which may be 0.0. bestAsk is set the
            // same way below.
            if (list2.Count > 0)
            {
                this.bestBid = (double)this.CurrentInstrument.RoundPriceToNearestPointSize(list2[0].Price);
            }
            else
            {
                this.bestBid = ScalperControl.GetBidPrice(this.CurrentInstrument, this.CurrentAccount);
            }
            if (list3.Count > 0)
            {
                this.bestAsk = (double)this.CurrentInstrument.RoundPriceToNearestPointSize(list3[0].Price);
            }
            else
            {
                this.bestAsk = ScalperControl.GetAskPrice(this.CurrentInstrument, this.CurrentAccount);
            }
            bidFullSum = num11;
            askFullSum = num12;
            // num15 normalises the size bars. It is the larger of the two sides' biggest sizes,
            // unless a fixed bounds mode with a nonzero FixedMaxSize sets it to FixedMaxSize times
            // LotSize. For example, FixedMaxSize 5 and LotSize 100 give 500, so a level of size
            // 750 has a ratio of 1.5, clamped to 1.
            double num15 = Math.Max(num5, num6);
            if ((this.settings.SizeBoundsMode == BoundsMode.Fixed || this.settings.SizeBoundsMode == BoundsMode.FixedShared) && this.settings.FixedMaxSize != 0.0)
            {
                num15 = this.settings.FixedMaxSize * (double)this.instrumentData.LotSize;
            }
            List<PriceLevel> list4 = new List<PriceLevel>();
            // Cumulative sizes are divided by the larger in-range sum. If both sums are zero,
            // double division gives NaN or infinity rather than throwing.
            double num16 = Math.Max(num9, num10);
            double bid = this.instrumentData.Level1.getBid(this.account);
            double ask = this.instrumentData.Level1.getAsk(this.account);
            int j = 0;
            int count = list3.Count;
            double num17 = num14;
            // The ask walk starts at the Level1 ask, or one up-step above the bid when the ask is
            // 0. It never starts below the window's bottom price.
            double num18 = Math.Max((ask == 0.0) ? (bid + this.priceScale.GetPointsize(bid, Calendar.PriceStep.Up)) : ask, num4);
            // Skips collected ask levels priced below the start, so j points at the first level
            // that can match a row. This relies on the ask levels being in ascending price order.
            while (j < count && list3[j] != null && list3[j].Price < num18)
            {
                j++;
            }
            // Steps upward one point size at a time until the price passes the top price, and
            // stops at once if the top is 0 or the price is NaN. The round trip through decimal
            // rounds the double to 15 significant digits. This keeps repeated additions comparable
            // with the exact equality test below.
            while (num3 != 0.0 && !double.IsNaN(num18) && (double)((decimal)num18) <= num3)
            {
                num18 = (double)((decimal)num18);
                PriceLevel x = null;
                if (j < count)
                {
                    x = list3[j];
                }
                // A collected level is used only when its price equals the row price exactly;
                // otherwise the row is left empty. IsLarge is true only for levels at least as big
                // as the side's largest size.
                if (x != null && x.Price == num18)
                {
                    j++;
                    x.SizeRatio = x.Size / num15;
                    if (x.SizeRatio > 1.0)
                    {
                        x.SizeRatio = 1.0;
                    }
                    // Cumulative ask size starts from the ask size lying below the window and
                    // grows upward. For example, a start of 300 with levels of 100 and 200 gives
                    // 400 and then 600.
                    x.CumulativeSize = x.Size + num17;
                    num17 = x.CumulativeSize;
                    x.CumulativeRatio = x.CumulativeSize / num16;
                    x.IsLarge = (x.Size >= num6);
                    // The signal colour is scaled between the side's smallest size and either its
                    // largest size or, in FixedShared mode, num15.
                    x.SignalColor = AccountsUi.Level2Panel2.ColorByVolume(this.settings.SignalColorStrong, this.settings.SignalColorWeak, false, num8, ((this.settings.SizeBoundsMode == BoundsMode.FixedShared) ? num15 : num6) - num8, x.Size);
                    x.BackColor = this.settings.AskBackColor;
                }
                else
                {
                    x = null;
                }
                if (x == null)
                {
                    // Empty rows carry the running cumulative ratio so depth shading continues
                    // across gaps. The false argument marks them as ask rows, matching the side
                    // flag CollectLevels uses.
                    list4.Add(new PriceLevel(num18, 0.0, string.Empty, 0.0, num17 / num16, false));
                }
                else
                {
                    list4.Add(x);
                }
                num18 += this.priceScale.GetPointsize(num18, Calendar.PriceStep.Up);
            }
            // The ask walk ran upward, so reversing it puts the highest price first, ahead of the
            // spread and bid rows added next.
            list4.Reverse();
            int num19 = 0;
            // Fills the spread with empty bid-flagged rows, from one down-step below the ask (but
            // no higher than the top price) down to just above the bid. The counter stops the loop
            // after 1001 rows.
            num18 = Math.Min(this.priceScale.GetTopPrice(), ask - this.priceScale.GetPointsize(ask, Calendar.PriceStep.Down));
            while (!double.IsNaN(num18) && (double)((decimal)num18) > bid)
            {
                num18 = (double)((decimal)num18);
                list4.Add(new PriceLevel(num18, 0.0, string.Empty, 0.0, 0.0, true));
                num19++;
                if (num19 > 1000)
                {
                    break;
                }
                num18 -= this.priceScale.GetPointsize(num18, Calendar.PriceStep.Down);
            }
            j = 0;
            count = list2.Count;
            num17 = num13;
            // The bid walk starts at the Level1 bid capped at the top price and runs down to the
            // bottom price inclusive. The skip assumes bid levels are in descending price order.
            num18 = Math.Min(bid, num3);
            while (j < count && list2[j] != null && list2[j].Price > num18)
            {
                j++;
            }
            while (!double.IsNaN(num18) && (double)((decimal)num18) >= num4)
            {
                num18 = (double)((decimal)num18);
                PriceLevel x2 = null;
                if (j < count)
                {
                    x2 = list2[j];
                }
                if (x2 != null && x2.Price == num18)
                {
                    j++;
                    x2.SizeRatio = x2.Size / num15;
                    if (x2.SizeRatio > 1.0)
                    {
                        x2.SizeRatio = 1.0;
                    }
                    // Cumulative bid size starts from the bid size lying above the window and
                    // grows downward as rows go lower.
                    x2.CumulativeSize = x2.Size + num17;
                    num17 = x2.CumulativeSize;
                    x2.CumulativeRatio = x2.CumulativeSize / num16;
                    x2.IsLarge = (x2.Size >= num5);
                    x2.SignalColor = AccountsUi.Level2Panel2.ColorByVolume(this.settings.SignalColorStrong, this.settings.SignalColorWeak, true, num7, ((this.settings.SizeBoundsMode == BoundsMode.FixedShared) ? num15 : num5) - num7, x2.Size);
                    x2.BackColor = this.settings.BidBackColor;
                }
                else
                {
                    x2 = null;
                }
                if (x2 == null)
                {
                    list4.Add(new PriceLevel(num18, 0.0, string.Empty, 0.0, num17 / num16, true));
                }
                else
                {
                    list4.Add(x2);
                }
                num18 -= this.priceScale.GetPointsize(num18, Calendar.PriceStep.Down);
            }
            // Carries size changes across rebuilds. It finds the previous row whose price equals
            // the new first row, then pairs the following rows index by index until the previous
            // list runs out. Example: if the new first price is found at previous index 2, new row
            // 0 is compared with old row 2, row 1 with row 3, and so on. If no price matches,
            // nothing is carried.
            if (previousItems != null && list4.Count > 0)
            {
                double firstPrice = list4[0].Price;
                int num20 = -1;
                for (int k = 0; k < previousItems.Count; k++)
                {
                    if (previousItems[k].Price == firstPrice)
                    {
                        num20 = k;
                        break;
                    }
                }
                if (num20 != -1)
                {
                    for (int l = 0; l < list4.Count; l++)
                    {
                        PriceLevel priceLevel = list4[l];
                        if (num20 >= previousItems.Count)
                        {
                            break;
                        }
                        // A changed size records the difference and restarts the highlight at 10
                        // ticks. An unchanged size keeps the previous change and its remaining
                        // ticks, so an earlier highlight keeps fading instead of being reset.
                        priceLevel.SizeChange = priceLevel.Size - previousItems[num20].Size;
                        if (priceLevel.SizeChange == 0.0)
                        {
                            priceLevel.SizeChange = previousItems[num20].SizeChange;
                            priceLevel.ChangeTicks = previousItems[num20].ChangeTicks;
                        }
                        else
                        {
                            priceLevel.ChangeTicks = 10;
                        }
                        num20++;
                    }
                }
            }
            return list4;
        }

        /// <summary>
        /// Gathers one side of the book for the visible window. It works on clones when
        /// consolidateLevels is set, otherwise on the list GetList returns, and then runs price
        /// consolidation. Every non-null order adds to fullSum and updates maxSize and minSize.
        /// Orders inside the window become PriceLevels and count toward sumInRange. The ref values
        /// are added to, never reset, so the caller sets their starting values.
        /// </summary>
        private List<PriceLevel> CollectLevels(CoreTypes.OrderedCollection collection, double upperPrice, double bottomPrice, bool bid, ref double maxSize, ref double sumInRange, ref double fullSum, ref double minSize, ref double startSize, double maxBidPrice = -1.0)
        {
            List<PriceLevel> list = new List<PriceLevel>();
            List<CoreTypes.DOMOrder> list2 = new List<CoreTypes.DOMOrder>();
            if (this.consolidateLevels)
            {
                foreach (CoreTypes.DOMOrder domOrder in collection.GetList(CoreTypes.OrderOperator.None))
                {
                    list2.Add(domOrder.Clone());
                }
            }
            else
            {
                list2 = collection.GetList(CoreTypes.OrderOperator.None);
            }
            list2 = CoreTypes.OrderedCollection.GetPriceConsolidatedOrders(list2, CoreTypes.SpinnerDirection.None, this.consolidateLevels, this.CurrentInstrument, maxBidPrice, -1);
            for (int i = 0; i < list2.Count; i++)
            {
                CoreTypes.DOMOrder domorder = list2[i];
                if (!(domorder == null))
                {
                    double price = domorder.Entry.Price;
                    double size = domorder.Entry.Size;
                    fullSum += size;
                    if (size > maxSize)
                    {
                        maxSize = size;
                    }
                    if (size < minSize)
                    {
                        minSize = size;
                    }
                    // Outside the window, bid orders above the top, and ask orders below the top
                    // (which here means below the bottom), add to both sumInRange and startSize.
                    // This is where cumulative depth begins. Other out-of-window orders count only
                    // toward fullSum.
                    if (price > upperPrice || price < bottomPrice)
                    {
                        if (bid)
                        {
                            if (price > upperPrice)
                            {
                                sumInRange += size;
                                startSize += size;
                            }
                        }
                        else if (price < upperPrice)
                        {
                            sumInRange += size;
                            startSize += size;
                        }
                    }
                    else
                    {
                        sumInRange += size;
                        // The size text is formatted here, once per visible level, using the
                        // display settings for size format, lots and decimals.
                        string value = App.Assets.Level2QuoteRow.FormatSize(size, this.settings.SizeFormat, this.settings.ShowSizeInLots, this.settings.SizeDecimals, this.instrumentData);
                        list.Add(new PriceLevel(price, size, value, 0.0, 0.0, bid));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// When the ladder is dirty, it rebuilds it, passing the current rows as the previous
        /// ladder so size changes carry over. Any exception from BuildLadder is discarded and the
        /// old rows remain. The dirty flag is still cleared and a render is still requested.
        /// Counters decay on every tick in either branch.
        /// </summary>
        private void OnTimerTick(object obj)
        {
            if (this.ladderDirty)
            {
                try
                {
                    this.ladderItems = this.BuildLadder(ref this.bidTotalSize, ref this.askTotalSize, this.ladderItems);
                }
                catch
                {
                }
                this.DecayLevelCounters();
                this.ladderDirty = false;
                this.renderState.Render = true;
                return;
            }
            this.DecayLevelCounters();
        }

        /// <summary>
        /// Counts each highlighted level down by one tick. When a counter reaches zero, its
        /// SizeChange is cleared, so a change marked with 10 ticks in BuildLadder shows for 10
        /// timer ticks. Any exception ends the pass silently.
        /// </summary>
        private void DecayLevelCounters()
        {
            try
            {
                for (int i = 0; i < this.ladderItems.Count; i++)
                {
                    PriceLevel priceLevel = this.ladderItems[i];
                    if (priceLevel.ChangeTicks > 0)
                    {
                        priceLevel.ChangeTicks--;
                        if (priceLevel.ChangeTicks <= 0)
                        {
                            priceLevel.SizeChange = 0.0;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores a snapshot of bestBid and bestAsk as last set by BuildLadder, not the message's
        /// prices. The oldest entries are removed beyond the limit, under the same lock as the
        /// list.
        /// </summary>
        private void OnQuote1(Quote1Message msg)
        {
            BidAskSnapshot item = new BidAskSnapshot(this.bestBid, this.bestAsk);
            lock (this.bidAskHistory)
            {
                this.bidAskHistory.Add(item);
                while (this.bidAskHistory.Count > this.bidAskHistoryLimit)
                {
                    this.bidAskHistory.RemoveAt(0);
                }
            }
            // While the scale has no top price and a bid is known, derives the interval from the
            // mid price and the ladder bounds. This initialises the scale once prices arrive.
            if (this.priceScale.GetTopPrice() == 0.0 && this.bestBid != 0.0)
            {
                this.priceScale.SetInterval(this.priceScale.GetPointsizeFromPrice(this.ladderBounds, (this.bestBid + this.bestAsk) / 2.0));
            }
        }

        private void OnQuote3(Quote3Message msg)
        {
            // The trade history limit is set to 500 on every trade, whatever value it held before.
            this.tradeHistoryLimit = 500;
            AggressorSide saleType = ScalperControl.ClassifyAggressor(msg, this.bestBid, this.bestAsk);
            TradeRecord item = new TradeRecord(msg, saleType);
            lock (this.tradeHistory)
            {
                this.tradeHistory.Add(item);
                while (this.tradeHistory.Count > this.tradeHistoryLimit)
                {
                    this.tradeHistory.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Classifies a trade by comparing its price with the current quotes: at or above the ask
        /// is Buy, at or below the bid is Sell, and in between is Neutral. An explicit Buy or Sell
        /// aggressor flag overrides the comparison. Example: with bid 10.00 and ask 10.02, a trade
        /// at 10.01 is Neutral, or Sell if flagged Sell. If the ask is 0, any non-negative
        /// unflagged price counts as Buy.
        /// </summary>
        public static AggressorSide ClassifyAggressor(Quote3Message msg, double currentBid, double currentAsk)
        {
            AggressorSide result = AggressorSide.Neutral;
            if (msg.Price >= currentAsk)
            {
                result = AggressorSide.Buy;
            }
            else if (msg.Price <= currentBid)
            {
                result = AggressorSide.Sell;
            }
            if (msg.LType == Quote3Message.AgressorFlagType.Buy)
            {
                result = AggressorSide.Buy;
            }
            else if (msg.LType == Quote3Message.AgressorFlagType.Sell)
            {
                result = AggressorSide.Sell;
            }
            return result;
        }

        /// <summary>
        /// Sends a replacement for an order at a new price and returns the result string of the
        /// send call. For positions with a last quote, the reference level is the bid spread when
        /// the message type is 10000 and the ask spread otherwise. For other orders it is the
        /// order's Level.
        /// </summary>
        public static string SubmitModifiedOrder(Calendar.Order order, double price, bool ts, PlacedFrom ModifyFromScreen)
        {
            int num = order.GetMessageType();
            double num2 = order.Level;
            if (order is Calendar.IPosition && order.InstrumentObj != null && order.InstrumentObj.LastQuote != null)
            {
                Quote1Message lastQuote = order.InstrumentObj.LastQuote;
                num2 = ((order.GetMessageType() == 10000) ? lastQuote.BidSpread(order.GetAccount(), order.InstrumentObj) : lastQuote.AskSpread(order.GetAccount(), order.InstrumentObj));
            }
            // For message type 10000, a price above the reference gives 10071 and any other price
            // gives 10072. For other message types, a price below the reference without ts gives
            // 10071. The ts flag then forces 10075 in every case.
            int num3 = 0;
            if (num == 10000)
            {
                num3 = ((price > num2) ? 10071 : 10072);
            }
            else
            {
                num3 = ((price < num2 && !ts) ? 10071 : 10072);
            }
            if (ts)
            {
                num3 = 10075;
            }
            // Stays an empty string unless the user has the FUNCTION_USERSADMIN function access,
            // in which case it is null. It is used only in the fallback send, as text2.
            string text = "";
            if (AppContext2.AppContext.CurrentUser().ApplicationStatic.hasFunctionAccess("FUNCTION_USERSADMIN", null))
            {
                text = null;
            }
            string result;
            // For 10072 or 10075, the order is rebuilt from its destination details and the method
            // returns. Without destination details it falls through, and because the type is not
            // 10071 it reaches the generic send.
            if (num3 == 10072 || num3 == 10075)
            {
                if (order.GetDestinationDetails() != null)
                {
                    result = ((DataCacheBusinessObject)order).DataCache.GetOrderManagement().CreatePriceOrder(order.GetDestinationDetails().GetGroup(), order.InstrumentObj?.InstrumentDescription, order.GetDestinationDetails().Amount, 0.0, num3, order.GetDestinationDetails().GetTimeInForce(), price, 0.0, order.GetDestinationDetails().BindTo, null, order.GetAccount(), order.GetDestinationDetails().GetMessageType(), 0L, ((DataCacheBusinessObject)order).DataCache.GetMainBuffer(), "", null, order.GetDestinationDetails().GetExpiry(), true, ModifyFromScreen, -1.0, -1.0, false, order.GetDestinationDetails().GetExtendedAttributes(), null);
                    return result;
                }
            }
            // For 10071, the buy destination details supply group, amount, time in force, bind
            // target, message type, expiry and extended attributes. Otherwise a single order
            // message is sent with the order's own message type, quantity 0 and a resolved time in
            // force.
            if (num3 == 10071 && order.GetBuyDestinationDetails() != null)
            {
                result = ((DataCacheBusinessObject)order).DataCache.GetOrderManagement().CreatePriceOrder(order.GetBuyDestinationDetails().GetGroup(), order.InstrumentObj?.InstrumentDescription, order.GetBuyDestinationDetails().Amount, 0.0, num3, order.GetBuyDestinationDetails().GetTimeInForce(), price, 0.0, order.GetBuyDestinationDetails().BindTo, null, order.GetAccount(), order.GetBuyDestinationDetails().GetMessageType(), 0L, ((DataCacheBusinessObject)order).DataCache.GetMainBuffer(), "", null, order.GetBuyDestinationDetails().GetExpiry(), true, ModifyFromScreen, -1.0, -1.0, false, order.GetBuyDestinationDetails().GetExtendedAttributes(), null);
            }
            else
            {
                Orders2.AccountQueries orderManagement = ((DataCacheBusinessObject)order).DataCache.GetOrderManagement();
                InstrumentDescription instrument = order.InstrumentObj?.InstrumentDescription;
                int messageType = num;
                double quantity = 0.0;
                double price2 = price;
                double stopPrice = 0.0;
                int tif = ScalperControl.ResolveTimeInForce(order, num3);
                int orderType = num3;
                Account account = order.GetAccount();
                int destinationID = order.GetDestinationId();
                long orderGroup = 0L;
                int num4 = 0;
                int num5 = 0;
                int num6 = 0;
                double trailAmount = 0.0;
                int disType = 0;
                string bindTo = "";
                string text2 = text;
                string group = order.GetGroup();
                double curPrice = 0.0;
                double triggerPrice = 0.0;
                double triggerLevel = 0.0;
                // The expiry passed is the order's expiry converted to local time when the
                // resolved time in force is 11003. Otherwise it is server time plus one year.
                // ResolveTimeInForce is evaluated again here, separately from the tif value above.
                DateTime tifDate = ScalperControl.ResolveTimeInForce(order, num3) == 11003 ? order.GetExpiry().ToLocalTime() : Utils.GetServerTime().AddYears(1);
                bool sessionOnly = false;
                bool pegged = false;
                Calendar.Instrument2 associatedInstrumentObj = order.InstrumentObj;
                PlacedFrom customOrderTypeOrigin = ModifyFromScreen;
                ProductType productType = order.ProductType;
                result = orderManagement.SendSingleOrderMessage(instrument, messageType, quantity, price2, stopPrice, tif, orderType, account, destinationID, orderGroup, num4, num5, num6, trailAmount, disType, bindTo, text2, group, null, curPrice, triggerPrice, triggerLevel, null, null, null, tifDate, sessionOnly, pegged, associatedInstrumentObj, customOrderTypeOrigin, null, null, null, -1.0, null, null, productType, "-1", null, null, null);
            }
            return result;
        }

        /// <summary>
        /// Picks a time-in-force code that the order's route allows for the given order type. It
        /// tries 10008, then the order's own code, then 10011, 10010, 11000 and 11003, returning
        /// the first one allowed. A null order, an unknown route or no allowed code yields 10008.
        /// The order must be a DataCacheBusinessObject for the route lookup cast to succeed.
        /// </summary>
        public static int ResolveTimeInForce(Calendar.Order order, int orderType)
        {
            if (order == null)
            {
                return 10008;
            }
            Route route = ((DataCacheBusinessObject)order).DataCache.GetRoutes().FindRoute(order.GetRouteName());
            if (route != null)
            {
                if (route.IsAllowableTif(10008, orderType))
                {
                    return 10008;
                }
                if (route.IsAllowableTif(order.GetTimeInForce(), orderType))
                {
                    return order.GetTimeInForce();
                }
                if (route.IsAllowableTif(10011, orderType))
                {
                    return 10011;
                }
                if (route.IsAllowableTif(10010, orderType))
                {
                    return 10010;
                }
                if (route.IsAllowableTif(11000, orderType))
                {
                    return 11000;
                }
                if (route.IsAllowableTif(11003, orderType))
                {
                    return 11003;
                }
            }
            return 10008;
        }
    }
}
