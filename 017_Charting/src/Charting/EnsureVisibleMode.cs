namespace Charting
{
    /// <summary>
    /// How the chart scrolls to make a bar visible.
    /// </summary>
    public enum EnsureVisibleMode
    {
        Forced = 0,
        Center = 1,
    }
}
