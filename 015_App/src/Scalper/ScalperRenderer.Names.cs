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
        /// <summary>Whether the order highlight brushes wait to be matched to the orders again (the scalper sets it when an
        /// order of its instrument changes; UpdateOrderBrushes clears it).</summary>
        public bool OrdersChanged { get { return orderBrushesChanged; } set { orderBrushesChanged = value; } }

        // The widths of the ladder's right-hand columns as the scalper's hit test reads them: the orders column at the
        // right edge and the price column left of it (the renderer lays them out so, see its column2_X/column3_X).
        public int OrderColumnWidth { get { return ordersColumnWidth; } }
        public SolidBrush BuyBrush { get { return buyBackgroundBrush; } }
        public SolidBrush SellBrush { get { return sellBackgroundBrush; } }
        public int InfoColumnWidth { get { return priceColumnWidth; } }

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

        /// <summary>Whether a level shows the change of its size since the last book (the menu's "size changes").</summary>
        public bool ShowVolumeDelta { get { return showVolumeDelta; } set { showVolumeDelta = value; } }
}
}
