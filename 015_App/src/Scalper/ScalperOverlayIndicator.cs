/*
 * Draws a price line over a DOM ladder. Quote messages arriving through newQuote append prices to
 * a capped list, and Draw later copies that list and plots it right to left through the ladder's
 * price-to-pixel calculator, with a percent-change label at the newest point. The Instrument
 * setter moves the quote subscription and resets state, and InitializeFromInstrument takes the
 * anchor price from the PriceSource code (1 bid, 1000 ask, otherwise last price). The quote path
 * and the draw path share pricePoints under a lock. Draw also moves the ladder toward the anchor
 * one queued centre per call, raising NeedRedraw until the queue is empty.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Core2;
using Instruments2;

namespace Scalper
{
    /// <summary>
    /// DOM overlay indicator.
    /// </summary>
    public partial class ScalperOverlayIndicator : IQuoteListener, IDisposable, IThemeListener
    {
        /// <summary>
        /// Color of сhart.
        /// </summary>
        public Color OverlayColor
        {
            get { return overlayColor; }
            set
            {
                overlayColor = value;
                
                // Each style change rebuilds every pen and brush, so setting colour, width and
                // dash one after another builds three sets.
                UpdateDrawingTools();
            }
        }

        /// <summary>
        /// Line width of сhart.
        /// </summary>
        public int LineWidth
        {
            get { return lineWidth; }
            set
            {
                lineWidth = value;
                UpdateDrawingTools();
            }
        }

        /// <summary>
        /// Pen style.
        /// </summary>
        public int LineDash
        {
            get { return lineDash; }
            set
            {
                lineDash = value;
                UpdateDrawingTools();
            }
        }

        /// <summary>
        /// Anchor type. Bid, Last, Ask
        /// </summary>
        public int PriceSource
        {
            get { return priceSource; }
            set
            {
                // Only a real change resets. The subscription is kept because the instrument is
                // the same, but the recorded points are dropped and the anchor is taken again for
                // the new source.
                if (priceSource != value)
                {
                    priceSource = value;
                    ResetState();
                   
                    InitializeFromInstrument(instrument);
                }
            }
        }

        /// <summary>
        /// Instrument to build chart.
        /// </summary>
        public Trading.Orders.IInstrument Instrument
        {
            get { return instrument; }
            set
            {
                if (!ReferenceEquals(instrument, value))
                {
                    // Unsubscribe reads the instrument field, so it has to run before the field is
                    // replaced. Subscribe runs last, so the first quotes arrive on cleared state.
                    Unsubscribe();
                    instrument = value;
                    ResetState();
                    
                    InitializeFromInstrument(instrument);
                    Subscribe();
                }
            }
        }

        /// <summary>
        /// Clears history, queued recentre steps, anchor, label, aggressor side and bid/ask, but
        /// not the scale or recenterDone. Both callers follow it with InitializeFromInstrument.
        /// </summary>
        private void ResetState()
        {
            pricePoints.Clear();
            pendingCenters.Clear();
            anchorPrice = 0;
            changeLabel = string.Empty;
            lastSide = AggressorSide.Unknown;

            lastBid = 0;
            lastAsk = 0;
        }


        /// <summary>
        /// Create instance of overlay indicator.
        /// </summary>
        public ScalperOverlayIndicator(int number)
        {
            lineWidth = 1;
            // 4 is the Bid & Ask code tested in newQuote. With it the line follows trade prices
            // from Quote3Message, and Quote1Message only updates bid and ask.
            priceSource = 4;

            showChangeLabel = true;
            pricePoints = new List<PricePoint>();
            // Cap on kept points. newQuote drops the oldest once the cap is passed.
            maxPoints = 2000;
            scale = new PriceLadder.PriceLevelCalculator();
            // Horizontal pixels between adjacent points of the line.
            pointSpacing = 2;
            pendingCenters = new Queue<double>();
            lastSide = AggressorSide.Unknown;
            rightMarginPercent = 10;
            indicatorNumber = number;
        }


        /// <summary>
        /// Change theme.
        /// </summary>
        public void ThemeChanged()
        {

            // Only numbers 1 to 3 map to a theme colour. Any other number keeps the current
            // colour, yet the tools are still rebuilt. The field is set directly so that the
            // rebuild happens once.
            if (indicatorNumber == 1)
                overlayColor = AppContext2.Instance.ThemeColors.Colors.Scalper_OverlayIndicator_1_Color;
            else if (indicatorNumber == 2)
                overlayColor = AppContext2.Instance.ThemeColors.Colors.Scalper_OverlayIndicator_2_Color;
            else if (indicatorNumber == 3)
                overlayColor = AppContext2.Instance.ThemeColors.Colors.Scalper_OverlayIndicator_3_Color;
            UpdateDrawingTools();
        }

        private void UpdateDrawingTools()
        {
            // New pens and brushes are created on every colour, width or dash change, and the old
            // ones are disposed here.
            linePen?.Dispose();
            labelBackBrush?.Dispose();
            labelTextBrush?.Dispose();
            linePen = new Pen(OverlayColor, LineWidth);
            linePen = com.TalnoNor.Trading.util.Utils.ApplyLineStyle(linePen, LineDash);
            labelBackBrush = new SolidBrush(OverlayColor);
            // The label text: black or white, whichever reads better on the overlay colour.
            labelTextBrush = new SolidBrush(ChartStyles.ColorHelper.GetContrastColor(OverlayColor));
        }

        /// <summary>
        /// Draw Chart.
        /// </summary>
        public void Draw(Graphics gr, Rectangle rect, int scalperScale_TickHeight, int height)
        {
            try
            {
                // Tick height is stored before the enabled check, so the calculator follows the
                // ladder's zoom even while the overlay is not drawn.
                scale.PixelsPerTick = scalperScale_TickHeight;

                if (!drawEnabled)
                    return;

                drawRect = rect;
                gr.SetClip(rect);
                gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

                // The top price stays 0 until there is a real rectangle and an anchor price; the
                // first such draw centres the ladder on the anchor.
                if (scale.BasePrice == 0 && (!rect.IsEmpty && anchorPrice != 0))
                    scale.Recenter(rect, (decimal)anchorPrice);

                var r = rect.Right - 2;
                // Keeps a right margin. For example, Right 300 and Width 300 give r = 298 - 30 =
                // 268.
                r -= (int)(rightMarginPercent / 100.0 * rect.Width);
                var points = new List<Point>();

                PricePoint[] pts;
                // Copies the list under the same lock newQuote uses, so quotes can keep adding
                // points while this draw works from the copy.
                lock (pricePoints)
                {
                    pts = pricePoints.ToArray();
                }

                // Checks at most once per pass whether the anchor has drifted near the edge of the
                // visible ladder. If so, it queues intermediate centre prices, and the end of Draw
                // applies them one per call.
                if ((scale.TickSize != 0) && !recenterDone && anchorPrice != 0 && scale.BasePrice != 0)
                {
                    var centerPrice = scale.PriceAtPixel(rect.Y + rect.Height / 2, rect.Y, height, lastBid, lastAsk);
                    var visibleRange = scale.RoundPrice(anchorPrice);

                    // The signed tick distance from the centre down to the anchor is positive
                    // while the anchor lies below the centre.
                    var ticksTillBottom = (int)(scale.Instrument.CaclulateTicks(centerPrice, (decimal)anchorPrice - (decimal)centerPrice, false) * (decimal)Math.Sign(centerPrice - anchorPrice));

                    // An anchor fewer than 3 ticks below the centre, or above it, queues centres
                    // stepping upward from the current centre until they reach the rounded anchor.
                    if (ticksTillBottom < 3)
                    {
                        var currentPrice = (decimal)centerPrice;
                        while (currentPrice < (decimal)visibleRange)
                        {
                            pendingCenters.Enqueue((double)currentPrice);
                            currentPrice += (decimal)scale.NextPrice((double)currentPrice, PriceDirection.Up);
                        }
                    }
                    else
                    {
                        // Otherwise the signed distance from the anchor up to the top price
                        // decides. Within 3 ticks, centres are queued stepping downward while they
                        // stay at or above the rounded anchor.
                        var ticksTillTop = (int)(scale.Instrument.CaclulateTicks(anchorPrice,
                       (decimal)scale.BasePrice - (decimal)anchorPrice, false) * (decimal)Math.Sign(anchorPrice - scale.BasePrice));
                        if (ticksTillTop <= 3)
                        {
                            var currentPrice1 = (decimal)centerPrice;
                            while (currentPrice1 >= (decimal)visibleRange)
                            {
                                pendingCenters.Enqueue((double)currentPrice1);
                                currentPrice1 -= (decimal)scale.NextPrice((double)currentPrice1, PriceDirection.Down);
                            }
                        }
                    }
                    // This is set even when nothing was queued. It is cleared only once a draw
                    // finds the queue empty.
                    recenterDone = true;
                }

                if (pts.Length > 0 && showChangeLabel)
                {
                    var h = 12;
                    // The label is 12 pixels high and as wide as its text plus 5 pixels. It is
                    // placed at the newest point's price, offset by half a tick so that it sits in
                    // the middle of the row.
                    var w = (int)Math.Round(gr.MeasureString(changeLabel, labelFont).Width, 0) + 5;
                    var y = scale.PixelForPrice(pts[pts.Length - 1].Price, rect.Y, height, lastBid, lastAsk) + scale.PixelsPerTick / 2;
                    var tickSizeRect = new Rectangle(r - w, y - h / 2, w, h);
                    gr.FillRectangle(labelBackBrush, tickSizeRect);
                    gr.DrawString(changeLabel, labelFont, labelTextBrush, tickSizeRect, RenderResources.CenterFormat);
                    // Moves the line's starting x left of the label, so the line ends at the
                    // label's left edge with a 2-pixel gap.
                    r -= w + 2;
                }


                // Goes from newest to oldest, placing points from right to left pointSpacing
                // pixels apart.
                for (var i = pts.Length - 1; i >= 0; i--)
                {

                    var p =
                        scale.PixelForPrice(pts[i].Price, rect.Y, height, lastBid, lastAsk) +
                        scale.PixelsPerTick / 2;
                    points.Add(new Point(r, p));
                    r -= pointSpacing;
                    // Older points that would fall past the left edge are not drawn.
                    if (r < rect.Left)
                        break;
                }

                // DrawLines needs at least two points, so a single price draws no line.
                if (points.Count > 1)
                    gr.DrawLines(linePen, points.ToArray());
                gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                gr.ResetClip();

                // Applies one queued centre per draw and asks for another redraw, which spreads
                // the recentring over successive frames. When the queue is empty the check above
                // may run again.
                if (pendingCenters.Count > 0)
                {
                    var d = pendingCenters.Dequeue();
                    scale.Recenter(rect, (decimal)d);
                    NeedRedraw?.Invoke(this, EventArgs.Empty);
                }
                else
                    recenterDone = false;


            }
            catch
            {
            }
        }

        /// <summary>
        /// With no instrument, tick size, top price and anchor become 0, and Draw then skips both
        /// recentre steps. scale.Instrument keeps its previous value.
        /// </summary>
        private void InitializeFromInstrument(Trading.Orders.IInstrument ins)
        {
            if (ins == null)
            {
                scale.BasePrice = 0;
                scale.TickSize = 0;
                anchorPrice = 0;
                return;
            }


            scale.TickSize = ins.PointSize;
            scale.Instrument = ins;

            if (ins.LastQuote == null) //if no quote is available reset to zero.
            {
                scale.BasePrice = 0;
                anchorPrice = 0;
                return;
            }
            else
                scale.BasePrice = 0;//Scalper center

            // Both branches above leave the top price at 0, so the next Draw with a non-empty
            // rectangle centres the ladder on this anchor.
            if (priceSource == 1) //Last Bid
                anchorPrice = ins.LastQuote.Bid;
            else if (priceSource == 1000) //last Ask
                anchorPrice = ins.LastQuote.Ask;
            else
                anchorPrice = ins.Level1.getLastPrice(sessionDay, true);
        }

        /// <summary>
        /// Adds and removes handlers without a lock. If another thread changes NeedRedraw between
        /// the read and the swap, CompareExchange returns the other value and the loop retries with
        /// it.
        /// </summary>
        public event EventHandler RedrawRequested
        {
            add
            {
                EventHandler before;
                EventHandler after;
                do
                {
                    before = NeedRedraw;
                    EventHandler combined = (EventHandler)Delegate.Combine(before, value);
                    after = System.Threading.Interlocked.CompareExchange(ref NeedRedraw, combined, before);
                }
                while (after != before);
            }
            remove
            {
                EventHandler before;
                EventHandler after;
                do
                {
                    before = NeedRedraw;
                    EventHandler combined = (EventHandler)Delegate.Remove(before, value);
                    after = System.Threading.Interlocked.CompareExchange(ref NeedRedraw, combined, before);
                }
                while (after != before);
            }
        }

        private void Subscribe()
        {
            // Does nothing when no instrument is set. Unsubscribe does the same.
            instrument?.SubscribeListener((IQuoteListener)this, TradeHistory.SubscriptionFlags.Quotes, TradeHistory.SubscriptionSource.Default, true);
        }

        private void Unsubscribe()
        {
            instrument?.UnsubscribeListener((IQuoteListener)this, TradeHistory.SubscriptionFlags.Quotes, TradeHistory.SubscriptionSource.Default);
        }


        /// <summary>
        /// Add new price.
        /// </summary>
        public void newQuote(com.TalnoNor.Trading.message.QuoteMessage message)
        {
            var price = 0.0;
            if (message is com.TalnoNor.Trading.message.Quote1Message)
            {
                var q1 = (com.TalnoNor.Trading.message.Quote1Message)message;

                dayInfo = InstrumentDayInfo2.GetInfo(sessionDay, instrument);

                // Bid and ask are kept for every source because the price-to-pixel mapping and
                // trade-side classification both use them.
                lastBid = q1.Bid;
                lastAsk = q1.Ask;

                // Returns before the change label and the redraw request, so a bid/ask update
                // alone does not repaint in this mode.
                if (PriceSource == 4) //It's default option - Bid & Ask
                    return;

                // A point is recorded only when the chosen side's price differs from the anchor,
                // so repeated identical quotes add nothing.
                if (PriceSource == 1 && anchorPrice != q1.Bid)
                {
                    price = q1.Bid;
                    anchorPrice = price;
                }
                else if (PriceSource == 1000 && anchorPrice != q1.Ask)
                {
                    price = q1.Ask;
                    anchorPrice = price;
                }
            }
            else if (message is com.TalnoNor.Trading.message.Quote3Message)
            {
                // For Bid and Ask sources the trade messages are ignored. Any other source code
                // takes trade prices.
                if (PriceSource == 1 || PriceSource == 1000) //If it's Bid or Ask - don't process Quote3Message because Level1 updates it.
                    return;

                var q3 = (com.TalnoNor.Trading.message.Quote3Message)message;

                var lastTapeType = ScalperControl.ClassifyTradeSide(q3, lastBid, lastAsk);

                // A repeated price still adds a point if the aggressor side changed, so the list
                // can hold consecutive equal prices.
                if (anchorPrice != q3.Price || lastTapeType != lastSide)
                {
                    price = q3.Price;
                    anchorPrice = price;
                    lastSide = lastTapeType;
                }
            }

            if (price != 0)
            {
                var pp = new PricePoint(price);
                lock (pricePoints)
                {
                    pricePoints.Add(pp);
                    // Trims from the front inside the lock, keeping the newest maxPoints (2000 by
                    // default).
                    while (pricePoints.Count > maxPoints)
                        pricePoints.RemoveAt(0);
                }
            }

            if (instrument != null)
            {
                var l1ChangePercent = instrument.Level1.getChangePercent(global::Charting.UserSession.Current.GetSettings().GetChangeBase());

                var pLast = com.TalnoNor.Trading.util.Utils.ValueOrDefault(l1ChangePercent, double.NaN);

                // A value of 1.234 becomes "1.23%". NaN keeps the previous label text.
                changeLabel = !double.IsNaN(pLast)
                    ? "" + pLast.ToString("F2") + "%"
                    : changeLabel;
            }

            // Raised after every handled quote except the early returns above, even when no point
            // was added.
            NeedRedraw?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            // Goes through the property, which unsubscribes and resets state before the drawing
            // tools are disposed.
            Instrument = null;
            linePen?.Dispose();
            labelBackBrush?.Dispose();
            labelTextBrush?.Dispose();
        }
    }
}
