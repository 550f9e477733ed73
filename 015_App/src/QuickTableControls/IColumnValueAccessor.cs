namespace QuickTableControls
{
    /// <summary>Gives the value of a formula column for a row, and its text.</summary>
    public interface IColumnValueAccessor
    {
        object GetValue(ITableItem item);

        string FormatValue(object value, ITableItem item);
    }
}
