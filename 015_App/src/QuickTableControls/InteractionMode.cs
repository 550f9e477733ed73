namespace QuickTableControls
{
    /// <summary>What a mouse drag over a table is doing.</summary>
    public enum InteractionMode
    {
        None,
        ViewOnly,
        Selecting,
        ColumnResizing,
        ColumnMoving,
        RowMoving,
        ScrollingVertical,
        ScrollingHorizontal,
        Panning,
        ResizingColumn = ColumnResizing
    }
}
