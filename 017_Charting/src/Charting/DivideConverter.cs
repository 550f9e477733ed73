namespace Charting
{
    /// <summary>A value divided by the factor (Reference, 1 unless set).</summary>
    public class DivideConverter : ValueConverter
    {
        public DivideConverter() { Reference = 1; }

        public override double ToScale(double originalValue) { return Reference == 0 ? originalValue : originalValue / Reference; }

        public override double FromScale(double value) { return value * Reference; }
    }
}
