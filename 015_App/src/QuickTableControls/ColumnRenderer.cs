namespace QuickTableControls
{
    /// <summary>
    /// A column's own cell painter that draws the cells the table's default way (the orders panel gives one
    /// to its column): a cell style the column keeps as its renderer.
    /// </summary>
    public class ColumnRenderer : CellStyle
    {
    }
}
