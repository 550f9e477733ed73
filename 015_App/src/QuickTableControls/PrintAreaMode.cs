namespace QuickTableControls
{
    /// <summary>What a table prints: the whole table or only the selected rows.</summary>
    public enum PrintAreaMode
    {
        Table,
        Selection
    }
}
