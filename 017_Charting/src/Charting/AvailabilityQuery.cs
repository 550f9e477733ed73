namespace Charting
{
    /// <summary>
    /// Asks whether a chart can be built from one kind of history (ChartActionProcessor
    /// .GetActionState).
    /// </summary>
    public class AvailabilityQuery
    {
        public AvailabilityQuery(ChartSeriesKind kind)
        {
            Kind = kind;
        }

        public ChartSeriesKind Kind { get; }
    }
}
