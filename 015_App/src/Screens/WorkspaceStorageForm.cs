/*
 * Pop-up list of saved workspace files that lets the user load or remove one with a single click.
 * ShowAt builds a new form, sizes it to the file count, fills one row per file and opens it just
 * above the parent control. Selecting a row passes that row's full file name to the load callback,
 * and clicking a row's remove icon passes it to the remove callback. Either action closes the
 * form. Losing focus also closes it, and OnClosed detaches the handlers, runs the close handler
 * once and drops every reference, including the static instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Core2;
using ITableItem2;
using QuickTableControls;
using InteractiveColumn = QuickTableControls.RowActionButton;

namespace Screens
{
    [Controls2.ScreenNameAttribute("WorkspaceStorageScreen")]
    public partial class WorkspaceStorageForm : AdvancedControls.AdvancedPopupForm
    {
        private WorkspaceStorageForm(EventHandler<string> RemoveCallBack, EventHandler<string> LoadCallBack, Action OnCloseHandler)
        {
            this.HasCaption = false;
            this.ShowInTaskbar = false;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;

            this.removeCallback = RemoveCallBack;
            this.loadCallback = LoadCallBack;
            this.onCloseHandler = OnCloseHandler;

            table = new QuickTable();
            // An item with null fields is bound here, but no row is added for it; real rows come
            // only from FillRows.
            table.BindTable(new WorkspaceStorageItem(null, null, null), null);
            table.HeaderVisible = false;
            table.AllowColumnReorder = false;
            table.AllowColumnResize = false;
            table.ShowContextMenu = false;
            table.AllowSorting = false;
            table.ShowGridLines = false;
            table.FullRowSelect = true;
            table.AllowMultiSelect = false;
            table.HighlightOnHover = true;
            table.DisplayMode = TableSelectionMode.SingleRow;
            table.SelectionChanged += OnTableSelectionChanged;

            removeColumn = new InteractiveColumn("common_icons.16x16_remove_table_row_default.png", "common_icons.16x16_remove_table_row_hover.png");
            removeColumn.Clicked += OnRemoveRowClicked;
            removeColumn.IsAlwaysVisible = true;
            removeColumn.HoverBackColor = AppContext2.Instance.ThemeColors.Colors.DropdownMenu_ActiveItemBackColor;
            // The remove icon is attached to the first and only column, so it appears in that
            // column of every row.
            table.tableColumns[0].AdditionalAction = removeColumn;

            table.Dock = DockStyle.Fill;

            this.Controls.Add(table);
            this.ThemeChanged();
        }

        public static void ShowAt(Control parent, List<string> workspaceFiles, EventHandler<string> RemoveCallBack, EventHandler<string> LoadCallBack, Action OnCloseHandler)
        {
            instance = new WorkspaceStorageForm(RemoveCallBack, LoadCallBack, OnCloseHandler);
            // Height grows by one row per file plus one, capped at 12 rows; with a 20-pixel row, 3
            // files give 80, then 84 after the 4-pixel margin. workspaceFiles must not be null.
            int width = Math.Min((workspaceFiles.Count + 1) * instance.table.RowHeight, 12 * instance.table.RowHeight);
            width = width + 4;
            instance.Size = new Size(152, width);

            instance.FillRows(workspaceFiles);

            Point p = Point.Empty;
            if (parent != null)
            {
                p = parent.PointToScreen(Point.Empty);
                // Moves the pop-up up by its own height so it sits above the parent; without a
                // parent it opens at the screen origin.
                p.Y -= instance.Height;
            }

            instance.ShowForm(p, null);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            this.Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Handlers are detached before ResetRows, so clearing the rows cannot reach the load
            // or remove callbacks.
            removeColumn.Clicked -= OnRemoveRowClicked;
            table.SelectionChanged -= OnTableSelectionChanged;
            table.ResetRows();

            if (onCloseHandler != null)
            {
                onCloseHandler();
                // Cleared after the call so a repeated close cannot run it twice.
                onCloseHandler = null;
            }

            removeCallback = null;
            loadCallback = null;
            removeColumn = null;
            table = null;
            instance = null;
        }

        private void FillRows(List<string> workspaceFiles)
        {
            table.ResetRows();

            for (int i = 0; i < workspaceFiles.Count; i++)
            {
                table.GetOrCreateRow(new WorkspaceStorageItem(Path.GetFileNameWithoutExtension(workspaceFiles[i]), workspaceFiles[i], null));
            }
        }

        private void OnRemoveRowClicked(TableRow row, Rectangle additionalActionRect)
        {
            WorkspaceStorageItem workspaceStorageRow = row.Item as WorkspaceStorageItem;
            if (removeCallback != null && workspaceStorageRow != null)
            {
                // Makes the next selection change only clear this flag instead of loading, so the
                // remove click does not also load the file.
                removeInProgress = true;
                removeCallback(this, workspaceStorageRow.FileName);
                this.Close();
            }
        }

        private void OnTableSelectionChanged(object sender, EventArgs e)
        {
            if (removeInProgress)
            {
                removeInProgress = false;
                return;
            }

            // With no selected row, loadRow is null and nothing is loaded.
            TableRow loadRow = table.SelectedTableRows.FirstOrDefault();
            WorkspaceStorageItem workspaceStorageRow = loadRow?.Item as WorkspaceStorageItem;
            if (loadCallback != null && workspaceStorageRow != null)
            {
                loadCallback(this, workspaceStorageRow.FileName);
                this.Close();
            }
        }
    }
}
