namespace Builder
{
    /// <summary>A chart template a strategy is tested with: its name and the indicators it puts on the chart.</summary>
    internal class StrategyTemplate
    {
        /// <summary>The template's name.</summary>
        internal string Name { get; set; }

        /// <summary>The template's indicators (an element with one "indicator" child each); null: none.</summary>
        internal System.Xml.XmlElement IndicatorsInfo { get; set; }
    }
}
