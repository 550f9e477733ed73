namespace QuickTableControls
{
    /// <summary>A table that keeps the state of its columns (order, width, visibility).</summary>
    public interface IColumnStateProvider
    {
    }
}
