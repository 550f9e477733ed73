/*
 * Accumulates buy and sell trade activity for one instrument and paints it as two opposing bars.
 * Setting Quotes subscribes the indicator to that instrument's trade events, and each incoming
 * message either updates the stored bid/ask or adds to a side's counter. The counters are cleared
 * when the instrument changes, on ResetCounters, or by ResetOnTimeout once the reset interval has
 * passed. DrawImpulse reads the counters and draws a buy band at the top of the given area and a
 * sell band at the bottom.
 */
namespace App.Scalper
{
    using com.TalnoNor.Trading.controls.element.Scalper;
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    public partial class ImpulseIndicator :
    IQuoteListener,
    Localization.IThemeChangeListener
    {
        public Color BuyBarColor
        {
            get
            {
                return this.buyBarColor;
            }
            set
            {
                this.buyBarColor = value;
                // Each color setter also replaces the brush, so the next DrawImpulse paints with
                // the new color.
                this.buyBarBrush = new SolidBrush(value);
            }
        }

        public Color BuyOverflowColor
        {
            get
            {
                return this.buyOverflowColor;
            }
            set
            {
                this.buyOverflowColor = value;
                this.buyOverflowBrush = new SolidBrush(value);
            }
        }

        public Color SellBarColor
        {
            get
            {
                return this.sellBarColor;
            }
            set
            {
                this.sellBarColor = value;
                this.sellBarBrush = new SolidBrush(value);
            }
        }

        public Color SellOverflowColor
        {
            get
            {
                return this.sellOverflowColor;
            }
            set
            {
                this.sellOverflowColor = value;
                this.sellOverflowBrush = new SolidBrush(value);
            }
        }

        public Calendar.Instrument2 Quotes
        {
            get
            {
                return this.quotes;
            }
            set
            {
                // The order matters: the old instrument is unsubscribed before the swap, so its
                // trades cannot reach the counters after they are reset for the new one. A null
                // value leaves the indicator unsubscribed.
                this.UnsubscribeQuotes();
                this.quotes = value;
                // The reset stamp uses the same tick clock that ResetOnTimeout compares against.
                this.ResetCounters(com.TalnoNor.Trading.util.Utils.GetCurrentTime().Ticks);
                this.SubscribeQuotes();
            }
        }

        public ImpulseIndicator()
        {
            // A side's bar is full when its counter reaches this value, for example 50 trades in
            // ByAmount mode. Anything above it is drawn as overflow blocks.
            this.maxValue = 50.0;
            // The interval is in milliseconds. ResetOnTimeout multiplies it by 10000 ticks per
            // millisecond.
            this.resetInterval = 60000L;
            // Each band takes this percentage of half the drawing height.
            this.heightPercent = 30;
        }

        public void ThemeChanged()
        {
            // The fields are written directly rather than through the color setters, so the
            // palette's own brushes are used instead of new SolidBrush instances.
            this.buyBarColor = ThemeManager.Current2().ThemePalette.Scalper_ImpulceIndicator_BuyBarColor;
            this.sellBarColor = ThemeManager.Current2().ThemePalette.Scalper_ImpulceIndicator_SellBarColor;
            this.buyOverflowColor = ThemeManager.Current2().ThemePalette.Scalper_ImpulceIndicator_BuyBarOverflowColor;
            this.sellOverflowColor = ThemeManager.Current2().ThemePalette.Scalper_ImpulceIndicator_SellBarOverflowColor;
            this.buyBarBrush = ThemeManager.Current2().ThemePalette.Scalper_ImpulceIndicator_BuyBarBrushAsync;
            this.sellBarBrush = ThemeManager.Current2().ThemePalette.Scalper_ImpulceIndicator_SellBarBrushAsync;
            this.buyOverflowBrush = ThemeManager.Current2().ThemePalette.Scalper_ImpulceIndicator_BuyBarOverflowBrushAsync;
            this.sellOverflowBrush = ThemeManager.Current2().ThemePalette.Scalper_ImpulceIndicator_SellBarOverflowBrushAsync;
            this.borderPen = new Pen(ThemeManager.Current2().ThemePalette.Scalper_ImpulceIndicator_BorderPenColor);
        }

        private void SubscribeQuotes()
        {
            // Only trade events are requested. Bid/ask updates still reach newQuote as
            // Quote2Message.
            this.quotes?.SubscribeListener(this, QuoteEvent.Trades);
        }

        private void UnsubscribeQuotes()
        {
            this.quotes?.UnsubscribeListener(this, QuoteEvent.Trades);
        }

        public void DrawImpulse(Graphics gr, Rectangle rect)
        {
            try
            {
                if (!this.enabled)
                    return;
                // This is the height of each band. For example, 30% of a 200 px area gives
                // (30/100*200/2) = 30 px.
                int num = (int) ((double) this.heightPercent / 100.0 * (double) rect.Height / 2.0);
                Rectangle rectangle = new Rectangle(rect.X, rect.Y, rect.Width, num);
                double num2 = this.buyVolume / this.maxValue;
                // The clip is made one pixel larger than the band so that DrawRectangle's right
                // and bottom border lines are not cut off, then the band is restored.
                rectangle.Inflate(1, 1);
                gr.SetClip(rectangle);
                rectangle.Inflate(-1, -1);
                if (num2 <= 1.0)
                {
                    // The buy bar grows upward from the band's bottom edge. For example, a ratio
                    // of 0.5 in a 30 px band gives a 15 px bar.
                    int height = (int) (num2 * num);
                    gr.FillRectangle((Brush) this.buyBarBrush, rectangle.X, rectangle.Bottom - height, rectangle.Width, height);
                }
                else
                {
                    gr.FillRectangle((Brush) this.buyBarBrush, rectangle.X, rectangle.Bottom - num, rectangle.Width, num);
                    if (num2 > 1.0)
                    {
                        // Overflow blocks are stacked upward inside a band inset by 2 px. Each
                        // block's height equals the band width times the remaining ratio, capped
                        // at 1, with 2 px gaps between blocks. For example, a ratio of 2.5 with a
                        // width of 10 gives blocks of 10, 10 and 5 px. The loop stops when the
                        // ratio is used up or the band top is passed.
                        rectangle.Inflate(0, -2);
                        for (int y = rectangle.Bottom; num2 > 0.0 && y > rectangle.Y; y -= 2)
                        {
                            double num3 = num2 > 1.0 ? 1.0 : num2;
                            int num4 = (int) Math.Round((double) rectangle.Width * num3);
                            num2 -= num3;
                            y -= num4;
                            Rectangle rect1 = new Rectangle(rectangle.X, y, rectangle.Width, num4);
                            rect1.Inflate(-1, 0);
                            rect1.X++;
                            rect1.Width--;
                            gr.FillRectangle((Brush) this.buyOverflowBrush, rect1);
                        }
                        rectangle.Inflate(0, 2);
                    }
                }
                gr.DrawRectangle(this.borderPen, rectangle);
                // The sell band sits at the bottom of the area, one pixel up, and its bar grows
                // downward from the band's top edge.
                Rectangle rect2 = new Rectangle(rect.X, rect.Bottom - num - 1, rect.Width, num);
                double num6 = this.sellVolume / this.maxValue;
                rect2.Inflate(1, 1);
                gr.SetClip(rect2);
                rect2.Inflate(-1, -1);
                if (num6 <= 1.0)
                {
                    int height = (int) (num6 * num);
                    gr.FillRectangle((Brush) this.sellBarBrush, rect2.X, rect2.Top, rect2.Width, height);
                }
                else
                {
                    gr.FillRectangle((Brush) this.sellBarBrush, rect2.X, rect2.Top, rect2.Width, num);
                    // Unlike the buy side, the clip is narrowed to the inset band, so overflow
                    // blocks cannot draw over the 2 px margins. Block heights here are truncated
                    // rather than rounded.
                    rect2.Inflate(0, -2);
                    gr.SetClip(rect2);
                    for (int y = rect2.Top; num6 > 0.0 && y < rect2.Bottom; y += 2)
                    {
                        double num3 = num6 > 1.0 ? 1.0 : num6;
                        int num4 = (int) ((double) rect2.Width * num3);
                        num6 -= num3;
                        y += num4;
                        Rectangle rect1 = new Rectangle(rect2.X, y - num4, rect2.Width, num4);
                        rect1.Inflate(-1, 0);
                        rect1.X++;
                        rect1.Width--;
                        gr.FillRectangle((Brush) this.sellOverflowBrush, rect1);
                    }
                    rect2.Inflate(0, 2);
                }
                gr.DrawRectangle(this.borderPen, rect2);
                gr.ResetClip();
            }
            catch
            {
            }
        }

        public void newQuote(com.TalnoNor.Trading.message.QuoteMessage message)
        {
            if (message is com.TalnoNor.Trading.message.Quote3Message)
            {
                com.TalnoNor.Trading.message.Quote3Message quote3Message = message as com.TalnoNor.Trading.message.Quote3Message;

                // The trade is classified against the bid/ask stored from the most recent
                // Quote2Message, so classification depends on quote updates arriving before the
                // trades.
                AggressorSide num = ScalperControl.ClassifyAggressor(quote3Message, this.bidPrice, this.askPrice);
                // Trades with an unknown aggressor are counted on the buy side.
                if (num == AggressorSide.Buy || num == AggressorSide.Unkown)
                {
                    // ByAmount counts trades. Any other mode adds the trade size.
                    if (this.indicatorType == ImpulseIndicatorType.ByAmount)
                        ++this.buyVolume;
                    else
                        this.buyVolume += (double) quote3Message.Size;
                }
                if (num == AggressorSide.Sell)
                {
                    if (this.indicatorType == ImpulseIndicatorType.ByAmount)
                        ++this.sellVolume;
                    else
                        this.sellVolume += (double) quote3Message.Size;
                }
            }
            else if (message is com.TalnoNor.Trading.message.Quote2Message)
            {
                // A bid/ask message only refreshes the stored prices and never changes the
                // counters.
                this.bidPrice = ScalperControl.GetBidPrice(this.Quotes, this.account);
                this.askPrice = ScalperControl.GetAskPrice(this.Quotes, this.account);
            }
        }

        public void ResetOnTimeout(long currentTime)
        {
            // For example, with the default 60000 ms interval, the counters are reset only after
            // 600,000,000 ticks, or 60 s, have passed since the last reset. currentTime must use
            // the same tick clock as the Quotes setter.
            if (currentTime - this.lastResetTicks < this.resetInterval * 10000L)
                return;
            this.ResetCounters(currentTime);
        }

        public void ResetCounters(long tick)
        {
            this.lastResetTicks = tick;
            this.buyVolume = 0.0;
            this.sellVolume = 0.0;
        }
    }
}
