namespace ChartTools2
{
    /// <summary>
    /// What the labels of a Fibonacci arc or time goal show: nothing, the level in percent, or the
    /// level's value.
    /// </summary>
    public enum FibArcDataFormat
    {
        None = 0,
        Percent = 1,
        Value = 2,
        none = None,
        percent = Percent
    }
}
