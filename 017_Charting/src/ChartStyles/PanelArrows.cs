namespace ChartStyles
{
    /// <summary>
    /// Which way the arrow keys scroll the chart.
    /// </summary>
    public enum PanelArrows
    {
        Horizontal = 0,
        Vertical = 1,
    }
}
