namespace Charting
{
    /// <summary>
    /// The shape of a marker drawn at a series point.
    /// </summary>
    public enum MarkerShape
    {
        Triangle = 0,
        Square = 1,
        Circle = 2,
    }
}
