namespace QuickTableControls
{
    /// <summary>
    /// The drop-down list a column header offers: a column's editor list (the values a cell of the column can be set
    /// to), or a filter of the column's values (ColumnFilter).
    /// </summary>
    public class ColumnList
    {
    }
}
