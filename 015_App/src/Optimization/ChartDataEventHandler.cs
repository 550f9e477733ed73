namespace Optimization
{
    /// <summary>The bars a back test of the item built (its series, Charting3.ChartHost), for the panels that draw them.</summary>
    internal delegate void ChartDataEventHandler(Builder.BackTestSettings item, Charting3.ChartHost data);
}
