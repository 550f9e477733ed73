/*
 * Paints the order-entry cells and hover hints of the scalper control and builds the price ladder
 * rows from market depth. A refresh timer calls BuildLadderItems whenever needsRebuild is set,
 * passing the current ladderItems as the previous ladder so size changes can be highlighted. Each
 * timer tick then counts the highlights down. The ladder build also updates the shared bestBid,
 * bestAsk and scale base price fields. The quote and trade handlers read those fields to store
 * bounded quote snapshots and to classify each trade's aggressor side, so their values reflect the
 * most recent build rather than the incoming message.
 */
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Instruments2;
using MarketDepth;
using Parties;
using Positions;
using Pricing;
using Rendering;
using Resources;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

using AdvancedStyle = com.TalnoNor.Trading.controls.AdvancedStyle;
using DepthSide = Charting3.QuoteCacheBase;
using MarketDepth2 = Charting3.SpreadBook;
using BookEntry = Charting3.QuoteItem;
using GInstrument = Trading.Orders.IInstrument;
using ImageAlignment = App.Runtime.ImageAlignment;
namespace Scalper
{
    public partial class ScalperControl : System.Windows.Forms.Control, IHRCore, IQuoteListener, IPropertyProvider, IHRInternalUse
    {
        /// <summary>
        /// Paints the three quantity cells with their validation state and, when the protection row
        /// is shown, the stop-loss and take-profit cells, then outlines every cell. The cell
        /// rectangles are fields that are shifted and narrowed while painting, so each temporary
        /// change is undone before the method returns.
        /// </summary>
        private void DrawLadderCells(Graphics gr)
        {
            // In compact mode nothing is painted, not even the background; DrawErrorBubble checks
            // the same flag.
            if (isCompactMode)
            {
                return;
            }

            gr.FillRectangle(this.backgroundBrush, this.backgroundRect);

            Brush bidPen = valueTextBrush;
            Brush askPen = priceTextBrush;
            Brush countPen = null;
            // The sell brush serves as the fill for the selected quantity cell and for enabled
            // stop-loss and take-profit cells.
            Brush infoPen = AppContext2.Instance.ThemeColors.Brushes.SellBrush;

            // Only indexes 0 to 2 are highlighted; any other value leaves all three quantity cells
            // unfilled.
            if (selectedQuantityIndex == 0)
            {
                gr.FillRectangle(infoPen, this.quantityRect1);
            }
            else if (selectedQuantityIndex == 1)
            {
                gr.FillRectangle(infoPen, this.quantityRect2);
            }
            else if (selectedQuantityIndex == 2)
            {
                gr.FillRectangle(infoPen, this.quantityRect3);
            }

            // Text is drawn one pixel lower than the cell layout. The same nine rectangles are
            // moved back up before the outlines are drawn, so borders stay at their layout
            // positions. The error bubbles therefore receive the shifted rectangles.
            this.quantityRect1.Y++;
            this.quantityRect2.Y++;
            this.quantityRect3.Y++;
            this.infoRect1.Y++;
            this.infoRect2.Y++;
            this.infoRect3.Y++;
            this.infoRect4.Y++;
            this.stopLossRect.Y++;
            this.takeProfitRect.Y++;

            // The share check uses the instrument selected in the charting context, while the lot
            // size comes from this control's instrument; the resulting step is only used to format
            // the quantity display text.
            int step = Charting.AppContext.Instance.SelectedInstrument.IsShares() ? 1 : this.instrument.LotSize;
            // Here bestbid and bestask hold the minimum and maximum order size in lots, and
            // tickSize holds the lot step, for the current account and product type. They are
            // fetched once and shared by all three ValidateLots calls.
            double bestbid = Trading.Orders.LotLimits.GetMinOrderLots(this.Instrument, this.TradingAccount, this.SelectedProductType);
            double bestask = Trading.Orders.LotLimits.GetMaxOrderLots(this.Instrument, this.TradingAccount, this.SelectedProductType);
            decimal tickSize = Trading.Orders.LotLimits.GetLotStep(this.TradingAccount, this.Instrument, this.SelectedProductType);

            // Each quantity cell gets two texts: the model's value in the default format, and the
            // label in the price-cell format inside a rectangle narrowed by 3 pixels per side. The
            // inflate right after restores the field's width.
            ThemeManager.DrawShadowedText(this.quantityModels[0].GetDisplayText(step), this.regularFont, gr, bidPen, countPen, this.quantityRect1, RenderResources.DefaultFormat, ImageAlignment.Default);
            quantityRect1.Inflate(-3, 0);
            ThemeManager.DrawShadowedText(this.quantity1Text, this.regularFont, gr, askPen, countPen, this.quantityRect1, RenderResources.PriceCellFormat, ImageAlignment.Default);
            quantityRect1.Inflate(3, 0);

            // A non-empty string means the quantity breaks a lot limit. The cell gets a red frame,
            // and the bubble with the message is shown only while the hit test is over this
            // particular cell.
            string error = this.ValidateLots(bestbid, bestask, tickSize, this.quantityModels[0]);
            if (!string.IsNullOrEmpty(error))
            {
                this.DrawErrorBubble(error, gr, this.quantityRect1, hitInfo.Area == HitTestArea.Quantity1);
            }

            ThemeManager.DrawShadowedText(this.quantityModels[1].GetDisplayText(step), this.regularFont, gr, bidPen, countPen, this.quantityRect2, RenderResources.DefaultFormat, ImageAlignment.Default);
            quantityRect2.Inflate(-3, 0);
            ThemeManager.DrawShadowedText(this.quantity2Text, this.regularFont, gr, askPen, countPen, this.quantityRect2, RenderResources.PriceCellFormat, ImageAlignment.Default);
            quantityRect2.Inflate(3, 0);


            string error2 = this.ValidateLots(bestbid, bestask, tickSize, this.quantityModels[1]);
            if (!string.IsNullOrEmpty(error2))
            {
                this.DrawErrorBubble(error2, gr, this.quantityRect2, hitInfo.Area == HitTestArea.Quantity2);
            }

            ThemeManager.DrawShadowedText(this.quantityModels[2].GetDisplayText(step), this.regularFont, gr, bidPen, countPen, this.quantityRect3, RenderResources.DefaultFormat, ImageAlignment.Default);
            quantityRect3.Inflate(-3, 0);
            ThemeManager.DrawShadowedText(this.quantity3Text, this.regularFont, gr, askPen, countPen, this.quantityRect3, RenderResources.PriceCellFormat, ImageAlignment.Default);
            quantityRect3.Inflate(3, 0);

            string error3 = this.ValidateLots(bestbid, bestask, tickSize, this.quantityModels[2]);
            if (!string.IsNullOrEmpty(error3))
            {
                this.DrawErrorBubble(error3, gr, this.quantityRect3, hitInfo.Area == HitTestArea.Quantity3);
            }

            // The filled background appears only when the feature is enabled. The label and offset
            // are drawn whenever the cell is shown, so a disabled stop-loss or take-profit still
            // shows its value.
            if (showProtectionRow)
            {
                if (showStopLoss)
                {
                    if (IsStopLossEnabled)
                    {
                        gr.FillRectangle(AppContext2.Instance.ThemeColors.Brushes.SellBrush, this.stopLossRect);
                    }
                    this.stopLossRect.Inflate(-3, 0);
                    ThemeManager.DrawShadowedText(this.stopLossText, this.regularFont, gr, askPen, countPen, this.stopLossRect, RenderResources.PriceCellFormat, ImageAlignment.Default);
                    this.stopLossRect.Inflate(3, 0);
                }
                if (showTakeProfit)
                {
                    if (IsTakeProfitEnabled)
                    {
                        gr.FillRectangle(AppContext2.Instance.ThemeColors.Brushes.SellBrush, this.takeProfitRect);
                    }
                    this.takeProfitRect.Inflate(-3, 0);
                    ThemeManager.DrawShadowedText(this.takeProfitText, this.regularFont, gr, askPen, countPen, this.takeProfitRect, RenderResources.PriceCellFormat, ImageAlignment.Default);
                    this.takeProfitRect.Inflate(3, 0);
                }
                // The offset value is drawn in a second pass over the full, restored rectangle.
                // The mode picks the ticks or points offset, and ExpandValue and FormatValue then
                // convert it for the instrument in that same mode.
                if (showStopLoss)
                {
                    ThemeManager.DrawShadowedText(PriceCalculator.FormatValue(PriceCalculator.ExpandValue(this.StopLossMode == OffsetModeView.Ticks ? this.slTicksOffset : this.slPointsOffset, this.Instrument, this.StopLossMode), this.Instrument, this.StopLossMode), this.regularFont, gr, bidPen, countPen, this.stopLossRect, RenderResources.DefaultFormat, ImageAlignment.Default);
                }
                if (showTakeProfit)
                {
                    ThemeManager.DrawShadowedText(PriceCalculator.FormatValue(PriceCalculator.ExpandValue(this.TakeProfitMode == OffsetModeView.Ticks ? this.tpTicksOffset : this.tpPointsOffset, this.Instrument, this.TakeProfitMode), this.Instrument, this.TakeProfitMode), this.regularFont, gr, bidPen, countPen, this.takeProfitRect, RenderResources.DefaultFormat, ImageAlignment.Default);
                }
            }

            this.quantityRect1.Y--;
            this.quantityRect2.Y--;
            this.quantityRect3.Y--;
            this.infoRect1.Y--;
            this.infoRect2.Y--;
            this.infoRect3.Y--;
            this.infoRect4.Y--;
            this.stopLossRect.Y--;
            this.takeProfitRect.Y--;

            // The outlines are drawn last so they sit on top of the fills. All nine rectangles are
            // outlined even when the protection row is hidden.
            gr.DrawRectangle(this.infoGridPen, this.quantityRect1);
            gr.DrawRectangle(this.infoGridPen, this.quantityRect2);
            gr.DrawRectangle(this.infoGridPen, this.quantityRect3);
            gr.DrawRectangle(this.infoGridPen, this.infoRect1);
            gr.DrawRectangle(this.infoGridPen, this.infoRect2);
            gr.DrawRectangle(this.infoGridPen, this.infoRect3);
            gr.DrawRectangle(this.infoGridPen, this.infoRect4);
            gr.DrawRectangle(this.infoGridPen, this.stopLossRect);
            gr.DrawRectangle(this.infoGridPen, this.takeProfitRect);
        }

        /// <summary>
        /// Hints appear only while the mouse is inside, ordering is enabled and a hit exists, and
        /// only over the ask or bid column; any other area returns without drawing. Trader hints
        /// switch text by trader mode, and otherwise the limit-order hints are used.
        /// </summary>
        private void DrawHoverTooltip(Graphics gr)
        {
            if (isMouseInside && IsOrderingEnabled && hitInfo != null)
            {
                Point mouseLocation = new Point(hitInfo.X, hitInfo.Y);
                string left = string.Empty;
                string right = string.Empty;
                if (useTraderHints)
                {
                    if (hitInfo.Area == HitTestArea.AskColumn || hitInfo.Area == HitTestArea.BidColumn)
                    {
                        // The same pair of buy and sell hints is shown whichever of the two
                        // columns is hovered.
                        left = Utils.IsTraderModeEnabled() ? buyHintTrader : buyHint;
                        right = Utils.IsTraderModeEnabled() ? sellHintTrader : sellHint;
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    if (hitInfo.Area == HitTestArea.AskColumn || hitInfo.Area == HitTestArea.BidColumn)
                    {
                        left = buyLimitHint;
                        right = sellLimitHint;
                    }
                    else
                    {
                        return;
                    }
                }
                DrawBuySellTooltip(gr, left, right, mouseLocation);
            }
        }

        /// <summary>
        /// The buy label is placed left of the cursor with its right edge at the cursor's X. The
        /// sell label starts 10 pixels to the right. Both sit 15 pixels below the cursor, are 16
        /// pixels high and are as wide as their text plus 10. A containerWidth of 0 disables
        /// horizontal clamping.
        /// </summary>
        public static void DrawBuySellTooltip(Graphics gr, string buyText, string sellText, Point mouseLocation, int containerWidth = 0)
        {
            Rectangle sellRect = Rectangle.Empty;
            Rectangle buyRect = Rectangle.Empty;

            if (!string.IsNullOrEmpty(sellText))
            {
                sellRect.Location = new Point(mouseLocation.X + 10, mouseLocation.Y + 15);
                sellRect.Width = (int)gr.MeasureString(sellText, hintFont).Width + 10;
                sellRect.Height = 16;
            }
            if (!string.IsNullOrEmpty(buyText))
            {
                buyRect.Width = (int)gr.MeasureString(buyText, hintFont).Width + 10;
                buyRect.Height = 16;
                buyRect.Location = new Point(mouseLocation.X - buyRect.Width, mouseLocation.Y + 15);
            }
            int offset = 0;
            // Clamping applies only when both labels together fit the container. Both labels share
            // one offset, and when both edges overflow, the right-edge correction wins because it
            // is assigned second. Example: cursor X 20 and buy width 60 give buyRect.Left −40, so
            // both labels shift right by 40. A label with empty text keeps an empty rectangle at
            // 0,0, which still takes part in this width check.
            if (containerWidth != 0 && sellRect.Right - buyRect.Left < containerWidth)
            {
                if (buyRect.Left < 0)
                {
                    //move rects to right by x = {buyRect.Left}
                    offset = Math.Abs(buyRect.Left);
                }
                if (sellRect.Right > containerWidth)
                {
                    //move rects to left by x = difference between containerWidth and sellRect.Right 
                    offset = containerWidth - sellRect.Right;
                }
            }
            // Empty text leaves its rectangle empty, so that label is skipped. Both labels use the
            // same frame style and white text.
            if (!sellRect.IsEmpty)
            {
                sellRect.Offset(offset, 0);
                ThemeManager.DrawButtonFrame(gr, sellHintBrush, Pens.Black, sellRect, null, AdvancedStyle.AdvancedButtonGroupLocation.First, true, 7);
                gr.DrawString(sellText, hintFont, Brushes.White, sellRect, RenderResources.DefaultFormat);
            }
            if (!buyRect.IsEmpty)
            {
                buyRect.Offset(offset, 0);
                ThemeManager.DrawButtonFrame(gr, buyHintBrush, Pens.Black, buyRect, null, AdvancedStyle.AdvancedButtonGroupLocation.First, true, 7);
                gr.DrawString(buyText, hintFont, Brushes.White, buyRect, RenderResources.DefaultFormat);
            }
        }

        /// <summary>
        /// Marks an invalid cell with a red frame inset by 1 pixel on each side and 2 pixels in
        /// height. The explanatory bubble is added only when showTooltip is set.
        /// </summary>
        private void DrawErrorBubble(string error, Graphics gr, Rectangle infoRectangle, bool showTooltip)
        {
            if (isCompactMode)
            {
                return;
            }

            Rectangle rectangle = new Rectangle(infoRectangle.X + 1, infoRectangle.Y, infoRectangle.Width - 2, infoRectangle.Height - 2);
            gr.DrawRectangle(Pens.Red, rectangle);
            if (showTooltip)
            {
                Font font = AppContext2.Instance.GetFonts().GetSmallFont();
                int bubbleWidth = 150;
                // The text is measured wrapped at 150 pixels, plus 30 of padding, and the 20-pixel
                // title row is added on top. Example: a 28-pixel text height gives textHeight 58
                // and bubbleHeight 78. The bubble is centred on the cell, and its bottom sits 7
                // pixels above the cell top, with the arrow at the bottom centre.
                int textHeight = gr.MeasureString(error, font, bubbleWidth, this.errorFormat).ToSize().Height + 30;
                int titleHeight = 20;
                int bubbleHeight = textHeight + titleHeight;
                Rectangle bubbleRect = new Rectangle(infoRectangle.X + infoRectangle.Width / 2 - bubbleWidth / 2, infoRectangle.Y - (bubbleHeight + 7), bubbleWidth, bubbleHeight);
                using (GraphicsPath path = AdvancedControls.InfoPopupForm.BuildBubblePath(bubbleRect, AdvancedControls.ArrowStyle.bottom_center))
                {
                    gr.FillPath(this.bubbleBorderBrush, path);
                    // The border path is filled first. The back area is inset by 5 pixels, and the
                    // text area is inset 5 more pixels horizontally. The title takes the top 20
                    // pixels, and the error text fills the rest.
                    bubbleRect.Inflate(-5, -5);
                    gr.FillRectangle(this.bubbleBackBrush, bubbleRect);
                    bubbleRect.Inflate(-5, 0);
                    Rectangle titleRect = new Rectangle(bubbleRect.X, bubbleRect.Y, bubbleRect.Width, titleHeight);
                    gr.DrawString(this.errorTitle, font, this.bubbleTitleBrush, titleRect, this.errorFormat);
                    Rectangle layoutRectangle = new Rectangle(titleRect.X, titleRect.Bottom, titleRect.Width, bubbleRect.Height - titleHeight);
                    gr.DrawString(error, font, this.bubbleTextBrush, layoutRectangle, this.errorFormat);
                }
            }
        }

        /// <summary>
        /// Returns 0 when there is no last quote or when the level-1 bid is −1 or NaN; otherwise it
        /// returns the bid rounded to the instrument's point size. Other code in this control
        /// treats a zero bestBid as no price.
        /// </summary>
        public static double GetBidPrice(GInstrument instrument, Account acc)
        {
            double res = 0;

            if (instrument.LastQuote != null)
            {
                double price = instrument.Level1.getBid(acc);
                if (price != -1 && !double.IsNaN(price))
                {
                    res = (double)instrument.RoundPriceToNearestPointSize(price);
                }
            }

            return res;
        }

        /// <summary>
        /// Mirrors GetBidPrice for the ask side, with the same 0 fallback for a missing quote or a
        /// −1 or NaN ask.
        /// </summary>
        public static double GetAskPrice(GInstrument instrument, Account acc)
        {
            double res = 0;

            if (instrument.LastQuote != null)
            {
                double price = instrument.Level1.getAsk(acc);
                if (price != -1 && !double.IsNaN(price))
                {
                    res = (double)instrument.RoundPriceToNearestPointSize(price);
                }
            }

            return res;
        }

        /// <summary>
        /// Returns rows with the highest price first: ask rows from the top price down, then
        /// optional empty spread rows, then bid rows down to the bottom price. It returns an empty
        /// list when pixels per tick is zero or when no depth exists. As side effects it updates
        /// bestBid, bestAsk and the scale base price, and it returns each side's book total through
        /// the ref arguments.
        /// </summary>
        private List<LadderItem> BuildLadderItems(ref double bidFullSum, ref double askFullSum, List<LadderItem> previousItems)
        {
            List<LadderItem> list = new List<LadderItem>();
            if (this.scaleSettings.PixelsPerTick == 0.0)
            {
                return list;
            }
            MarketDepth2 depth = DepthProvider.GetMarketDepth(this.instrument, this.TradingAccount);
            if (depth == null)
            {
                return list;
            }
            DepthSide bidOrderBook = depth.GetBidBook(this.TradingAccount);
            DepthSide askOrderBook = depth.GetAskBook(this.TradingAccount);
            this.bestBid = ScalperControl.GetBidPrice(this.Instrument, this.TradingAccount);
            this.bestAsk = ScalperControl.GetAskPrice(this.Instrument, this.TradingAccount);
            // The base price is recomputed on every build from the best prices and the ladder
            // height. The top price is that base price, and the bottom price is the price at the
            // ladder's bottom pixel.
            this.scaleSettings.BasePrice = this.scaleSettings.GetTargetPrice(this.scaleSettings.BasePrice, 0m, this.bestBid, this.bestAsk, this.ladderRect.Height);
            double topPrice = this.scaleSettings.BasePrice;
            double bottomPrice = this.scaleSettings.PriceAtHeight(this.ladderRect.Height, this.bestBid, this.bestAsk);
            double maxSizeBid = 0.0;
            double maxSizeAsk = 0.0;
            double sumBidinRange = 0.0;
            double sumAskinRange = 0.0;
            double minSizeBid = 0.0;
            double minSizeAsk = 0.0;
            double bidStartSize = 0.0;
            double askStartSize = 0.0;
            // When the two best prices coincide, bestAsk is recomputed from itself through the
            // instrument's CalculatePrice before the sides are built.
            if (this.bestBid == this.bestAsk)
            {
                this.bestAsk = (double)this.instrument.CalculatePrice(this.bestAsk, 1m, true);
            }
            double bidSum = 0.0;
            double askSum = 0.0;
            bool topBidAllowed;
            // The bid side uses the default maxBidPrice of −1, while the ask side receives
            // bestBid, which is passed on to the aggregation.
            List<LadderItem> bidItems = this.BuildBookSideItems(bidOrderBook, topPrice, bottomPrice, true, ref maxSizeBid, ref sumBidinRange, ref bidSum, ref minSizeBid, ref bidStartSize, out topBidAllowed, -1.0);
            bool topAskAllowed;
            List<LadderItem> askItems = this.BuildBookSideItems(askOrderBook, topPrice, bottomPrice, false, ref maxSizeAsk, ref sumAskinRange, ref askSum, ref minSizeAsk, ref askStartSize, out topAskAllowed, this.bestBid);
            // A side's first in-range level replaces the best price only when that side had no
            // level outside the visible range.
            if (bidItems.Count > 0 && topBidAllowed)
            {
                this.bestBid = (double)this.Instrument.RoundPriceToNearestPointSize(bidItems[0].Price);
            }
            if (askItems.Count > 0 && topAskAllowed)
            {
                this.bestAsk = (double)this.Instrument.RoundPriceToNearestPointSize(askItems[0].Price);
            }
            bidFullSum = bidSum;
            askFullSum = askSum;
            double maxSize = Math.Max(maxSizeBid, maxSizeAsk);
            // In the absolute coloring modes, a configured CustomMaxVolumeSize (given in lots) replaces the
            // observed maximum as the scale for size bars. For example, 50 lots with a lot size of
            // 100 gives a scale of 5000.
            if (this.scalperRenderer.VolumeColoring == VolumeColoringMode.AbsoluteValue || this.scalperRenderer.VolumeColoring == VolumeColoringMode.AbsoluteAndPercentageValue)
            {
                if (this.scalperRenderer.CustomMaxVolumeSize != 0.0)
                {
                    maxSize = this.scalperRenderer.CustomMaxVolumeSize * (double)this.instrument.LotSize;
                }
            }
            List<LadderItem> result = new List<LadderItem>();
            // Cumulative ratios on both sides divide by the larger of the two in-range sums, so
            // both cumulative profiles share one scale.
            double maxSumInRange = Math.Max(sumBidinRange, sumAskinRange);
            // The row walks use the raw level-1 bid and ask read with this.account, not the
            // rounded bestBid and bestAsk fields.
            double bid = this.instrument.Level1.getBid(this.account);
            double ask = this.instrument.Level1.getAsk(this.account);
            int index = 0;
            int count = askItems.Count;
            double cumulativeSize = askStartSize;
            // The ask walk starts at the higher of the ask and the bottom price. With an ask of 0
            // it starts one step above the bid instead; for example, a bid of 100.25 with a step
            // of 0.25 starts at 100.50.
            double price = Math.Max((ask == 0.0) ? (bid + this.scaleSettings.NextPrice(bid, PriceDirection.Up)) : ask, bottomPrice);
            // Skips ask levels below the starting price. Matching one level per row while the
            // price rises assumes askItems ascend in price.
            while (index < count && askItems[index] != null && askItems[index].Price < price)
            {
                index++;
            }
            // Converting through decimal trims the binary drift that builds up from repeated
            // additions, so exact equality with level prices keeps working; for example, 0.1 + 0.2
            // becomes 0.3 again.
            while (topPrice != 0.0 && !double.IsNaN(price) && (double)(decimal)price <= topPrice)
            {
                price = (double)(decimal)price;
                LadderItem askItem = null;
                if (index < count)
                {
                    askItem = askItems[index];
                }
                // Only an exact price match consumes a book level. Other rows become empty rows
                // that carry the running cumulative ratio, so the depth profile stays continuous
                // across gaps.
                if (askItem != null && askItem.Price == price)
                {
                    index++;
                    // The bar ratio is capped at 1. A level larger than the configured CustomMaxVolumeSize
                    // then fills the bar and does not overflow it.
                    askItem.SizeRatio = askItem.Size / maxSize;
                    if (askItem.SizeRatio > 1.0)
                    {
                        askItem.SizeRatio = 1.0;
                    }
                    // The ask cumulative size grows upward from askStartSize, which holds the size
                    // of ask levels below the visible range.
                    askItem.CumulativeSize = askItem.Size + cumulativeSize;
                    cumulativeSize = askItem.CumulativeSize;
                    askItem.CumulativeRatio = askItem.CumulativeSize / maxSumInRange;
                    // IsMaxSize compares against the side's maximum over the whole book, including
                    // levels out of range, so no visible row may be marked.
                    askItem.IsMaxSize = (askItem.Size >= maxSizeAsk);
                    askItem.BackColor = Level2Panel.GetVolumeColor(this.scalperRenderer.MaxVolumeBidBackgroundColor, this.scalperRenderer.MaxVolumeAskBackgroundColor, false, minSizeAsk, ((this.scalperRenderer.VolumeColoring == VolumeColoringMode.AbsoluteAndPercentageValue) ? maxSize : maxSizeAsk) - minSizeAsk, askItem.Size);
                    askItem.ForeColor = this.scalperRenderer.AskTextColor;
                }
                else
                {
                    askItem = null;
                }
                if (askItem == null)
                {
                    result.Add(new LadderItem(price, 0.0, string.Empty, 0.0, cumulativeSize / maxSumInRange, false));
                }
                else
                {
                    result.Add(askItem);
                }
                price += this.scaleSettings.NextPrice(price, PriceDirection.Up);
            }
            // Reversing puts the highest price first. The spread and bid rows that follow are then
            // appended in descending order.
            result.Reverse();
            // When bid/ask limits are off, the prices strictly between bid and ask become empty
            // bid-flagged rows, starting at the lower of the base price and one step below the
            // ask. Example: bid 100.00, ask 100.50 and step 0.25 add the single row 100.25. The
            // loop stops after roughly a thousand rows to bound a wide spread.
            if (!this.scaleSettings.UseBidAskLimits)
            {
                int spreadRows = 0;
                price = Math.Min(this.scaleSettings.BasePrice, ask - this.scaleSettings.NextPrice(ask, PriceDirection.Down));
                while (!double.IsNaN(price) && (double)(decimal)price > bid)
                {
                    price = (double)(decimal)price;
                    result.Add(new LadderItem(price, 0.0, string.Empty, 0.0, 0.0, true));
                    spreadRows++;
                    if (spreadRows > 1000)
                    {
                        break;
                    }
                    price -= this.scaleSettings.NextPrice(price, PriceDirection.Down);
                }
            }
            index = 0;
            int count2 = bidItems.Count;
            double bidCumulativeSize = bidStartSize;
            // The bid walk starts at the lower of the bid and the top price and descends to the
            // bottom price. The skip and match logic assumes bidItems descend in price.
            price = Math.Min(bid, topPrice);
            while (index < count2 && bidItems[index] != null && bidItems[index].Price > price)
            {
                index++;
            }
            for (; !double.IsNaN(price) && (double)(decimal)price >= bottomPrice; price -= this.scaleSettings.NextPrice(price, PriceDirection.Down))
            {
                price = (double)(decimal)price;
                LadderItem bidItem = null;
                if (index < count2)
                {
                    bidItem = bidItems[index];
                }
                if (bidItem != null && bidItem.Price == price)
                {
                    index++;
                    bidItem.SizeRatio = bidItem.Size / maxSize;
                    if (bidItem.SizeRatio > 1.0)
                    {
                        bidItem.SizeRatio = 1.0;
                    }
                    // The bid cumulative size grows downward from bidStartSize, which holds the
                    // size of bid levels above the top price.
                    bidItem.CumulativeSize = bidItem.Size + bidCumulativeSize;
                    bidCumulativeSize = bidItem.CumulativeSize;
                    bidItem.CumulativeRatio = bidItem.CumulativeSize / maxSumInRange;
                    bidItem.IsMaxSize = (bidItem.Size >= maxSizeBid);
                    bidItem.BackColor = Level2Panel.GetVolumeColor(this.scalperRenderer.MaxVolumeBidBackgroundColor, this.scalperRenderer.MaxVolumeAskBackgroundColor, true, minSizeBid, ((this.scalperRenderer.VolumeColoring == VolumeColoringMode.AbsoluteAndPercentageValue) ? maxSize : maxSizeBid) - minSizeBid, bidItem.Size);
                    bidItem.ForeColor = this.scalperRenderer.BidTextColor;
                }
                else
                {
                    bidItem = null;
                }
                if (bidItem == null)
                {
                    // Empty bid rows are flagged as the bid side, while empty ask rows above carry
                    // false.
                    result.Add(new LadderItem(price, 0.0, string.Empty, 0.0, bidCumulativeSize / maxSumInRange, true));
                }
                else
                {
                    result.Add(bidItem);
                }
            }
            // Aligns the new ladder with the previous one by finding the previous row whose price
            // equals the new top price, then compares rows position by position. A changed size
            // stores the difference and starts a 10-tick highlight; an unchanged size carries over
            // the previous difference and its remaining ticks. Example: a size that changes from
            // 40 to 55 gives SizeChange 15 and HighlightTicks 10. If the top price is not found,
            // no changes are computed.
            if (previousItems != null && result.Count > 0)
            {
                double firstPrice = result[0].Price;
                int previousIndex = -1;
                for (int i = 0; i < previousItems.Count; i++)
                {
                    if (previousItems[i].Price == firstPrice)
                    {
                        previousIndex = i;
                        break;
                    }
                }
                if (previousIndex != -1)
                {
                    for (int j = 0; j < result.Count; j++)
                    {
                        LadderItem current = result[j];
                        if (previousIndex >= previousItems.Count)
                        {
                            break;
                        }
                        current.SizeChange = current.Size - previousItems[previousIndex].Size;
                        if (current.SizeChange == 0.0)
                        {
                            current.SizeChange = previousItems[previousIndex].SizeChange;
                            current.HighlightTicks = previousItems[previousIndex].HighlightTicks;
                        }
                        else
                        {
                            current.HighlightTicks = 10;
                        }
                        previousIndex++;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Collects one side of the book into in-range rows and accumulates the totals into the
        /// caller's ref arguments without resetting them, so callers start each one at 0. When
        /// aggregation is on, entries are cloned first, so Aggregate works on copies rather than on
        /// the book's own items.
        /// </summary>
        private List<LadderItem> BuildBookSideItems(DepthSide collection, double upperPrice, double bottomPrice, bool bid, ref double maxSize, ref double sumInRange, ref double fullSum, ref double minSize, ref double startSize, out bool allowUseTopBidAskPrice, double maxBidPrice = -1)
        {
            allowUseTopBidAskPrice = true;
            List<LadderItem> list = new List<LadderItem>();
            List<BookEntry> entries = new List<BookEntry>();
            if (this.aggregateLevels)
            {
                foreach (BookEntry entry in collection.GetPriceSortedItems())
                {
                    entries.Add(entry.Clone());
                }
            }
            else
            {
                entries = collection.GetPriceSortedItems();
            }
            entries = DepthSide.Aggregate(entries, Charting3.AxisSide.AggregateSameLevel, this.aggregateLevels, this.Instrument, maxBidPrice, -1);
            for (int i = 0; i < entries.Count; i++)
            {
                BookEntry entry = entries[i];
                if (entry != null)
                {
                    double price = entry.QuoteMessage.Price;
                    double size = (double)entry.QuoteMessage.Size;
                    // The full sum and the maximum size count every level, including those outside
                    // the visible price range.
                    fullSum += size;
                    if (size > maxSize)
                    {
                        maxSize = size;
                    }
                    if (size < minSize)
                    {
                        minSize = size;
                    }
                    // Out-of-range bid levels above the top price, and out-of-range ask levels
                    // below it, which are the asks below the bottom, count toward both the
                    // in-range sum and the cumulative start size. Any out-of-range level, even one
                    // left out of the sums, blocks replacing the best price.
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
                        allowUseTopBidAskPrice = false;
                    }
                    else
                    {
                        // In-range levels become rows with formatted volume. Their ratios stay 0
                        // here and are filled in later by BuildLadderItems.
                        sumInRange += size;
                        string text = Level2QuoteItem.FormatVolume(size, this.scalperRenderer.SizeUnit, this.scalperRenderer.RoundSize, this.scalperRenderer.RoundSizeDigits, this.instrument);
                        list.Add(new LadderItem(price, size, text, 0.0, 0.0, bid));
                    }
                }
            }
            return list;
        }

        private void OnRefreshTimerTick(object obj)
        {
            // Passing the current ladder as the previous one lets the build carry over and start
            // change highlights.
            if (this.needsRebuild)
            {
                bool built = false;
                try
                {
                    // Build errors are swallowed, the previous ladder is kept and the build is
                    // retried on the next tick. The highlights still decay and a redraw is still
                    // requested.
                    this.ladderItems = this.BuildLadderItems(ref this.totalBidVolume, ref this.totalAskVolume, this.ladderItems);
                    built = true;
                }
                catch
                {
                }
                this.DecayHighlights();
                this.needsRebuild = !built;
                this.panelHost.NeedsRedraw = true;
                return;
            }
            // Without a pending rebuild, the highlights only count down and no redraw is
            // requested.
            this.DecayHighlights();
        }

        /// <summary>
        /// Counts each row's highlight down once per timer tick. Clearing SizeChange when the count
        /// reaches 0 ends the highlight. Any exception, such as from a null ladder list, is
        /// ignored.
        /// </summary>
        private void DecayHighlights()
        {
            try
            {
                for (int i = 0; i < this.ladderItems.Count; i++)
                {
                    LadderItem item = this.ladderItems[i];
                    if (item.HighlightTicks > 0)
                    {
                        item.HighlightTicks--;
                        if (item.HighlightTicks <= 0)
                        {
                            item.SizeChange = 0.0;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores the current bestBid and bestAsk fields from the last ladder build, not prices
        /// from the message, in a history capped at maxQuoteHistory that drops its oldest entries
        /// first.
        /// </summary>
        private void OnQuote1Received(Quote1Message msg)
        {
            QuoteSnapshot item = new QuoteSnapshot(this.bestBid, this.bestAsk);
            lock (quoteHistory)
            {
                this.quoteHistory.Add(item);
                while (this.quoteHistory.Count > this.maxQuoteHistory)
                {
                    this.quoteHistory.RemoveAt(0);
                }
            }

            // A base price of 0 means the ladder has not been positioned yet, and a bestBid of 0
            // means no price is known. The first usable quote centres the ladder on the mid price.
            if (this.scaleSettings.BasePrice == 0.0 && this.bestBid != 0.0)
            {
                this.scaleSettings.BasePrice = this.scaleSettings.GetCenteredPrice(this.ladderRect, (this.bestBid + this.bestAsk) / 2.0);
            }
        }

        private void OnQuote3Received(Quote3Message msg)
        {
            // The cap is set to 500 on every trade, which overrides any other value before
            // trimming.
            this.maxTradeHistory = 500;
            AggressorSide aggressorType = ClassifyTradeSide(msg, this.bestBid, this.bestAsk);
            Quote3Record item = new Quote3Record(msg, aggressorType);
            lock (tradeHistory)
            {
                this.tradeHistory.Add(item);
                while (this.tradeHistory.Count > this.maxTradeHistory)
                {
                    this.tradeHistory.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Price decides first: at or above the ask is Buy, at or below the bid is Sell, and
        /// anything else is Mid. An explicit aggressor flag on the message then overrides that
        /// result. Example: with bid 100 and ask 101, a trade at 101 flagged Bid is classified as
        /// Sell. With an ask of 0, every non-negative unflagged price classifies as Buy.
        /// </summary>
        public static AggressorSide ClassifyTradeSide(Quote3Message msg, double currentBid, double currentAsk)
        {
            AggressorSide aggressorFlagType = AggressorSide.Mid;
            if (msg.Price >= currentAsk)
            {
                aggressorFlagType = AggressorSide.Buy;
            }
            else if (msg.Price <= currentBid)
            {
                aggressorFlagType = AggressorSide.Sell;
            }

            if (msg.LType == Quote3Message.AgressorFlagType.Ask)
            {
                aggressorFlagType = AggressorSide.Buy;
            }
            else if (msg.LType == Quote3Message.AgressorFlagType.Bid)
            {
                aggressorFlagType = AggressorSide.Sell;
            }
            return aggressorFlagType;
        }
    }
}
