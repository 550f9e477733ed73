using System;
using System.Globalization;
using System.Windows.Forms;

namespace AccountSelection
{
    /// <summary>A number cell of the grouped grid, edited with an up-down box (NumericEditingControl).</summary>
    public class NumericCell : DataGridViewTextBoxCell
    {
        public override Type EditType
        {
            get { return typeof(NumericEditingControl); }
        }

        public override Type ValueType
        {
            get { return typeof(double); }
        }

        public override object DefaultNewRowValue
        {
            get { return 0.0; }
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            NumericEditingControl control = DataGridView.EditingControl as NumericEditingControl;
            if (control == null)
                return;
            decimal value;
            object cellValue = GetValue(rowIndex);
            if (cellValue != null && decimal.TryParse(Convert.ToString(cellValue, CultureInfo.CurrentCulture), NumberStyles.Any, CultureInfo.CurrentCulture, out value))
                control.Value = Math.Max(control.Minimum, Math.Min(control.Maximum, value));
        }
    }
}
