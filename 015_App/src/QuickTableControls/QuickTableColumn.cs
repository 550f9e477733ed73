/*
 * Models one column of a table owned by an IColumnSource: its colours and cached brushes,
 * alignment string formats, visibility, totals settings and an optional formula script, plus one
 * static filter drop-down shared by every column. ShowFilterMenu tags the shared menu with a
 * column and rebuilds it according to filterMode, either as checkable distinct values or as two
 * bound text boxes, each pre-filled from the parent's textBoxColumn_ValuesNeeded. Checking a value
 * pushes conditions to the parent at once through UpdateFilter. Text-box edits only raise the
 * static filterChanged flag, and ApplyFilter sends their conditions when the menu closes.
 * Properties and callBack carry settings to and from a property editor, WriteXml and ReadXml
 * persist the script-related settings, and ProcessCommand drives filtering and sorting from named
 * commands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Linq;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.gui.element;
using Svg;
using Highlight;
using Runtime.Shared;
using AccountSelection;
using App.Panels;
using Controls2;
using Core2;
using Instruments2;
using OrderEntry2;
using Resources;
using TableAlerts;
using App.Shared;
using Condition2 = OrderTypes.Condition;
using ConditionOperator = OrderTypes.ComparisonOperator;
using ColumnKind = AccountSelection.ColumnAlignment2;

namespace QuickTableControls {
    /// <summary>
    /// Class holds information about particalar column
    /// </summary>
    public partial class QuickTableColumn : IPropertyProvider, IDisposable, ICommandHandler<com.TalnoNor.Trading.controls.QuickTableColumnCommand>
    , IChartQuantityHost
    {
        #region Color
        /// <summary>
        /// Fore colour for rising values, stored in foreColor rather than columnForeColor. The
        /// setter turns both Color.Empty and any colour whose ARGB value is 0 into Color.Empty, so
        /// either one means "no override".
        /// </summary>
        public Color ValueUpForeColor
        {
            get
            {
                return foreColor;
            }
            set
            {
                if (value.IsEmpty || value.ToArgb() == 0)
                    foreColor = Color.Empty;
                else
                    foreColor = value;
            }
        }
        /// <summary>
        /// Color of numerical ValueUp.
        /// </summary>
        public Color ValueUpBackColor
        {
            get
            {
                return valueUpBackColor;
            }
            set
            {
                // Stored as given; unlike the fore colour, a zero-ARGB colour is not turned into
                // Color.Empty.
                valueUpBackColor = value;
            }
        }
        /// <summary>
        /// Fore colour for falling values. It uses the same rule as ValueUpForeColor: an empty
        /// colour or one with an ARGB of 0 is stored as Color.Empty.
        /// </summary>
        public Color ValueDownForeColor
        {
            get
            {
                return valueDownForeColor;
            }
            set
            {
                if (value.IsEmpty || value.ToArgb() == 0)
                    valueDownForeColor = Color.Empty;
                else
                    valueDownForeColor = value;
            }
        }
        /// <summary>
        /// Color of numerical ValueDown.
        /// </summary>
        public Color ValueDownBackColor
        {
            get
            {
                return valueDownBackColor;
            }
            set
            {
                // Stored as given, with no normalisation.
                valueDownBackColor = value;
            }
        }
        #endregion


        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled = value;
            }
        }
        public bool Frozen
        {
            get
            {
                return frozen;
            }
            set
            {
                frozen = value;
            }
        }
        public int Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
            }
        }
        public double Weight
        {
            get
            {
                return relativeWeight;
            }
            set
            {
                relativeWeight = value;
            }
        }
        /// <summary>
        /// Dispose sets this to null, so a disposed column no longer refers to its renderer.
        /// </summary>
        public CellStyle CellRenderer
        {
            get
            {
                return cellRenderer;
            }
            set
            {
                cellRenderer = value;
            }
        }
        /// <summary>
        /// Optional paint delegate that receives the graphics, this column, a font, a brush, the
        /// cell rectangle and a string format; the property only stores it.
        /// </summary>
        public Action<Graphics, QuickTableColumn, Font, Brush, Rectangle, StringFormat> PaintCell
        {
            get
            {
                return paintCell;
            }
            set { paintCell = value; }
        }
        /// <summary>
        /// Column-wide text colour. Each assignment replaces foreBrush, and Color.Empty leaves the
        /// brush null, so a null brush marks "no column colour".
        /// </summary>
        public Color ForeColor
        {
            get
            {
                return columnForeColor;
            }
            set
            {
                columnForeColor = value;
                // Disposing the old brush before making a new one keeps repeated assignments from
                // piling up GDI brushes; the null check covers the first assignment.
                foreBrush?.Dispose();
                if (value == Color.Empty)
                    foreBrush = null;
                else foreBrush = new SolidBrush(value);
            }
        }




        /// <summary>
        /// Column background colour; it keeps backBrush in step the same way ForeColor keeps
        /// foreBrush.
        /// </summary>
        public Color BackColor
        {
            get
            {
                return backColor;
            }
            set
            {
                backColor = value;
                // Releases the previous brush before replacing it, as the ForeColor setter does.
                backBrush?.Dispose();
                if (value == Color.Empty)
                    backBrush = null;
                else backBrush = new SolidBrush(value);
            }
        }
        /// <summary>
        /// Each assignment replaces SeparatorBrush with a new SolidBrush, or with null for
        /// Color.Empty.
        /// </summary>
        public Color SeparatorColor
        {
            get
            {
                return separatorColor;
            }
            set
            {
                separatorColor = value;
                if (value == Color.Empty)
                    SeparatorBrush = null;
                else SeparatorBrush = new SolidBrush(value);
            }
        }
        public SolidBrush SeparatorBrush
        {
            get { return separatorBrush; }
            // The private setter means only SeparatorColor can change the brush.
            private set { separatorBrush = value; }
        }



        /// <summary>
        /// Sets the header's columnt alignment.
        /// </summary>
        public DataGridViewContentAlignment HeaderAlignment
        {
            get
            {
                return headerAlignment;
            }
            set
            {
                headerAlignment = value;
                // Rebuilding the cached format on every assignment keeps headerStringFormat
                // matching the alignment value.
                headerStringFormat = CreateStringFormat(value);
            }
        }

        /// <summary>
        /// Value column column's cell alignment or mode.
        /// </summary>
        public DataGridViewContentAlignment CellAlignment
        {
            get
            {
                return cellAlignment;
            }
            set
            {
                cellAlignment = value;
                // The cell string format is rebuilt here, so cellStringFormat follows
                // CellAlignment whenever this setter is used.
                cellStringFormat = CreateStringFormat(value);
            }
        }

        /// <summary>
        /// Specifying index of this column. The lover this index the nearer to left of table the column is.
        /// </summary>
        public int DisplayIndex
        {
            get
            {
                return displayIndex;
            }
            set
            {
                displayIndex = value;
            }
        }

        /// <summary>
        /// Gets or Sets column's header text.
        /// </summary>
        public String HeaderText
        {
            get
            {
                return headerText;
            }
            set
            {
                headerText = value;
            }
        }



        /// <summary>
        /// Gets or sets column's visible property.
        /// </summary>
        public bool Visible
        {
            get { return visible; }
            set 
            { 
                if (visible != value)
                {
                    visible = value;
                    // Index resolves the position lazily through tableColumns.IndexOf, so a column
                    // not yet in the parent's list yields -1 and no notification is sent.
                    if (parentTable != null && Index >= 0)
                    {
                        parentTable.CallColumnVisibleChanged(Index);
                        // Only showing a column adds its index; hiding it does not remove the
                        // index from MonitoringNewColumns.
                        if (value)
                            parentTable.MonitoringNewColumns.Add(Index);
                    }
                }
            }
        }

        /// <summary>
        /// Read-only; the constructor sets it and Dispose clears it to null.
        /// </summary>
        public IColumnSource ParentTable
        {
            get
            {
                return parentTable;
            }
        }

        /// <summary>
        /// Constructor for columns.
        /// </summary>
        /// <param name="table">Owner of the column.</param>
        public QuickTableColumn(IColumnSource table)
        {
            foreColor = Color.Empty;
            valueDownForeColor = Color.Empty;
            enabled = true;
            columnForeColor = Color.Empty;
            backColor = Color.Empty;
            separatorColor = Color.Empty;
            cellAlignment = DataGridViewContentAlignment.MiddleCenter;
            displayIndex = -1;
            weight = 100;
            headerText = "";
            name = "";
            cellBounds = Rectangle.Empty;
            visible = true;
            // -1 makes the Index getter look up the position on its first read.
            index = -1;
            isSortable = true;
            totalCounts = new Dictionary<string, int>();
            totalSums = new Dictionary<string, double>();
            totalAverages = new Dictionary<string, double>();
            totalAllowed = true;
            prefix = "";
            formulaPrecision = 2;
            aggregatedPrice = true;
            // table may be null; Visible, Index and the filter code check parentTable before using
            // it.
            parentTable = table;
        }

        /// <summary>
        /// Builds the single filter menu that all columns share. CloseOnClick is false so checking
        /// values keeps the menu open, Closed commits range filters through ApplyFilter, and Opened
        /// sets the initial focus.
        /// </summary>
        static QuickTableColumn()
        {
            filterChanged = false;
            filterEnabled = true;
            lessItem = null;
            moreItem = null;
            filterMenu = new FilterContextMenu();
            filterMenu.CloseOnClick = false;
            filterMenu.Closed += OnFilterMenuClosed;
            filterMenu.Opened += OnFilterMenuOpened;
        }
        /// <summary>
        /// Localises the items that ShowFilterMenu has just built. In ByComparison mode it focuses
        /// the upper-bound box when that box already has text and the lower-bound box otherwise,
        /// then clears filterChanged so that only edits made after opening count.
        /// </summary>
        private static void OnFilterMenuOpened(object sender, EventArgs e)
        {
            ChartActionToolStrip.LocalizeItems(filterMenu.Items);

            QuickTableColumn column = filterMenu.Tag as QuickTableColumn;
            if (column != null)
            {
                switch (column.filterMode)
                {
                    case ValuesNeededMode.ByValue:
                        break;
                    case ValuesNeededMode.ByComparison:
                        // lessItem and moreItem are left over from the last range-mode build, so
                        // they are null-checked here in case no such build has happened.
                        if (moreItem != null && !string.IsNullOrEmpty(moreItem.GetValue()))
                        {
                            moreItem.Focus();
                        }
                        else if (lessItem != null)
                        {
                            lessItem.Focus();
                        }
                        break;
                    default:
                        break;
                }
            }
            // Clearing the flag here keeps a change recorded in an earlier session, or by
            // UpdateFilter, from being applied when this menu closes.
            filterChanged = false;
        }
        /// <summary>
        /// Closing the menu, including the close that the Return key triggers, is what commits
        /// range filters.
        /// </summary>
        private static void OnFilterMenuClosed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            ApplyFilter();
        }
        /// <summary>
        /// Sends range conditions to the parent only when filtering is enabled, a parent exists,
        /// something changed since opening and the mode is not ByValue. ByValue choices have
        /// already been pushed one by one through UpdateFilter, which is why that mode is skipped
        /// here.
        /// </summary>
        private static void ApplyFilter()
        {
            QuickTableColumn filterColumn = filterMenu.Tag as QuickTableColumn;
            if (filterColumn != null)
            {
                // OnFilterTextChanged clears filterEnabled around its warning box and the
                // reopening of the menu, so any close during that sequence applies nothing.
                if (filterEnabled && filterColumn.parentTable != null)
                {
                    if (filterChanged)
                    {
                        if (filterColumn.filterMode != ValuesNeededMode.ByValue)
                        {
                            // Inside this branch the mode is never ByValue, so the third argument
                            // always evaluates to false.
                            filterColumn.parentTable.textBoxColumn_FilterUpdated(filterColumn.Index, filterColumn.GetFilterConditions(), filterColumn.filterMode == ValuesNeededMode.ByValue);
                        }
                    }
                }
            }
            // The tag is cleared whatever happened, so after closing the menu refers to no column.
            filterMenu.Tag = null;
        }
        /// <summary>
        /// Turns the shared menu's current state into conditions for this column. In ByValue mode
        /// each checked item before the first separator yields an Equal condition on its Tag. In
        /// the range modes the lessItem text yields a GreaterOrEqual condition and the moreItem
        /// text a LessOrEqual one; for example, lessItem "10" with moreItem empty gives the single
        /// condition column &gt;= "10". Any other mode, or no conditions at all, returns null.
        /// </summary>
        private List<Condition2> GetFilterConditions()
        {
            List<Condition2> conds = new List<Condition2>();

            switch (filterMode)
            {
                case ValuesNeededMode.ByValue:
                    for (int i = 0; i < filterMenu.Items.Count; i++)
                    {
                        // The separator ends the value items; the Clear command follows it and is
                        // never turned into a condition.
                        if (filterMenu.Items[i] is ToolStripSeparator)
                        {
                            break;
                        }
                        else if (((ToolStripMenuItem)filterMenu.Items[i]).Checked == true)
                        {
                            // Tag holds the full original value, because the visible text may be
                            // cut short or replaced by the empty-value placeholder.
                            conds.Add(new ColumnCondition(parentTable.tableColumns.IndexOf(this), ConditionOperator.Equal, ((ToolStripMenuItem)filterMenu.Items[i]).Tag.ToString()));
                        }
                    }
                    break;
                case ValuesNeededMode.ByComparison:
                    // Requires lessItem and moreItem to have been built by a ShowFilterMenu call
                    // in a range mode; neither is null-checked here.
                    if (!string.IsNullOrEmpty(lessItem.GetValue()))
                    {
                        conds.Add(new ColumnCondition(Index, ConditionOperator.GreaterOrEqual, lessItem.GetValue()));
                    }
                    if (!string.IsNullOrEmpty(moreItem.GetValue()))
                    {
                        conds.Add(new ColumnCondition(Index, ConditionOperator.LessOrEqual, moreItem.GetValue()));
                    }
                    break;
                // Dates are handled exactly like numbers here, as lower and upper bounds taken
                // from the two text boxes.
                case ValuesNeededMode.ByDate:
                    if (!string.IsNullOrEmpty(lessItem.GetValue()))
                    {
                        conds.Add(new ColumnCondition(Index, ConditionOperator.GreaterOrEqual, lessItem.GetValue()));
                    }
                    if (!string.IsNullOrEmpty(moreItem.GetValue()))
                    {
                        conds.Add(new ColumnCondition(Index, ConditionOperator.LessOrEqual, moreItem.GetValue()));
                    }
                    break;
                default:
                    return null;
            }

            // An empty list becomes null, so the parent sees the same value as for a cleared
            // filter.
            if (conds.Count > 0)
            {
                return conds;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Opens this column's filter at the current mouse position.
        /// </summary>
        public void ShowFilterMenu()
        {
            ShowFilterMenu(Cursor.Position, this);
        }
        /// <summary>
        /// Rebuilds the shared menu for the given column and shows it at position. The old items
        /// are disposed, new ones are built for the column's filterMode, the themed renderer is
        /// applied and Show is called last. Any exception is swallowed, and a null column returns
        /// without changing the menu.
        /// </summary>
        public static void ShowFilterMenu(Point position, QuickTableColumn column)
        {
            try
            {
                if (column == null)
                {
                    return;
                }
                filterMenu.AutoSize = true;
                filterMenu.Tag = column;
                // Copying the items into an array before clearing lets the loop dispose each old
                // item without walking the live collection.
                ToolStripItem[] oldItems = new ToolStripItem[filterMenu.Items.Count];
                filterMenu.Items.CopyTo(oldItems, 0);
                filterMenu.Items.Clear();
                foreach (ToolStripItem oldItem in oldItems)
                    oldItem.Dispose();

                switch (column.filterMode)
                {
                    case ValuesNeededMode.ByValue:
                        {
                            ToolStripMenuItem menuItem;
                            // With false, the parent returns a hashtable keyed by this column's
                            // distinct values. The keys are converted to strings and sorted with
                            // the default string comparison.
                            Hashtable hashtableTags = column.ParentTable.textBoxColumn_ValuesNeeded(column.ParentTable.tableColumns.IndexOf(column), false);
                            List<string> stringList = new List<string>();

                            ArrayList resultList = new ArrayList(hashtableTags.Keys);
                            for (int i = 0; i < resultList.Count; i++)
                            {
                                stringList.Add(resultList[i].ToString());
                            }
                            stringList.Sort();

                            for (int i = 0; i < stringList.Count; i++)
                            {
                                // The break happens only once i exceeds maxFilterItems, so up to
                                // maxFilterItems + 1 values are listed; with maxFilterItems 100,
                                // indices 0 through 100 give 101 items.
                                if (i > column.maxFilterItems) break;

                                string text = stringList[i];
                                // Text longer than 50 characters shows its first 50 characters
                                // followed by "...". Empty or single-space values show a localised
                                // placeholder instead, while Tag keeps the original value.
                                if (text.Length > 50)
                                    text = text.Substring(0, 50) + "...";
                                if (string.IsNullOrEmpty(text) || text == " ")
                                    text = Charting.Localization2.Translate("QuickTable.filterMenu.EmptyItem");
                                menuItem = new ToolStripMenuItem(text);
                                menuItem.Tag = stringList[i];
                                menuItem.CheckOnClick = true;
                                // A value is pre-checked only when its hashtable entry is a boxed
                                // bool equal to true; any other entry leaves the item unchecked.
                                if (hashtableTags[stringList[i]] is bool && (bool)hashtableTags[stringList[i]] == true)
                                {
                                    menuItem.Checked = true;
                                }

                                filterMenu.Items.Add(menuItem);
                                // The handler is attached after Checked is set, so pre-checking an
                                // item does not send an UpdateFilter.
                                menuItem.CheckedChanged += OnFilterValueCheckedChanged;
                            }
                            // This separator is the boundary that GetFilterConditions and
                            // OnClearFilterClick stop at.
                            filterMenu.Items.Add(new ToolStripSeparator());

                            menuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.filterMenu.Clear"), null);
                            menuItem.Click += new EventHandler(OnClearFilterClick);
                            filterMenu.Items.Add(menuItem);
                            break;
                        }
                    case ValuesNeededMode.ByComparison:
                        {
                            // Range mode uses a fixed layout: a 199x92 menu with no padding, and
                            // two 167x25 items, each split into a 39-wide label and a 120-wide
                            // text box.
                            filterMenu.AutoSize = false;
                            filterMenu.Size = new Size(199, 92);
                            filterMenu.Padding = new Padding(0);

                            lessItem = new LabeledTextBoxItem(Charting.Localization2.Translate("panel.filterMenu.less"));
                            lessItem.AutoSize = false;
                            lessItem.Size = new Size(167, 25);
                            lessItem.Margin = new Padding(-18, 15, -2, 8);
                            lessItem.GetLabeledTextBox().Size = new Size(167, 25);

                            lessItem.GetLabeledTextBox().SetLabelSize(new Size(39, 25));
                            lessItem.GetLabeledTextBox().SetTextBoxSize(new Size(120, 25));
                            lessItem.AddKeyDownHandler(new KeyEventHandler(OnFilterKeyDown));
                            filterMenu.Items.Add(lessItem);

                            moreItem = new LabeledTextBoxItem(Charting.Localization2.Translate("panel.filterMenu.more"));
                            moreItem.AutoSize = false;
                            moreItem.Size = new Size(167, 25);
                            moreItem.Margin = new Padding(-18, 0, -2, 0);
                            moreItem.GetLabeledTextBox().Size = new Size(167, 25);

                            moreItem.GetLabeledTextBox().SetLabelSize(new Size(39, 25));
                            moreItem.GetLabeledTextBox().SetTextBoxSize(new Size(120, 25));
                            moreItem.AddKeyDownHandler(new KeyEventHandler(OnFilterKeyDown));
                            filterMenu.Items.Add(moreItem);

                            // With true, the parent returns the current bounds keyed by operator.
                            // LessOrEqual pre-fills moreItem and GreaterOrEqual pre-fills
                            // lessItem, the reverse of the mapping in GetFilterConditions.
                            Hashtable htTags = column.ParentTable.textBoxColumn_ValuesNeeded(column.Index, true);
                            if (htTags.ContainsKey(ConditionOperator.LessOrEqual))
                            {
                                moreItem.SetValue(htTags[ConditionOperator.LessOrEqual].ToString());
                            }
                            if (htTags.ContainsKey(ConditionOperator.GreaterOrEqual))
                            {
                                lessItem.SetValue(htTags[ConditionOperator.GreaterOrEqual].ToString());
                            }
                            // The validators are attached after the pre-fill, so loading the
                            // existing bounds neither triggers the numeric check nor marks the
                            // filter as changed.
                            lessItem.TextChanged += OnFilterTextChanged;
                            moreItem.TextChanged += OnFilterTextChanged;
                            break;
                        }
                    // Uses the same layout as ByComparison with before and after labels. No
                    // TextChanged validator is attached, so date text is not checked as a number
                    // and filterChanged is raised only by key presses in OnFilterKeyDown.
                    case ValuesNeededMode.ByDate:
                        {
                            filterMenu.AutoSize = false;
                            filterMenu.Size = new Size(199, 92);
                            filterMenu.Padding = new Padding(0);

                            lessItem = new LabeledTextBoxItem(Charting.Localization2.Translate("panel.filterMenu.before"));
                            lessItem.AddKeyDownHandler(new KeyEventHandler(OnFilterKeyDown));
                            lessItem.AutoSize = false;
                            lessItem.Size = new Size(167, 25);
                            lessItem.Margin = new Padding(-18, 15, -2, 8);
                            lessItem.GetLabeledTextBox().Size = new Size(167, 25);

                            lessItem.GetLabeledTextBox().SetLabelSize(new Size(39, 25));
                            lessItem.GetLabeledTextBox().SetTextBoxSize(new Size(120, 25));

                            filterMenu.Items.Add(lessItem);

                            moreItem = new LabeledTextBoxItem(Charting.Localization2.Translate("panel.filterMenu.after"));
                            moreItem.AutoSize = false;
                            moreItem.Size = new Size(167, 25);
                            moreItem.Margin = new Padding(-18, 0, -2, 0);
                            moreItem.GetLabeledTextBox().Size = new Size(167, 25);

                            moreItem.GetLabeledTextBox().SetLabelSize(new Size(39, 25));
                            moreItem.GetLabeledTextBox().SetTextBoxSize(new Size(120, 25));
                            moreItem.AddKeyDownHandler(new KeyEventHandler(OnFilterKeyDown));
                            filterMenu.Items.Add(moreItem);

                            Hashtable valuesForFiltering = column.ParentTable.textBoxColumn_ValuesNeeded(column.Index, true);
                            if (valuesForFiltering.ContainsKey(ConditionOperator.LessOrEqual))
                            {
                                moreItem.SetValue(valuesForFiltering[ConditionOperator.LessOrEqual].ToString());
                            }
                            if (valuesForFiltering.ContainsKey(ConditionOperator.GreaterOrEqual))
                            {
                                lessItem.SetValue(valuesForFiltering[ConditionOperator.GreaterOrEqual].ToString());
                            }
                            break;
                        }
                }

                // The renderer is reassigned on every show.
                filterMenu.Renderer = App.Runtime.ThemedMenuRenderer.Instance;

                filterMenu.Show(position);

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Validates a range text box as a number with Double.TryParse under the current culture. A
        /// lone "-" passes so that a negative number can be typed. Text that fails is cleared after
        /// a warning, the menu is reopened and the method returns without marking a change.
        /// Accepted text sets filterChanged, and the item chosen by the sender's Name is recoloured
        /// gray when the box is empty or blue otherwise.
        /// </summary>
        private static void OnFilterTextChanged(object sender, EventArgs e)
        {
            ToolStripItem tsi;
            tsi = sender as LabeledTextBoxItem;

            if (tsi != null)
            {
                double num;
                if (!string.IsNullOrEmpty(tsi.Text) && !Double.TryParse(tsi.Text, out num) && (tsi.Text != "-"))
                {
                    // The spot to reopen at is taken before the warning box: the menu's top-left
                    // corner while it is visible, otherwise the mouse position.
                    Point p = filterMenu != null && filterMenu.Visible ? new Point(filterMenu.Left, filterMenu.Top) : Cursor.Position;
                    filterEnabled = false;
                    AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("table.QuickTableColumn.filter.NumericNeeded"),
                            Charting.Localization2.Translate("table.QuickTableColumn.filter.ErrorMessageBoxHeader"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.Warning,
                            true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);

                    tsi.Text = string.Empty;
                    // The column comes from the menu tag, so the reopened menu is rebuilt for
                    // whichever column is still tagged.
                    ShowFilterMenu(p, filterMenu.Tag as QuickTableColumn);
                    filterEnabled = true;
                    return;
                }

                filterChanged = true;
                if (tsi.Name == "less")
                {
                    if (string.IsNullOrEmpty(tsi.Text))
                    {
                        filterMenu.Items[0].ForeColor = Color.Gray;
                    }
                    else
                    {
                        filterMenu.Items[0].ForeColor = Color.MediumBlue;
                    }
                }
                else
                {
                    if (tsi.Name == "more")
                    {
                        if (string.IsNullOrEmpty(tsi.Text))
                        {
                            filterMenu.Items[2].ForeColor = Color.Gray;
                        }
                        else
                        {
                            filterMenu.Items[2].ForeColor = Color.MediumBlue;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Return closes the menu, which applies the filter through the Closed handler. Up or Down
        /// moves focus to the other text box and selects its text. Any other key marks the filter
        /// as changed, which is why ProcessCommand sends Keys.Control after filling a box.
        /// </summary>
        private static void OnFilterKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                filterMenu.Close();
                return;
            }
            else if ((e.KeyCode == Keys.Down || e.KeyCode == Keys.Up))
            {
                if (moreItem.Focused)
                {
                    lessItem.Focus();
                    lessItem.SelectAll();
                }
                else
                {
                    moreItem.Focus();
                    moreItem.SelectAll();
                }
            }
            else
            {
                filterChanged = true;
            }
        }
        /// <summary>
        /// Unchecks every value item before the separator, then sends a clear with null conditions.
        /// Each item that was checked also raises CheckedChanged, so per-item updates reach the
        /// parent before the final clear.
        /// </summary>
        private static void OnClearFilterClick(object sender, EventArgs e)
        {
            for (int i = 0; i < filterMenu.Items.Count; i++)
            {
                if (filterMenu.Items[i] is ToolStripSeparator)
                {
                    break;
                }
                ((ToolStripMenuItem)filterMenu.Items[i]).Checked = false;
            }

            UpdateFilter(filterMenu.Tag as QuickTableColumn, true);
        }
        /// <summary>
        /// Every check or uncheck of a value item is sent to the parent at once.
        /// </summary>
        private static void OnFilterValueCheckedChanged(object sender, EventArgs e)
        {
            UpdateFilter(filterMenu.Tag as QuickTableColumn, false);
        }
        /// <summary>
        /// Pushes this column's conditions to the parent immediately, using its position from
        /// IndexOf; isClear sends null instead. filterChanged is set even when no column is tagged.
        /// </summary>
        private static void UpdateFilter(QuickTableColumn column, bool isClear)
        {
            if (column != null)
            {
                if (column.ParentTable != null)
                {
                    column.ParentTable.textBoxColumn_FilterUpdated(column.ParentTable.tableColumns.IndexOf(column), isClear ? null : column.GetFilterConditions(), false);
                }
            }
            filterChanged = true;
        }

        /// <summary>
        /// Index of colum in tabel not depends on sorting.
        /// </summary>
        public int Index
        {
            get
            {
                if (index != -1)
                {
                    return index;
                }
                if (parentTable == null)
                {
                    return -1;
                }
                index = parentTable.tableColumns.IndexOf(this);
                return index;
            }
        }
        /// <summary>
        /// Clears the cached position; call it after the parent's tableColumns changes, otherwise
        /// Index keeps returning the old position.
        /// </summary>
        public void ResetIndex()
        {
            index = -1;
        }

        public bool Hidden
        {
            get
            {
                return hidden;
            }
            set
            {
                hidden = value;
            }
        }
        public bool AutoGenerated
        {
            get
            {
                return autoGenerated;
            }
            set
            {
                autoGenerated = value;
            }
        }
        /// <summary>
        /// Specifies column colored by value mode.
        /// </summary>
        /// <value>The column coloring.</value>
        public com.TalnoNor.Trading.gui.element.ColouringModes ColouringMode
        {
            get
            {
                return colouringMode;
            }
            set
            {
                colouringMode = value;
            }
        }

        /// <summary>
        /// Type of column total.
        /// </summary>
        /// <value>The type of the column total.</value>
        public TotalAggregation TotalType
        {
            get
            {
                return totalType;
            }
            set
            {
                totalType = value;
            }
        }

        /// <summary>
        /// Column's total text.
        /// </summary>
        public string TotalText
        {
            get
            {
                return totalText;
            }
            set
            {
                totalText = value;
            }
        }

        /// <summary>
        /// Column's calculated value format template. Samlpe {0} = {1:## 000.00}
        /// </summary>
        public string Prefix
        {
            get
            {
                return prefix;
            }
            set
            {
                prefix = value;
            }
        }

        /// <summary>
        /// Sets count how many digits after point a value will be displayed. Used for calculated columns, with DisplayType == Formula
        /// </summary>
        public int FormulaPrecision
        {
            get
            {
                return formulaPrecision;
            }
            set
            {
                formulaPrecision = value;
            }
        }

        /// <summary>
        /// Any columnMode other than 0 counts as a formula column.
        /// </summary>
        public bool IsFormulaColumn
        {
            get
            {
                return columnMode != 0;
            }
        }





        /// <summary>
        /// Specifies column formula script ('Custum' display type).
        /// </summary>
        public IColumnScript ColumnScript
        {
            get
            {
                return columnScript;
            }
            set
            {
                if (scriptHandle != null)
                {
                    scriptHandle.Dispose();
                    scriptHandle = null;
                }
                columnScript = value;
                if (value != null)
                {
                    scriptHandle = ColumnScripts.Create(value);
                    if (scriptHandle != null)
                    {
                        List<String> columnNames = new List<string>();
                        // Requires parentTable whenever a non-null script yields a handle, because
                        // the column names are read from it.
                        for (int i = 0; i < parentTable.tableColumns.Count; i++)
                        {
                            columnNames.Add(Charting.Localization2.TranslateIn(parentTable.tableColumns[i].name, "en"));
                        }
                        // When the existing parameters are not ColumnScriptParameters, a new empty
                        // set replaces them before the names are added.
                        ColumnScriptParameters setparams = columnScript.GetParameters() as ColumnScriptParameters;
                        if (setparams == null)
                        {
                            setparams = new ColumnScriptParameters();
                        }
                        setparams.ColumnNames = columnNames.ToArray();
                        columnScript.SetParameters(setparams);
                        scriptHandle.Init(columnScript);
                    }
                }
                else
                {
                    scriptChanged = true;
                }
            }
        }

        /// <summary>
        /// Reloads the current script only when its full path equals fileName. The project is
        /// looked up first by the file name without its extension and then by the script's previous
        /// name; if both lookups fail, ColumnScript ends up null.
        /// </summary>
        public void LoadColumnScript(String fileName)
        {
            if (columnScript != null && columnScript.GetFullPath() == fileName)
            {
                String col = columnScript.GetName();
                ColumnScript = ColumnScripts.FindProject(Path.GetFileNameWithoutExtension(fileName));
                if (ColumnScript == null)
                {
                    ColumnScript = ColumnScripts.FindProject(col);
                }
            }
        }




        /// <summary>
        /// Creates new object with columns properties of caller.
        /// </summary>
        /// <returns></returns>
        public object Clone(IColumnSource quickTable = null)
        {
            return new QuickTableColumn(parentTable)
            {
                HeaderText = this.HeaderText,
                ForeColor = this.ForeColor,
                BackColor = this.BackColor,
                Visible = this.visible,
                Hidden = this.Hidden,
                name = this.name,
                HeaderAlignment = this.HeaderAlignment,
                CellAlignment = this.CellAlignment,
                cellRenderer = this.cellRenderer,
                Format = this.Format,
                filterMode = this.filterMode,
                IsEditable = this.IsEditable,
                ColouringMode = this.colouringMode,
                showTotal = this.showTotal,
                totalAllowed = this.totalAllowed,
                TotalText = this.totalText,
                TotalType = this.TotalType,
                columnMode = this.columnMode,
                FormulaPrecision = this.FormulaPrecision,
                Prefix = this.Prefix,
                DisplayIndex = this.DisplayIndex,
                columnScript = this.columnScript,
                ValueUpForeColor = this.ValueUpForeColor,
                ValueUpBackColor = this.valueUpBackColor,
                ValueDownForeColor = this.ValueDownForeColor,
                ValueDownBackColor = this.ValueDownBackColor,
                hideColorProperties = this.hideColorProperties,
                resourceHandle = this.resourceHandle,
                columnKind = this.columnKind,
                ShowAggregated = this.ShowAggregated,
                AggregatedPrice = this.AggregatedPrice
            };
        }

        /// <summary>
        /// Properieties for visual property changing
        /// </summary>
        public virtual ArrayList Properties
        {
            get
            {
                var arr = new ArrayList();
                if (IsFormulaColumn) arr.AddRange(ProperiesCustom);
                if (ColumnScript != null && ColumnScript.GetColumnType() == ColumnScriptKind.FromCSV)
                    return arr;

                var generalSeparatorGroon = "#2#" + Charting.Localization2.Translate("table.QuickTableColumn.generalSeparatorGroup");

                if (!hideColorProperties)
                {
                    PropertyItem propertyInfo;
                    propertyInfo = new PropertyItem("columnColors", new ColorPair(BackColor, ForeColor), 183, "property.colors_param");
                    propertyInfo.ParentGroup = generalSeparatorGroon;
                    arr.Add(propertyInfo);

                    // The colouring choices 0 None, 1 byDifference and 2 bySign are cast to
                    // ColouringModes in callBack. The up and down colour pairs depend on that
                    // choice and are enabled only when ColouringMode is not 0.
                    if (filterMode == ValuesNeededMode.ByComparison && !ParentTable.disableColoringMode_columnProperty)
                    {
                        propertyInfo = new PropertyItem("ColouringMode", (Int32)ColouringMode, 185, "property.appearance");
                        propertyInfo.ArgAsObject = new object[3] { 
                        new Utils.ComboItem(Charting.Localization2.Translate("property.None"), 0),
                        new Utils.ComboItem(Charting.Localization2.Translate("property.byDifference"), 1),
                        new Utils.ComboItem(Charting.Localization2.Translate("property.bySign"), 2)};
                        propertyInfo.ParentGroup = generalSeparatorGroon;
                        propertyInfo.DependentNames.AddRange(new string[] { "property.valueUpColors","property.valueDownColors" });
                        propertyInfo.HasDependents = true;
                        arr.Add(propertyInfo);

                        propertyInfo = new PropertyItem("property.valueUpColors", new ColorPair(ValueUpBackColor, ValueUpForeColor), 183, "property.colors_param");
                        propertyInfo.ParentGroup = generalSeparatorGroon;
                        propertyInfo.Tag = 0;
                        propertyInfo.Enabled = ColouringMode != 0;
                        arr.Add(propertyInfo);

                        propertyInfo = new PropertyItem("property.valueDownColors", new ColorPair(ValueDownBackColor, ValueDownForeColor), 183, "property.colors_param");
                        propertyInfo.ParentGroup = generalSeparatorGroon;
                        propertyInfo.Tag = 0;
                        propertyInfo.Enabled = ColouringMode != 0;
                        arr.Add(propertyInfo);
                    }
                }

                if (filterMode == ValuesNeededMode.ByComparison && !ShowAggregated)
                {
                    var totalSeparatorGroupName = "#3#" + Charting.Localization2.Translate("table.QuickTableColumn.totalSeparatorGroup");

                    PropertyItem propertyInfo;

                    // The totals items are put in the hidden category unless both the parent and
                    // this column allow totals.
                    propertyInfo = new PropertyItem("ShowTotal", showTotal, 4, parentTable.AllowTotal && totalAllowed ? "property.appearance" : "property.hidden");
                    propertyInfo.EditorKind = ChartStyles.PropertyEditorKind.EnableDependents;
                    propertyInfo.ParentGroup = totalSeparatorGroupName;
                    propertyInfo.DependentNames.AddRange(new string[] { "TotalType" });
                    arr.Add(propertyInfo);

                    // Quantity columns label total choice 0 as net quantity instead of sum.
                    var summText = columnKind == ColumnKind.Quantity ? "property.NetQty" : "property.Sum";
                    propertyInfo = new PropertyItem("TotalType", (Int32)TotalType, 185, parentTable.AllowTotal && totalAllowed ? "property.appearance" : "property.hidden");
                    // The total type can be edited only while ShowTotal is on.
                    propertyInfo.IsEditable = showTotal;
                    propertyInfo.ParentGroup = totalSeparatorGroupName;
                    propertyInfo.ArgAsObject = new object[4] {
                        new Utils.ComboItem(Charting.Localization2.Translate(summText), 0),
                        new Utils.ComboItem(Charting.Localization2.Translate("property.Average"), 1),
                        new Utils.ComboItem(Charting.Localization2.Translate("property.Number"), 2),
                        new Utils.ComboItem(Charting.Localization2.Translate("property.AbsoluteSum"), 3)};
                    arr.Add(propertyInfo);
                }
                // Aggregated columns get the aggregated-price switch and never the totals items,
                // because of the earlier !ShowAggregated test.
                if (ShowAggregated)
                {
                    PropertyItem propertyInfo;
                    propertyInfo = new PropertyItem("panel.FilledOrders.Price.Property.Aggregated", AggregatedPrice, 4, "property.appearance");
                    propertyInfo.ParentGroup = generalSeparatorGroon;
                    propertyInfo.Description = Charting.Localization2.Translate("panel.FilledOrders.Price.Property.Aggregated.descr");
                    arr.Add(propertyInfo);
                }

                return arr;
            }
        }

        /// <summary>
        /// Gets or sets the generated column properties
        /// </summary>
        /// <value>
        /// The properties.
        /// </value>
        protected virtual ArrayList ProperiesCustom
        {
            get
            {
                var arr = new ArrayList();
                var state = "property.hidden";
                if (Utils.IsDebug || global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SCRIPT_BUILDER"))
                {
                    state = "property.appearance";
                }
                var prop = new PropertyItem("property.columnScript", ColumnScript, 189, state);
                var panelEditor = parentTable.ParentApplicationPanelNew;
                if (panelEditor != null)
                {
                    prop.GroupKey = panelEditor.ToString();
                }
                prop.ParentGroup = "#0#" + Charting.Localization2.Translate("property.columnScriptSeparatorGroup");
                prop.EditorKind = ChartStyles.PropertyEditorKind.ShowDependents;
                prop.DependentNames.AddRange(new string[] { "Font", "property.ContentAlignment",
                                                                "columnColors","ColouringMode",
                                                                "property.valueUpColors","property.valueDownColors", "ShowTotal" });
                arr.Add(prop);


                var headertGroupName = "#1#" + Charting.Localization2.Translate("table.QuickTableColumn.headerSeparatorGroup");
                prop = new PropertyItem("HeaderText", HeaderText, 3, "property.appearance");
                prop.ParentGroup = headertGroupName;
                arr.Add(prop);

                return arr;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this columns supports aggregation.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is aggregated; otherwise, <c>false</c>.
        /// </value>
        public bool ShowAggregated
        {
            get { return showAggregated; }
            set { showAggregated = value; }
        }
        public bool AggregatedPrice
        {
            get { return aggregatedPrice; }
            set { aggregatedPrice = value; }
        }

        /// <summary>
        /// Applies edited values back by looking up each name from Properties, and any name that is
        /// absent is skipped. In each ColorPair, SecondColor goes to a back colour and FirstColor
        /// to a fore colour, through the setters, so brushes are rebuilt.
        /// </summary>
        public void callBack(ArrayList properties)
        {
            var firstCol = PropertyItem.Find(properties, "HeaderText");

            if (firstCol != null && IsFormulaColumn)
            {
                HeaderText = (String)firstCol.Value;
            }

            firstCol = PropertyItem.Find(properties, "columnColors");

            if (firstCol != null && firstCol.Value is ColorPair)
            {
                ColorPair colorPair = (ColorPair)firstCol.Value;
                BackColor = colorPair.SecondColor;
                ForeColor = colorPair.FirstColor;

            }
            firstCol = PropertyItem.Find(properties, "property.valueUpColors");

            if (firstCol != null && firstCol.Value is ColorPair)
            {
                ColorPair colorPair = (ColorPair)firstCol.Value;
                ValueUpBackColor = colorPair.SecondColor;
                ValueUpForeColor = colorPair.FirstColor;
            }

            firstCol = PropertyItem.Find(properties, "property.valueDownColors");

            if (firstCol != null && firstCol.Value is ColorPair)
            {
                ColorPair colorPair = (ColorPair)firstCol.Value;
                ValueDownBackColor = colorPair.SecondColor;
                ValueDownForeColor = colorPair.FirstColor;
            }

            firstCol = PropertyItem.Find(properties, "ColouringMode");
            if (firstCol != null)
            {
                // The double cast unboxes to Int32 first, so the editor must return a boxed int;
                // any other boxed type throws InvalidCastException.
                this.ColouringMode = (ColouringModes)(Int32)firstCol.Value;
            }

            firstCol = PropertyItem.Find(properties, "ShowTotal");
            if (firstCol != null)
            {
                // Assigns the field directly, so no setter logic runs.
                this.showTotal = (Boolean)firstCol.Value;
            }

            firstCol = PropertyItem.Find(properties, "TotalType");
            if (firstCol != null)
            {
                this.TotalType = (TotalAggregation)(Int32)firstCol.Value;
            }

            firstCol = PropertyItem.Find(properties, "TotalText");
            if (firstCol != null)
            {
                TotalText = (String)firstCol.Value;
            }

            firstCol = PropertyItem.Find(properties, "panel.FilledOrders.Price.Property.Aggregated");
            if (firstCol != null)
            {
                // Stays false unless the column shows aggregated values, whatever the editor
                // returned.
                this.AggregatedPrice = (Boolean)firstCol.Value && this.ShowAggregated;
            }

            if (IsFormulaColumn)
            {
                firstCol = PropertyItem.Find(properties, "property.columnScript");
                if (firstCol != null)
                {
                    // Assigning the field directly bypasses the ColumnScript setter, so no new
                    // handle is created and no parameters are set here.
                    columnScript = firstCol.Value as IColumnScript;
                }
            }
        }
        /// <summary>
        /// Releases resourceHandle when it is disposable, then the fore and back brushes. Assigning
        /// ColumnScript = null goes through the setter, which disposes the script handle. The
        /// parent and the cell renderer are then cleared.
        /// </summary>
        public void Dispose()
        {
            (resourceHandle as IDisposable)?.Dispose();
            resourceHandle = null;
            foreBrush?.Dispose();
            foreBrush = null;
            backBrush?.Dispose();
            backBrush = null;
            ColumnScript = null;
            parentTable = null;
            CellRenderer = null;
        }
        public override string ToString()
        {
            // Returns the header text, which is the empty string from the constructor until set.
            return HeaderText;
        }

        /// <summary>
        /// Writes the column mode as an integer, the script's file name without its extension (or
        /// an empty string when there is no script), the prefix and the formula precision.
        /// </summary>
        public void WriteXml(XmlElement columnElement)
        {
            columnElement.SetAttribute("ColumnMode", ((Int32)columnMode).ToString());
            columnElement.SetAttribute("ColumnScript", ColumnScript != null ? Path.GetFileNameWithoutExtension(ColumnScript.GetFileName()) : "");
            columnElement.SetAttribute("Prefix", Prefix);
            columnElement.SetAttribute("FormulaPrecision", FormulaPrecision.ToString());
        }
        /// <summary>
        /// Reads back the script, the prefix and the precision. A script name that FindProject
        /// cannot resolve leaves the current script unchanged. FormulaPrecision uses int.Parse,
        /// which throws on non-integer text.
        /// </summary>
        public void ReadXml(XmlNode columnNode)
        {
            XmlAttribute filePathAttribute = (XmlAttribute)columnNode.Attributes.GetNamedItem("ColumnScript");
            if (filePathAttribute != null)
            {
                var valueOne = ColumnScripts.FindProject(filePathAttribute.Value);
                if (valueOne != null)
                {
                    // Goes through the setter, so the script gets a new handle initialised with
                    // the parent's column names.
                    ColumnScript = valueOne;
                }
            }


            filePathAttribute = (XmlAttribute)columnNode.Attributes.GetNamedItem("Prefix");
            if (filePathAttribute != null)
            {
                Prefix = filePathAttribute.Value;
            }

            filePathAttribute = (XmlAttribute)columnNode.Attributes.GetNamedItem("FormulaPrecision");
            if (filePathAttribute != null)
            {
                FormulaPrecision = int.Parse(filePathAttribute.Value);
            }
        }


        /// <summary>
        /// parameters[0] is the target column, which need not be this one. SetFilter opens that
        /// column's menu at the cursor and stops if the menu did not appear. A range label in
        /// parameters[1] fills the matching text box with parameters[2] and fakes a key press to
        /// set filterChanged; any other name checks or unchecks the value item with that text from
        /// bool.Parse. Closing the menu then applies the filter. A name that matches no item
        /// throws.
        /// </summary>
        public void ProcessCommand(com.TalnoNor.Trading.controls.QuickTableColumnCommand command, params object[] parameters)
        {
            var column = (QuickTableColumn)parameters[0];
            switch (command)
            {
                case com.TalnoNor.Trading.controls.QuickTableColumnCommand.SetFilter:
                    column.ShowFilterMenu();
                    if (!filterMenu.Visible) return;
                    var filterName = (string)parameters[1];
                    var filterState = (string)parameters[2];
                    var items = filterMenu.Items.Cast<ToolStripItem>().ToList();
                    if (filterName == Charting.Localization2.Translate("panel.filterMenu.less") ||
                        filterName == Charting.Localization2.Translate("panel.filterMenu.more") ||
                        filterName == Charting.Localization2.Translate("panel.filterMenu.before") ||
                        filterName == Charting.Localization2.Translate("panel.filterMenu.after"))
                    {
                        items.OfType<LabeledTextBoxItem>().First(i => i.Label == filterName).SetValue(filterState);
                        OnFilterKeyDown(this, new KeyEventArgs(Keys.Control));
                    }
                    else
                    {
                        ((ToolStripMenuItem)items.FirstOrDefault(i => i.Text == filterName)).Checked = bool.Parse(filterState);
                    }
                    filterMenu.Close();
                    break;
                // Requires the parent to be a QuickTable. Sorting by the column already sorted
                // flips the direction, while a new column keeps the current direction; for
                // example, column 3 ascending becomes column 3 descending, and a later Sort on
                // column 5 also sorts descending.
                case com.TalnoNor.Trading.controls.QuickTableColumnCommand.Sort:
                    var qt = column.ParentTable as QuickTable;

                    // The sort change is wrapped in IsLiveUpdating true and then false.
                    qt.IsLiveUpdating = true;
                    if (qt.SortColumnIndex == column.Index)
                        qt.sortDescending = !qt.sortDescending;

                    qt.SortColumnIndex = column.Index;
                    qt.IsLiveUpdating = false;
                    break;
            }
        }

        /// <summary>
        /// Maps a command name to the enum with Enum.TryParse, which is case-sensitive. A name that
        /// does not parse is ignored, and a numeric string that parses to an undefined value
        /// matches no case.
        /// </summary>
        public void ProcessCommand(string command, params object[] parameters)
        {
            com.TalnoNor.Trading.controls.QuickTableColumnCommand colCommand;
            if (Enum.TryParse<com.TalnoNor.Trading.controls.QuickTableColumnCommand >(command, out colCommand))
                ProcessCommand(colCommand, parameters);
        }
    }

}
