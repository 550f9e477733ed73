namespace Charting
{
    /// <summary>
    /// What a drag on the chart is doing.
    /// </summary>
    public enum DragState
    {
        None = 0,
        Nothing = 1,
        PlateDraggyDropping = 2,
        LimitChange = 3,
        Chart = 4,
        Item_Minimize = 5,
        Dragging = 6,
        InProgress = 7,
        StartY = 8,
        PointIndex = 9,
    }
}
