/*
 * A user control with a tab strip docked at the top of a content host, both inside a panel that
 * fills the control. Each added tab gets its own panel in the host, which holds the caller's
 * control, and the strip item is attached to that panel. Tab texts and tooltips are stored as
 * localization keys in the order they are added, so Localize can translate them again by index.
 * Selection changes on the strip are passed on through TabSelectionChanged.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Controls2;
using Core2;
using Resources;
using SelectedTabChangedHandler = AdvancedControls.EventArgsHandler;

namespace BlotterTabs
{
	public class BlotterTabControl : UserControl, IThemeable, ILocalizable
	{
		private AdvancedTabStrip tabStrip;
		private TabContentHost tabControl;
		private Panel tabContainerPanel;
		/// <summary>
		/// Localization keys of the tab texts, at the same indices as the strip's tab items.
		/// </summary>
		private List<string> optionTableTabNames;
		/// <summary>
		/// Tooltip keys at the same indices; an entry may be null.
		/// </summary>
		private List<string> optionTableTabTooltips;
		private Padding nameInnerPadding;

		public AdvancedTabWidthStyle TabWidthStyle
		{
			get
			{
				return tabStrip.WidthStyle;
			}
			set
			{
				tabStrip.WidthStyle = value;
			}
		}

		public string SelectedTabText
		{
			get
			{
				// Null when there is no strip or no selected tab.
				return tabStrip?.SelectedTabItem?.Text;
			}
		}

		public Control SelectedTabContent
		{
			get
			{
				// Returns the first child of the selected tab's panel, which is the control passed
				// to AddTab, or null at the first missing step.
				AdvancedTabStrip tabStrip = this.tabStrip;
				if (tabStrip == null)
				{
					return null;
				}
				AdvancedTabItem selectedTabItem = tabStrip.SelectedTabItem;
				if (selectedTabItem == null)
				{
					return null;
				}
				Control attachedControl = selectedTabItem.AttachedControl;
				if (attachedControl == null)
				{
					return null;
				}
				Control.ControlCollection values = attachedControl.Controls;
				if (values == null)
				{
					return null;
				}
				IEnumerable<Control> source = values.OfType<Control>();
				if (source == null)
				{
					return null;
				}
				return source.FirstOrDefault();
			}
		}

		public event SelectedTabChangedHandler TabSelectionChanged;

		/// <summary>The tab strip over the content (the products panel styles it).</summary>
		public AdvancedTabStrip TabStrip
		{
			get
			{
				return tabStrip;
			}
		}

		/// <summary>
		/// Read by AddTab for each new tab panel, so a later change leaves existing tabs as they
		/// are.
		/// </summary>
		public Padding ContentPadding
		{
			get
			{
				return nameInnerPadding;
			}
			set
			{
				nameInnerPadding = value;
			}
		}

		public int TabLeftPadding
		{
			get
			{
				return tabStrip.LeftPadding;
			}
			set
			{
				tabStrip.LeftPadding = value;
			}
		}

		public int TabOffset
		{
			get
			{
				return tabStrip.OffsetBetweenTabs;
			}
			set
			{
				tabStrip.OffsetBetweenTabs = value;
			}
		}

		public BlotterTabControl()
		{
			nameInnerPadding = new Padding(5);
			optionTableTabNames = new List<string>();
			optionTableTabTooltips = new List<string>();
			AutoScaleDimensions = new SizeF(6f, 13f);
			Dock = DockStyle.Fill;
			tabStrip = new AdvancedTabStrip();
			tabStrip.Dock = DockStyle.Top;
			tabStrip.ForeColor = Color.FromArgb(119, 119, 119);
			tabStrip.Location = new Point(0, 0);
			tabStrip.Name = "blotterTabStrip";
			tabStrip.SelectedTabIndex = -1;
			tabStrip.SelectedTabItem = null;
			tabStrip.Size = new Size(764, 25);
			tabStrip.addButton.Visible = false;
			tabStrip.DrawBottomLine = true;
			tabStrip.SelectedTabIndex = 0;
			tabControl = new TabContentHost();
			tabControl.Dock = DockStyle.Fill;
			tabControl.Location = new Point(0, 25);
			tabControl.Padding = new Padding(1, 0, 1, 2);
			tabControl.Size = new Size(764, 175);
			tabContainerPanel = new Panel();
			tabContainerPanel.Dock = DockStyle.Fill;
			tabContainerPanel.Size = new Size(764, 200);
			Controls.Add(tabContainerPanel);
			tabContainerPanel.Controls.Add(tabControl);
			// The strip is added after the filling host; WinForms docks the last-added control
			// first, so the strip takes the top 25 pixels and the host fills the rest.
			tabContainerPanel.Controls.Add(tabStrip);
			ThemeChanged();
			// Passes on the strip's tab pair unchanged; nothing is raised when no handler is
			// attached.
			tabStrip.SelectedTabChanged += delegate(AdvancedControls.TabItemPair ev)
			{
				TabSelectionChanged?.Invoke(ev);
			};
		}

		public void AddTab(Control control, string localizeKey, string tooltipLocalizeKey = null)
		{
			Panel tabRootPanel = new Panel();
			tabRootPanel.Location = new Point(179, 98);
			tabRootPanel.Size = new Size(136, 47);
			tabRootPanel.Visible = false;
			tabRootPanel.Dock = DockStyle.Fill;
			tabRootPanel.Padding = ContentPadding;
			tabControl.Controls.Add(tabRootPanel);
			AdvancedTabItem tabItem = new AdvancedTabItem(Charting.Localization2.Translate(localizeKey))
			{
				Enabled = control.Enabled
			};
			tabItem.AttachedControl = tabRootPanel;
			tabItem.AllowClose = false;
			// With no tooltip key the tooltip stays null rather than a translation of an empty
			// key.
			tabItem.Tooltip = (string.IsNullOrEmpty(tooltipLocalizeKey) ? null : Charting.Localization2.Translate(tooltipLocalizeKey));
			tabStrip.TabItems.AddTabItem(tabItem);
			tabRootPanel.Controls.Add(control);
			// Each added tab makes the first tab selected again.
			tabStrip.SelectedTabIndex = 0;
			// Keys are appended in the same order as the tab items, so Localize indexes both lists
			// alike.
			optionTableTabNames.Add(localizeKey);
			optionTableTabTooltips.Add(tooltipLocalizeKey);
		}

		public bool SelectTab(int index)
		{
			// Returns false and leaves the selection unchanged for any index outside the current
			// tabs.
			if (tabStrip.TabItems.Count > 0 && index >= 0 && index < tabStrip.TabItems.Count)
			{
				tabStrip.SelectedTabIndex = index;
				return true;
			}
			return false;
		}

		public void ThemeChanged()
		{
			if (tabStrip != null)
			{
				tabStrip.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
			}
			if (tabContainerPanel != null)
			{
				tabContainerPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
			}
		}

		public void Localize()
		{
			for (int i = 0; i < optionTableTabNames.Count; i++)
			{
				tabStrip.TabItems[i].Text = Charting.Localization2.Translate(optionTableTabNames[i]);
			}
			for (int j = 0; j < optionTableTabTooltips.Count; j++)
			{
				// Tabs without a tooltip key keep their current tooltip.
				if (!string.IsNullOrEmpty(optionTableTabTooltips[j]))
				{
					tabStrip.TabItems[j].Tooltip = Charting.Localization2.Translate(optionTableTabTooltips[j]);
				}
			}
			// Repaints the strip so the translated texts show at once.
			tabStrip?.Refresh();
		}
	}
}
