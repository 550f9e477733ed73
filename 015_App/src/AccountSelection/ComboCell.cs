using System;
using System.Windows.Forms;

namespace AccountSelection
{
    /// <summary>A combo cell of the grouped grid: edited with the grid's ComboEditingControl, whose choice the grid reports.</summary>
    public class ComboCell : DataGridViewComboBoxCell
    {
        public override Type EditType
        {
            get { return typeof(ComboEditingControl); }
        }
    }
}
