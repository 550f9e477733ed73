using System.Windows.Forms;

namespace AccountSelection
{
    /// <summary>A column header of the grouped grid that shows no filter button.</summary>
    public class FilterlessHeaderCell : DataGridViewColumnHeaderCell
    {
    }
}
