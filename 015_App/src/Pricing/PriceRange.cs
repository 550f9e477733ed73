namespace Pricing
{
    /// <summary>
    /// The bounds and step of an SL/TP input: the smallest and largest value it accepts, the value
    /// it rounds to (one step) and the decimals it shows. The basket grid reads the same parts as
    /// Decimals, Step and Max.
    /// </summary>
    public class PriceRange
    {
        public decimal Minimum { get; set; }

        public decimal Maximum { get; set; }

        public decimal RoundValue { get; set; }

        public int DecimalPlaces { get; set; }
    }
}
