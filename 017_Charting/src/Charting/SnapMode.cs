namespace Charting
{
    /// <summary>
    /// Which points a drawing snaps to.
    /// </summary>
    public enum SnapMode
    {
        All = 0,
        Normal = 1,
    }
}
