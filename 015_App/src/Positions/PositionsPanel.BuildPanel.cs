/*
 * Builds the positions panel: jbInit creates the right-click menu, the positions grid, the header
 * strip with its search box and the hidden bottom panel, then wires their events. Menu items go
 * into PopupMenu directly or into the Close, Reverse and View submenus, with some items shown only
 * when a permission or localizer flag allows. After BuildPopupMenu, a QuickTable is bound to a
 * template row from CreatePositionItem and shares PopupMenu with the panel. Layout, search setup,
 * buttons, hotkeys and theming follow, and UpdateButtonStates runs last, once every control it may
 * touch exists.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using App.Panels;
using Accounts;
using Controls2;
using Core2;
using Instruments2;
using QuickTableControls;
using Resources;

using Condition2 = OrderTypes.Condition;
namespace Positions
{
    [ScreenName("PositionsPanel")]
    public partial class PositionsPanel : ApplicationPanelBase
    {
        public override void jbInit()
        {
            // Each item's Tag holds the same resource key passed to Translate, so the key stays
            // with the item after its text has been translated.
            modifyMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.menu.Modify"));

            modifyMenuItem.Click += new System.EventHandler(OnModifyClick);
            modifyMenuItem.Tag = "panel.positions.menu.Modify";
            PopupMenu.Items.Add(modifyMenuItem);
            // Only this item, the close-selected item and the rollback item set a MergeIndex,
            // which fixes their position when this ToolStrip's items are merged into another.
            modifyMenuItem.MergeIndex = 20;

            breakevenMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.menu.Breakeven"));

            breakevenMenuItem.Click += new System.EventHandler(OnBreakevenClick);
            breakevenMenuItem.Tag = "panel.positions.menu.Breakeven";
            PopupMenu.Items.Add(breakevenMenuItem);

            modifyGroupMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.menu.ModifyGroup"));

            // Modify, modify-group and modify-product-type all share OnModifyClick, so that
            // handler has to tell the three apart by its sender.
            modifyGroupMenuItem.Click += new System.EventHandler(OnModifyClick);
            modifyGroupMenuItem.Tag = "panel.positions.menu.ModifyGroup";
            PopupMenu.Items.Add(modifyGroupMenuItem);

            quickSltpMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.menu.Quick_SLTP"));

            quickSltpMenuItem.Tag = "panel.positions.menu.Quick_SLTP";
            quickSltpMenuItem.Name = "quickSLTPItem";
            // This item has no Click handler; BuildCloseMenu fills its dropdown each time it
            // opens, so the entries reflect the selection at that moment.
            quickSltpMenuItem.DropDownOpening += new System.EventHandler(BuildCloseMenu);
            PopupMenu.Items.Add(quickSltpMenuItem);

            // Close is only a parent for the submenu below and has no Click handler of its own;
            // its first child reuses the same text key.
            closeMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.menu.Close"));

            closeMenuItem.Tag = "panel.positions.menu.Close";
            PopupMenu.Items.Add(closeMenuItem);

            closeSelectedMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.menu.Close"));

            closeSelectedMenuItem.Click += new System.EventHandler(OnClosePositionsMarket);
            closeSelectedMenuItem.Tag = "panel.positions.menu.Close";
            closeMenuItem.DropDownItems.Add(closeSelectedMenuItem);
            closeSelectedMenuItem.MergeIndex = 19;

            closeByOrderEntryMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.menu.CloseByOE"));

            closeByOrderEntryMenuItem.Click += new System.EventHandler(OnClosePositionsAtLimit);
            closeByOrderEntryMenuItem.Tag = "panel.positions.menu.CloseByOE";
            closeMenuItem.DropDownItems.Add(closeByOrderEntryMenuItem);

            // closeMenuSeparator is not constructed in this method, so the field must already hold
            // a separator when jbInit runs.
            closeMenuItem.DropDownItems.Add(closeMenuSeparator);

            closeAllBySymbolMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.menu.Close.CloseAllBySymbol"));

            closeAllBySymbolMenuItem.Click += new System.EventHandler(OnCloseInstrumentsClicked);
            closeAllBySymbolMenuItem.Tag = "panel.positions.menu.Close.CloseAllBySymbol";
            closeMenuItem.DropDownItems.Add(closeAllBySymbolMenuItem);

            closeAllForAccountMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.menu.Close.CloseAllForAccount"));

            closeAllForAccountMenuItem.Click += new System.EventHandler(OnCloseAccountsClicked);
            closeAllForAccountMenuItem.Tag = "panel.positions.menu.Close.CloseAllForAccount";
            closeMenuItem.DropDownItems.Add(closeAllForAccountMenuItem);

            closeAllForGroupMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.menu.Close.CloseAllForGroup"));

            closeAllForGroupMenuItem.Click += new System.EventHandler(OnCloseGroupMenuClicked);
            closeAllForGroupMenuItem.Tag = "panel.positions.menu.Close.CloseAllForGroup";
            closeMenuItem.DropDownItems.Add(closeAllForGroupMenuItem);

            closeAllMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.menu.Close.CloseAll"));

            closeAllMenuItem.Click += new System.EventHandler(closeAllPositions);
            closeAllMenuItem.Tag = "panel.positions.menu.Close.CloseAll";
            closeMenuItem.DropDownItems.Add(closeAllMenuItem);

            // Permission is checked once, while the menu is built, so the admin item is added or
            // left out for the life of this menu; positionsAdminMenuItem, like the separator, must
            // already exist.
            if (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_POSITIONSADMIN"))
            {
                PopupMenu.Items.Add(positionsAdminMenuItem);
            }

            rollbackMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.menu.Rollback"));

            // Rollback is wired to OnCloseSelectedPositions, a different handler from the Close
            // submenu's market and limit items.
            rollbackMenuItem.Click += new System.EventHandler(OnCloseSelectedPositions);
            rollbackMenuItem.Tag = "panel.positions.menu.Rollback";
            PopupMenu.Items.Add(rollbackMenuItem);

            rollbackMenuItem.MergeIndex = 22;

            mutualMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.menu.Mutual"));

            mutualMenuItem.Click += new System.EventHandler(OnOpenPositionsDialogClick);
            mutualMenuItem.Tag = "panel.positions.menu.Mutual";
            PopupMenu.Items.Add(mutualMenuItem);

            reverseMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.menu.reverse"));

            reverseMenuItem.Tag = "panel.positions.menu.reverse";
            PopupMenu.Items.Add(reverseMenuItem);

            // As with Close, the first child reuses its parent's text key, and the parent acts
            // only as a submenu.
            reverseSelectedMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.menu.reverse"));

            reverseSelectedMenuItem.Click += new System.EventHandler(ReversePositionItemClick);
            reverseSelectedMenuItem.Tag = "panel.positions.menu.reverse";
            reverseMenuItem.DropDownItems.Add(reverseSelectedMenuItem);

            reverseAllBySymbolMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.menu.reverse.reverseAllBySymbol"));

            reverseAllBySymbolMenuItem.Click += new System.EventHandler(ReverseBySymbolItemClick);
            reverseAllBySymbolMenuItem.Tag = "panel.positions.menu.reverse.reverseAllBySymbol";
            reverseMenuItem.DropDownItems.Add(reverseAllBySymbolMenuItem);

            reverseAllForAccountMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.menu.reverse.reverseAllForAccount"));

            reverseAllForAccountMenuItem.Click += new System.EventHandler(ReverseByAccountItemClick);
            reverseAllForAccountMenuItem.Tag = "panel.positions.menu.reverse.reverseAllForAccount";
            reverseMenuItem.DropDownItems.Add(reverseAllForAccountMenuItem);

            reverseAllMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.menu.reverse.reverseAll"));

            reverseAllMenuItem.Click += new System.EventHandler(ReverseAllPositionsClick);
            reverseAllMenuItem.Tag = "panel.positions.menu.reverse.reverseAll";
            reverseMenuItem.DropDownItems.Add(reverseAllMenuItem);

            importPositionsMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.menu.ImportPositions"));

            importPositionsMenuItem.Click += new System.EventHandler(ImportPositionsClick);
            importPositionsMenuItem.Tag = "panel.positions.menu.ImportPositions";
            PopupMenu.Items.Add(importPositionsMenuItem);

            exerciseOptionMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.menu.ExerciseOption"));

            // The exercise item goes through ShowPositionDetailsClick, while cancelling has its
            // own handler.
            exerciseOptionMenuItem.Click += new System.EventHandler(ShowPositionDetailsClick);
            exerciseOptionMenuItem.Tag = "panel.positions.menu.ExerciseOption";
            PopupMenu.Items.Add(exerciseOptionMenuItem);

            cancelExerciseOptionMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.menu.CancelExerciseOption"));

            cancelExerciseOptionMenuItem.Click += new System.EventHandler(CancelExerciseClick);
            cancelExerciseOptionMenuItem.Tag = "panel.positions.menu.CancelExerciseOption";
            PopupMenu.Items.Add(cancelExerciseOptionMenuItem);

            modifyProductTypeMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.menu.ModifyProductType"));
            modifyProductTypeMenuItem.Tag = "panel.positions.menu.ModifyProductType";
            modifyProductTypeMenuItem.Click += new EventHandler(OnModifyClick);
            PopupMenu.Items.Add(modifyProductTypeMenuItem);

            viewMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.menu.View"));
            viewMenuItem.Tag = "panel.positions.menu.View";
            PopupMenu.Items.Add(viewMenuItem);

            showTotalsMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.menu.ShowTotals"));
            showTotalsMenuItem.Tag = "panel.positions.menu.ShowTotals";
            showTotalsMenuItem.Click += new System.EventHandler(OnToggleAutoRefreshClick);
            viewMenuItem.DropDownItems.Add(showTotalsMenuItem);

            showToolbarMenuItem = new System.Windows.Forms.ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.menu.ShowToolbar"));
            showToolbarMenuItem.Tag = "panel.positions.menu.ShowToolbar";
            showToolbarMenuItem.Click += new System.EventHandler(OnToggleToolBarClick);
            viewMenuItem.DropDownItems.Add(showToolbarMenuItem);

            this.displayTradesMenuItem = new System.Windows.Forms.ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.properties.DisplayTrades"));
            this.displayTradesMenuItem.Tag = "panel.positions.properties.DisplayTrades";
            this.displayTradesMenuItem.Click += new EventHandler(OnToggleGroupingClick);
            // Available is computed once here; when it is false the item stays in the View submenu
            // but is not shown.
            this.displayTradesMenuItem.Available = Bindings2.ComboBoxHelper.IsDisplayTradesAvailable(this.displayTradesMenuItem);
            viewMenuItem.DropDownItems.Add(this.displayTradesMenuItem);

            // One separator goes in only if at least one of the four panel-opening items below
            // will be added; these four checks must stay in step with the four if blocks that
            // follow.
            if (!Localizer.IsHidden("panel.positions.showChartMI") ||
                !Localizer.IsHidden("panel.positions.showMDMI") ||
                !Localizer.IsHidden("panel.positions.showTSMI") ||
                !Localizer.IsHidden("panel.positions.showOEMI"))
            {
                PopupMenu.Items.Add(new ToolStripSeparator());
            }

            if (!Localizer.IsHidden("panel.positions.showChartMI"))
            {
                showChartMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.showChartMI"));
                // For these four items Tag holds a panel identifier, not a resource key, because
                // OnPanelMenuClick passes Tag.ToString() to RouteOpenPanel.
                showChartMenuItem.Tag = "CHARTPANEL";
                showChartMenuItem.Click += new EventHandler(OnPanelMenuClick);
                PopupMenu.Items.Add(showChartMenuItem);
            }

            if (!Localizer.IsHidden("panel.positions.showMDMI"))
            {
                showMarketDepthMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.showMDMI"));
                showMarketDepthMenuItem.Tag = "LEVEL2PANEL";
                showMarketDepthMenuItem.Click += new EventHandler(OnPanelMenuClick);
                PopupMenu.Items.Add(showMarketDepthMenuItem);
            }

            if (!Localizer.IsHidden("panel.positions.showTSMI"))
            {
                showTimeAndSalesMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.showTSMI"));
                showTimeAndSalesMenuItem.Tag = "TRADESPANEL";
                showTimeAndSalesMenuItem.Click += new EventHandler(OnPanelMenuClick);
                PopupMenu.Items.Add(showTimeAndSalesMenuItem);
            }

            if (!Localizer.IsHidden("panel.positions.showOEMI"))
            {
                showOrderEntryMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.showOEMI"));
                showOrderEntryMenuItem.Tag = "NAME_ADVANCED_ORDER_ENTRY_PANEL";
                showOrderEntryMenuItem.Click += new EventHandler(OnPanelMenuClick);
                PopupMenu.Items.Add(showOrderEntryMenuItem);
            }

            // Called only after every item has been added, so BuildPopupMenu sees the full menu;
            // AddMenuNew lets a subclass change the flag it receives.
            BuildPopupMenu(AddMenuNew);

            this.PositionStore = new QuickTable();
            // The grid is bound to a template row built with a null position and the current
            // settings, so every override of CreatePositionItem must accept a null position.
            this.PositionStore.BindTable(CreatePositionItem(null, global::Charting.AppContext.Instance.GetSettings()), this);
            this.PositionStore.ChangeProvider = this.ShowZeroPositions;
            this.PositionStore.IsPositionMode = true;
            this.PositionStore.MultiLink = true;
            // The grid uses the panel's own PopupMenu, which is why this assignment comes after
            // the whole menu is built.
            this.PositionStore.PopupMenu = this.PopupMenu;
            this.PositionStore.AmountText = SetAmountText;
            this.PositionStore.MouseDown += new System.Windows.Forms.MouseEventHandler(OnGridMouseDown);
            this.PositionStore.SelectionChanged += new System.EventHandler(OnPositionsChanged);
            this.PositionStore.RowDoubleClicked += new GridRowEventHandler(OnRowDoubleClick);
            this.PositionStore.AfterButtonItem += new QuickTable.AfterButtonHandler(OnContextMenuAction);
            // Filter changes from the grid reach OnTableChanged along with the condition list and
            // a flag.
            this.PositionStore.FilterUpdated += new Action<QuickTable, List<Condition2>, bool>(OnTableChanged);

            // Columns are reached by fixed keys into tableColumns, so any change to the column set
            // of the bound row can make these keys point at other columns.
            var fdc = this.PositionStore.tableColumns;
            fdc[10].Visible = true;
            fdc[50].Visible = true;
            fdc[11].Visible = true;
            fdc[0].CellHandler = new ColumnFilter(false);
            fdc[10].CellHandler = new ColumnList();
            // Chained assignments give columns 45 and 58 the same settings: not editable, but
            // hideable.
            fdc[45].IsEditable = fdc[58].IsEditable = false;
            fdc[45].Hideable = fdc[58].Hideable = true;

            SetSizeLimited(794, 350);

            PositionOnOwner();

            // The Fill-docked grid is added before the Top-docked header and the Bottom-docked
            // panel; WinForms docks later-added controls first, so the edges go to those panels
            // and the grid takes the space left between them.
            PositionStore.Dock = System.Windows.Forms.DockStyle.Fill;
            Controls.Add(PositionStore);

            // The column order is applied before SortColumns, so sorting runs on the final column
            // layout.
            ApplyColumnOrder();

            PositionStore.SortColumns();

            this.headerContextMenu.Renderer = App.Runtime.ThemedMenuRenderer.Instance;
            this.headerContextMenu.Closing += new ToolStripDropDownClosingEventHandler(OnToolStripDropDownClosing);
            this.headerContextMenu.Opening += new System.ComponentModel.CancelEventHandler(OnPopupOpening);

            greySep.Size = new Size(20, 27);
            greySep.Dock = System.Windows.Forms.DockStyle.Top;
            greySep.Visible = true;

            // Right-clicking the header strip opens headerContextMenu, not the grid's PopupMenu;
            // the Opening and Closing handlers attached above control it.
            greySep.ContextMenuStrip = this.headerContextMenu;

            this.Controls.Add(greySep);

            // InitializeSearchControl runs before searchPanel is configured and added to greySep
            // below.
            InitializeSearchControl(null, null);
            this.greySep.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            this.searchPanel.Dock = DockStyle.Fill;
            searchPanel.Padding = new Padding(0, 2, 0, 0);
            this.searchPanel.textHeight = 8;
            this.greySep.Controls.Add(this.searchPanel);

            BuildButtons();
            BuildMenuItems();

            // panelClosed starts hidden and is docked at the bottom under the grid.
            panelClosed = new System.Windows.Forms.Panel();
            panelClosed.Size = new Size(20, 20);
            panelClosed.Dock = System.Windows.Forms.DockStyle.Bottom;
            panelClosed.Visible = false;

            this.Controls.Add(panelClosed);

            ProcessHotkeysMenu();

            HelpTopic = "positionPanel.helpIndex";
            // ThemeChanged runs after all child controls and buttons exist, so the theme reaches
            // each of them.
            ThemeChanged();

            this.ActiveImage = Localizer.GetImage("resources.Panels.Inverse.positionsPanel.png");

            // Button states are set last, after BuildButtons, BuildMenuItems and the grid are all
            // in place.
            UpdateButtonStates();
        }

        /// <summary>
        /// Opens the panel named by the clicked item's Tag through PanelManager, with this panel as
        /// the source.
        /// </summary>
        private void OnPanelMenuClick(object sender, EventArgs e)
		{
			ToolStripMenuItem mi = sender as ToolStripMenuItem;

			// A sender that is not a ToolStripMenuItem is ignored; a menu item with a null Tag
			// would throw here, and every item wired to this handler sets a Tag.
			if (mi != null)
			{
				PanelManager.RouteOpenPanel(mi.Tag.ToString(), this, EventArgs.Empty);
			}

		}

		/// <summary>
		/// Default true; BuildPopupMenu receives this value, so a subclass can override it to
		/// change how the popup menu is built.
		/// </summary>
		protected virtual bool AddMenuNew
		{
			get { return true; }
		}

		/// <summary>
		/// Row factory for the grid; jbInit calls it with a null position to build the template
		/// row, and a subclass can override it to supply a derived row type.
		/// </summary>
		public virtual PositionRow CreatePositionItem(OrderTypes.Position2 pos, SessionSettings sessionSettings)
		{
			return new PositionRow(pos, sessionSettings);
		}

        /// <summary>
        /// Each grid selection change records the instrument of the selected row through
        /// CaptureSelectedInstrument.
        /// </summary>
        private void OnPositionsChanged(object sender, System.EventArgs e)
        {
            this.CaptureSelectedInstrument();
        }

    }   

}
