/*
 * Tracks the buy and sell volume of trades on one instrument and draws it as two small bars, with
 * buy volume filling a box at the top of a rectangle and sell volume filling a box at the bottom.
 * Setting DataSource moves the quote subscription to the new instrument and zeroes both totals.
 * newQuote then adds to a total for each classified trade, using the bid and ask it stored from
 * earlier price quotes. Callers are expected to call ResetIfExpired regularly so the totals
 * restart each interval, and to call DrawImpulseBars to paint them.
 */
namespace Scalper
{
    using System;
    using System.Drawing;
    using com.TalnoNor.Trading.controls.element.Scalper;
    using com.TalnoNor.Trading.message;
    using com.TalnoNor.Trading.util;
    using Instruments2;
    using Core2;

    public partial class ImpulseIndicator : IQuoteListener, IThemeable
    {
        /// <summary>
        /// Each colour setter also builds a new brush from the colour, so the drawing code always
        /// fills with a brush that matches the colour last set.
        /// </summary>
        public System.Drawing.Color BuyBarColor
        {
            get
            {
                return this.buyBarColor;
            }
            set
            {
                this.buyBarColor = value;
                this.buyBarBrush = new SolidBrush(value);
            }
        }

        public System.Drawing.Color BuyOverflowColor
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

        public System.Drawing.Color SellBarColor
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

        public System.Drawing.Color SellOverflowColor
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

        /// <summary>
        /// The setter takes three steps in order: it drops the listener from the old instrument,
        /// zeroes the totals at the current server time so the new instrument starts from an empty
        /// interval, and subscribes to the new one. A null value unsubscribes and leaves the
        /// indicator with no source.
        /// </summary>
        public IInstrument DataSource
        {
            get
            {
                return this.dataSource;
            }
            set
            {
                this.UnsubscribeQuotes();
                this.dataSource = value;
                this.ResetVolumes(Utils.ServerTime.Ticks);
                this.SubscribeQuotes();
            }
        }

        /// <summary>
        /// Defaults: one full bar equals 50 units of volume, totals reset every 60 000 ms (one
        /// minute), and the two boxes together take 30% of the drawing rectangle's height.
        /// </summary>
        public ImpulseIndicator()
        {
            this.maxVolume = 50.0;
            this.resetIntervalMs = 60000L;
            this.heightPercent = 30;
        }

        /// <summary>
        /// Takes the colours and brushes from the current theme. The brushes come straight from the
        /// theme rather than from the colour setters, and only the border pen is created here.
        /// </summary>
        public void ThemeChanged()
        {
            this.buyBarColor = AppContext2.Instance.ThemeColors.Colors.Scalper_ImpulceIndicator_BuyBarColor;
            this.sellBarColor = AppContext2.Instance.ThemeColors.Colors.Scalper_ImpulceIndicator_SellBarColor;
            this.buyOverflowColor = AppContext2.Instance.ThemeColors.Colors.Scalper_ImpulceIndicator_BuyBarOverflowColor;
            this.sellOverflowColor = AppContext2.Instance.ThemeColors.Colors.Scalper_ImpulceIndicator_SellBarOverflowColor;
            this.buyBarBrush = AppContext2.Instance.ThemeColors.Brushes.ScalperImpulseBuyBarBrush;
            this.sellBarBrush = AppContext2.Instance.ThemeColors.Brushes.ScalperImpulseSellBarBrush;
            this.buyOverflowBrush = AppContext2.Instance.ThemeColors.Brushes.ScalperImpulseBuyBarOverflowBrush;
            this.sellOverflowBrush = AppContext2.Instance.ThemeColors.Brushes.ScalperImpulseSellBarOverflowBrush;
            this.borderPen = new Pen(AppContext2.Instance.ThemeColors.Colors.Scalper_ImpulceIndicator_BorderPenColor);
        }

        private void SubscribeQuotes()
        {
            if (this.dataSource != null)
            {
                this.dataSource.SubscribeListener(this, TradeHistory.SubscriptionFlags.Quotes, TradeHistory.SubscriptionSource.Default, true);
            }
        }

        private void UnsubscribeQuotes()
        {
            if (this.dataSource != null)
            {
                this.dataSource.UnsubscribeListener(this, TradeHistory.SubscriptionFlags.Quotes, TradeHistory.SubscriptionSource.Default);
            }
        }

        /// <summary>
        /// Each box is num pixels high, half of heightPercent of rect.Height. With 30% of a 400 px
        /// rectangle that is 0.3 × 400 / 2 = 60 px. The fill is volume / maxVolume of that height.
        /// When the ratio is above 1, the box is filled completely and extra blocks are stacked
        /// inside it.
        /// </summary>
        public void DrawImpulseBars(Graphics gr, Rectangle rect)
        {
            try
            {
                if (!this.isEnabled)
                {
                    return;
                }
                int num = (int)((double)this.heightPercent / 100.0 * (double)rect.Height / 2.0);
                Rectangle rectangle = new Rectangle(rect.X, rect.Y, rect.Width, num);
                double num2 = this.buyVolume / this.maxVolume;
                // The clip is one pixel larger than the box on each side so that the border drawn
                // with DrawRectangle stays visible. The box is then shrunk back to its own size.
                rectangle.Inflate(1, 1);
                gr.SetClip(rectangle);
                rectangle.Inflate(-1, -1);
                if (num2 <= 1.0)
                {
                    // Partial fill grows up from the bottom of the top box. For example, buyVolume
                    // 25 with maxVolume 50 gives 0.5 × 60 = 30 px.
                    int num3 = (int)(num2 * (double)num);
                    gr.FillRectangle(this.buyBarBrush, rectangle.X, rectangle.Bottom - num3, rectangle.Width, num3);
                }
                else
                {
                    gr.FillRectangle(this.buyBarBrush, rectangle.X, rectangle.Bottom - num, rectangle.Width, num);
                    if (num2 > 1.0)
                    {
                        // Overflow blocks are stacked upward from the bottom, 2 px apart. Each
                        // block is as tall as the box is wide, times the remaining fraction, up to
                        // a fraction of 1. For a ratio of 2.5 that gives two full blocks and one
                        // half block. Stacking stops when the ratio is used up or the top is
                        // reached.
                        rectangle.Inflate(0, -2);
                        for (int i = rectangle.Bottom; num2 > 0.0 && i > rectangle.Y; i -= 2)
                        {
                            double num4 = (num2 > 1.0) ? 1.0 : num2;
                            int num5 = (int)Math.Round((double)rectangle.Width * num4);
                            num2 -= num4;
                            i -= num5;
                            Rectangle rect2 = new Rectangle(rectangle.X, i, rectangle.Width, num5);
                            // Narrows each block by 2 px on the left and 1 px on the right so the
                            // block sits inside the border.
                            rect2.Inflate(-1, 0);
                            rect2.X++;
                            rect2.Width--;
                            gr.FillRectangle(this.buyOverflowBrush, rect2);
                        }
                        rectangle.Inflate(0, 2);
                    }
                }

                gr.DrawRectangle(this.borderPen, rectangle);
                // The sell box lies against the bottom edge of rect, one pixel above rect.Bottom.
                // It fills downward from its top, mirroring the buy box.
                Rectangle rectangle2 = new Rectangle(rect.X, rect.Bottom - num - 1, rect.Width, num);
                double num6 = this.sellVolume / this.maxVolume;
                rectangle2.Inflate(1, 1);
                gr.SetClip(rectangle2);
                rectangle2.Inflate(-1, -1);
                if (num6 <= 1.0)
                {
                    int num7 = (int)(num6 * (double)num);
                    gr.FillRectangle(this.sellBarBrush, rectangle2.X, rectangle2.Top, rectangle2.Width, num7);
                }
                else
                {
                    gr.FillRectangle(this.sellBarBrush, rectangle2.X, rectangle2.Top, rectangle2.Width, num);
                    rectangle2.Inflate(0, -2);
                    gr.SetClip(rectangle2);
                    // Same stacking as for buy, but downward from the top. Block heights are
                    // truncated here, while the buy side rounds them.
                    for (int j = rectangle2.Top; num6 > 0.0 && j < rectangle2.Bottom; j += 2)
                    {
                        double num8 = (num6 > 1.0) ? 1.0 : num6;
                        int num9 = (int)((double)rectangle2.Width * num8);
                        num6 -= num8;
                        j += num9;
                        Rectangle rect3 = new Rectangle(rectangle2.X, j - num9, rectangle2.Width, num9);
                        rect3.Inflate(-1, 0);
                        rect3.X++;
                        rect3.Width--;
                        gr.FillRectangle(this.sellOverflowBrush, rect3);
                    }
                    rectangle2.Inflate(0, 2);
                }

                gr.DrawRectangle(this.borderPen, rectangle2);
                gr.ResetClip();
            }
            catch
            {
            }
        }

        /// <summary>
        /// A Quote3Message is a trade. It is classified as a buy or sell against the bid and ask
        /// last stored by the Quote2Message branch. In ByAmount mode each trade counts as 1;
        /// otherwise the trade size is added. Any other side leaves both totals unchanged.
        /// </summary>
        public void newQuote(QuoteMessage message)
        {
            if (message is Quote3Message)
            {
                Quote3Message quote3Message = message as Quote3Message;
                switch (ScalperControl.ClassifyTradeSide(quote3Message, this.bidPrice, this.askPrice))
                {
                    case AggressorSide.Buy:
                        if (this.indicatorType == ImpulseIndicatorType.ByAmount)
                        {
                            this.buyVolume += 1.0;
                            return;
                        }
                        this.buyVolume += (double)quote3Message.Size;
                        return;
                    case AggressorSide.Sell:
                        if (this.indicatorType == ImpulseIndicatorType.ByAmount)
                        {
                            this.sellVolume += 1.0;
                            return;
                        }
                        this.sellVolume += (double)quote3Message.Size;
                        break;
                    default:
                        return;
                }
            }
            else if (message is Quote2Message)
            {
                // Price quotes change no volume. They only refresh the bid and ask that later
                // trades are classified against.
                this.bidPrice = ScalperControl.GetBidPrice(this.DataSource, this.account);
                this.askPrice = ScalperControl.GetAskPrice(this.DataSource, this.account);
            }
        }

        public void ResetIfExpired(long currentTime)
        {
            // resetIntervalMs is converted to ticks at 10 000 ticks per millisecond, so 60 000 ms
            // is 600 000 000 ticks, or 60 s. currentTime must therefore be in the same tick units
            // as Utils.ServerTime.Ticks.
            if (currentTime - this.lastResetTicks >= this.resetIntervalMs * 10000L)
            {
                this.ResetVolumes(currentTime);
            }
        }

        /// <summary>
        /// Records the reset time that ResetIfExpired measures from, and zeroes both totals.
        /// </summary>
        public void ResetVolumes(long tick)
        {
            this.lastResetTicks = tick;
            this.buyVolume = 0.0;
            this.sellVolume = 0.0;
        }
    }
}
