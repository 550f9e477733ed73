namespace Optimization
{
    /// <summary>Whether the optimizer looks for the largest or the smallest value of its target; the item hands it to
    /// the search as its "Optimize" setting, read there as the problem's ServiceMode, whose numbers it shares.</summary>
    public enum OptimizeDirection
    {
        Minimize = 0,
        Maximize = 1
    }
}
