namespace App.Panels
{
    partial class InstrumentDetailsPanel2
    {
        private const string KeySourceSymbol = "InstrumentDetailsPanel.SourceSymbol";
        private const string KeyMaxPositionQty = "InstrumentDetailsPanel.MaxPositionQty";
        private const string KeyQtyPerOrder = "InstrumentDetailsPanel.QtyPerOrder";
        private const string KeyPriceChangeUp = "InstrumentDetailsPanel.PriceChangeUp";
        private const string KeyPriceChangeDown = "InstrumentDetailsPanel.PriceChangeDown";
        private const string KeyOvernightMarginPrefix2 = "InstrumentDetailsPanel.MarginOvernight2";
        private const string KeyMarginPrefix2 = "InstrumentDetailsPanel.Margin2";
        private const string KeyShortMarginPrefix2 = "InstrumentDetailsPanel.MarginSell2";
        private const string KeyMarginPrefix3 = "InstrumentDetailsPanel.Margin3";
    }
}
