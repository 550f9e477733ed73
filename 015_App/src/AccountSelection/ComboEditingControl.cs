using System.Windows.Forms;

namespace AccountSelection
{
    /// <summary>The drop-down editor of the grouped grid's combo cells.</summary>
    public class ComboEditingControl : DataGridViewComboBoxEditingControl
    {
    }
}
