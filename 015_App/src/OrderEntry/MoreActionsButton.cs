/*
 * Shows a drop-down of the tracked tool strip items that are available but not fully inside their
 * parent strip's client area. Callers register and unregister items through AddItems and
 * RemoveItems. Painting fills the theme background and draws the centered icon only while at least
 * one such overflow item exists, using the hover variants while the mouse is over the control. A
 * click rebuilds the menu from scratch and shows it below the button, and choosing an entry
 * dispatches its tagged RibbonItem through ActionDispatcher. ThemeChanged must run before anything
 * is drawn, since the icons and brushes start out null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using Localization;
using Grid;
using AccountLookup;
using NetTrader;
using RibbonItem = AccountLookup.RibbonCommand;

namespace OrderEntry
{
    public class MoreActionsButton : Control, IThemable
    {
        private AccountToolStrip dropDown;
        private List<ToolStripItem> trackedItems;
        private Image defaultIcon;
        private Image hoverIcon;
        private Brush defaultBackground;
        private Brush hoverBackground;
        private Boolean isHovered;

        /// <summary>
        /// The setter repaints only when the value actually changes, so repeated enter or leave
        /// events cause no extra redraws.
        /// </summary>
        private Boolean IsHovered
        {
            get
            {
                return isHovered;
            }
            set
            {
                if (isHovered != value)
                {
                    isHovered = value;
                    this.Invalidate();
                }
            }
        }
        /// <summary>
        /// An item counts as overflowed when it is Available and its Bounds are not fully contained
        /// in its parent's ClientRectangle. For example, a 60 px item at X=380 in a 400 px strip
        /// reaches 440 and qualifies.
        /// </summary>
        private Boolean HasOverflowItems
        {
            get
            {
                return trackedItems.Any((ToolStripItem item) => { return item.Available && !item.GetCurrentParent().ClientRectangle.Contains(item.Bounds); });
            }
        }
        public MoreActionsButton()
        {
            trackedItems = new List<ToolStripItem>();
            this.DoubleBuffered = true;
            dropDown = new AccountToolStrip();
            dropDown.Renderer = ButtonImages.Current2();
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            Brush backgraound = null;
            Image icon = null;
            if (IsHovered)
            {
                backgraound = hoverBackground;
                icon = hoverIcon;
            }
            else
            {
                backgraound = defaultBackground;
                icon = defaultIcon;
            }

            if (backgraound != null)
                e.Graphics.FillRectangle(backgraound, this.ClientRectangle);
            if (HasOverflowItems && icon != null)
            {
                e.Graphics.DrawImage(icon, ThemeManager.GetCenterOf(this.ClientRectangle, icon.Size));
            }
        }
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            this.IsHovered = true;
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            this.IsHovered = false;
        }
        protected override void OnMouseClick(MouseEventArgs e)
        {
            // Each click builds new menu items, so OnItemClick is detached from the previous ones
            // before they are cleared and dropped.
            foreach (var toolboxItem in (dropDown.Items.OfType<ToolStripItem>()))
            {
                toolboxItem.Click -= OnItemClick;
            }
            dropDown.Items.Clear();
            var agItems = new List<RibbonItem>();
            for (Int32 i = 0; i < trackedItems.Count; i++)
			{
				// This uses the same overflow test as HasOverflowItems, so the menu lists exactly
				// the items whose presence makes the icon appear. A GroupItem tag becomes a
				// submenu right away, while other tags are collected for one batch conversion.
				if (trackedItems[i].Available == true && trackedItems[i].GetCurrentParent().ClientRectangle.Contains(trackedItems[i].Bounds) == false)
				{
					if (trackedItems[i].Tag is GroupItem)
						dropDown.Items.Add(GroupedMenuStrip.BuildMenuItem(trackedItems[i].Tag as GroupItem, OnItemClick));
					else
						agItems.Add(trackedItems[i].Tag as RibbonItem);
				}
			}
	
			// Plain commands are appended after all group submenus, whatever their order in
			// trackedItems.
			dropDown.Items.AddRange(MainForm.CreateMenuItems(agItems, null).ToArray());
			for (Int32 i = 0; i < dropDown.Items.Count; i++)
				GroupedMenuStrip.UpdateItemVisibility(dropDown.Items[i]);
			
			// The point is in button coordinates, so the menu opens directly under the button's
			// left edge.
			dropDown.Show(this, new Point(0, this.Height));
        }
        /// <summary>
        /// Whether the icon shows is decided only in OnPaint, so repainting after a move
        /// re-evaluates whether any tracked item is now clipped.
        /// </summary>
        protected override void OnLocationChanged(EventArgs e) {
			base.OnLocationChanged(e);
			this.Invalidate();
		}
        private void OnItemClick(Object sender, EventArgs e)
        {
            // Senders that are not ToolStripItems, or whose Tag is not a RibbonItem, are ignored.
            RibbonItem item = (sender as ToolStripItem)?.Tag as RibbonItem;
            if (item != null)
                ActionDispatcher.Instance.Dispatch(item);
        }
        /// <summary>
        /// This copies the items present at call time, so items added to the collection later are
        /// not tracked. Calling it twice with the same collection tracks each item twice.
        /// </summary>
        public void AddItems(ToolStripItemCollection items)
        {
            trackedItems.AddRange(items.OfType<ToolStripItem>().ToArray());
        }
        public void RemoveItems(ToolStripItemCollection items)
        {
            for (Int32 i = 0; i < items.Count; i++)
            {
                // List.Remove drops only the first occurrence, so an item added twice stays
                // tracked once.
                trackedItems.Remove(items[i]);
            }
        }
        public void ThemeChanged()
        {
            defaultIcon = ThemeManager.Current2().ThemePalette.GetBitmap("a_header.more_action_default_button.png", false);
            hoverIcon = ThemeManager.Current2().ThemePalette.GetBitmap("a_header.more_action_hover_button.png", false);
            // Both states share one brush, so hovering changes only the icon.
            defaultBackground = hoverBackground = ThemeManager.Current2().ThemePalette.AppWindow_BackgroundColorBrush;
        }
    }
}
