namespace Charting
{
    /// <summary>
    /// How a renderer draws in the current pass: normally, hidden, while being moved, below or
    /// above the bars, selected, anchored to bars, ...
    /// </summary>
    public enum DrawMode
    {
        Normal = 0,
        None = 1,
        Invisible = 2,
        Movement = 3,
        BelowChart = 4,
        AboveChart = 5,
        Background = 6,
        Foreground = 7,
        Single = 8,
        Selected = 9,
        InSelected = 10,
        QUOTES = 11,
        Volume_Profile_Indicator = 12,
        AnchorToBar = 13,
    }
}
