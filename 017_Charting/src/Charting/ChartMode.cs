namespace Charting
{
    /// <summary>
    /// State of a drawing on the chart and of the chart's mouse mode: not selected, hovered
    /// (Selected), being edited (CreatedAndActivated, Editing), hidden, being moved, ...
    /// </summary>
    public enum ChartMode
    {
        None = 0,
        NotCreatedNotSelected = 1,
        Selected = 2,
        CreatedAndActivated = 3,
        Editing = 4,
        Invisible = 5,
        Hover = 6,
        Normal = 7,
        MovingDrawing = 8,
        SpecialOnlyStart = 9,
        Window = 10,
        Buy = 11,
    }
}
