using System;
using System.Drawing;

namespace QuickTableControls
{
    /// <summary>
    /// The values of a table cell that the table's pieces read and write: the text and the raw
    /// value, the colours, where it was drawn, how its value moved, and its edit style.
    /// </summary>
    public partial class QuickTableCell
    {
        /// <summary>Tooltip of cells the user can edit.</summary>
        public static string EditableToolTip;

        private readonly string guid;
        private string displayValue;
        private string tooltipText;
        private bool isEnabled;
        private Func<bool> isEnabledGetter;
        private CheckBoxImages checkBoxImages;
        private bool showValue;
        private bool allowSelect;
        private Color fillColor;
        private Color highlightColor;
        private SolidBrush fillBrush;
        private SolidBrush highlightBrush;

        /// <summary>The text shown in the cell (a field: the totals are computed straight into it).</summary>
        public string Text;

        /// <summary>The raw value the table sorts, filters and totals by.</summary>
        public object Value { get; set; }

        public string FormattedText
        {
            get { return DisplayValue ?? Text; }
            set { DisplayValue = value; }
        }

        /// <summary>The text the rows of a group are grouped by, when it differs from the cell's text.</summary>
        public string GroupLabel { get; set; }

        /// <summary>The value a group is keyed by.</summary>
        public string GroupValue { get; set; }

        /// <summary>+1 when the value last went up, -1 when it went down, 0 otherwise.</summary>
        public int ChangeDirection { get; set; }

        /// <summary>The cell has not had a value yet.</summary>
        public bool IsInitial { get; set; } = true;

        /// <summary>The text fitted in the cell when it was last drawn.</summary>
        public bool TextFits { get; set; } = true;

        /// <summary>Where the cell was drawn last.</summary>
        public Rectangle Bounds { get; set; }

        /// <summary>How the cell is edited and drawn (button, check box, combo ...); null for plain text.</summary>
        public CellStyle Style { get; set; }

        /// <summary>Why the cell's action may not be used (e.g. an order the user may not place).</summary>
        public object Restriction { get; set; }

        public SolidBrush BackBrush
        {
            get { return fillBrush; }
        }

        public SolidBrush ForeBrush
        {
            get { return highlightBrush; }
        }

        /// <summary>The images of a cell that shows a check box.</summary>
        public class CheckBoxImages
        {
            public Image CheckedImage { get; set; }

            public Image UncheckedImage { get; set; }
        }
    }
}
