using System.Drawing;

namespace Scalper
{
    /// <summary>
    /// The settings of the market-depth renderer under the names the scalper's settings pieces use: the
    /// settings list (Properties) reads them under its names, callBack writes them under the stored keys'
    /// names; both are the renderer's colours, font and grid above. The volume shading, size unit, size digits and
    /// prices in the spread are the renderer's own; the rounding and highlight switches and the hover/order/position
    /// line pens are kept here as set.
    /// </summary>
    public partial class ScalperRenderer
    {
        // The names the ladder's item builder reads (ladderSettings): the custom maximum volume, the
        // asks'/bids' text colours, the size unit, rounding and digits.
        public double MaxVolume { get { return CustomMaxVolumeSize; } }
        public Color AskForeColor { get { return AskTextColor; } set { AskTextColor = value; } }
        public Color BidForeColor { get { return BidTextColor; } set { BidTextColor = value; } }

        // The most saturated back colours of the volume shading (the theme sets them as AskBackColor/BidBackColor;
        // the item builder passes them to Level2Panel.GetVolumeColor as MaxVolumeColor (asks) and MinVolumeColor (bids)).
        public Color AskBackColor { get { return MaxVolumeAskBackgroundColor; } set { MaxVolumeAskBackgroundColor = value; } }
        public Color BidBackColor { get { return MaxVolumeBidBackgroundColor; } set { MaxVolumeBidBackgroundColor = value; } }
        public Color MaxVolumeColor { get { return MaxVolumeAskBackgroundColor; } }
        public Color MinVolumeColor { get { return MaxVolumeBidBackgroundColor; } }

        /// <summary>Whether the order highlight brushes wait to be matched to the orders again (the scalper sets it when an
        /// order of its instrument changes; UpdateOrderBrushes clears it).</summary>
        public bool OrdersChanged { get { return orderBrushesChanged; } set { orderBrushesChanged = value; } }

        // The widths of the ladder's right-hand columns as the scalper's hit test reads them: the orders column at the
        // right edge and the price column left of it (the renderer lays them out so, see its column2_X/column3_X).
        public int OrderColumnWidth { get { return ordersColumnWidth; } }

        // The font and the buy/sell side brushes the paint piece (.4) hands to the side panel's profile and history.
        public Font MainFont { get { return TextFont; } }
        public SolidBrush BuyBrush { get { return buyBackgroundBrush; } }
        public SolidBrush SellBrush { get { return sellBackgroundBrush; } }
        public int InfoColumnWidth { get { return priceColumnWidth; } }
        public Positions.LotsMode VolumeFormat { get { return SizeUnit; } }
        public bool ShowVolumeInLots { get { return RoundSize; } }
        public int VolumeDecimals { get { return RoundSizeDigits; } }

        public VolumeColoringMode VolumeColoring { get { return volumeColoringMode; } set { volumeColoringMode = value; } }
        public int CustomMaxVolumeSize { get; set; }
        public Positions.LotsMode SizeUnit { get { return lotsMode; } set { lotsMode = value; } }
        public bool RoundSize { get; set; }
        public int RoundSizeDigits { get { return volumeDecimals; } set { volumeDecimals = value; } }
        public bool HighlightOrders { get; set; }
        public int HighlightOrdersThreshold { get; set; }
        public bool PricesInSpread { get { return showSpreadPrices; } set { showSpreadPrices = value; } }
        public bool ReverseSizeBar { get; set; }
        public int HoverPenStyle { get; set; }
        public bool OrderLineVisible { get; set; }
        public int OrderLinePenWidth { get; set; }
        public int OrderLinePenStyle { get; set; }
        public bool PositionLineVisible { get; set; }
        public int PositionLinePenWidth { get; set; }
        public int PositionLinePenStyle { get; set; }
        public Color TradingLineColor { get; set; }

        public Color AsksBackColor { get { return AskBackgroundColor; } set { AskBackgroundColor = value; } }
        public Color AsksForeColor { get { return AskTextColor; } set { AskTextColor = value; } }
        public Color BidsBackColor { get { return BidBackgroundColor; } set { BidBackgroundColor = value; } }
        public Color BidsForeColor { get { return BidTextColor; } set { BidTextColor = value; } }
        public Color BestAskBackColor { get { return BestAskBackgroundColor; } set { BestAskBackgroundColor = value; } }
        public Color BestAskForeColor { get { return BestAskTextColor; } set { BestAskTextColor = value; } }
        public Color BestBidBackColor { get { return BestBidBackgroundColor; } set { BestBidBackgroundColor = value; } }
        public Color BestBidForeColor { get { return BestBidTextColor; } set { BestBidTextColor = value; } }
        public Color SpreadBackColor { get { return SpreadBackgroundColor; } set { SpreadBackgroundColor = value; } }
        public Color SpreadForeColor { get { return SpreadTextColor; } set { SpreadTextColor = value; } }
        public Color VolumeAskBackColor { get { return VolumeAskBackgroundColor; } set { VolumeAskBackgroundColor = value; } }
        public Color VolumeAskForeColor { get { return VolumeAskTextColor; } set { VolumeAskTextColor = value; } }
        public Color VolumeBidBackColor { get { return VolumeBidBackgroundColor; } set { VolumeBidBackgroundColor = value; } }
        public Color VolumeBidForeColor { get { return VolumeBidTextColor; } set { VolumeBidTextColor = value; } }
        public Color PlusOrderBackColor { get { return PlusOrderBackgroundColor; } set { PlusOrderBackgroundColor = value; } }
        public Color PlusOrderForeColor { get { return PlusOrderTextColor; } set { PlusOrderTextColor = value; } }
        public Color MinusOrderBackColor { get { return MinusOrderBackgroundColor; } set { MinusOrderBackgroundColor = value; } }
        public Color MinusOrderForeColor { get { return MinusOrderTextColor; } set { MinusOrderTextColor = value; } }
        public Color HoverColor { get { return HoverPenColor; } set { HoverPenColor = value; } }
        public int HoverWidth { get { return HoverPenWidth; } set { HoverPenWidth = value; } }
        public Font Font { get { return TextFont; } set { TextFont = value; } }
        public bool ShowVerticalGrid { get { return ShowGridLines; } set { ShowGridLines = value; } }
        public VolumeColoringMode ColoringMode { get { return VolumeColoring; } set { VolumeColoring = value; } }
        public Positions.LotsMode ShowSizeInLots { get { return SizeUnit; } set { SizeUnit = value; } }
        public bool RoundSizeEnabled { get { return RoundSize; } set { RoundSize = value; } }
        public int RoundSizePrecision { get { return RoundSizeDigits; } set { RoundSizeDigits = value; } }
        public bool HighlightOrdersEnabled { get { return HighlightOrders; } set { HighlightOrders = value; } }
        public int HighlightOrdersSize { get { return HighlightOrdersThreshold; } set { HighlightOrdersThreshold = value; } }
        public bool ShowPricesInSpread { get { return PricesInSpread; } set { PricesInSpread = value; } }
        public int HoverStyle { get { return HoverPenStyle; } set { HoverPenStyle = value; } }
        public bool OrderLineEnabled { get { return OrderLineVisible; } set { OrderLineVisible = value; } }
        public int OrderLineWidth { get { return OrderLinePenWidth; } set { OrderLinePenWidth = value; } }
        public int OrderLineStyle { get { return OrderLinePenStyle; } set { OrderLinePenStyle = value; } }
        public bool PositionLineEnabled { get { return PositionLineVisible; } set { PositionLineVisible = value; } }
        public int PositionLineWidth { get { return PositionLinePenWidth; } set { PositionLinePenWidth = value; } }
        public int PositionLineStyle { get { return PositionLinePenStyle; } set { PositionLinePenStyle = value; } }
        public Font ChartFont { get { return TextFont; } set { TextFont = value; } }
        public bool ShowGrid { get { return ShowGridLines; } set { ShowGridLines = value; } }
        public Color CHART_GRID_COLOR { get { return GridColor; } set { GridColor = value; } }
        public Color ORDER_ASKS_BACK_COLOR { get { return AskBackgroundColor; } set { AskBackgroundColor = value; } }
        public Color ORDER_ASKS_FORE_COLOR { get { return AskTextColor; } set { AskTextColor = value; } }
        public Color ORDER_BIDS_BACK_COLOR { get { return BidBackgroundColor; } set { BidBackgroundColor = value; } }
        public Color ORDER_BIDS_FORE_COLOR { get { return BidTextColor; } set { BidTextColor = value; } }
        public Color ORDER_ASK1_BACK_COLOR { get { return BestAskBackgroundColor; } set { BestAskBackgroundColor = value; } }
        public Color ORDER_ASK1_FORE_COLOR { get { return BestAskTextColor; } set { BestAskTextColor = value; } }
        public Color ORDER_BID1_BACK_COLOR { get { return BestBidBackgroundColor; } set { BestBidBackgroundColor = value; } }
        public Color ORDER_BID1_FORE_COLOR { get { return BestBidTextColor; } set { BestBidTextColor = value; } }
        public Color SPREAD_AND_ORDERS_BACK_COLOR { get { return SpreadBackgroundColor; } set { SpreadBackgroundColor = value; } }
        public Color SPREAD_AND_ORDERS_FORE_COLOR { get { return SpreadTextColor; } set { SpreadTextColor = value; } }
        public Color MAX_VOLUME_ASK_COLOR { get { return MaxVolumeAskBackgroundColor; } set { MaxVolumeAskBackgroundColor = value; } }
        public Color MAX_VOLUME_BID_COLOR { get { return MaxVolumeBidBackgroundColor; } set { MaxVolumeBidBackgroundColor = value; } }
        public Color MAX_VOLUME_ASK_BACK_COLOR { get { return VolumeAskBackgroundColor; } set { VolumeAskBackgroundColor = value; } }
        public Color MAX_VOLUME_ASK_FORE_COLOR { get { return VolumeAskTextColor; } set { VolumeAskTextColor = value; } }
        public Color MAX_VOLUME_BID_BACK_COLOR { get { return VolumeBidBackgroundColor; } set { VolumeBidBackgroundColor = value; } }
        public Color MAX_VOLUME_BID_FORE_COLOR { get { return VolumeBidTextColor; } set { VolumeBidTextColor = value; } }
        public Color CLUSTER_BUY_BACK { get { return PlusOrderBackgroundColor; } set { PlusOrderBackgroundColor = value; } }
        public Color CLUSTER_BUY_FORE { get { return PlusOrderTextColor; } set { PlusOrderTextColor = value; } }
        public Color CLUSTER_SELL_BACK { get { return MinusOrderBackgroundColor; } set { MinusOrderBackgroundColor = value; } }
        public Color CLUSTER_SELL_FORE { get { return MinusOrderTextColor; } set { MinusOrderTextColor = value; } }
        public Color CHART_LINE_COLOR { get { return HoverPenColor; } set { HoverPenColor = value; } }
        public int CHART_LINE_WEIGHT { get { return HoverPenWidth; } set { HoverPenWidth = value; } }
        public int CHART_LINE_STYLE { get { return HoverPenStyle; } set { HoverPenStyle = value; } }
        public VolumeColoringMode MaxVolumeSizeMode { get { return VolumeColoring; } set { VolumeColoring = value; } }
        public Positions.LotsMode SizeValueUnit { get { return SizeUnit; } set { SizeUnit = value; } }
        public bool RoundSizeToPrecision { get { return RoundSize; } set { RoundSize = value; } }
        public int RoundSizeToPrecisionDigits { get { return RoundSizeDigits; } set { RoundSizeDigits = value; } }
        public bool HighlightMyOrders { get { return HighlightOrders; } set { HighlightOrders = value; } }
        public int HighlightMyOrdersThreshold { get { return HighlightOrdersThreshold; } set { HighlightOrdersThreshold = value; } }
        public bool ShowPricesInSpreadZone { get { return PricesInSpread; } set { PricesInSpread = value; } }
        public bool ORDER_LINE_VISIBLE { get { return OrderLineVisible; } set { OrderLineVisible = value; } }
        public int ORDER_LINE_PEN_WEIGHT { get { return OrderLinePenWidth; } set { OrderLinePenWidth = value; } }
        public int ORDER_LINE_PEN_STYLE { get { return OrderLinePenStyle; } set { OrderLinePenStyle = value; } }
        public bool POSITION_LINE_VISIBLE { get { return PositionLineVisible; } set { PositionLineVisible = value; } }
        public int POSITION_LINE_PEN_WEIGHT { get { return PositionLinePenWidth; } set { PositionLinePenWidth = value; } }
        public int POSITION_LINE_PEN_STYLE { get { return PositionLinePenStyle; } set { PositionLinePenStyle = value; } }
            // The volume colours of the buy (bid) and sell (ask) sides, as the side panel's volume profile takes them.
        public Color BuyVolumeColor { get { return MaxVolumeBidBackgroundColor; } }
        public Color SellVolumeColor { get { return MaxVolumeAskBackgroundColor; } }

        /// <summary>Whether a level shows the change of its size since the last book (the menu's "size changes").</summary>
        public bool ShowVolumeDelta { get { return showVolumeDelta; } set { showVolumeDelta = value; } }
    
        /// <summary>
        /// The paint piece's call: the ladder in the rectangle between the top and bottom prices it shows (passed
        /// where DrawMarketDepth takes the prices its spread is laid out around), with the hovered point, the orders
        /// per price, the highlighted price and the orders being dragged.
        /// </summary>
        public void Draw(Graphics gr, Rectangle rect, GAIB ins, com.TalnoNor.Trading.cache.Account account, double topPrice, double bottomPrice,
            LadderItem[] items, IPosition position, HitTestInfo2 hoverInfo, System.Collections.Generic.List<PriceLevelInfo> ordersByPrice,
            bool mouseOver, bool mouseTrading, double highlightedPrice, System.Collections.Generic.List<DraggingOrder> draggedOrders,
            Rectangle headerRect, System.Collections.Generic.List<IPosition> positions = null)
        {
            DrawMarketDepth(gr, rect, ins, account, topPrice, bottomPrice, items, position, hoverInfo, ordersByPrice, mouseOver, mouseTrading,
                highlightedPrice, draggedOrders, headerRect, positions);
        }
}
}
