/*
 * Wraps a tab strip in a panel that adds a right-docked overflow menu button. Every tab has a
 * matching drop-down menu item at the same index. The strip shows at most five tabs, in a sliding
 * window around the selection, and the menu lists only the tabs outside that window. Selection
 * changes from the property setters, the mouse wheel, a menu click or the strip's own event all
 * end in highlightMenuItem, which redraws the window and the menu checkmarks. Tabs and menu items
 * must stay index-aligned, so they should be added through AddTabItem and removed through
 * ClearTabItems.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using AppPaths;
using App.Trading.Ui;
using Forms2;
using __nab77d8ebc33987a95c06b1b8;
using __nace610bb5dc23c8bbc321a66;

using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace HeatMap
{
    [global::Forms2.ControlAlias("HeatmapAutoHideTabStrip")]
    internal class HeatmapAutoHideTabStrip : Panel, ITabStrip, IAreaSelector, IComponentIdentity
    {
        private readonly string instanceGuid;
        private readonly AdvancedTabStrip tabStrip;
        private readonly AdvancedButton menuButton;

        /// <summary>
        /// Raised from __tabChanged, only after the visible window and the menu checkmarks have
        /// been updated.
        /// </summary>
        public event TabChangedHandler TabSelectionChanged;

        public string Guid => instanceGuid;

        public AdvancedTabStripStyle TabStripStyle
        {
            get { return tabStrip.AdvancedTabStripStyle; }
            set { tabStrip.AdvancedTabStripStyle = value; }
        }

        public bool ShowTooltips
        {
            get { return tabStrip.ShowTooltips; }
            set { tabStrip.ShowTooltips = value; }
        }

        public Color TabItemsBackgroundColor
        {
            get { return tabStrip.TabItemsBackgroundColor; }
            set { tabStrip.TabItemsBackgroundColor = value; }
        }

        public AdvancedControls.TooltipPlacement TooltipDirection
        {
            get { return tabStrip.TooltipDirection; }
            set { tabStrip.TooltipDirection = value; }
        }

        public AdvancedButton AddButton
        {
            get { return tabStrip.addButton; }
        }

        public AdvancedTabWidthStyle WidthStyle
        {
            get { return tabStrip.WidthStyle; }
            set { tabStrip.WidthStyle = value; }
        }

        public AdvancedTabStrip.TabItemCollection TabItems => tabStrip.TabItems;

        public AdvancedTabItem SelectedTabItem
        {
            get { return tabStrip.SelectedTabItem; }
            set
            {
                tabStrip.SelectedTabItem = value;
                // Reads the index back from the strip, so the window follows what the strip
                // actually selected.
                highlightMenuItem(tabStrip.SelectedTabIndex);
            }
        }

        public int SelectedTabIndex
        {
            get { return tabStrip.SelectedTabIndex; }
            set
            {
                tabStrip.SelectedTabIndex = value;
                highlightMenuItem(tabStrip.SelectedTabIndex);
            }
        }

        public HeatmapAutoHideTabStrip()
        {
            instanceGuid = IdFactory.NewId();

            tabStrip = new AdvancedTabStrip();
            menuButton = new AdvancedButton();

            Name = "HeatmapAutoHideTabStrip";
            DoubleBuffered = true;

            // The chained assignment clears both padding and margin.
            Padding =
                Margin = Padding.Empty;

            // tabStrip
            //
            tabStrip.AdvancedTabStripStyle = AdvancedTabStripStyle.Flat;
            tabStrip.OffsetBetweenTabs = 1;
            tabStrip.Dock = DockStyle.Fill;
            tabStrip.Padding = new Padding(0, 0, 0, 6);
            tabStrip.ShowTooltips = false;
            tabStrip.Size = new Size(222, 41);
            tabStrip.TabIndex = 0;
            tabStrip.TabItemsBackgroundColor = Color.Empty;
            tabStrip.Text = "_toolbarTabStrip";
            tabStrip.TooltipDirection = AdvancedControls.TooltipPlacement.Auto;
            // The strip's own add button is hidden; the panel shows only tabs and the overflow
            // menu button.
            tabStrip.addButton.Visible = false;
            tabStrip.WidthStyle = AdvancedTabWidthStyle.FillStripWidth;
            tabStrip.SelectedTabChanged += this.__tabChanged;
            
            // _buttonWithMenu
            //
            menuButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            menuButton.Location = new System.Drawing.Point(175, 0);
            menuButton.Name = "buttonWithMenu";
            menuButton.Dock = DockStyle.Right;
            menuButton.Size = new System.Drawing.Size(24, 24);
            menuButton.AutoExpandOnClick = true;
            menuButton.ShowSubItems = true;
            menuButton.DontDrawAutoExpandArrow = true;
            menuButton.Style = AdvancedButtonStyle.ComplexWithBorder;
            menuButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.AutoExpandPart;
            
            // Added after the tab strip so the right-docked button keeps its edge and the
            // fill-docked strip takes the remaining width.
            Controls.Add(tabStrip);
            Controls.Add(menuButton);

            // Applies the themed "more actions" images to the menu button at once, so it is not
            // drawn without images.
            this.ThemeChanged();
        }

        public void AddTabItem(AdvancedTabItem item)
        {
            tabStrip.TabItems.Safe_AddItem(item);
            // The window shows five tabs, so the overflow menu is useful only from the sixth tab
            // on.
            menuButton.Visible = tabStrip.TabItems.Count > 5;
            // Appending in the same order as the tab keeps menu index i paired with tab index i.
            addMenuItem(item);
            highlightMenuItem(tabStrip.SelectedTabIndex);
        }

        public void ClearTabItems()
        {
            tabStrip.TabItems.Safe_Clear();
            // Handlers are detached before the items are dropped, so the discarded items keep no
            // reference to this control.
            foreach (ToolStripItem ev in menuButton.DropDownItems)
            {
                ev.Click -= ToolStripMenuItem_Click;
            }
            menuButton.ClearDropDownItems();
        }

        public void ReselectCurrentTab()
        {
            var selected_tab_item = tabStrip.SelectedTabItem;
            if (selected_tab_item != null)
            {
                // Clearing the selection first makes the reassignment of the same item a real
                // change for the strip.
                tabStrip.SelectedTabIndex = -1;
                tabStrip.SelectedTabItem = selected_tab_item;
            }
        }

        public void Localize()
        {
            // Copies each tab's text onto the menu item at the same index, which relies on the two
            // lists being aligned.
            for (var i = 0; i < TabItems.Count; i++)
            {
                var item = TabItems[i];
                ((menuButton.DropDownItems[i]) as ToolStripMenuItem).Text = item.Text;
            }
        }

        public void ThemeChanged()
        {
            tabStrip.ThemeChanged();
            menuButton.BackColor = tabStrip.BackColor;
            
            var selectionImage_regular = ThemeManager.GetCurrent().ThemeBrushes.GetBitmap("b_toolbar.toolStripMenuIcons.more_actions_regular.png", false);
            var selectionImage_hover = ThemeManager.GetCurrent().ThemeBrushes.GetBitmap("b_toolbar.toolStripMenuIcons.more_actions_hover.png", false);

            var style = AdvancedButtonStyleSet.Clone(AdvancedButtonStyle.Complex);
            style.SetAllStateImages(selectionImage_regular, selectionImage_hover, selectionImage_regular, selectionImage_regular);
            style.SetAllStateForeColors(selectionImage_regular, selectionImage_regular, selectionImage_regular, selectionImage_regular);

            menuButton.ApplyStyles(style);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // Wheel down (negative delta) moves to the previous tab and wheel up to the next one;
            // nothing happens at either end.
            if (e.Delta < 0 && SelectedTabIndex > 0)
                SelectedTabIndex--;
            else if (e.Delta > 0 && SelectedTabIndex < TabItems.Count - 1)
                SelectedTabIndex++;
        }

        private void highlightMenuItem(int index)
        {
            // Puts the checkmark only on the menu item whose index matches the selection.
            for (var i = 0; i < menuButton.DropDownItems.Count; i++)
            {
                if ((menuButton.DropDownItems[i]) is ToolStripMenuItem item)
                {
                    item.Checked = i == index;
                }
            }

            var count = TabItems.Count;
            // The window spans two tabs before the selection to two after it. With index 4 of 10
            // it covers 2 to 6. Index 1 clamps to 0 to 4, and index 8 of 10 shifts to 5 to 9. With
            // 3 tabs, start becomes -2 and finish 3, so all three are shown.
            var start = index - 2;
            var finish = index + 3;
            if (start < 0)
            {
                start = 0;
                finish = 5;
            }
            if (finish >= count)
            {
                start = count - 5;
                finish = count;
            }
            // A tab inside the window is visible on the strip and hidden in the menu, and a tab
            // outside it is the reverse.
            for (var i = 0; i < TabItems.Count; i++)
            {
                var inWindow = start <= i && i < finish;
                TabItems[i].Visible = inWindow;
                (menuButton.DropDownItems[i] as ToolStripMenuItem).Visible = !inWindow;
            }
        }

        private void ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var item = sender as ToolStripMenuItem;
            // The clicked item's position in the drop-down equals the tab index, because both
            // lists were filled in the same order.
            SelectedTabIndex = menuButton.DropDownItems.IndexOf(item);
        }

        private void __tabChanged(TabChangedEventArgs ev)
        {
            highlightMenuItem(tabStrip.SelectedTabIndex);
            TabSelectionChanged?.Invoke(ev);
        }

        private void addMenuItem(AdvancedTabItem item)
        {
            var menuItem = new ToolStripMenuItem();
            menuItem.Click += ToolStripMenuItem_Click;
            menuItem.Text = item.Text;
            // The tab's Tag is carried over so the menu item refers to the same data.
            menuItem.Tag = item.Tag;
            menuButton.DropDownItems.Add(menuItem);
        }
    }
}
