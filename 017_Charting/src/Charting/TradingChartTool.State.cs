using System;
using System.Drawing;
using System.Windows.Forms;

namespace Charting
{
    /// <summary>
    /// The state and shared resources of the chart's trading lines (order, SL/TP, position, alert,
    /// trade markers): the one-point drawing data each line keeps, the drag state the lines read under
    /// several names, the members every line provides, and the theme resources they draw with.
    /// </summary>
    public abstract partial class TradingChartTool
    {
        protected TradingChartTool()
            : base(new TradingLineData())
        {
            dragState = new TradeDragState(this);
        }

        #region drawing data and drag state

        /// <summary>The line's anchor: Values[0] = { time (ticks), price }.</summary>
        protected internal TradingLineData toolData => (TradingLineData)drawingTool;

        private readonly TradeDragState dragState;
        protected internal TradeDragState MovingState => dragState;

        /// <summary>The chart's trading layer the line belongs to (VisualTradingChartTool), when known.</summary>
        protected internal VisualTradingChartTool VisualTradingSelector { get; set; }

        #endregion

        #region what every trading line provides

        /// <summary>The key the trading layer finds the line by (order number, "id-SL", ...).</summary>
        public abstract string ID { get; }
        /// <summary>The price the line stands at.</summary>
        public abstract double Price { get; }
        /// <summary>The text of the line's label/tooltip.</summary>
        public abstract string DescriptionText();
        /// <summary>Re-reads the order/position/alert after it changed.</summary>
        public abstract void Updated();
        /// <summary>Drops a drag in progress.</summary>
        public abstract void CancelMoving();

        private bool collapsed;

        /// <summary>The line shows only its short label.</summary>
        public virtual bool Collapsed
        {
            get => collapsed;
            set => collapsed = value;
        }

        /// <summary>The part of the line under (x, y).</summary>
        protected virtual HitArea GetCurrentSelection(int x, int y) => HitArea.None;

        /// <summary>Ends a drag: clears the drag state and the base movement.</summary>
        protected virtual void ResetMouse()
        {
            dragState.Reset();
        }

        #endregion

        #region theme resources of the lines

        public static Font LabelFont { get; private set; }
        public static Font OrderFont { get; private set; }
        public static SolidBrush BuyBrush { get; private set; }
        public static SolidBrush SellBrush { get; private set; }
        public static SolidBrush BuyLineBrush { get; private set; }
        public static SolidBrush SellLineBrush { get; private set; }
        public static SolidBrush BuyLabelBrush { get; private set; }
        public static SolidBrush SellLabelBrush { get; private set; }
        public static SolidBrush MovingLabelBrush { get; private set; }
        public static SolidBrush FuturesStyleBrush { get; private set; }
        public static SolidBrush CfdStyleBrush { get; private set; }
        public static Brush MultiplierBackgroundBrush { get; private set; }
        public static Pen ConnectionLinePen { get; private set; }
        public static Pen LightConnectionPen { get; private set; }
        public static Pen LightGrayPen { get; private set; }
        public static Cursor OpenHandCursor { get; private set; }
        public static Cursor ClosedHandCursor { get; private set; }
        public static Cursor HandCursor { get; private set; }
        public static Cursor GrabbingCursor { get; private set; }
        public static Image BuyPartArrow { get; private set; }
        public static Image SellPartArrow { get; private set; }
        public static Image BuyWholeArrow { get; private set; }
        public static Image SellWholeArrow { get; private set; }
        public static Image CloseOrderImageSmall { get; private set; }
        public static Image OrderImageSmall { get; private set; }
        public static Image OvernightImageSmall { get; private set; }

        // The order line's own resources (OrderChartTool, PositionOverlay, TradingOrderLine).
        protected internal static SolidBrush BuyBackground;
        protected internal static SolidBrush BuyBackgroundHighlighted;
        protected internal static SolidBrush SellBackground;
        protected internal static SolidBrush SellBackgroundHighlighted;
        protected internal static SolidBrush NeutralBackground;
        protected internal static SolidBrush NeutralBackgroundHighlighted;
        protected internal static SolidBrush BuyPriceBrush;
        protected internal static SolidBrush SellPriceBrush;
        protected internal static SolidBrush ChangeToMarketBuyBrush;
        protected internal static SolidBrush ChangeToMarketSellBrush;
        protected internal static Image ChangeToMarketImage;
        protected internal static Pen ConnectionPen;
        protected internal static Pen ConnectionPenHighlighted;
        protected internal static Cursor MoveCursor;
        protected internal static Cursor MovingCursor;
        protected internal static Image PendingOrderImage;
        protected internal static Image PositionImage;
        protected internal static Image StopOrderImage;

        protected internal static SolidBrush sellTextBrush;
        protected internal static SolidBrush sellTextActiveBrush;
        protected internal static SolidBrush sellHoverBrush;
        protected internal static SolidBrush buyTextBrush;
        protected internal static SolidBrush buyTextActiveBrush;
        protected internal static SolidBrush buyHoverBrush;
        protected internal static SolidBrush labelTextBrush;
        protected internal static SolidBrush labelTextActiveBrush;
        protected internal static SolidBrush buyBorderBrush;
        protected internal static SolidBrush sellBorderBrush;

        /// <summary>
        /// Builds the lines' fonts, brushes, pens, cursors and images from the current theme
        /// (buy/sell colours, the visual-trading background/separator colours, the alert brushes);
        /// called by InitializeResources, so a theme change rebuilds them.
        /// </summary>
        private static void InitializeLineResources()
        {
            var theme = ThemeManager.Instance.ActiveTheme;
            var colors = theme.Colors;
            var brushes = theme.Brushes;

            var family = SystemFonts.DefaultFont.FontFamily;
            LabelFont = new Font(family, 8.25f, FontStyle.Regular);
            OrderFont = new Font(family, 8.25f, FontStyle.Bold);

            BuyBrush = new SolidBrush(colors.BuyColor);
            SellBrush = new SolidBrush(colors.SellColor);
            BuyLineBrush = new SolidBrush(colors.ChartVisualTrading_buyBackgroundActiveColor);
            SellLineBrush = new SolidBrush(colors.ChartVisualTrading_sellBackgroundActiveColor);
            BuyLabelBrush = new SolidBrush(colors.ChartVisualTrading_buyBackgroundDefaultColor);
            SellLabelBrush = new SolidBrush(colors.ChartVisualTrading_sellBackgroundDefaultColor);
            MovingLabelBrush = new SolidBrush(colors.ChartVisualTrading_grayBackgroundActiveColor);
            FuturesStyleBrush = new SolidBrush(colors.ChartVisualTrading_linkingBackgroundDefaultColor);
            CfdStyleBrush = new SolidBrush(colors.ChartVisualTrading_grayBackgroundDefaultColor);
            MultiplierBackgroundBrush = new SolidBrush(colors.ChartVisualTrading_grayBackgroundActiveColor);
            ConnectionLinePen = new Pen(colors.ChartVisualTrading_linkingSeparatorColor);
            LightConnectionPen = new Pen(Color.FromArgb(128, colors.ChartVisualTrading_linkingSeparatorColor));
            LightGrayPen = new Pen(colors.ChartVisualTrading_graySeparatorColor);

            BuyBackground = new SolidBrush(colors.ChartVisualTrading_buyBackgroundDefaultColor);
            BuyBackgroundHighlighted = new SolidBrush(colors.ChartVisualTrading_buyBackgroundActiveColor);
            SellBackground = new SolidBrush(colors.ChartVisualTrading_sellBackgroundDefaultColor);
            SellBackgroundHighlighted = new SolidBrush(colors.ChartVisualTrading_sellBackgroundActiveColor);
            NeutralBackground = new SolidBrush(colors.ChartVisualTrading_grayBackgroundDefaultColor);
            NeutralBackgroundHighlighted = new SolidBrush(colors.ChartVisualTrading_grayBackgroundActiveColor);
            BuyPriceBrush = new SolidBrush(colors.BuyColor);
            SellPriceBrush = new SolidBrush(colors.SellColor);
            ChangeToMarketBuyBrush = new SolidBrush(colors.ChartVisualTrading_ThreeDotsBuyBackgroundActiveColor);
            ChangeToMarketSellBrush = new SolidBrush(colors.ChartVisualTrading_ThreeDotsSellBackgroundActiveColor);
            ConnectionPen = new Pen(colors.ChartVisualTrading_graySeparatorColor);
            ConnectionPenHighlighted = new Pen(colors.ChartVisualTrading_linkingSeparatorColor);

            Cursor hover = Cursors.Hand;
            Cursor grab = Cursors.SizeNS;
            try
            {
                hover = theme.GetCursor(theme.Chart_BilletHoverCursor) ?? Cursors.Hand;
                grab = theme.GetCursor(theme.Chart_GrabCursor_TwoWay_Path) ?? Cursors.SizeNS;
            }
            catch (Exception)
            {
            }
            OpenHandCursor = HandCursor = MoveCursor = hover;
            ClosedHandCursor = GrabbingCursor = MovingCursor = grab;

            BuyPartArrow = theme.GetBitmap("p_visual_trading.trade_arrow_buy_part.png", false);
            SellPartArrow = theme.GetBitmap("p_visual_trading.trade_arrow_sell_part.png", false);
            BuyWholeArrow = theme.GetBitmap("p_visual_trading.trade_arrow_buy.png", false);
            SellWholeArrow = theme.GetBitmap("p_visual_trading.trade_arrow_sell.png", false);
            CloseOrderImageSmall = closeIcon;
            OrderImageSmall = orderIcon;
            OvernightImageSmall = overnightButtonImage;
            ChangeToMarketImage = theme.GetBitmap("p_visual_trading.icon_change_to_market.png", false);
            PendingOrderImage = orderIcon;
            PositionImage = positionIcon;
            StopOrderImage = linkedOrderIcon;
        }

        #endregion
    }

    /// <summary>
    /// A trading line's drag: whether it is moving and where it started (the base movement's
    /// IsMoving/StartY), the part pressed and the part the drag started from, and whether the line
    /// is drawn in the futures style.
    /// </summary>
    public class TradeDragState
    {
        private readonly ChartDrawing owner;

        public TradeDragState(ChartDrawing owner)
        {
            this.owner = owner;
        }

        public bool IsMoving
        {
            get => owner.MouseState != null && owner.MouseState.IsMoving;
            set { if (owner.MouseState != null) owner.MouseState.IsMoving = value; }
        }

        public int StartY
        {
            get => owner.MouseState != null ? owner.MouseState.StartY : 0;
            set { if (owner.MouseState != null) owner.MouseState.StartY = value; }
        }

        /// <summary>The part the drag started from.</summary>
        public HitArea CurrentStart { get; set; }
        /// <summary>The part under the mouse when it was pressed.</summary>
        public HitArea MouseDownOverPortion { get; set; }
        /// <summary>Draw in the futures style (price/quantity boxes) rather than the CFD style.</summary>
        public bool IsFuturesStyle { get; set; }

        public void Reset()
        {
            IsMoving = false;
            CurrentStart = HitArea.None;
            MouseDownOverPortion = HitArea.None;
        }
    }

    /// <summary>The data of a trading line: one point { time (ticks), price }.</summary>
    public class TradingLineData : ChartTools.DrawingTool
    {
        public TradingLineData()
        {
            AllocatePoints(1);
        }
    }
}
