namespace QuickTableControls
{
    /// <summary>A column's editor list (the values a cell of the column can be set to).</summary>
    public class ColumnEditor : ColumnList
    {
    }
}
