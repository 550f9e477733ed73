namespace Charting
{
    /// <summary>
    /// A part of the chart that takes part in the autoscale of a window: it gives the range of
    /// values it shows there.
    /// </summary>
    public interface Scaler
    {
        bool FindMinMax(out double min, out double max, ChartWindow window);
    }
}
