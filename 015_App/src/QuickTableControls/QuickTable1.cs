/*
 * Keeps the QuickTable grid's derived data up to date and exports it, and holds the cell class the
 * grid paints. Script-driven custom columns are evaluated row by row into cells and item extras.
 * The comparing type each evaluation stores in ColumnDataTypes is then read by the column totals,
 * the Excel grid builder and the export formatting, so evaluation should run before those readers.
 * Other members handle the header check box, which mirrors row check states both ways, mirrored
 * column order, button-style cell painting and replayed row clicks. Most members work on the
 * shared rows, tableColumns and ColumnList collections.
 */
using Controls2;
using Core2;
using Instruments2;
using AccountSelection;
using AccountSelection.Display;
using ControlsCore;
using PropertyAccess;
using Resources;
using Bindings2;
using OrderEntry2;
using Accounts;
using AccountLookup;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Timers;
using System.Windows.Forms;
using System.Data;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls;
using Runtime.Script;
using App.Shared;
using Alert = OrderTypes.Alert;

namespace QuickTableControls
{
    [ScreenName("QuickTable")]
    public partial class QuickTable : Control, IMultipleThemeControl, IPropertyProvider, IMultipleThemeControlVeryFast, IQuickTableHost, IColumnSource, IColumnStateProvider, CellBase, ICommandHandler<com.TalnoNor.Trading.controls.QuickTableCommand>, IChartQuantityHost
    {
        #region Script Interface Realization
        #region Events
        public partial class BeforeScrollingRowEventArgs
        {
            /// <summary>
            /// Records which way the row scroll is heading; isUp is true for an upward scroll.
            /// </summary>
            public BeforeScrollingRowEventArgs(bool up)
            {
                isUp = up;
            }
        }

        #endregion //Events

        #region Methodes

        #region CustomColumnFilter
        /// <summary>
        /// Refreshes every custom column whose script yields double or Int64 values. Each row's
        /// value comes from the column's ValueAccessor and is written to the item's ExtraValues and
        /// ExtraLabels and to the table cell, and colouring is applied after that. A column flagged
        /// for reset writes null with "N/A" into every row instead. An accessor exception detaches
        /// that column's script and ends the whole call, so columns later in ColumnList are not
        /// refreshed on that pass.
        /// </summary>
        internal void UpdateRowValues(List<TableRow> rows)
        {
            // lastValue is declared outside the row loop, so a row skipped by the continue below
            // keeps the previous row's value. Reset rows clear it before writing their raw value.
            object lastValue = null;
            // Starts empty and is replaced by a formatted value or by "N/A" before any cell is
            // written.
            string formatedLastValue = "";

            for (int customColumnIndex = 0; customColumnIndex < ColumnList.Count; customColumnIndex++)
            {
                if (ColumnList[customColumnIndex].ColumnScript == null) continue;
                // Columns whose script kind is neither DoubleColumn nor Int64Column keep their
                // cells as they are.
                if ((ColumnList[customColumnIndex].ColumnScript.GetColumnType() != ColumnScriptKind.DoubleColumn)
                    && (ColumnList[customColumnIndex].ColumnScript.GetColumnType() != ColumnScriptKind.Int64Column)) continue;
                int customColumnIndexInTable = ColumnList[customColumnIndex].Index;

                bool isFilterDeleted = false;
                // The reset flag is consumed here, so the next call evaluates the column normally
                // instead of blanking it again.
                if (ColumnList[customColumnIndex].CustomColumnReset)
                {
                    isFilterDeleted = true;
                    ColumnList[customColumnIndex].CustomColumnReset = false;
                }

                // A column without an accessor is still walked when it is being reset, because the
                // reset path never touches the accessor.
                if ((ColumnList[customColumnIndex].ValueAccessor == null) && !isFilterDeleted) continue;
                
                // The comparing type is stored per table column, so the colouring switch below and
                // the totals and export code all work from the same type.
                QuickTableComparingType filterComparingType = CreateComparer(ColumnList[customColumnIndex]);
                if (filterComparingType != ColumnDataTypes[customColumnIndexInTable])
                {
                    ColumnDataTypes[customColumnIndexInTable] = filterComparingType;
                }

                for (int rowIndex = 0; rowIndex < rows.Count; rowIndex++)
                {
                    if (isFilterDeleted)
                    {
                        lastValue = null;
                        formatedLastValue = "N/A";
                    }
                    else
                    {
                        // Rows whose Item is not a TableItemBase, such as grouping rows, get no
                        // extras, and their cells are not written on this pass.
                        var row = rows[rowIndex].Item as TableItemBase;
                        if (row == null) continue;

                        object obj = null;
                        try
                        {
                            obj = ColumnList[customColumnIndex].ValueAccessor.GetValue(rows[rowIndex].Item);
                        }
                        catch (PropertyValueGettingException ex)
                        {
                            // The failing row and every row after it show the exception text with
                            // a value of 0. Clearing ColumnScript makes later calls skip this
                            // column at the script check above. Rows before the failing one keep
                            // the values they were just given.
                            string errorMessage = ex.Message;
                            rows[rowIndex].Cells[customColumnIndexInTable, true].Value = 0d;
                            rows[rowIndex].Cells[customColumnIndexInTable, true].FormattedText = ex.Message;
                            ColumnList[customColumnIndex].ColumnScript = null;
                            ColumnList[customColumnIndex].CustomColumnReset = false;

                            for (int curRow = rowIndex; curRow < rows.Count; curRow++)
                            {
                                rows[curRow].Cells[customColumnIndexInTable, true].Value = 0d;
                                rows[curRow].Cells[customColumnIndexInTable, true].FormattedText = errorMessage;
                            }

                            return;
                        }

                        lastValue = obj;
                        // FormatValue runs for every value, including wrong-typed ones, and the
                        // type check below may then replace its label.
                        formatedLastValue = ColumnList[customColumnIndex].ValueAccessor.FormatValue(obj, rows[rowIndex].Item);

                        bool isError = false;
                        // The raw value must exactly match the column's comparing type. For
                        // example, a doubleType column whose script returns the int 5 fails the
                        // check, and its label becomes the localized type-error text built from
                        // "5", "System.Int32" and the script name. Comparing types missing from
                        // this switch are never treated as errors.
                        switch (filterComparingType)
                        {
                            case QuickTableComparingType.doubleType:
                            case QuickTableComparingType.moneyType:
                                if (!(obj is double)) isError = true;
                                break;
                            case QuickTableComparingType.dateTimeType:
                                if (!(obj is DateTime)) isError = true;
                                break;
                            case QuickTableComparingType.intType:
                                if (!(obj is int)) isError = true;
                                break;
                            case QuickTableComparingType.longType:
                                if (!(obj is long)) isError = true;
                                break;
                            case QuickTableComparingType.stringType:
                                if (!(obj is string)) isError = true;
                                break;
                        }

                        // Only the label carries the error. The mismatched or null value itself is
                        // still stored in ExtraValues and the cell below.
                        if (isError && (obj != null))
                        {
                            formatedLastValue = Localizer.GetString("QuickTable.CustomColumn.Error.CustomColumnType", new string[] { obj.ToString(), obj.GetType().ToString(), ColumnList[customColumnIndex].ColumnScript.GetName().ToString() }, null);
                        }
                        else if (isError && (obj == null))
                        {
                            formatedLastValue = Localizer.GetString("QuickTable.CustomColumn.Error.ValueIsNull", new string[] { ColumnList[customColumnIndex].ColumnScript.GetName().ToString() }, null);
                        }

                        row.ExtraValues[customColumnIndexInTable] = obj;
                        row.ExtraLabels[customColumnIndexInTable] = formatedLastValue;
                    }

                    // The previous cell value is read before the overwrite, so colouring can
                    // compare the new value with it.
                    var oldvalue = rows[rowIndex].Cells[customColumnIndexInTable, true].Value;
                    rows[rowIndex].Cells[customColumnIndexInTable, true].Value = lastValue;
                    rows[rowIndex].Cells[customColumnIndexInTable, true].FormattedText = formatedLastValue;
                    try
                    {
                        // Colouring unboxes the new value as the exact type of the comparing type,
                        // and a missing old value counts as 0. A null or differently typed value
                        // makes the cast throw, and the empty catch then skips colouring for that
                        // row only. DateTime and string columns are never coloured.
                        if (tableColumns[customColumnIndexInTable].ColouringMode != com.TalnoNor.Trading.gui.element.ColouringModes.None)
                        {
                            switch (ColumnDataTypes[customColumnIndexInTable])
                            {
                                case QuickTableComparingType.doubleType:
                                case QuickTableComparingType.moneyType:
                                    rows[rowIndex].ApplyColouring(customColumnIndexInTable, (double)lastValue, oldvalue == null ? 0d : (double)oldvalue, false);
                                    break;
                                case QuickTableComparingType.intType:
                                    rows[rowIndex].ApplyColouring(customColumnIndexInTable, (int)lastValue, oldvalue == null ? 0d : (int)oldvalue, false);
                                    break;
                                case QuickTableComparingType.longType:
                                    rows[rowIndex].ApplyColouring(customColumnIndexInTable, (long)lastValue, oldvalue == null ? 0d : (long)oldvalue, false);
                                    break;
                            }
                        }
                    }
                    catch { }
                }
            }
        }

        #endregion

        /// <summary>
        /// Group totals first ask the optional groupTotalProvider delegate, and a true result means
        /// its outputs stand. Otherwise the column rules apply to the count and sums the caller
        /// gathered for this group.
        /// </summary>
        private void ComputeGroupTotal(GroupRow groupRow, QuickTableColumn col, out double totalValue, out string formatedTotalValue, int parTotalCount, double parTotalValue, double parAbsTotalValue)
        {
            if ((groupTotalProvider != null) && groupTotalProvider(groupRow, col, out totalValue, out formatedTotalValue)) return;

            ComputeColumnTotal(col, out totalValue, out formatedTotalValue, parTotalCount, parTotalValue, parAbsTotalValue);
        }

        /// <summary>
        /// Builds a column total from aggregates the caller has already computed: a row count, a
        /// plain sum and a sum of absolute values. An optional columnTotalProvider can take over
        /// entirely by returning true. Otherwise TotalType chooses among sum, absolute sum, count
        /// and average, and the optional TotalLabel is put in front of the formatted number,
        /// separated by a space.
        /// </summary>
        private void ComputeColumnTotal(QuickTableColumn col, out double totalValue, out string formatedTotalValue, int parTotalCount, double parTotalValue, double parAbsTotalValue)
        {
            if ((columnTotalProvider != null) && columnTotalProvider(col, out totalValue, out formatedTotalValue, parTotalCount, parTotalValue, parAbsTotalValue)) return;

            // Defaults used when TotalType matches none of the four aggregations handled below.
            totalValue = 0;
            formatedTotalValue = string.Empty;

            string sTotalValue;

            if (col.TotalType == TotalAggregation.Sum)
                {
                    // Sum, AbsSum and Average fall back to showing only the label with a value of
                    // 0 when the column is not numeric. Count has no such check.
                    if (col.ValuesMode != AccountSelection.ValuesNeededMode.Numeric)
                    {
                        totalValue = 0;
                        formatedTotalValue = col.TotalLabel;
                        return;
                    }

                // The trip through decimal keeps at most 15 significant digits, so a sum such as
                // 0.30000000000000004 comes out as 0.3. Convert.ToDecimal throws OverflowException
                // for NaN, infinity or values beyond the decimal range.
                totalValue = Convert.ToDouble(Convert.ToDecimal(parTotalValue));
                // When the table's Data object is a TableItemBase, it formats the total for this
                // column. Otherwise a generic formatter keyed by the column's comparing type is
                // used. Both format the unrounded parTotalValue.
                var row = Data as TableItemBase;
                if (row != null)
                {
                    sTotalValue = row.FormatTotal(parTotalValue, col.Index);
                }
                else
                {
                    sTotalValue = TableItemBase.FormatValue(parTotalValue, ColumnDataTypes[col.Index]);
                }

                    // For example, the label "Total" and the text "1,234.50" give "Total
                    // 1,234.50".
                    if (string.IsNullOrEmpty(col.TotalLabel))
                        formatedTotalValue = sTotalValue;
                    else
                        formatedTotalValue = col.TotalLabel + " " + sTotalValue;
            }
                else if (col.TotalType == TotalAggregation.AbsSum)
                {
                    if (col.ValuesMode != AccountSelection.ValuesNeededMode.Numeric)
                    {
                        totalValue = 0;
                        formatedTotalValue = col.TotalLabel;
                        return;
                    }

                    // Integer columns get no decimals and all other types get two, using the
                    // current culture. For example, 1234.5 becomes "1,234.50", and 7 in an int
                    // column becomes "7".
                    totalValue = parAbsTotalValue;
                    if (ColumnDataTypes[col.Index] != QuickTableComparingType.intType)
                        sTotalValue = totalValue.ToString("N2");
                    else
                        sTotalValue = totalValue.ToString("N0");

                    if (string.IsNullOrEmpty(col.TotalLabel))
                        formatedTotalValue = sTotalValue;
                    else
                        formatedTotalValue = col.TotalLabel + " " + sTotalValue;
                }
                else if (col.TotalType == TotalAggregation.Count)
                {
                // Count uses the row count as given and formats it without a format string.
                totalValue = Convert.ToDouble(parTotalCount);
                formatedTotalValue = string.IsNullOrEmpty(col.TotalLabel) ? totalValue.ToString() : col.TotalLabel + " " + totalValue.ToString();
            }
                else if (col.TotalType == TotalAggregation.Average)
                {
                    if (col.ValuesMode != AccountSelection.ValuesNeededMode.Numeric)
                    {
                        totalValue = 0;
                        formatedTotalValue = col.TotalLabel;
                        return;
                    }

                // An empty group averages to 0 rather than dividing by zero. Whole results drop
                // the decimals: 12 over 4 gives "3", while 10 over 4 gives "2.50".
                totalValue = parTotalCount > 0 ? (parTotalValue / parTotalCount) : 0;
                if (totalValue - (int)totalValue != 0)
                    sTotalValue = totalValue.ToString("N2");
                else
                    sTotalValue = totalValue.ToString("N0");

                    if (string.IsNullOrEmpty(col.TotalLabel))
                        formatedTotalValue = sTotalValue;
                    else
                        formatedTotalValue = col.TotalLabel + " " + sTotalValue;
                }
            }
        #endregion

        #region Excel

        /// <summary>
        /// Builds the object grid pushed to Excel. Row 0 holds the header texts of the exported
        /// columns, followed by the values of rows that have an item and match the filter. When an
        /// assigned table exists, its block fills the left columns, one empty column separates the
        /// two blocks, and this table's block sits on the right. With 3 exported columns that gives
        /// 7 grid columns: the assigned table in 0 to 2, a blank column 3, and this table in 4 to
        /// 6.
        /// </summary>
        public object[,] GetExportExcelData(List<int> exportedColumns, Dictionary<int, Type> typesOfColumns = null)
        {
            // When AssignedTable is set but is not a QuickTable, the second pass stops at once,
            // and the left block holds only the header.
            QuickTable assignedTable = AssignedTable as QuickTable;
            List<object[]> rows = new List<object[]>();
            List<object[]> assignedRows = new List<object[]>();
            object[] headerRow = new object[exportedColumns.Count];

            for (int i = 0; i < exportedColumns.Count; ++i)
            {
                headerRow[i] = columns[exportedColumns[i]].HeaderText;
            }
            object[] excelHeader = headerRow;

            // Pass 0 collects this table's rows and pass 1 collects the assigned table's rows.
            // Both use this table's column indexes and header texts.
            for (int i = 0; i < 2; i++)
            {
                List<TableRow> exportedRows = null;
                if (i == 0)
                {
                    exportedRows = this.rows;
                }
                else
                {
                    exportedRows = assignedTable != null ? assignedTable.rows : null;
                    if (exportedRows == null)
                    {
                        break;
                    }
                    // Before the assigned rows are read, one empty row is appended to this table's
                    // list, so that block ends with a blank line.
                    rows.Add(new object[exportedColumns.Count]);
                }

                for (int j = 0; j < exportedRows.Count; ++j)
                {
                    if (exportedRows[j].Item != null && exportedRows[j].MatchesFilter)
                    {
                        headerRow = new object[exportedColumns.Count];
                        for (int k = 0; k < exportedColumns.Count; ++k)
                        {
                            if (exportedRows[j].Item != null)
                            {
                                headerRow[k] = exportedRows[j].Item.getValue(exportedColumns[k]);

                                // A DateTime.MinValue in a date column is exported as an empty
                                // string, so the Excel cell stays blank. The cast assumes every
                                // date column really holds a DateTime.
                                if ((ColumnDataTypes[exportedColumns[k]] == QuickTableComparingType.dateTimeType) && (DateTime)headerRow[k] == DateTime.MinValue)
                                {
                                    headerRow[k] = "";
                                }
                            }
                        }

                        if (i == 0)
                            rows.Add(headerRow);
                        else
                            assignedRows.Add(headerRow);
                    }
                }
            }


            // The header is inserted only after the data rows are collected, so it lands at index
            // 0 of each list.
            rows.Insert(0, excelHeader);

            if (AssignedTable != null)
                assignedRows.Insert(0, excelHeader);

            // Keys are target grid column indexes, and Dictionary.Add throws on a duplicate key,
            // so the caller must pass an empty dictionary. Keys 0 to n-1 come from this table's
            // types for string and DateTime columns. When an assigned table exists, keys n+1 to 2n
            // mark only the DateTime columns of the right block.
            if (typesOfColumns != null)
            {
                for (int i = 0; i < exportedColumns.Count; i++)
                {
                    var compareType = this.ColumnDataTypes[exportedColumns[i]];
                    switch (compareType)
                    {
                        case QuickTableComparingType.stringType:
                            typesOfColumns.Add(i, typeof(string));
                            break;
                        case QuickTableComparingType.dateTimeType:
                            typesOfColumns.Add(i, typeof(DateTime));
                            break;
                    }
                }

                if (AssignedTable != null)
                {
                    for (int i = exportedColumns.Count; i < exportedColumns.Count * 2; i++)
                    {
                        if (this.ColumnDataTypes[exportedColumns[i - exportedColumns.Count]] == QuickTableComparingType.dateTimeType)
                        {
                            typesOfColumns.Add(i + 1, typeof(DateTime));
                        }
                    }
                }
            }

            // center is the width of the left block, which is the header's length, n. Without an
            // assigned table it is -1, so this table's block starts at grid column 0.
            int center = AssignedTable != null ? assignedRows[0].Length : -1;
            int maxRows = Math.Max(rows.Count, assignedRows.Count);
            int maxCols = AssignedTable != null ? exportedColumns.Count * 2 + 1 : exportedColumns.Count;
            // The grid is as tall as the longer block. Cells below the end of the shorter block
            // stay null.
            object[,] tempData = new object[Math.Max(rows.Count, assignedRows.Count), maxCols];

            for (int i = 0; i < maxRows; i++)
            {
                if (i < assignedRows.Count)
                {
                    for (int j = 0; j < center; j++)
                    {
                        tempData[i, j] = assignedRows[i][j];
                    }
                }

                if (i < rows.Count)
                {
                    for (int j = center + 1; j < maxCols; j++)
                    {
                        tempData[i, j] = rows[i][j - (center + 1)];
                    }
                }
            }

            return tempData;
        }
        /// <summary>
        /// The exporter that SyncWithExcel pushes data to. SyncWithExcel sets it to null after a
        /// failed sync.
        /// </summary>
        public IExcelSyncExporter SynhrExcelExporter
        {
            get
            {
                return excelExporter;
            }
            set
            {
                excelExporter = value;
            }
        }

        /// <summary>
        /// Source-table column indexes that SyncWithExcel exports, in the order they appear in the
        /// grid.
        /// </summary>
        public List<int> VisibleColumnsForExcelSynchronization
        {
            get
            {
                return excelVisibleColumns;
            }
            set
            {
                excelVisibleColumns = value;
            }
        }

        // Запускаем обновление данных в Excel
        private void SyncWithExcel()
        {
            // Every sync builds a new type map, because GetExportExcelData adds to the map and
            // would throw on keys left from an earlier run. Any exception stops the exporter and
            // detaches it.
            try
            {
                Dictionary<int, Type> typesOfColumns = new Dictionary<int, Type>();
                var data = GetExportExcelData(VisibleColumnsForExcelSynchronization, typesOfColumns);

                SynhrExcelExporter.UpdateData(data, typesOfColumns);
            }
            catch (Exception e)
            {
                Utils.LogException(e, "An error occured during synhronizing with excel. Synhronization will be removed");
                if (SynhrExcelExporter != null)
                {
                    SynhrExcelExporter.Stop();
                    SynhrExcelExporter = null;
                }
            }
        }
        #endregion

        #region ClickCheckBoxInHeader
        /// <summary>
        /// Remembers the row at the new scroll position so it can be kept in view, but only when
        /// keepScrollPosition is set and the position is past the first row. Position 0 clears the
        /// target. An index outside rows throws, and the empty catch then leaves the previous
        /// target as it was.
        /// </summary>
        private void UpdateScrollTarget(int newScrollPos)
        {
            try
            {
                if (keepScrollPosition && (newScrollPos > 0))
                {
                    lastRow = rows[newScrollPos];
                    lastRowIndex = newScrollPos;
                }
                else
                {
                    lastRow = null;
                    lastRowIndex = 0;
                }
            }
            catch { }
        }

        /// <summary>
        /// Нажали на чекбокс в хедере и все остальные в сск с ним тоже
        /// </summary>
        /// <param name="columnIndexObj"></param>
        private void ToggleAllChecks(object columnIndexObj)
        {
            // The argument arrives as an object, and anything but a boxed int is ignored.
            if (!(columnIndexObj is int)) return;
            int columnIndex = (int)columnIndexObj;

            // The header's new state is copied to every row that has an item. The hard cast
            // expects each such item to be a TableItemBase.
            var state = tableColumns[columnIndex].HeaderCheckState;
            for (int i = 0; i < rows.Count; ++i)
            {
                if (rows[i].Item != null)
                {
                    ((TableItemBase)rows[i].Item).CheckedState = state;
                }
            }

            // The redraw flag, the HeaderCheckBoxClicked event and the item refresh follow after
            // every row's check state has been set.
            tableView.NeedsRedraw = true;
            RaiseHeaderCheckBoxClicked(columnIndex);
            UpdateAllItems(true);
        }

        /// <summary>
        /// Когда меняем состояние одно из чекбоксов в сск - нужно перевести в необходимое состояние шекбокс в хедере
        /// </summary>
        public void RefreshHeaderCheckState(QuickTableColumn column)
        {
            // Three flags record whether any checked, unchecked or indeterminate item exists,
            // scanning all rows whatever the column. The header shows Checked when only checked
            // items exist, Unchecked when only unchecked items exist, and Indeterminate for any
            // mix. For example, two checked rows and one unchecked row give Indeterminate.
            try
            {
                bool flag1 = false;
                bool flag2 = false;
                bool flag3 = false;

                for (int i = 0; i < rows.Count; ++i)
                {
                    var currow = rows[i].Item as TableItemBase;
                    if (currow != null)
                    {
                        if (currow.CheckedState == CheckState.Checked)
                        {
                            flag1 = true;
                        }
                        if (currow.CheckedState == CheckState.Unchecked)
                        {
                            flag2 = true;
                        }
                        if (currow.CheckedState == CheckState.Indeterminate)
                        {
                            flag3 = true;
                        }
                    }
                }

                // A table with no checkable items shows a checked header.
                if (!flag1 && !flag2 && !flag3)
                {
                    column.HeaderCheckState = CheckState.Checked;
                }
                else
                    if (flag1 && !flag2 && !flag3)
                    {
                        column.HeaderCheckState = CheckState.Checked;
                    }
                    else
                        if (flag2 && !flag1 && !flag3)
                        {
                            column.HeaderCheckState = CheckState.Unchecked;
                        }
                        else
                        {
                            column.HeaderCheckState = CheckState.Indeterminate;
                        }

                tableView.NeedsRedraw = true;
            }
            catch { }
        }

        public event HeaderCheckHandler CheckBoxInHeaderClicked;

        /// <summary>
        /// Listeners receive this table and the index of the column whose header box was toggled.
        /// </summary>
        private void RaiseHeaderCheckBoxClicked(int columnIndex)
        {
            if (CheckBoxInHeaderClicked != null)
            {
                CheckBoxInHeaderClicked(this, columnIndex);
            }
        }

        #endregion

        #region DataForExport

        /// <summary>
        /// Builds a string table of what is on screen: header texts, alignments, formatted cell
        /// labels and sort markers for the chosen columns. When no columns are given, the visible
        /// columns are used in display order. A column with no ContentAlignment property is aligned
        /// MiddleCenter.
        /// </summary>
        public DataTableResult GetExportDataTable(List<int> visibleColumns = null, bool reverseRows = false)
        {
            if (visibleColumns == null) visibleColumns = GetVisibleColumnIndexes();
            
            List<string> columnNames = new List<string>();
            List<DataGridViewContentAlignment> columnAlignments = new List<DataGridViewContentAlignment>();
            for (int columnIndex = 0; columnIndex < visibleColumns.Count; columnIndex++)
            {
                columnNames.Add(tableColumns[visibleColumns[columnIndex]].HeaderText);

                var alignmentProperty = PropertyItem.Find(tableColumns[visibleColumns[columnIndex]].Properties, "property.ContentAlignment");
                columnAlignments.Add(alignmentProperty != null ? (DataGridViewContentAlignment)alignmentProperty.Value : DataGridViewContentAlignment.MiddleCenter);
            }

            List<List<string>> rows = new List<List<string>>();
            List<TableRow> copiedRows = Rows;
            object tag;
            for (int rowIndex = 0; rowIndex < copiedRows.Count; rowIndex++)
                if ((copiedRows[rowIndex].Item != null) && copiedRows[rowIndex].MatchesFilter && copiedRows[rowIndex].Visible)
                { //Всегда игнорим строки с группировкой (если они были) и все HiddenRow, только те строки которые реально on screen
                    List<string> newResultRow = new List<string>();
                    for (int columnIndex = 0; columnIndex < visibleColumns.Count; columnIndex++)
                    {
                        // Labels are the formatted texts the grid shows, not raw values. The tag
                        // returned alongside each label is discarded.
                        newResultRow.Add(copiedRows[rowIndex].Item.getColumnLabel(visibleColumns[columnIndex], out tag));
                    }
                    rows.Add(newResultRow);
                }
            // Reversing happens after filtering, so only the exported rows change order.
            if (reverseRows) rows.Reverse();

            List<string> sortList = new List<string>();
            // The sort list stays empty unless AllowReorder is set. When it is set, it holds one
            // entry per exported column: the sort direction text for sorted, sortable columns and
            // "" for all others.
            if (AllowReorder)
            {
                for (int columnIndex = 0; columnIndex < visibleColumns.Count; columnIndex++)
                {
                    if (tableColumns[visibleColumns[columnIndex]].Sorted && tableColumns[visibleColumns[columnIndex]].AllowSorting)
                        sortList.Add(tableColumns[visibleColumns[columnIndex]].SortDirectionStr);
                    else
                        sortList.Add("");
                }
            }
            
            return new DataTableResult ( rows, columnAlignments, columnNames, visibleColumns, selectedCellBackColor, sortList );
        }

        /// <summary>
        /// Walks columns in display order and returns each visible, non-hidden column's index in
        /// tableColumns. A column missing from tableColumns would add -1.
        /// </summary>
        public List<int> GetVisibleColumnIndexes()
        {
            List<int> result = new List<int>();
            for (int q = 0; q < displayOrderColumns.Count; q++)
                if (displayOrderColumns[q].Visible && !displayOrderColumns[q].Hidden) result.Add(tableColumns.IndexOf(displayOrderColumns[q]));
            return result;
        }
        #endregion

        #region Allow Move To Column
        /// <summary>
        /// Gives this table the reverse of the other table's column order: each DisplayIndex
        /// becomes the absolute value of the original index minus (count - 1). With 4 columns,
        /// display indexes 0, 1, 2 and 3 map to 3, 2, 1 and 0. Nothing changes when the other table
        /// is null or has a different number of columns. Sorting and collecting afterwards make the
        /// new order take effect.
        /// </summary>
        public void CopyColumnOrderFrom(QuickTable original)
        {
            if (original == null)
                return;

            if (original.tableColumns.Count != this.tableColumns.Count)
                return;

            int columnsCount = this.tableColumns.Count;
            for (int i = 0; i < columnsCount; ++i)
            {
                this.tableColumns[i].DisplayIndex = Math.Abs(original.tableColumns[i].DisplayIndex - (columnsCount - 1));
            }

            SortColumns();
            CollectUpdateColumns();
        }
        #endregion

        #region Script
        /// <summary>
        /// Draws the cell as a text button inset by 3 pixels on every side, so a 100 by 20 cell
        /// gets a 94 by 14 button at offset (3, 3). An enabled checkable cell always uses the
        /// checked brush and border. The hover brush applies only to other cells while the mouse is
        /// over them inside the table's hit area.
        /// </summary>
        private void PaintCell(Graphics gr, QuickTableCell curCell, Rectangle cellRect)
        {
            const int internalMargin = 3;
            Rectangle progressBarRect = new Rectangle(cellRect.Left + internalMargin,
                                                      cellRect.Top + internalMargin,
                                                      cellRect.Width - (2 * internalMargin),
                                                      cellRect.Height - (2 * internalMargin));
            bool isMouseOver = curCell.Bounds.Contains(mouseLocation) && hitInfo != null && (hitInfo.Area != HitArea.Outside);
            Brush background = buttonBrush;
            Color borderColor = buttonBorderColor;
            if (curCell.IsEnabled && curCell.IsCheckable)
            {
                background = checkedButtonBrush;
                borderColor = checkedButtonBorderColor;
            }
            else if (isMouseOver)
            {
                background = hoverButtonBrush;
            }

            DrawTextButton(gr, progressBarRect, 7, curCell.FormattedText, background, borderColor, RenderResources.CenterFormat, Font);
        }

        #endregion

        #region Actions

        /// <summary>
        /// parameters[0] is cast to TableRow whatever the command. ClickRow replays a left mouse
        /// down at the row's centre: bounds at (0, 40) sized 200 by 20 give the point (100, 50).
        /// Other commands do nothing.
        /// </summary>
        public void ProcessCommand(com.TalnoNor.Trading.controls.QuickTableCommand command, params object[] parameters)
        {
            TableRow curRow = (TableRow)parameters[0];
            if (command == com.TalnoNor.Trading.controls.QuickTableCommand.ClickRow)
            {
                int x = curRow.Bounds.X + (curRow.Bounds.Width / 2);
                int y = curRow.Bounds.Y + (curRow.Bounds.Height / 2);
                MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
                OnMouseDown(e);
            }
        }

        /// <summary>
        /// Resolves the name with Enum.TryParse, which is case-sensitive by default. Names that do
        /// not parse are ignored.
        /// </summary>
        public void ProcessCommand(string command, params object[] parameters)
        {
            com.TalnoNor.Trading.controls.QuickTableCommand enumCommand;
            if (Enum.TryParse(command, out enumCommand))
            {
                ProcessCommand(enumCommand, parameters);
            }
        }

        #endregion


        /// <summary>
        /// The paired table whose rows GetExportExcelData places as the left block of the Excel
        /// grid.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2119:SealMethodsThatSatisfyPrivateInterfaces")]
        public IQuickTableHost AssignedTable
        {
            get
            {
                return assignedTable;
            }
            set
            {
                assignedTable = value;
            }
        }

        /// <summary>
        /// Only code in the same assembly can replace the layout state.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2119:SealMethodsThatSatisfyPrivateInterfaces"), SuppressMessage("Microsoft.Security", "CA2119:SealMethodsThatSatisfyPrivateInterfaces")]
        public LayoutState LayoutStateProvider
        {
            get
            {
                return layoutState;
            }
            internal set
            {
                layoutState = value;
            }
        }

        /// <summary>
        /// Returns the stored list itself, so changes made through it show up in the table.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2119:SealMethodsThatSatisfyPrivateInterfaces")]
        public List<int> VisibleColumnIndexes
        {
            get { return visibleColumnIndexes; }
        }
        #endregion //Script Interface Realization

        /// <summary>
        /// InitSearchTrigger runs on every call before currentAlert is read.
        /// </summary>
        private Alert GetCurrentView()
        {
            InitSearchTrigger();

            return currentAlert;
        }
    }

    /// <summary>
    /// QuickTable cell class
    /// </summary>
    public partial class QuickTableCell : CellBase
    {
        #region Script
        /// <summary>
        /// Set once in the constructor from GuidFactory and read-only afterwards.
        /// </summary>
        public string Guid
        {
            get { return guid; }
        }

        /// <summary>
        /// Text comes from the raw Value rather than the formatted text, and a null Value gives
        /// null.
        /// </summary>
        string CellBase.Text
        {
            get
            {
                return Value == null ? null : Value.ToString();
            }
        }

        public string DisplayValue
        {
            get
            {
                return displayValue;
            }
            set
            {
                displayValue = value;
            }
        }

        public string TooltipText
        {
            get
            {
                return tooltipText;
            }
            set
            {
                tooltipText = value;
            }
        }

        /// <summary>
        /// When an isEnabledGetter delegate is set, it decides the result, and values assigned
        /// through the setter go unused until the delegate is cleared.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                if (isEnabledGetter != null)
                {
                    return isEnabledGetter();
                }
                return isEnabled;
            }
            set
            {
                isEnabled = value;
            }
        }

        /// <summary>
        /// The brush is rebuilt only when the colour actually changes. Color.Empty leaves no fill
        /// brush at all.
        /// </summary>
        public Color FillColor
        {
            get
            {
                return fillColor;
            }
            set
            {
                if (fillColor == value) return;
                fillColor = value;
                if (value == Color.Empty)
                    fillBrush = null;
                else
                    fillBrush = new SolidBrush(value);
            }
        }

        /// <summary>
        /// Follows the same rule as FillColor: the brush changes only on a real colour change and
        /// is null for Color.Empty.
        /// </summary>
        public Color HighlightColor
        {
            get
            {
                return highlightColor;
            }
            set
            {
                if (highlightColor == value) return;
                highlightColor = value;
                highlightBrush = value != Color.Empty ? new SolidBrush(value) : null;
            }
        }
        
        /// <summary>
        /// A cell counts as checkable only when both check images exist. A missing image set gives
        /// false.
        /// </summary>
        public bool IsCheckable
        {
            get { return (checkBoxImages?.CheckedImage != null) && (checkBoxImages?.UncheckedImage != null); }
        }

        #endregion //Script

        #region Constructors
        /// <summary>
        /// The defaults are enabled, value shown, selectable and no fill or highlight colour. The
        /// colours are set on the fields directly, so no brushes exist until a colour setter is
        /// used.
        /// </summary>
        public QuickTableCell()
        {
            isEnabled = true;
            showValue = true;
            fillColor = System.Drawing.Color.Empty;
            highlightColor = System.Drawing.Color.Empty;
            allowSelect = true;

            guid = GuidFactory.NewGuid();
        }
        #endregion //Constructors
    }
}
