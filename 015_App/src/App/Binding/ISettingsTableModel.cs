using System.Collections.Generic;

namespace App.Binding
{
    /// <summary>
    /// The value of a settings field shown in a table (field type 211: the market depth panel's colouring conditions):
    /// its rows, in their order.
    /// </summary>
    public interface ISettingsTableModel
    {
        IEnumerable<ITableItem> GetEnumerator();
    }
}
