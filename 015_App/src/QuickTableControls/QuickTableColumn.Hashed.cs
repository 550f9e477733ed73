using System.Drawing;

namespace QuickTableControls
{
    public partial class QuickTableColumn
    {
        /// <summary>The column offers a filter: its header shows the filter button (Enabled).</summary>
        public bool __n93e329e6b1551a67a4b9d9f0()
        {
            return Enabled;
        }

        /// <summary>
        /// A filter command: parameters are the column, the filter's item (the localized "less/more/before/after"
        /// or a checklist value) and its value, applied as the column's SetFilter command applies them.
        /// </summary>
        public void ProcessCommand(com.TalnoNor.Trading.controls.QuickTableFilterExecutorCommand command, params object[] parameters)
        {
            ProcessCommand(com.TalnoNor.Trading.controls.QuickTableColumnCommand.SetFilter, parameters);
        }

        /// <summary>The column can be sorted on (= AllowSorting), under the name the check-box list uses.</summary>
        public bool AllowSort
        {
            get { return AllowSorting; }
            set { AllowSorting = value; }
        }

        /// <summary>The same flag under the event log's name (= AllowSorting).</summary>
        public bool Sortable
        {
            get { return AllowSorting; }
            set { AllowSorting = value; }
        }

        /// <summary>The column's cells are buttons (= IsButtonColumn).</summary>
        public bool HasButton
        {
            get { return IsButtonColumn; }
            set { IsButtonColumn = value; }
        }

        /// <summary>The column's own renderer (CellRenderer) under the margin info block's name.</summary>
        public CellStyle TextFormatSpec
        {
            get { return CellRenderer; }
            set { CellRenderer = value; }
        }

        /// <summary>The column's own renderer (CellRenderer) under the option chain's name.</summary>
        public CellStyle ram
        {
            get { return CellRenderer; }
            set { CellRenderer = value; }
        }

        /// <summary>
        /// The column's cell button (the time-frame list's remove-row button): drawn in the column's cells and
        /// given the mouse-downs on them, through the column's handler and renderer.
        /// </summary>
        public GridCellEditors.ButtonPainter rta
        {
            get { return (Handler as ButtonPainterHandler)?.Painter2; }
            set
            {
                Handler = value == null ? null : new ButtonPainterHandler(value);
                CellRenderer = Handler;
            }
        }

        /// <summary>The column's place among the columns (DisplayIndex), as the option chain copies it between its tables.</summary>
        public int qyo
        {
            get { return DisplayIndex; }
            set { DisplayIndex = value; }
        }

        /// <summary>The column's own renderer (CellRenderer) under the IPO calendar's name.</summary>
        public CellStyle CustomPainter
        {
            get { return CellRenderer; }
            set { CellRenderer = value; }
        }

        public bool IsButton
        {
            get { return IsButtonColumn; }
            set { IsButtonColumn = value; }
        }

        /// <summary>The column is hidden (= Hidden).</summary>
        public bool IsHidden
        {
            get { return Hidden; }
            set { Hidden = value; }
        }

        /// <summary>The column's text colour under its hashed name (= ForeColor).</summary>
        public Color avxu
        {
            get { return ForeColor; }
            set { ForeColor = value; }
        }

        /// <summary>The values are right-aligned (the older aggressor balance panel's RightAligned: Alignment Right).</summary>
        public bool qzx
        {
            get { return Alignment == AccountSelection.ColumnAlignment.Right; }
            set { Alignment = value ? AccountSelection.ColumnAlignment.Right : AccountSelection.ColumnAlignment.Left; }
        }

        /// <summary>The column is the check box column (the older rendering's CheckBoxColumn = IsCheckBox).</summary>
        public bool qzb
        {
            get { return IsCheckBox; }
            set { IsCheckBox = value; }
        }

        /// <summary>The alignment of the column's values (= CellAlignment; the option chain centres its strikes).</summary>
        public System.Windows.Forms.DataGridViewContentAlignment avxx
        {
            get { return CellAlignment; }
            set { CellAlignment = value; }
        }

        /// <summary>
        /// The text colours of a value that went up / down (= ValueUpForeColor / ValueDownForeColor): the
        /// time and sales rows give them to a cell beside the matching ValueUp/DownBackColor.
        /// </summary>
        public Color qxo
        {
            get { return ValueUpForeColor; }
            set { ValueUpForeColor = value; }
        }

        public Color qxq
        {
            get { return ValueDownForeColor; }
            set { ValueDownForeColor = value; }
        }
    }
}
