/*
 * Shows an overflow button for tool strip items that their own strip has clipped. AddItems and
 * RemoveItems keep the tracked item list, and ThemeChanged loads the brushes and images that
 * OnPaint draws with. On each click the dropdown is rebuilt from whichever tracked items are
 * clipped at that moment. When nothing is clipped, no icon is drawn and hovering does not change
 * the look.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace OrderEntry2
{
	public partial class MoreActionButton : Control, IThemeable
	{

		/// <summary>
		/// Repaints only when the value actually changes, so repeated enter or leave events cost
		/// nothing.
		/// </summary>
		bool IsHovered { get { return isHovered; } set { if (isHovered != value) { isHovered = value; Invalidate(); } } }

		bool HasOverflowItems
		{
			// An item counts when it is Available but its Bounds do not fit wholly inside its
			// parent's client area; an item at X=380 with width 40 in a 400-wide strip counts.
			get { return trackedItems.Any(item => item.Available && !item.GetCurrentParent().ClientRectangle.Contains(item.Bounds)); }
		}

		public MoreActionButton()
		{
			trackedItems = new List<ToolStripItem>();
			DoubleBuffered = true;
			overflowMenu = new ChartActionToolStrip();
			overflowMenu.Renderer = App.Runtime.ThemedMenuRenderer.Instance;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			System.Drawing.Brush backgroundBrush = null;
			Image backgroundImg = null;

			if (IsHovered && HasOverflowItems)
			{
				backgroundBrush = hoverBrush;
				backgroundImg = hoverImage;
			}
			else
			{
				backgroundBrush = defaultBrush;
				backgroundImg = defaultImage;
			}

			// Brushes and images stay null until ThemeChanged runs, so before that nothing is
			// painted.
			if (backgroundBrush != null)
			{
				e.Graphics.FillRectangle(backgroundBrush, this.ClientRectangle);
			}

			if (HasOverflowItems && backgroundImg != null)
			{
				e.Graphics.DrawImage(backgroundImg, App.Runtime.ThemeManager.CenterImageRect(this.ClientRectangle, backgroundImg.Size));
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			IsHovered = true;
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			IsHovered = false;
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			// Detaching handlers before clearing keeps them from piling up across repeated clicks.
			for (int i = 0; i < overflowMenu.Items.Count; i++)
			{
				overflowMenu.Items[i].Click -= OnOverflowItemClick;
			}
			overflowMenu.Items.Clear();

			var items = new List<AccountLookup.RibbonCommand>();

			for (int i = 0; i < trackedItems.Count; i++)
			{
				if (!trackedItems[i].GetCurrentParent().ClientRectangle.Contains(trackedItems[i].Bounds) && trackedItems[i].Available)
				{
					// Each group becomes its own submenu right away, while single commands are
					// collected and built together below, so groups come first in the menu.
					if (trackedItems[i].Tag is AccountLookup.MenuGroup)
					{
						overflowMenu.Items.Add(AccountLookup.GroupedMenuStrip.CreateGroupItem((AccountLookup.MenuGroup)trackedItems[i].Tag, OnOverflowItemClick));
					}
					else
					{
						items.Add(trackedItems[i].Tag as AccountLookup.RibbonCommand);
					}
				}
			}

			overflowMenu.Items.AddRange(Screens.MainForm.CreateMenuItems<ToolStripMenuItem>(items, null).ToArray());

			for (int i = 0; i < overflowMenu.Items.Count; i++)
			{
				AccountLookup.GroupedMenuStrip.UpdateItemVisibility(overflowMenu.Items[i]);
			}

			// Opens at the control's bottom-left corner, just below it.
			overflowMenu.Show(this, new Point { X = 0, Y = this.Height });
		}

		protected override void OnLocationChanged(EventArgs e)
		{
			base.OnLocationChanged(e);

			this.Invalidate();
		}

		private void OnOverflowItemClick(object sender, EventArgs e)
		{
			// Items whose Tag is not a RibbonCommand do nothing.
			AccountLookup.RibbonCommand tag = (sender as ToolStripItem)?.Tag as AccountLookup.RibbonCommand;
			if (tag != null)
			{
				AccountLookup.ActionRegistry.ActionDispatcher.Execute(tag);
			}
		}

		public void AddItems(ToolStripItemCollection items)
		{
			// Copies the items present at this call; items added to the collection later are not
			// tracked.
			trackedItems.AddRange(items.OfType<ToolStripItem>().ToArray());
		}

		public void RemoveItems(ToolStripItemCollection items)
		{
			for (int i = 0; i < items.Count; i++)
			{
				trackedItems.Remove(items[i]);
			}
		}

		public void ThemeChanged()
		{
			defaultImage = AppContext2.Instance.ThemeColors.GetBitmap("a_header.more_action_default_button.png", false);
			hoverImage = AppContext2.Instance.ThemeColors.GetBitmap("a_header.more_action_hover_button.png", false);
			defaultBrush = AppContext2.Instance.ThemeColors.Brushes.AppWindowBackgroundBrush;
			hoverBrush = BrushFactory.CreateSolidBrush(AppContext2.Instance.ThemeColors.Colors.AppWindow_MoreActionBackColor);
		}
	}
}
