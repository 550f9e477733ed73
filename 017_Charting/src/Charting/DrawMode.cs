namespace Charting
{
    /// <summary>
    /// How a renderer draws in the current pass: normally, hidden, while being moved, below or
    /// above the bars, selected, anchored to bars, ...
    /// </summary>
    public enum DrawMode
    {
        Normal = 0,
        // The values of the pass switch (RenderKey) under its readers' names: before the bars
        // (Normal) and after them (AnchorToBar).
        None = Normal,
        Invisible = 2,
        Movement = 3,
        BelowChart = Normal,
        AboveChart = AnchorToBar,
        Background = Normal,
        Foreground = AnchorToBar,
        Single = 8,
        Selected = 9,
        InSelected = 10,
        QUOTES = 11,
        Volume_Profile_Indicator = AnchorToBar,
        AnchorToBar = 13,
    }
}
