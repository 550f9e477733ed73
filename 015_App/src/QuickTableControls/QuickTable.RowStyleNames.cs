namespace QuickTableControls
{
    /// <summary>How a table draws its rows: normal, or flat (no row borders; held - the table draws its rows as set).</summary>
    public enum TableRowStyle
    {
        Normal,
        Flat
    }

    public partial class QuickTable
    {
        public TableRowStyle RowStyle { get; set; }
    }
}
