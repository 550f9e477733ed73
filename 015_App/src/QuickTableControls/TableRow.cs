/*
 * A table row bound to one item: it holds the row's cells, colours and brushes, and its place in a
 * parent/child tree. The constructor builds cells for the table's columns and registers the row as
 * the item's listener. updateItem only marks the row dirty and may flag a resort. RefreshColumns
 * later pulls the values into cells, applies change colouring, then runs alerts and updates the
 * filter state. SetParent and AdoptChildRows link rows into the tree, and Expand and Collapse set
 * the children's visibility. Detach undoes the item link and disposes the item, or queues the
 * disposal while the table is live updating.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using AccountSelection;
using Accounts;
using com.TalnoNor.Trading.gui.element;
using com.TalnoNor.Trading.util;
using __nea952cebd9d84b68f296905b;

namespace QuickTableControls
{
    public partial class TableRow : IItemListener, CellBase
    {
        public string Guid
        {
            get { return _guid; }
        }

        /// <summary>
        /// The row itself has no text when treated as a cell.
        /// </summary>
        string CellBase.Text
        {
            get { return string.Empty; }
        }

        public Color BackColor
        {
            get { return _backColor; }
            // A brush is built only when the colour actually changes. Color.Empty drops the brush
            // instead of creating one.
            set
            {
                if (_backColor == value)
                    return;
                _backColor = value;
                if (value == Color.Empty)
                {
                    _backBrush = null;
                    return;
                }
                _backBrush = new SolidBrush(value);
            }
        }

        public Color ForeColor
        {
            get { return _foreColor; }
            set
            {
                if (_foreColor == value)
                    return;
                _foreColor = value;
                if (value == Color.Empty)
                {
                    _foreBrush = null;
                    return;
                }
                _foreBrush = new SolidBrush(value);
            }
        }

        public bool IsShown
        {
            get { return _isShown; }
            // The shown state is mirrored onto the item's IsDisplayed so the item sees the row's
            // state.
            set
            {
                _isShown = value;
                if (_item != null)
                    _item.IsDisplayed = value;
            }
        }

        public bool NeedsRefresh
        {
            get { return _needsRefresh; }
            // Only a real change marks the row dirty; assigning the current value again does
            // nothing.
            set
            {
                if (_needsRefresh != value)
                {
                    _needsRefresh = value;
                    _isDirty = true;
                }
            }
        }

        /// <summary>
        /// When the parent row already exists, this row is linked to it at once. Otherwise the id
        /// is stored in _parentId, and the parent's AdoptChildRows can pick the row up later.
        /// </summary>
        public void SetParent(string parentId, bool resortSubRows = true)
        {
            TableRow parent = _table.FindRow(parentId);
            if (parent != null)
            {
                bool hadChildren = parent.HasChildren;
                parent._children.Add(this);
                _parent = parent;
                // A first child or an expanded parent is re-expanded, which makes the new child
                // visible along with its siblings. A collapsed parent is collapsed again so the
                // new child starts hidden.
                if (!hadChildren || parent.IsExpanded)
                    parent.Expand();
                else
                    parent.Collapse();
                if (resortSubRows)
                    _table.SortRows();
            }
            else
            {
                _parentId = parentId;
            }
        }

        public void AdoptChildRows()
        {
            // Rows waiting on this row's ItemId, set by SetParent when the parent was not yet
            // found, become its children. The table is then resorted and the row expanded.
            List<TableRow> children = _table.Rows.Where(row => row._parentId == _item.ItemId).ToList();
            children.ForEach(row => row._parent = this);
            _children.AddRange(children);
            _table.SortRows();
            Expand();
        }

        public bool HasChildren
        {
            get { return _children.Count > 0; }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            protected set { _isExpanded = value; }
        }

        public virtual void Expand()
        {
            // Children inherit the row's own visibility, so expanding a hidden row keeps its
            // children hidden. Only direct children are touched; GroupRow overrides this to
            // recurse.
            for (int i = 0; i < _children.Count; i++)
                _children[i]._isVisible = _isVisible;
            IsExpanded = true;
        }

        public void Collapse()
        {
            // Only direct children are hidden, and their own IsExpanded flags are kept, so
            // re-expanding restores them as they were.
            for (int i = 0; i < _children.Count; i++)
                _children[i]._isVisible = false;
            IsExpanded = false;
        }

        public void ToggleExpand()
        {
            if (IsExpanded)
            {
                Collapse();
                return;
            }
            Expand();
        }

        public Rectangle ExpanderBounds
        {
            // This is an 11x11 box 8 pixels from the left, centred vertically. For example, Bounds
            // at Top 100 with Height 20 gives Top 100 + (20 - 11) / 2 = 104 by integer division.
            get { return new Rectangle(Bounds.Left + 8, Bounds.Top + (Bounds.Height - 11) / 2, 11, 11); }
        }

        public TableRow(ITableItem item, QuickTable table)
        {
            _backColor = Color.Empty;
            _foreColor = Color.Empty;
            _isActive = true;
            _filterState = true;
            _filterFlag = true;
            _isVisible = true;
            _isSelectable = true;
            _children = new List<TableRow>();
            // _table and _item are set before InitCells, which reads the table's columns. A null
            // item, as GroupRow passes, skips the item link and listener registration.
            _guid = GuidFactory.NewGuid();
            _table = table;
            _item = item;
            _cells = new CellCollection(item);
            TableItemBase tableItem = item as TableItemBase;
            if (tableItem != null)
            {
                tableItem.Row = this;
                if (tableItem.NeedsColorReset)
                    tableItem.ResetColors(null);
            }
            InitCells();
            // The listener is added last, once the cells exist for updates to land in.
            if (item != null)
                item.addItemListener(this);
        }

        public void Detach()
        {
            if (_item != null)
            {
                TableItemBase tableItem = _item as TableItemBase;
                if (tableItem != null)
                {
                    tableItem.Row = null;
                    // With no table or a disposing table, the item is marked detached, and
                    // RefreshColumns then ignores it.
                    if (_table == null || _table.IsDisposing)
                        tableItem.IsDetached = true;
                }
                _item.removeItemListener(this);
                IDisposable disposable = _item as IDisposable;
                if (disposable != null)
                {
                    // While the table is live updating, disposal is queued in PendingDisposals
                    // instead of happening now.
                    if (_table.IsLiveUpdating)
                    {
                        _table.PendingDisposals.Add(disposable);
                        return;
                    }
                    disposable.Dispose();
                }
            }
        }

        public void updateItem(ITableItem item)
        {
            // Only flags are set here; the cells are refreshed later by RefreshColumns. A resort
            // is requested only when AutoSort is on and a sort column is chosen.
            _isDirty = true;
            _valuesChanged = true;
            if (_table.AutoSort && _table.SortColumnIndex != -1)
                _table.NeedsResort = true;
        }

        public void RefreshColumns(ITableItem item)
        {
            List<int> columns = new List<int>();
            for (int i = 0; i < _cells.ColumnCount; i++)
            {
                QuickTableColumn column = _table.tableColumns[i];
                // && binds tighter than ||, so a column in AlwaysUpdatedColumns is included even
                // when it is disabled, hidden or a formula column. Formula columns are still
                // skipped by the overload below.
                if (column.Enabled && !column.Hidden && !column.IsFormulaColumn || _table.AlwaysUpdatedColumns.Contains(i))
                    columns.Add(i);
            }
            RefreshColumns(item, columns.ToArray(), true);
        }

        /// <summary>
        /// Sets a numeric cell's colours from its column's ColouringMode. On a fresh change
        /// (recolor false), colours come from the new value or from its move against prevValue, and
        /// the direction is stored in the cell. With recolor true, the stored direction is used to
        /// repaint.
        /// </summary>
        public void ApplyColouring(int columnIndex, double value, double prevValue, bool recolor = false)
        {
            QuickTableColumn column = _table.tableColumns[columnIndex];
            QuickTableCell cell = _cells[columnIndex, true];
            Color backColor = Color.Empty;
            Color foreColor = Color.Empty;
            if (recolor)
            {
                if (column.ColouringMode == ColouringModes.Signed)
                {
                    if (cell.ChangeDirection > 0)
                    {
                        backColor = column.ValueUpBackColor;
                        foreColor = column.ValueUpForeColor;
                    }
                    else if (cell.ChangeDirection < 0)
                    {
                        backColor = column.ValueDownBackColor;
                        foreColor = column.ValueDownForeColor;
                    }
                    else
                    {
                        GetSignedColours(cell, column, value, out backColor, out foreColor);
                    }
                }
                else if (column.ColouringMode == ColouringModes.Previous)
                {
                    if (cell.ChangeDirection > 0)
                    {
                        backColor = column.ValueUpBackColor;
                        foreColor = column.ValueUpForeColor;
                    }
                    else if (cell.ChangeDirection < 0)
                    {
                        backColor = column.ValueDownBackColor;
                        foreColor = column.ValueDownForeColor;
                    }
                }
            }
            else
            {
                // The direction is cleared first, so a Previous-mode value equal to its
                // predecessor ends with direction 0 and no colour.
                cell.ChangeDirection = 0;
                if (column.ColouringMode == ColouringModes.Signed)
                {
                    GetSignedColours(cell, column, value, out backColor, out foreColor);
                }
                else if (column.ColouringMode == ColouringModes.Previous)
                {
                    if (value > prevValue)
                    {
                        backColor = column.ValueUpBackColor;
                        foreColor = column.ValueUpForeColor;
                        cell.ChangeDirection = 1;
                    }
                    else if (value < prevValue)
                    {
                        backColor = column.ValueDownBackColor;
                        foreColor = column.ValueDownForeColor;
                        cell.ChangeDirection = -1;
                    }
                }
            }

            // Recolouring writes even empty colours, which wipes stale ones. A fresh change only
            // paints non-empty colours, so an unchanged result keeps the cell's current colours.
            if (recolor)
            {
                cell.FillColor = backColor;
                cell.HighlightColor = foreColor;
                return;
            }
            if (!backColor.IsEmpty)
                cell.FillColor = backColor;
            if (!foreColor.IsEmpty)
                cell.HighlightColor = foreColor;
        }

        /// <summary>
        /// The sign of value picks the up or down colours, unless value equals the column's Weight.
        /// For example, with Weight 0, a value of 5 goes up, -3 goes down, and 0 clears the cell's
        /// colours. The clearing branch leaves ChangeDirection as it was.
        /// </summary>
        private static void GetSignedColours(QuickTableCell cell, QuickTableColumn column, double value, out Color newBackColor, out Color newForeColor)
        {
            if (column.Weight != value && value > 0d)
            {
                newBackColor = column.ValueUpBackColor;
                newForeColor = column.ValueUpForeColor;
                cell.ChangeDirection = 1;
                return;
            }
            if (column.Weight != value && value < 0d)
            {
                newBackColor = column.ValueDownBackColor;
                newForeColor = column.ValueDownForeColor;
                cell.ChangeDirection = -1;
                return;
            }
            newBackColor = Color.Empty;
            newForeColor = Color.Empty;
            cell.FillColor = Color.Empty;
            cell.HighlightColor = Color.Empty;
        }

        public void RefreshColumns(ITableItem item, int[] columnsToUpdate, bool checkAlerts)
        {
            // Null or detached items are ignored, so a row refreshed after Detach has no effect.
            if (item == null)
                return;
            if (item is TableItemBase && ((TableItemBase)item).IsDetached)
                return;

            for (int i = 0; i < columnsToUpdate.Length; i++)
            {
                int columnIndex = columnsToUpdate[i];
                if (columnIndex < _table.tableColumns.Count && !_table.tableColumns[columnIndex].IsFormulaColumn)
                {
                    try
                    {
                        // The old text and value are read before RefreshCell replaces them, and
                        // change is judged on the text alone.
                        string oldText = _cells[columnIndex, false].Text;
                        object oldValue = _cells[columnIndex, false].Value;
                        _cells.RefreshCell(columnIndex);
                        QuickTableCell cell = _cells[columnIndex, true];
                        string newText = cell.Text;
                        object newValue = cell.Value;
                        bool changed = newText != oldText;
                        ColouringModes mode = _table.tableColumns[columnIndex].ColouringMode;
                        // On a cell's first refresh in Previous mode there is no real earlier
                        // value, so no change colour is shown.
                        if (cell.IsInitial)
                        {
                            cell.IsInitial = false;
                            if (mode == ColouringModes.Previous)
                                changed = false;
                        }
                        if (mode != ColouringModes.None && changed)
                        {
                            // Null values count as 0, and the casts unbox, so the boxed type must
                            // match the column type. String and DateTime columns get no change
                            // colouring. An exception is caught per column, so the later columns
                            // still refresh.
                            switch (_table.ColumnDataTypes[columnIndex])
                            {
                                case QuickTableComparingType.Double:
                                case QuickTableComparingType.AbsDouble:
                                    ApplyColouring(columnIndex, newValue == null ? 0d : (double)newValue, oldValue == null ? 0d : (double)oldValue, false);
                                    break;
                                case QuickTableComparingType.Int:
                                    ApplyColouring(columnIndex, newValue == null ? 0d : (int)newValue, oldValue == null ? 0d : (int)oldValue, false);
                                    break;
                                case QuickTableComparingType.Long:
                                    ApplyColouring(columnIndex, newValue == null ? 0d : (long)newValue, oldValue == null ? 0d : (long)oldValue, false);
                                    break;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }

            if (checkAlerts)
            {
                _table.AlertSettings.Apply(item);
                TableItemBase tableItem = item as TableItemBase;
                if (tableItem == null)
                    return;
                bool isAllowed = tableItem.AlertVisible;
                bool matchesFilter = tableItem.FilterVisible;
                // A row passes only when both the alert rules and the filter allow it. A change in
                // that result asks the table to refilter, except during live updating. _filterFlag
                // keeps the filter match by itself.
                bool isVisible = isAllowed & matchesFilter;
                if (_filterState != isVisible && !_table.IsLiveUpdating)
                    _table.NeedsRefilter = true;
                _filterState = isVisible;
                _filterFlag = matchesFilter;
            }
        }

        public void RequestRedraw()
        {
            // Redrawing is done by asking the table to scroll this row into view.
            _table.ScrollToRow(this);
        }

        public bool HasRowColour
        {
            get { return _hasRowColour; }
            private set { _hasRowColour = value; }
        }

        public void ColourRow(Color backColor, Color foreColor)
        {
            // The flag lets ResetRowColour skip rows that were never coloured as a whole.
            HasRowColour = true;
            for (int i = 0; i < _cells.ColumnCount; i++)
            {
                _cells[i, true].FillColor = backColor;
                _cells[i, true].HighlightColor = foreColor;
            }
        }

        public void ResetRowColour()
        {
            if (HasRowColour)
            {
                for (int i = 0; i < _cells.ColumnCount; i++)
                {
                    // Resetting to Color.Empty also wipes any change colouring the cells had.
                    _cells[i, true].FillColor = Color.Empty;
                    _cells[i, true].HighlightColor = Color.Empty;
                }
                HasRowColour = false;
            }
        }

        protected void InitCells()
        {
            // Cells are sized to the table's column count, but only enabled columns get a cell
            // object; the other slots stay unset.
            int count = _table.tableColumns.Count;
            _cells.Resize(count);
            for (int i = 0; i < count; i++)
            {
                if (_table.tableColumns[i].Enabled)
                    _cells.SetCell(i, new QuickTableCell());
            }
        }
    }
}
