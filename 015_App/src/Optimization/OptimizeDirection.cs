namespace Optimization
{
    /// <summary>Whether the optimizer looks for the largest or the smallest value of its target.</summary>
    public enum OptimizeDirection
    {
        Maximize = 0,
        Minimize = 1
    }
}
