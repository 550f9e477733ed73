using System;

namespace QuickTableControls
{
    /// <summary>
    /// The cell's members under the names the tables' rows use for them.
    /// </summary>
    public partial class QuickTableCell
    {
        /// <summary>Computes the "no edit" flag each time it is read (it overrides the stored value).</summary>
        public Func<bool> ReadOnlyCondition
        {
            get { return isEnabledGetter; }
            set { isEnabledGetter = value; }
        }

        /// <summary>A click on the cell also selects its row (the default; false: the click goes to the cell only, e.g. its check box, and the row selection stays).</summary>
        public bool IsSelectable { get; set; } = true;

        /// <summary>A check box cell's state: its value (a check box cell holds a bool, which a click inverts).</summary>
        public bool Checked
        {
            get { return Value is bool isChecked && isChecked; }
            set { Value = value; }
        }

        public System.Drawing.SolidBrush backBrush
        {
            get { return BackBrush; }
            set { FillColor = value != null ? value.Color : System.Drawing.Color.Empty; }
        }
    }
}
