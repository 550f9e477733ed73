namespace Charting
{
    /// <summary>An event of a chart its panel listens to (the panel's handler takes the series the event is about); no member is asked of it yet.</summary>
    public class ChartEvent
    {
    }
}
