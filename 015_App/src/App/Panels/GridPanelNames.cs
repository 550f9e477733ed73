namespace App.Panels
{
    /// <summary>
    /// The chart grid's name for the display state of its embedded chart cells: a cell shows its content (Ready,
    /// the state the panel base keeps its content in; the grid draws the cell's frame and header itself).
    /// </summary>
    internal static class GridPanelNames
    {
        extension(FormActivation.PanelState)
        {
            public static FormActivation.PanelState Custom => FormActivation.PanelState.Ready;
        }
    }
}
