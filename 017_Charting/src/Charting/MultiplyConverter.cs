namespace Charting
{
    /// <summary>A value multiplied by the factor (Reference, 1 unless set).</summary>
    public class MultiplyConverter : ValueConverter
    {
        public MultiplyConverter() { Reference = 1; }

        public override double ToScale(double originalValue) { return originalValue * Reference; }

        public override double FromScale(double value) { return Reference == 0 ? value : value / Reference; }
    }
}
