using System;
using System.Collections.Generic;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Forms2
{
	/// <summary>
	/// A number input with a menu button at its right that chooses what the number means (the settings
	/// form's field type 203: a number with its closing type). The menu's items carry a MenuTag with their
	/// value; the chosen one is checked and its text shown on the button. The number sits in a panel of its
	/// own inside the control (the settings form finds the control as the number's grandparent).
	/// </summary>
	public class MenuControl : UserControl
	{
		private const int ButtonWidth = 60;

		private readonly Panel numericPanel;
		private readonly AdvancedNumeric numeric;
		private readonly AdvancedButton menuButton;
		private EventHandler menuItemClickHandlers;

		public MenuControl()
		{
			numeric = new AdvancedNumeric { Dock = DockStyle.Fill };
			numericPanel = new Panel { Dock = DockStyle.Fill };
			numericPanel.Controls.Add(numeric);
			menuButton = new AdvancedButton { Dock = DockStyle.Right, Width = ButtonWidth };
			Controls.Add(numericPanel);
			Controls.Add(menuButton);
			Height = numeric.Height;
		}

		public AdvancedNumeric GetNumeric()
		{
			return numeric;
		}

		public AdvancedButton GetMenuButton()
		{
			return menuButton;
		}

		/// <summary>Whether a click on the button opens its menu.</summary>
		public void SetAutoExpand(bool value)
		{
			menuButton.AutoExpandOnClick = value;
			menuButton.ShowSubItems = value;
		}

		/// <summary>Called with the clicked menu item after it became the chosen one.</summary>
		public void AddMenuItemClickHandler(EventHandler handler)
		{
			menuItemClickHandlers += handler;
		}

		/// <summary>
		/// The menu's items: each text with the value its item stands for; the item whose text is
		/// <paramref name="selectedKey"/> is the chosen one (else the first).
		/// </summary>
		public void SetMenuItems(Dictionary<string, object> items, string selectedKey)
		{
			menuButton.ClearDropDownItems();
			ToolStripMenuItem selected = null;
			foreach (KeyValuePair<string, object> pair in items)
			{
				ToolStripMenuItem item = new ToolStripMenuItem(pair.Key) { Tag = new MenuTag(this, pair.Value) };
				item.Click += OnMenuItemClick;
				menuButton.DropDownItems.Add(item);
				if (selected == null || pair.Key == selectedKey)
				{
					selected = item;
				}
			}
			if (selected != null)
			{
				Choose(selected);
			}
		}

		private void Choose(ToolStripMenuItem chosen)
		{
			foreach (ToolStripItem item in menuButton.DropDownItems)
			{
				ToolStripMenuItem menuItem = item as ToolStripMenuItem;
				if (menuItem != null)
				{
					menuItem.Checked = menuItem == chosen;
				}
			}
			menuButton.Text = chosen.Text;
		}

		private void OnMenuItemClick(object sender, EventArgs e)
		{
			ToolStripMenuItem item = sender as ToolStripMenuItem;
			if (item == null)
			{
				return;
			}
			Choose(item);
			menuItemClickHandlers?.Invoke(item, e);
		}
	}
}
