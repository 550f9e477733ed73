using System.Windows.Forms;

namespace AccountSelection
{
    /// <summary>A text cell of the grouped grid that is never highlighted as editable.</summary>
    public class PlainCell : DataGridViewTextBoxCell
    {
    }
}
