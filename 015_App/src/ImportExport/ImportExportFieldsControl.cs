/*
 * Shows import/export fields as the columns of a one-row QuickTable. Each column index is the
 * numeric value of an ImportExportSystemFields member, and FieldRow supplies the column parameters
 * and cell text. Columns below 17 are toggled on and off. Columns from 17 upward are added by
 * SelectAll and removed through a remove-icon button in their cell; clicks on that button come
 * back through TableAfterButtonItem into ChangeFieldVisibility. SetFieldPositions lays out a saved
 * order, ApplyDisplayMode then hides what the current mode does not offer, and FieldsOrder reads
 * the visible order back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ITableItem2;
using AccountSelection;
using Accounts;
using com.TalnoNor.Trading.util;
using QuickTableControls;
using ImportExportInterfaces;
using Resources;
using ChartToolbars;
using Core2;

namespace ImportExport;

public class ImportExportFieldsControl : UserControl, IImportExportFieldsCtrl, IImportExportFieldsInterface
{
    private QuickTable table;

    /// <summary>
    /// Starts true, but no row exists until IsShowData is set or SetValues is called, because the
    /// constructor never runs the setter.
    /// </summary>
    private bool showData = true;

    private ImportExportDisplayMode displayMode;

    /// <summary>
    /// Holds the same dictionary instance that SetValues hands to the row; it is not a copy.
    /// </summary>
    private Dictionary<ImportExportSystemFields, string> values = new Dictionary<ImportExportSystemFields, string>();

    /// <summary>
    /// Captured into cell styles by SetHightlightColors. Later theme changes replace this field but
    /// not the images already assigned to existing cells.
    /// </summary>
    private Image removeIcon;

    private Image removeHoverIcon;

    private IContainer components;

    public Control control => this;

    public ExportDataSettings Settings { get; set; }

    public event RefreshHandler Update;

    public event Action<object, EventArgs> ColumnDragged;

    /// <summary>
    /// Copies the columns and sorts the copy with ColumnComparer. It keeps each column that is both
    /// not hidden and visible, and turns its Index back into the enum value. If an exception
    /// occurs, it is logged and the entries collected so far are returned.
    /// </summary>
    public List<ImportExportSystemFields> FieldsOrder
    {
        get
        {
            List<ImportExportSystemFields> list = new List<ImportExportSystemFields>();
            try
            {
                List<QuickTableColumn> list2 = new List<QuickTableColumn>();
                list2.AddRange(table.tableColumns.ToArray());
                list2.Sort(new ColumnComparer());
                foreach (QuickTableColumn item in list2)
                {
                    if (!item.Hidden && item.Visible)
                    {
                        list.Add((ImportExportSystemFields)item.Index);
                    }
                }
            }
            catch (Exception ex)
            {
                com.TalnoNor.Trading.util.Utils.LogException(ex);
            }

            return list;
        }
    }

    /// <summary>
    /// The field values handled here are the column index, and the SelectAll and ClearAll members.
    /// </summary>
    public void ChangeFieldVisibility(ImportExportSystemFields field)
    {
        try
        {
            // This finds the largest display index among the shown columns, never below 17. The
            // new column from SelectAll is placed at one past it.
            int num = 17;
            foreach (QuickTableColumn tableColumn in table.tableColumns)
            {
                if (!tableColumn.Hidden && tableColumn.DisplayIndex > num)
                {
                    num = tableColumn.DisplayIndex;
                }
            }

            if (field == ImportExportSystemFields.SelectAll)
            {
                foreach (QuickTableColumn tableColumn2 in table.tableColumns)
                {
                    // Only the first hidden column from 17 up, in tableColumns order, is revealed,
                    // because of the break. For example, if the largest shown display index is 20,
                    // that column gets DisplayIndex 21. If none is above 17, it gets 18.
                    if (tableColumn2.Index >= 17 && tableColumn2.Hidden)
                    {
                        tableColumn2.Hidden = false;
                        tableColumn2.DisplayIndex = num + 1;
                        if (table.Rows.Count > 0)
                        {
                            // The new column's cell in the existing row is disabled, matching what
                            // SetHightlightColors does for these cells.
                            table.Rows[0].Cells[tableColumn2.Index, true].IsEnabled = false;
                        }

                        break;
                    }
                }
            }
            else if (field == ImportExportSystemFields.ClearAll)
            {
                foreach (QuickTableColumn tableColumn3 in table.tableColumns)
                {
                    if (tableColumn3.Index >= 17)
                    {
                        table.tableColumns[tableColumn3.Index].Hidden = true;
                    }
                }
            }
            else if ((int)field >= 17)
            {
                table.tableColumns[(int)field].Hidden = true;
            }
            else
            {
                table.tableColumns[(int)field].Hidden = !table.tableColumns[(int)field].Hidden;
            }

            // These steps re-sort the columns and push the change to the table, and only then
            // raise Update. Listeners therefore see the new layout.
            table.SortColumns();
            table.CollectUpdateColumns();
            table.UpdateAllItems(true);
            this.Update?.Invoke();
        }
        catch (Exception ex)
        {
            com.TalnoNor.Trading.util.Utils.LogException(ex);
        }
    }

    public bool IsShowData
    {
        get
        {
            return showData;
        }
        set
        {
            // Every row is dropped first. When true, the control grows to 40 and gets one fresh
            // FieldRow with no values, so every cell shows an empty string. When false, it shrinks
            // to 20 with no rows.
            table.ResetRows();
            showData = value;
            if (showData)
            {
                base.Height = 40;
                TableRow item = table.GetOrCreateRow(new FieldRow());
                SetHightlightColors(item);
            }
            else
            {
                base.Height = 20;
            }
        }
    }

    public ImportExportDisplayMode DisplayMode
    {
        get
        {
            return displayMode;
        }
        set
        {
            displayMode = value;
            ApplyDisplayMode();
        }
    }

    public ChartActionToolStrip HeaderContextMenu
    {
        get
        {
            return table.HeaderMenu;
        }
        set
        {
            table.HeaderMenu = value;
        }
    }

    /// <summary>
    /// The table is created before InitializeComponent. BindTable uses a FieldRow template for the
    /// columns. If setup fails, the exception is logged, but the theme handler is still registered.
    /// ThemeChanged runs last so that the icons exist before any row is styled.
    /// </summary>
    public ImportExportFieldsControl()
    {
        table = new QuickTable();
        InitializeComponent();
        try
        {
            table.BindTable(new FieldRow(), null);
            table.Dock = DockStyle.Fill;
            table.ColoringRowsEnabled = false;
            table.RowSelect = false;
            table.AllowTotal = false;
            table.ShowRowNum = false;
            table.RowMouseOver = false;
            table.RowsSelectable = false;
            table.AfterButtonItem += TableAfterButtonItem;
            table.SortColumns();
            table.ColumnDisplayIndexChanged += TableColumnChanged;
            Controls.Add(table);
        }
        catch (Exception ex)
        {
            com.TalnoNor.Trading.util.Utils.LogException(ex);
        }

        AppContext2.Current2().AddThemeChangedHandler(ThemeChanged);
        ThemeChanged();
    }

    private void TableColumnChanged(QuickTable table, int index)
    {
        // Raised with a null sender and null arguments whenever a column's display index changes.
        if (this.ColumnDragged != null)
        {
            this.ColumnDragged(null, null);
        }
    }

    private void TableAfterButtonItem(GridItem item, int index)
    {
        // The column index of the clicked cell is passed on as the field.
        ChangeFieldVisibility((ImportExportSystemFields)index);
    }

    public void ThemeChanged()
    {
        table.ThemeChanged();
        removeIcon = AppContext2.Current2().ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
        removeHoverIcon = AppContext2.Current2().ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
    }

    public void ApplyDisplayMode()
    {
        try
        {
            // This only hides columns; it never shows one again. If Settings is null, the
            // exception is logged before anything is hidden.
            List<ImportExportSystemFields> availableFields = ExportDataSettings.GetAvailableFields(displayMode, Settings.DateAndTimeInSameField);
            for (int i = 0; i < table.tableColumns.Count; i++)
            {
                if (!availableFields.Contains((ImportExportSystemFields)i))
                {
                    table.tableColumns[i].Hidden = true;
                }
            }

            table.SortColumns();
            table.ProcessUpdates();
            table.RequestRepaint();
        }
        catch (Exception ex)
        {
            com.TalnoNor.Trading.util.Utils.LogException(ex);
        }
    }

    public void SetFieldPositions(List<ImportExportSystemFields> fieldsOrder)
    {
        try
        {
            // A null order leaves the columns untouched.
            if (fieldsOrder == null)
            {
                return;
            }

            // Every column is hidden first. Then each listed field is shown, with its list
            // position as its display index; for example, [Close, Open] gives Close 0 and Open 1.
            // If a field is listed twice, its later position wins. ApplyDisplayMode may then hide
            // listed fields that the mode does not offer.
            for (int i = 0; i < table.tableColumns.Count; i++)
            {
                table.tableColumns[i].Hidden = true;
            }

            for (int j = 0; j < fieldsOrder.Count; j++)
            {
                int num = (int)fieldsOrder[j];
                table.tableColumns[num].Hidden = false;
                table.tableColumns[num].DisplayIndex = j;
            }

            ApplyDisplayMode();
        }
        catch (Exception ex)
        {
            com.TalnoNor.Trading.util.Utils.LogException(ex);
        }
    }

    public void SetValues(Dictionary<ImportExportSystemFields, string> val)
    {
        values = val;
        // After the reset, the row created here is the one that Rows[0] refers to below, and it
        // receives the dictionary directly.
        table.ResetRows();
        TableRow item = table.GetOrCreateRow(new FieldRow());
        SetHightlightColors(item);
        ((FieldRow)table.Rows[0].Item).values = val;
        table.Rows[0].RefreshColumns(table.Rows[0].Item);
        table.ProcessUpdates();
    }

    /// <summary>
    /// Cells from column 17 up get a new style with the current remove and hover icons, and are
    /// disabled. Mode 174 is passed through as given.
    /// </summary>
    private void SetHightlightColors(TableRow row)
    {
        for (int i = 17; i < row.Cells.Count; i++)
        {
            QuickTableCell cell = row.Cells[i, true];
            cell.Style = new CellStyle();
            cell.Style.Mode = 174;
            cell.Style.Image = removeIcon;
            cell.Style.HoverImage = removeHoverIcon;
            cell.IsEnabled = false;
        }
    }

    protected override void Dispose(bool disposing)
    {
        // The handler is removed on every Dispose call, not only when disposing is true.
        AppContext2.Current2().RemoveThemeChangedHandler(ThemeChanged);
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        SuspendLayout();
        base.AutoScaleMode = AutoScaleMode.None;
        base.Name = "ImportExportFieldsCtrl";
        base.Size = new Size(1372, 38);
        ResumeLayout(false);
    }
}

/// <summary>
/// Supplies the table's columns and cell values for one row. The position of each entry in
/// columnParams is the column index that getValue casts to ImportExportSystemFields, so entry order
/// must follow the enum numbering.
/// </summary>
internal class FieldRow : TableItemBase, ITableItem
{
    /// <summary>
    /// A shared counter, so each new row gets the next id. ItemId and ToString return that id.
    /// </summary>
    internal static int nextId = 0;

    public static readonly ColumnParams[] columnParams = new ColumnParams[]
    {
        new ColumnParams("chart.screen.cdsexport.date", 110, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.date", 110, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.date", 110, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.time", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.time", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.time", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.open", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.hiegh", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.low", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.close", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.volume", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.ask", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.askVolume", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.bid", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.bidVolume", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.lastPrice", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.lastPriceVolume", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.ignored", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.ignored", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.ignored", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.ignored", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.ignored", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.ignored", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.ignored", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.ignored", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.ignored", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.ignored", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.ignored", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.ignored", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.ignored", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.ignored", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.ignored", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.ignored", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.ignored", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.ignored", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.ignored", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("chart.screen.cdsexport.ignored", 70, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true)
    };

    internal Dictionary<ImportExportSystemFields, string> values;

    private List<IItemListener> listeners;

    private int id;

    public string ItemId => id.ToString();

    public FieldRow()
        : base(null)
    {
        listeners = new List<IItemListener>();
        id = nextId++;
    }

    public virtual int ColumnCount()
    {
        return columnParams.Length;
    }

    /// <summary>
    /// Returns an empty string when no values are set or the column's field has no entry. So a row
    /// created before SetValues shows blanks.
    /// </summary>
    public virtual object getValue(int column)
    {
        if (values == null)
        {
            return "";
        }

        if (values.ContainsKey((ImportExportSystemFields)column))
        {
            return values[(ImportExportSystemFields)column];
        }

        return "";
    }

    public virtual string getColumnLabel(int column, out object o)
    {
        o = getValue(column);
        return o.ToString();
    }

    public virtual void addItemListener(IItemListener listener)
    {
        // A listener that is already registered is not added twice. fireUpdate then calls each one
        // once, in the order they were added.
        if (!listeners.Contains(listener))
        {
            listeners.Add(listener);
        }
    }

    public virtual void removeItemListener(IItemListener listener)
    {
        if (listeners.Contains(listener))
        {
            listeners.Remove(listener);
        }
    }

    public virtual void fireUpdate()
    {
        for (int i = 0; i < listeners.Count; i++)
        {
            listeners[i].updateItem(this);
        }
    }

    public ColumnParams GetColumnParams(int i)
    {
        // This sets the flag on the shared static array entry, so it stays set for every FieldRow
        // once any of them is asked for that column.
        if (i >= 17)
        {
            columnParams[i].IsToolTip = true;
        }

        return columnParams[i];
    }

    public override string ToString()
    {
        return id.ToString();
    }
}
