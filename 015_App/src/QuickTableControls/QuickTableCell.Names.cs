using System;

namespace QuickTableControls
{
    /// <summary>
    /// The cell's members under the names the tables' rows use for them.
    /// </summary>
    public partial class QuickTableCell
    {

        // The cell's "no edit" flag is IsEnabled: the table starts an edit or a button/check-box
        // click only when it is false (a new cell has it true). The rows clear it under these
        // names right after giving the cell its style or editor (ReadOnly ... avxf,
        // UseSelectionColor, UseColumnStyle, UseTableStyle).
        public bool ReadOnly
        {
            get { return IsEnabled; }
            set { IsEnabled = value; }
        }

        public bool IsEditable
        {
            get { return IsEnabled; }
            set { IsEnabled = value; }
        }

        /// <summary>Computes the "no edit" flag each time it is read (it overrides the stored value).</summary>
        public Func<bool> ReadOnlyCondition
        {
            get { return isEnabledGetter; }
            set { isEnabledGetter = value; }
        }

        public CellButton CellButtons
        {
            get { return ExistingButton; }
        }

        public string StringValue
        {
            get { return FormattedText; }
        }

        public string ToolTip
        {
            get { return TooltipText; }
            set { TooltipText = value; }
        }

        public string ToolTipText
        {
            get { return TooltipText; }
            set { TooltipText = value; }
        }

        /// <summary>A click on the cell also selects its row (the default; false: the click goes to the cell only, e.g. its check box, and the row selection stays).</summary>
        public bool IsSelectable { get; set; } = true;

        /// <summary>The cell's formatted text (FormattedText) and its group key (GroupValue: the rows' group weight) under the grid's names.</summary>
        public string FormattedValue
        {
            get { return FormattedText; }
            set { FormattedText = value; }
        }

        /// <summary>A check box cell's state: its value (a check box cell holds a bool, which a click inverts).</summary>
        public bool Checked
        {
            get { return Value is bool isChecked && isChecked; }
            set { Value = value; }
        }

        public System.Drawing.Color TextColor
        {
            get { return ForeColor; }
            set { ForeColor = value; }
        }

        public System.Drawing.SolidBrush backBrush
        {
            get { return BackBrush; }
            set { BackColor = value != null ? value.Color : System.Drawing.Color.Empty; }
        }
    }
}
