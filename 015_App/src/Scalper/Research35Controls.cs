/*
 * Draws recent quote history onto a price ladder, using a price-to-pixel scale passed to each
 * renderer's constructor. TickRenderer plots bid and ask lines. TimeSalesRenderer draws one dot
 * per trade, coloured by aggressor side and labelled with its size when large. Both start at the
 * right edge with the newest item and step left until the rectangle is full. Colour setters and
 * ThemeChanged rebuild the GDI pens and brushes. Both draw methods clip to the target rectangle,
 * turn on antialiasing, and restore both settings whether or not drawing throws.
 */
using Resources;
using Scaling;
using Positions;
using MarketDepth;
using Instruments2;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

using ScaleX = PriceLadder.PriceLevelCalculator;
using RendererBase = Scalper.PainterBase;
namespace Scalper
{
    public partial class TickRenderer : RendererBase
    {
        public Color BidColor
        {
            get { return bidColor; }
            set
            {
                bidColor = value;
                // A colour change replaces the pen and reapplies the width set through BidLineWidth.
                if (bidPen != null) bidPen.Dispose();
                bidPen = new Pen(bidColor);
                bidPen.Width = bidLineWidth;
            }
        }

        /// <summary>
        /// The new pen takes the current askLineWidth, so a width set earlier survives a colour
        /// change.
        /// </summary>
        public Color AskColor
        {
            get { return askColor; }
            set
            {
                askColor = value;
                if (askPen != null) askPen.Dispose();
                askPen = new Pen(askColor);
                askPen.Width = askLineWidth;
            }
        }

        /// <summary>
        /// Changes the width of the existing pen in place rather than replacing it, so the current
        /// colour is kept.
        /// </summary>
        public int BidLineWidth
        {
            get { return bidLineWidth; }
            set
            {
                bidLineWidth = value;
                bidPen.Width = bidLineWidth;
            }
        }

        public int AskLineWidth
        {
            get { return askLineWidth; }
            set
            {
                askLineWidth = value;
                askPen.Width = askLineWidth;
            }
        }

        /// <summary>
        /// Writes the colour fields directly rather than through BidColor and AskColor, with the
        /// same effect: each pen is disposed and rebuilt with the theme colour and the stored
        /// width.
        /// </summary>
        public void ThemeChanged()
        {
            bidColor = AppContext2.Instance.ThemeColors.Colors.Scalper_Tick_BidColor;
            if (bidPen != null) bidPen.Dispose();
            bidPen = new Pen(bidColor);
            bidPen.Width = bidLineWidth;

            askColor = AppContext2.Instance.ThemeColors.Colors.Scalper_Tick_AskColor;
            if (askPen != null) askPen.Dispose();
            askPen = new Pen(askColor);
            askPen.Width = askLineWidth;
        }

        /// <summary>
        /// Points are one pixel apart and both lines start two pixels wide; the scale maps each
        /// price to a row in DrawTicks.
        /// </summary>
        public TickRenderer(ScaleX scale)
        {
            pointSpacing = 1;
            bidLineWidth = 2;
            askLineWidth = 2;

            tickScale = scale;
        }

        /// <summary>
        /// Walks items from last to first, so the last element is drawn at rect.Right - 2 and each
        /// earlier one moves pointSpacing pixels left. With Left 0, Right 100 and spacing 1, points
        /// land at x = 98 down to 0, and the loop stops at -1 after 99 points.
        /// </summary>
        public void DrawTicks(Graphics gr, Rectangle rect, QuoteSnapshot[] items, int height)
        {
            try
            {
                // Both early returns come before SetClip, so they leave the graphics state
                // untouched.
                if (!enabled) return;
                if (items.Length == 0) return;

                gr.SetClip(rect);
                gr.SmoothingMode = SmoothingMode.AntiAlias;

                int x = rect.Right - 2;

                var bidPoints = new List<Point>();
                var askPoints = new List<Point>();
                for (int i = items.Length - 1; i >= 0; i--)
                {
                    QuoteSnapshot item = items[i];
                    // Each point is mapped using that snapshot's own bid and ask. Adding half of
                    // PixelsPerTick offsets the point by half a row, such as 4 pixels for 8-pixel
                    // rows; integer division makes 7-pixel rows give 3.
                    int bidY = tickScale.PixelForPrice(item.Bid, rect.Y, height, item.Bid, item.Ask) + tickScale.PixelsPerTick / 2;
                    bidPoints.Add(new Point(x, bidY));
                    int askY = tickScale.PixelForPrice(item.Ask, rect.Y, height, item.Bid, item.Ask) + tickScale.PixelsPerTick / 2;
                    askPoints.Add(new Point(x, askY));

                    x -= pointSpacing;
                    if (x < rect.Left) break;
                }

                // DrawLines needs at least two points, so a single snapshot draws nothing.
                if (askPoints.Count > 1) gr.DrawLines(askPen, askPoints.ToArray());
                if (bidPoints.Count > 1) gr.DrawLines(bidPen, bidPoints.ToArray());

                // Smoothing and clip are reset on the normal path and again when an exception is
                // swallowed.
                gr.SmoothingMode = SmoothingMode.None;
                gr.ResetClip();
            }
            catch
            {
                // Any exception during drawing is swallowed, which can leave a partly drawn frame,
                // but smoothing and clip are still restored.
                if (gr != null)
                {
                    gr.SmoothingMode = SmoothingMode.None;
                    gr.ResetClip();
                }
            }
        }
    }

    public partial class TimeSalesRenderer : RendererBase
    {
        /// <summary>
        /// Each colour setter disposes the previous brush and creates a new SolidBrush.
        /// DrawTimeSales picks among the six brushes for each trade.
        /// </summary>
        public Color SellBackColor
        {
            get { return sellBackColor; }
            set
            {
                sellBackColor = value;
                if (sellBackBrush != null) sellBackBrush.Dispose();
                sellBackBrush = new SolidBrush(sellBackColor);
            }
        }

        public Color BuyBackColor
        {
            get { return buyBackColor; }
            set
            {
                buyBackColor = value;
                if (buyBackBrush != null) buyBackBrush.Dispose();
                buyBackBrush = new SolidBrush(buyBackColor);
            }
        }

        public Color SpreadBackColor
        {
            get { return spreadBackColor; }
            set
            {
                spreadBackColor = value;
                if (spreadBackBrush != null) spreadBackBrush.Dispose();
                spreadBackBrush = new SolidBrush(spreadBackColor);
            }
        }

        public Color SellTextColor
        {
            get { return sellTextColor; }
            set
            {
                sellTextColor = value;
                if (sellTextBrush != null) sellTextBrush.Dispose();
                sellTextBrush = new SolidBrush(sellTextColor);
            }
        }

        public Color BuyTextColor
        {
            get { return buyTextColor; }
            set
            {
                buyTextColor = value;
                if (buyTextBrush != null) buyTextBrush.Dispose();
                buyTextBrush = new SolidBrush(buyTextColor);
            }
        }

        public Color SpreadTextColor
        {
            get { return spreadTextColor; }
            set
            {
                spreadTextColor = value;
                if (spreadTextBrush != null) spreadTextBrush.Dispose();
                spreadTextBrush = new SolidBrush(spreadTextColor);
            }
        }

        /// <summary>
        /// Trades under one lot are skipped, and trades of three lots or more get a size label.
        /// Unlabelled dots are 6 pixels wide. The shared StringFormat centres the label on a single
        /// line.
        /// </summary>
        public TimeSalesRenderer(ScaleX scale)
        {
            labelLotsThreshold = 3;
            minLots = 1;

            stringFormat = new StringFormat();
            dotSize = 6;

            timeSalesScale = scale;

            stringFormat.LineAlignment = StringAlignment.Center;
            stringFormat.Alignment = StringAlignment.Center;
            stringFormat.FormatFlags = StringFormatFlags.NoWrap;
        }

        /// <summary>
        /// Goes through the property setters, so every brush is disposed and rebuilt with the theme
        /// colour.
        /// </summary>
        public void ThemeChanged()
        {
            SellBackColor = AppContext2.Instance.ThemeColors.Colors.Scalper_TimeSales_SellBackGroundColor;
            SellTextColor = AppContext2.Instance.ThemeColors.Colors.Scalper_TimeSales_SellTextColor;

            BuyBackColor = AppContext2.Instance.ThemeColors.Colors.Scalper_TimeSales_BuyBackGroundColor;
            BuyTextColor = AppContext2.Instance.ThemeColors.Colors.Scalper_TimeSales_BuyTextColor;

            SpreadBackColor = AppContext2.Instance.ThemeColors.Colors.Scalper_TimeSales_SpreadBackGroundColor;
            SpreadTextColor = AppContext2.Instance.ThemeColors.Colors.Scalper_TimeSales_SpreadTextColor;
        }

        /// <summary>
        /// Unlike DrawTicks, this has no enabled or empty check; an empty array simply skips the
        /// loop. The same current bid and ask go to the scale for every trade. The lots and
        /// rounding parameters only shape the label text through Level2QuoteItem.FormatVolume.
        /// </summary>
        public void DrawTimeSales(Graphics gr, Rectangle rect, Quote3Record[] items, double bid, double ask, Trading.Orders.IInstrument ins, LotsMode ShowSizeInLots, bool RoundSizeWithPrecision, int RoundSizeWithPrecision_Value, int height)
        {
            try
            {
                gr.SetClip(rect);
                gr.SmoothingMode = SmoothingMode.AntiAlias;

                int x = rect.Right - 2;

                for (int i = items.Length - 1; i >= 0; i--)
                {
                    Quote3Record item = items[i];
                    // Thresholds are counted in lots and compared against multiples of
                    // ins.LotSize: with LotSize 100, a size of 50 is skipped.
                    if (item.Trade.Size < minLots * ins.LotSize) continue;

                    int size = dotSize;
                    bool showLabel = false;
                    string text = Level2QuoteItem.FormatVolume(item.Trade.Size, ShowSizeInLots, RoundSizeWithPrecision, RoundSizeWithPrecision_Value, ins);
                    // With LotSize 100, a size of 300 or more is labelled. The dot grows to the
                    // text width plus 6 pixels, so text measuring 20.4 gives Math.Round(26.4) =
                    // 26.
                    if (item.Trade.Size >= labelLotsThreshold * ins.LotSize)
                    {
                        size = (int)Math.Round(gr.MeasureString(text, font).Width + 6);
                        showLabel = true;
                    }

                    // Subtracting half the dot size centres the circle vertically on the trade's
                    // price row.
                    int y = timeSalesScale.PixelForPrice(item.Trade.Price, rect.Y, height, bid, ask) + timeSalesScale.PixelsPerTick / 2 - size / 2;
                    SolidBrush backBrush, textBrush;

                    // Any side other than Sell or Buy uses the spread brushes.
                    switch (item.Side)
                    {
                        case AggressorSide.Sell:
                            backBrush = sellBackBrush;
                            textBrush = sellTextBrush;

                            break;
                        case AggressorSide.Buy:
                            backBrush = buyBackBrush;
                            textBrush = buyTextBrush;

                            break;
                        default:
                            backBrush = spreadBackBrush;
                            textBrush = spreadTextBrush;

                            break;
                    }

                    // The dot's right edge sits at x, so dots extend leftward from the current
                    // position.
                    Rectangle bounds = new Rectangle(x - size, y, size, size);
                    gr.FillEllipse(backBrush, bounds);

                    if (showLabel)
                    {
                        // Moves the text box one pixel right and down inside the circle before
                        // drawing the centred label.
                        bounds.X++;
                        bounds.Y++;

                        gr.DrawString(text, font, textBrush, bounds, stringFormat);
                    }

                    // Leaves a two-pixel gap between dots: a 6-pixel dot drawn at x = 98 moves x
                    // to 90.
                    x -= size + 2;

                    if (x < rect.Left) break;
                }

                gr.SmoothingMode = SmoothingMode.None;
                gr.ResetClip();
            }
            catch
            {
                // Exceptions are swallowed here too, and smoothing and clip are reset so later
                // painting is not affected.
                if (gr != null)
                {
                    gr.SmoothingMode = SmoothingMode.None;
                    gr.ResetClip();
                }
            }
        }
    }
}
