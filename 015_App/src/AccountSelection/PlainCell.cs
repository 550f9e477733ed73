using System.Windows.Forms;

namespace AccountSelection
{
    /// <summary>
    /// A button cell of the grouped grid (the watch panel's "view" cell of each row: a click reaches the
    /// grid's cell-button handler); the grid never highlights it as editable.
    /// </summary>
    public class PlainCell : DataGridViewButtonCell
    {
    }
}
