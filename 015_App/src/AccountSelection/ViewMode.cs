namespace AccountSelection
{
    /// <summary>
    /// How a column of the grouped grid shows its numbers: as text, as a bar with the value written on
    /// it, or as a small graph of the cell's last values.
    /// </summary>
    public enum ViewMode
    {
        value,
        text_value,
        graph,
        Default = value
    }
}
