namespace App.Panels
{
    partial class InstrumentDetailsPanel2
    {
        /// <summary>
        /// The product names the per-product row keys end with ("InstrumentDetailsPanel.Margin.CFD" ...):
        /// localization keys only. The product type enum holds the server's codes (General, Intraday,
        /// Delivery, CorporateAction) and has no CFD or total-return code, so the keys carry the names
        /// themselves, as the enum's ToString would have given them.
        /// </summary>
        private static class ProductKeyName
        {
            public const string CFD = "CFD";
            public const string TotalReturn = "TotalReturn";
        }
    }
}
