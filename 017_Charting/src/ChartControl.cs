/// <summary>
/// What the chart's renderers, tools and handlers ask of the chart they belong to.
/// </summary>
public interface ChartControl
{
}
