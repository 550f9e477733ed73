/*
 * Paints a price ladder's volume column: each row gets a right-aligned bar whose length follows
 * that row's cumulative ratio, and two total bars show the bid sum in the bottom row and the ask
 * sum in the top row, each with a formatted label. The six colour properties each rebuild the
 * brush that drawing uses, and ThemeChanged sets all six from the current theme. Row height and
 * the visible row count come from the RowScale passed to the constructor.
 */
using RowScale = PriceLadder.PriceLevelCalculator;
namespace Scalper
{
    using Instruments2;
    using Resources;
    using Scaling;
    using Positions;
    using MarketDepth;
    using System;
    using System.Drawing;

    public partial class VolumeBarPainter : PainterBase
    {

        public Color AskBackgroundColor
        {
            get
            {
                return askBackgroundColor;
            }
            set
            {
                // The old brush is disposed before a new one replaces it, and the null-conditional
                // call lets the first assignment work when no brush exists yet; the other five
                // colour setters follow the same pattern.
                askBackgroundColor = value; askBackgroundBrush?.Dispose(); askBackgroundBrush = new SolidBrush(askBackgroundColor);
            }
        }

        public Color BidBackgroundColor
        {
            get
            {
                return bidBackgroundColor;
            }
            set
            {
                bidBackgroundColor = value; bidBackgroundBrush?.Dispose(); bidBackgroundBrush = new SolidBrush(bidBackgroundColor);
            }
        }

        public Color AskTextColor
        {
            get
            {
                return askTextColor;
            }
            set
            {
                askTextColor = value; askTextBrush?.Dispose(); askTextBrush = new SolidBrush(askTextColor);
            }
        }

        public Color BidTextColor
        {
            get
            {
                return bidTextColor;
            }
            set
            {
                bidTextColor = value; bidTextBrush?.Dispose(); bidTextBrush = new SolidBrush(bidTextColor);
            }
        }

        public Color AskFullSumColor
        {
            get
            {
                return askFullSumColor;
            }
            set
            {
                askFullSumColor = value; askFullSumBrush?.Dispose(); askFullSumBrush = new SolidBrush(askFullSumColor);
            }
        }

        public Color BidFullSumColor
        {
            get
            {
                return bidFullSumColor;
            }
            set
            {
                bidFullSumColor = value; bidFullSumBrush?.Dispose(); bidFullSumBrush = new SolidBrush(bidFullSumColor);
            }
        }

        public VolumeBarPainter(RowScale scale)
        {
            visible = true;
            // At 50 every row bar is drawn at half of the length its ratio alone would give.
            barWidthPercent = 50;

            this.scale = scale;
        }

        public void ThemeChanged()
        {
            // Setting the properties rather than the fields means each assignment also rebuilds
            // its brush, so calling this after a theme switch refreshes every brush used by
            // DrawVolumes.
            BidFullSumColor = AppContext2.Instance.ThemeColors.Colors.Scalper_IncreaseVolumeIndicator_BidFullSumColor;
            AskFullSumColor = AppContext2.Instance.ThemeColors.Colors.Scalper_IncreaseVolumeIndicator_AskFullSumColor;
            AskBackgroundColor = AppContext2.Instance.ThemeColors.Colors.Scalper_IncreaseVolumeIndicator_AskBackgroundColor;
            BidBackgroundColor = AppContext2.Instance.ThemeColors.Colors.Scalper_IncreaseVolumeIndicator_BidBackgroundColor;
            AskTextColor = AppContext2.Instance.ThemeColors.Colors.Scalper_IncreaseVolumeIndicator_AskTextColor;
            BidTextColor = AppContext2.Instance.ThemeColors.Colors.Scalper_IncreaseVolumeIndicator_BidTextColor;
        }

        public void DrawVolumes(Graphics gr, Rectangle rect, LadderItem[] level2Items, double bidFullSum, double askFullSum,
            bool RoundSizeWithPrecision, int RoundSizeWithPrecision_Value, LotsMode mdLotsMode, Trading.Orders.IInstrument instrument,
            SolidBrush overflowBidBrush, SolidBrush overflowAskBrush)
        {
            // Any exception raised while drawing is caught and ignored, so whatever was painted
            // before it stays as it is.
            try
            {
                if (!visible)
                    return;

                int width = rect.Width;

                // Row count comes from the pixel height, and the loop also stops when the ladder
                // items run out, so it draws the smaller of the two counts.
                int cellsCount = scale.TicksForHeight(rect.Height);
                int rowY = rect.Y;

                int arrLen = level2Items.Length;

                for (int r = 0; r < cellsCount; r++)
                {
                    // Rows are laid out downward from rect.Y, with item index r in row r.
                    rowY = rect.Y + (r * scale.PixelsPerTick);

                    if (r >= arrLen)
                        break;

                    LadderItem item = level2Items[r];

                    // A negative ratio means a full-width bar. Otherwise, with width 200 and ratio
                    // 0.6 the bar is 120 pixels, and the next line cuts it to 60 at 50 percent.
                    int barw = item.CumulativeRatio < 0 ? rect.Width : (int)(item.CumulativeRatio * width);
                    barw = (int)((barWidthPercent / 100d) * barw);

                    // The bar is anchored to the right edge and grows leftward, coloured by the
                    // item's side.
                    gr.FillRectangle(item.IsBid ? bidBackgroundBrush : askBackgroundBrush,
                        rect.Right - barw,
                        rowY,
                        barw,
                        scale.PixelsPerTick);
                }

                // Both total bars are scaled against the larger sum, so the larger side always
                // spans the full width. If both sums are zero both bars are empty.
                var maxs = Math.Max(bidFullSum, askFullSum);

                var rowHeight = scale.PixelsPerTick;
                // Both totals are formatted with the same lot mode and rounding settings as the
                // rest of the ladder.
                var bidFullSumString = Level2QuoteItem.FormatVolume(bidFullSum, mdLotsMode, RoundSizeWithPrecision, RoundSizeWithPrecision_Value, instrument);
                var askFullSumString = Level2QuoteItem.FormatVolume(askFullSum, mdLotsMode, RoundSizeWithPrecision, RoundSizeWithPrecision_Value, instrument);

                // With bid 300, ask 150 and width 200, the bid bar is 200 pixels and the ask bar
                // is 100. The maxs guard avoids dividing by zero.
                var fsw = maxs > 0 ? (int)((bidFullSum / maxs) * width) : 0;
                // The bid total bar sits in the bottom row, measured from rect.Bottom; its height
                // is one pixel short of a row.
                var fsr = new Rectangle(rect.Right - fsw, rect.Bottom - rowHeight, fsw, rowHeight - 1);
                gr.FillRectangle(bidFullSumBrush, fsr);

                // The label goes inside the bar only if its rounded measured width plus 5 pixels
                // of margin fits within the bar length.
                if ((Math.Round(gr.MeasureString(bidFullSumString, valueFont).Width) + 5d) <= fsw)
                {
                    gr.DrawString(bidFullSumString, valueFont, bidTextBrush, fsr, RenderResources.RightCenterFormat);
                }
                else
                {
                    // When the label does not fit, it is drawn right-aligned so that it ends 2
                    // pixels left of the bar. It is centred vertically on the bar and uses the
                    // caller's overflow brush, which keeps it readable against the unfilled
                    // background.
                    gr.DrawString(bidFullSumString, valueFont, overflowBidBrush, (float)(fsr.Left - 2), (float)(fsr.Y + (int)Math.Round((double)fsr.Height / 2d)), RenderResources.RightCenterFormat);
                }

                // The ask bar reuses fsw and fsr, so the bid bar must be finished before these are
                // overwritten.
                fsw = maxs > 0 ? (int)((askFullSum / maxs) * width) : 0;
                // The ask total bar is placed at the top, one pixel down from rect.Y.
                fsr = new Rectangle(rect.Right - fsw, rect.Y + 1, fsw, rowHeight - 1);
                gr.FillRectangle(askFullSumBrush, fsr);

                // The fit test and the overflow fallback mirror the bid label, using the ask
                // brushes.
                if ((Math.Round(gr.MeasureString(askFullSumString, valueFont).Width) + 5d) <= fsw)
                {
                    gr.DrawString(askFullSumString, valueFont, askTextBrush, fsr, RenderResources.RightCenterFormat);
                }
                else
                {
                    gr.DrawString(askFullSumString, valueFont, overflowAskBrush, (float)(fsr.Left - 2), (float)(fsr.Y + (int)Math.Round((double)fsr.Height / 2d)), RenderResources.RightCenterFormat);
                }
            }
            catch
            {
            }
        }
    }
}
