/*
 * An application panel that hosts a TestOnPaperMainControl for the given option trader in blotter
 * view. It passes localization, theme, settings, totals, graphics, reinitialization and reset
 * calls on to that control. The base class handles these calls first, except for Localize, which
 * goes to the control before the base. The control's option table serves as the panel's position
 * store, with the panel's popup menu, no print button and the column at index 22 hidden.
 */
using System.Windows.Forms;
using App.Panels;
using FormActivation;
using PricingLibrary;
using Resources;

namespace OptionTrading
{
	using OptionTrader = PricingLibrary.OptionTrader;
	public partial class TestOnPaperPanel : ApplicationPanelBase
	{
		private TestOnPaperMainControl panel;

		public TestOnPaperPanel(OptionTrader optionTrader)
		: base(Charting.AppContext.Instance)
		{
			IsSymbolInfoEnabled = true;
			viewMode = PanelViewMode.Blotter;
			FeatureToggles = FeatureToggles;
			PanelIcon = null;
			InactiveImage = null;
			ActiveImage = null;
			// The menu is built before the store exists, so the assignment to the store's
			// PopupMenu below has a menu to use.
			BuildPopupMenu(true);
			panel = new TestOnPaperMainControl(this, optionTrader);
			panel.Dock = DockStyle.Fill;
			base.Controls.Add(panel);
			PositionStore = panel.optionTable;
			PositionStore.PopupMenu = PopupMenu;
			ProcessHotkeysMenu();
			UpdatePanelName();
			InitializeSearchControl(null, null);
			needToRecalculateAAWidth = false;
			PositionStore.showPrintButton = false;
			// This indexing requires the option table to have more than 22 columns at this point.
			PositionStore.tableColumns[22].visible = false;
			Localize();
			ThemeChanged();
		}

		public override void Localize()
		{
			if (panel != null)
			{
				panel.Localize();
			}
			base.Localize();
		}

		public override void destroy()
		{
			if (panel != null)
			{
				panel.Dispose();
				panel = null;
			}
			base.destroy();
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			if (panel != null)
			{
				panel.ThemeChanged();
			}
		}

		public override void UpdateItems()
		{
			base.UpdateItems();
		}

		public override void UpdateSettings(bool showLots)
		{
			base.UpdateSettings(showLots);
			panel?.UpdateSettings(showLots);
		}

		public override string PanelHeader => Charting.Localization2.Translate("panel.Test on paper");

		public override void populate()
		{
			base.populate();
			// In net mode the option table gets the net-column style after the base populate.
			if (m_panelMode == PanelState.Net)
			{
				panel.SetOptionTableStyleByNetColumn();
			}
		}

		public override string ToString()
		{
			return "TESTONPAPERPANEL";
		}

		public override void RecalculateTotal()
		{
			base.UpdateTotal();
			if (panel != null)
			{
				panel.UpdateTotalButton();
			}
		}

		public override void UpdateTotal()
		{
			base.UpdateTotal();
			if (panel != null)
			{
				panel.UpdateTotalButton();
			}
		}

		public override void UpdateGraphics()
		{
			base.UpdateGraphics();
			panel?.UpdateGraphics();
		}

		public override void ReInitialize()
		{
			base.ReInitialize();
			panel?.ReInitialize();
		}

		/// <summary>
		/// Resets the control's strike price, net cap and volatility, then the table's style,
		/// columns and default sort, in that order.
		/// </summary>
		public override void ResetToDefaults()
		{
			base.ResetToDefaults();
			panel.ResetToDefaultsStrikePrice();
			panel.ResetToDefaultNetCap();
			panel.ResetToDefaultVol();
			panel.optionTable.ResetTableStyle();
			panel.optionTable.ComposeDefaultTableColumns();
			panel.optionTable.setDefaultSortColumns();
		}
	}
}
