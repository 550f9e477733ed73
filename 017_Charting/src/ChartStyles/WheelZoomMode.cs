namespace ChartStyles
{
    /// <summary>
    /// Whether the mouse wheel zooms the chart with or without the Shift key.
    /// </summary>
    public enum WheelZoomMode
    {
        WithoutShift = 0,
        WithShift = 1,
    }
}
