/*
 * Draws and edits a long or short position planner on a chart: a box split at the entry price into
 * a take-profit zone and a stop-loss zone, with text plates, an optional place-order button and
 * price-scale labels. Four points define the box, each kept both as chart time and price in
 * Tool.Points and as pixels in ScreenPoints. The move methods clamp the points so the zones never
 * flip. Each Draw first applies any pending initial layout or correction. It then pushes the
 * rounded prices and account figures into the tool's PositionCalculator and renders the
 * calculator's results. A click on the button turns the calculator's state into order parameters
 * for the order-entry screen.
 */
using System;
using System.Collections;
using System.Drawing;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;
using App.CumulativeCharts;
using Charting;
using ChartTools;
using PositionCalculator = ChartTools2.PositionCalculator;
// The account figures Utils.GetAccountValue computes (balance, equity ...).
using AccountValueType = OrderTypes.HotKeyAction;
// The instrument with its data cache (its assets), as the chart settings name it.
using CacheInstrument = Trading.Orders.CachedInstrument;
// The currency a position's profit and loss is dealt in.
using PositionItem = App.Drawing.PositionDealingCurrency;
namespace App.Drawing
{
    // The shared text layouts, and the chart's drawing helpers (017 Assets, not App.Assets).
    using TextStyles = global::Rendering;
    using Assets = global::Assets;

    /// <summary>
    /// Point 0 is the entry (left edge, entry price), point 1 the bottom corner (left edge, lower
    /// price), point 2 the right edge at the entry price, and point 3 the top corner (left edge,
    /// higher price). For a long position the top zone is take profit and the bottom zone is stop
    /// loss; for a short position they swap.
    /// </summary>
    internal class LongShortPositionTool : ChartDrawing
    {
        /// <summary>
        /// The six label fields stay empty until Localize fills them with translated texts, so
        /// drawing before that gives plates without captions.
        /// </summary>
        private string profitLabel;
        private string stopLabel;
        private string amountLabel;
        private string pnlLabel;
        private string quantityLabel;
        private string riskRewardLabel;
        /// <summary>
        /// A clone of the shared centered format, so this tool holds its own copy rather than the
        /// shared instance.
        /// </summary>
        private StringFormat textFormat;
        private AdvancedChartControl chart;
        /// <summary>
        /// Holds the bounds of the place-order button as last drawn; ProcessClick and
        /// ProcessActivate test mouse positions against it.
        /// </summary>
        private HitTester placeOrderButton;
        /// <summary>
        /// Set by OnFinishCreationTool and consumed by the next Draw, which lays out all four
        /// points from the creation point.
        /// </summary>
        private bool needsInitialLayout;
        /// <summary>
        /// Set by callBack; the next Draw runs CorrectPoints and then clears it. While it is set,
        /// MoveScreenPoints skips the base move.
        /// </summary>
        private bool needsCorrection;
        /// <summary>
        /// Only the LongPosition tool type counts as long; any other type is drawn and calculated
        /// as short.
        /// </summary>
        private bool IsLong
        {
            get
            {
                return this.Tool.ToolType == DataCacheToolToolType.LongPosition;
            }
        }
        public LongShortPositionTool(DrawingTool dataCacheTool, AdvancedChartControl chart) : base(dataCacheTool)
        {
            profitLabel = string.Empty;
            stopLabel = string.Empty;
            amountLabel = string.Empty;
            pnlLabel = string.Empty;
            quantityLabel = string.Empty;
            riskRewardLabel = string.Empty;
            // The cast yields null if Clone returns something other than a StringFormat.
            textFormat = TextStyles.StringFormats.Centered.Clone() as StringFormat;
            this.chart = chart;
            placeOrderButton = new HitTester();
        }
        public override void ProcessClick()
        {
            // Clicks that miss the button are ignored; the rest of the drawing handles its own
            // clicks elsewhere.
            if (!this.placeOrderButton.IsHit(this.Interaction.LastMouseLocation))
            {
                return;
            }
            // The renderer builds the order from the chart's current account and instrument rather
            // than from the DrawParams used in Draw.
            object orderParameters = ((ChartTools2.LongShortPositionTool)this.Tool).PositionRenderer.CreateOrderParameters(this.chart.CurrentAccount, this.chart.CurrentInstrument, this.IsLong);
            // The order-entry screen receives the parameters under the "orderParameters" key of
            // the hashtable.
            this.chart.Host.ShowScreen(ScreenType.OrderEntry, new Hashtable
            {
                {
                    "orderParameters",
                    orderParameters
                }
            });
        }
        public override bool ProcessActivate(int x, int y, Rectangle screenRect)
        {
            // The hit test comes first, and the non-short-circuit | below still runs
            // base.ProcessActivate when the button is hit. The base activation therefore always
            // takes place, and a button hit alone is enough to return true.
            bool isButtonHit = placeOrderButton.IsHit(new Point(x, y));
            if (!(base.ProcessActivate(x, y, screenRect) | isButtonHit))
            {
                return false;
            }
            if (isButtonHit)
            {
                // A button hit also selects the drawing, even when the base activation rejected
                // the point.
                this.ActivateSelection();
            }
            return true;
        }
        public override void Localize()
        {
            base.Localize();
            this.profitLabel = Localization2.Translate("AdditionalProperty.profit");
            this.stopLabel = Localization2.Translate("property.Stop");
            this.amountLabel = Localization2.Translate("AdditionalProperty.AccountOperationAmount");
            this.pnlLabel = Localization2.Translate("AdditionalProperty.pnl");
            this.quantityLabel = Localization2.Translate("AdditionalProperty.qty");
            this.riskRewardLabel = Localization2.Translate("AdditionalProperty.RiskRewardRatio");
        }
        /// <summary>
        /// Order matters: pending layout and correction run before the visibility checks, so they
        /// are applied even when nothing is painted this time. The calculator is updated before any
        /// text is built, and the text sizes decide where the plates and the button go.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow ww, DrawParams param)
        {
            if (this.needsInitialLayout)
            {
                // Builds all four points from the creation point, then fills the calculator once
                // with no close type so the first frame has figures.
                this.InitializePoints(this.ScreenPoints[0][0], this.ScreenPoints[0][1], ww, param);
                this.UpdateCalculator(param.Account, param.Instrument, PositionCalculator.PositionPriceType.None, this.GetLastClosePrice(ww, param));
                // The chained assignment clears both this tool's flag and the interaction's
                // pending-layout flag in one step.
                this.needsInitialLayout = (this.Interaction.IsLayoutPending = false);
            }
            if (this.needsCorrection)
            {
                this.CorrectPoints(ww, param);
                this.needsCorrection = false;
            }
            if (this.IsHidden || gr == null || ww == null)
            {
                return;
            }
            // Coordinates at or beyond 9.999999999999999E+08 in either direction stop the drawing,
            // which keeps the Rectangle and text maths below in ordinary int range.
            if (this.ScreenPoints[0][0] >= 9.999999999999999E+08 || this.ScreenPoints[0][1] >= 9.999999999999999E+08 || this.ScreenPoints[0][0] <= -9.999999999999999E+08 || this.ScreenPoints[0][1] <= -9.999999999999999E+08)
            {
                return;
            }
            if (this.Interaction.IsLayoutPending)
            {
                return;
            }
            // Drawing is skipped entirely on timeframes that the tool type does not accept.
            if (!ChartTools2.LongShortPositionTool.IsValidPeriod(param.Chart.CurrentTimeFrame.Period))
            {
                return;
            }
            Point openPoint = new Point(this.ScreenPoints[0][0], this.ScreenPoints[0][1]);
            Point bottomPoint = new Point(this.ScreenPoints[1][0], this.ScreenPoints[1][1]);
            Point endPoint = new Point(this.ScreenPoints[2][0], this.ScreenPoints[2][1]);
            Point topPoint = new Point(this.ScreenPoints[3][0], this.ScreenPoints[3][1]);
            // The top zone spans from point 3 down to the entry Y. The bottom zone spans from the
            // entry down to point 1. Both are as wide as the distance from entry X to end X, which
            // MoveScreenPoints keeps at least 1 pixel.
            Rectangle topRect = new Rectangle(topPoint, new Size(endPoint.X - openPoint.X, openPoint.Y - topPoint.Y));
            Rectangle bottomRect = new Rectangle(openPoint, new Size(endPoint.X - openPoint.X, bottomPoint.Y - openPoint.Y));
            ChartTools2.LongShortPositionTool positionTool = (ChartTools2.LongShortPositionTool)this.Tool;
            SolidBrush topBrush = this.IsLong ? positionTool.TakeProfitBrush : positionTool.StopLossBrush;
            SolidBrush topPlateBrush = this.IsLong ? positionTool.TakeProfitOpaqueBrush : positionTool.StopLossOpaqueBrush;
            SolidBrush bottomBrush = this.IsLong ? positionTool.StopLossBrush : positionTool.TakeProfitBrush;
            SolidBrush bottomPlateBrush = this.IsLong ? positionTool.StopLossOpaqueBrush : positionTool.TakeProfitOpaqueBrush;
            gr.FillRectangle(topBrush, topRect);
            // The separator runs along the entry price, where the two zones meet.
            gr.DrawLine(positionTool.SltpSeparatorPen, topRect.X, topRect.Bottom, topRect.Right, topRect.Bottom);
            gr.FillRectangle(bottomBrush, bottomRect);
            Point open;
            Point close;
            PositionCalculator.PositionPriceType closePriceType;
            // FindOpenClosePoints reads the calculator's prices before the update on the next
            // line, so it works from the values stored by the previous update. The close type it
            // finds is then passed into that update.
            bool hasTrade = this.FindOpenClosePoints(ww, param, out open, out close, out closePriceType);
            global::Trading.Orders.IInstrument instrument = param.Instrument;
            this.UpdateCalculator(param.Account, instrument, closePriceType, this.GetLastClosePrice(ww, param));
            string profitText = this.GetProfitText(instrument);
            string stopText = this.GetStopText(instrument);
            string summaryText = this.GetSummaryText(instrument, param.Account);
            PositionCalculator calculator = positionTool.Calculator;
            double pnl = positionTool.Calculator.CalculatePnL(instrument, param.Account, this.IsLong);
            // Each plate is its measured text plus 18 pixels of width and 3 of height, as padding
            // around the centered text.
            Size profitSize = gr.MeasureString(profitText, this.Tool.Font).ToSize();
            profitSize.Width += 18;
            profitSize.Height += 3;
            Size stopSize = gr.MeasureString(stopText, this.Tool.Font).ToSize();
            stopSize.Width += 18;
            stopSize.Height += 3;
            Size summarySize = gr.MeasureString(summaryText, this.Tool.Font).ToSize();
            summarySize.Width += 18;
            summarySize.Height += 3;
            Rectangle profitRect = new Rectangle(0, 0, profitSize.Width, profitSize.Height);
            Rectangle stopRect = new Rectangle(0, 0, stopSize.Width, stopSize.Height);
            Rectangle summaryRect = new Rectangle(0, 0, summarySize.Width, summarySize.Height);
            // The summary plate is centered on the entry line. Example: topRect.X 100, width 200
            // and summary width 120 give X = 100 + 100 - 60 = 140; its Y is half its height above
            // the entry line.
            summaryRect.X = topRect.X + topRect.Width / 2 - summarySize.Width / 2;
            summaryRect.Y = topRect.Bottom - summarySize.Height / 2;
            // A zero or negative PnL gets the stop-loss colour; only a strictly positive one gets
            // the take-profit colour.
            SolidBrush pnlBrush = pnl > 0.0 ? positionTool.TakeProfitOpaqueBrush : positionTool.StopLossOpaqueBrush;
            if (hasTrade)
            {
                int fillX = Math.Min(open.X, close.X);
                int fillY = Math.Min(open.Y, close.Y);
                int fillWidth = Math.Abs(open.X - close.X);
                int fillHeight = Math.Abs(open.Y - close.Y);
                // The trade path is filled with the PnL colour at alpha 204 out of 255, so the
                // zones show through.
                SolidBrush fillBrush = ChartStyles.ColorHelper.CreateSolidBrush(Color.FromArgb(204, pnlBrush.Color));
                Rectangle fillRect = new Rectangle(fillX, fillY, fillWidth, fillHeight);
                // A zero-sized rectangle, from open and close at the same point, is not filled,
                // but the line is still drawn.
                if (fillRect != Rectangle.Empty)
                {
                    Assets.GraphicsUtils.FillRoundedRectangle(gr, fillBrush, fillRect, 2);
                }
                gr.DrawLine(positionTool.BorderPen, open, close);
            }
            // The compact case applies when the box is no wider than the summary plate and both
            // zones together are no taller than it. One plate is then dropped and the summary
            // takes its place, so fewer plates cover a small box.
            bool isCompact = topRect.Width <= summaryRect.Width && !(topRect.Height + bottomRect.Height > summaryRect.Height);
            Rectangle buttonAnchor = Rectangle.Empty;
            if (this.IsLong)
            {
                profitRect.X = topRect.X + topRect.Width / 2 - profitSize.Width / 2;
                // The profit plate sits above the top zone. It is also kept at least 8 pixels
                // clear of the summary plate, whichever of the two Y values is higher on screen.
                profitRect.Y = Math.Min(topRect.Y - profitSize.Height, summaryRect.Y - (profitSize.Height + 8));
                stopRect.X = bottomRect.X + bottomRect.Width / 2 - stopSize.Width / 2;
                // The stop plate sits half over the bottom edge, pushed down to stay 8 pixels
                // below the summary when the bottom zone is short.
                stopRect.Y = Math.Max(bottomRect.Bottom - stopSize.Height / 2, summaryRect.Bottom + 8);
                // Rectangle is a struct, so the anchor keeps the profit plate's position even if
                // profitRect is emptied below. The button always follows the profit plate.
                buttonAnchor = profitRect;
                if (isCompact)
                {
                    summaryRect.Y = stopRect.Y;
                    stopRect = Rectangle.Empty;
                }
            }
            else
            {
                // For a short position the profit plate moves to the bottom zone and the stop
                // plate to the top, mirroring the long layout.
                profitRect.X = bottomRect.X + bottomRect.Width / 2 - profitSize.Width / 2;
                profitRect.Y = Math.Max(bottomRect.Bottom - profitSize.Height / 2, summaryRect.Bottom + 8);
                stopRect.X = topRect.X + topRect.Width / 2 - stopSize.Width / 2;
                stopRect.Y = Math.Min(topRect.Y - stopSize.Height, summaryRect.Y - (profitSize.Height + 8));
                buttonAnchor = profitRect;
                if (isCompact)
                {
                    // In the compact short case the summary moves to the profit plate's place and
                    // the profit plate is dropped, while the button anchor still points there.
                    summaryRect.Y = profitRect.Y;
                    profitRect = Rectangle.Empty;
                }
            }
            if (profitRect != Rectangle.Empty)
            {
                // Each plate uses the opaque brush of its own zone: top zone for long profit,
                // bottom zone for short profit.
                Assets.GraphicsUtils.FillRoundedRectangle(gr, this.IsLong ? topPlateBrush : bottomPlateBrush, profitRect, 2);
                gr.DrawString(profitText, this.Tool.Font, this.Tool.BackBrush, profitRect, this.textFormat);
            }
            if (stopRect != Rectangle.Empty)
            {
                Assets.GraphicsUtils.FillRoundedRectangle(gr, this.IsLong ? bottomPlateBrush : topPlateBrush, stopRect, 2);
                gr.DrawString(stopText, this.Tool.Font, this.Tool.BackBrush, stopRect, this.textFormat);
            }
            Assets.GraphicsUtils.FillRoundedRectangle(gr, pnlBrush, summaryRect, 2);
            gr.DrawString(summaryText, this.Tool.Font, this.Tool.BackBrush, summaryRect, this.textFormat);
            ToolState state = this.State;
            // Handles are drawn only while editing: a marker for the entry point and squares for
            // the other three, with the selected index highlighted.
            if (state.Mode == ChartMode.Editing)
            {
                this.DrawPointMarker(gr, ww, this.ScreenPoints[0][0], this.ScreenPoints[0][1], state.SelectedPointIndex == 0);
                this.DrawPointSquare(gr, ww, this.ScreenPoints[1][0], this.ScreenPoints[1][1], state.SelectedPointIndex == 1);
                this.DrawPointSquare(gr, ww, this.ScreenPoints[2][0], this.ScreenPoints[2][1], state.SelectedPointIndex == 2);
                this.DrawPointSquare(gr, ww, this.ScreenPoints[3][0], this.ScreenPoints[3][1], state.SelectedPointIndex == 3);
            }
            this.DrawPlaceOrderButton(gr, positionTool, topBrush, topPlateBrush, buttonAnchor, this.IsLong);
            // Price-scale labels are added after the drawing, using the calculator filled during
            // this Draw.
            AddPriceScaleMarkers(param, positionTool, instrument, calculator);
        }
        /// <summary>
        /// Adds entry, stop-loss and take-profit labels to the price scale when the tool's option
        /// is on. Each label is placed at the calculator's raw price, while its text shows that
        /// price rounded to the instrument's point size.
        /// </summary>
        private static void AddPriceScaleMarkers(DrawParams param, ChartTools2.LongShortPositionTool longShortPositionDataCacheTool, global::Trading.Orders.IInstrument instrument, PositionCalculator calculator)
        {
            if (!longShortPositionDataCacheTool.ShowPricesOnPriceScale)
            {
                return;
            }
            string openText = instrument.formatPrice((double)instrument.RoundPriceToNearestPointSize(calculator.GetOpenPrice()), true);
            string stopText = instrument.formatPrice((double)instrument.RoundPriceToNearestPointSize(calculator.GetStopLossPrice()), true);
            string profitText = instrument.formatPrice((double)instrument.RoundPriceToNearestPointSize(calculator.GetTakeProfitPrice()), true);
            param.Labels.Add(new ChartDrawItem(MarkerKind.PriceScaleLabel, calculator.GetOpenPrice(), longShortPositionDataCacheTool.OpenPricePlateBrush, openText, null, null, null, -1));
            param.Labels.Add(new ChartDrawItem(MarkerKind.PriceScaleLabel, calculator.GetStopLossPrice(), longShortPositionDataCacheTool.StopLossOpaqueBrush, stopText, null, null, null, -1));
            param.Labels.Add(new ChartDrawItem(MarkerKind.PriceScaleLabel, calculator.GetTakeProfitPrice(), longShortPositionDataCacheTool.TakeProfitOpaqueBrush, profitText, null, null, null, -1));
        }
        /// <summary>
        /// Draws the place-order button only while editing, when the tool shows it, when the
        /// session allows the trading function and when the renderer accepts the current account
        /// and instrument.
        /// </summary>
        private void DrawPlaceOrderButton(Graphics gr, ChartTools2.LongShortPositionTool longShortPositionDataCacheTool, SolidBrush bottomBackground, SolidBrush bottomPlateBackground, Rectangle bindToRectangle, bool isLong)
        {
            if (this.State.Mode != ChartMode.Editing || !longShortPositionDataCacheTool.ShowPlaceOrderButton || !UserSession.Current.IsFunctionAllowed("FUNCTION_TRADING", null))
            {
                return;
            }
            if (!((ChartTools2.LongShortPositionTool)this.Tool).PositionRenderer.CanPlaceOrder(this.chart.CurrentAccount, this.chart.CurrentInstrument))
            {
                return;
            }
            // An empty anchor means no position is known, so the button is not drawn and its
            // previous hit area stays as it was.
            if (!bindToRectangle.IsEmpty)
            {
                Point toolIconLeftTop;
                if (isLong)
                {
                    // The button is centered on the anchor, 16 pixels left of its middle. For long
                    // it sits 32 + 2 pixels above the anchor's top; for short, 2 pixels below its
                    // bottom.
                    toolIconLeftTop = new Point(bindToRectangle.X + bindToRectangle.Width / 2 - 16, bindToRectangle.Top - 32 - 2);
                }
                else
                {
                    toolIconLeftTop = new Point(bindToRectangle.X + bindToRectangle.Width / 2 - 16, bindToRectangle.Bottom + 2);
                }
                // The button uses a colour contrasting with the plate brush, over the zone brush
                // passed in.
                this.placeOrderButton.DrawButton(gr, toolIconLeftTop, ChartStyles.ColorHelper.GetContrastColor(bottomPlateBackground.Color), bottomBackground, longShortPositionDataCacheTool.ForeColor);
            }
        }
        public override void OnFinishCreationTool()
        {
            // A layout is scheduled only when creation produced at least one point; a drawing with
            // none is left alone.
            this.needsInitialLayout = (this.Tool.PointsCount != 0);
            base.OnFinishCreationTool();
        }
        /// <summary>
        /// Clamps a dragged point so the zones never collapse or swap. Point 1 stays at least 1
        /// pixel below the entry and point 3 at least 1 pixel above it. Point 2 stays at least 1
        /// pixel right of it, and point 0 stays left of point 2 and strictly between points 3 and
        /// 1. Moving the whole drawing skips all clamps.
        /// </summary>
        protected override void MoveScreenPoints(ChartWindow ww, int pointNo, double newX, double newY, ChartSeries2 cashItemSeries = null, bool callFireUpdate = true, bool callUpdateAdditionalPoints = true)
        {
            if (!this.Interaction.IsMovingWhole)
            {
                switch (pointNo)
                {
                    case 1:
                        this.Direction = PointDirection.Vertical;
                        newY = Math.Max(newY, (double)(this.ScreenPoints[0][1] + 1));
                        break;
                    case 2:
                        this.Direction = PointDirection.Horizontal;
                        newX = Math.Max(newX, (double)(this.ScreenPoints[0][0] + 1));
                        break;
                    case 3:
                        this.Direction = PointDirection.Vertical;
                        newY = Math.Min(newY, (double)(this.ScreenPoints[0][1] - 1));
                        break;
                    case 0:
                        this.Direction = PointDirection.Both;
                        // Entry example: end X 300, bottom Y 250 and top Y 150 limit a drag to X ≤
                        // 299 and 151 ≤ Y ≤ 249.
                        newX = Math.Min(newX, (double)(this.ScreenPoints[2][0] - 1));
                        newY = Math.Min(newY, (double)(this.ScreenPoints[1][1] - 1));
                        newY = Math.Max(newY, (double)(this.ScreenPoints[3][1] + 1));
                        // The left edges of points 1 and 3 follow the entry's X, and their times
                        // are recomputed from that pixel, so the box keeps a single left edge.
                        if (this.ScreenPoints[3][0] != (int)newX || this.ScreenPoints[1][0] != (int)newX)
                        {
                            this.ScreenPoints[3][0] = (this.ScreenPoints[1][0] = (int)newX);
                            this.Tool.Points[3][0] = (double)ww.Scaler.PixelToTime(newX);
                            this.Tool.Points[1][0] = this.Tool.Points[3][0];
                        }
                        break;
                }
            }
            else
            {
                this.Direction = PointDirection.Both;
            }
            // During correction only the side effects above apply (Direction and the left-edge
            // alignment); the clamped position is not passed to the base move.
            if (!this.needsCorrection)
            {
                base.MoveScreenPoints(ww, pointNo, newX, newY, cashItemSeries, callFireUpdate, true);
            }
        }
        /// <summary>
        /// After the base update, enforces the same order on prices, using prices rounded to the
        /// point size. It reads the instrument from cashItemSeries, so callers must supply the
        /// series despite the null default.
        /// </summary>
        internal override void UpdateAdditionalPoints(ChartWindow ww, int pointNo, ChartSeries2 cashItemSeries = null)
        {
            base.UpdateAdditionalPoints(ww, pointNo, cashItemSeries);
            global::Trading.Orders.IInstrument instrument = cashItemSeries.CashItem.GetInstrument();
            double topPrice = (double)instrument.RoundPriceToNearestPointSize(this.Tool.Points[3][1]);
            double openPrice = (double)instrument.RoundPriceToNearestPointSize(this.Tool.Points[0][1]);
            double bottomPrice = (double)instrument.RoundPriceToNearestPointSize(this.Tool.Points[1][1]);
            switch (pointNo)
            {
                case 1:
                    {
                        // The bottom price may not rise above the price CalculatePrice gives from
                        // the entry with an offset of minus one, so the stop or profit side below
                        // the entry never reaches it.
                        this.Tool.Points[1][1] = Math.Min(bottomPrice, (double)instrument.CalculatePrice(openPrice, decimal.MinusOne, true));
                        break;
                    }
                case 3:
                    {
                        this.Tool.Points[3][1] = Math.Max(topPrice, (double)instrument.CalculatePrice(openPrice, decimal.One, true));
                        break;
                    }
                case 0:
                    {
                        // The entry is kept between the bottom price offset by one and the top
                        // price offset by minus one. If the two bounds cross, the upper bound wins
                        // because Min is applied last.
                        double newOpenPrice = Math.Max(openPrice, (double)instrument.CalculatePrice(bottomPrice, decimal.One, true));
                        newOpenPrice = Math.Min(newOpenPrice, (double)instrument.CalculatePrice(topPrice, decimal.MinusOne, true));
                        this.Tool.Points[0][1] = newOpenPrice;
                        // Point 2 always shares the entry price, so its handle stays on the entry
                        // line.
                        if (this.Tool.Points[2][1] != newOpenPrice)
                        {
                            this.Tool.Points[2][1] = newOpenPrice;
                        }
                        break;
                    }
                case 2:
                    {
                        // Dragging point 2 changes only the box's length; its price is reset to
                        // the entry price.
                        this.Tool.Points[2][1] = this.Tool.Points[0][1];
                        break;
                    }
                default:
                    {
                        return;
                    }
            }
        }
        /// <summary>
        /// Lays out a new drawing from the creation point (x, y): the entry at y, zones 10% of the
        /// visible price range high, and a length of the default bar count. The entry point's own
        /// time and X are not changed here.
        /// </summary>
        private void InitializePoints(int x, int y, ChartWindow ww, DrawParams param)
        {
            // Converts the pixel to a bar index so the default length can be counted in bars from
            // there.
            int timeAxisIndex = (int)ww.Scaler.TimeToBar(ww.Scaler.PixelToTime(x));
            int barsCount = this.GetDefaultBarsCount(param.Chart, timeAxisIndex);
            double minPrice = ww.MinPrice;
            double maxPrice = ww.MaxPrice;
            double openPrice = (double)param.Instrument.RoundPriceToNearestPointSize(ww.Scaler.PriceToPixel(y));
            (double, double) prices = this.GetInitialPrices(openPrice, minPrice, maxPrice);
            double stopPrice = prices.Item1;
            double profitPrice = prices.Item2;
            // Top and bottom are chosen by side, so the top is always the higher price. Example:
            // entry 150 with a range of 100 to 200 gives top 160 and bottom 140 for both long and
            // short.
            double topPrice = this.IsLong ? profitPrice : stopPrice;
            double bottomPrice = this.IsLong ? stopPrice : profitPrice;
            int topY = (int)ww.Scaler.PriceToValue(topPrice);
            int openY = (int)ww.Scaler.PriceToValue(openPrice);
            int endX = (int)ww.Scaler.TimeToPixel(timeAxisIndex + barsCount);
            int bottomY = (int)ww.Scaler.PriceToValue(bottomPrice);
            this.ScreenPoints[1][0] = x;
            this.ScreenPoints[1][1] = bottomY;
            this.Tool.Points[1][0] = (double)ww.Scaler.PixelToTime(this.ScreenPoints[1][0]);
            this.Tool.Points[1][1] = bottomPrice;
            this.ScreenPoints[0][1] = openY;
            this.Tool.Points[0][1] = openPrice;
            this.ScreenPoints[2][0] = endX;
            this.ScreenPoints[2][1] = openY;
            DateTime endTime = new DateTime((long)(double)ww.Scaler.PixelToTime(this.ScreenPoints[2][0]));
            // The end time is stored one second earlier than the time of the end bar's pixel.
            endTime = endTime.AddSeconds(-1.0);
            this.Tool.Points[2][0] = endTime.Ticks;
            this.Tool.Points[2][1] = openPrice;
            this.ScreenPoints[3][0] = x;
            this.ScreenPoints[3][1] = topY;
            this.Tool.Points[3][0] = (double)ww.Scaler.PixelToTime(this.ScreenPoints[3][0]);
            this.Tool.Points[3][1] = topPrice;
            // Marks all four points as present, which the hit tests and handle drawing rely on.
            this.Tool.PointsCount = 4;
        }
        /// <summary>
        /// Rebuilds a minimal valid box: the entry keeps its time and takes the given price
        /// rounded. The top and bottom are the prices CalculatePrice gives with offsets of one and
        /// minus one, and the end lies 2 bars after the given time. The screen points are then
        /// recomputed from these prices and times.
        /// </summary>
        private void ResetPoints(double time, double price, ChartWindow ww, DrawParams param)
        {
            global::Trading.Orders.IInstrument instrument = param.Instrument;
            double openPrice = (double)instrument.RoundPriceToNearestPointSize(price);
            double topPrice = (double)instrument.CalculatePrice(openPrice, decimal.One, false);
            double bottomPrice = (double)instrument.CalculatePrice(openPrice, decimal.MinusOne, false);
            this.Tool.Points[0][1] = openPrice;
            this.Tool.Points[3][0] = time;
            this.Tool.Points[3][1] = topPrice;
            this.Tool.Points[1][0] = time;
            this.Tool.Points[1][1] = bottomPrice;
            // Example: a time on bar 40 puts the end at bar 42, minus one second of its pixel
            // time.
            int endIndex = (int)ww.Scaler.TimeToBar((decimal)time) + 2;
            double endX = ww.Scaler.TimeToPixel(endIndex);
            double endTime = new DateTime((long)(double)ww.Scaler.PixelToTime((double)endX)).AddSeconds(-1.0).Ticks;
            this.Tool.Points[2][0] = endTime;
            this.Tool.Points[2][1] = openPrice;
            this.ScreenPoints[0][0] = (int)ww.Scaler.TimeToPixel((decimal)this.Tool.Points[0][0], null);
            this.ScreenPoints[0][1] = (int)ww.Scaler.PriceToValue(this.Tool.Points[0][1]);
            this.ScreenPoints[3][0] = (int)ww.Scaler.TimeToPixel((decimal)this.Tool.Points[3][0], null);
            this.ScreenPoints[3][1] = (int)ww.Scaler.PriceToValue(this.Tool.Points[3][1]);
            this.ScreenPoints[1][0] = (int)ww.Scaler.TimeToPixel((decimal)this.Tool.Points[1][0], null);
            this.ScreenPoints[1][1] = (int)ww.Scaler.PriceToValue(this.Tool.Points[1][1]);
            this.ScreenPoints[2][0] = (int)endX;
            this.ScreenPoints[2][1] = (int)ww.Scaler.PriceToValue(this.Tool.Points[2][1]);
        }
        /// <summary>
        /// Returns field 2 of the bar at the box's end time. The index is capped at the last bar,
        /// so a box reaching past the data uses the latest bar.
        /// </summary>
        private double GetLastClosePrice(ChartWindow ww, DrawParams param)
        {
            ChartSeries2 series = param.Chart.CurrentSeries;
            int index = Math.Min((int)ww.Scaler.TimeToBar((decimal)this.Tool.Points[2][0]), series.Count - 1);
            return param.Chart.CurrentSeries.GetValue(index, 2);
        }
        /// <summary>
        /// Hit area is the full box: from the top-left corner (point 3) to the end X and the bottom
        /// Y.
        /// </summary>
        public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
        {
            if (this.Tool == null || this.ScreenPoints == null)
            {
                return false;
            }
            int left = this.ScreenPoints[3][0];
            int top = this.ScreenPoints[3][1];
            int width = this.ScreenPoints[2][0] - this.ScreenPoints[0][0];
            int height = this.ScreenPoints[1][1] - this.ScreenPoints[3][1];
            Rectangle rect = new Rectangle(left, top, width, height);
            return rect.Contains(new Point(x, y));
        }
        /// <summary>
        /// Handles are only selectable while editing. A handle counts as hit within 8 pixels on
        /// each axis; searching from the highest index down makes the later point win where handles
        /// overlap.
        /// </summary>
        protected override int FindSelectedPoint(int x, int y)
        {
            if (this.State.Mode != ChartMode.Editing)
            {
                return -1;
            }
            for (int index = this.Tool.BasePointsCount - 1; index >= 0; index--)
            {
                int[] point = this.ScreenPoints[index];
                if (point[0] - x < 9 && point[0] - x > -9 && point[1] - y < 9 && point[1] - y > -9)
                {
                    return index;
                }
            }
            return -1;
        }
        /// <summary>
        /// The flag makes the next Draw validate the points and clamp them again after the data
        /// changed.
        /// </summary>
        public override void callBack(ArrayList v)
        {
            this.needsCorrection = true;
            base.callBack(v);
        }
        /// <summary>
        /// Returns the default box length in bar indexes. Periods from 1 up to but not including
        /// 43200 start from 15 bars, others from 9.
        /// </summary>
        private int GetDefaultBarsCount(AdvancedChartControl advancedChart, int startIndex)
        {
            int period = advancedChart.CurrentTimeFrame.Period;
            int barsCount = period >= 1 && period < 43200 ? 15 : 9;
            // When the target lies beyond the series, the count is returned as it is and the box
            // may reach past the last bar.
            if (startIndex + barsCount >= advancedChart.CurrentSeries.Count)
            {
                return barsCount;
            }
            int index = startIndex;
            // Otherwise it walks forward and counts only indexes that GetIndex finds exactly. It
            // returns how many indexes were walked, which can exceed the starting count when some
            // are not found. Example: start 10 with all 15 found returns 15.
            while (barsCount > 0)
            {
                if (index >= advancedChart.CurrentSeries.Count)
                {
                    break;
                }
                if (advancedChart.CurrentSeries.GetIndex(index++, CompareMode.Exact) >= 0)
                {
                    barsCount--;
                }
            }
            return index - startIndex;
        }
        private (double, double) GetInitialPrices(double price, double min, double max)
        {
            // The offset is 10% of the visible price range, negated for short positions so the
            // stop lands above the entry. Example: range 100 to 200 gives offset 10 for long and
            // -10 for short.
            double offset = (max - min) * 0.1 * (double)(this.IsLong ? 1 : -1);
            double stopPrice = price - offset;
            double profitPrice = price + offset;
            return (stopPrice, profitPrice);
        }
        /// <summary>
        /// Feeds the calculator with the rounded entry, stop and profit prices and their tick
        /// distances. It also passes the last close, the close type, the account balance, cross
        /// rates both ways between the instrument's Exp2 asset and the balance asset, and quantity
        /// rules.
        /// </summary>
        private void UpdateCalculator(Account account, global::Trading.Orders.IInstrument instrument, PositionCalculator.PositionPriceType closeType, double lastClosePrice)
        {
            // Stop and profit are picked by side: for long the stop is the bottom point and the
            // profit the top; for short the reverse.
            double stopPrice = this.IsLong ? this.Tool.Points[1][1] : this.Tool.Points[3][1];
            double profitPrice = this.IsLong ? this.Tool.Points[3][1] : this.Tool.Points[1][1];
            double openPrice = this.Tool.Points[0][1];
            openPrice = (double)instrument.RoundPriceToNearestPointSize(openPrice);
            stopPrice = (double)instrument.RoundPriceToNearestPointSize(stopPrice);
            profitPrice = (double)instrument.RoundPriceToNearestPointSize(profitPrice);
            PositionCalculator calculator = ((ChartTools2.LongShortPositionTool)this.Tool).Calculator;
            AssetBalance assetBalance = GetAssetBalance(account, instrument, this.IsLong);
            Asset asset = ((CacheInstrument)instrument).DataCache?.FindAssetByName(instrument.Exp2);
            // Without the instrument's Exp2 asset or a balance, the calculator keeps its previous
            // values, and labels may show stale figures.
            if (asset == null || assetBalance == null)
            {
                return;
            }
            calculator.SetOpenPrice(openPrice);
            calculator.SetStopLossPrice(stopPrice);
            // Tick distances are taken from the signed price difference to the entry, so a long
            // stop gives a negative difference and a long profit a positive one.
            calculator.SetStopLossTicks((double)instrument.CaclulateTicks(openPrice, (decimal)stopPrice - (decimal)openPrice, false));
            calculator.SetTakeProfitPrice(profitPrice);
            calculator.SetTakeProfitTicks((double)instrument.CaclulateTicks(openPrice, (decimal)profitPrice - (decimal)openPrice, false));
            calculator.SetLastPrice(lastClosePrice);
            calculator.SetCloseType(closeType);
            // The balance is read from the account figure for the chosen asset balance.
            calculator.SetAccountBalance(Utils.GetAccountValue(AccountValueType.Balance, account, assetBalance, null));
            TradeSide side = this.IsLong ? TradeSide.Buy : TradeSide.Sell;
            // The entry cross rate converts the instrument's Exp2 asset to the balance asset; the
            // out rate below converts the other way. Both use the trade side, so long and short
            // can get different rates.
            calculator.SetEntryAssetToCoreAssetCrossRate(((DataCacheBusinessObject)account).DataCache.CrossRates.GetCrossPrice(asset.Name, assetBalance.Asset.Name, side, instrument.CrossRateForPositionsType, account, instrument.CrossRateKey));
            calculator.SetCoreAssetMinimalChange(assetBalance.Asset.MinChange);
            calculator.SetPnLCurrencyCode(PositionItem.GetCurrencyCodeForDealing(instrument));
            calculator.SetOutCrossRate(((DataCacheBusinessObject)account).DataCache.CrossRates.GetCrossPrice(assetBalance.Asset.Name, asset.Name, side, instrument.CrossRateForPositionsType, account, instrument.CrossRateKey));
            calculator.SetOutCurrencyMinimalChange(asset.MinChange);
            calculator.SetLotSize((double)instrument.LotSize);
            // The default quantity and the minimal quantity both come from GetMinimalQuantity for
            // the general product type.
            decimal defaultQuantity = AccountMetrics.GetMinimalQuantity(instrument, account, ProductType.General);
            calculator.SetDefaultQuantity((double)defaultQuantity);
            calculator.SetQuantityStep(AccountMetrics.GetQuantityStep(instrument, account, ProductType.General));
            calculator.SetMinimalQuantity(AccountMetrics.GetMinimalQuantity(instrument, account, ProductType.General));
        }
        /// <summary>
        /// If the prices are out of order, the end is not after the entry, or the bottom price is
        /// below the instrument's MinDelta, the box is rebuilt from the entry's time. Otherwise
        /// each point is moved onto its current position to apply the move clamps.
        /// </summary>
        private void CorrectPoints(ChartWindow ww, DrawParams param)
        {
            double minDelta = param.Instrument.MinDelta;
            if (this.Tool.Points[3][1] <= this.Tool.Points[0][1] || this.Tool.Points[0][1] <= this.Tool.Points[1][1] || this.Tool.Points[0][0] >= this.Tool.Points[2][0] || this.Tool.Points[1][1] < minDelta)
            {
                // The entry price is raised to at least MinDelta before the reset.
                this.ResetPoints(this.Tool.Points[0][0], Math.Max(this.Tool.Points[0][1], minDelta), ww, param);
                return;
            }
            for (int index = 0; index < this.ScreenPoints.Length; index++)
            {
                this.MoveScreenPoints(ww, index, (double)this.ScreenPoints[index][0], (double)this.ScreenPoints[index][1], param.Chart.CurrentSeries, true, true);
            }
        }
        /// <summary>
        /// Walks the bars from the entry time to the end time and looks for where the entry price
        /// is first touched and where the trade then ends. It returns true only when both points
        /// are found, along with the close type that ended it.
        /// </summary>
        private bool FindOpenClosePoints(ChartWindow ww, DrawParams param, out Point open, out Point close, out PositionCalculator.PositionPriceType closePriceType)
        {
            open = Point.Empty;
            close = Point.Empty;
            closePriceType = PositionCalculator.PositionPriceType.None;
            int stopY = this.IsLong ? this.ScreenPoints[1][1] : this.ScreenPoints[3][1];
            int profitY = this.IsLong ? this.ScreenPoints[3][1] : this.ScreenPoints[1][1];
            int barWidth;
            int barSpacing;
            AdvancedChartRenderer.CalculateBarMetrics(ww, out barWidth, out barSpacing);
            // Points sit half a bar plus the spacing to the right of each bar's pixel, and stay
            // within the box's left and right edges.
            int barOffset = barWidth / 2 + barSpacing;
            PositionCalculator calculator = ((ChartTools2.LongShortPositionTool)this.Tool).Calculator;
            double openPrice = calculator.GetOpenPrice();
            double stopPrice = calculator.GetStopLossPrice();
            double profitPrice = calculator.GetTakeProfitPrice();
            int startIndex = (int)ww.Scaler.TimeToBar((decimal)this.Tool.Points[0][0]);
            int endIndex = Math.Min((int)ww.Scaler.TimeToBar((decimal)this.Tool.Points[2][0]), param.Chart.CurrentSeries.Count - 1);
            ChartSeries2 series = param.Chart.CurrentSeries;
            for (int i = startIndex; i <= endIndex; i++)
            {
                double low = series.GetValue(i, 4);
                double high = series.GetValue(i, 3);
                // The entry is the first bar whose low to high range contains the entry price; its
                // Y is the entry line.
                if (open == Point.Empty && openPrice >= low && openPrice <= high)
                {
                    int openX = Math.Max((int)ww.Scaler.TimeToPixel(i) + barOffset, this.ScreenPoints[0][0]);
                    openX = Math.Min(openX, this.ScreenPoints[2][0]);
                    open = new Point(openX, this.ScreenPoints[0][1]);
                }
                // The close is checked from the entry bar onward, so a trade can open and close on
                // the same bar.
                if (open != Point.Empty && close == Point.Empty)
                {
                    int closeX = Math.Min((int)ww.Scaler.TimeToPixel(i) + barOffset, this.ScreenPoints[2][0]);
                    closeX = Math.Max(closeX, this.ScreenPoints[0][0]);
                    // When one bar spans both prices, the stop loss is checked first and wins over
                    // the take profit.
                    if (stopPrice >= low && stopPrice <= high)
                    {
                        close = new Point(closeX, stopY);
                        closePriceType = PositionCalculator.PositionPriceType.StopLoss;
                    }
                    else if (profitPrice >= low && profitPrice <= high)
                    {
                        close = new Point(closeX, profitY);
                        closePriceType = PositionCalculator.PositionPriceType.TakeProfit;
                    }
                    else if (i == endIndex)
                    {
                        double lastClosePrice = this.GetLastClosePrice(ww, param);
                        double maxPrice = Math.Max(stopPrice, profitPrice);
                        double minPrice = Math.Min(stopPrice, profitPrice);
                        if (lastClosePrice >= minPrice && lastClosePrice <= maxPrice)
                        {
                            close = new Point(closeX, (int)ww.Scaler.PriceToValue(lastClosePrice));
                        }
                    }
                }
                if (open != Point.Empty && close != Point.Empty)
                {
                    break;
                }
            }
            return open != Point.Empty && close != Point.Empty;
        }
        /// <summary>
        /// Builds the take-profit plate: label, formatted price, percent, tick offset and amount,
        /// all read from the calculator.
        /// </summary>
        private string GetProfitText(global::Trading.Orders.IInstrument instrument)
        {
            PositionCalculator calculator = ((ChartTools2.LongShortPositionTool)this.Tool).Calculator;
            return string.Format("{0}: {1} ({2}%) {3}, {4}: {5}", new object[]
            {
                this.profitLabel,
                instrument.formatPrice(calculator.GetTakeProfitPrice(), true),
                calculator.GetTakeProfitPercent(),
                instrument.formatOffset(calculator.GetTakeProfitTicks(), false, false),
                this.amountLabel,
                calculator.GetTakeProfitAmount()
            });
        }
        /// <summary>
        /// Builds the stop-loss plate in the same layout as the profit plate, from the calculator's
        /// stop-loss figures.
        /// </summary>
        private string GetStopText(global::Trading.Orders.IInstrument instrument)
        {
            PositionCalculator calculator = ((ChartTools2.LongShortPositionTool)this.Tool).Calculator;
            return string.Format("{0}: {1} ({2}%) {3}, {4}: {5}", new object[]
            {
                this.stopLabel,
                instrument.formatPrice(calculator.GetStopLossPrice(), true),
                calculator.GetStopLossPercent(),
                instrument.formatOffset(calculator.GetStopLossTicks(), false, false),
                this.amountLabel,
                calculator.GetStopLossAmount()
            });
        }
        /// <summary>
        /// Builds the two-line summary: PnL and quantity on the first line, risk/reward on the
        /// second.
        /// </summary>
        private string GetSummaryText(global::Trading.Orders.IInstrument instrument, Account account)
        {
            PositionCalculator calculator = ((ChartTools2.LongShortPositionTool)this.Tool).Calculator;
            double pnl = calculator.CalculatePnL(instrument, account, this.IsLong);
            double quantity = calculator.CalculateQuantity();
            // When settings show quantities in units rather than lots, the lot count is multiplied
            // by the lot size. Example: 2 lots with lot size 100 show 200.
            if (!global::Charting.AppContext.Instance.GetSettings().IsQuantityInLots)
            {
                quantity *= (double)instrument.LotSize;
            }
            double riskReward = calculator.CalculateRiskRewardRatio();
            return string.Format("{0}: {1}, {2}: {3}{4}{5}: {6}", new object[]
            {
                this.pnlLabel,
                pnl,
                this.quantityLabel,
                quantity,
                Environment.NewLine,
                this.riskRewardLabel,
                riskReward
            });
        }
        /// <summary>
        /// Chooses the balance used for calculations, or null without an account or instrument.
        /// Multi-asset accounts use the Exp2 asset for long positions and futures or options, and
        /// Exp1 for short spot positions. Other accounts use the account's currency.
        /// </summary>
        private static AssetBalance GetAssetBalance(Account account, global::Trading.Orders.IInstrument instrument, bool isLong)
        {
            if (account == null || instrument == null)
            {
                return null;
            }
            if (account.AccountType == AccountType.MultiAsset)
            {
                return account.GetAssetBalanceByName((isLong || instrument.isFutureOrOption()) ? instrument.Exp2 : instrument.Exp1);
            }
            return account.GetAssetBalanceByName(account.Currency);
        }

        #region Fields

        /// <summary>
        /// When set, Draw returns after any pending layout or correction, before painting anything.
        /// </summary>
        public bool IsHidden { get; set; }

        #endregion

        #region Fields

        /// <summary>
        /// Set by MoveScreenPoints to tell which axes the dragged point may move on: vertical for
        /// points 1 and 3, horizontal for point 2, both for the entry or a whole-drawing move.
        /// </summary>
        public PointDirection Direction { get; set; }

        #endregion
    }
}
