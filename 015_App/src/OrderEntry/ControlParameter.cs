namespace OrderEntry
{
    /// <summary>
    /// The settings of one of the order entry's numeric inputs ("Quantity", "Price", "StopPrice",
    /// "DisclosedQty") for the selected account, instrument, order type and product, as
    /// CreateParamSettings works them out: whether the input shows, its decimals and step, the price
    /// step factor, the quantity bounds, and the value it starts from (for the prices the quote's
    /// spread, for the quantity the default quantity). The inputs read the same values as
    /// CurrentValue, MinValue, MaxValue, ChangeValue and IsEnabled.
    /// </summary>
    public class ControlParameter
    {
        public bool visible;
        public int precision;
        public decimal maxIncrement;
        public decimal priceIncKoef;
        public decimal minAmount;
        public decimal maxAmount;
        public decimal noQoute;

        /// <summary>The decimals the input shows (its digits after the point).</summary>
        public decimal PointValue => precision;
    }
}
