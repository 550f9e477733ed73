using System;

namespace QuickTableControls
{
    /// <summary>
    /// The cell's members under the names the tables' rows use for them.
    /// </summary>
    public partial class QuickTableCell
    {
        /// <summary>The cell's background colour (BackColor), as the portfolio accounts grid sets its owner column.</summary>
        public System.Drawing.Color backColor
        {
            get { return BackColor; }
            set { BackColor = value; }
        }

        // The cell's "no edit" flag is IsEnabled: the table starts an edit or a button/check-box
        // click only when it is false (a new cell has it true). The rows clear it under these
        // names right after giving the cell its style or editor (ReadOnly ... avxf,
        // UseSelectionColor, UseColumnStyle, UseTableStyle).
        public bool ReadOnly
        {
            get { return IsEnabled; }
            set { IsEnabled = value; }
        }

        public bool Editable
        {
            get { return IsEnabled; }
            set { IsEnabled = value; }
        }

        public bool Disabled
        {
            get { return IsEnabled; }
            set { IsEnabled = value; }
        }

        public bool IsDisabled
        {
            get { return IsEnabled; }
            set { IsEnabled = value; }
        }

        public bool IsEditable
        {
            get { return IsEnabled; }
            set { IsEnabled = value; }
        }

        public bool CellEditable
        {
            get { return IsEnabled; }
            set { IsEnabled = value; }
        }

        public bool UseDefaultStyle
        {
            get { return IsEnabled; }
            set { IsEnabled = value; }
        }

        public bool avxf
        {
            get { return IsEnabled; }
            set { IsEnabled = value; }
        }

        /// <summary>The same flag under the news panel's name (its link cells clear it after taking their style; the RSS panel's twin clears avxf).</summary>
        public bool AutoFormat
        {
            get { return IsEnabled; }
            set { IsEnabled = value; }
        }

        public bool UseSelectionColor
        {
            get { return IsEnabled; }
            set { IsEnabled = value; }
        }

        public bool UseColumnStyle
        {
            get { return IsEnabled; }
            set { IsEnabled = value; }
        }

        public bool UseTableStyle
        {
            get { return IsEnabled; }
            set { IsEnabled = value; }
        }

        /// <summary>The same flag under the assets panel's name (cleared as the cell gets its own editor style).</summary>
        public bool UseRowStyle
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

        /// <summary>The read-only condition (ReadOnlyCondition; null: the stored flag ReadOnly holds), the cell's bounds,
        /// its button (null when it has none) and the text it shows, under the client API's names.</summary>
        public Func<bool> CanSetValue
        {
            get { return ReadOnlyCondition; }
        }

        public System.Drawing.Rectangle Rectangle
        {
            get { return Bounds; }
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

        public string Tooltip
        {
            get { return TooltipText; }
            set { TooltipText = value; }
        }

        public string ToolTipText
        {
            get { return TooltipText; }
            set { TooltipText = value; }
        }

        public string toolTip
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

        public string GroupWeight
        {
            get { return GroupValue; }
            set { GroupValue = value; }
        }

        /// <summary>The brush the cell's value is drawn with when it has a colour of its own (ForeBrush; null: the row's or the table's).</summary>
        public System.Drawing.SolidBrush colorValue
        {
            get { return ForeBrush; }
        }

        public CellStyle Styles
        {
            get { return Style; }
            set { Style = value; }
        }

        public CellStyle CellEditor
        {
            get { return Style; }
            set { Style = value; }
        }

        public CellStyle Displaying
        {
            get { return Style; }
            set { Style = value; }
        }

        public CellStyle cellStyle
        {
            get { return Style; }
            set { Style = value; }
        }

        /// <summary>The cell's text under the name the instrument details panel's painter reads it by.</summary>
        public string AdditionalData
        {
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>Where the cell was drawn (= Bounds).</summary>
        public System.Drawing.Rectangle DrawRectangle
        {
            get { return Bounds; }
        }

        /// <summary>The cell's own background colour under its hashed name (= BackColor; the option chain's strike cells,
        /// the time and sales rows' up/down back colours).</summary>
        public System.Drawing.Color avxg
        {
            get { return BackColor; }
            set { BackColor = value; }
        }

        /// <summary>The cell's own text colour under its hashed name (= ForeColor).</summary>
        public System.Drawing.Color avxh
        {
            get { return ForeColor; }
            set { ForeColor = value; }
        }

        /// <summary>The cell's own editor settings (a CellStyle: kind, digits, step) under the name the account
        /// operations grid gives them (= Style).</summary>
        public CellStyle Editor
        {
            get { return Style; }
            set { Style = value; }
        }

        /// <summary>A check box cell's state: its value (a check box cell holds a bool, which a click inverts).</summary>
        public bool Checked
        {
            get { return Value is bool isChecked && isChecked; }
            set { Value = value; }
        }

        /// <summary>The cell's style (its image button) under the debug visualizer's name for it.</summary>
        public CellStyle SubItemImage
        {
            get { return Style; }
            set { Style = value; }
        }

        // The points table's hashed names for the cell's editor settings and its editable flag (sve CellEditor,
        // apuu Editable in ChartControls/PointsManagerControl.cs).
        public CellStyle sve
        {
            get { return Style; }
            set { Style = value; }
        }

        public bool apuu
        {
            get { return Editable; }
            set { Editable = value; }
        }

        // The portfolio groups panel's names for the cell's style and its read-only flag.
        public CellStyle QuickCol
        {
            get { return Style; }
            set { Style = value; }
        }

        public bool readOnly
        {
            get { return ReadOnly; }
            set { ReadOnly = value; }
        }

        /// <summary>The same flag under the watchlist's name.</summary>
        public bool cellReadonly
        {
            get { return ReadOnly; }
            set { ReadOnly = value; }
        }

        // The older panels' names (Panels/SavedOrdersPanel, AssetAllocation/AllocationView ...): cellFormat the
        // cell's style, textColor/TextColor its value colour, backBrush its fill (null = none).
        public CellStyle cellFormat
        {
            get { return Style; }
            set { Style = value; }
        }

        public System.Drawing.Color textColor
        {
            get { return ForeColor; }
            set { ForeColor = value; }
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
