/*
 * Builds and drives a grid context menu with two jobs: a nested three-level group-by menu, and one
 * check item per grid column that shows or hides that column. UpdateMenuItems rebuilds every item
 * from the grid's columns. The first-level dropdown's opening handler then hides columns that
 * cannot be grouped and checks the current grouping, and clicks at any grouping level go to one
 * handler that calls SetGroupColumn and DataBind on the grid. OnItemClicked handles the column
 * toggles and the columns-manager entry, OnOpening and OnClosing keep IsOpen current, and
 * ClearMenu unhooks the handlers and drops the grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Globals;
using GridMenus;
using PanelNameAttribute;
using Session;

namespace TradeSelectors
{
    /// <summary>
    /// Class represents context menu for view quick access menu of columns of DataGridViews
    /// </summary>
    [Codedom("DataGridViewColumnVisibleContextMenu")]
    public partial class ColumnVisibilityContextMenu : ColumnVisibleContextMenu
    {
        /// <summary>
        /// Gets a value indicating whether this <see cref="ColumnVisibilityContextMenu"/> is showed.
        /// </summary>
        /// <value>
        /// <c>True</c> if showed, otherwise <c>False</c>.
        /// </value>
        public bool IsOpen
        {
            // Set to true in OnOpening and back to false in OnClosing.
            get { return isDropDown; }
        }

        /// <summary>
        /// Gets or sets group manager [after sort] menu items visibility.
        /// </summary>
        public bool ShowGroupingItems
        {
            set
            {
                // Items 0 and 1 are the top-level group-by entry and its separator in the layout
                // UpdateMenuItems builds, so the menu must have been built before this is set.
                Items[0].Visible = value;
                Items[1].Visible = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnVisibilityContextMenu"/> class.
        /// </summary>
        /// <param name="dataGridView">The data grid view.</param>
        public ColumnVisibilityContextMenu(StyledDataGrid dataGridView) :
            base()
        {
            // No items are built here. UpdateMenuItems reads both flags and must run before the
            // menu is shown or ShowGroupingItems is set.
            isGroupMenuShow = true;
            enableColumnsManager = true;
            this.dataGridView = dataGridView;
            this.Renderer = (ToolStripRenderer)RendererFactory.GetInstance();
        }

        /// <summary>
        /// Updates menu items.
        /// </summary>
        public virtual void UpdateMenuItems()
        {
            List<System.Windows.Forms.ToolStripItem> itemsCols = new List<System.Windows.Forms.ToolStripItem>();

            // The menu is rebuilt from scratch so that it matches the grid's current columns.
            // Handlers are attached only to the newly created group items.
            Items.Clear();

            this.firstLevelGroup = new System.Windows.Forms.ToolStripMenuItem(Localization.GetString("panel.menu.GroupBy"));
            this.secondLevelGroup = new System.Windows.Forms.ToolStripMenuItem(Localization.GetString("panel.menu.thenGroupBy"));
            this.thridLevelGroup = new System.Windows.Forms.ToolStripMenuItem(Localization.GetString("panel.menu.thenGroupBy"));
            this.firstLevelGroup.Visible = isGroupMenuShow;
            itemsCols.Add(this.firstLevelGroup);
            ToolStripSeparator separator1 = new ToolStripSeparator();
            separator1.Visible = isGroupMenuShow;
            itemsCols.Add(separator1);
            // A #hidden# value for the English GroupBy text works as a switch that hides the whole
            // grouping entry, whatever isGroupMenuShow says.
            if (Localization.GetStringForLanguage("panel.menu.GroupBy", "en") == "#hidden#")
            {
                this.firstLevelGroup.Visible = false;
                separator1.Visible = false;
            }
            this.firstLevelGroup.DropDownItemClicked += new ToolStripItemClickedEventHandler(firstLevelGroup_MouseCliked);
            this.secondLevelGroup.DropDownItemClicked += new ToolStripItemClickedEventHandler(firstLevelGroup_MouseCliked);
            this.thridLevelGroup.DropDownItemClicked += new ToolStripItemClickedEventHandler(firstLevelGroup_MouseCliked);
            this.firstLevelGroup.DropDownOpening += new EventHandler(firstLevelGroup_DropDownOpening);

            // This counts every column, visible or not. Which columns can be grouped is decided
            // only when the first-level dropdown opens.
            int filtedVisibleColCount = this.dataGridView.Columns.Count;

            // Each of the first two levels holds a None item, one item per column, a separator and
            // the next level's submenu. With 3 columns the array has 6 slots: None at 0, columns
            // at 1 to 3, the separator at 4 and the submenu at 5.
            ToolStripItem[] itemsGroups = new ToolStripItem[filtedVisibleColCount + 3];
            ToolStripMenuItem item;

            ToolStripMenuItem itemNone = new ToolStripMenuItem(Localization.GetString("panel.menu.GroupBy.None"));
            itemNone.CheckOnClick = true;
            // The tag carries the level (0, 1 or 2) and the column index, where -1 means no
            // grouping at that level. The click handler reads both values.
            itemNone.Tag = new ColumnClickTag(0, -1);
            itemsGroups[0] = itemNone;
            int i;
            for (i = 0; i < filtedVisibleColCount; i++)
            {
                item = new ToolStripMenuItem(this.dataGridView.Columns[i].HeaderText);
                item.CheckOnClick = true;

                item.Tag = new ColumnClickTag(0, this.dataGridView.Columns[i].Index);
                itemsGroups[i + 1] = item;
            }
            itemsGroups[itemsGroups.Length - 2] = new ToolStripSeparator();
            itemsGroups[itemsGroups.Length - 1] = this.secondLevelGroup;
            this.firstLevelGroup.DropDownItems.AddRange(itemsGroups);


            itemsGroups = new ToolStripItem[filtedVisibleColCount + 3];
            itemNone = new ToolStripMenuItem(Localization.GetString("panel.menu.GroupBy.None"));
            itemNone.CheckOnClick = true;
            itemNone.Tag = new ColumnClickTag(1, -1);
            itemsGroups[0] = itemNone;

            for (i = 0; i < filtedVisibleColCount; i++)
            {
                item = new ToolStripMenuItem(this.dataGridView.Columns[i].HeaderText);
                item.CheckOnClick = true;
                item.Tag = new ColumnClickTag(1, this.dataGridView.Columns[i].Index);
                itemsGroups[i + 1] = item;
            }

            itemsGroups[itemsGroups.Length - 2] = new ToolStripSeparator();
            itemsGroups[itemsGroups.Length - 1] = this.thridLevelGroup;
            this.secondLevelGroup.DropDownItems.AddRange(itemsGroups);


            // The third level is the last, so it holds only None and the column items, with no
            // separator or further submenu.
            itemsGroups = new ToolStripItem[filtedVisibleColCount + 1];
            itemNone = new ToolStripMenuItem(Localization.GetString("panel.menu.GroupBy.None"));
            itemNone.CheckOnClick = true;
            itemNone.Tag = new ColumnClickTag(2, -1);
            itemsGroups[0] = itemNone;

            for (i = 0; i < filtedVisibleColCount; i++)
            {
                item = new ToolStripMenuItem(this.dataGridView.Columns[i].HeaderText);
                item.CheckOnClick = true;
                item.Tag = new ColumnClickTag(2, this.dataGridView.Columns[i].Index);
                itemsGroups[i + 1] = item;
            }
            this.thridLevelGroup.DropDownItems.AddRange(itemsGroups);

            // itemsGroups is pointed at the same array, so the loop below fills
            // itemsVisibleColumn. These items follow the group entry and its separator, which is
            // why OnOpening addresses them as index + 2.
            ToolStripItem[] itemsVisibleColumn = new ToolStripMenuItem[this.dataGridView.Columns.Count];
            itemsGroups = itemsVisibleColumn;
            for (i = 0; i < this.dataGridView.Columns.Count; i++)
            {
                item = new ToolStripMenuItem(this.dataGridView.Columns[i].HeaderText);
                item.Checked = this.dataGridView.Columns[i].Visible;
                // OnItemClicked matches this column Name against the grid's columns to toggle
                // visibility.
                item.Tag = this.dataGridView.Columns[i].Name;
                itemsGroups[i] = item;
            }
            itemsCols.AddRange(itemsVisibleColumn);

            this.columnsManager = new ToolStripMenuItem(Localization.GetString("panel.menu.ColumnsManager") + "...");
            this.columnsManager.Visible = enableColumnsManager;
            // OnItemClicked matches this literal to raise ShowColumnsManager, so the two must stay
            // identical.
            this.columnsManager.Tag = "Columns manager";

            this.toolStripSeparator1 = new ToolStripSeparator();
            itemsCols.Add(this.toolStripSeparator1);
            itemsCols.Add(this.columnsManager);
            Items.AddRange(itemsCols.ToArray());
        }

        /// <summary>
        /// Handles the dropdown opening event of first level group.
        /// </summary>
        private void firstLevelGroup_DropDownOpening(object sender, EventArgs e)
        {
            // Only the first-level item has this handler. The second and third levels are nested
            // inside it, so their items are refreshed here too.
            ToolStripMenuItem firstLevel = sender as ToolStripMenuItem;
            if (firstLevel == null)
            {
                return;
            }
            int secondLevelVisibleCount = 0;
            int thirdLevelVisibleCount = 0;
            int fourthLevelVisibleCount = 0;
            // A column that is not a KeyValueColumn is treated as not groupable and is hidden at
            // every level.
            for (int itemStripIndex = 0; itemStripIndex < dataGridView.Columns.Count; itemStripIndex++)
            {
                // Index + 1 skips the None item in slot 0 of each level. This assumes the grid
                // still has the column count UpdateMenuItems built the menus with.
                var stripItem1 = firstLevel.DropDownItems[itemStripIndex + 1] as ToolStripMenuItem;
                var stripItem2 = secondLevelGroup.DropDownItems[itemStripIndex + 1] as ToolStripMenuItem;
                var stripItem3 = thridLevelGroup.DropDownItems[itemStripIndex + 1] as ToolStripMenuItem;


                bool isVisible = false;

                KeyValueColumn keyValueColumn = this.dataGridView.Columns[itemStripIndex] as KeyValueColumn;
                // A column is offered only if it is a KeyValueColumn that can sort by group and is
                // not flagged as unable to. Every other column is hidden at all three levels.
                if (keyValueColumn == null || keyValueColumn.CannotSortByGroup || !keyValueColumn.CanSortByGroup)
                {
                    stripItem1.Visible = false;
                    stripItem2.Visible = false;
                    stripItem3.Visible = false;
                }
                else
                {
                    stripItem1.Visible = true;
                    stripItem2.Visible = true;
                    stripItem3.Visible = true;
                    isVisible = true;
                    secondLevelVisibleCount++;
                    thirdLevelVisibleCount++;
                    fourthLevelVisibleCount++;
                }

                // A column already applied as the first grouping is not offered at the second or
                // third level, and it no longer counts toward the third level's choices.
                if (this.dataGridView.AppliedGrouping.ColumnIndexes[0] == itemStripIndex)
                {
                    stripItem2.Visible = false;
                    stripItem3.Visible = false;
                    if (isVisible)
                    {
                        thirdLevelVisibleCount--;
                    }
                }

                if (this.dataGridView.AppliedGrouping.ColumnIndexes[1] == itemStripIndex)
                {
                    // Likewise, a column applied at the second level is not offered at the third.
                    stripItem3.Visible = false;
                }

                // Check marks follow the selected grouping, while the hiding above follows the
                // applied grouping.
                stripItem1.Checked = this.dataGridView.SelectedGrouping.ColumnIndexes[0] == itemStripIndex;
                stripItem2.Checked = this.dataGridView.SelectedGrouping.ColumnIndexes[1] == itemStripIndex;
                stripItem3.Checked = this.dataGridView.SelectedGrouping.ColumnIndexes[2] == itemStripIndex;
            }
            ((ToolStripMenuItem)firstLevel.DropDownItems[0]).Checked = this.dataGridView.SelectedGrouping.ColumnIndexes[0] == -1;
            ((ToolStripMenuItem)secondLevelGroup.DropDownItems[0]).Checked = this.dataGridView.SelectedGrouping.ColumnIndexes[1] == -1;
            ((ToolStripMenuItem)thridLevelGroup.DropDownItems[0]).Checked = this.dataGridView.SelectedGrouping.ColumnIndexes[2] == -1;


            // A deeper submenu appears only when at least two columns can be chosen and the level
            // above is actually applied. Example: with two groupable columns and one applied at
            // level 0, secondLevelVisibleCount is 2, so the second-level submenu shows.
            // thirdLevelVisibleCount is 2 - 1 = 1, so the third-level submenu stays hidden.
            this.secondLevelGroup.Visible = secondLevelVisibleCount > 1 && this.dataGridView.AppliedGrouping.ColumnIndexes[0] != -1;
            this.thridLevelGroup.Visible = thirdLevelVisibleCount > 1 && this.dataGridView.AppliedGrouping.ColumnIndexes[1] != -1;
        }

        /// <summary>
        /// Handles the MouseCliked event of first level group item.
        /// </summary>
        void firstLevelGroup_MouseCliked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Items without a ColumnClickTag, such as separators, are ignored.
            ColumnClickTag command = e.ClickedItem.Tag as ColumnClickTag;
            if (command != null)
            {
                // Clicking the column already selected at its level turns that level off. For
                // example, with column 3 selected at level 1, clicking column 3 there calls
                // SetGroupColumn(1, -1). Clicking None when the level is already empty also lands
                // here and sets -1 again.
                if ((command.ThisLevel == 0 && this.dataGridView.SelectedGrouping.ColumnIndexes[0] == command.ColumnThisLevel) || (command.ThisLevel == 1 && this.dataGridView.SelectedGrouping.ColumnIndexes[1] == command.ColumnThisLevel) || (command.ThisLevel == 2 && this.dataGridView.SelectedGrouping.ColumnIndexes[2] == command.ColumnThisLevel))
                {
                    this.dataGridView.SetGroupColumn(command.ThisLevel, -1);
                    this.dataGridView.DataBind();
                }
                else
                {
                    // Any other item sets its column at its level. The grid is rebound in both
                    // branches so the new grouping takes effect.
                    this.dataGridView.SetGroupColumn(command.ThisLevel, command.ColumnThisLevel);
                    this.dataGridView.DataBind();
                }
            }
        }

        /// <summary>
        /// Occurs when an menu item is clicked.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnItemClicked(ToolStripItemClickedEventArgs e)
        {
            // Separators and the group-by entry carry no tag on this menu, so they end here.
            if (e.ClickedItem.Tag == null)
            {
                return;
            }
            string columnName = e.ClickedItem.Tag.ToString();
            if ("Columns manager" == columnName)
            {
                if (this.ShowColumnsManager != null)
                {
                    this.ShowColumnsManager(null, null);
                }
            }
            else if ("Close" == columnName)
            {
                // An item tagged Close closes the menu as if an item had been clicked.
                this.Close(ToolStripDropDownCloseReason.ItemClicked);
            }
            else if (this.dataGridView.Columns.Contains(columnName))
            {
                ToolStripMenuItem menuItem = e.ClickedItem as ToolStripMenuItem;
                bool canHidden = true;
                // canHidden stays true only when no grid column is visible before the toggle. Only
                // in that case is UpdateColumnsOrder called after the change.
                for (int index = 0; index < this.dataGridView.Columns.Count; index++)
                {
                    if (this.dataGridView.Columns[index].Visible)
                    {
                        canHidden = false;
                        break;
                    }
                }

                // The visibility items do not use CheckOnClick, so the check mark is flipped here
                // and copied to the column's Visible.
                menuItem.Checked = !menuItem.Checked;
                this.dataGridView.Columns[columnName].Visible = menuItem.Checked;
                this.dataGridView.UpdateColumnOrderAndVisibility();
                if (canHidden)
                {
                    this.dataGridView.UpdateColumnsOrder();
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.ToolStripDropDown.Opening"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.ComponentModel.CancelEventArgs"/> that contains the event data.</param>
        protected override void OnOpening(CancelEventArgs e)
        {
            // While ignoreOpening is set, the menu does not open at all.
            if (ignoreOpening)
            {
                e.Cancel = true;
                return;
            }
            try
            {
                isDropDown = true;
                this.SuspendLayout();
                for (int index = 0; index < this.dataGridView.Columns.Count; index++)
                {
                    if (this.dataGridView.Columns[index] is KeyValueColumn)
                    {
                        // Index + 2 skips the group-by entry and its separator at the top. Only
                        // KeyValueColumn columns are refreshed, and an item is hidden when its
                        // column is flagged as unable to group.
                        this.Items[index + 2].Visible = !((KeyValueColumn)this.dataGridView.Columns[index]).CannotSortByGroup;
                        ((ToolStripMenuItem)this.Items[index + 2]).Checked = ((KeyValueColumn)this.dataGridView.Columns[index]).Visible;
                    }
                }
                if (this.toolStripSeparator1 != null && this.columnsManager != null)
                {
                    // The columns-manager entry and its separator are hidden when
                    // enableColumnsManagerUpdate is set.
                    this.toolStripSeparator1.Visible = this.columnsManager.Visible = !enableColumnsManagerUpdate;
                }
            }
            catch
            {
            }
            finally
            {
                this.ResumeLayout();
                // This runs in finally, so layout resumes and the Opening event is raised even if
                // refreshing the items throws.
                base.OnOpening(e);
            }
        }

        /// <summary>
        /// Called on menu clossing
        /// </summary>
        protected override void OnClosing(ToolStripDropDownClosingEventArgs e)
        {
            // Keeps IsOpen false once the menu closes.
            isDropDown = false;
            base.OnClosing(e);
        }

        /// <summary>
        /// Clear resources.
        /// </summary>
        public void ClearMenu()
        {
            Items.Clear();
            this.columnsManager = null;
            this.toolStripSeparator1 = null;

            // The grouping handlers are unsubscribed before the submenus are dropped, so those
            // items no longer hold delegates pointing back to this menu.
            if (this.thridLevelGroup != null)
            {
                this.thridLevelGroup.DropDownItems.Clear();
                this.thridLevelGroup.DropDownItemClicked -= firstLevelGroup_MouseCliked;
                this.thridLevelGroup = null;
            }
            if (this.secondLevelGroup != null)
            {
                this.secondLevelGroup.DropDownItems.Clear();
                this.secondLevelGroup.DropDownItemClicked -= firstLevelGroup_MouseCliked;
                this.secondLevelGroup = null;
            }
            if (this.firstLevelGroup != null)
            {
                this.firstLevelGroup.DropDownItems.Clear();
                this.firstLevelGroup.DropDownItemClicked -= firstLevelGroup_MouseCliked;
                this.firstLevelGroup.DropDownOpening -= firstLevelGroup_DropDownOpening;
            }

            Items.Clear();
            // Afterwards the menu holds no grid, so it cannot be rebuilt or refreshed against one.
            this.dataGridView = null;
        }
    }
}
