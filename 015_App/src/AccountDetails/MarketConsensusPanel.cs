/*
 * Shows the buyer and seller routes of a market consensus algorithm in two side-by-side tables,
 * with a selector on top for choosing the algorithm. PopulateAlgorithms fills the selector from
 * the session's algorithm cache. Choosing an algorithm moves the panel's subscription to that
 * algorithm's id. ProcessMessage only stores the latest consensus message, and RecalculateTotal
 * later rebuilds both tables from it, restoring the selected row and scroll position. One set of
 * menu items is shared by both tables' context menus and is moved into whichever menu is opening.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Orders2;
using Session;
using Globals;
using PanelNameAttribute;
using IOrderEntry;
using Algorithms;
using Selectors;
using SelectorModels;
using Grid;
using Menus;
using System.ComponentModel;
using MarketConsensus;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons.cache.Algorithm;
using AppStyle = App.Runtime.ThemeManager;

namespace AccountDetails
{
    using Localization = global::Localization.Localizer;
    // The consensus algorithm's model under the names this panel uses (018 Algorithms: the cache's algorithm
    // and its subscriber, the consensus message's buyer and seller routes).
    using IAlgorithmSubscriber = Algorithms.IMessageHandler;
    using IMessage = App.Alerts.AlgorithmBaseMessage;
    using MarketConsensusAlgorithm = Algorithms.AlgorithmInfo;
    using MarketConsensusMessage = App.Alerts.AlgorithmMarketConsensusMessage;
    using MarketConsensusEntry = Algorithms.InstrumentRoute;
    // A menu action's permission check and the helper that enables a menu item by it.
    using ActionResult = TradeHistory.TradeAccessResult;
    using MenuItemHelper = Core2.MenuHelper;
    // The visibility rules of routes, instrument groups and instruments for an account (018's trade allowance).
    using OrderValidator = TradeHistory.TradeAllowance;
    // The two tables are the program's table (QuickTableControls: its rows and selection mode, as the consensus
    // row renderer's); each table's menu is a plain context menu.
    using GridControl = QuickTableControls.QuickTable;
    using GridRow = QuickTableControls.TableRow;
    // The renderer of the tables' first column: the consensus bar renderer (MarketConsensus, beside the rows).
    using GridCellRenderer = MarketConsensus.MarketConsensusItemRenderer;
    using GridDisplayMode = QuickTableControls.TableSelectionMode;
    using PanelContextMenu = System.Windows.Forms.ContextMenuStrip;

    [ScreenNameAttribute("MarketConsensusPanel")]
    public partial class MarketConsensusPanel : App.Panels.ApplicationPanelBase, IAlgorithmSubscriber
    {
        /// <summary>
        /// Translated on every read, so the header follows the current language without being
        /// cached.
        /// </summary>
        public override string PanelHeader => Charting.Localization2.Translate(
            "panel.Algorithm.MarketConsensus");

        public override string ToString()
        {
            return "NAME_ALGORITHM_MARKET_CONSENSUS_PANEL";
        }

        /// <summary>
        /// The controls and menus are created before CreateMenuItems and InitializeTable, which
        /// fill and bind them. ThemeChanged and Localize run last, once every field they touch
        /// exists.
        /// </summary>
        public MarketConsensusPanel(AppContext app)
            : base(app)
        {
            FilterPanel = new Panel()
            {
                Dock = DockStyle.Top,
                Height = 25
            };
            InstrumentFilterTable = new TemplateSelector<MarketConsensusAlgorithm>
            {
                Dock = DockStyle.Fill,
                ShowEditButton = false,
                AllowNew = true
            };
            TablesPanel = new Panel()
            {
                Dock = DockStyle.Fill
            };
            // The true flag marks the buyer-side renderer, matching isTopLong true for LongTable
            // in the InitializeTable call below.
            LongBarChart = new MarketConsensusItemRenderer(true);
            LongTable = new GridControl()
            {
                Dock = DockStyle.Left
            };
            ShortBarChart = new MarketConsensusItemRenderer(false);
            ShortTable = new GridControl()
            {
                Dock = DockStyle.Fill
            };
            LongContextMenu = new PanelContextMenu();
            ShortContextMenu = new PanelContextMenu();
            HasHeader = true;
            IsInitialized = true;
            CreateMenuItems();
            // Both calls add the same NewOrder and AdvancedChart items. A WinForms ToolStripItem
            // has one owner at a time, so the second call moves them out of LongContextMenu.
            // OnCheckContextMenu puts them back into whichever menu opens.
            InitializeTable(isTopLong: true, LongTable, LongContextMenu, LongBarChart);
            InitializeTable(isTopLong: false, ShortTable, ShortContextMenu, ShortBarChart);
            FilterPanel.Controls.Add(InstrumentFilterTable);
            InstrumentFilterTable.SelectionChanged += OnAlgorithmSelectionChanged;
            // The Fill-docked short table is added before the Left-docked long table. WinForms
            // then lays out the long table first, and the short table takes the space left over.
            // The same order applies to TablesPanel and FilterPanel below.
            TablesPanel.Controls.Add(ShortTable);
            TablesPanel.Controls.Add(LongTable);
            // Keeps the long table at half the width, and the short table fills the rest. For a
            // 801-pixel panel the long table gets 400 (integer division) and the short one 401.
            TablesPanel.Resize += TableLayoutPanel_Resize;
            Controls.Add(TablesPanel);
            Controls.Add(FilterPanel);
            ThemeChanged();
            Localize();
        }

        private void CreateMenuItems()
        {
            NewOrderMenuItem = new ToolStripMenuItem();
            NewOrderMenuItem.Tag = "NAME_ADVANCED_ORDER_ENTRY_PANEL";
            NewOrderMenuItem.Click += NewOrderMenuItem_Click;
            AdvancedChartMenuItem = new ToolStripMenuItem();
            AdvancedChartMenuItem.Tag = "CHARTPANEL";
            AdvancedChartMenuItem.Click += AdvancedChartMenuItem_Click;
        }

        /// <summary>
        /// Sets up one side's table: its context menu, full-row selection, a template row item for
        /// that side, and the consensus renderer on the first column.
        /// </summary>
        private void InitializeTable(bool isTopLong, GridControl quickTable, PanelContextMenu contextMenu, GridCellRenderer renderer)
        {
            contextMenu.Renderer = App.Runtime.ThemedMenuRenderer.Instance;
            contextMenu.Items.AddRange(new ToolStripItem[2]
            {
                NewOrderMenuItem,
                AdvancedChartMenuItem
            });
            AddSymbolInfoMenu(contextMenu.Items);
            quickTable.PopupMenu = contextMenu;
            quickTable.ContextMenuOpening = OnCheckContextMenu;
            quickTable.DisplayMode = GridDisplayMode.FullRowSelect;
            quickTable.BindTable(new MarketConsensusTableItem(isTopLong), this);
            // The column's renderer slot is a cell style that draws through its Painter: the consensus renderer's DrawCell.
            quickTable.tableColumns[0].CellRenderer = new QuickTableControls.CellStyle { Painter = renderer.DrawCell };
            quickTable.SelectionChanged += Table_CurrentCellChanged;
            // Double and single cell clicks are turned off, so rows here only select. Orders and
            // charts are opened from the context menu.
            quickTable.CellDoubleClick = 0;
            quickTable.CellSingleClick = false;
            quickTable.SortColumnIndex = -1;
        }

        /// <summary>
        /// Every control is null-checked, so this only restyles controls that have already been
        /// created.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            LongBarChart?.ThemeChanged();
            if (LongTable != null)
            {
                LongTable.ThemeChanged();
                LongTable.SelectionForeColor = AppStyle.GetInstance().ActiveTheme.Colors.MarketConsensusPanel_Table_HeaderTextColor;
                LongTable.SelectionBackColor = AppStyle.GetInstance().ActiveTheme.Colors.MarketConsensusPanel_Table_SelectedBackColor;
            }
            ShortBarChart?.ThemeChanged();
            if (ShortTable != null)
            {
                ShortTable.ThemeChanged();
                ShortTable.SelectionForeColor = AppStyle.GetInstance().ActiveTheme.Colors.MarketConsensusPanel_Table_HeaderTextColor;
                ShortTable.SelectionBackColor = AppStyle.GetInstance().ActiveTheme.Colors.MarketConsensusPanel_Table_SelectedBackColor;
            }
            // The selector items' brushes are static on MarketConsensusFilter and are reloaded
            // here so the items use the new theme.
            MarketConsensusFilter.LoadBrushes();
            if (InstrumentFilterTable != null)
            {
                InstrumentFilterTable.BackColor = AppStyle.GetInstance().ActiveTheme.Colors.MarketConsensusPanel_FilterPanelBackgroundColor;
                InstrumentFilterTable.TextBox_BackColor = AppStyle.GetInstance().ActiveTheme.Brushes.TextBoxBackgroundBrush;
                InstrumentFilterTable.TextBox_ForeColor = AppStyle.GetInstance().ActiveTheme.Brushes.TextBoxForegroundBrush;
            }
        }

        public override void Localize()
        {
            base.Localize();
            LongBarChart?.Localize();
            if (LongTable != null)
            {
                LongTable.Localize();
                LongTable.EmptyText = Charting.Localization2.Translate("general.WaitingForData");
            }
            ShortBarChart?.Localize();
            if (ShortTable != null)
            {
                ShortTable.Localize();
                ShortTable.EmptyText = Charting.Localization2.Translate("general.WaitingForData");
            }
            if (InstrumentFilterTable != null)
            {
                InstrumentFilterTable.Font = AppStyle.GetInstance().GetFonts().GetDefaultFont();
            }
            if (NewOrderMenuItem != null)
            {
                NewOrderMenuItem.Text = Charting.Localization2.Translate("panel.neworder");
            }
            if (AdvancedChartMenuItem != null)
            {
                AdvancedChartMenuItem.Text = Charting.Localization2.Translate("panel.advancedChart");
            }
            if (SymbolInfoMenuItem != null)
            {
                SymbolInfoMenuItem.Text = Charting.Localization2.Translate("panel.menu.SymbolInfo");
            }
        }

        /// <summary>
        /// The old algorithm is unsubscribed while selectedInstrument still holds it, and only then
        /// replaced. In the reverse order, the unsubscribe would target the new id and the old
        /// subscription would remain.
        /// </summary>
        private void OnAlgorithmSelectionChanged(global::Items.IListItem<MarketConsensusAlgorithm> item)
        {
            ClearTables();
            UnsubscribeFromAlgorithm();
            selectedInstrument = item.Type;
            SubscribeToAlgorithm();
        }

        public override void ReInitialize()
        {
            base.ReInitialize();
            populate();
        }

        /// <summary>
        /// Unsubscribes before PopulateAlgorithms, because that method may set selectedInstrument
        /// to null. After that, the old subscription could no longer be removed.
        /// </summary>
        public override void populate()
        {
            base.populate();
            UnsubscribeFromAlgorithm();
            ClearTables();
            PopulateAlgorithms();
        }

        /// <summary>
        /// Takes at most one pending message per refresh, and clears the flag before the tables are
        /// rebuilt. Messages that arrive between refreshes overwrite each other, so only the latest
        /// is drawn.
        /// </summary>
        public override void RecalculateTotal()
        {
            MarketConsensusMessage message = null;
            if (hasPendingMessage)
            {
                message = pendingMessage;
                hasPendingMessage = false;
            }
            if (message != null)
            {
                ProcessPendingMessage(message);
            }
            base.RecalculateTotal();
        }

        private void PopulateAlgorithms()
        {
            InstrumentFilterTable.Clear();
            // With no Core or no cache, the selector stays empty and nothing can be subscribed.
            AlgorithmCache cache = (Core == null ? null : global::Charting.UserSession.Current)?.DCache?.marketDepthCache;
            if (cache == null)
            {
                return;
            }
            List<MarketConsensusAlgorithm> algorithmsByType = cache.GetAlgorithmsByType(AlgorithmType.MarketConsensus);
            // The selector is shown only when there is a choice. With zero or one consensus
            // algorithm it stays hidden.
            FilterPanel.Visible = algorithmsByType.Count > 1;
            foreach (MarketConsensusAlgorithm item in algorithmsByType)
            {
                InstrumentFilterTable.AddItem(new MarketConsensusFilter(item));
            }
            // After a refill, the previous choice is reselected by id. If that algorithm is no
            // longer in the cache, the choice is dropped and the selection reset.
            if (selectedInstrument != null)
            {
                global::Items.IListItem<MarketConsensusAlgorithm> algoFromGrid = InstrumentFilterTable.FindItem(selectedInstrument.GetId());
                if (algoFromGrid != null)
                {
                    InstrumentFilterTable.SelectItem(algoFromGrid);
                }
                else
                {
                    selectedInstrument = null;
                    InstrumentFilterTable.ResetSelection();
                }
            }
            else
            {
                InstrumentFilterTable.ResetSelection();
            }
        }

        /// <summary>
        /// Unsubscribes before clearing selectedInstrument, since the unsubscribe needs its id.
        /// </summary>
        public override void destroy()
        {
            UnsubscribeFromAlgorithm();
            selectedInstrument = null;
            ClearTables();
            InstrumentFilterTable.Clear();
            base.destroy();
        }

        private void SubscribeToAlgorithm()
        {
            // Needs both a selected algorithm and an available cache. Otherwise the panel receives
            // no messages and its tables stay empty.
            if (selectedInstrument != null && (Core == null ? null : global::Charting.UserSession.Current)?.DCache?.marketDepthCache != null)
            {
                global::Charting.UserSession.Current.DCache.marketDepthCache.Subscribe(this, selectedInstrument.Id);
            }
        }

        private void UnsubscribeFromAlgorithm()
        {
            if (selectedInstrument != null && (Core == null ? null : global::Charting.UserSession.Current)?.DCache?.marketDepthCache != null)
            {
                global::Charting.UserSession.Current.DCache.marketDepthCache.Unsubscribe(this, selectedInstrument.Id);
            }
        }

        private void ClearTables()
        {
            LongTable?.ResetRows();
            ShortTable?.ResetRows();
        }

        /// <summary>
        /// The rows were just recreated, so the old selection and hover are cleared first. The
        /// matching instrument is then selected again, the scroll position applied and the link
        /// state updated.
        /// </summary>
        private void RestoreTableState(GridControl table, Trading.Orders.IInstrument lastSelectedInstrument, int lastScrollPosition)
        {
            table.SelectRow(null);
            table.SetHoveredRow(null);
            table.NotifyDataUpdatedNoRecalculation();
            if (lastSelectedInstrument != null)
            {
                SelectInstrument(table, lastSelectedInstrument);
            }
            table.ScrollToPosition(lastScrollPosition);
            table.ApplyLink();
        }

        /// <summary>
        /// Only stores the message. Other message types are ignored, and the table work waits for
        /// RecalculateTotal.
        /// </summary>
        public void ProcessMessage(IMessage message)
        {
            if (message is MarketConsensusMessage consensusMessage)
            {
                pendingMessage = consensusMessage;
                hasPendingMessage = true;
            }
        }

        private void TableLayoutPanel_Resize(object sender, EventArgs e)
        {
            LongTable.Width = TablesPanel.Width / 2;
        }

        /// <summary>
        /// Runs as a table's menu opens. Both menus are emptied and the shared items are added to
        /// the opening table's menu. The items are enabled only when that table's first selected
        /// row has an item; otherwise they carry the no-instrument-selected reason.
        /// </summary>
        private void OnCheckContextMenu(object sender, CancelEventArgs e)
        {
            if (!(sender is GridControl table))
            {
                return;
            }
            LongContextMenu.Items.Clear();
            ShortContextMenu.Items.Clear();
            PanelContextMenu dataGridView_CheckTemplateContextMenu = ((table != LongTable) ? ShortContextMenu : LongContextMenu);
            ActionResult result = ((table.SelectedGridRows.FirstOrDefault()?.Item != null) ? ActionResult.CreateAllowed() : ActionResult.Create(IsAllowedResponceReason.NotAllowedNoInstrumentSelected));
            MenuItemHelper.ApplyCheck(NewOrderMenuItem, result);
            MenuItemHelper.ApplyCheck(AdvancedChartMenuItem, result);
            dataGridView_CheckTemplateContextMenu.Items.AddRange(new ToolStripItem[2]
            {
                NewOrderMenuItem,
                AdvancedChartMenuItem
            });
            // SymbolInfoMenuItem was removed by the Clear above too, so it is added back here when
            // it exists.
            if (SymbolInfoMenuItem != null)
            {
                MenuItemHelper.ApplyCheck(SymbolInfoMenuItem, result);
                dataGridView_CheckTemplateContextMenu.Items.Add(SymbolInfoMenuItem);
            }
        }

        /// <summary>
        /// Only the side that was selected last keeps its instrument. For example, after a click in
        /// the long table, lastLongInstrument is set and the short table is rebuilt with no
        /// selection.
        /// </summary>
        private void ProcessPendingMessage(MarketConsensusMessage lastMessage)
        {
            Trading.Orders.IInstrument lastLongInstrument = null;
            Trading.Orders.IInstrument lastShortInstrument = null;
            if (isLongSelected)
            {
                lastLongInstrument = lastSelectedInstrument;
            }
            else
            {
                lastShortInstrument = lastSelectedInstrument;
            }
            int lastLongScrollPosition = LongTable.GetBorderWidth();
            int lastShortScrollPosition = ShortTable.GetBorderWidth();
            // Both tables are emptied and then refilled from the same message, so a route that
            // left the message disappears from its table.
            ClearTables();
            FillTable(lastMessage, LongTable);
            FillTable(lastMessage, ShortTable);
            RestoreTableState(LongTable, lastLongInstrument, lastLongScrollPosition);
            RestoreTableState(ShortTable, lastShortInstrument, lastShortScrollPosition);
        }

        /// <summary>
        /// Sets the bar scale to the largest entry value so the widest bar fills the cell. For
        /// values 12, 30 and 45 the maximum is 45, and a 30 draws at two thirds width. An empty
        /// entry list gives 0.
        /// </summary>
        private void UpdateMaximumValue(MarketConsensusMessage lastMessage, bool isLong)
        {
            if (isLong)
            {
                LongBarChart.MaximumValue = lastMessage.GetLongEntries().Select((i) => i.Percent).DefaultIfEmpty().Max();
            }
            else
            {
                ShortBarChart.MaximumValue = lastMessage.GetShortEntries().Select((i) => i.Percent).DefaultIfEmpty().Max();
            }
        }

        /// <summary>
        /// isLongSelected decides which table's selection counts as the panel's instrument.
        /// </summary>
        public override Trading.Orders.IInstrument getInstrument()
        {
            return GetFirstInstrument(isLongSelected ? LongTable : ShortTable);
        }

        /// <summary>
        /// Returns null when the table has no selected row or the row's item is not a
        /// MarketConsensusTableItem.
        /// </summary>
        private Trading.Orders.IInstrument GetFirstInstrument(GridControl quickTable)
        {
            return (quickTable.SelectedGridRows.FirstOrDefault()?.Item as MarketConsensusTableItem)?.Entry.Instrument;
        }

        private void SelectInstrument(GridControl quickTable, Trading.Orders.IInstrument instrument)
        {
            // Rows match on both tradable id and route id, since one tradable can appear on
            // several routes. When no row matches, SelectRow receives null.
            quickTable.SelectRow(quickTable.Rows.FirstOrDefault((GridRow row) => row.Item is MarketConsensusTableItem tableItem && tableItem.Entry.TradableId == instrument.TradableId && tableItem.Entry.RouteId == instrument.RouteId));
        }

        protected override void OpenSymbolInfo(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem toolStripMenuItem)
            {
                // The table is chosen by the menu that currently holds the clicked item, which
                // OnCheckContextMenu set when the menu opened.
                App.Panels.InstrumentDetailsPanel.OpenInstrumentDetailsPanel(GetFirstInstrument(toolStripMenuItem.GetCurrentParent() == LongContextMenu ? LongTable : ShortTable)?.InstrumentDescription, this, null);
            }
        }

        private void NewOrderMenuItem_Click(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem toolStripMenuItem)
            {
                // Set before dispatching, so that getInstrument reads the table whose menu was
                // clicked. The algorithm id sent depends on that side.
                isLongSelected = toolStripMenuItem.GetCurrentParent() == LongContextMenu;
                AddAlgorithmInquiry addAlgorithmInquiry = new AddAlgorithmInquiry
                {
                    AlgorithmId = isLongSelected ? new int?(10000) : new int?(10001)
                };
                WindowFactory.DispatchAlgorithmOrder(this, addAlgorithmInquiry);
            }
        }

        private void AdvancedChartMenuItem_Click(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem toolStripMenuItem)
            {
                isLongSelected = toolStripMenuItem.GetCurrentParent() == LongContextMenu;
                // The Tag holds the panel name set in CreateMenuItems, and isLongSelected above
                // decides which table's instrument that panel gets.
                PanelManager.RouteOpenPanel(toolStripMenuItem.Tag.ToString(), this, EventArgs.Empty);
            }
        }

        private void Table_CurrentCellChanged(object sender, EventArgs e)
        {
            // Set before getInstrument, which picks the table by this flag. Only a non-null
            // instrument is sent to linked panels.
            isLongSelected = sender == LongTable;
            lastSelectedInstrument = getInstrument();
            if (lastSelectedInstrument != null)
            {
                SymbolLinking_Out(lastSelectedInstrument.InstrumentDescription);
            }
        }

        /// <summary>
        /// Adds one row per entry that passes every check: the route and the instrument group are
        /// visible to the current account, an instrument is found, and that instrument is visible
        /// to the account too.
        /// </summary>
        private void FillTable(MarketConsensusMessage lastMessage, GridControl table)
        {
            Account account = global::Charting.UserSession.Current.GetAccountSelection().GetCurrentAccount();
            bool isTopLong = table == LongTable;
            // The bar scale is computed from every entry in the message, including entries
            // filtered out below.
            UpdateMaximumValue(lastMessage, isTopLong);
            foreach (MarketConsensusEntry item in isTopLong ? lastMessage.GetLongEntries() : lastMessage.GetShortEntries())
            {
                if (!OrderValidator.IsRouteVisibleToAccount(item.RouteId, account) || !OrderValidator.IsInstrumentGroupVisibleToAccount(item.InstrumentGroupId, account))
                {
                    continue;
                }
                // Only a numeric TradableId is looked up, and the result is written onto the entry
                // itself. With a non-numeric id such as "abc" there is no lookup, and the entry's
                // existing Instrument decides the next check.
                if (long.TryParse(item.TradableId, out var result))
                {
                    item.Instrument = global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentByTradableId(result, item.RouteId);
                }
                if (item.Instrument != null && OrderValidator.IsAccountInstrumentVisible(account, item.Instrument))
                {
                    table.GetOrCreateRow(new MarketConsensusTableItem(isTopLong, item));
                }
            }
        }
    }
}
