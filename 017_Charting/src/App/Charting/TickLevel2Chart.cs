/*
 * Overlays order-book depth on a price chart. For each bar whose time interval has a stored
 * snapshot, it paints bid and ask volume sliced into price steps, either as translucent gradient
 * cells or as histogram bars. Snapshots are built by UpdateLevel2, which merges up to bfi bids and
 * asks into one sorted DepthEntry list and stores it in ber under the interval key.
 * OnDepthChanged, newQuote and RefreshIfDue trigger it, and newQuote is throttled through
 * IsUpdateDue unless beu is set. Draw buckets each stored list into price slices, builds
 * LevelColumn objects and hands them to drawGradient or drawHistogram. Properties and callBack
 * expose and apply the user settings that all of these read.
 */
namespace App.Charting
{
    public partial class TickLevel2Chart : global::Charting.ChartElement, Side.ILevel2Listener, Localization.IChartItem
    {
        /// <summary>
        /// Assigning a series must come before any update or drawing, because bet and bes stay null
        /// until then and every other path returns early on null.
        /// </summary>
        public TimeUtils.DepthSeries Series
        {
            get
            {
                return bet;
            }
            set
            {
                // Unsubscribing has to happen while bet still holds the old series, since
                // UnsubscribeLevel2 reads the hub and the key from bet.
                UnsubscribeLevel2();
                if (bet != null)
                {
                    // Detaches OnDepthChanged from the previous series so its depth changes no
                    // longer rebuild snapshots here.
                    bet.__nbc9b4827916c7b39a1ce4888(new TimeUtils.DepthChangedHandler(OnDepthChanged));
                }
                // Snapshots in ber are keyed by the old series' intervals, so they are dropped
                // rather than mixed with the new series.
                ber.Clear();
                bet = null;
                bes = null;
                beu = false;
                // A null value, or a value that fails either check on its
                // __n0d73a8a0efdddce4b1d4465c member, leaves the chart detached with bet and bes
                // null and no subscription.
                if (value == null ||
                    value.__n0d73a8a0efdddce4b1d4465c.__na83610a9039fdec995a391af() != 0 ||
                    !string.IsNullOrEmpty(value.__n0d73a8a0efdddce4b1d4465c.__nb5b667c303ca3434e2a28248()))
                { return; }
                bet = value;
                if (bet != null)
                {
                    bet.__n8799de68792f859d08900823(new TimeUtils.DepthChangedHandler(OnDepthChanged));        // current cash item updating
                    // bes is the instrument that later supplies the level2 cache, LotSize and
                    // value formatting; drawing and updating do nothing while it is null.
                    bes = ((Localization.Level2Instrument)AppCore.ServiceLocator.__n88ab9878d443cf91a51bc8a9().__n9da5bb750a8199ca7dc13853.__n3c0722cb62edbfa459e07457()).__nfd7b26c009fd9c4803a1583d(bet.__n1b32495baa51f098776234bc());
                }
                // beu is read once per assignment; when it is true, newQuote updates on every
                // quote and RefreshIfDue does nothing.
                beu = AppCore.ServiceLocator.__n88ab9878d443cf91a51bc8a9().__n9da5bb750a8199ca7dc13853.DCache.__n7022926e06a0f9862871e01d().IsAllowed("FUNCTION_ALLOW_UPDATE_LEVEL2_EACH_TIME");
                // Subscribing comes last so that bet is already set when SubscribeLevel2 reads it.
                SubscribeLevel2();
            }
        }

        /// <summary>
        /// Handles the case when level2 is changed for current instrument.
        /// </summary>
        private void OnDepthChanged(TimeUtils.DepthSeries cashItem, int oldLength, int newLength)        //updateCashCollection
        {
            // Nothing is rebuilt for an empty series or before the instrument is resolved.
            if (cashItem == null || cashItem.Count == 0 || bes == null) return;
            // Only the newest bar is refreshed; for example, with newLength 120 the snapshot for
            // index 119 is rebuilt.
            UpdateLevel2(newLength - 1);
            // Recording the time here makes a newQuote arriving within bew ticks wait instead of
            // rebuilding again.
            bev = com.TalnoNor.Trading.util.Utils.__n9974e059938eb57de1800c8c().Ticks;
        }

        /// <summary>
        /// Returns/sets the color of non-empty bids entries.
        /// </summary>
        private System.Drawing.Color BidColor
        {
            get
            {
                return bey.Color;
            }
            set
            {
                // The previous brush is disposed before it is replaced, so repeated theme changes
                // do not pile up GDI objects.
                if (bey != null) bey.Dispose();
                bey = new System.Drawing.SolidBrush(value);
            }
        }

        /// <summary>
        /// Returns/sets the color of non-empty asks entries.
        /// </summary>
        private System.Drawing.Color AskColor
        {
            get
            {
                return bez.Color;
            }
            set
            {
                // Same replace-and-dispose rule as BidColor, applied to the ask brush.
                if (bez != null) bez.Dispose();
                bez = new System.Drawing.SolidBrush(value);
            }
        }

        /// <summary>
        /// Returns/sets the color of NEW non-empty bids entries (when they appear for the first time).
        /// </summary>
        private System.Drawing.Color NewBidColor
        {
            get
            {
                return bfa.Color;
            }
            set
            {
                // Replaces and disposes the pen used for the vertical "new entry" line on bid
                // histogram bars.
                if (bfa != null) bfa.Dispose();
                bfa = new System.Drawing.Pen(value);
            }
        }

        /// <summary>
        /// Returns/sets the color of NEW non-empty asks entries (when they appear for the first time).
        /// </summary>
        private System.Drawing.Color NewAskColor
        {
            get
            {
                return bfb.Color;
            }
            set
            {
                // Replaces and disposes the pen used for the vertical "new entry" line on ask
                // histogram bars.
                if (bfb != null) bfb.Dispose();
                bfb = new System.Drawing.Pen(value);
            }
        }

        /// <summary>
        /// Returns/sets the color of fonts.
        /// </summary>
        public System.Drawing.Color FontColor
        {
            get
            {
                return bfe.Color;
            }
            set
            {
                // The font brush is replaced the same way; drawVolumeMarker draws text with bfe.
                if (bfe != null) bfe.Dispose();
                bfe = new System.Drawing.SolidBrush(value);
            }
        }

        public TickLevel2Chart(global::Charting.AdvancedChart2 advancedChart)
        {
            // ber maps an interval key to the merged, sorted depth snapshot last captured for that
            // interval.
            ber = new System.Collections.Generic.Dictionary<long, System.Collections.Generic.List<TimeUtils.DepthEntry>>();
            // bew is the minimum tick difference IsUpdateDue requires between throttled updates.
            bew = 5000000L;
            // Brushes and pens start with Color.Empty and get real colors from ThemeChanged or
            // callBack.
            bey = new System.Drawing.SolidBrush(System.Drawing.Color.Empty);
            bez = new System.Drawing.SolidBrush(System.Drawing.Color.Empty);
            bfa = new System.Drawing.Pen(System.Drawing.Color.Empty);
            bfb = new System.Drawing.Pen(System.Drawing.Color.Empty);
            bfc = new System.Drawing.SolidBrush(System.Drawing.Color.Empty);
            bfe = new System.Drawing.SolidBrush(System.Drawing.Color.Empty);
            bfg = ColoringScheme.Gradient;         // by default
            // bfh is the fixed volume used as the full-intensity reference when the aggregation
            // mode is Custom.
            bfh = 1;                    // 1$
            bfi = 10;                   // 10 orders shown on chart
            bfj = true;                 // volume markers are shown by default
            // bfk is the owning chart; it stores the shared visibility flag read by Visible and
            // Properties.
            bfk = advancedChart;
        }

        /// <summary>
        /// Is called when a new level2 quote arrives.
        /// </summary>
        public void newQuote(com.TalnoNor.Trading.message.QuoteMessage message)
        {
            // Quotes are ignored until a non-empty series and its instrument are available.
            if (Series == null || Series.__n51004b621d1087515750b2e1().Count == 0 || bes == null) return;
            long now;
            // The newest bar is rebuilt right away when the throttle window has passed or beu
            // allows every update.
            if (IsUpdateDue(out now) || beu)
            {
                UpdateLevel2(Series.__n51004b621d1087515750b2e1().Count - 1);
                bev = now;
            }
            else
            {
                // A skipped quote is remembered in bex so that RefreshIfDue can rebuild once the
                // window passes.
                bex = true;
            }
        }

        public override bool Visible
        {
            get
            {
                // Visibility is stored on the owning chart, so the getter ignores base.Visible.
                return bfk.Level2OnChartVisible;
            }
            set
            {
                // Writes both flags so the base element and the chart agree.
                base.Visible = bfk.Level2OnChartVisible = value;
            }
        }

        /// <summary>
        /// Draws the indicator on the specified graphics.
        /// </summary>
        public override void Draw(System.Drawing.Graphics gr, global::Charting.ChartWindow2 window, global::Charting.WindowsContainer windowsContainer, object advParams = null)
        {
            if (!Visible) return;
            if (Series == null) return;

            global::Charting.DrawParams param = advParams as global::Charting.DrawParams;
            // Drawing needs DrawParams with a non-null epk, whose DataSeries supplies the bars.
            if (param == null || param.epk == null) return;
            global::Charting.CashSeries cip = param.epk.DataSeries;
            System.Collections.Generic.List<global::Charting.BarData> nbrBars = cip.dys;
            System.Drawing.Rectangle windowRect = window.ContentRectangle;
            // Clipping keeps slices near the edges from painting outside the content area.
            gr.SetClip(windowRect);
            int scaleWidth = (int)window.fdk;
            // x starts one scale width left of the right edge and moves left by one width per bar,
            // including skipped bars, so each bar keeps its column.
            double x = windowRect.Right - scaleWidth;

            int xscale;
            int area;
            global::Charting.AdvancedChartRenderer.CalculateBarWidths(window, out xscale, out area);

            decimal priceStep = GetAggregationStep(window, param);
            // The slice grid starts at window.fdm rounded to the nearest multiple of the step.
            decimal prevStepPrice = GetFirstStepPrice(priceStep, window.fdm);

            System.Collections.Generic.List<decimal> prices_i = new System.Collections.Generic.List<decimal>();
            System.Collections.Generic.List<decimal> prices_window = new System.Collections.Generic.List<decimal>();

            // building the list of prices (given the price step) that is used to "slice" the level2.
            // Typically this is something like: 1 2 3 4 5 6 for 1 pip step.
            for (decimal step = prevStepPrice; step <= (decimal)window.fdn + 3 * priceStep; step += priceStep)
            {
                // frstY is the slice's screen y relative to the bottom edge; the next test keeps
                // only y strictly between the top and bottom of the window.
                double frstY = System.Math.Round(window.fee.__nb1b9867f6b74830f1d1a6602((double)step)) - windowRect.Bottom;
                double heightOfSlice = windowRect.Height + frstY;
                if ((heightOfSlice > 0.0) && (frstY < 0.0))
                {
                    decimal p = step;
                    // In Percent or Logarithmic display mode, the scale value is passed through
                    // that mode's converter before it is compared with entry prices; prices_window
                    // keeps the scale value for positioning.
                    switch (cip.dyt.eds)
                    {
                        case global::Charting.PriceDisplayMode.Percent:
                            p = (decimal)param.epf.deq.edu.__n56b206941bbf1cb2f0219acf((double)step);
                            break;
                        case global::Charting.PriceDisplayMode.Logarithmic:
                            p = (decimal)param.epf.deq.edv.__n56b206941bbf1cb2f0219acf((double)step);
                            break;
                    }
                    prices_i.Add(p);
                    prices_window.Add(step);
                }
            }

            // No visible slice means nothing can be painted.
            if (prices_i.Count == 0) return;

            double maxVolume = 0;
            System.Drawing.Rectangle lastPRect = new System.Drawing.Rectangle(0, 0, 0, 0);

            System.Collections.Generic.List<LevelColumn> allData = new System.Collections.Generic.List<LevelColumn>();
            // going from left to right in AC
            for (int i = nbrBars.Count - 1; i >= 0; --i)
            {
                System.Collections.Generic.List<TimeUtils.DepthEntry> list = null;

                TimeUtils.DepthInterval interval = Series.GetInterval(nbrBars[i].ecd);
                // Bars with no interval or no stored snapshot get no column but still shift x.
                if (interval == null || !ber.TryGetValue(interval.__nc4f4291a627d2573b7af35be, out list))
                {
                    x -= scaleWidth;
                    continue;
                }

                LevelColumn gnch = new LevelColumn();
                int j = 0;
                // Entries priced below the first slice are skipped and are never counted.
                while ((j < list.Count) && ((decimal)list[j].__n28d3e54eac3a40a6eb5beca3 < prices_i[0]))
                { ++j; }

                //iterating over price slices (the outer loop goes over i.e. prices)
                for (int k = 0; k < prices_i.Count; ++k)
                {
                    // Once every entry has been assigned to a slice, the remaining slices are
                    // empty.
                    if (j >= list.Count)
                    {
                        break;
                    }
                    if ((decimal)list[0].__n28d3e54eac3a40a6eb5beca3 > prices_i[k])
                    {
                        continue;
                    }

                    double volume = 0;
                    int oSide = 1;

                    // Because the list is ascending, each entry lands in the first slice at or
                    // above its price. For example, with slices 1, 2, 3 and entries 0.5, 1.5, 1.8,
                    // 2.0, the 0.5 is skipped and slice 2 gets 1.5 + 1.8 + 2.0.
                    while ((j < list.Count) && ((decimal)list[j].__n28d3e54eac3a40a6eb5beca3 <= prices_i[k]))
                    {
                        volume += list[j].__n4c9a79b852ae95ae3a44b08a;
                        // The side of a slice is taken from the last entry added, so a slice
                        // holding both sides is filed under the side of its highest-priced entry.
                        oSide = list[j].__nc74ab702443c0e07ca6b150d;
                        ++j;
                    }

                    // maxVolume is the largest slice over all bars and becomes the reference for
                    // intensity and bar height in Auto mode.
                    if (volume > maxVolume) // used when painting
                        maxVolume = volume;

                    if (volume != 0)
                    {
                        // Side 1 goes to bgm, which both draw methods treat as bids; every other
                        // side goes to bgn as asks.
                        if (oSide == 1)
                            gnch.bgm.Add((double)prices_window[k], volume);
                        else
                            gnch.bgn.Add((double)prices_window[k], volume);
                    }
                }

                // Only columns holding data are kept, so allData[0] is the column built first,
                // which is the one at the largest x.
                if (gnch.bgn.Count != 0 || gnch.bgm.Count != 0)
                {
                    gnch.bgo = (int)x;
                    allData.Add(gnch);
                }

                x -= scaleWidth;
            }

            // principal idea is to draw some percentage of step, the rest will be blank
            double barHeight = (double)priceStep * window.fdl;

            // painting the data
            if (bff == AggregationMode.Custom)
            {
                // In Custom mode the user value bfh replaces the measured maximum, so intensities
                // compare against a fixed volume.
                maxVolume = bfh;
            }

            if (bfg == ColoringScheme.Histogram)
            {
                barHeight *= 0.9; // just a gap between two price steps

                // Columns are painted from the last index down to 0, which puts index 0, the one
                // that gets the volume markers, last.
                for (int i = allData.Count - 1; i >= 0; --i)
                {
                    // need to draw first bids, then asks
                    drawHistogram(gr, windowRect, window, allData, true, i, barHeight, maxVolume, scaleWidth, lastPRect);
                    drawHistogram(gr, windowRect, window, allData, false, i, barHeight, maxVolume, scaleWidth, lastPRect);
                }
            }
            else if (bfg == ColoringScheme.Gradient)
            {
                // One pixel is taken off the step height for the gradient cells.
                barHeight--;    // 1px is always added

                for (int i = allData.Count - 1; i >= 0; --i)
                {
                    // need to draw first bids, then asks
                    drawGradient(gr, window, allData, true, i, barHeight, maxVolume, scaleWidth);
                    drawGradient(gr, window, allData, false, i, barHeight, maxVolume, scaleWidth);
                }
            }
        }

        /// <summary>
        /// Draws one bar using gradient.
        /// </summary>
        private void drawGradient(System.Drawing.Graphics gr, global::Charting.ChartWindow2 window, System.Collections.Generic.List<LevelColumn> allData, bool isBid, int i, double height, double maxVolume, int scX)
        {
            LevelColumn gnch = allData[i];
            // bgm holds bids and bgn holds asks, matching the side split made in Draw.
            System.Collections.Generic.Dictionary<double, double> curr = isBid ? gnch.bgm : gnch.bgn;

            foreach (var kv in curr)
            {
                double yPrice = window.fee.__nb1b9867f6b74830f1d1a6602(kv.Key);
                // The cell is centred vertically on the price's y and is one scale width wide.
                System.Drawing.RectangleF bar = new System.Drawing.RectangleF(gnch.bgo, (float)(yPrice - height / 2), scX, (float)height);

                double vol = kv.Value;

                // With Custom aggregation and the lot flag from the service locator, volume is
                // divided by LotSize so that it is in the same units as bfh.
                if ((bff == AggregationMode.Custom) && AppCore.ServiceLocator.__n88ab9878d443cf91a51bc8a9().__ne4c9b87fb64783130bfcac02().__n19a550423512f3220f3ffab1())
                {
                    vol /= bes.LotSize;
                }

                // Opacity is proportional to volume and clamped to 1..255; for example, volume 50
                // against a maximum of 200 gives 63.75, which is drawn as 63.
                double alpha = vol / maxVolume * 255;
                alpha = System.Math.Max(1, alpha);
                alpha = System.Math.Min(255, alpha);

                using (System.Drawing.Brush br = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb((int)alpha, isBid ? BidColor : AskColor)))
                {
                    gr.FillRectangle(br, bar);
                }

                if (bfj && i == 0)
                {
                    // Markers appear only beside column 0, placed 10 pixels to its right, and
                    // receive the raw volume because drawVolumeMarker does its own lot conversion.
                    drawVolumeMarker(gr, kv.Value, gnch.bgo + scX + 10, yPrice);
                }
            }
        }

        /// <summary>
        /// Draws one bar using histogram.
        /// </summary>
        private void drawHistogram(System.Drawing.Graphics gr, System.Drawing.Rectangle clientRect, global::Charting.ChartWindow2 window, System.Collections.Generic.List<LevelColumn> allData, bool isBid,
            int i, double maxHeight, double maxVolume, int scX, System.Drawing.Rectangle ltPrice)
        {
            // The column's neighbour at i + 1 is compared with it to decide whether each price
            // level counts as new.
            LevelColumn o = allData[i];
            bool isNew = false;
            System.Collections.Generic.Dictionary<double, double> nOrders = null;

            foreach (var kv in isBid ? o.bgm : o.bgn)
            {
                double tmp = kv.Value;
                // The same Custom-mode lot conversion as in drawGradient, so bar heights scale
                // against bfh in lots.
                if ((bff == AggregationMode.Custom) && AppCore.ServiceLocator.__n88ab9878d443cf91a51bc8a9().__ne4c9b87fb64783130bfcac02().__n19a550423512f3220f3ffab1())
                {
                    tmp /= bes.LotSize;
                }

                isNew = false;
                // The last column has no neighbour, so it never shows the "new" line.
                if (i != allData.Count - 1)
                {
                    nOrders = isBid ? allData[i + 1].bgm : allData[i + 1].bgn;
                    if (nOrders.ContainsKey(kv.Key))
                        isNew = !(nOrders[kv.Key] == kv.Value);
                }

                double yPrice = (int)window.fee.__nb1b9867f6b74830f1d1a6602(kv.Key);
                // Height is proportional to volume and clamped to 1..maxHeight; for example, 30
                // against a maximum of 60 with maxHeight 18 gives 9 pixels.
                double histBarHeight = tmp * maxHeight / maxVolume;
                histBarHeight = System.Math.Max(histBarHeight, 1);
                histBarHeight = System.Math.Min(histBarHeight, maxHeight);

                // Bid bars extend upward from the price line and ask bars extend downward, so the
                // two sides of one price never overlap.
                System.Drawing.Rectangle rect = new System.Drawing.Rectangle(o.bgo, (int)(yPrice - (isBid ? histBarHeight : 0)), scX, (int)histBarHeight);
                gr.FillRectangle(isBid ? bey : bez, rect);
                if (isNew)
                    gr.DrawLine(isBid ? bfa : bfb, rect.X, rect.Y, rect.X, rect.Bottom);

                if (bfj && i == 0)
                {
                    drawVolumeMarker(gr, kv.Value, o.bgo + scX + 10, yPrice);
                }
            }
        }

        private void drawVolumeMarker(System.Drawing.Graphics gr, double volume, int x, double priceY)
        {
            // bes supplies LotSize and formatting, so no marker is drawn without it.
            if (bes == null) return;

            if (AppCore.ServiceLocator.__n88ab9878d443cf91a51bc8a9().__ne4c9b87fb64783130bfcac02().__n19a550423512f3220f3ffab1())
            { volume /= bes.LotSize; }
            string txt = com.TalnoNor.Trading.util.Utils.__naf7c910648279f23ecbc6a42(volume,
                ((ChartModel.__n0ce9f1bb822788dcca55e969)bes).DataCache.__n177c2ccbe72c56f5c7c290ab(bes, volume,
                    AppCore.ServiceLocator.__n88ab9878d443cf91a51bc8a9().__ne4c9b87fb64783130bfcac02().__n19a550423512f3220f3ffab1(),
                    com.TalnoNor.Trading.util.Utils.__nc8f62d78fb8b090c7c905f28));
            System.Drawing.SizeF strSze = gr.MeasureString(txt, bfd);
            // The text box is centred on the price's y and padded 10 pixels wider than the
            // measured string.
            System.Drawing.Rectangle rectTxt = new System.Drawing.Rectangle(x, (int)(priceY - (strSze.Height / 2)),
                (int)strSze.Width + 10, (int)strSze.Height);

            // drawing the amount
            gr.DrawString(txt, bfd, bfe, rectTxt, com.TalnoNor.Trading.util.Utils.__ndafb4a18b12cc9698f707f55);
        }

        /// <summary>
        /// Returns the level2 aggregation step.
        /// </summary>
        private decimal GetAggregationStep(global::Charting.ChartWindow2 window, global::Charting.DrawParams param)
        {
            global::Charting.PriceScaleRenderer2 scaleManager = window.feb;
            int scaleSize = (int)scaleManager.dkp.dkf.Size;
            // The step comes from the price scale's own step calculation over the visible range
            // window.fdn..window.fdm, so slices follow the scale's grid.
            double rightVisibleValue = scaleManager.CalculateStep(window.fdn, window.fdm, scaleManager.dlp, scaleManager.dlq, scaleSize + 18);
            double minStepSize = param.epd != null ? (double)param.epd.MinimumPipsSize(true) : 0;
            // The step is then adjusted for the instrument's minimum pip size (0 when param.epd is
            // null) and for the display mode.
            rightVisibleValue = scaleManager.AdjustStepForInstrument(rightVisibleValue, param.epd, minStepSize, param.epf.cyh != null ? ((global::Charting.CashSeries)param.epf.cyh).dyt.eds : 0);
            return (decimal)rightVisibleValue;
        }

        /// <summary>
        /// Returns the given value rounded to the aggregation step.
        /// </summary>
        private decimal GetFirstStepPrice(decimal step, double minV)
        {
            // Rounds minV to the nearest multiple of step; for example, step 0.25 and minV 10.1
            // give one = 4, then round(40.4) = 40, then 40 / 4 = 10.0. A zero step throws
            // DivideByZeroException from the decimal division.
            decimal one = decimal.One / step;
            return System.Math.Round((decimal)minV * one) / one;
        }

        // subscribing to level2 updates
        private void SubscribeLevel2()
        {
            // Registers this chart for Level2 updates of the series' instrument on the series'
            // hub; it does nothing without a series or a hub.
            if (bet == null) return;
            AppCore.QuoteSubscriptionHub level2 = bet.__n1eb12fe548d601c07f57b9ca;
            if (level2 == null) return;
            level2.SubscribeListener(bet.__n1b32495baa51f098776234bc(), this, AppCore.SubscriptionType.Level2);
        }

        // unsubscribing from level2 updates
        private void UnsubscribeLevel2()
        {
            // Mirrors SubscribeLevel2 with the same hub and key, so it must run before bet
            // changes.
            if (bet == null) return;
            AppCore.QuoteSubscriptionHub level2 = bet.__n1eb12fe548d601c07f57b9ca;
            if (level2 == null) return;
            level2.UnsubscribeListener(bet.__n1b32495baa51f098776234bc(), this, AppCore.SubscriptionType.Level2);
        }

        public void RefreshIfDue()
        {
            // Skipped when beu is set, because newQuote then already rebuilds on every quote.
            if (Series == null || bes == null || !bfk.Level2OnChartVisible || beu) return;
            long now;
            // Rebuilds only when a quote was deferred and the throttle window has passed.
            if (bex && IsUpdateDue(out now))        // when some events happened while indicator was not allowed to update
            {
                UpdateLevel2(Series.__n51004b621d1087515750b2e1().Count - 1);
            }
        }

        /// <summary>
        /// Performs Level2 update for the given index (bar).
        /// </summary>
        private void UpdateLevel2(int index)
        {
            // Nothing is stored for an index that has no interval.
            TimeUtils.DepthInterval interval = bet.GetInterval(index);
            if (interval == null) return;
            TimeUtils.__n18c4a4648c41ecebe3aff6d5 cash = ((ChartModel.__n0ce9f1bb822788dcca55e969)bes).DataCache.__n4d6e2a57ceead00b4505786a().GetLevel2Cash(bes?.InstrumentDescription);
            // Bids and asks for the series' __neefab77711e18be85f96d4f4 value are read from the
            // instrument's level2 cache.
            System.Collections.Generic.List<TimeUtils.Level2Quote> bids = cash.__n200c998aeda90c3aecaf7830(Series.__neefab77711e18be85f96d4f4()).__n8b242b70c701b4de75d0a040();
            System.Collections.Generic.List<TimeUtils.Level2Quote> asks = cash.__n99a72ba28bcc721cef534fa9(Series.__neefab77711e18be85f96d4f4()).__n8b242b70c701b4de75d0a040();

            // truncating by dynamic properties (n last orders is shown, others not)
            bids = TimeUtils.__n30cfc917af4075c83add32a2.__n542ca4c693f251fa81dc638a(bids, TimeUtils.SortDirection.Ascending, true, null, -1, bfi);
            asks = TimeUtils.__n30cfc917af4075c83add32a2.__n542ca4c693f251fa81dc638a(asks, TimeUtils.SortDirection.Ascending, true, null, -1, bfi);

            System.Collections.Generic.List<TimeUtils.DepthEntry> nl = new System.Collections.Generic.List<TimeUtils.DepthEntry>();

            // Asks and bids are merged into one list of DepthEntry values with price, size and
            // side, so Draw can slice both sides in a single pass.
            foreach (TimeUtils.Level2Quote o in asks)
            {
                nl.Add(new TimeUtils.DepthEntry(o.__n3026f0ec9dfdf11b1ac7d707.Price, o.__n3026f0ec9dfdf11b1ac7d707.Size, o.__n3026f0ec9dfdf11b1ac7d707.Side));
            }

            foreach (TimeUtils.Level2Quote o in bids)
            {
                nl.Add(new TimeUtils.DepthEntry(o.__n3026f0ec9dfdf11b1ac7d707.Price, o.__n3026f0ec9dfdf11b1ac7d707.Size, o.__n3026f0ec9dfdf11b1ac7d707.Side));
            }

            // Draw's slicing assumes this list is in ascending price order, so it depends on the
            // ordering DepthEntry's comparison gives.
            nl.Sort();
            // Overwrites only this interval's snapshot; earlier intervals keep their last
            // snapshot, which is how past columns remain drawable.
            ber[interval.__nc4f4291a627d2573b7af35be] = nl;
        }

        private bool IsUpdateDue(out long now)
        {
            // now is always set, so callers can store it even when no update is due.
            now = com.TalnoNor.Trading.util.Utils.__n9974e059938eb57de1800c8c().Ticks;
            // The comparison is strict, so a gap of exactly bew ticks is not yet due.
            if ((now - bev) > bew)
                return true;
            return false;
        }

        public override void ThemeChanged()
        {
            // Base theme handling runs first; then the font and all colours are taken from the
            // theme through the setters, which dispose the old brushes and pens.
            base.ThemeChanged();

            bfd = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Font_9px_regular;
            FontColor = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.TickLevel2_FontColor;
            BidColor = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.TickLevel2_BidColor;
            AskColor = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.TickLevel2_AskColor;
            NewBidColor = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.TickLevel2_BidNewColor;
            NewAskColor = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.TickLevel2_AskNewColor;
        }


        /// <summary>
        /// Gets the list of indicator characteristic.
        /// </summary>
        public override System.Collections.ArrayList Properties
        {
            get
            {
                // Level2 settings are added only for a series that passes the same
                // __n0d73a8a0efdddce4b1d4465c check as the Series setter and when the order-flow
                // feature is allowed; otherwise only the base list is returned.
                System.Collections.ArrayList ilist = base.Properties;
                if (Series == null ||
                    Series.__n0d73a8a0efdddce4b1d4465c.__na83610a9039fdec995a391af() != 0 ||
                    !AppCore.ServiceLocator.__n88ab9878d443cf91a51bc8a9()
                    .__n9da5bb750a8199ca7dc13853.__n83c54a18d2cbbdeeab854ca9(
                    "FUNCTION_CHART_ORDER_FLOW_SURFACE")) return ilist;

                com.TalnoNor.Trading.util.DynProperty iprop = null;

                // Master toggle; its AssignedProperty list uses the Enabled relation, so the
                // listed settings are enabled together with it.
                iprop = new com.TalnoNor.Trading.util.DynProperty("property.tickLevel2.ShowMarketData", bfk.Level2OnChartVisible,
                    4, "property.Data Style");
                iprop.AssignedProperty = new System.Collections.Generic.List<string>
                    { "property.tickLevel2.AggergationMode", "property.tickLevel2.NumberOfLevels", "property.tickLevel2.LimitOrders",
                      "property.tickLevel2.NewLimitOrders", "property.tickLevel2.ShowVolumeMarkers", "property.tickLevel2.ColoringScheme",
                      "property.tickLevel2.Font", "property.tickLevel2.FontColor" };
                iprop.DynPropertyRelationType = Localization.DynPropertyRelation.Enabled;
                iprop.SortIndex = 7;
                ilist.Add(iprop);

                // The key strings here must match those in callBack exactly, including their
                // spelling.
                iprop = new com.TalnoNor.Trading.util.DynProperty("property.tickLevel2.AggergationMode",
                    (int)bff, 185,
                    "property.Data Style");
                iprop.COMBOBOX_TYPE = 0;
                iprop.ObjectVariants = new object[] {
                        new com.TalnoNor.Trading.util.Utils.ComboItem(Localization.Localizer.__n8d65d341c7c2363f50df522e("property.tickLevel2.AggergationMode.Auto"),
                            (int)AggregationMode.Auto),
                        new com.TalnoNor.Trading.util.Utils.ComboItem(Localization.Localizer.__n8d65d341c7c2363f50df522e("property.tickLevel2.AggergationMode.Custom"),
                            (int)AggregationMode.Custom)};
                // The aggregation value depends on this combo and is enabled only when the Custom
                // value (EnabilityValue) is chosen.
                iprop.AssignedProperty = new System.Collections.Generic.List<string> { "property.tickLevel2.AggregationValue" };
                iprop.DynPropertyRelationType = Localization.DynPropertyRelation.Enabled;
                iprop.SortIndex = 8;
                iprop.Enabled = bfk.Level2OnChartVisible;
                ilist.Add(iprop);

                iprop = new com.TalnoNor.Trading.util.DynProperty("property.tickLevel2.AggregationValue", bfh,
                    1,
                    "property.Data Style");
                iprop.Minimal = 1;
                // The increment comes from the instrument's value formatter and falls back to 0.01
                // when no instrument is resolved.
                iprop.Increment = bes != null ? (double)(double)ChartModel.ValueFormatter.__nda3a8de07d12c9fd0a086246(bes, com.TalnoNor.Trading.util.Utils.__nc8f62d78fb8b090c7c905f28) : 0.01;
                iprop.EnabilityValue = (int)AggregationMode.Custom;
                iprop.Enabled = bff == AggregationMode.Custom;
                iprop.SortIndex = 9;
                ilist.Add(iprop);

                // bfi caps the bid and ask counts in the next UpdateLevel2; snapshots already
                // stored keep their old size.
                iprop = new com.TalnoNor.Trading.util.DynProperty("property.tickLevel2.NumberOfLevels", bfi,
                    0,
                    "property.Data Style");
                iprop.Minimal = 1;
                iprop.Increment = 1;
                iprop.SortIndex = 10;
                iprop.Enabled = bfk.Level2OnChartVisible;
                ilist.Add(iprop);

                // histogram or gradient
                iprop = new com.TalnoNor.Trading.util.DynProperty("property.tickLevel2.ColoringScheme",
                    (int)bfg, 185,
                    "property.Data Style");
                iprop.COMBOBOX_TYPE = 0;
                iprop.ObjectVariants = new object[] {
                        new com.TalnoNor.Trading.util.Utils.ComboItem(Localization.Localizer.__n8d65d341c7c2363f50df522e("property.tickLevel2.ColoringScheme.Histogram"),
                            (int)ColoringScheme.Histogram),
                        new com.TalnoNor.Trading.util.Utils.ComboItem(Localization.Localizer.__n8d65d341c7c2363f50df522e("property.tickLevel2.ColoringScheme.Gradient"),
                            (int)ColoringScheme.Gradient)};
                iprop.SortIndex = 11;
                // The coloring scheme controls whether the "new limit orders" colours are shown.
                iprop.AssignedProperty = new System.Collections.Generic.List<string> { "property.tickLevel2.NewLimitOrders" };
                iprop.DynPropertyRelationType = Localization.DynPropertyRelation.Visible;
                iprop.Enabled = bfk.Level2OnChartVisible;
                ilist.Add(iprop);

                // The limit-order colours are read straight from the bid and ask brushes.
                iprop = new com.TalnoNor.Trading.util.DynProperty("property.tickLevel2.LimitOrders",
                    new com.TalnoNor.Trading.util.PairColor(bey.Color, bez.Color)
                    {
                        ColorText1 = "Buy",
                        ColorText2 = "Sell"
                    },
                    183,
                    "property.Data Style");
                iprop.SortIndex = 12;
                iprop.Enabled = bfk.Level2OnChartVisible;
                ilist.Add(iprop);

                iprop = new com.TalnoNor.Trading.util.DynProperty("property.tickLevel2.NewLimitOrders",
                    new com.TalnoNor.Trading.util.PairColor(bfa.Color, bfb.Color)
                    {
                        ColorText1 = "Buy",
                        ColorText2 = "Sell"
                    },
                    183,
                    "property.Data Style");
                iprop.SortIndex = 13;
                iprop.Enabled = bfk.Level2OnChartVisible;
                iprop.EnabilityValue = new int[] { 0 };

                //false hence the coloring scheme is gradient
                iprop.Visible = bfg == ColoringScheme.Histogram;
                ilist.Add(iprop);

                iprop = new com.TalnoNor.Trading.util.DynProperty("property.tickLevel2.ShowVolumeMarkers", bfj,
                    4,
                    "property.Data Style");
                iprop.SortIndex = 14;
                iprop.Enabled = bfk.Level2OnChartVisible;
                ilist.Add(iprop);

                iprop = new com.TalnoNor.Trading.util.DynProperty("property.tickLevel2.Font", bfd,
                    26,
                    "property.Data Style");
                iprop.Enabled = Visible;
                iprop.SortIndex = 15;
                iprop.Enabled = bfk.Level2OnChartVisible;
                ilist.Add(iprop);

                // The colour is passed as an ARGB int, and callBack reads it back as an int.
                iprop = new com.TalnoNor.Trading.util.DynProperty("property.tickLevel2.FontColor", FontColor.ToArgb(),
                    2,
                    "property.Data Style");
                iprop.Enabled = Visible;
                iprop.SortIndex = 16;
                iprop.Enabled = bfk.Level2OnChartVisible;
                ilist.Add(iprop);

                return ilist;
            }
        }

        /// <summary>
        /// Is called when some(any) property is changed.
        /// </summary>
        public override void callBack(System.Collections.ArrayList properties)
        {
            // Each setting is applied only when its key is present and its value has the expected
            // type; anything else leaves the current setting unchanged.
            com.TalnoNor.Trading.util.DynProperty dp = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.tickLevel2.ShowMarketData");
            if (dp != null && dp.Value is bool)
            {
                bfk.Level2OnChartVisible = (bool)dp.Value;
            }

            dp = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.tickLevel2.AggergationMode");
            if (dp != null && dp.Value is int)
            {
                bff = (AggregationMode)(int)dp.Value;
            }

            dp = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.tickLevel2.AggregationValue");
            if (dp != null && dp.Value is double)
            {
                // The aggregation value is accepted only as a double.
                bfh = (double)dp.Value;
            }

            dp = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.tickLevel2.ColoringScheme");
            if (dp != null && dp.Value is int)
            {
                bfg = (ColoringScheme)(int)dp.Value;
            }

            dp = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.tickLevel2.NumberOfLevels");
            if (dp != null && dp.Value is int)
            {
                bfi = (int)dp.Value;
            }

            dp = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.tickLevel2.LimitOrders");
            if (dp != null && dp.Value is com.TalnoNor.Trading.util.PairColor)
            {
                com.TalnoNor.Trading.util.PairColor pm = (com.TalnoNor.Trading.util.PairColor)dp.Value;
                // The colours are written into the existing brushes and pens instead of going
                // through the colour setters.
                bey.Color = pm.Color1;
                bez.Color = pm.Color2;
            }

            dp = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.tickLevel2.NewLimitOrders");
            if (dp != null && dp.Value is com.TalnoNor.Trading.util.PairColor)
            {
                com.TalnoNor.Trading.util.PairColor pm = (com.TalnoNor.Trading.util.PairColor)dp.Value;
                bfa.Color = pm.Color1;
                bfb.Color = pm.Color2;
            }

            dp = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.tickLevel2.ShowVolumeMarkers");
            if (dp != null && dp.Value is bool)
            {
                bfj = (bool)dp.Value;
            }

            dp = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.tickLevel2.Font");
            if (dp != null && dp.Value is System.Drawing.Font)
            {
                // The new font replaces bfd, which drawVolumeMarker measures and draws with.
                bfd = (System.Drawing.Font)dp.Value;
            }

            dp = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.tickLevel2.FontColor");
            if (dp != null && dp.Value is int)
            {
                // Goes through the FontColor setter, which replaces and disposes the font brush.
                FontColor = System.Drawing.Color.FromArgb((int)dp.Value);
            }
        }
    }
}
