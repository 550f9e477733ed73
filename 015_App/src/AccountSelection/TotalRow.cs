using System.Windows.Forms;

namespace AccountSelection
{
    /// <summary>
    /// The grouped grid's totals row: always the last row (the row sorter keeps it there), read-only,
    /// its cells styled by each column's total settings.
    /// </summary>
    public class TotalRow : DataGridViewRow
    {
    }
}
