namespace Instruments2
{
    /// <summary>
    /// The spread an order is placed with on a manual-execution route: none, the user's spread plan,
    /// or a value entered by hand in ticks, basis points or price.
    /// </summary>
    public class ManualSpread
    {
        public enum SpreadType
        {
            /// <summary>No spread.</summary>
            None,
            /// <summary>The spread plan of the user.</summary>
            Plan,
            /// <summary>A value entered by hand (Value, in Measure).</summary>
            Manual
        }

        /// <summary>The unit of a hand-entered spread (its name is the last part of the unit's text key).</summary>
        public enum SpreadMeasure
        {
            Ticks,
            BasisPoints,
            Price
        }

        private readonly SpreadType type;
        private readonly SpreadMeasure measure;
        private readonly double value;

        public ManualSpread(SpreadType type, SpreadMeasure measure, double value)
        {
            this.type = type;
            this.measure = measure;
            this.value = value;
        }

        public SpreadType Type
        {
            get { return type; }
        }

        /// <summary>The unit of a hand-entered spread; null for none or the plan.</summary>
        public SpreadMeasure? Measure
        {
            get { return type == SpreadType.Manual ? measure : (SpreadMeasure?)null; }
        }

        /// <summary>The hand-entered value; null for none or the plan.</summary>
        public double? Value
        {
            get { return type == SpreadType.Manual ? value : (double?)null; }
        }
    }
}
