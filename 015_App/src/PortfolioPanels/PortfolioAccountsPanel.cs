/*
 * Builds the accounts-management screen: a groups-and-accounts list on the left, a positions table
 * on the right and the performance blotter below them, separated by draggable splitters. Selection
 * events from the list drive the other two parts: a group selection filters only the positions
 * table, while an account selection filters positions and is pushed to every blotter panel. Each
 * lifecycle override forwards to the three children and calls the base implementation. The XML
 * settings nest each child's settings under a named wrapper beneath the base panel's element.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using com.TalnoNor.Trading.cache;

namespace PortfolioPanels
{
	[Controls2.ScreenName("PortfolioManagementAccountsPanel")]
	partial class PortfolioAccountsPanel : App.Panels.ApplicationPanelBase
	{
		public PortfolioAccountsPanel(Charting.AppContext app, bool satelite) : base(app, satelite)
		{
			showTotalsRow = false;
			showGroupsPanel = false;
			showAccountsHeader = false;
			allowSelectionChange = false;
			isCompactLayout = false;
			autoSelectFirstGroup = false;
			groupsAndAccountsPanel = new App.PortfolioManagement.PortfolioGroupsAndAccountsPanel(app);
			groupsAndAccountsPanel.SelectedAccountChanged += new System.Action<com.TalnoNor.Trading.cache.Account>(OnSelectedAccountChanged);
			groupsAndAccountsPanel.SelectedGroupChanged += new System.Action<PortfolioGroups.AccountGroup>(OnSelectedGroupChanged);
			positionsPanel = new PositionPanels.PositionsPanel(app, satelite);
			performanceBlotter = new PortfolioBlotter.PortfolioPerformanceBlotter(app);

			blotterSplitter = new Controls2.AdvancedSplitter();
			blotterSplitter.Dock = DockStyle.Top;
			blotterSplitter.Height = 5;
			blotterSplitter.Name = "blotterSplitter";

			groupsSplitter = new Controls2.AdvancedSplitter();
			groupsSplitter.Dock = DockStyle.Left;
			groupsSplitter.Width = 5;
			groupsSplitter.Name = "groupsSplitter";

			leftPanel = new AdvancedPanel()
			{
				Dock = DockStyle.Left,
				Padding = new Padding(1),
				Width = 600
			};
			leftPanel.Controls.Add(groupsAndAccountsPanel);


			rightPanel = new AdvancedPanel()
			{
				Dock = DockStyle.Fill,
				Padding = new Padding(1)
			};
			rightPanel.Controls.Add(positionsPanel);

			// WinForms docks the last-added control first, so in topPanel the left panel takes the
			// left 600 pixels, the splitter sits beside it and the right panel fills the rest;
			// adding them in another order would let the Fill panel cover the others.
			var topPanel = new Panel();
			topPanel.Dock = DockStyle.Top;
			topPanel.Height = 300;
			topPanel.Controls.Add(rightPanel);
			topPanel.Controls.Add(groupsSplitter);
			topPanel.Controls.Add(leftPanel);

			// The same rule applies here: topPanel claims the top 300 pixels, the splitter sits
			// under it and the blotter, docked Fill in its own constructor, takes the remaining
			// height.
			Controls.Add(performanceBlotter);
			Controls.Add(blotterSplitter);
			Controls.Add(topPanel);

			// Runs after every child exists, so child themes and border colors are applied once at
			// creation and not only on a later theme change.
			ThemeChanged();
		}

		private void OnSelectedGroupChanged(PortfolioGroups.AccountGroup group)
		{
			// A group change reaches only the positions table; the blotter is not told about it.
			positionsPanel.SetSelectedGroup(group);
		}

		private void OnSelectedAccountChanged(Account account)
		{
			positionsPanel.SetSelectedAccount(account);
			performanceBlotter.ApplyAccountToAll(account);
		}

		public override void populate()
        {
			groupsAndAccountsPanel?.populate();
			positionsPanel?.populate();
			performanceBlotter?.PopulateAll();

			// Children refresh before the base panel here and in UpdateTotal, RecalculateTotal,
			// Localize and the item updates, whereas UpdateSettings and ThemeChanged run the base
			// first.
			base.populate();
		}


		public override void UpdateTotal()
        {
            groupsAndAccountsPanel?.UpdateTotal();
            positionsPanel?.UpdateTotal();
            performanceBlotter?.UpdateTotalAll();

			base.UpdateTotal();
		}

		public override void UpdateSettings(bool showLots)
		{
			base.UpdateSettings(showLots);

            groupsAndAccountsPanel?.UpdateSettings(showLots);
            positionsPanel?.UpdateSettings(showLots);
            performanceBlotter?.UpdateSettingsAll(showLots);
		}

		public override void RecalculateTotal()
        {
            groupsAndAccountsPanel?.RecalculateTotal();
            positionsPanel?.RecalculateTotal();
            performanceBlotter?.RecalculateAll();

            base.RecalculateTotal();
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();

            groupsAndAccountsPanel?.ThemeChanged();
            positionsPanel?.ThemeChanged();
            performanceBlotter?.ThemeChanged();
            blotterSplitter?.ThemeChanged();
            groupsSplitter?.ThemeChanged();

            // The border color is read from the current theme on each call, so both side panels
            // follow a theme switch.
            leftPanel?.SetBorderColors(AppContext2.Instance.ThemeColors.Colors.AdvancedPanel_AlternativeBorderColor, Color.Empty);
            rightPanel?.SetBorderColors(AppContext2.Instance.ThemeColors.Colors.AdvancedPanel_AlternativeBorderColor, Color.Empty);
		}

		public override void Localize()
        {
            groupsAndAccountsPanel?.Localize();
            positionsPanel?.Localize();
            performanceBlotter?.Localize();

            base.Localize();
		}

		public override void UpdateItems()
        {
            groupsAndAccountsPanel?.UpdateItems();
            positionsPanel?.UpdateItems();
            performanceBlotter?.UpdateItemsAll();
            base.UpdateItems();
        }

        public override void UpdateItemsAsync()
        {
			groupsAndAccountsPanel?.UpdateItemsAsync();
			positionsPanel?.UpdateItemsAsync();
			performanceBlotter?.UpdateItemsAsyncAll();
			base.UpdateItemsAsync();
		}


		public override string PanelHeader
		{
			get
			{
				return "Accounts management";
			}
		}

		public override void destroy()
		{
			// The removal builds new delegates for the same method on this instance; delegate
			// equality compares target and method, so they match the ones added in the
			// constructor.
			if (groupsAndAccountsPanel != null)
			{
				groupsAndAccountsPanel.SelectedAccountChanged -= new System.Action<com.TalnoNor.Trading.cache.Account>(OnSelectedAccountChanged);
				groupsAndAccountsPanel.SelectedGroupChanged -= new System.Action<PortfolioGroups.AccountGroup>(OnSelectedGroupChanged);
			}
			base.destroy();
		}

		protected override void Dispose(bool disposing)
		{
            groupsAndAccountsPanel?.Dispose();
            positionsPanel?.Dispose();
            performanceBlotter?.Dispose();

			base.Dispose(disposing);
		}

		public override string ToString()
		{
			return "NAME_PORTFOLIO_MANAGEMENT_ACCOUNTS_PANEL";
		}

		public override XmlElement GetXmlSettings(bool isCommon, bool allowHidden, bool isTemplate)
		{
			// Resulting shape: the base element, then GroupsAndAccountsPanelSettings,
			// PositionsPanelSettings and PerformanceBlotterSettings, each wrapping one child
			// element; the blotter's wrapper holds its PortfolioPerformanceBlotterControlSettings
			// element, which nests three more wrappers.
			var root = base.GetXmlSettings(isCommon, allowHidden, isTemplate);

			var xGroupsAndAccountsPanel = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("GroupsAndAccountsPanelSettings");
			xGroupsAndAccountsPanel.AppendChild(groupsAndAccountsPanel.GetXmlSettings(isCommon, allowHidden, isTemplate));
			root.AppendChild(xGroupsAndAccountsPanel);

			var xPositionsPanel = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("PositionsPanelSettings");
			xPositionsPanel.AppendChild(positionsPanel.GetXmlSettings(isCommon, allowHidden, isTemplate));
			root.AppendChild(xPositionsPanel);

			var xPerformanceControl = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("PerformanceBlotterSettings");
			xPerformanceControl.AppendChild(performanceBlotter.GetPerformanceSettings(isCommon, allowHidden, isTemplate));
			root.AppendChild(xPerformanceControl);

			return root;
		}

		public override void SetXmlSettings(XmlElement element)
		{
			// A null element leaves every setting unchanged, base ones included; wrappers are
			// matched by name, unknown ones are ignored and each child gets its wrapper's first
			// child as an element or null.
			if (element != null)
			{
				base.SetXmlSettings(element);

				for (int i = 0; i < element.ChildNodes.Count; i++)
				{
					switch (element.ChildNodes[i].Name)
					{
						case "GroupsAndAccountsPanelSettings":
							groupsAndAccountsPanel.SetXmlSettings(element.ChildNodes[i].FirstChild as XmlElement);
							break;
						case "PositionsPanelSettings":
							positionsPanel.SetXmlSettings(element.ChildNodes[i].FirstChild as XmlElement);
							break;
						case "PerformanceBlotterSettings":
							performanceBlotter.SetPerformanceSettings(element.ChildNodes[i].FirstChild as XmlElement);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Сохранить настройки в файл
		/// </summary>
		/// <param name="applySettings">Применить только что введенные настройки</param>
		public override void SaveDeafaultSettings(bool applySettings = true)
        {
            groupsAndAccountsPanel?.SaveDeafaultSettings(applySettings);
            positionsPanel?.SaveDeafaultSettings(applySettings);
            performanceBlotter?.SaveDefaultSettingsAll(applySettings);

			base.SaveDeafaultSettings(applySettings);
		}
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			// The key character goes to the global dispatcher after the base handler, whether or
			// not the base handler marked it handled.
			Hotkeys.KeyPressDispatcher.ProcessKeyPress(e.KeyChar);
		}
	}
}
