namespace OrderEntry
{
    /// <summary>
    /// How an order entry's parameter panel places its controls: one labelled row per parameter
    /// (Rows), or a grid of columns (Grid, AdvancedPanelSettings.ColumnCount).
    /// </summary>
    public enum PanelLayoutMode
    {
        Rows,
        Grid
    }
}
