/*
 * Paints two scalper chart overlays from right to left: bid and ask lines from a tick array, and
 * volume bubbles from time-and-sales trades. Each painter maps prices to pixel rows through the
 * PriceScale it is given and holds its own pens or brushes. The color properties and ThemeChanged
 * rebuild those pens and brushes from the current theme. The newest data is drawn at the right
 * edge, and older data moves left until the clip rectangle is full. Each draw sets the clip and
 * anti-aliasing on the Graphics and turns both off once drawing completes.
 */
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.util;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Scalper
{
#pragma warning disable
    public partial class BidAskLinePainter : Globals.IThemeLocalizable
    {
        /// <summary>
        /// Setting a color replaces the pen and reapplies the line width.
        /// </summary>
        public Color BidColor
        {
            get { return bidColor; }
            set
            {
                bidColor = value;
                if (bidPen != null) bidPen.Dispose();
                bidPen = new Pen(bidColor);
                bidPen.Width = (float)bidLineWidth;
            }
        }

        /// <summary>
        /// Works like BidColor: the old pen is disposed and replaced by one that uses the current
        /// ask width.
        /// </summary>
        public Color AskColor
        {
            get { return askColor; }
            set
            {
                askColor = value;
                if (askPen != null) askPen.Dispose();
                askPen = new Pen(askColor);
                askPen.Width = (float)askLineWidth;
            }
        }

        public int BidLineWidth
        {
            get { return bidLineWidth; }
            set
            {
                bidLineWidth = value;
                // Reads the existing pen, so a color property or ThemeChanged must run before a
                // width is set.
                bidPen.Width = (float)bidLineWidth;
            }
        }

        public int AskLineWidth
        {
            get { return askLineWidth; }
            set
            {
                askLineWidth = value;
                askPen.Width = (float)askLineWidth;
            }
        }
        /// <summary>
        /// Reads both colors from the current theme and builds new pens at the stored widths. It
        /// assigns the fields directly instead of going through the color setters.
        /// </summary>
        public void ThemeChanged()
        {
            bidColor = Session.AppStyle.GetInstance().Theme.Colors.Scalper_Tick_BidColor;
            bidPen = new Pen(bidColor);
            bidPen.Width = (float)bidLineWidth;
            askColor = Session.AppStyle.GetInstance().Theme.Colors.Scalper_Tick_AskColor;
            askPen = new Pen(askColor);
            askPen.Width = (float)askLineWidth;
        }

        /// <summary>
        /// Starts with one pixel per tick and two-pixel lines. No pens are created here, so
        /// ThemeChanged or the color properties must run before drawing or setting widths.
        /// </summary>
        public BidAskLinePainter(Charting.PriceScale scale)
        {
            stepWidth = 1;
            bidLineWidth = 2;
            askLineWidth = 2;
            scaleItself = scale;
        }

        public void DrawBidAskLines(Graphics gr, Rectangle rect, BidAskTick[] items, int height)
        {

            try
            {

                // A disabled painter or an empty array returns before the clip is touched.
                if (!isEnabled)
                {
                    return;
                }

                if (items.Length == 0)
                    return;

                gr.SetClip(rect);
                gr.SmoothingMode = SmoothingMode.AntiAlias;

                // Starts two pixels inside the right edge.
                int xOffset = rect.Right - 2;

                List<Point> pointsBid = new List<Point>();
                List<Point> pointsAsk = new List<Point>();

                // Walks from the last tick backwards, one stepWidth per tick. With a rectangle
                // spanning 0 to 200, this adds points at x = 198 down to 0, which is 199 per line,
                // and then stops.
                for (int i = items.Length - 1; i >= 0; i--)
                {
                    BidAskTick item = items[i];
                    // Adds half a row to the mapped y so the line runs through the middle of the
                    // price row.
                    int yOffset = scaleItself.PriceToY(item.Bid, rect.Y, height, item.Bid, item.Ask) + scaleItself.RowHeight / 2;
                    pointsBid.Add(new Point(xOffset, yOffset));

                    int yOffset2 = scaleItself.PriceToY(item.Ask, rect.Y, height, item.Bid, item.Ask) + scaleItself.RowHeight / 2;
                    pointsAsk.Add(new Point(xOffset, yOffset2));

                    xOffset -= stepWidth;

                    if (xOffset < rect.Left)
                        break;
                }

                // DrawLines needs at least two points, so a single tick throws and is swallowed by
                // the catch, which restores the clip and smoothing mode.
                gr.DrawLines(askPen, pointsAsk.ToArray());
                // The ask line is drawn first, so the bid line sits on top where the two overlap.
                gr.DrawLines(bidPen, pointsBid.ToArray());
                gr.SmoothingMode = SmoothingMode.None;

                gr.ResetClip();
            }
            catch
            {
                gr.SmoothingMode = SmoothingMode.None;
                gr.ResetClip();
            }
        }
    }

    public partial class VolumeBubblePainter : Globals.IThemeLocalizable
    {
        /// <summary>
        /// Each color setter disposes the old brush before replacing it, so ThemeChanged can be
        /// called repeatedly.
        /// </summary>
        public Color SellBackgroundColor
        {
            get { return sellBackColor; }
            set
            {
                sellBackColor = value;
                if (sellBackBrush != null) sellBackBrush.Dispose();
                sellBackBrush = new SolidBrush(sellBackColor);
            }
        }

        public Color BuyBackgroundColor
        {
            get { return buyBackColor; }
            set
            {
                buyBackColor = value;
                if (buyBackBrush != null) buyBackBrush.Dispose();
                buyBackBrush = new SolidBrush(buyBackColor);
            }
        }

        public Color SpreadBackgroundColor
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
        /// By default, trades under one lot are skipped, trades of three lots or more get a
        /// labelled bubble, and the rest get a six-pixel dot. The label is centred on a single
        /// unwrapped line.
        /// </summary>
        public VolumeBubblePainter(Charting.PriceScale scale)
        {

            largeSizeLots = 3.0;
            minSizeLots = 1.0;
            textFormat = new StringFormat();
            bubbleSize = 6;
            scaleItself = scale;
            textFormat.LineAlignment = StringAlignment.Center;
            textFormat.Alignment = StringAlignment.Center;
            textFormat.FormatFlags = StringFormatFlags.NoWrap;

        }

        /// <summary>
        /// Goes through the color properties, so each old brush is disposed as its replacement is
        /// made.
        /// </summary>
        public void ThemeChanged()
        {
            SellBackgroundColor = Session.AppStyle.GetInstance().Theme.Colors.Scalper_TimeSales_SellBackGroundColor;
            SellTextColor = Session.AppStyle.GetInstance().Theme.Colors.Scalper_TimeSales_SellTextColor;
            BuyBackgroundColor = Session.AppStyle.GetInstance().Theme.Colors.Scalper_TimeSales_BuyBackGroundColor;
            BuyTextColor = Session.AppStyle.GetInstance().Theme.Colors.Scalper_TimeSales_BuyTextColor;
            SpreadBackgroundColor = Session.AppStyle.GetInstance().Theme.Colors.Scalper_TimeSales_SpreadBackGroundColor;
            SpreadTextColor = Session.AppStyle.GetInstance().Theme.Colors.Scalper_TimeSales_SpreadTextColor;
        }


        /// <summary>
        /// Walks trades newest first from the right edge. Bid and ask go only to the scale's price
        /// mapping, and the size display settings only affect how the bubble label is formatted.
        /// </summary>
        public void DrawVolumeBubbles(Graphics gr, Rectangle rect, TimeSalesItem[] items, double bid, double ask
            , Instrument2 ins, Positions.SizeDisplayMode ShowSizeInLots, bool RoundSizeWithPrecision, int RoundSizeWithPrecision_Value
            , int height)
        {


            try
            {
                gr.SetClip(rect);
                gr.SmoothingMode = SmoothingMode.AntiAlias;

                int xOffset = rect.Right - 2;

                for (int i = items.Length - 1; i >= 0; i--)
                {

                    TimeSalesItem item = items[i];

                    // The thresholds are in lots, scaled by the instrument's lot size. With a lot
                    // size of 100, a trade of 50 is skipped and takes no space, 150 gets a plain
                    // dot, and 300 gets a labelled bubble.
                    if (!(item.Trade.Size < minSizeLots * ins.LotSize))
                    {
                        int ellipseWidth = bubbleSize;
                        bool drawText = false;


                        string formattedString;

                        formattedString = OptionBasketUi.SizeFormatter.FormatSize(item.Trade.Size, ShowSizeInLots, RoundSizeWithPrecision, RoundSizeWithPrecision_Value, ins);

                        if (item.Trade.Size >= largeSizeLots * ins.LotSize)
                        {
                            // A labelled bubble is sized to the text width plus six pixels. That
                            // size is used for both width and height, so the bubble stays
                            // circular.
                            ellipseWidth = (int)Math.Round((gr.MeasureString(formattedString, textFont).Width + 6));
                            drawText = true;
                        }

                        // Subtracting half the bubble size centres the bubble vertically on the
                        // price row.
                        int y = scaleItself.PriceToY(item.Trade.Price, rect.Y, height, bid, ask) + scaleItself.RowHeight / 2 - ellipseWidth / 2;

                        SolidBrush brush, foreBrush;
                        // Trades that are neither sell nor buy use the spread colors.
                        if (item.Direction == TradeDirection.Sell)
                        {
                            brush = sellBackBrush;
                            foreBrush = sellTextBrush;
                        }
                        else if (item.Direction == TradeDirection.Buy)
                        {
                            brush = buyBackBrush;
                            foreBrush = buyTextBrush;
                        }
                        else
                        {
                            brush = spreadBackBrush;
                            foreBrush = spreadTextBrush;
                        }

                        Rectangle rectangle = new Rectangle(xOffset - ellipseWidth, y, ellipseWidth, ellipseWidth);
                        gr.FillEllipse(brush, rectangle);

                        if (drawText)
                        {
                            // Moves the text box one pixel right and one pixel down inside the
                            // bubble.
                            rectangle.X += 1; rectangle.Y += 1;
                            gr.DrawString(formattedString, textFont, foreBrush, rectangle, textFormat);

                        }

                        // Moves left by the bubble size plus a two-pixel gap. Skipped trades never
                        // reach this step, so they leave no gap.
                        xOffset -= ellipseWidth + 2;

                        if (xOffset < rect.Left)
                            break;
                    }

                }

                // Drawing state is restored only on this path. The catch below leaves the clip and
                // smoothing mode as they were set.
                gr.SmoothingMode = SmoothingMode.None;

                gr.ResetClip();
            }
            catch { }

        }

    }
#pragma warning restore
}
