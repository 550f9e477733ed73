namespace Charting
{
    /// <summary>
    /// Along which axes a drawing's points may be moved.
    /// </summary>
    public enum PointDirection
    {
        Both = 0,
        Horizontal = 1,
        Vertical = 2,
    }
}
