using System.Windows.Forms;

namespace AccountSelection
{
    /// <summary>A text cell of the grouped grid whose editor is refreshed when the value changes under it.</summary>
    public class RefreshableCell : DataGridViewTextBoxCell
    {
    }
}
