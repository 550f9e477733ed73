using System.Drawing;

namespace ScalperRenderers
{
    /// <summary>
    /// The price column's settings, declared nowhere and set in ScalperPriceRenderer.cs: the text and cell colours of the
    /// plain price, the best bid and ask and the settlement and previous settlement prices with the brushes made from
    /// them, the price and label formats, and which marked prices it shows.
    /// </summary>
    internal partial class ScalperPriceRenderer
    {
        private Color priceFontColor;
        private SolidBrush priceFontBrush;
        private Color bestBidFontColor;
        private SolidBrush bestBidFontBrush;
        private Color bestAskFontColor;
        private SolidBrush bestAskFontBrush;
        private Color bestBidCellColor;
        private SolidBrush bestBidCellBrush;
        private Color bestAskCellColor;
        private SolidBrush bestAskCellBrush;
        private Color settlementCellColor;
        private SolidBrush settlementCellBrush;
        private Color settlementFontColor;
        private SolidBrush settlementFontBrush;
        private Color prevSettlementCellColor;
        private SolidBrush prevSettlementCellBrush;
        private Color prevSettlementFontColor;
        private SolidBrush prevSettlementFontBrush;

        private StringFormat priceFormat;
        private StringFormat labelFormat;

        private bool showBestPrices;
        private bool showHighLow;
        private bool showSettlement;
        private bool showPrevSettlement;
    }
}
