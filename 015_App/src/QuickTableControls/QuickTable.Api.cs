using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Accounts;
using AccountSelection;
using com.TalnoNor.Trading.util;

namespace QuickTableControls
{
    /// <summary>
    /// What the rows, the comparer and the panels ask of the table that none of its pieces
    /// declares: the sort and group settings, the column lists under their other names, the
    /// row counts, the theme, and the callbacks a panel can plug in.
    /// </summary>
    public partial class QuickTable : App.Shared.IIdentifiedItem
    {
        public delegate bool GroupTotalHandler(GroupRow groupRow, QuickTableColumn column, out double totalValue, out string formatedTotalValue);

        public delegate bool ColumnTotalHandler(QuickTableColumn column, out double totalValue, out string formatedTotalValue, int totalCount, double totalSum, double totalAbsSum);

        private int sortColumn = -1;
        private bool sortAscendingOrder = true;
        private bool groupAscending = true;
        private bool refilterPending;

        private Action<QuickTable> firstPaintCallback;
        private AmountTextHandler countLabelChanged;
        private GroupTotalHandler groupTotalProvider;
        private ColumnTotalHandler columnTotalProvider;
        private Func<string, string> groupKeyFormatter;
        private Action<QuickTable, CancelEventArgs> beforeContextMenuShow;

        /// <summary>Draws over a row after the table has drawn it.</summary>
        public event Action<Graphics, TableRow> PaintRow;

        /// <summary>Raised after the table has been painted.</summary>
        public event PaintEventHandler OnPaintTable;

        public event EventHandler TableDoubleClick;

        /// <summary>The sort type of each column, in binding order.</summary>
        public QuickTableComparingType[] ColumnDataTypes
        {
            get { return comparingTypes; }
        }

        /// <summary>The column the rows are sorted by; -1 leaves them in the order they came.</summary>
        public int SortColumnIndex
        {
            get { return sortColumn; }
            set
            {
                sortColumn = value;
                CollectUpdateColumns();
            }
        }

        public bool SortAscending
        {
            get { return sortAscendingOrder; }
            set { sortAscendingOrder = value; }
        }

        /// <summary>The order of the groups when the rows are grouped (SortColumnIndex2).</summary>
        public bool GroupAscending
        {
            get { return groupAscending; }
            set { groupAscending = value; }
        }

        /// <summary>A row change resorts the rows (when a sort column is set).</summary>
        public bool AutoSort
        {
            get { return autoSort; }
            set { autoSort = value; }
        }

        /// <summary>Set when a changed row may no longer be in its sorted place.</summary>
        public bool NeedsResort
        {
            get { return sortPending; }
            set { sortPending = value; }
        }

        /// <summary>Set when a changed row may have to be shown or hidden by the filters.</summary>
        public bool NeedsRefilter
        {
            get { return refilterPending; }
            set { refilterPending = value; }
        }

        public bool IsDisposing
        {
            get { return Disposing || disposed; }
        }

        /// <summary>Items to dispose once the live update ends.</summary>
        public List<IDisposable> PendingDisposals
        {
            get { return pendingDisposables; }
        }

        /// <summary>Columns refreshed on every update, also when hidden: the watched set CollectUpdateColumns
        /// makes (selected, alert, sort and grouping columns, columns of active conditions).</summary>
        public List<int> AlwaysUpdatedColumns
        {
            get { return internalColumnIds; }
        }

        public ContextMenuStrip ColumnsMenu
        {
            get { return columnMenu; }
        }

        public bool AllowSorting
        {
            get { return allowSorting; }
            set { allowSorting = value; }
        }

        /// <summary>Counts rows: all rows shown, the item rows, the visible item rows, the search matches or the selected rows.</summary>
        public int CountRowsOfKind(ColumnSearchMode kind)
        {
            int count = 0;
            lock (rowsByItemId)
            {
                for (int i = 0; i < rows.Count; i++)
                {
                    TableRow row = rows[i];
                    bool isItem = !(row is GroupRow) && row.Item != null;
                    switch (kind)
                    {
                        case ColumnSearchMode.All:
                            if (row.ParentExpanded && row.Visible && row.IsMatch)
                                count++;
                            break;
                        case ColumnSearchMode.Items:
                            if (isItem)
                                count++;
                            break;
                        case ColumnSearchMode.Visible:
                            if (isItem && row.Visible)
                                count++;
                            break;
                        case ColumnSearchMode.Matches:
                            if (isItem && row.Visible && row.IsMatch)
                                count++;
                            break;
                        case ColumnSearchMode.Selected:
                            if (isItem && selectedItemIds.Contains(row.Item.ItemId))
                                count++;
                            break;
                    }
                }
            }
            return count;
        }

        /// <summary>LastRow counts the item rows (the ones a row limit trims), NotModifiableRow the visible ones.</summary>
        public int CountRowsOfKind(RowKind kind)
        {
            switch (kind)
            {
                case RowKind.LastRow:
                    return CountRowsOfKind(ColumnSearchMode.Items);
                case RowKind.Selected:
                    return CountRowsOfKind(ColumnSearchMode.Selected);
                default:
                    return CountRowsOfKind(ColumnSearchMode.Visible);
            }
        }

        /// <summary>The nearest column left of the given one (in display order) that is shown.</summary>
        private QuickTableColumn FindPreviousVisibleColumn(QuickTableColumn column, ColumnSearchMode mode)
        {
            QuickTableColumn previous = null;
            foreach (QuickTableColumn candidate in displayOrderColumns)
            {
                if (candidate == column)
                    return previous;
                if (mode != ColumnSearchMode.Visible || (candidate.Visible && !candidate.Hidden))
                    previous = candidate;
            }
            return null;
        }

        /// <summary>
        /// Takes the row height and the client size again after the font or the size changed; the scroll place is
        /// clamped after the next paint, as after a removal, so a taller table shows its first rows again.
        /// </summary>
        private void RecalculateVisibleRows()
        {
            clientWidth = ClientSize.Width;
            clientHeight = ClientSize.Height;
            visibleRowCount = rowHeight > 0 ? Math.Max(0, clientHeight / rowHeight - (showHeader ? 1 : 0)) : 0;
            if (tableView != null)
            {
                tableView.AfterRefresh = ScrollToCurrent;
                tableView.HasToUpdateSize = true;
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            RecalculateVisibleRows();
        }

        /// <summary>Takes the table colours of the current theme.</summary>
        public virtual void ThemeChanged()
        {
            com.TalnoNor.Trading.ThemeColors colors = App.Runtime.ThemeManager.Instance.ActiveTheme.Colors;
            // A palette that leaves the row colour empty (light) shows the table's own background under its rows.
            backgroundColor = colors.TableRowBackColor.IsEmpty ? colors.TableBackcolor : colors.TableRowBackColor;
            BackColor = backgroundColor;
            ForeColor = colors.TableForeColor;
            textBrush = new SolidBrush(colors.TableForeColor);
            tableBackBrush = new SolidBrush(colors.TableBackcolor);
            HeaderBackColor = colors.TableHeaderBackColor;
            HeaderForeColor = colors.TableHeaderForeColor;
            HeaderTextColor = colors.TableHeaderForeColor;
            AlternateRowBackColor = colors.TableAlternativeRowBackColor;
            HoverBackColor = colors.TableHoveredBackgroundColor;
            HoverTextColor = colors.TableForeColor;
            SeparatorColor = colors.TableGridColor;
            gridPen = new Pen(colors.TableGridColor);
            BorderColor = colors.QuickTable_BorderColor;
            GroupBackColor = colors.TableGroupRowDefaultBackgroundColor;
            groupHotBrush = new SolidBrush(colors.TableGroupRowHoverBackgroundColor);
            groupPen = new Pen(colors.TableGroupRowDefaultBorderColor);
            groupHotPen = new Pen(colors.TableGroupRowHoverBorderColor);
            groupTextBrush = new SolidBrush(colors.TableGroupForeColor);
            GroupHeaderBackColor = colors.TableGroupRowDefaultBackgroundColor;
            TotalRowBackColor = colors.TableTotalBackColor;
            FooterBackColor = colors.TableTotalBackColor;
            SelectedRowBackColor = colors.TableSelectionBackColor;
            FocusRectangleColor = colors.TableEditingCellBorderColor;
            hoverRowPen = new Pen(colors.TableHoveredBorderColor);
            activeCellPen = new Pen(colors.TableEditingCellBorderColor);
            highlightBackColor = colors.TableValueBlueBackColor;
            shadedBackColor = colors.TableAlternativeBackgroundColor;
            clearBackground = true;
            if (tableView != null)
                tableView.NeedsRedraw = true;
        }

        /// <summary>
        /// The shared images and pens of all tables: sort arrows, filter mark, group expanders, the empty table's image.
        /// The images are blank placeholders.
        /// </summary>
        private static void LoadThemeResources()
        {
            com.TalnoNor.Trading.ThemeColors colors = App.Runtime.ThemeManager.Instance.ActiveTheme.Colors;
            sortAscendingImage = new Bitmap(8, 8);
            sortAscendingHotImage = new Bitmap(8, 8);
            sortDescendingImage = new Bitmap(8, 8);
            sortDescendingHotImage = new Bitmap(8, 8);
            filterImage = new Bitmap(8, 8);
            filterHotImage = new Bitmap(8, 8);
            expandedImage = new Bitmap(9, 9);
            expandedHotImage = new Bitmap(9, 9);
            collapsedImage = new Bitmap(9, 9);
            collapsedHotImage = new Bitmap(9, 9);
            emptyImage = new Bitmap(32, 32);
            expanderPen = new Pen(colors.TableParentRowExpandCollapseDefaultColor);
            expanderHotPen = new Pen(colors.TableParentRowExpandCollapseHoverColor);
            dragPen = new Pen(colors.QuickTable_ColumnResizeActiveColor);
            dragTargetPen = new Pen(colors.QuickTable_ColumnResizeActiveColor, 2f);
            alternateTextBrush = new SolidBrush(colors.TableAlternativeRowForeColor);
            expandedGroupTextBrush = new SolidBrush(colors.TableExpandedGroupForeColor);
        }
    }
}
