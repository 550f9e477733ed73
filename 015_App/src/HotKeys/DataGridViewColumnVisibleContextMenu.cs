/*
 * Builds and drives a grid's context menu: a three-level nested group-by menu, then one checkable
 * item per grid column for toggling visibility, then a columns manager entry. UpdateMenuItems has
 * to run first, because ShowGroupItems, OnOpening and the drop-down handlers reach items by their
 * position in the layout it creates. A click on a group-by level writes that level's column into
 * the grid and reapplies grouping, while a click on a column item flips that column's visibility
 * and saves the column settings. ClearMenuItems detaches the handlers and drops the grid
 * reference.
 */
using AppSettings;
using Grid;
using Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
namespace HotKeys
{

    /// <summary>
    /// A ContextMenuStrip that works with DataGridView and it's GroupBy feauture.
    /// It allows to select up to three columns to group by and also allows the user to
    /// change the visibility of the columns the grid has.
    /// </summary>
    [ControlName("DataGridViewColumnVisibleContextMenu")]
    public class DataGridViewColumnVisibleContextMenu : AccountToolStrip
    {
        /// <summary>
        /// Set true in OnOpening and false in OnClosing.
        /// </summary>
        bool isOpen;
        GridControl grid;
        bool showGroupBy;
        bool showColumnsManager;
        ToolStripMenuItem groupByMenuItem;
        ToolStripMenuItem thenGroupByMenuItem;
        ToolStripMenuItem lastGroupByMenuItem;
        ToolStripMenuItem columnsManagerMenuItem;
        ToolStripSeparator columnsManagerSeparator;
        /// <summary>
        /// When true, OnOpening cancels every opening.
        /// </summary>
        protected bool isReadOnly;
        /// <summary>
        /// Read at each opening to show or hide the columns manager item and its separator
        /// together.
        /// </summary>
        protected bool hideColumnsManager;

        /// <summary>
        /// Fires when the columns manager item is clicked
        /// </summary>
        public event EventHandler ColumnsManagerClicked;

        /// <summary>
        /// Gets if the menu is currently showing.
        /// </summary>
        public bool IsOpen
        {
            get { return isOpen; }
        }

        /// <summary>
        /// Sets the value that determines if the menu items are visible or not
        /// </summary>
        public bool ShowGroupItems
        {
            set
            {
                // Items 0 and 1 are the group-by menu and its separator as laid out by
                // UpdateMenuItems; before that method fills Items, these indexers throw.
                this.Items[0].Visible = value;
                this.Items[1].Visible = value;
            }

        }

        /// <summary>
        /// Initializes a new instance of the DataGridViewColumnVisibleContextMenu class.
        /// </summary>
        public DataGridViewColumnVisibleContextMenu(GridControl dataGridView)
        {
            showGroupBy = true;
            showColumnsManager = true;
            grid = dataGridView;
            // No items are built here; UpdateMenuItems creates them.
            this.Renderer = ButtonImages.GetMenuRenderer();
        }

        /// <summary>
        /// Recreates the sub menus
        /// </summary>
        public virtual void UpdateMenuItems()
        {
            // Top-level order is: group-by menu, separator, one item per grid column in grid
            // order, separator, columns manager. OnOpening relies on column i being at Items[i +
            // 2].
            var newItems = new List<ToolStripItem>();
            Items.Clear();

            groupByMenuItem = new ToolStripMenuItem(Localizer.GetString("panel.menu.GroupBy"));
            thenGroupByMenuItem = new ToolStripMenuItem(Localizer.GetString("panel.menu.thenGroupBy"));
            // The third level reuses the same "then group by" label as the second.
            lastGroupByMenuItem = new ToolStripMenuItem(Localizer.GetString("panel.menu.thenGroupBy"));

            groupByMenuItem.Visible = showGroupBy;

            newItems.Add(groupByMenuItem);

            ToolStripSeparator separator = new ToolStripSeparator();
            separator.Visible = showGroupBy;
            newItems.Add(separator);

            // If the English text for the group-by entry is the "#hidden#" marker, the group-by
            // menu and its separator are hidden whatever showGroupBy says.
            if (Localizer.GetStringForLanguage("panel.menu.GroupBy", "en") == "#hidden#")
            {
                groupByMenuItem.Visible = false;
                separator.Visible = false;
            }

            // All three levels share one click handler; the level stored in each GroupByTag tells
            // them apart.
            groupByMenuItem.DropDownItemClicked += new ToolStripItemClickedEventHandler(OnGroupByItemClicked);
            thenGroupByMenuItem.DropDownItemClicked += new ToolStripItemClickedEventHandler(OnGroupByItemClicked);
            lastGroupByMenuItem.DropDownItemClicked += new ToolStripItemClickedEventHandler(OnGroupByItemClicked);

            // Only the top level refreshes on opening, and it refreshes all three levels at once,
            // since the nested menus can only be reached through it.
            groupByMenuItem.DropDownOpening += new EventHandler(OnGroupByDropDownOpening);

            int count = grid.Columns.Count;
            // Holds count + 3 slots: None at 0, the columns at 1 to count, then a separator and
            // the next-level submenu. With 4 columns: None 0, columns 1 to 4, separator 5,
            // then-group-by 6. Grid column i sits at slot i + 1, which OnGroupByDropDownOpening
            // relies on.
            ToolStripItem[] firstItems = new ToolStripItem[count + 3];
            ToolStripMenuItem item = null;
            ToolStripMenuItem none = new ToolStripMenuItem(Localizer.GetString("panel.menu.GroupBy.None"));
            none.CheckOnClick = true;
            // A column index of -1 in the tag means no grouping at that level.
            none.Tag = new GroupByTag(0, -1);
            firstItems[0] = none;
            for (int i = 0; i < count; i++)
            {
                item = new ToolStripMenuItem(grid.Columns[i].HeaderText);
                item.CheckOnClick = true;
                item.Tag = new GroupByTag(0, grid.Columns[i].Index);
                firstItems[i + 1] = item;
            }
            firstItems[firstItems.Length - 2] = new ToolStripSeparator();
            firstItems[firstItems.Length - 1] = thenGroupByMenuItem;
            groupByMenuItem.DropDownItems.AddRange(firstItems);

            firstItems = new ToolStripItem[count + 3];
            none = new ToolStripMenuItem(Localizer.GetString("panel.menu.GroupBy.None"));
            none.CheckOnClick = true;
            none.Tag = new GroupByTag(1, -1);
            firstItems[0] = none;

            for (int i = 0; i < count; i++)
            {
                item = new ToolStripMenuItem(grid.Columns[i].HeaderText);
                item.CheckOnClick = true;
                item.Tag = new GroupByTag(1, grid.Columns[i].Index);
                firstItems[i + 1] = item;
            }

            firstItems[firstItems.Length - 2] = new ToolStripSeparator();
            firstItems[firstItems.Length - 1] = lastGroupByMenuItem;
            thenGroupByMenuItem.DropDownItems.AddRange(firstItems);

            // The last level has no further submenu, so it needs only count + 1 slots.
            firstItems = new ToolStripItem[count + 1];

            none = new ToolStripMenuItem(Localizer.GetString("panel.menu.GroupBy.None"));
            none.CheckOnClick = true;
            none.Tag = new GroupByTag(2, -1);
            firstItems[0] = none;
            for (int i = 0; i < count; i++)
            {
                item = new ToolStripMenuItem(grid.Columns[i].HeaderText);
                item.CheckOnClick = true;
                item.Tag = new GroupByTag(2, grid.Columns[i].Index);
                firstItems[i + 1] = item;
            }

            lastGroupByMenuItem.DropDownItems.AddRange(firstItems);
            ToolStripItem[] toolStripItems = new ToolStripMenuItem[count];
            firstItems = toolStripItems;
            for (int i = 0; i < count; i++)
            {
                item = new ToolStripMenuItem(grid.Columns[i].HeaderText);
                item.Checked = grid.Columns[i].Visible;
                // The tag is the column Name, which OnItemClicked looks up with
                // grid.Columns.Contains. These items are not CheckOnClick, so their check is
                // flipped by hand there.
                item.Tag = grid.Columns[i].Name;
                firstItems[i] = item;
            }

            newItems.AddRange(firstItems);

            columnsManagerMenuItem = new ToolStripMenuItem(Localizer.GetString("panel.menu.ColumnsManager") + "...");
            columnsManagerMenuItem.Visible = showColumnsManager;
            // This tag string is matched in OnItemClicked's switch, so the two must stay
            // identical.
            columnsManagerMenuItem.Tag = "Columns manager";

            columnsManagerSeparator = new ToolStripSeparator();
            newItems.Add(columnsManagerSeparator);
            newItems.Add(columnsManagerMenuItem);

            Items.AddRange(newItems.ToArray());
        }

        private void OnGroupByDropDownOpening(object sender, EventArgs e)
        {
            ToolStripMenuItem ddi = sender as ToolStripMenuItem;

            if (ddi == null)
                return;

            // visible1 counts the columns offered at level 0; visible2 counts the same columns
            // minus the one already applied at level 0.
            int visible1 = 0, visible2 = 0, visible3 = 0;
            for (int i = 0; i < grid.Columns.Count; i++)
            {
                ToolStripMenuItem mi1 = ddi.DropDownItems[i + 1] as ToolStripMenuItem;
                ToolStripMenuItem mi2 = thenGroupByMenuItem.DropDownItems[i + 1] as ToolStripMenuItem;
                ToolStripMenuItem mi3 = lastGroupByMenuItem.DropDownItems[i + 1] as ToolStripMenuItem;
                bool visible = false;

                ManagedGridColumn managedColumn = grid.Columns[i] as ManagedGridColumn;
                // Columns that are not ManagedGridColumn are always offered; managed ones are
                // hidden at every level if they are always hidden or cannot be grouped by.
                if (managedColumn != null && (managedColumn.AlwaysHidden || !managedColumn.CanGroupBy))
                {
                    mi1.Visible = false;
                    mi2.Visible = false;
                    mi3.Visible = false;
                }
                else
                {
                    mi1.Visible = true;
                    mi2.Visible = true;
                    mi3.Visible = true;

                    visible = true;
                    visible1++;
                    visible2++;
                    visible3++;
                }

                // The column applied at level 0 is removed from levels 1 and 2, and the column
                // applied at level 1 is removed from level 2, so one column cannot be offered
                // again at a deeper level.
                if (grid.AppliedGroupBy.ColumnIndexes[0] == i)
                {
                    mi2.Visible = false;
                    mi3.Visible = false;
                    if (visible)
                        visible2--;
                }
                if (grid.AppliedGroupBy.ColumnIndexes[1] == i)
                {
                    mi3.Visible = false;
                }

                // Check marks follow grid.GroupBy, while visibility above follows
                // grid.AppliedGroupBy.
                mi1.Checked = (grid.GroupBy.ColumnIndexes[0] == i);
                mi2.Checked = (grid.GroupBy.ColumnIndexes[1] == i);
                mi3.Checked = (grid.GroupBy.ColumnIndexes[2] == i);
            }


            ((ToolStripMenuItem)ddi.DropDownItems[0]).Checked = (grid.GroupBy.ColumnIndexes[0] == -1);
            ((ToolStripMenuItem)thenGroupByMenuItem.DropDownItems[0]).Checked = (grid.GroupBy.ColumnIndexes[1] == -1);
            ((ToolStripMenuItem)lastGroupByMenuItem.DropDownItems[0]).Checked = (grid.GroupBy.ColumnIndexes[2] == -1);

            // A deeper submenu shows only when more than one column is offered at the level above
            // and that level has an applied column. Example: 3 groupable columns with one applied
            // at level 0 give visible1 = 3 and visible2 = 2, so the third level can also show once
            // level 1 is applied.
            thenGroupByMenuItem.Visible = visible1 > 1 && !(grid.AppliedGroupBy.ColumnIndexes[0] == -1);
            lastGroupByMenuItem.Visible = visible2 > 1 && !(grid.AppliedGroupBy.ColumnIndexes[1] == -1);
        }

        private void OnGroupByItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            GroupByTag tag = e.ClickedItem.Tag as GroupByTag;
            if (tag != null)
            {
                // Clicking the column already set at its level clears that level. Example: level 1
                // holds column 3, and clicking column 3 at level 1 sets it to -1. None carries -1,
                // so clicking it always ends with -1.
                if ((tag.Level == 0 && grid.GroupBy.ColumnIndexes[0] == tag.ColumnIndex) ||
                    (tag.Level == 1 && grid.GroupBy.ColumnIndexes[1] == tag.ColumnIndex) ||
                    (tag.Level == 2 && grid.GroupBy.ColumnIndexes[2] == tag.ColumnIndex))
                {
                    grid.SetGroupByColumn(tag.Level, -1);
                    grid.ApplyGroupBy();
                }
                else

                {
                    grid.SetGroupByColumn(tag.Level, tag.ColumnIndex);
                    grid.ApplyGroupBy();
                }
            }
        }

        /// <summary>
        /// Handles the click event of the DropDownItems
        /// </summary>
        protected override void OnItemClicked(ToolStripItemClickedEventArgs e)
        {
            // The group-by menu and the separators carry no tag, so clicks on them are ignored
            // here.
            if (e.ClickedItem.Tag == null)
                return;

            string name = e.ClickedItem.Tag.ToString();

            switch (name)
            {
                case "Columns manager":
                    ColumnsManagerClicked?.Invoke(null, null);

                    break;
                case "Close":
                    this.Close(ToolStripDropDownCloseReason.ItemClicked);
                    break;

                default:

                    if (grid.Columns.Contains(name))
                    {
                        ToolStripMenuItem mItem = e.ClickedItem as ToolStripMenuItem;
                        // Measured before the toggle: if every column was hidden, the columns are
                        // resized after one is shown again.
                        bool noneVisible = true;
                        for (int i = 0; i < grid.Columns.Count; i++)
                        {
                            if (grid.Columns[i].Visible)
                            {
                                noneVisible = false;
                                break;
                            }
                        }

                        // The check is flipped by hand, the grid column follows it, and the new
                        // state is saved.
                        mItem.Checked = !mItem.Checked;
                        grid.Columns[name].Visible = mItem.Checked;
                        grid.SaveColumnSettings();

                        if (noneVisible)
                            grid.ResizeColumns();
                    }
                    break;
            }
        }

        /// <summary>
        /// Prevents opening if the control is not editable.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnOpening(CancelEventArgs e)
        {
            if (isReadOnly)
            {
                e.Cancel = true;
            }
            else
            {
                try
                {
                    isOpen = true;
                    this.SuspendLayout();

                    for (int i = 0; i < grid.Columns.Count; i++)
                    {
                        if (grid.Columns[i] is ManagedGridColumn)
                        {
                            // Items[i + 2] pairs grid column i with its visibility item; items for
                            // non-managed columns keep the state set by the last UpdateMenuItems.
                            this.Items[i + 2].Visible = !((ManagedGridColumn)grid.Columns[i]).AlwaysHidden;
                            ((ToolStripMenuItem)this.Items[i + 2]).Checked = ((ManagedGridColumn)grid.Columns[i]).Visible;
                        }
                    }
                    
                    if (columnsManagerSeparator != null && columnsManagerMenuItem != null)
                    {
                        columnsManagerSeparator.Visible = columnsManagerMenuItem.Visible = !hideColumnsManager;
                    }
                }
                catch
                {
                }
                finally
                {
                    // Layout is resumed and the base opening runs even when the refresh above
                    // throws.
                    this.ResumeLayout();
                    base.OnOpening(e);
                }
            }
        }

        protected override void OnClosing(ToolStripDropDownClosingEventArgs e)
        {
            isOpen = false;
            base.OnClosing(e);
        }

        /// <summary>
        /// Clears the menu items and detaches their handlers
        /// </summary>
        public void ClearMenuItems()
        {
            Items.Clear();

            columnsManagerMenuItem = null;
            columnsManagerSeparator = null;

            if (thenGroupByMenuItem != null)
            {
                thenGroupByMenuItem.DropDownItems.Clear();
                // Detaching keeps the discarded submenus from calling back into this menu.
                thenGroupByMenuItem.DropDownItemClicked -= new ToolStripItemClickedEventHandler(OnGroupByItemClicked);
                thenGroupByMenuItem = null;
            }

            if (lastGroupByMenuItem != null)
            {
                lastGroupByMenuItem.DropDownItems.Clear();
                lastGroupByMenuItem.DropDownItemClicked -= new ToolStripItemClickedEventHandler(OnGroupByItemClicked);
                lastGroupByMenuItem = null;
            }

            if (groupByMenuItem != null)
            {
                groupByMenuItem.DropDownItems.Clear();
                groupByMenuItem.DropDownItemClicked -= new ToolStripItemClickedEventHandler(OnGroupByItemClicked);
                groupByMenuItem.DropDownOpening -= new EventHandler(OnGroupByDropDownOpening);
            }

            this.Items.Clear();
            // After this, UpdateMenuItems and the handlers would dereference a null grid, so the
            // menu cannot be rebuilt or opened again.
            grid = null;
        }
    }
}
