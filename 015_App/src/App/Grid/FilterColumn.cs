/*
 * Defines a grid text column that carries display settings for its cells and its own filter
 * drop-down, plus two small helper types. CurrentFilterMode (also exposed as SortRule) chooses
 * whether ShowFilterMenuAt builds a checklist of column values, two numeric bound boxes, or two
 * date bound boxes with presets. Current values come from the ValuesNeeded provider and edits go
 * out through FilterUpdated: List mode raises it on every check change, while Number and Date
 * modes raise it once when the menu closes. The filterChanged flag joins these steps; it is
 * cleared in the Opened handler, set by user edits, and read in the Closed handler. Clone and
 * CopySettingsFrom copy the display and filter settings between columns.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using OrderFormatting;
using BrokerModels;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.gui.element;

namespace App.Grid
{
    /// <summary>
    /// Grid text column with a built-in filter drop down menu.
    /// </summary>
    public class FilterColumn : DataGridViewTextBoxColumn
    {

        #region Fields

        public bool ShowFilterIcon = false;

        /// <summary>
        /// Sorting rule
        /// </summary>
        public ValueFormat CurrentFilterMode;

        /// <summary>
        /// The three flags start true and Clone and CopySettingsFrom copy them one element at a
        /// time, so each column keeps its own array unless ActiveFilterFlags is assigned.
        /// </summary>
        public bool[] FilterFlags = new bool[3] { true, true, true };

        public bool PreserveFilter;

        /// <summary>
        /// Hide column by default. You need to show it in settings window.
        /// </summary>
        public bool HiddenState;

        private bool isPinned = false;

        public bool IsFrozen = false;

        public bool IsResizable = true;

        Color normalBackColor = Color.Empty;
        Color alternateBackColor = Color.Empty;
        Font headerFont;

        DataGridViewContentAlignment cellAlignment;

        public ColumnAlignment Sorter;

        public string FormatPattern;

        ValueDisplayType widthMode = ValueDisplayType.Default;

        PriceDisplayMode comparisonKind = PriceDisplayMode.Default;
        double scaleFactor = 0;

        int precision = 0;

        /// <summary>
        /// The biggest value in the column
        /// </summary>
        public double AbsoluteMaxValue2 = 0;

        /// <summary>
        /// The int width value of the column
        /// </summary>
        int columnWidth = 80;

        /// <summary>
        /// Holds the width to return to when WidthMode switches back to Bar; the ColumnWidth setter
        /// writes both fields so they agree until a mode change.
        /// </summary>
        int savedColumnWidth = 80;

        /// <summary>
        /// Font used to display values in the column
        /// </summary>
        public Font ValueFont;

        /// <summary>
        /// Format used to display text in the column (trimming)
        /// </summary>
        public StringFormat TextFormat;

        /// <summary>
        /// Type of colouring values in the cells of the column
        /// </summary>
        public ColouringModes Colouring;

        public bool RefreshCellsEnabled = false;

        /// <summary>
        /// Clone assigns this list to the copy by reference, so a column and its clone share one
        /// list and changes through either show in both.
        /// </summary>
        List<string> selectedValues = new List<string>();

        Font menuFont = new Font("Arial", 10, FontStyle.Regular);

        /// <summary>
        /// Both colour and brush start from the current theme's link colour; the LinkColor setter
        /// later replaces them together.
        /// </summary>
        Color linkColor = Theming.ThemeManager.GetInstance().ThemeBrushes.Colors.LinkColor;

        SolidBrush linkBrush = new SolidBrush(Theming.ThemeManager.GetInstance().ThemeBrushes.Colors.LinkColor);

        public string SearchText = "";

        /// <summary>
        /// Set to true by CopySettingsFrom when it changes HeaderText; no code here resets it to
        /// false.
        /// </summary>
        public bool HeaderChanged;

        /// <summary>
        /// Only the DropDownOpen property reads or writes this; the drop-down handlers do not
        /// update it.
        /// </summary>
        bool dropDownOpen = false;

        /// <summary>
        /// Cleared when the drop-down opens and set by text edits, check changes and date presets;
        /// the Closed handler raises FilterUpdated only if it is true.
        /// </summary>
        bool filterChanged;

        /// <summary>
        /// Returns a Hashtable for this column index: in List mode keys are the distinct values and
        /// a bool value marks them checked; in Number and Date modes keys are FilterOperator.Less
        /// or Greater with the current bound as value.
        /// </summary>
        ColumnValuesProvider ValuesNeeded;

        bool allowFilterUpdate = true;   // WE USE THIS to avoid Hiding the MainPanel FIlterMenu, when error throws
        /// <summary>
        /// These three items are rebuilt on every ShowFilterMenuAt call, and the text boxes are set
        /// to null first, so in List mode both boxes stay null.
        /// </summary>
        ToolStripMenuItem checkAllItem;
        ToolStripTextBox lessTextBox;
        ToolStripTextBox moreTextBox;
        public string Comment;

        private string caption = "";

        private int decimalPlaces = 2;

        /// <summary>
        /// When true, CopySettingsFrom also takes the source column's SortRule; otherwise the
        /// column keeps its own filter mode.
        /// </summary>
        private bool inheritsFilterRule = false;

        public bool IsFilterVisible;


        #endregion Fields

        #region Constructors
        /// <summary>
        /// New empty Column- normally only used be a cloning process
        /// </summary>
        public FilterColumn()
        {
            // Programmatic mode stops the grid from sorting on header clicks, so any sorting has
            // to be started by code.
            this.SortMode = DataGridViewColumnSortMode.Programmatic;
            // N2 shows numbers with two decimals and group separators, for example 1234.5 as
            // 1,234.50 under an invariant-style culture.
            this.DefaultCellStyle.Format = "N2";

            widthMode = ValueDisplayType.Default;
            SortRule = ValueFormat.List;

            comparisonKind = PriceDisplayMode.Default;

            // Each constructor builds its own drop-down and hooks Opened and Closed, so every
            // column owns a separate filter menu.
            CreateFilterDropDown();
            ValueFont = new Font("Arial", 7f);
            TextFormat = new StringFormat();
            TextFormat.Alignment = StringAlignment.Center;
            TextFormat.LineAlignment = StringAlignment.Center;
            TextFormat.Trimming = StringTrimming.Character;
            TextFormat.FormatFlags = StringFormatFlags.NoWrap;

            FilterFlags[0] = true;
            FilterFlags[1] = true;
            FilterFlags[2] = true;
        }
        /// <summary>
        /// New column with name, header name and sorting mode
        /// </summary>
        public FilterColumn(string name, string headerText, ValueFormat sortRule)
        {
            this.SortMode = DataGridViewColumnSortMode.Programmatic;
            this.DefaultCellStyle.Format = "N2";

            widthMode = ValueDisplayType.Default;

            // Unlike the parameterless constructor, which always starts in List mode, this one
            // takes the filter mode from the caller.
            this.SortRule = sortRule;
            this.Name = name;
            this.HeaderText = headerText;

            comparisonKind = PriceDisplayMode.Default;

            CreateFilterDropDown();

            ValueFont = new Font("Arial", 7f);
            TextFormat = new StringFormat();
            TextFormat.Alignment = StringAlignment.Center;
            TextFormat.LineAlignment = StringAlignment.Center;
            TextFormat.Trimming = StringTrimming.Character;
            TextFormat.FormatFlags = StringFormatFlags.NoWrap;

            FilterFlags[0] = true;
            FilterFlags[1] = true;
            FilterFlags[2] = true;
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Another name for CurrentFilterMode; the value selects which menu ShowFilterMenuAt builds
        /// and how GetFilterValues reads it.
        /// </summary>
        public ValueFormat SortRule
        {
            get { return CurrentFilterMode; }
            set { CurrentFilterMode = value; }
        }

        public bool IsHidden
        {
            get { return HiddenState; }
            // Setting true also hides the column, but setting false leaves Visible as it is, so
            // the column must be shown separately.
            set
            {
                HiddenState = value;
                if (HiddenState) this.Visible = false;
            }
        }

        public bool IsPinned
        {
            get { return isPinned; }
            set { isPinned = value; }
        }

        public bool[] ActiveFilterFlags
        {
            get { return FilterFlags; }
            set { FilterFlags = value; }
        }
        public Font HeaderFont
        {
            get { return headerFont; }
            set { headerFont = value; }
        }

        public DataGridViewContentAlignment CellAlignment
        {
            get { return cellAlignment; }
            set { cellAlignment = value; }
        }

        public Color NormalBackColor
        {
            get { return normalBackColor; }
            set { normalBackColor = value; }
        }

        public Color AlternateBackColor
        {
            get { return alternateBackColor; }
            set { alternateBackColor = value; }
        }
        public ColumnAlignment ValueSorter
        {
            get { return Sorter; }
            set { Sorter = value; }
        }
        public string NumberFormat
        {
            get { return FormatPattern; }
            set { FormatPattern = value; }
        }
        public ValueDisplayType WidthMode
        {
            get { return widthMode; }
            set
            {
                // Leaving Bar mode saves the width and zeroes columnWidth; entering Bar restores
                // it. For example, at width 120 a switch from Bar to Text leaves 0 with 120 saved,
                // and switching back gives 120.
                if (widthMode == ValueDisplayType.Bar && value != ValueDisplayType.Bar)
                {

                    savedColumnWidth = columnWidth;
                    columnWidth = 0;
                }

                if (widthMode != ValueDisplayType.Bar && value == ValueDisplayType.Bar)
                {
                    columnWidth = savedColumnWidth;
                }

                widthMode = value;
            }
        }
        public PriceDisplayMode ComparisonKind
        {
            get { return comparisonKind; }
            set { comparisonKind = value; }
        }
        public double ScaleFactor
        {
            get { return scaleFactor; }
            set { scaleFactor = value; }
        }
        public int Precision
        {
            get { return precision; }
            set { precision = value; }
        }
        /// <summary>
        /// True only when all three hold: Number filter mode, a Text or TextWithValue display, and
        /// the Default comparison kind.
        /// </summary>
        public bool CanFilterByText()
        {
            if (CurrentFilterMode == ValueFormat.Number)
            {
                if (widthMode == ValueDisplayType.Text || widthMode == ValueDisplayType.TextWithValue)
                {
                    if (comparisonKind == PriceDisplayMode.Default)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Casts the host grid to ColouringGrid, so the column must belong to one; while detached
        /// the cast yields null and the first member access throws.
        /// </summary>
        public void RecalculateAbsoluteMax()
        {
            ColouringGrid _grid = ((ColouringGrid)DataGridView);
            AbsoluteMaxValue2 = 0;
            // With no data rows the maximum stays 0 and the method returns without invalidating
            // the column.
            if (_grid.DataRowCount > 0)
            {
                // Seeds the maximum from the first row that is not a summary row: its absolute
                // value if it holds a double, otherwise 0. The loop stops at that row in both
                // cases.
                for (int i = 0; i < _grid.DataRowCount; i++)
                {
                    if (_grid.Rows[i] is SummaryRow) continue;
                    if (_grid[this.Index, i].Value is double == false) break; AbsoluteMaxValue2 = Math.Abs((double)_grid[this.Index, i].Value);
                    break;
                }
            }
            else
                return;

            // Scans from index 1, skipping summary rows only when the grid's SkipSummaryRows is
            // set, and skips non-double cells. For example, cells -5, 3 and 4 give a maximum of 5.
            for (int i = 1; i < _grid.DataRowCount; i++)
            {
                if (_grid.SkipSummaryRows && _grid.Rows[i] is SummaryRow) continue;
                if ((_grid[this.Index, i].Value is double) == false) continue;
                if (Math.Abs((double)_grid[this.Index, i].Value) > AbsoluteMaxValue2)
                {
                    AbsoluteMaxValue2 = Math.Abs((double)_grid[this.Index, i].Value);
                }
            }
            // Redraws the column so cells that depend on the maximum are painted with the new
            // value.
            _grid.InvalidateColumn(this.Index);
        }
        /// <summary>
        /// Gets the maximum value of the column
        /// </summary>
        public double AbsoluteMaxValue
        {
            get
            {
                // Returns the value from the last RecalculateAbsoluteMax call; reading it does not
                // rescan the rows.
                return AbsoluteMaxValue2;
            }
        }
        public int ColumnWidth
        {
            get { return columnWidth; }
            set
            {
                // Writing both fields means a later WidthMode switch into Bar restores this width.
                columnWidth = value;
                savedColumnWidth = columnWidth;
            }
        }

        public ColouringModes ColouringMode
        {
            get { return Colouring; }
            set { Colouring = value; }
        }


        public List<string> SelectedValues
        {
            get { return selectedValues; }
            set { selectedValues = value; }
        }
        public bool RefreshCells
        {
            get { return RefreshCellsEnabled; }
            set
            {
                // Turning it on while the column is in a grid calls RefreshValue on each
                // RefreshableCell in the column; turning it off changes no cells.
                RefreshCellsEnabled = value;
                RefreshableCell cell = null;
                if (RefreshCellsEnabled && DataGridView != null)
                {
                    for (int i = 0; i < DataGridView.Rows.Count; i++)
                    {
                        cell = DataGridView[Index, i] as RefreshableCell;
                        if (cell != null)
                        {
                            cell.RefreshValue();
                        }
                    }
                }
            }
        }
        public Font MenuFont
        {
            get { return menuFont; }
            set { menuFont = value; }
        }
        public Color LinkColor
        {
            get { return linkColor; }
            set
            {
                // The old brush is disposed here, so callers should read LinkBrush each time and
                // not keep an earlier brush.
                linkColor = value;
                if (linkBrush != null) linkBrush.Dispose();
                linkBrush = new SolidBrush(value);
            }
        }
        public SolidBrush LinkBrush
        {
            get { return linkBrush; }
        }
        #endregion Properties

        #region Methods
        public override object Clone()
        {
            // Each property below is set again on the copy. Setting through setters runs their
            // side effects on the copy: IsHidden may hide it and LinkColor creates its own brush.
            FilterColumn result = (FilterColumn)base.Clone();

            //Match Values
            result.HeaderText = this.HeaderText;
            result.HeaderCell = (DataGridViewColumnHeaderCell)this.HeaderCell.Clone();
            result.DisplayIndex = this.DisplayIndex;

            result.IsFrozen = IsFrozen;
            result.IsResizable = IsResizable;
            result.ValueSorter = ValueSorter;
            result.HeaderFont = HeaderFont;
            result.NormalBackColor = NormalBackColor;
            result.AlternateBackColor = AlternateBackColor;
            result.CellAlignment = CellAlignment;
            result.NumberFormat = NumberFormat; ;
            // The WidthMode setter on the copy may move savedColumnWidth into columnWidth, so
            // columnWidth is written after it to keep the source width.
            result.WidthMode = WidthMode;
            result.ComparisonKind = ComparisonKind;
            result.ScaleFactor = ScaleFactor;
            result.Precision = precision;
            result.columnWidth = columnWidth;
            result.ColouringMode = ColouringMode;
            result.SortRule = SortRule;
            result.IsHidden = IsHidden;
            result.isPinned = isPinned;
            result.RefreshCells = RefreshCells;
            result.LinkColor = LinkColor;
            result.MenuFont = MenuFont;
            result.FilterFlags[0] = FilterFlags[0];
            result.FilterFlags[1] = FilterFlags[1];
            result.FilterFlags[2] = FilterFlags[2];
            result.PreserveFilter = PreserveFilter;
            result.inheritsFilterRule = inheritsFilterRule;
            result.Comment = Comment;
            result.Caption = Caption;
            result.DecimalPlaces = DecimalPlaces;

            result.Tag = this.Tag;
            result.SelectedValues = SelectedValues;


            return result;

        }

        /// <summary>
        /// Copies the grid layout and display settings from etalon onto this column.
        /// DefaultCellStyle is assigned by reference, so both columns then share one style object.
        /// </summary>
        public void CopySettingsFrom(FilterColumn etalon)
        {
            AutoSizeMode = etalon.AutoSizeMode;
            DefaultCellStyle = etalon.DefaultCellStyle;
            DefaultHeaderCellType = etalon.DefaultHeaderCellType;
            DisplayIndex = etalon.DisplayIndex;

            HeaderCell.Style = etalon.HeaderCell.Style;
            // Header text wrapping follows the source's cell wrap mode, not its header style wrap
            // mode.
            HeaderCell.Style.WrapMode = etalon.DefaultCellStyle.WrapMode;

            if (HeaderText != etalon.HeaderText)
            {
                HeaderText = etalon.HeaderText;
                HeaderChanged = true;
            }

            MinimumWidth = etalon.MinimumWidth;
            Resizable = etalon.Resizable;
            Visible = etalon.Visible;
            Width = etalon.Width;
            IsFrozen = etalon.IsFrozen;

            IsResizable = etalon.IsResizable;
            ValueSorter = etalon.ValueSorter;
            HeaderFont = etalon.HeaderFont;
            NormalBackColor = etalon.NormalBackColor;
            AlternateBackColor = etalon.AlternateBackColor;
            CellAlignment = etalon.CellAlignment;
            NumberFormat = etalon.NumberFormat;
            // The WidthMode setter may change columnWidth, so the direct columnWidth copy below
            // runs after it and gives the final width.
            WidthMode = etalon.WidthMode;
            ComparisonKind = etalon.ComparisonKind;
            ScaleFactor = etalon.ScaleFactor;
            Precision = etalon.Precision;
            ColouringMode = etalon.ColouringMode;
            columnWidth = etalon.columnWidth;
            HiddenState = etalon.HiddenState;
            isPinned = etalon.isPinned;
            RefreshCells = etalon.RefreshCells;
            LinkColor = etalon.LinkColor;
            MenuFont = etalon.MenuFont;
            FilterFlags[0] = etalon.FilterFlags[0];
            FilterFlags[1] = etalon.FilterFlags[1];
            FilterFlags[2] = etalon.FilterFlags[2];
            inheritsFilterRule = etalon.inheritsFilterRule; ;
            PreserveFilter = etalon.PreserveFilter;
            Comment = etalon.Comment; ;
            Caption = etalon.Caption;
            DecimalPlaces = etalon.DecimalPlaces;

            // Tested after inheritsFilterRule has been copied, so the source column's flag decides
            // whether its filter mode is taken over.
            if (inheritsFilterRule)
            {
                SortRule = etalon.SortRule;
            }
        }
       
        public override DataGridViewCell CellTemplate
        {
            // Each read returns a new NavigatingTextBoxCell and ignores any template set through
            // the setter, so new rows always get that cell type.
            get { return new NavigatingTextBoxCell(); }
            set
            {
                base.CellTemplate = value;
            }
        }

        /// <summary>
        /// Call this method in order to remove all resources of this column as filtering items
        /// </summary>
        public void DetachDropDownHandlers()
        {

            // Only the Opened and Closed handlers are removed; the drop-down and its items are not
            // disposed here.
            if (filterDropDown != null)
            {
                filterDropDown.Closed -= OnFilterDropDownClosed;
                filterDropDown.Opened -= OnFilterDropDownOpened;
            }
        }
        #endregion Methods

        #region Filtering Logic

        public bool DropDownOpen
        {
            get { return dropDownOpen; }
            set { dropDownOpen = value; }
        }
        System.Windows.Forms.ToolStripDropDown filterDropDown;

        private void CreateFilterDropDown()
        {
            filterDropDown = new Menus.FilterDropDown();
            filterDropDown.Closed += OnFilterDropDownClosed;
            filterDropDown.Opened += OnFilterDropDownOpened;
        }

        private void OnFilterDropDownOpened(object sender, System.EventArgs e)
        {   //This event is RAISED after ShoW() method is called! But before Items repaint
            if (CurrentFilterMode != ValueFormat.Date)
            {
                if (moreTextBox != null && !string.IsNullOrEmpty(moreTextBox.Text))
                {
                    moreTextBox.Focus();
                }
                else if (lessTextBox != null)
                {
                    lessTextBox.Focus();
                }
            }
            filterChanged = false;
        }

        public event FilterUpdatedHandler FilterUpdated = null;

        /// <summary>
        /// Forwards subscriptions to the private ValuesNeeded delegate that ShowFilterMenuAt calls
        /// to fill the menu.
        /// </summary>
        public event ColumnValuesProvider ValuesNeeded2
        {
            add { ValuesNeeded += value; }
            remove { ValuesNeeded -= value; }
        }

        public bool HasFilterUpdatedHandlers
        {
            get
            {
                return null != FilterUpdated;
            }
        }

        /// <summary>
        /// Lets callers check that a value provider is attached before opening the menu, since
        /// ShowFilterMenuAt invokes it without a null check.
        /// </summary>
        public bool HasValuesNeededHandlers
        {
            get { return ValuesNeeded != null; }
        }
        /// <summary>
        /// Method is responsible for updating Filter Indication mark in column - (little triangle) 
        /// If filter column resource of this column is CLOSED.
        /// </summary>
        private void OnFilterDropDownClosed(object sender, System.Windows.Forms.ToolStripDropDownClosedEventArgs e)
        {

            if (DataGridView == null) return;
            // Header repaint and the FilterUpdated call both depend on allowFilterUpdate, which
            // OnFilterTextChanged sets to true on invalid input.
            if (allowFilterUpdate)
            {
                DataGridView.InvalidateCell(HeaderCell);//< used in order redraw triangle- indicator, rop down arrow and underlining
                if (FilterUpdated != null && filterChanged == true)
                {


                    // List mode is skipped because OnFilterItemCheckedChanged has already reported
                    // each check change; for Number and Date the last argument is therefore false.
                    if (CurrentFilterMode != ValueFormat.List)
                    {
                        FilterUpdated(this.Index, GetFilterValues(), CurrentFilterMode == ValueFormat.List);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the filter list from the current menu items. It returns null both for an unknown
        /// mode and when nothing is checked or entered, so callers see no filter instead of an
        /// empty list.
        /// </summary>
        private List<FilterValue> GetFilterValues()
        {
            List<FilterValue> result = new List<FilterValue>();

            ValueFormat sortRule = CurrentFilterMode;
            switch (sortRule)
            {
                case ValueFormat.List:
                    // Count - 2 leaves out the separator and the check-all item added after the
                    // value items. Tag holds the full value, so names cut to 50 characters still
                    // filter correctly.
                    for (int i = 0; i < filterDropDown.Items.Count - 2; i++)
                        if (((System.Windows.Forms.ToolStripMenuItem)filterDropDown.Items[i]).Checked)
                            result.Add(new FilterValue(this.Index, FilterOperator.Equal, ((System.Windows.Forms.ToolStripMenuItem)filterDropDown.Items[i]).Tag.ToString()));
                    break;
                case ValueFormat.Number:
                    // The box text is passed unparsed: "less" becomes a Less bound and "more" a
                    // Greater bound.
                    if (!string.IsNullOrEmpty(lessTextBox.Text)) result.Add(new FilterValue(this.Index, FilterOperator.Less, lessTextBox.Text));
                    if (!string.IsNullOrEmpty(moreTextBox.Text)) result.Add(new FilterValue(this.Index, FilterOperator.Greater, moreTextBox.Text));
                    break;

                case ValueFormat.Date:
                    if (!string.IsNullOrEmpty(lessTextBox.Text)) result.Add(new FilterValue(this.Index, FilterOperator.Less, lessTextBox.Text));
                    if (!string.IsNullOrEmpty(moreTextBox.Text)) result.Add(new FilterValue(this.Index, FilterOperator.Greater, moreTextBox.Text));
                    break;
                default:
                    return null;
            }
            if (result.Count > 0)
                return result;
            return null;

        }
        /// <summary>
        /// Method is responsible for invokingDropDown of column (triangle)
        /// </summary>
        public void ShowFilterMenu()
        {
            ShowFilterMenuAt(System.Windows.Forms.Cursor.Position);
        }

        public void ShowFilterMenuAt(Point position)
        {

            try
            {
                // Old items are copied to an array before Clear so each one can still be disposed,
                // which releases the previous menu's controls and handlers.
                ToolStripItem[] _oldItems = new ToolStripItem[filterDropDown.Items.Count];
                filterDropDown.Items.CopyTo(_oldItems, 0);
                filterDropDown.Items.Clear();
                foreach (ToolStripItem _oldItem in _oldItems) _oldItem.Dispose();
                lessTextBox = null;
                moreTextBox = null;
                System.Windows.Forms.ToolStripMenuItem _toolStripMenuItem;
                switch (CurrentFilterMode)
                {
                    case ValueFormat.List:
                        // Any exception in this block, including the one raised when no
                        // ValuesNeeded provider is attached, is caught by the empty handler below
                        // and the menu is not shown.
                        Hashtable _marks = ValuesNeeded(this.Index);

                        List<string> _sortedMarks = new List<string>();
                        ArrayList _arr = new ArrayList(_marks.Keys);
                        for (int i = 0; i < _arr.Count; i++)
                            _sortedMarks.Add(_arr[i].ToString());

                        // Values are sorted with the default string comparer, so numbers in text
                        // form sort as text, for example "10" before "9".
                        _sortedMarks.Sort();
                        int _count = 0;
                        for (int _i = 0; _i < _sortedMarks.Count; _i++)
                        {
                            _count++;
                            // _count is increased before the test, so at most 30 values are listed
                            // and the 31st stops the loop.
                            if (_count > 30)
                                break;

                            string _name = _sortedMarks[_i];
                            // Long values are shortened for display only, for example a
                            // 60-character value shows its first 50 characters followed by "...".
                            if (_name.Length > 50) { _name = _name.Substring(0, 50) + "..."; }

                            _toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem(_name);
                            _toolStripMenuItem.Tag = _sortedMarks[_i];
                            _toolStripMenuItem.CheckOnClick = true;

                            if (_marks[_sortedMarks[_i]] is bool)
                                if ((bool)_marks[_sortedMarks[_i]])
                                    _toolStripMenuItem.Checked = true;

                            filterDropDown.Items.Add(_toolStripMenuItem);
                            _toolStripMenuItem.CheckedChanged += OnFilterItemCheckedChanged;
                        }

                        // Separator and check-all item must stay last because GetFilterValues and
                        // OnCheckAllClick treat Count - 2 as the end of the value items.
                        filterDropDown.Items.Add(new System.Windows.Forms.ToolStripSeparator());
                        checkAllItem = new System.Windows.Forms.ToolStripMenuItem("Check all");
                        checkAllItem.Click += OnCheckAllClick;
                        checkAllItem.Visible = false;
                        filterDropDown.Items.Add(checkAllItem);

                        break;
                    case ValueFormat.Number:
                        // less text box

                        _toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem(AppPaths.Localizer.GetText("panel.filterMenu.less"));
                        _toolStripMenuItem.ForeColor = System.Drawing.Color.Gray;
                        filterDropDown.Items.Add(_toolStripMenuItem);

                        lessTextBox = new System.Windows.Forms.ToolStripTextBox("less");
                        lessTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
                        lessTextBox.KeyDown += OnFilterTextKeyDown;
                        lessTextBox.TextChanged += OnFilterTextChanged;
                        filterDropDown.Items.Add(lessTextBox);

                        // more text box
                        _toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem(AppPaths.Localizer.GetText("panel.filterMenu.more"));
                        _toolStripMenuItem.ForeColor = System.Drawing.Color.Gray;
                        filterDropDown.Items.Add(_toolStripMenuItem);

                        moreTextBox = new System.Windows.Forms.ToolStripTextBox("more");
                        moreTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
                        moreTextBox.KeyDown += OnFilterTextKeyDown;
                        moreTextBox.TextChanged += OnFilterTextChanged;
                        filterDropDown.Items.Add(moreTextBox);

                        // Setting Text here fires OnFilterTextChanged and sets filterChanged,
                        // which the Opened handler clears after Show.
                        Hashtable _filterValues = ValuesNeeded(this.Index);
                        if (_filterValues.ContainsKey(FilterOperator.Greater))
                        {
                            moreTextBox.Text = _filterValues[FilterOperator.Greater].ToString();
                        }

                        if (_filterValues.ContainsKey(FilterOperator.Less))
                        {
                            lessTextBox.Text = _filterValues[FilterOperator.Less].ToString();
                        }

                        break;

                    case ValueFormat.Date:
                        // less text box
                        _toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem(AppPaths.Localizer.GetText("panel.filterMenu.before"));
                        _toolStripMenuItem.ForeColor = System.Drawing.Color.Gray;
                        _toolStripMenuItem.Enabled = false;
                        filterDropDown.Items.Add(_toolStripMenuItem);

                        lessTextBox = new System.Windows.Forms.ToolStripTextBox("less");
                        lessTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
                        lessTextBox.KeyDown += OnFilterTextKeyDown;
                        lessTextBox.TextChanged += OnFilterTextChanged;
                        filterDropDown.Items.Add(lessTextBox);

                        // more text box
                        _toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem(AppPaths.Localizer.GetText("panel.filterMenu.after"));
                        _toolStripMenuItem.ForeColor = System.Drawing.Color.Gray;
                        _toolStripMenuItem.Enabled = false;
                        filterDropDown.Items.Add(_toolStripMenuItem);

                        moreTextBox = new System.Windows.Forms.ToolStripTextBox("more");
                        moreTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
                        moreTextBox.KeyDown += OnFilterTextKeyDown;
                        moreTextBox.TextChanged += OnFilterTextChanged;
                        filterDropDown.Items.Add(moreTextBox);

                        filterDropDown.Items.Add(new System.Windows.Forms.ToolStripSeparator());

                        _toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                        // The preset Tag holds a boxed int that OnDatePresetClick casts back: 0
                        // day, 1 week, 2 month, -1 clear.
                        _toolStripMenuItem.Tag = 0;
                        _toolStripMenuItem.Text = AppPaths.Localizer.GetText("panel.filterMenu.dayToDate");
                        _toolStripMenuItem.Click += OnDatePresetClick;
                        filterDropDown.Items.Add(_toolStripMenuItem);

                        _toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                        _toolStripMenuItem.Tag = 1;
                        _toolStripMenuItem.Text = AppPaths.Localizer.GetText("panel.filterMenu.weekToDate");
                        _toolStripMenuItem.Click += OnDatePresetClick;
                        filterDropDown.Items.Add(_toolStripMenuItem);

                        _toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                        _toolStripMenuItem.Tag = 2;
                        _toolStripMenuItem.Text = AppPaths.Localizer.GetText("panel.filterMenu.monthToDate");
                        _toolStripMenuItem.Click += OnDatePresetClick;
                        filterDropDown.Items.Add(_toolStripMenuItem);

                        _toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                        _toolStripMenuItem.Tag = -1;
                        _toolStripMenuItem.Text = AppPaths.Localizer.GetText("panel.filterMenu.Clear");
                        _toolStripMenuItem.Click += OnDatePresetClick;
                        filterDropDown.Items.Add(_toolStripMenuItem);

                        Hashtable _filterValues2 = ValuesNeeded(this.Index);
                        if (_filterValues2.ContainsKey(FilterOperator.Greater))
                        {
                            moreTextBox.Text = _filterValues2[FilterOperator.Greater].ToString();
                        }

                        if (_filterValues2.ContainsKey(FilterOperator.Less))
                        {
                            lessTextBox.Text = _filterValues2[FilterOperator.Less].ToString();
                        }

                        break;
                }


                // The renderer is set again on each show, so the menu follows the current theme.
                filterDropDown.Renderer = Theming.MenuRenderer.GetInstance();

                filterDropDown.Show(position);


            }
            catch (Exception)
            {
            }
        }

        private void OnDatePresetClick(object sender, System.EventArgs e)
        {
            filterChanged = true;
            System.Windows.Forms.ToolStripMenuItem _tsmi = sender as System.Windows.Forms.ToolStripMenuItem;
            if (_tsmi == null) return;
            if (_tsmi.Tag == null) return;

            DateTime _serverTime = Utils.GetServerTime();

            lessTextBox.Text = _serverTime.AddDays(1).ToShortDateString();
            if ((int)_tsmi.Tag == 0)
            {
                moreTextBox.Text = _serverTime.AddDays(-1).ToShortDateString();
            }
            else if ((int)_tsmi.Tag == 1)
            {

                moreTextBox.Text = _serverTime.AddDays(-7).ToShortDateString();
            }
            else if ((int)_tsmi.Tag == 2)
            {
                moreTextBox.Text = _serverTime.AddMonths(-1).ToShortDateString();
            }
            else if ((int)_tsmi.Tag == -1)
            {
                lessTextBox.Text = "";
                moreTextBox.Text = "";
            }


            // Closing raises the Closed handler, and because filterChanged is already set it sends
            // the new Date filter through FilterUpdated.
            filterDropDown.Close();
        }

        private void OnFilterTextChanged(object sender, System.EventArgs e)
        {
            System.Windows.Forms.ToolStripTextBox _tstb = sender as System.Windows.Forms.ToolStripTextBox;
            if (_tstb != null)
            {
                double _val;
                // Outside Date mode, text that does not parse as a double returns early without
                // marking the filter as changed or recolouring the label.
                if (CurrentFilterMode != ValueFormat.Date && !string.IsNullOrEmpty(_tstb.Text) && !double.TryParse(_tstb.Text, out _val))
                {
                    allowFilterUpdate = true;
                    return;
                }
                filterChanged = true;
                // The boxes are told apart by the Name given when they were created ("less" or
                // "more"); a label turns MediumBlue while its box has text and grey when empty.
                if (_tstb.Name == "less")
                {
                    if (string.IsNullOrEmpty(_tstb.Text))
                        ((System.Windows.Forms.ToolStripDropDownItem)filterDropDown.Items[0]).ForeColor = System.Drawing.Color.Gray;
                    else
                        ((System.Windows.Forms.ToolStripDropDownItem)filterDropDown.Items[0]).ForeColor = System.Drawing.Color.MediumBlue;
                    return;
                }
                if (_tstb.Name == "more")
                {
                    if (string.IsNullOrEmpty(_tstb.Text))
                        ((System.Windows.Forms.ToolStripDropDownItem)filterDropDown.Items[2]).ForeColor = System.Drawing.Color.Gray;
                    else
                        ((System.Windows.Forms.ToolStripDropDownItem)filterDropDown.Items[2]).ForeColor = System.Drawing.Color.MediumBlue;
                }
            }
        }

        private void OnFilterTextKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Enter closes the menu, which applies the filter through the Closed handler; Up and
            // Down move focus between the two boxes and select their text.
            if (e.KeyCode == System.Windows.Forms.Keys.Enter)
                filterDropDown.Close();
            else if (e.KeyCode == System.Windows.Forms.Keys.Down || e.KeyCode == System.Windows.Forms.Keys.Up)
            {
                if (moreTextBox.Focused)
                {
                    lessTextBox.Focus();
                    lessTextBox.SelectAll();
                }
                else
                {
                    moreTextBox.Focus();
                    moreTextBox.SelectAll();
                }
            }
        }

        private void OnFilterItemCheckedChanged(object sender, EventArgs e)
        {
            // Raised at once on each toggle, so checking several items sends several updates;
            // filterChanged is set after the call.
            if (FilterUpdated != null)
                FilterUpdated(this.Index, GetFilterValues(), true);
            filterChanged = true;
        }

        private void OnCheckAllClick(object sender, EventArgs e)
        {
            // The item text holds the toggle state. Setting Checked on each value item fires
            // OnFilterItemCheckedChanged once per item that changes, so a Check all over 20
            // unchecked values sends 20 updates.
            if (checkAllItem.Text == "Check all")
            {
                checkAllItem.Text = "Uncheck all";
                for (int i = 0; i < filterDropDown.Items.Count - 2; i++)
                    ((System.Windows.Forms.ToolStripMenuItem)filterDropDown.Items[i]).Checked = true;
            }
            else
            {
                checkAllItem.Text = "Check all";
                for (int i = 0; i < filterDropDown.Items.Count - 2; i++)
                    ((System.Windows.Forms.ToolStripMenuItem)filterDropDown.Items[i]).Checked = false;
            }
        }

        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }
        public int DecimalPlaces
        {
            get { return decimalPlaces; }
            set { decimalPlaces = value; }
        }
        public bool InheritsFilterRule
        {
            get { return inheritsFilterRule; }
            set { inheritsFilterRule = value; }
        }

        #endregion Filtering
    }

    //============================================================================
    //========                     Column Group                           ========
    //============================================================================
    public class HotKeyGroup
    {

        private string groupName;
        private readonly KeyBinding hotKey;

        /// <summary>
        /// The name can be changed later through GroupName, but the key binding is set only here
        /// and stays the same for the object's lifetime.
        /// </summary>
        public HotKeyGroup(string Group, KeyBinding HotKey)
        {
            GroupName = Group;
            hotKey = HotKey;
        }

        public string GroupName
        {
            get { return groupName; }
            set { groupName = value; }
        }


        public KeyBinding HotKey
        {
            get { return hotKey; }
        }
    }
    public class FilterRow : DataGridViewRow
    {
        public FilterRow()
        {

        }
    }
}
