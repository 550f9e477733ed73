/*
 * Keeps a row of tabs to at most five visible ones around the selected tab, and lists the rest in
 * a drop-down menu button docked at the right. Each tab added through AddTabItem gets a menu item
 * at the same index. The visibility, check-mark, text and click code all pair tabs with menu items
 * by that index. A change of selection can come from the index or item setters, the mouse wheel, a
 * menu click or the inner strip's own event, and each of these ends in UpdateVisibleTabs, which
 * recomputes the five-tab window.
 */
namespace GradationScale
{
    using System.Drawing;
    using System.Windows.Forms;
    using com.TalnoNor.Trading.controls.AdvancedStyle;
    
    [Controls2.ScreenName("HeatmapAutoHideTabStrip")]
    internal class HeatmapAutoHideTabStrip : Panel, OrderEntry2.IPasswordEntry, Resources.IThemeable, CellBase
    {
        /// <summary>
        /// The inner strip holds the tab items and raises the selection event; most public
        /// properties here pass straight through to it.
        /// </summary>
        private readonly AdvancedTabStrip tabStrip = new AdvancedTabStrip();

        /// <summary>
        /// The drop-down button's items mirror TabItems one for one, in the same order. It is shown
        /// only once there are more tabs than the five-tab window holds.
        /// </summary>
        private readonly AdvancedButton menuButton = new AdvancedButton();
        
        /// <summary>
        /// Raised after the visible window has been updated, with the inner strip's event argument
        /// passed on unchanged.
        /// </summary>
        public event AdvancedControls.EventArgsHandler TabSelectionChanged;
        
        public string Guid => this.guid;

        public AdvancedTabStripStyle TabStripStyle
        {
            get => this.tabStrip.AdvancedTabStripStyle;
            set => this.tabStrip.AdvancedTabStripStyle = value;
        }
        
        public bool ShowTooltips
        {
            get => this.tabStrip.ShowTooltips;
            set => this.tabStrip.ShowTooltips = value;
        }
        
        public Color TabItemsBackgroundColor
        {
            get => this.tabStrip.TabItemsBackgroundColor;
            set => this.tabStrip.TabItemsBackgroundColor = value;
        }
        
        public AdvancedControls.TooltipPlacement TooltipDirection
        {
            get => this.tabStrip.TooltipDirection;
            set => this.tabStrip.TooltipDirection = value;
        }
        
        public AdvancedButton AddButton => this.tabStrip.addButton;

        public AdvancedTabWidthStyle WidthStyle
        {
            get => this.tabStrip.WidthStyle;
            set => this.tabStrip.WidthStyle = value;
        }

        public AdvancedTabStrip.TabItemCollection TabItems => this.tabStrip.TabItems;

        public AdvancedTabItem SelectedTabItem
        {
            get => this.tabStrip.SelectedTabItem;
            set
            {
                this.tabStrip.SelectedTabItem = value;
                // The index is read back from the strip after the assignment, so the window
                // follows whatever the strip actually selected.
                this.UpdateVisibleTabs(this.tabStrip.SelectedTabIndex);
            }
        }

        public int SelectedTabIndex
        {
            get => this.tabStrip.SelectedTabIndex;
            set
            {
                this.tabStrip.SelectedTabIndex = value;
                this.UpdateVisibleTabs(this.tabStrip.SelectedTabIndex);
            }
        }

        private readonly string guid;

        public HeatmapAutoHideTabStrip()
        {
            this.guid = GuidFactory.NewGuid();
            this.Name = "HeatmapAutoHideTabStrip";
            this.DoubleBuffered = true;
            this.Padding = this.Margin = Padding.Empty;
            this.tabStrip.AdvancedTabStripStyle = AdvancedTabStripStyle.OhioState;
            this.tabStrip.OffsetBetweenTabs = 1;
            this.tabStrip.Dock = DockStyle.Fill;
            this.tabStrip.Padding = new Padding(0, 0, 0, 6);
            this.tabStrip.ShowTooltips = false;
            this.tabStrip.Size = new Size(222, 41);
            this.tabStrip.TabIndex = 0;
            this.tabStrip.TabItemsBackgroundColor = Color.Empty;
            this.tabStrip.Text = "_toolbarTabStrip";
            this.tabStrip.TooltipDirection = default(AdvancedControls.TooltipPlacement);
            // The strip's own add button is hidden here but stays reachable through AddButton.
            this.tabStrip.addButton.Visible = false;
            this.tabStrip.WidthStyle = AdvancedTabWidthStyle.AutoSizedEvenlyDistributed;
            // With this subscription, clicks on the tabs themselves also move the window, not only
            // changes made through this class.
            this.tabStrip.SelectedTabChanged += this.OnTabStripSelectedTabChanged;
            this.menuButton.ImageAlign = ContentAlignment.MiddleCenter;
            this.menuButton.Location = new Point(175, 0);
            this.menuButton.Name = "buttonWithMenu";
            this.menuButton.Dock = DockStyle.Right;
            this.menuButton.Size = new Size(24, 24);
            this.menuButton.AutoExpandOnClick = true;
            this.menuButton.ShowSubItems = true;
            this.menuButton.DontDrawAutoExpandArrow = true;
            this.menuButton.Style = AdvancedButtonStyle.HeatmapToolbar;
            this.menuButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Right;
            // The menu button is added after the docked-fill tab strip so that the strip fills
            // only the space the right-docked button leaves.
            this.Controls.Add(this.tabStrip);
            this.Controls.Add(this.menuButton);
            // Runs once now so the menu button has its images and back colour before any theme
            // change is reported.
            this.ThemeChanged();
        }
        
        public void AddTabItem(AdvancedTabItem item)
        {
            this.tabStrip.TabItems.Add(item);
            // Five tabs fit in the visible window, so the menu is shown only from the sixth tab
            // on.
            this.menuButton.Visible = this.tabStrip.TabItems.Count > 5;
            // The menu item is added after the tab so that it lands at the same index as the new
            // tab.
            this.AddMenuItem(item);
        }
        
        public void ClearTabItems()
        {
            this.tabStrip.TabItems.Clear();
            // Handlers are detached before the items are dropped, so the discarded menu items no
            // longer call back into this control.
            foreach (ToolStripItem dropDownItem in this.menuButton.DropDownItems)
                dropDownItem.Click -= this.OnMenuItemClick;
            this.menuButton.ClearDropDownItems();
            this.menuButton.Visible = false;
        }

        public void ReselectTab()
        {
            var selectedTabItem = this.tabStrip.SelectedTabItem;
            if (selectedTabItem == null)
                return;
            // Passing through -1 makes the final assignment a real change of selection, instead of
            // setting the already selected item again.
            this.tabStrip.SelectedTabIndex = -1;
            this.tabStrip.SelectedTabItem = selectedTabItem;
        }
        
        public void Localize()
        {
            // Copies each tab's text to the menu item at the same index. The menu must hold at
            // least as many items as there are tabs.
            for (int index = 0; index < this.TabItems.Count; ++index)
                (this.menuButton.DropDownItems[index] as ToolStripMenuItem).Text = (this.TabItems[index]).Text;
        }
        
        public void ThemeChanged()
        {
            this.tabStrip.ThemeChanged();
            // The strip is themed first so that its new back colour can be copied onto the button,
            // which sits on the same row.
            this.menuButton.BackColor = this.tabStrip.BackColor;
            Bitmap bitmap1 = AppContext2.Instance.ThemeColors.GetBitmap("b_toolbar.toolStripMenuIcons.more_actions_regular.png", false);
            Bitmap bitmap2 = AppContext2.Instance.ThemeColors.GetBitmap("b_toolbar.toolStripMenuIcons.more_actions_hover.png", false);
            AdvancedControls.ButtonStyleMap buttonStyle = AdvancedControls.ButtonStyleMap.Create(default(AdvancedButtonStyle));
            // Only the second image slot uses the hover bitmap; the checked states show the
            // regular bitmap in every slot.
            buttonStyle.SetImages(bitmap1, bitmap2, bitmap1, bitmap1);
            buttonStyle.SetCheckedImages(bitmap1, bitmap1, bitmap1, bitmap1);
            this.menuButton.ApplyStyles(buttonStyle);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // A negative delta (wheel turned toward the user) steps to the previous tab, and a
            // positive one steps to the next. At either end nothing changes: at index 0 with a
            // negative delta, the first test fails and the else branch returns because the delta
            // is not positive. The steps go through SelectedTabIndex, so the window moves too.
            if (e.Delta < 0 && this.SelectedTabIndex > 0)
            {
                this.SelectedTabIndex--;
            }
            else
            {
                if (e.Delta <= 0 || this.SelectedTabIndex >= this.TabItems.Count - 1)
                    return;
                this.SelectedTabIndex++;
            }
        }
        
        private void UpdateVisibleTabs(int index)
        {
            // The menu check mark follows the selected index; an index of -1 leaves every item
            // unchecked.
            for (int index1 = 0; index1 < this.menuButton.DropDownItems.Count; ++index1)
            {
                ToolStripMenuItem dropDownItem = this.menuButton.DropDownItems[index1] as ToolStripMenuItem;
                if (dropDownItem != null)
                    dropDownItem.Checked = index1 == index;
            }
            var num1 = this.TabItems.Count;
            // The window runs from index-2 up to index+3 (exclusive) and is shifted to stay five
            // wide at either edge. With 8 tabs, index 4 shows tabs 2..6. Index 1 would start below
            // zero, so it becomes 0..4. Index 6 would reach past the end, so it becomes 3..7.
            var num2 = index - 2;
            var num3 = index + 3;
            if (num2 < 0)
            {
                num2 = 0;
                num3 = 5;
            }
            if (num3 >= num1)
            {
                // With fewer than five tabs, num2 goes negative here and the window covers every
                // tab. For example, 3 tabs give -2..3, so all menu items are hidden.
                num2 = num1 - 5;
                num3 = num1;
            }
            for (int index1 = 0; index1 < this.TabItems.Count; ++index1)
            {
                // A tab inside the window is shown and its menu item hidden; outside the window it
                // is the other way round, so hidden tabs are reached through the menu.
                bool flag = num2 <= index1 && index1 < num3;
                this.TabItems[index1].Visible = flag;
                ToolStripMenuItem dropDownItem = this.menuButton.DropDownItems[index1] as ToolStripMenuItem;
                dropDownItem.Visible = !flag;
            }
        }

        private void OnMenuItemClick(object sender, System.EventArgs e)
        {
            var menuItem = sender as ToolStripMenuItem;
            // The clicked item's position in the menu is its tab's index. Going through the
            // property updates the window as well as the strip.
            this.SelectedTabIndex = this.menuButton.DropDownItems.IndexOf(menuItem);
        }
        
        private void OnTabStripSelectedTabChanged(AdvancedControls.TabItemPair ev)
        {
            this.UpdateVisibleTabs(this.tabStrip.SelectedTabIndex);
            this.TabSelectionChanged?.Invoke(ev);
        }
        
        private void AddMenuItem(AdvancedTabItem item)
        {
            ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem.Click += this.OnMenuItemClick;
            toolStripMenuItem.Text = item.Text;
            // The tab's Tag is copied onto the menu item, but selection itself goes by index, not
            // by Tag.
            toolStripMenuItem.Tag = item.Tag;
            this.menuButton.DropDownItems.Add(toolStripMenuItem);
        }
    }
}
