namespace Resources
{
    /// <summary>
    /// The value of a "round to" property (the check box and number of the settings grid's bool-numeric cell):
    /// whether rounding is on, and the number it rounds with (e.g. the lots precision).
    /// </summary>
    public class RoundingSetting
    {
        public RoundingSetting(bool checker, double numericValue)
        {
            Checker = checker;
            NumericValue = numericValue;
        }

        /// <summary>Whether rounding is on (the check box).</summary>
        public bool Checker { get; set; }

        /// <summary>The number rounding uses.</summary>
        public double NumericValue { get; set; }

        public bool IsRounded => Checker;
    }
}
