namespace App.Panels
{
    /// <summary>
    /// What a panel asks of a new order entry (the assets panel's "sell asset": the account, the side, the instrument on
    /// a route the account may trade, the product type, the quantity and that it sells an asset). AccessControl.
    /// OpenOrderEntry(sender, request) opens the order entry and links the account and the instrument to it; the order
    /// entry panel takes no side, product type or quantity from outside, so those are kept on the request only.
    /// </summary>
    public class OrderEntryRequest
    {
        public com.TalnoNor.Trading.cache.Account Account { get; set; }

        /// <summary>The order side code (10001 = sell, as the assets panel sends it).</summary>
        public int Side { get; set; }

        public global::Trading.Orders.IInstrument Instrument { get; set; }

        public com.TalnoNor.Trading.cache.ProductType ProductType { get; set; }

        /// <summary>The quantity the entry is to start with (the asset's available amount in lots).</summary>
        public double QuantityToIncrement { get; set; }

        /// <summary>The order sells an asset the account holds.</summary>
        public bool IsAssetSale { get; set; }
    }
}
