namespace QuickTableControls
{
    /// <summary>A table whose rows other code can read (marks the table control).</summary>
    public interface IQuickTableSource
    {
    }
}
