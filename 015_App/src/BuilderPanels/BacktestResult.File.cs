namespace BuilderPanels;

using System.Xml;

/// <summary>The file a single test's result is written to and the chart indicators it keeps (the strategy runner's result of an agent's test).</summary>
public partial class BacktestResult
{
    /// <summary>Where Save writes the result (its own file when null).</summary>
    internal string SaveFileName
    {
        get { return this.saveFileName; }
        set { this.saveFileName = value; }
    }

    /// <summary>The indicators of the tested item's chart, written with the result and read back with it.</summary>
    internal XmlElement IndicatorsElement
    {
        get { return this.indicatorsElement; }
        set { this.indicatorsElement = value; }
    }
}
