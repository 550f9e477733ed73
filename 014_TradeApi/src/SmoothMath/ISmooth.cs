namespace SmoothMath
{
    /// <summary>
    /// A smoother bound to a series: GetValue takes the price of the series' current bar and
    /// returns the smoothed value for that bar. Calls made on the same bar (more ticks, or the same
    /// value asked twice) give the value for that bar again, without moving the smoother on.
    /// </summary>
    public interface ISmooth
    {
        double GetValue(double price);
    }
}
