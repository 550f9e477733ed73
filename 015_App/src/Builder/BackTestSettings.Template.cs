namespace Builder
{
    public partial class BackTestSettings
    {
        /// <summary>
        /// The chart template the item is tested with (its name heads the optimizer's results; its indicators go on
        /// the back tester's chart before the item's own); null: no template.
        /// </summary>
        internal StrategyTemplate Template { get; set; }

        /// <summary>The settings of the strategy the item is tested under (its template wins over the item's indicators); null: none.</summary>
        internal BackTestSettings Strategy { get; set; }

        /// <summary>The indicators of the item's chart (the element whose "indicator" children the back tester loads); null: none.</summary>
        internal System.Xml.XmlElement IndicatorsInfo { get; set; }

        /// <summary>
        /// The script whose instrument the stored optimization results were produced on; the optimizer panel shows
        /// the stored results only while the item's instrument is still that one (null: none stored).
        /// </summary>
        internal Indicators.ScriptIndicator ResultsInstrument { get; set; }

        /// <summary>The chart data settings (instrument, time frame, range, history type) the item is tested on; a result keeps a copy.</summary>
        internal Charting.ChartSettings DataSource { get; set; }
    }
}
