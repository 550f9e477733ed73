namespace QuickTableControls
{
    /// <summary>A table that keeps its column layout with the workspace.</summary>
    public interface ISaveColumns
    {
    }
}
