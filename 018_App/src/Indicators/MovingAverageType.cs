namespace Indicators
{
    /// <summary>
    /// Averaging method of the built-in moving averages, as MovingAverageEx numbers them: 0 simple,
    /// 1 exponential, 2 smoothed, 3 linear weighted.
    /// </summary>
    public enum MovingAverageType
    {
        Simple = 0,
        Exponential = 1,
        Smoothed = 2,
        LinearWeighted = 3
    }
}
