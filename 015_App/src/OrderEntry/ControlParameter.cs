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

        /// <summary>The value the input starts from.</summary>
        public decimal CurrentValue => noQoute;

        public decimal MinValue => minAmount;

        public decimal MaxValue => maxAmount;

        /// <summary>The step an arrow click changes the value by.</summary>
        public decimal ChangeValue => maxIncrement;

        /// <summary>The decimals the input shows (its digits after the point).</summary>
        public decimal PointValue => precision;

        /// <summary>The input is shown for the order type, so it can be used.</summary>
        public bool IsEnabled => visible;
        public int DecimalPlaces => precision;
    }
}
