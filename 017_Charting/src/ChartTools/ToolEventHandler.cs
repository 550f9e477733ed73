namespace ChartTools
{
    /// <summary>
    /// A drawing was added to, removed from or changed in the store of drawings (ToolManager).
    /// </summary>
    public delegate void ToolEventHandler(DrawingTool tool);
}
