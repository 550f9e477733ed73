/*
 * Makes DecimalTextBox usable as a DataGridView cell editor by implementing
 * IDataGridViewEditingControl. The grid reads the edited value as the text of Value and writes it
 * back through the same property, which parses strings into Value. Several interface members are
 * fixed constants or empty bodies, so cell style and edit preparation have no effect.
 */
namespace App.Grid
{
    using System.Windows.Forms;
    using System.Drawing.Drawing2D;
    using App.Trading.Ui;

    class DecimalEditingControl : DecimalTextBox, IDataGridViewEditingControl 
    {
        DataGridView grid;
        int rowIndex;

        public DecimalEditingControl()
        {
        }
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
        }

        public DataGridView EditingControlDataGridView { get { return grid; } set { grid = value; } }

        public object EditingControlFormattedValue
        {
            get
            {
                return Value.ToString();
            }
            set
            {
                // Writes are ignored while IsLocked is true and for any non-string value. An empty
                // string sets both LastValue and Value to 0, and any other string goes through
                // decimal.Parse with the current culture, so text such as "abc" throws
                // FormatException.
                if (IsLocked == false)
                {
                    if (value is string)
                    {
                        if (value.ToString() == "")
                        {
                            if (LastValue != 0)
                            {
                                LastValue = 0;
                            }
                            Value = 0;
                            return;
                        }
                        Value = decimal.Parse(value.ToString());
                    }
                }
            }
        }
        public int EditingControlRowIndex { get { return rowIndex; } set { rowIndex = value; } }
        /// <summary>
        /// Always reports no change and discards sets, so this control never tells the grid that
        /// the cell is dirty.
        /// </summary>
        public bool EditingControlValueChanged { get { return false; } set { } }
        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            return true;
        }
        public Cursor EditingPanelCursor { get { return Cursor; } }
        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }
        public void PrepareEditingControlForEdit(bool selectAll)
        {

        }
        public bool RepositionEditingControlOnValueChange { get { return false; } }
    }
}
