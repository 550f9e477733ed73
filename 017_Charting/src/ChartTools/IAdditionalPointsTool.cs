namespace ChartTools
{
    /// <summary>
    /// A drawing with points computed from the points the user placed (the other corners of a
    /// rectangle, ...).
    /// </summary>
    public interface IAdditionalPointsTool
    {
    }
}
