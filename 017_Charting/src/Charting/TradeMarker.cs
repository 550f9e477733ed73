/*
 * Shows one trade execution on a chart: a triangle at the trade's time and price, an arrow image
 * next to its bar, and a label that can be collapsed. UpdateScreenPoints must run first. It maps
 * the trade time to a bar index, computes the tip and label positions and sets isPositioned; until
 * then Draw draws nothing. Markers share a buy dictionary and a sell dictionary, keyed by bar
 * index and passed in through the constructor. Draw adds each marker to its bar's list, and that
 * list decides which marker draws the image, how labels stack, and which markers ProcessClick
 * collapses or expands together.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Drawing;
using System.Drawing.Drawing2D;

using System.Windows.Forms;

using TooltipTypes;
using AppHost;

namespace Charting
{
    using AppContext2 = AppHost.AppContext2;
    using ITrade = Trading.Orders.TradeExecution;
    using TextFormats = Localization.TextFormats;
    internal partial class TradeMarker : TradingChartTool
    {
        #region current drawing logic

        public override void Updated()
        {

        }

        public override void CancelMoving()
        {

        }

        public override bool Collapsed { get => isCollapsed; set => isCollapsed = value; }
        #endregion

        public override string ID => this.trade != null ? this.trade.Id : "-2";

        public override double Price => this.trade.Price;

        public override string DescriptionText()
        {
            return this.trade.Amount.ToString() + "@" + this.trade.Price;
        }

        public override void Dispose()
        {
            // Only this marker's references are dropped; the shared dictionaries stay with their
            // owner.
            this.trade = null;
            this.buyTradesByBar = null;
            this.sellTradesByBar = null;
            base.Dispose();
        }

        public TradeMarker(ITrade newTrade, Dictionary<int, List<TradeMarker>> BuyNewTradeToolsDrawingInfo, Dictionary<int, List<TradeMarker>> SellNewTradeToolsDrawingInfo, VisualTradingChartTool renderer)
        {
            // A bar index of -1 means the marker is on no bar; markers start collapsed.
            this.barIndex = -1;
            this.isCollapsed = true;

            this.trade = newTrade;
            this.buyTradesByBar = BuyNewTradeToolsDrawingInfo;
            this.sellTradesByBar = SellNewTradeToolsDrawingInfo;
            this.Renderer = renderer;

            // UpdateScreenPoints reads the tick count stored here back to find the bar.
            this.Tool.Points[0][0] = newTrade.Time.Ticks;
            this.Tool.Points[0][1] = newTrade.Price;
        }

        /// <summary>
        /// Registers this marker in its bar's list; only the first marker in a bar draws the arrow
        /// image, and labels stack by their position in the list.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow window, DrawParams param)
        {
            // When hidden, isDrawn is cleared so that IsSelectCheck rejects clicks.
            if (!this.Renderer.ShowEvents || !this.isPositioned)
            {
                this.isDrawn = false;
                return;
            }

            this.isDrawn = true;

            bool isBuyTrade = this.trade.Side == OrderSide.Buy;

            Dictionary<int, List<TradeMarker>> dict = isBuyTrade ? this.buyTradesByBar : this.sellTradesByBar;

            List<TradeMarker> cur;

            // A marker is added to its bar's list only once; the first marker on a bar creates the
            // list.
            if (dict.TryGetValue(this.barIndex, out cur))
            {
                if (!cur.Contains(this))
                {
                    cur.Add(this);
                }
            }
            else
            {
                cur = new List<TradeMarker>();
                cur.Add(this);
            }

            // Stores the list back, which a newly created list needs.
            dict[this.barIndex] = cur;

            // A fill that completed its order gets the whole-trade arrow, a part fill the part arrow.
            bool wholeTrade = this.trade.Status == TradeStatus.Full;

            Image tradeArrow = isBuyTrade ? (wholeTrade ? TradingChartTool.BuyWholeArrow : TradingChartTool.BuyPartArrow) : (wholeTrade ? TradingChartTool.SellWholeArrow : TradingChartTool.SellPartArrow);

            // Only the first marker in the bar's list draws the image, so the same image is not
            // drawn over itself.
            if (cur[0] == this && tradeArrow != null)
            {
                try
                {
                    gr.DrawImage(tradeArrow, this.labelX, this.labelY);
                }
                catch(Exception ex)
                {
                    // A failed image draw is logged with its position and size and is not
                    // rethrown.
                    com.TalnoNor.Trading.util.Utils.LogException(ex, string.Format("tradeArrowX:{0}/tradeArrowY:{1}/imgSize:{2}", this.labelX, this.labelY, tradeArrow.Size));
                }
            }

            //render drawing info
            if(!(cur[0].Collapsed || this.Collapsed))
            {
                // The offset is added to Y, 18 px per list position, downward for buys and upward
                // for sells; the third buy on a bar (index 2) moves down 54 px.
                int horizontalShift = (isBuyTrade ? 18 : -18) * (cur.IndexOf(this) + 1);

                // The label is as wide as the text plus 10 px and 16 px tall.
                Rectangle descriptionPoint = new Rectangle(this.labelX, this.labelY + horizontalShift, (int)gr.MeasureString(this.DescriptionText(), TradingChartTool.LabelFont).Width + 10, 16);
                
                // Centers the label on the 14 px icon box; a 60 px label moves left by 23.
                descriptionPoint.X -= (descriptionPoint.Width - 14) / 2;

				ThemeManager.DrawButtonFrame(gr, isBuyTrade ? TradingChartTool.BuyLabelBrush : TradingChartTool.SellLabelBrush, null,  descriptionPoint, null, com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonGroupLocation.None, true, 7);
				
				gr.DrawString(this.DescriptionText(), TradingChartTool.LabelFont, System.Drawing.Brushes.White, descriptionPoint, Localization.TextFormats.CenterCenter);
            }


            // A ring is drawn when the renderer's Label equals this trade's Id.
            if (!string.IsNullOrEmpty(this.Renderer?.Label) && this.trade.Id == this.Renderer.Label)
            {
                Rectangle r = new Rectangle(this.labelX - 13, this.labelY - 13, 38, 38);

                gr.DrawEllipse(new Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_ToolsSelectionColor), r);
            }

            // A right-pointing triangle: the tip is at the trade point, and its base sits 8 px to
            // the left and spans 10 px vertically.
            Point[] points = new Point[3];

            points[0] = new Point(this.arrowTipX, this.arrowTipY);
            points[1] = new Point(this.arrowTipX - 8, this.arrowTipY - 5);
            points[2] = new Point(this.arrowTipX - 8, this.arrowTipY + 5);

            gr.FillPolygon(isBuyTrade ? System.Drawing.Brushes.Green : System.Drawing.Brushes.Red, points);
        }

        public override void UpdateScreenPoints(ChartWindow window, ChartSeries2 cashItemSeries = null)
        {
            // While dragging, the previous positions are kept.
            if (this.IsDragging)
            {
                return;
            }

            // cashItemSeries is read without a null check. A trade time outside the first and last
            // bar times, or an empty series, leaves the marker unpositioned.
            if (cashItemSeries.Bars.Count == 0 || this.Tool.Points[0][0] < cashItemSeries.Bars[0].Time || this.Tool.Points[0][0] > cashItemSeries.Bars[cashItemSeries.Bars.Count - 1].Time)
            {
                this.barIndex = -1;

                this.isPositioned = this.isDrawn = false;

                return;
            }
            this.barIndex = (int)cashItemSeries.TimeToIndex((decimal)this.Tool.Points[0][0], null);

            // When no bar matches, the fields from the previous update are left unchanged.
            if(this.barIndex == -1)
            {
                return;
            }

            double bufRes2;

            bool isBuy = this.trade.Side == OrderSide.Buy;

            if (isBuy)
            {
                // The bar value is chosen by side, and the label's Y is derived from it below.
                bufRes2 = cashItemSeries.GetValue(this.barIndex, 4);
            }
            else
            {
                bufRes2 = cashItemSeries.GetValue(this.barIndex, 3);
            }

            int addPixels = 0;

            // Nudges the tip right as bars widen: over 25 px gives 6, over 12 gives 4, over 8
            // gives 2, over 4 gives 1, and anything else gives 0. A spacing of 10 gives 2.
            if (window.BarSpacing > 25d)
            {
                addPixels = (6);
            }
            else if (window.BarSpacing > 12d)
            {
                addPixels = (4);
            }
            else if (window.BarSpacing > 8d)
            {
                addPixels = (2);
            }
            else if (window.BarSpacing > 4d)
            {
                addPixels = (1);
            }

            long time = cashItemSeries.GetTimeExact(this.barIndex, 0);

            // A bar time of 0 stops positioning for this update.
            if (time == 0)
            {
                return;
            }

            this.arrowTipX = (int)window.PointsConverter.TimeToPixel((decimal)time, null) + addPixels;

            // The price is placed on the chart's active scale (none for a linear scale).
            var scaleConverter = window.ToolManager.Chart.ScaleSettings?.ActiveConverter;
            this.arrowTipY = (int)window.PointsConverter.PriceToValue(scaleConverter != null ? scaleConverter.ToScale(this.trade.Price) : this.trade.Price);

            int w1, w2;

            AdvancedChartRenderer.CalculateBarMetrics(window, out w1, out w2);

            // Example: a tip at x 100 with w1 = 6 and w2 = 1 gives 104, and the -7 below makes it
            // 97.
            this.labelX = this.arrowTipX + w1 / 2 + w2;

            this.labelY = (int)window.PointsConverter.PriceToValue(bufRes2);

            // The label sits 10 px below the bar value for buys and 10 px above it for sells.
            if (isBuy)
            {
                this.labelY += 10;
            }
            else
            {
                this.labelY -= 10;
            }


            // Moves the label point to the top-left of the 14x14 box that the image and
            // IsSelectCheck use.
            this.labelX -= 7;
            this.labelY -= 7;

            this.isPositioned = true;
        }

        public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
        {
            // The hit area is the 14x14 box at the label point, and only while the marker was
            // drawn in the last frame.
            if(this.isDrawn)
                return new Rectangle(this.labelX, this.labelY, 14, 14).Contains(new Point(x, y));

            return false;
        }

        protected override HitArea GetCurrentSelection(int x, int y)
        {
            return HitArea.Point;
        }

        public override bool CheckMinDistanceForStartMoving(int x, int y)
        {
            // Always false, so this marker never reaches the distance needed to start moving.
            return false;
        }

        protected override void ResetMouse()
        {
        }

        /// <summary>
        /// Toggles this marker, then gives its new state to every marker on the same bar and side.
        /// With an empty dictionary or no bar, only this marker changes. A missing bar key throws,
        /// the catch ignores it, and this marker stays toggled.
        /// </summary>
        public override void ProcessClick()
        {
            this.Collapsed = !this.Collapsed;

            try
            {
                Dictionary<int, List<TradeMarker>> cur = this.trade.Side == OrderSide.Buy ? this.buyTradesByBar : this.sellTradesByBar;

                if (cur.Count == 0 || this.barIndex == -1)
                {
                    return;
                }

                foreach (TradeMarker c in cur[this.barIndex])
                {
                    c.Collapsed = Collapsed;
                }
            }
            catch
            {

            }
        }

        #region Fields

        /// <summary>The fill the marker shows.</summary>
        protected internal ITrade trade;
        public ITrade CurrentTrade => trade;
        protected internal int arrowTipX;
        protected internal int arrowTipY;
        protected internal int barIndex;
        /// <summary>
        /// Shared with the other markers; lists are keyed by bar index.
        /// </summary>
        protected internal Dictionary<int, List<TradeMarker>> buyTradesByBar;
        protected internal bool isCollapsed;
        public bool IsDragging { get; set; }
        protected internal bool isDrawn;
        public bool IsExecuted { get; set; }
        protected internal bool isPositioned;
        public int ItemX { get; set; }
        public int ItemY { get; set; }
        protected internal int labelY;
        public VisualTradingChartTool Renderer { get; set; }
        protected internal Dictionary<int, List<TradeMarker>> sellTradesByBar;

        #endregion

        #region Fields

        protected internal int labelX;

        #endregion
    }
}
