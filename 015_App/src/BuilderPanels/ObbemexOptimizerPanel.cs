/*
 * Wraps an OptimizerPanel control in a fixed-size application panel and forwards the panel's
 * lifecycle calls to it: theme, localization, populate, XML settings, periodic updates and
 * destroy. The context menu items are wired directly to the control's methods. Before each popup,
 * PositionStore is pointed at the control's active table, and the items are shown or enabled
 * according to which table is active and which rows are selected. The user cannot close the panel,
 * because CanClose returns false.
 */
using System;
using System.Windows.Forms;
using System.Xml;

using App.Panels;
using Builder;
using Controls2;
using QuickTableControls;
using Resources;
using com.TalnoNor.Trading.util;

namespace BuilderPanels
{
	[ScreenName("ObbemexOptimizerPanel")]
	public partial class ObbemexOptimizerPanel : ApplicationPanelBase
	{
		#region ctor

		/// <summary>
		/// jbInit creates optimizerControl first, so that the following ThemeChanged call has a
		/// control to forward to.
		/// </summary>
		public ObbemexOptimizerPanel(Charting.AppContext app)
            : base(app)
		{
			jbInit();
			SetSizeLimited(971,580);
			PositionOnOwner();
			HasHeader = false;
            showToolPanelAlerts = false;
			UseScroller = false;
			ThemeChanged();
			ProcessHotkeysMenu();

            UpdatePanelName();
		}

		#endregion

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if (optimizerControl != null)
                optimizerControl.ThemeChanged();
        }

        public override void Localize()
        {
            base.Localize();
            if (optimizerControl != null)
                optimizerControl.RefreshLocalizedTexts();
        }

		#region ToolPanel overriding
		
		public override string PanelHeader
		{
			get 
			{ 
				// The control's caption is used with every trailing colon removed, so "Scanner:"
				// becomes "Scanner". Without a control or caption, the translated Optimization
				// title is returned.
				if (optimizerControl != null && optimizerControl.myScannerToolPanelStr != null)
					return optimizerControl.myScannerToolPanelStr.TrimEnd(new char[] { ':' });
				return Charting.Localization2.Translate("builder.ribbon.Optimization");
			}
		}
		
		/// <summary>
		/// The control is created before the menu items because their Click handlers are bound to
		/// its methods.
		/// </summary>
		public override void jbInit()
		{
			optimizerControl = new OptimizerPanel(PopupMenu, this);
			optimizerControl.Dock = DockStyle.Fill;
			this.Controls.Add(optimizerControl);

			viewOnBacktestingMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.menu.viewOnBacktesting"));
			viewOnBacktestingMenuItem.Tag = "panel.menu.viewOnBacktesting";
			viewOnBacktestingMenuItem.Click += new EventHandler(optimizerControl.ApplyOptimizationResult);
			// An item is hidden when its English translation is the "#hidden#" marker. The check
			// uses English whatever the current language is.
			viewOnBacktestingMenuItem.Visible = Charting.Localization2.TranslateIn("panel.menu.viewOnBacktesting", "en") != "#hidden#";
			PopupMenu.Items.Add(viewOnBacktestingMenuItem);

			removeMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.menu.Remove"));
			removeMenuItem.Tag = "panel.menu.Remove";
			removeMenuItem.Click += new EventHandler(optimizerControl.DeleteSelectedResults);
			removeMenuItem.Visible = Charting.Localization2.TranslateIn("panel.menu.Remove", "en") != "#hidden#";
			PopupMenu.Items.Add(removeMenuItem);

			// Results has no Click handler of its own; it only holds the export and import submenu
			// items.
			resultsMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.ObbemexOptimizerPanel.menu.Results"));
			resultsMenuItem.Tag = "panel.ObbemexOptimizerPanel.menu.Results";
			PopupMenu.Items.Add(resultsMenuItem);
			
			exportInputsMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.ObbemexOptimizerPanel.menu.ExportInputs"));
			exportInputsMenuItem.Tag = "panel.ObbemexOptimizerPanel.menu.ExportInputs";
			exportInputsMenuItem.Click += new EventHandler(optimizerControl.ExportSelectedResult);
			// This item uses Localizer.IsHidden rather than the "#hidden#" comparison used by the
			// other items.
			exportInputsMenuItem.Visible = !Localizer.IsHidden("panel.ObbemexOptimizerPanel.menu.ExportInputs");
			resultsMenuItem.DropDownItems.Add(exportInputsMenuItem);

			exportResultMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.ObbemexOptimizerPanel.menu.ExportResult"));
			exportResultMenuItem.Tag = "panel.ObbemexOptimizerPanel.menu.ExportResult";
			exportResultMenuItem.Click += new EventHandler(optimizerControl.ExportResults);
			resultsMenuItem.DropDownItems.Add(exportResultMenuItem);

			importResultMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.ObbemexOptimizerPanel.menu.ImportResult"));
			importResultMenuItem.Tag = "panel.ObbemexOptimizerPanel.menu.ImportResult";
			importResultMenuItem.Click += new EventHandler(optimizerControl.ImportResults);
			resultsMenuItem.DropDownItems.Add(importResultMenuItem);

			clearAllMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.menu.ClearAll"));
			clearAllMenuItem.Tag = "panel.menu.ClearAll";
			clearAllMenuItem.Click += new EventHandler(optimizerControl.ResetResults);
			clearAllMenuItem.Visible = Charting.Localization2.TranslateIn("panel.menu.ClearAll", "en") != "#hidden#";
			PopupMenu.Items.Add(clearAllMenuItem);

			// The base menu entries are built after the panel's own items have been added.
			BuildPopupMenu(false);
            InitializeSearchControl(optimizerControl.myInputTable, null);
		}

		public override bool CanClose()
		{
			return false;
		}

		/// <summary>
		/// The active table is re-read on every popup. When no table is active, the base is not
		/// called and no menu is shown.
		/// </summary>
		public override void show_Popup(object sender, EventArgs e)
		{
			PositionStore = optimizerControl.GetActiveTable();

            if (PositionStore == null)
                return;

			base.show_Popup (sender, e);
		}

        /// <summary>
        /// Falls back to the input table when no table has been chosen yet, so column queries
        /// always get the input table or the active one.
        /// </summary>
        public override IQuickTableHost GetColumns()
		{
            if (PositionStore == null)
                PositionStore = optimizerControl.myInputTable;

			return PositionStore;
		}

		/// <summary>
		/// Clear All, View on Backtesting, Remove and Results are shown only while the active table
		/// is the input table or the results table.
		/// </summary>
		public override void preparePopup()
		{
			PositionStore = optimizerControl.GetActiveTable();
            clearAllMenuItem.Visible = PositionStore == optimizerControl.myInputTable || PositionStore == optimizerControl.myResultsTable;
            viewOnBacktestingMenuItem.Visible = PositionStore == optimizerControl.myInputTable || PositionStore == optimizerControl.myResultsTable;
			// Needs exactly one selected row, and either a non-enterprise runner or authenticated
			// backtesting.
			viewOnBacktestingMenuItem.Enabled = PositionStore != null && PositionStore.SelectedRows.Count == 1 && (!BuilderManager.Instance.Runner.IsEnterprise || Utils.IsBacktestingAuthenticated);
			removeMenuItem.Visible = PositionStore == optimizerControl.myInputTable || PositionStore == optimizerControl.myResultsTable;
			removeMenuItem.Enabled = PositionStore != null && PositionStore.SelectedRows.Count > 0;
			bool isOneSelectedAllowed = false;
            // The export checks use the table picked by ViewMode (0 gives the input table, any
            // other value the results table), not PositionStore.
            QuickTable ttb = (optimizerControl.ViewMode == 0 ? optimizerControl.myInputTable : optimizerControl.myResultsTable);
            // Export Inputs requires exactly one selected row that is an OptimizationRow whose
            // worstNextVirtualAccounts list is non-empty.
            if (ttb.SelectedRows.Count == 1)
            {
                OptimizationRow optRow = ttb.SelectedRows[0] as OptimizationRow;
                if (optRow != null && optRow.nextVirtualAccount != null && optRow.nextVirtualAccount.worstNextVirtualAccounts != null && optRow.nextVirtualAccount.worstNextVirtualAccounts.Count > 0)
                    isOneSelectedAllowed = true;
            }

            exportInputsMenuItem.Enabled = isOneSelectedAllowed;

			// Export Result requires at least one selected row, and every selected row must pass
			// the same check. For example, if one of three selected rows lacks the list, the item
			// is disabled.
			bool isAllSelectedAllowed = ttb.SelectedRows.Count > 0;
			foreach (object td in ttb.SelectedRows)
			{
				OptimizationRow row = td as OptimizationRow;
				if (row == null || row.nextVirtualAccount == null || row.nextVirtualAccount.worstNextVirtualAccounts == null || row.nextVirtualAccount.worstNextVirtualAccounts.Count == 0)
				{
					isAllSelectedAllowed = false;
					break;
				}
			}

			exportResultMenuItem.Enabled = isAllSelectedAllowed;

            // Import is possible only on a non-enterprise runner and when file dialogs are
            // available.
            importResultMenuItem.Enabled = !BuilderManager.Instance.Runner.IsEnterprise && Charting.AppContext.Instance.FileDialogs != null;

			// The Results submenu is enabled when any of its three children is enabled.
			resultsMenuItem.Enabled = exportInputsMenuItem.Enabled || exportResultMenuItem.Enabled || importResultMenuItem.Enabled;
            resultsMenuItem.Visible = PositionStore != null && (PositionStore == optimizerControl.myInputTable || PositionStore == optimizerControl.myResultsTable);

			base.preparePopup();		
            // The tooltip's visibility is applied after the base call and follows the same
            // input-or-results rule.
            myToolTip.Visible = PositionStore == optimizerControl.myInputTable || PositionStore == optimizerControl.myResultsTable;
		}

		public override void clickColumnManager(object sender, EventArgs e)
		{
            if (PositionStore == null)
                PositionStore = optimizerControl.myInputTable;

			base.clickColumnManager(sender, e);
		}
		#endregion

		/// <summary>
		/// The control releases its resources and the field is set to null. The null checks in the
		/// other overrides then make later calls do nothing.
		/// </summary>
		public override void destroy()
		{
			if (optimizerControl != null)
			{
				optimizerControl.ReleaseResources();
				optimizerControl = null;
			}
			base.destroy();
		}

		public override void populate()
		{
			base.populate();
			if (optimizerControl != null)
			{
				optimizerControl.RebuildVariables();
			}
		}

		public override string ToString()
		{
			return "BUILDEROPTIMIZERPANEL";
		}

		/// <summary>
		/// The getter lets the control write its state into the element built by the base, and
		/// returns the element that SaveState gives back. The setter applies the base settings
		/// first, then lets the control load its state from the same element.
		/// </summary>
		public override XmlElement XmlSettings
		{
			get
			{
				XmlElement parent = base.XmlSettings;
				if (optimizerControl != null)
					parent = optimizerControl.SaveState(parent);		

				return parent;
			}
			set
			{
				base.XmlSettings = value;
				if (optimizerControl != null)
					optimizerControl.LoadState(value);
			}
		}

		/// <summary>
		/// Pending updates are processed on both tables in every call, whichever table is active.
		/// </summary>
		public override void UpdateItemsAsync()
		{
            if (optimizerControl != null)
            {
                optimizerControl.myInputTable.ProcessUpdates();
                optimizerControl.myResultsTable.ProcessUpdates();
            }
		}

        /// <summary>
        /// The base implementation is not called here; the call only refreshes the control's chart
        /// when that is needed.
        /// </summary>
        public override void RecalculateTotal()
        {
            if (optimizerControl != null)
            {
                optimizerControl.RefreshChartIfNeeded();
            }
        }

        public override void UpdateTotal()
        {
            if (optimizerControl != null)
            {
                optimizerControl.RefreshOptionsState();
            }
        }

		private OptimizerPanel optimizerControl;
		private ToolStripMenuItem removeMenuItem;
		private ToolStripMenuItem clearAllMenuItem;
		private ToolStripMenuItem viewOnBacktestingMenuItem;
		private ToolStripMenuItem exportInputsMenuItem;
		private ToolStripMenuItem resultsMenuItem;
		private ToolStripMenuItem exportResultMenuItem;
		private ToolStripMenuItem importResultMenuItem;
	}
}
