namespace ChartTools
{
    /// <summary>
    /// The process-wide drawing tool store's contract (ToolManager); no member of it is called
    /// through this type.
    /// </summary>
    public interface __nedcd7f000dc37cd1a53d757a
    {
    }
}
