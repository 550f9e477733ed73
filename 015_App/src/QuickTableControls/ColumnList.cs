namespace QuickTableControls
{
    /// <summary>The drop-down list a column header offers: a filter of the column's values, or an editor.</summary>
    public abstract class ColumnList
    {
    }
}
