namespace Charting
{
    /// <summary>An indicator offered in the chart panel's indicator combo: the indicator the chart runs when it is picked.</summary>
    public class IndicatorInfo
    {
        public IndicatorInfo(Indicators.IndicatorBase indicator, string name)
        {
            Indicator = indicator;
            Name = name;
        }

        public Indicators.IndicatorBase Indicator { get; }

        public string Name { get; }

        public override string ToString() => Name;
    }
}
