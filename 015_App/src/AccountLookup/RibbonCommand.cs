/*
 * Builds one process-wide catalogue of toolbar and menu commands and keeps their icons in step
 * with the current theme. The static constructor creates every command in a set order, indexes
 * them by id, loads each command's bitmaps from its image keys, and then registers that same
 * loader to run again on each theme change. Each command holds an id, text, tooltip, group name,
 * sort index, optional parameter, alignment flag and display style, plus up to nine image keys and
 * the images loaded from them. The constructor overloads all lead to one primary constructor, and
 * omitted image slots are filled with null.
 */
using System.Collections.Immutable;
using System.Drawing;
using System.Windows.Forms;

namespace AccountLookup
{
    public partial class RibbonCommand : Resources.IToolbarItem, Resources.IMenuEntry, Resources.ILocalizedItem
    {
        /// <summary>
        /// Runs once, before the type is first used. The three steps must stay in this order:
        /// GetDictionary reads allCommands, and InitControls walks commandsById, so moving either
        /// call earlier would read a collection this constructor has not yet set.
        /// AppContext2.Instance.ThemeColors and ThemeManager.Instance must already be usable when
        /// RibbonCommand is first touched. An exception thrown here surfaces as a
        /// TypeInitializationException, and the type stays unusable for the rest of the process.
        /// </summary>
        static RibbonCommand()
        {
            // The list keeps insertion order. SortIndex is stored separately on each command, so a
            // command's position in this list says nothing about where it is shown.
            allCommands = GetRibbonControlsList();
            // Built from allCommands, so it must follow the line above.
            commandsById = GetDictionary();
            // First icon load, done with the theme that is current at type initialization.
            InitControls();

            // The subscription comes after the first InitControls, so icons exist before any
            // change fires. Each theme change reloads every icon from the current ThemeColors.
            ThemeManager.Instance.AddThemeChangedHandler((System.Delegate)new System.Action(InitControls));
        }

        /// <summary>
        /// Creates every built-in command in one pass. The comment headings below only group the
        /// source; each command's group comes from its fourth argument. Which constructor overload
        /// runs depends on the number of arguments: 8 means toolbar icons only, 10 means toolbar
        /// plus menu icons, 9 or 11 add a Param, and 11, 13 or 15 add rightMode and a display
        /// style.
        /// </summary>
        private static ImmutableList<RibbonCommand> GetRibbonControlsList()
        {
            // The builder stays mutable while commands are added and is frozen by ToImmutable at
            // the end.
            ImmutableList<RibbonCommand>.Builder builder = ImmutableList.CreateBuilder<RibbonCommand>();
            //Enviroment
            builder.Add(new RibbonCommand("WORKSPACE_RENAME", "workspace.Rename", "workspace.Rename", "Enviroment", null, null, null, 80));
            builder.Add(new RibbonCommand("WORKSPACE_LOCK", "workspace.menu.Lock", "workspace.menu.Lock", "Enviroment", null, null, null, 80));
            builder.Add(new RibbonCommand("WORKSPACE_CLOSEALL", "workspace.menu.CloseAllButThis", "workspace.menu.CloseAllButThis", "Enviroment", null, null, null, 80));
            builder.Add(new RibbonCommand("WORKSPACE_CLOSE", "workspace.Close", "workspace.Close", "Enviroment", null, null, null, 90));
            builder.Add(new RibbonCommand("WORKSPACE_CLONE", "workspace.menu.Clone", "workspace.menu.Clone", "Enviroment", null, null, null, 90));
            builder.Add(new RibbonCommand("ENVIROMENT_WORKSPACE_RESET_TO_DEFAULT", "workspace.ResetToDefault", "workspace.ResetToDefault", "Enviroment", null, null, null, 90));

            // Eleven arguments resolve to the overload taking Param, rightMode and style. This
            // entry gets Param null, rightAligned true and ImageAndText, and it has no menu icons.
            // Its tooltip key (".descr") differs from its text key.
            builder.Add(new RibbonCommand("ENVIROMENT_SETTINGS", "ribbon.enviroment.settings", "ribbon.enviroment.settings.descr", "Enviroment", "b_toolbar.icons.17_24x24_icon_settings_default.png", "b_toolbar.icons.17_24x24_icon_settings_hover.png", null, 120, null, true, ToolStripItemDisplayStyle.ImageAndText));
            builder.Add(new RibbonCommand("ENVIROMENT_SHOW_WORKSPACE_BAR", "ribbon.enviroment.showWorkspace", "ribbon.enviroment.showWorkspace.descr", "Enviroment", null, null, null, 100, null, true, ToolStripItemDisplayStyle.Image));
            builder.Add(new RibbonCommand("ENVIROMENT_SHOW_STATUSBAR", "ribbon.enviroment.showStatusbar", "ribbon.enviroment.showStatusbar.descr", "Enviroment", null, null, null, 100, null, true, ToolStripItemDisplayStyle.Image));
            // The third key fills the active slot, so the "_click" bitmap becomes ActiveImage
            // while "_hover" becomes HoverImage.
            builder.Add(new RibbonCommand("ENVIROMENT_LOCKTRADING", "ribbon.enviroment.lockTrading", "ribbon.enviroment.lockTrading", "Enviroment", "b_toolbar.icons.71_24x24_icon_lock_default.png", "b_toolbar.icons.71_24x24_icon_lock_hover.png", "b_toolbar.icons.71_24x24_icon_lock_click.png", 200, null, true, ToolStripItemDisplayStyle.Image));
            builder.Add(new RibbonCommand("ENVIROMENT_LOGIN", "ribbon.enviroment.login", "ribbon.enviroment.login", "Enviroment", "b_toolbar.icons.92_24x24_login_default.png", "b_toolbar.icons.92_24x24_login_hover.png", null, 400, null, true, ToolStripItemDisplayStyle.ImageAndText));
            // Login and logout both carry sort index 400. How a tie is broken is not decided in
            // this file.
            builder.Add(new RibbonCommand("ENVIROMENT_LOGOUT", "ribbon.enviroment.logout", "ribbon.enviroment.logout", "Enviroment", "b_toolbar.icons.logout_default_large.png", "b_toolbar.icons.logout_hover_large.png", null, 400, null, true, ToolStripItemDisplayStyle.ImageAndText));
            builder.Add(new RibbonCommand("ENVIROMENT_HELP", "ribbon.enviroment.help", "ribbon.enviroment.help", "Enviroment", "b_toolbar.icons.94_24x24_help_default.png", "b_toolbar.icons.94_24x24_help_hover.png", null, 500, null, true, ToolStripItemDisplayStyle.ImageAndText));

            //View (Panels)
            builder.Add(new RibbonCommand("PANELS_NAME_TERCERACHART_PANEL", "panel.advancedChart", "panel.advancedChart", "Terminal", "b_toolbar.icons.01_24x24_icon_chart_default.png", "b_toolbar.icons.01_24x24_icon_chart_hover.png", "b_toolbar.icons.01_24x24_icon_chart_click.png", "b_toolbar.menu.01_16x16_icon_chart_default.png", "b_toolbar.menu.01_16x16_icon_chart_hover.png", 10));
            builder.Add(new RibbonCommand("PANELS_NAME_ADVANCED_ORDER_ENTRY_PANEL", "panel.neworder", "panel.neworder", "Terminal", "b_toolbar.icons.42_24x24_icon_order_entry_default.png", "b_toolbar.icons.42_24x24_icon_order_entry_hover.png", "b_toolbar.icons.42_24x24_icon_order_entry_click.png", "b_toolbar.menu.42_16x16_icon_order_entry_default.png", "b_toolbar.menu.42_16x16_icon_order_entry_hover.png", 20));
            // The toolbar keys are null but the menu keys are set. The command gets menu icons
            // only, and Preview is false because DefaultImage is never loaded.
            builder.Add(new RibbonCommand("PANELS_NAME_RISK_CALCULATOR_PANEL", "panel.orderEntry", "panel.orderEntry", "Terminal", null, null, null, "b_toolbar.menu.icon_risk_calculator_default.png", "b_toolbar.menu.icon_risk_calculator_hover.png", 25));
            builder.Add(new RibbonCommand("PANELS_INFORMERPANEL", "panel.watchlist", "panel.watchlist", "Terminal", "b_toolbar.icons.02_24x24_icon_watchlist_default.png", "b_toolbar.icons.02_24x24_icon_watchlist_hover.png", "b_toolbar.icons.02_24x24_icon_watchlist_click.png", "b_toolbar.menu.02_16x16_icon_watchlist_default.png", "b_toolbar.menu.02_16x16_icon_watchlist_hover.png", 30));
            builder.Add(new RibbonCommand("PANELS_INSTRUMENTDETAILSPANEL", "panel.instrumentsInfo", "panel.instrumentsInfo", "Terminal", "b_toolbar.icons.45_24x24_icon_instrument_info_default.png", "b_toolbar.icons.45_24x24_icon_instrument_info_hover.png", "b_toolbar.icons.45_24x24_icon_instrument_info_click.png", "b_toolbar.menu.45_16x16_icon_instrument_info_default.png", "b_toolbar.menu.45_16x16_icon_instrument_info_hover.png", 50));

            builder.Add(new RibbonCommand("PANELS_LEVEL2PANEL", "panel.level2", "panel.level2", "Terminal", "b_toolbar.icons.03_24x24_icon_marketdepth_default.png", "b_toolbar.icons.03_24x24_icon_marketdepth_hover.png", "b_toolbar.icons.03_24x24_icon_marketdepth_click.png", "b_toolbar.menu.03_16x16_icon_marketdepth_default.png", "b_toolbar.menu.03_16x16_icon_marketdepth_hover.png", 60));
            builder.Add(new RibbonCommand("PANELS_BALANCEPANEL", "panel.balance", "panel.balance", "Terminal", "b_toolbar.icons.39_24x24_icon_balance_panel_default.png", "b_toolbar.icons.39_24x24_icon_balance_panel_hover.png", "b_toolbar.icons.39_24x24_icon_balance_panel_click.png", "b_toolbar.menu.39_16x16_icon_balance_panel_default.png", "b_toolbar.menu.39_16x16_icon_balance_panel_hover.png", 70));
            builder.Add(new RibbonCommand("PANELS_EXPOSITIONPANEL", "panel.exposition", "panel.exposition", "Terminal", "b_toolbar.icons.40_24x24_icon_exposure_panel_default.png", "b_toolbar.icons.40_24x24_icon_exposure_panel_hover.png", "b_toolbar.icons.40_24x24_icon_exposure_panel_click.png", "b_toolbar.menu.40_16x16_icon_exposure_panel_default.png", "b_toolbar.menu.40_16x16_icon_exposure_panel_hover.png", 80));
            builder.Add(new RibbonCommand("PANELS_POSITIONSPANEL", "panel.positions", "panel.positions", "Terminal", "b_toolbar.icons.07_24x24_icon_positions_default.png", "b_toolbar.icons.07_24x24_icon_positions_hover.png", "b_toolbar.icons.07_24x24_icon_positions_click.png", "b_toolbar.menu.07_16x16_icon_positions_default.png", "b_toolbar.menu.07_16x16_icon_positions_hover.png", 90));
            builder.Add(new RibbonCommand("PANELS_ORDERSPANEL", "panel.orders", "panel.orders", "Terminal", "b_toolbar.icons.08_24x24_icon_orders_default.png", "b_toolbar.icons.08_24x24_icon_orders_hover.png", "b_toolbar.icons.08_24x24_icon_orders_click.png", "b_toolbar.menu.08_16x16_icon_orders_default.png", "b_toolbar.menu.08_16x16_icon_orders_hover.png", 100));
            // Eight arguments with three toolbar keys: the command gets toolbar icons but no menu
            // icons.
            builder.Add(new RibbonCommand("PANELS_OPTIONSPANEL", "panel.options", "panel.options", "Terminal", "b_toolbar.icons.05_24x24_icon_optionchain_default.png", "b_toolbar.icons.05_24x24_icon_optionchain_hover.png", "b_toolbar.icons.05_24x24_icon_optionchain_click.png", 110));
            builder.Add(new RibbonCommand("PANELS_OPTIONTRADERPANEL", "panel.OptionTrader", "panel.OptionTrader", "Terminal", "b_toolbar.icons.74_24x24_icon_OptionMaster_default.png", "b_toolbar.icons.74_24x24_icon_OptionMaster_hover.png", "b_toolbar.icons.74_24x24_icon_OptionMaster_clik.png", "b_toolbar.menu.74_16x16_icon_optionMaster_default.png", "b_toolbar.menu.74_16x16_icon_optionMaster_hover.png", 125));
            builder.Add(new RibbonCommand("PANELS_BASKETPANEL", "panel.basket", "panel.basket", "Terminal", "b_toolbar.icons.46_24x24_icon_basket_panel_default.png", "b_toolbar.icons.46_24x24_icon_basket_panel_hover.png", "b_toolbar.icons.46_24x24_icon_basket_panel_click.png", "b_toolbar.menu.46_16x16_icon_basket_panel_default.png", "b_toolbar.menu.46_16x16_icon_basket_panel_hover.png", 140));
            builder.Add(new RibbonCommand("PANELS_NEW_MATRIXPANEL", "panel.newMatrix", "panel.newMatrix", "Terminal", "b_toolbar.icons.38_24x24_icon_matrix_panel_default.png", "b_toolbar.icons.38_24x24_icon_matrix_panel_hover.png", "b_toolbar.icons.38_24x24_icon_matrix_panel_click.png", "b_toolbar.menu.38_16x16_icon_matrix_panel_default.png", "b_toolbar.menu.38_16x16_icon_matrix_panel_hover.png", 150));
            // Uses the same three toolbar keys as PANELS_NEW_MATRIXPANEL but different menu keys.
            // InitControls calls GetBitmap separately for each command, even when keys repeat.
            builder.Add(new RibbonCommand("PANELS_LADDER_VIEW", "panel.LadderViewPanel", "panel.LadderViewPanel", "Terminal", "b_toolbar.icons.38_24x24_icon_matrix_panel_default.png", "b_toolbar.icons.38_24x24_icon_matrix_panel_hover.png", "b_toolbar.icons.38_24x24_icon_matrix_panel_click.png", "b_toolbar.menu.icon_superdom_panel_default.png", "b_toolbar.menu.icon_superdom_panel_hover.png", 155));
            builder.Add(new RibbonCommand("PANELS_NAME_ORDERHISTORY_PANEL", "panel.orderHistory", "panel.orderHistory", "Terminal", "b_toolbar.icons.09_24x24_icon_orderbook_default.png", "b_toolbar.icons.09_24x24_icon_orderbook_hover.png", "b_toolbar.icons.09_24x24_icon_orderbook_click.png", "b_toolbar.menu.09_16x16_icon_orderbook_default.png", "b_toolbar.menu.09_16x16_icon_orderbook_hover.png", 160));
            builder.Add(new RibbonCommand("PANELS_EVENTSPANEL", "panel.log", "panel.log", "Terminal", "b_toolbar.icons.13_24x24_icon_eventlog_default.png", "b_toolbar.icons.13_24x24_icon_eventlog_hover.png", "b_toolbar.icons.13_24x24_icon_eventlog_click.png", "b_toolbar.menu.13_16x16_icon_eventlog_default.png", "b_toolbar.menu.13_16x16_icon_eventlog_hover.png", 170));

            builder.Add(new RibbonCommand("PANELS_NEWTRADESPANEL", "panel.trades", "panel.trades", "Terminal", "b_toolbar.icons.59_24x24_icon_trades_default.png", "b_toolbar.icons.59_24x24_icon_trades_hover.png", "b_toolbar.icons.59_24x24_icon_trades_click.png", "b_toolbar.menu.59_16x16_icon_trades_default.png", "b_toolbar.menu.59_16x16_icon_trades_hover.png", 190));
            // Text and ToolTip use different keys here ("MenuName" for the text).
            builder.Add(new RibbonCommand("PANELS_TRADESPANEL", "panel.timeSales.MenuName", "panel.timeSales", "Terminal", "b_toolbar.icons.04_24x24_icon_timensales_default.png", "b_toolbar.icons.04_24x24_icon_timensales_hover.png", "b_toolbar.icons.04_24x24_icon_timensales_click.png", "b_toolbar.menu.04_16x16_icon_timensales_default.png", "b_toolbar.menu.04_16x16_icon_timensales_hover.png", 200));

            // The active key repeats the hover key, so the hover bitmap is also shown as the
            // active state.
            builder.Add(new RibbonCommand("PANELS_ASSETS_PANEL", "ribbon.assets", "ribbon.assets", "Terminal", "b_toolbar.icons.85_24x24_assets_default.png", "b_toolbar.icons.85_24x24_assets_hover.png", "b_toolbar.icons.85_24x24_assets_hover.png", "b_toolbar.menu.85_16x16_assets.png", "b_toolbar.menu.85_16x16_assets_hover.png", 230));

            // Added after an entry with 230, yet it carries 50, the same value as
            // PANELS_INSTRUMENTDETAILSPANEL. This shows that list position and SortIndex are
            // independent.
            builder.Add(new RibbonCommand("PANELS_GRIDPANEL", "ribbon.tools.grid", "ribbon.tools.grid", "Terminal", "b_toolbar.icons.68_24x24_icon_grid_default.png", "b_toolbar.icons.68_24x24_icon_grid_hover.png", "b_toolbar.icons.68_24x24_icon_grid_click.png", "b_toolbar.menu.68_16x16_icon_grid_default.png", "b_toolbar.menu.68_16x16_icon_grid_hover.png", 50));
            builder.Add(new RibbonCommand("PANELS_SCALPERPANEL", "panel.scalper", "panel.scalper", "Terminal", "b_toolbar.icons.72_24x24_icon_Scalper_default.png", "b_toolbar.icons.72_24x24_icon_Scalper_hover.png", "b_toolbar.icons.72_24x24_icon_Scalper_clik.png", "b_toolbar.menu.72_16x16_icon_Scalper_default.png", "b_toolbar.menu.72_16x16_icon_Scalper_hover.png", 120));

            // Sits under the View heading but gets the group "Tools" from its fourth argument.
            // Only that string is stored.
            builder.Add(new RibbonCommand("PANELS_NAME_AGGRESSOR_BALANCE_PANEL_NEW", "panel.aggressorBalancePanel", "panel.aggressorBalancePanel", "Tools", "b_toolbar.icons.87_24x24_icon_aggressor_balance_default.png", "b_toolbar.icons.87_24x24_icon_aggressor_balance_hover.png", "b_toolbar.icons.87_24x24_icon_aggressor_balance_click.png", "b_toolbar.menu.87_16x16_icon_aggresser_balance_defaul.png", "b_toolbar.menu.87_16x16_icon_aggresser_balance_hover.png", 90));
            builder.Add(new RibbonCommand("PANELS_NAME_HEATMAP_PANEL", "panel.Heatmap", "panel.Heatmap", "Tools", null, null, null, "b_toolbar.menu.93_16x16_icon_heatmap_default.png", "b_toolbar.menu.93_16x16_icon_heatmap_hover.png", 93));
            builder.Add(new RibbonCommand("PANELS_NAME_FIXED_INCOME", "panel.FixedIncome", "panel.FixedIncome", "Tools", null, null, null, "b_toolbar.menu.icon_fixed_income_default.png", "b_toolbar.menu.icon_fixed_income_hover.png", 94));

            // This entry and the two after it have toolbar keys null, so they get menu icons only.
            // The next two entries also share both menu keys and sort index 97.
            builder.Add(new RibbonCommand("PANELS_NAME_ALGORITHM_HIGH_LOW_LIST_PANEL", "Externalpanels.HighLowList.Header", "Externalpanels.HighLowList.Header", "Tools", null, null, null, "b_toolbar.menu.high_low_default.png", "b_toolbar.menu.high_low_hover.png", 96));
            builder.Add(new RibbonCommand("PANELS_NAME_ALGORITHM_GAINERS_LOSERS_LIST_PANEL", "Externalpanels.GainersLosersList.Header", "Externalpanels.GainersLosersList.Header", "Tools", null, null, null, "b_toolbar.menu.gainers_losers_default.png", "b_toolbar.menu.gainers_losers_hover.png", 97));
            builder.Add(new RibbonCommand("PANELS_NAME_ALGORITHM_MOST_TRADED_LIST_PANEL", "panel.Algorithm.MostTraded", "panel.Algorithm.MostTraded", "Tools", null, null, null, "b_toolbar.menu.gainers_losers_default.png", "b_toolbar.menu.gainers_losers_hover.png", 97));
            // Menu keys fill all five image slots. The toolbar default, hover and active images
            // are loaded from the same keys as the menu images.
            builder.Add(new RibbonCommand("PANELS_NAME_STATEMENT_PANEL", "Externalpanels.StatementReportPanel.Header", "Externalpanels.StatementReportPanel.Header", "Terminal", "b_toolbar.menu.92_16x16_statement_panel_default.png", "b_toolbar.menu.92_16x16_statement_panel_hover.png", "b_toolbar.menu.92_16x16_statement_panel_default.png", "b_toolbar.menu.92_16x16_statement_panel_default.png", "b_toolbar.menu.92_16x16_statement_panel_hover.png", 98));

            // Text and ToolTip are stored exactly as given. Here they are plain phrases rather
            // than dotted keys like the other entries. This entry and the next have identical
            // image keys, and each repeats the default key in the active slot.
            builder.Add(new RibbonCommand("PANELS_NAME_PORTFOLIO_MANAGEMENT_ACCOUNTS_PANEL", "PM Accounts", "PM Accounts", "Terminal", "b_toolbar.icons.89_24x24_forward_curve_default.png", "b_toolbar.icons.89_24x24_forward_curve_hover.png", "b_toolbar.icons.89_24x24_forward_curve_default.png", "b_toolbar.menu.89_16x16_fc_default.png", "b_toolbar.menu.89_16x16_fc_hover.png", 122));
            builder.Add(new RibbonCommand("PANELS_NAME_PORTFOLIO_MANAGEMENT_MODELS_PANEL", "PM Models", "PM Models", "Terminal", "b_toolbar.icons.89_24x24_forward_curve_default.png", "b_toolbar.icons.89_24x24_forward_curve_hover.png", "b_toolbar.icons.89_24x24_forward_curve_default.png", "b_toolbar.menu.89_16x16_fc_default.png", "b_toolbar.menu.89_16x16_fc_hover.png", 123));

            //Account
            builder.Add(new RibbonCommand("PANELS_ASSET_BALANCES_PANEL", "panel.assetBalances", "panel.assetBalances", "Account", "b_toolbar.icons.36_24x24_icon_account_groups_default.png", "b_toolbar.icons.36_24x24_icon_account_groups_hover.png", "b_toolbar.icons.36_24x24_icon_account_groups_click.png", "b_toolbar.menu.36_16x16_icon_account_groups_default.png", "b_toolbar.menu.36_16x16_icon_account_groups_hover.png", 11));
            // Starts with "ACCOUNT_", so IsPanel is false for this command even though it sits
            // beside panel commands in the same group.
            builder.Add(new RibbonCommand("ACCOUNT_WITHDRAWAL", "ribbon.tools.withdrawal", "ribbon.tools.withdrawal", "Account", "b_toolbar.icons.31_24x24_icon_withdrawal_default.png", "b_toolbar.icons.31_24x24_icon_withdrawal_hover.png", "b_toolbar.icons.31_24x24_icon_withdrawal_click.png", "b_toolbar.menu.31_16x16_icon_withdrawal_default.png", "b_toolbar.menu.31_16x16_icon_withdrawal_hover.png", 30));
            builder.Add(new RibbonCommand("ACCOUNT_TRANSFER", "ribbon.tools.transfer", "ribbon.tools.transfer", "Account", "b_toolbar.icons.62_24x24_icon_transfer_default.png", "b_toolbar.icons.62_24x24_icon_transfer_hover.png", "b_toolbar.icons.62_24x24_icon_transfer_click.png", "b_toolbar.menu.62_24x24_icon_transfer_default.png", "b_toolbar.menu.62_24x24_icon_transfer_hover.png", 40));
            builder.Add(new RibbonCommand("PANELS_NEWREPORTSPANEL", "ribbon.tools.reports", "ribbon.tools.reports", "Account", "b_toolbar.icons.12_24x24_icon_reports_default.png", "b_toolbar.icons.12_24x24_icon_reports_hover.png", "b_toolbar.icons.12_24x24_icon_reports_click.png", "b_toolbar.menu.12_16x16_icon_reports_default.png", "b_toolbar.menu.12_16x16_icon_reports_hover.png", 50));
            builder.Add(new RibbonCommand("PANELS_NAMEACCOUNTOPERATIONPANEL", "ribbon.tools.AccOperRequest", "ribbon.tools.AccOperRequest", "Account", "b_toolbar.icons.75_24x24_icon_TransactionRequest_default.png", "b_toolbar.icons.75_24x24_icon_TransactionRequest_hover.png", "b_toolbar.icons.75_24x24_icon_TransactionRequest_clik.png", "b_toolbar.menu.75_16x16_icon_transaction_request_default.png", "b_toolbar.menu.75_16x16_icon_transaction_request_hover.png", 110));
            builder.Add(new RibbonCommand("PANELS_NAME_PRODUCTS_PANEL", "panel.Products", "panel.Products", "Account", null, null, null, "b_toolbar.menu.products_default.png", "b_toolbar.menu.products_hover.png", 120));
            // This entry and the next share every image key and sort index 21. Only the id, text
            // and tooltip keys tell them apart.
            builder.Add(new RibbonCommand("PANELS_TRADEPERFORMANCEPANEL", "panel.TradePerformance", "panel.TradePerformance", "Account", "b_toolbar.icons.69_24x24_icon_account_performance_default.png", "b_toolbar.icons.69_24x24_icon_account_performance_hover.png", "b_toolbar.icons.69_24x24_icon_account_performance_click.png", "b_toolbar.menu.69_16x16_icon_account_performance_default.png", "b_toolbar.menu.69_16x16_icon_account_performance_hover.png", 21));
            builder.Add(new RibbonCommand("PANELS_NEW_TRADEPERFORMANCEPANEL", "panel.NewTradePerformance", "panel.NewTradePerformance", "Account", "b_toolbar.icons.69_24x24_icon_account_performance_default.png", "b_toolbar.icons.69_24x24_icon_account_performance_hover.png", "b_toolbar.icons.69_24x24_icon_account_performance_click.png", "b_toolbar.menu.69_16x16_icon_account_performance_default.png", "b_toolbar.menu.69_16x16_icon_account_performance_hover.png", 21));
            builder.Add(new RibbonCommand("PANELS_NAME_OMNIBUS_ACCOUNT_MANAGEMENT_PANEL", "panel.OmnubusAccountManagementPanel", "panel.OmnubusAccountManagementPanel", "Account", null, null, null, "b_toolbar.menu.omnibus_accounts_management_default.png", "b_toolbar.menu.omnibus_accounts_management_hover.png", 22));
            builder.Add(new RibbonCommand("PANELS_NAME_COPY_TRADING_PANEL", "ribbon.tools.copy_trading", "ribbon.tools.copy_trading", "Account", null, null, null, "b_toolbar.menu.icon_copy_trading_default.png", "b_toolbar.menu.icon_copy_trading_hover.png", 23));
            builder.Add(new RibbonCommand("PANELS_NAME_MANAGED_ACCOUNT_STATISTICS_PANEL", "ManagedAccountStatisticsPanel.Header", "ManagedAccountStatisticsPanel.Header", "Account", null, null, null, "b_toolbar.menu.managed_accounts_default.png", "b_toolbar.menu.managed_accounts_hover.png", 25));

            // An "ENVIROMENT_" id placed in the "Account" group. This and the next two entries get
            // menu icons only.
            builder.Add(new RibbonCommand("ENVIROMENT_TRADING_PASSWORD", "ribbon.enviroment.changeTradingPassword", "ribbon.enviroment.changeTradingPassword", "Account", null, null, null, "b_toolbar.menu.82_16x16_icon_change_trading_password_default.png", "b_toolbar.menu.82_16x16_icon_change_trading_password_hover.png", 15));
            builder.Add(new RibbonCommand("ENVIROMENT_PASSWORD", "ribbon.enviroment.changePassword", "ribbon.enviroment.changePassword", "Account", null, null, null, "b_toolbar.menu.82_16x16_icon_change_password_default.png", "b_toolbar.menu.82_16x16_icon_change_password_hover.png", 20));
            builder.Add(new RibbonCommand("ACCOUNT_CLOSEACCOUNT", "ribbon.enviroment.closeAccount", "ribbon.enviroment.closeAccount", "Account", null, null, null, "b_toolbar.menu.icon_closeaccount_default.png", "b_toolbar.menu.icon_closeaccount_hover.png", 30));

            //Tools
            builder.Add(new RibbonCommand("TOOLS_EVOCODE", "EvoCode", "EvoCode", "Tools", "b_toolbar.icons.65_24x24_icon_evocode_default.png", "b_toolbar.icons.65_24x24_icon_evocode_hover.png", "b_toolbar.icons.65_24x24_icon_evocode_click.png", "b_toolbar.menu.65_16x16_icon_evocode_default.png", "b_toolbar.menu.65_16x16_icon_evocode_hover.png", 10));
            builder.Add(new RibbonCommand("PANELS_AUTOTRADINGPANEL", "ribbon.technicalAnalysis.tradingSystemList", "ribbon.technicalAnalysis.tradingSystemList", "Tools", "b_toolbar.icons.60_24x24_icon_trading_system_list_default.png", "b_toolbar.icons.60_24x24_icon_trading_system_list_hover.png", "b_toolbar.icons.60_24x24_icon_trading_system_list_click.png", "b_toolbar.menu.60_16x16_icon_trading_system_list_default.png", "b_toolbar.menu.60_16x16_icon_trading_system_list_hover.png", 20));

            // The active key is null while the hover and menu keys are set. ActiveImage stays null
            // for this command.
            builder.Add(new RibbonCommand("TOOLS_FUTURES_FAIR_VALUE", "ribbon.tools.futuresFairValue", "ribbon.tools.futuresFairValue", "Tools", "b_toolbar.icons.86_24x24_icon_fair_value_default.png", "b_toolbar.icons.86_24x24_icon_fair_value_hover.png", null, "b_toolbar.menu.86_16x16_icon_fair_value_default.png", "b_toolbar.menu.86_16x16_icon_fair_value_hover.png", 25));

            builder.Add(new RibbonCommand("PANELS_PORTFOLIOINSTRUMENTPANEL", "ribbon.tools.instrumentPortfolio", "ribbon.tools.instrumentPortfolio", "Tools", "b_toolbar.icons.32_24x24_icon_instruments_portfolio_default.png", "b_toolbar.icons.32_24x24_icon_instruments_portfolio_hover.png", "b_toolbar.icons.32_24x24_icon_instruments_portfolio_click.png", "b_toolbar.menu.32_16x16_icon_instruments_portfolio_default.png", "b_toolbar.menu.32_16x16_icon_instruments_portfolio_hover.png", 40));

            // As with PANELS_ASSETS_PANEL, the hover key is reused as the active key.
            builder.Add(new RibbonCommand("PANELS_TRADING_IDEAS_PANEL_V2", "ribbon.tradingIdeasV2", "ribbon.tradingIdeasV2", "Tools", "b_toolbar.icons.90_24x24_ideas_default.png", "b_toolbar.icons.90_24x24_ideas_hover.png", "b_toolbar.icons.90_24x24_ideas_hover.png", "b_toolbar.menu.90_16x16_ideas_default.png", "b_toolbar.menu.90_16x16_ideas_hover.png", 50));
            // Shares sort index 60 with PANELS_RSS_PANEL on the next line.
            builder.Add(new RibbonCommand("PANELS_NEWS_BLOTTER_PANEL", "ribbon.news", "ribbon.news", "Tools", "b_toolbar.icons.14_24x24_icon_news_default.png", "b_toolbar.icons.14_24x24_icon_news_hover.png", "b_toolbar.icons.14_24x24_icon_news_click.png", "b_toolbar.menu.14_16x16_icon_news_default.png", "b_toolbar.menu.14_16x16_icon_news_hover.png", 60));
            builder.Add(new RibbonCommand("PANELS_RSS_PANEL", "ribbon.Rss", "ribbon.Rss", "Tools", "b_toolbar.icons.84_24x24_rss_default.png", "b_toolbar.icons.84_24x24_rss_hover.png", "b_toolbar.icons.84_24x24_rss_click.png", "b_toolbar.menu.84_16x16_rss_default.png", "b_toolbar.menu.84_16x16_rss_hover.png", 60));
            builder.Add(new RibbonCommand("PANELS_NAME_IPO_CALENDAR_PANEL", "panel.IPOCalendar", "panel.IPOCalendar", "Tools", null, null, null, "b_toolbar.menu.ipo_calendar_default.png", "b_toolbar.menu.ipo_calendar_hover.png", 73));
            builder.Add(new RibbonCommand("PANELS_NAME_DIVIDENDS_CALENDAR_PANEL", "panel.DividendsCalendar", "panel.DividendsCalendar", "Tools", null, null, null, "b_toolbar.menu.dividends_calendar_default.png", "b_toolbar.menu.dividends_calendar_hover.png", 74));
            builder.Add(new RibbonCommand("PANELS_NAME_TRADING_CENTRAL_PANEL", "panel.tradingCentral", "panel.tradingCentral", "Tools", null, null, null, "b_toolbar.menu.icon_trading_central_default.png", "b_toolbar.menu.icon_trading_central_hover.png", 75));
            // Eight-argument form: toolbar icons only, with no menu or menu-checked images. The
            // same holds for the script-server entry below.
            builder.Add(new RibbonCommand("PANELS_NAME_FULL_LOGS_PANEL", "ribbon.tools.full_logs", "ribbon.tools.full_logs", "Tools", "b_toolbar.icons.33_24x24_icon_full_logs_default.png", "b_toolbar.icons.33_24x24_icon_full_logs_hover.png", "b_toolbar.icons.33_24x24_icon_full_logs_click.png", 90));
            builder.Add(new RibbonCommand("TOOLS_SCRIPTSERVER", "panel.scriptServer", "panel.scriptServer", "Tools", "b_toolbar.icons.58_24x24_icon_scripts_on_server_default.png", "b_toolbar.icons.58_24x24_icon_scripts_on_server_hover.png", "b_toolbar.icons.58_24x24_icon_scripts_on_server_click.png", 100));
            // The menu slots get keys with the "b_toolbar.icons." prefix rather than
            // "b_toolbar.menu."; GetBitmap receives each key exactly as written.
            builder.Add(new RibbonCommand("TOOLS_INSTALL_PRO_PANELS", "ribbon.tools.installplugins", "ribbon.tools.installplugins", "Tools", "b_toolbar.icons.24x24install_plug-ins_default.png", "b_toolbar.icons.24x24install_plug-ins_hover.png", "b_toolbar.icons.24x24install_plug-ins_hover.png", "b_toolbar.icons.16x16install_plug-ins_default.png", "b_toolbar.icons.16x16install_plug-ins_hover.png", 320));
            builder.Add(new RibbonCommand("PANELS_NAMEMAMMANAGERPANEL", "ribbon.tools.mamManager", "ribbon.tools.mamManager", "Tools", "b_toolbar.icons.35_24x24_icon_mam_manager_default.png", "b_toolbar.icons.35_24x24_icon_mam_manager_hover.png", "b_toolbar.icons.35_24x24_icon_mam_manager_click.png", "b_toolbar.menu.35_16x16_icon_mam_manager_default.png", "b_toolbar.menu.35_16x16_icon_mam_manager_hover.png", 340));

            //More
            builder.Add(new RibbonCommand("MORE_HOME", "ribbon.help.home", "ribbon.help.home", "More", null, null, null, "b_toolbar.menu.83_16x16_home_page_default.png", "b_toolbar.menu.83_16x16_home_page_hover.png", 520));
            builder.Add(new RibbonCommand("MORE_VIEWLOG", "ribbon.help.viewLog", "ribbon.help.viewLog", "More", "b_toolbar.icons.55_24x24_icon_log_file_default.png", "b_toolbar.icons.55_24x24_icon_log_file_hover.png", "b_toolbar.icons.55_24x24_icon_log_file_click.png", "b_toolbar.menu.55_16x16_icon_log_file_default.png", "b_toolbar.menu.55_16x16_icon_log_file_hover.png", 540));
            builder.Add(new RibbonCommand("MORE_DATAFOLDER", "ribbon.help.dataFolder", "ribbon.help.dataFolder", "More", "b_toolbar.icons.52_24x24_icon_data_folder_default.png", "b_toolbar.icons.52_24x24_icon_data_folder_hover.png", "b_toolbar.icons.52_24x24_icon_data_folder_click.png", "b_toolbar.menu.52_16x16_icon_data_folder_default.png", "b_toolbar.menu.52_16x16_icon_data_folder_hover.png", 550));
            builder.Add(new RibbonCommand("MORE_GENERATE_LOGS_PACKAGE", "ribbon.help.generateLogsPackage", "ribbon.help.generateLogsPackage", "More", null, null, null, "b_toolbar.menu.generate_logs_package_default.png", "b_toolbar.menu.generate_logs_package_hover.png", 555));
            // The keys carry no "b_toolbar." prefix. The same two keys are reused across the
            // toolbar and menu slots, and the hover key is also the active key.
            builder.Add(new RibbonCommand("MORE_ONBOARDING", "ribbon.help.onboarding", "ribbon.help.onboarding", "More", "onboarding.icon.png", "onboarding.iconHover.png", "onboarding.iconHover.png", "onboarding.icon.png", "onboarding.iconHover.png", 560));
            builder.Add(new RibbonCommand("EXTERNAL_TRADING_TOOLS", "ribbon.help.externalTradingTools", "ribbon.help.externalTradingTools", "More", null, null, null, "b_toolbar.icons.16x16_icon_external_trading_tools_default.png", "b_toolbar.icons.16x16_icon_external_trading_tools_hover.png", 570));
            builder.Add(new RibbonCommand("MORE_BROKER_INFO", "ribbon.help.brokerinfo", "ribbon.help.brokerinfo", "More", null, null, null, "b_toolbar.menu.16x16_icon_broker_info_default.png", "b_toolbar.menu.16x16_icon_broker_info_hover.png", 575));
            builder.Add(new RibbonCommand("MORE_ABOUT", "ribbon.help.about", "ribbon.help.about", "More", "b_toolbar.icons.49_24x24_icon_about_default.png", "b_toolbar.icons.49_24x24_icon_about_hover.png", "b_toolbar.icons.49_24x24_icon_about_click.png", "b_toolbar.menu.49_16x16_icon_about_default.png", "b_toolbar.menu.49_16x16_icon_about_hover.png", 580));

            //EvoCode - Builder
            builder.Add(new RibbonCommand("BUILDER_NEWMODULE", "builder.ribbon.project.wizard", "builder.ribbon.project.wizard", "BUILDER_FILE", "j_evocode.icons.18_24x24_icon_new_module_default.png", "j_evocode.icons.18_24x24_icon_new_module_hover.png", null, "j_evocode.menu.18_16x16_icon_new_module_default.png", "j_evocode.menu.18_16x16_icon_new_module_hover.png", 440));
            builder.Add(new RibbonCommand("BUILDER_OPEN", "builder.ribbon.project.open", "builder.ribbon.project.open", "BUILDER_FILE", "j_evocode.icons.20_24x24_icon_open_module_default.png", "j_evocode.icons.20_24x24_icon_open_module_hover.png", null, "j_evocode.menu.20_16x16_icon_open_module_default.png", "j_evocode.menu.20_16x16_icon_open_module_hover.png", 450));
            builder.Add(new RibbonCommand("BUILDER_SAVE", "builder.ribbon.project.save", "builder.ribbon.project.save", "BUILDER_FILE", "j_evocode.icons.22_24x24_icon_save_default.png", "j_evocode.icons.22_24x24_icon_save_hover.png", null, "j_evocode.menu.22_16x16_icon_save_default.png", "j_evocode.menu.22_16x16_icon_save_hover.png", 460));
            builder.Add(new RibbonCommand("BUILDER_SAVEAS", "builder.ribbon.project.saveas", "builder.ribbon.project.saveas", "BUILDER_FILE", null, null, null, "j_evocode.menu.24_16x16_icon_save_as_default.png", "j_evocode.menu.24_16x16_icon_save_as_hover.png", 470));
            builder.Add(new RibbonCommand("BUILDER_SAVEALL", "builder.ribbon.project.saveAll", "builder.ribbon.project.saveAll", "BUILDER_FILE", "j_evocode.icons.23_24x24_icon_save_all_default.png", "j_evocode.icons.23_24x24_icon_save_all_hover.png", null, "j_evocode.menu.23_16x16_icon_save_all_default.png", "j_evocode.menu.23_16x16_icon_save_all_hover.png", 480));

            // The edit commands from here to BUILDER_UNCOMMENT have menu icons only, with no
            // toolbar images.
            builder.Add(new RibbonCommand("BUILDER_UNDO", "builder.ribbon.edit.Undo", "builder.ribbon.edit.Undo", "BUILDER_EDIT", null, null, null, "j_evocode.menu.45_16x16_icon_undo_default.png", "j_evocode.menu.45_16x16_icon_undo_hover.png", 600));
            builder.Add(new RibbonCommand("BUILDER_REDO", "builder.ribbon.edit.Redo", "builder.ribbon.edit.Redo", "BUILDER_EDIT", null, null, null, "j_evocode.menu.46_16x16_icon_redo_default.png", "j_evocode.menu.46_16x16_icon_redo_hover.png", 610));
            builder.Add(new RibbonCommand("BUILDER_COPY", "builder.ribbon.edit.Copy", "builder.ribbon.edit.Copy", "BUILDER_EDIT", null, null, null, "j_evocode.menu.47_16x16_icon_copy_default.png", "j_evocode.menu.47_16x16_icon_copy_hover.png", 620));
            builder.Add(new RibbonCommand("BUILDER_CUT", "builder.ribbon.edit.Cut", "builder.ribbon.edit.Cut", "BUILDER_EDIT", null, null, null, "j_evocode.menu.48_16x16_icon_cut_default.png", "j_evocode.menu.48_16x16_icon_cut_hover.png", 630));
            builder.Add(new RibbonCommand("BUILDER_PASTE", "builder.ribbon.edit.Paste", "builder.ribbon.edit.Paste", "BUILDER_EDIT", null, null, null, "j_evocode.menu.49_16x16_icon_paste_default.png", "j_evocode.menu.49_16x16_icon_paste_hover.png", 640));
            builder.Add(new RibbonCommand("BUILDER_DELETE", "builder.ribbon.edit.Delete", "builder.ribbon.edit.Delete", "BUILDER_EDIT", null, null, null, "j_evocode.menu.50_16x16_icon_delete_default.png", "j_evocode.menu.50_16x16_icon_delete_hover.png", 650));
            // A hover key without a default key: HoverImage (and SelectedImage) is loaded,
            // DefaultImage stays null, so Preview is false.
            builder.Add(new RibbonCommand("BUILDER_FIND", "builder.ribbon.edit.Find", "builder.ribbon.edit.Find", "BUILDER_EDIT", null, "j_evocode.icons.37_24x24_icon_find_hover.png", null, "j_evocode.menu.51_16x16_icon_find_default.png", "j_evocode.menu.51_16x16_icon_find_hover.png", 660));
            builder.Add(new RibbonCommand("BUILDER_REPLACE", "builder.ribbon.edit.Replace", "builder.ribbon.edit.Replace", "BUILDER_EDIT", null, null, null, "j_evocode.menu.52_16x16_icon_replace_default.png", "j_evocode.menu.52_16x16_icon_replace_hover.png", 670));
            builder.Add(new RibbonCommand("BUILDER_SELECT_ALL", "builder.ribbon.edit.SelectAll", "builder.ribbon.edit.SelectAll", "BUILDER_EDIT", null, null, null, "j_evocode.menu.53_16x16_icon_select_all_default.png", "j_evocode.menu.53_16x16_icon_select_all_hover.png", 680));
            builder.Add(new RibbonCommand("BUILDER_COMMENT", "builder.ribbon.edit.Comment", "builder.ribbon.edit.Comment", "BUILDER_EDIT", null, null, null, "j_evocode.menu.54_16x16_icon_comment_default.png", "j_evocode.menu.54_16x16_icon_comment_hover.png", 690));
            builder.Add(new RibbonCommand("BUILDER_UNCOMMENT", "builder.ribbon.edit.Uncomment", "builder.ribbon.edit.Uncomment", "BUILDER_EDIT", null, null, null, "j_evocode.menu.55_16x16_icon_uncomment_default.png", "j_evocode.menu.55_16x16_icon_uncomment_hover.png", 700));

            // Thirteen arguments resolve to the overload with two menu keys, Param, rightMode and
            // style. The command gets rightAligned false and Text style and keeps its menu icons.
            builder.Add(new RibbonCommand("BUILDER_CLOSE", "builder.ribbon.BUILDER_CLOSE", "builder.ribbon.BUILDER_CLOSE", "Terminal", null, null, null, "j_evocode.menu.19_16x16_icon_remove_module_default.png", "j_evocode.menu.19_16x16_icon_remove_module_hover.png", 440, null, false, ToolStripItemDisplayStyle.Text));
            // Fifteen arguments select the overload that spells out all seven image slots. Every
            // one is null here, so the command has no images.
            builder.Add(new RibbonCommand("BUILDER_CLOSE_ALL_BUT_THIS", "builder.ribbon.BUILDER_CLOSE_ALL_BUT_THIS", "builder.ribbon.BUILDER_CLOSE_ALL_BUT_THIS", "Terminal", null, null, null, null, null, 440, null, false, ToolStripItemDisplayStyle.Text));
            // Eleven arguments with null keys: no images, Param null, rightAligned false, Text
            // style.
            builder.Add(new RibbonCommand("BUILDER_COPYPATH", "builder.ribbon.BUILDER_COPYPATH", "builder.ribbon.BUILDER_COPYPATH", "Terminal", null, null, null, 440, null, false, ToolStripItemDisplayStyle.Text));
            builder.Add(new RibbonCommand("BUILDER_OPENFOLDER", "builder.ribbon.BUILDER_OPENFOLDER", "builder.ribbon.BUILDER_OPENFOLDER", "Terminal", null, null, null, 440, null, false, ToolStripItemDisplayStyle.Text));

            builder.Add(new RibbonCommand("BUILDER_EXPORT", "builder.ribbon.enviroment.Export", "builder.ribbon.enviroment.Export", "BUILDER_FILE", null, null, null, "j_evocode.menu.16_16x16_icon_export_default.png", "j_evocode.menu.16_16x16_icon_export_hover.png", 500));
            builder.Add(new RibbonCommand("BUILDER_IMPORT", "builder.ribbon.enviroment.Import", "builder.ribbon.enviroment.Import", "BUILDER_FILE", null, null, null, "j_evocode.menu.17_16x16_icon_import_default.png", "j_evocode.menu.17_16x16_icon_import_hover.png", 510));
            // Eight-argument form: the console command gets toolbar default and hover images only,
            // with no menu icons.
            builder.Add(new RibbonCommand("BUILDER_CONSOLE", "builder.ribbon.enviroment.Console", "builder.ribbon.enviroment.Console", "BUILDER_FILE", "j_evocode.icons.16_24x24_icon_console-script_default.png", "j_evocode.icons.16_24x24_icon_console-script_hover.png", null, 520));
            builder.Add(new RibbonCommand("BUILDER_PRINT", "builder.ribbon.enviroment.Print", "builder.ribbon.enviroment.Print", "BUILDER_FILE", null, null, null, "j_evocode.menu.44_16x16_icon_print_default.png", "j_evocode.menu.44_16x16_icon_print_hover.png", 521));
            // No image keys at all. The command can still be listed, but Image is null and Preview
            // is false.
            builder.Add(new RibbonCommand("BUILDER_EXIT", "builder.ribbon.enviroment.Exit", "builder.ribbon.enviroment.Exit", "BUILDER_FILE", null, null, null, 522));

            // The run-group commands up to BUILDER_STEPOUT have toolbar and menu icons with a null
            // active slot.
            builder.Add(new RibbonCommand("BUILDER_RUN", "builder.ribbon.project.run", "builder.ribbon.project.run", "BUILDER_RUN", "j_evocode.icons.28_24x24_icon_start_default.png", "j_evocode.icons.28_24x24_icon_start_hover.png", null, "j_evocode.menu.28_16x16_icon_start_default.png", "j_evocode.menu.28_16x16_icon_start_hover.png", 530));
            builder.Add(new RibbonCommand("BUILDER_STOP", "builder.ribbon.project.stop", "builder.ribbon.project.stop", "BUILDER_RUN", "j_evocode.icons.29_24x24_icon_stop_default.png", "j_evocode.icons.29_24x24_icon_stop_hover.png", null, "j_evocode.menu.29_16x16_icon_stop_default.png", "j_evocode.menu.29_16x16_icon_stop_hover.png", 540));
            builder.Add(new RibbonCommand("BUILDER_COMPILE", "builder.ribbon.project.compile", "builder.ribbon.project.compile", "BUILDER_RUN", "j_evocode.icons.14_24x24_icon_compile_default.png", "j_evocode.icons.14_24x24_icon_compile_hover.png", null, "j_evocode.menu.14_16x16_icon_compile_default.png", "j_evocode.menu.14_16x16_icon_compile_hover.png", 550));
            builder.Add(new RibbonCommand("BUILDER_COMPILE_ALL", "builder.ribbon.project.compileALL", "builder.ribbon.project.compileALL", "BUILDER_RUN", "j_evocode.icons.32_24x24_icon_compileAll_default.png", "j_evocode.icons.32_24x24_icon_compileAll_hover.png", null, "j_evocode.menu.15_16x16_icon_compile_all_default.png", "j_evocode.menu.15_16x16_icon_compile_all_hover.png", 551));
            builder.Add(new RibbonCommand("BUILDER_TOGGLE_BREAKPOINT", "builder.ribbon.project.TOGGLE_BREAKPOINT", "builder.ribbon.project.TOGGLE_BREAKPOINT", "BUILDER_RUN", "j_evocode.icons.12_24x24_icon_breakpoint_default.png", "j_evocode.icons.12_24x24_icon_breakpoint_hover.png", null, "j_evocode.menu.12_16x16_icon_breakpoint_default.png", "j_evocode.menu.12_16x16_icon_breakpoint_hover.png", 552));
            builder.Add(new RibbonCommand("BUILDER_CLEAR_BREAKPOINT", "builder.ribbon.project.CLEAR_BREAKPOINT", "builder.ribbon.project.CLEAR_BREAKPOINT", "BUILDER_RUN", "j_evocode.icons.13_24x24_icon_remove_breakpoint_default.png", "j_evocode.icons.13_24x24_icon_remove_breakpoint_hover.png", null, "j_evocode.menu.13_16x16_icon_remove_breakpoint_default.png", "j_evocode.menu.13_16x16_icon_remove_breakpoint_hover.png", 553));
            builder.Add(new RibbonCommand("BUILDER_STEPINTO", "builder.ribbon.project.stepInto", "builder.ribbon.project.stepInto", "BUILDER_RUN", "j_evocode.icons.25_24x24_icon_step_into_default.png", "j_evocode.icons.25_24x24_icon_step_into_hover.png", null, "j_evocode.menu.25_16x16_icon_step_into_default.png", "j_evocode.menu.25_16x16_icon_step_into_hover.png", 560));
            builder.Add(new RibbonCommand("BUILDER_STEPOVER", "builder.ribbon.project.stepOver", "builder.ribbon.project.stepOver", "BUILDER_RUN", "j_evocode.icons.27_24x24_icon_step_over_default.png", "j_evocode.icons.27_24x24_icon_step_over_hover.png", null, "j_evocode.menu.27_16x16_icon_step_over_default.png", "j_evocode.menu.27_16x16_icon_step_over_hover.png", 570));
            builder.Add(new RibbonCommand("BUILDER_STEPOUT", "builder.ribbon.project.stepOut", "builder.ribbon.project.stepOut", "BUILDER_RUN", "j_evocode.icons.26_24x24_icon_step_out_default.png", "j_evocode.icons.26_24x24_icon_step_out_hover.png", null, "j_evocode.menu.26_16x16_icon_step_out_default.png", "j_evocode.menu.26_16x16_icon_step_out_hover.png", 580));

            // Many builder entries, including this block, carry sort index 440, so the index alone
            // does not order them.
            builder.Add(new RibbonCommand("BUILDER_EDITING_RELEASE", "builder.ribbon.Release", "builder.ribbon.Release", "Terminal", null, null, null, 440, null, false, ToolStripItemDisplayStyle.Text));
            builder.Add(new RibbonCommand("BUILDER_EDITING_DEBUG", "builder.ribbon.Debug", "builder.ribbon.Debug", "Terminal", null, null, null, 440, null, false, ToolStripItemDisplayStyle.Text));
            builder.Add(new RibbonCommand("BUILDER_BACKTESTING_QUICKBACKTESTING", "builder.ribbon.QuickBacktesting", "builder.ribbon.QuickBacktesting", "Terminal", null, null, null, 440, null, false, ToolStripItemDisplayStyle.Text));
            builder.Add(new RibbonCommand("BUILDER_BACKTESTING_VISUALIZEBACKTESTING", "builder.ribbon.VisualizeBacktesing", "builder.ribbon.VisualizeBacktesing", "Terminal", null, null, null, 440, null, false, ToolStripItemDisplayStyle.Text));
            builder.Add(new RibbonCommand("BUILDER_OPTIMIZATION_OPTIMIZATION", "builder.ribbon.Optimization", "builder.ribbon.Optimization", "Terminal", null, null, null, 440, null, false, ToolStripItemDisplayStyle.Text));
            builder.Add(new RibbonCommand("BUILDER_OPTIMIZATION_WALKFORWARD", "builder.ribbon.WalkForward", "builder.ribbon.WalkForward", "Terminal", null, null, null, 440, null, false, ToolStripItemDisplayStyle.Text));

            // These combobox entries reuse the text keys of BUILDER_EDITING_DEBUG,
            // BUILDER_BACKTESTING_QUICKBACKTESTING and BUILDER_OPTIMIZATION_OPTIMIZATION. Their
            // distinct ids keep them as separate dictionary entries.
            builder.Add(new RibbonCommand("BUILDER_EDITING_DEBUG_COMBOBOX", "builder.ribbon.Debug", "builder.ribbon.Debug", "Terminal", null, null, null, 440, null, false, ToolStripItemDisplayStyle.Text));
            builder.Add(new RibbonCommand("BUILDER_BACKTESTING_QUICKBACKTESTING_COMBOBOX", "builder.ribbon.QuickBacktesting", "builder.ribbon.QuickBacktesting", "Terminal", null, null, null, 440, null, false, ToolStripItemDisplayStyle.Text));
            builder.Add(new RibbonCommand("BUILDER_OPTIMIZATION_OPTIMIZATION_COMBOBOX", "builder.ribbon.Optimization", "builder.ribbon.Optimization", "Terminal", null, null, null, 440, null, false, ToolStripItemDisplayStyle.Text));

            // Nine arguments resolve to the overload that adds Param, so the command stores
            // "debug" in parameter. The next five entries store their own strings the same way. No
            // images are set, and alignment and style keep their defaults.
            builder.Add(new RibbonCommand("BUILDER_RUN_DEBUG", "builder.ribbon.run.RUN_DEBUG", "builder.ribbon.run.RUN_DEBUG", "BUILDER_RUN", null, null, null, 440, "debug"));
            builder.Add(new RibbonCommand("BUILDER_RUN_RELEASE", "builder.ribbon.run.RUN_RELEASE", "builder.ribbon.run.RUN_RELEASE", "BUILDER_RUN", null, null, null, 440, "release"));
            builder.Add(new RibbonCommand("BUILDER_RUN_WALKFORWARD", "builder.ribbon.run.RUN_WALKFORWARD", "builder.ribbon.run.RUN_WALKFORWARD", "BUILDER_RUN", null, null, null, 440, "walkforward"));
            builder.Add(new RibbonCommand("BUILDER_RUN_OPTIMIZATION", "builder.ribbon.run.RUN_OPTIMIZATION", "builder.ribbon.run.RUN_OPTIMIZATION", "BUILDER_RUN", null, null, null, 440, "optimization"));
            builder.Add(new RibbonCommand("BUILDER_RUN_QUICK_BACKTESTING", "builder.ribbon.run.RUN_QUICK_BACKTESTING", "builder.ribbon.run.RUN_QUICK_BACKTESTING", "BUILDER_RUN", null, null, null, 440, "backtesting"));
            builder.Add(new RibbonCommand("BUILDER_RUN_VISUALIZE_BACKTESTING", "builder.ribbon.run.RUN_VISUALIZE_BACKTESTING", "builder.ribbon.run.RUN_VISUALIZE_BACKTESTING", "BUILDER_RUN", null, null, null, 440, "visualize"));

            // An id with the "BUILDER_" prefix in the "Enviroment" group, with right alignment and
            // Image style but no image keys.
            builder.Add(new RibbonCommand("BUILDER_SHOW_TOOLBAR", "ribbon.enviroment.showToolbar", "ribbon.enviroment.showToolbar.descr", "Enviroment", null, null, null, 450, null, true, ToolStripItemDisplayStyle.Image));

            // Thirteen arguments with explicit null menu keys: toolbar default and hover only,
            // rightAligned false, Image style.
            builder.Add(new RibbonCommand("BUILDER_SHOW_MAIN_SCRIPT_PROPERTIES", "builder.ribbon.enviroment.scriptproperties", "builder.ribbon.enviroment.scriptproperties", "BUILDER_FILE", "j_evocode.icons.31_24x24_icon_properties_default.png", "j_evocode.icons.31_24x24_icon_properties_hover.png", null, null, null, 460, null, false, ToolStripItemDisplayStyle.Image));
            builder.Add(new RibbonCommand("BUILDER_SHOW_INPUT_PROPERTIES", "builder.ribbon.enviroment.inputproperties", "builder.ribbon.enviroment.inputproperties", "BUILDER_FILE", "j_evocode.icons.input_properties_default.png", "j_evocode.icons.input_properties_hover.png", null, null, null, 470, null, false, ToolStripItemDisplayStyle.Image));
            // The tooltip key is a separate ".Tooltip" key. The hover key doubles as the active
            // key for this and the next two mode buttons.
            builder.Add(new RibbonCommand("BUILDER_EDITING_MODE", "builder.ribbon.project.editingButton", "builder.ribbon.project.editingButton.Tooltip", "Enviroment", "j_evocode.icons.editing_default.png", "j_evocode.icons.editing_hover.png", "j_evocode.icons.editing_hover.png", null, null, 480, null, false, ToolStripItemDisplayStyle.ImageAndText));
            builder.Add(new RibbonCommand("BUILDER_BACKTESTING_MODE", "builder.ribbon.project.backtestingButton", "builder.ribbon.project.backtestingButton.Tooltip", "Enviroment", "j_evocode.icons.backtesting_default.png", "j_evocode.icons.backtesting_hover.png", "j_evocode.icons.backtesting_hover.png", null, null, 490, null, false, ToolStripItemDisplayStyle.ImageAndText));
            builder.Add(new RibbonCommand("BUILDER_OPTIMIZATION_MODE", "builder.ribbon.project.optimizatorButton", "builder.ribbon.project.optimizatorButton.Tooltip", "Enviroment", "j_evocode.icons.optimization_default.png", "j_evocode.icons.optimization_hover.png", "j_evocode.icons.optimization_hover.png", null, null, 500, null, false, ToolStripItemDisplayStyle.ImageAndText));

            // Freezes the list, so its entries cannot be added, removed or reordered later. The
            // commands themselves stay mutable through their setters.
            return builder.ToImmutable();
        }

        /// <summary>
        /// Indexes allCommands by id so that a command can be found by its string id.
        /// </summary>
        private static ImmutableDictionary<string, RibbonCommand> GetDictionary()
        {
            // A builder lets the loop add entries without creating a new immutable dictionary on
            // each step.
            ImmutableDictionary<string, RibbonCommand>.Builder builder = ImmutableDictionary.CreateBuilder<string, RibbonCommand>();

            // Walks the list in order, so when two commands share an id the later one wins.
            for (int i = 0; i < allCommands.Count; i++)
            {
                // The indexer assignment overwrites rather than throws on a repeated id. A
                // duplicate would stay in allCommands but be missing from the dictionary, and
                // InitControls, which walks only the dictionary, would never load its icons.
                builder[allCommands[i].id] = allCommands[i];
            }

            // The key comparer is the default one, so lookups are ordinal and case-sensitive.
            return builder.ToImmutable();
        }

        /// <summary>
        /// Loads or reloads the bitmaps of every command reachable through commandsById from the
        /// current theme. It runs once from the static constructor and again on each theme change.
        /// A command built elsewhere with new is not in the dictionary, so it never gets images
        /// from here.
        /// </summary>
        private static void InitControls()
        {
            // Read once per call, so all icons in one pass come from the same theme object even if
            // the theme changes mid-loop.
            com.TalnoNor.Trading.Theme theme = AppContext2.Instance.ThemeColors;

            // The dictionary's enumeration order is unspecified. Each command is handled
            // independently, so the order does not matter here.
            foreach (RibbonCommand item in commandsById.Values)
            {
                // A null key skips its slot, so that image keeps its previous value. Setting a key
                // to null therefore does not clear an image loaded earlier. All nine calls pass
                // the same false second argument to GetBitmap.
                if (item.DefaultImageKey != null) item.DefaultImage = theme.GetBitmap(item.DefaultImageKey, false);
                if (item.ActiveImageKey != null) item.ActiveImage = theme.GetBitmap(item.ActiveImageKey, false);
                if (item.HoverImageKey != null) item.HoverImage = theme.GetBitmap(item.HoverImageKey, false);
                if (item.MenuDefaultImageKey != null) item.MenuDefaultImage = theme.GetBitmap(item.MenuDefaultImageKey, false);
                if (item.MenuHoverImageKey != null) item.MenuHoverImage = theme.GetBitmap(item.MenuHoverImageKey, false);
                if (item.MenuCheckedDefaultImageKey != null) item.MenuCheckedDefaultImage = theme.GetBitmap(item.MenuCheckedDefaultImageKey, false);
                if (item.MenuCheckedHoverImageKey != null) item.MenuCheckedHoverImage = theme.GetBitmap(item.MenuCheckedHoverImageKey, false);
                // No constructor sets SecondaryImageKey or TertiaryImageKey, so these two images
                // load only if a key was set through its property before a later call, that is,
                // before the next theme change.
                if (item.SecondaryImageKey != null) item.SecondaryImage = theme.GetBitmap(item.SecondaryImageKey, false);
                if (item.TertiaryImageKey != null) item.TertiaryImage = theme.GetBitmap(item.TertiaryImageKey, false);
            }
        }

        /// <summary>
        /// Primary constructor; every other overload reaches it through chained this(...) calls. It
        /// stores keys only, and the images are loaded later by InitControls. Parameter, alignment
        /// and any non-default style are added by the overloads further down the chain.
        /// </summary>
        public RibbonCommand(string ID, string Text, string ToolTip, string Group,
            string defaultImageKey, string hoverImageKey, string activeImageKey,
            string menuDefaultImageKey, string menuHoverImageKey, string menuCheckedDefaultImageKey, string menuCheckedHoverImageKey,
            int SortIndex)
        {
            // Defaults for every command: enabled, visible and Image style. The style overloads
            // overwrite the style after this runs.
            enabled = true;
            visible = true;
            displayStyle = ToolStripItemDisplayStyle.Image;

            // Text and ToolTip are stored as given, without any lookup or validation.
            id = ID;
            text = Text;
            toolTip = ToolTip;
            group = Group;

            // Keys are stored as given, null included. A null key simply means that image slot is
            // never loaded.
            DefaultImageKey = defaultImageKey;
            HoverImageKey = hoverImageKey;
            ActiveImageKey = activeImageKey;

            MenuDefaultImageKey = menuDefaultImageKey;
            MenuHoverImageKey = menuHoverImageKey;
            MenuCheckedDefaultImageKey = menuCheckedDefaultImageKey;
            MenuCheckedHoverImageKey = menuCheckedHoverImageKey;
            // Stored as given. Nothing checks it for uniqueness or range.
            sortIndex = SortIndex;
        }

        /// <summary>
        /// Adds Param to the primary form. The arguments are forwarded by position, so the eighth
        /// argument reaches menuDefaultImageKey and the ninth menuHoverImageKey, whatever their
        /// parameter names say here.
        /// </summary>
        public RibbonCommand(string ID, string Text, string ToolTip, string Group,
            string defaultImage, string hoverImage, string activeImage,
            string menuHoverImage, string menuDefaultImage, string menuCheckedDefaultImage, string menuCheckedHoverImage,
            int SortIndex, string Param)
            : this(ID, Text, ToolTip, Group, defaultImage, hoverImage, activeImage, menuHoverImage, menuDefaultImage, menuCheckedDefaultImage, menuCheckedHoverImage, SortIndex)
        {
            // Set after the chained constructor returns. Overloads without Param leave parameter
            // at its field default.
            parameter = Param;
        }

        /// <summary>
        /// Full form: chains through the Param overload, then sets alignment and style. The call
        /// order is primary constructor, then parameter, then these two fields.
        /// </summary>
        public RibbonCommand(string ID, string Text, string ToolTip, string Group,
            string defaultImage, string hoverImage, string activeImage,
            string menuDefaultImage, string menuHoverImage, string menuCheckedDefaultImage, string menuCheckedHoverImage,
            int SortIndex, string Param, bool rightMode, ToolStripItemDisplayStyle textMode)
            : this(ID, Text, ToolTip, Group, defaultImage, hoverImage, activeImage, menuDefaultImage, menuHoverImage, menuCheckedDefaultImage, menuCheckedHoverImage, SortIndex, Param)
        {
            rightAligned = rightMode;
            // Replaces the Image style that the primary constructor set.
            displayStyle = textMode;
        }

        /// <summary>
        /// Toolbar plus menu icons, with both menu-checked keys passed as null. For example, the
        /// chart panel entry above passes five keys and 10 and ends here with a null checked
        /// default and hover.
        /// </summary>
        public RibbonCommand(string ID, string Text, string ToolTip, string Group,
            string defaultImage, string hoverImage, string activeImage,
            string menuDefaultImage, string menuHoverImage, int SortIndex)
            : this(ID, Text, ToolTip, Group, defaultImage, hoverImage, activeImage,
            menuDefaultImage, menuHoverImage, null, null,
            SortIndex)
        {
        }

        /// <summary>
        /// Same as the form above but with Param, passing null for both menu-checked keys.
        /// </summary>
        public RibbonCommand(string ID, string Text, string ToolTip, string Group,
            string defaultImage, string hoverImage, string activeImage,
            string menuDefaultImage, string menuHoverImage, int SortIndex, string Param)
            : this(ID, Text, ToolTip, Group, defaultImage, hoverImage, activeImage,
            menuDefaultImage, menuHoverImage, null, null,
            SortIndex, Param)
        {
        }

        /// <summary>
        /// Two menu keys plus Param, rightMode and style. It expands to the fifteen-argument form
        /// with null menu-checked keys.
        /// </summary>
        public RibbonCommand(string ID, string Text, string ToolTip, string Group,
            string defaultImage, string hoverImage, string activeImage,
            string menuDefaultImage, string menuHoverImage, int SortIndex, string Param, bool rightMode, ToolStripItemDisplayStyle textMode)
            : this(ID, Text, ToolTip, Group, defaultImage, hoverImage, activeImage,
            menuDefaultImage, menuHoverImage, null, null,
            SortIndex, Param, rightMode, textMode)
        {
        }

        /// <summary>
        /// Toolbar keys only: null menu keys are passed on to the ten-argument form, which in turn
        /// nulls the menu-checked keys.
        /// </summary>
        public RibbonCommand(string ID, string Text, string ToolTip, string Group,
            string defaultImageKey, string hoverImageKey, string activeImageKey,
            int SortIndex)
            : this(ID, Text, ToolTip, Group, defaultImageKey, hoverImageKey, activeImageKey, null, null, SortIndex)
        {
        }

        /// <summary>
        /// Toolbar keys and Param. The menu slots become null through the Param-taking ten-argument
        /// form.
        /// </summary>
        public RibbonCommand(string ID, string Text, string ToolTip, string Group,
            string defaultImageKey, string hoverImageKey, string activeImageKey,
            int SortIndex, string Param)
            : this(ID, Text, ToolTip, Group, defaultImageKey, hoverImageKey, activeImageKey, null, null, SortIndex, Param)
        {
        }

        /// <summary>
        /// Toolbar keys, Param, rightMode and style. It forwards with null menu keys to the
        /// thirteen-argument form.
        /// </summary>
        public RibbonCommand(string ID, string Text, string ToolTip, string Group,
            string defaultImageKey, string hoverImageKey, string activeImageKey,
            int SortIndex, string Param, bool rightMode, ToolStripItemDisplayStyle textMode)
            : this(ID, Text, ToolTip, Group, defaultImageKey, hoverImageKey, activeImageKey, null, null, SortIndex, Param, rightMode, textMode)
        {
        }

        /// <summary>
        /// Starts true for every command. Changing it only updates the field.
        /// </summary>
        public bool Enabled { get { return enabled; } set { enabled = value; } }
        /// <summary>
        /// The only way to set this key, since no constructor takes it. InitControls loads it on
        /// its next run.
        /// </summary>
        public string SecondaryImageKey { get { return secondaryImageKeyValue; } set { secondaryImageKeyValue = value; } }
        public string TertiaryImageKey { get { return tertiaryImageKeyValue; } set { tertiaryImageKeyValue = value; } }
        /// <summary>
        /// Filled by InitControls when SecondaryImageKey is set. It is null until then.
        /// </summary>
        public Image SecondaryImage { get { return secondaryImageValue; } set { secondaryImageValue = value; } }
        public Image TertiaryImage { get { return tertiaryImageValue; } set { tertiaryImageValue = value; } }
        /// <summary>
        /// Shares its backing field with Image, so a write through either property changes both.
        /// </summary>
        public Image DefaultImage { get { return defaultImage; } set { defaultImage = value; } }
        public Image HoverImage { get { return hoverImage; } set { hoverImage = value; } }
        /// <summary>The command's icon and its highlighted icon under the toolbar editor's names (its tree shows a command with them).</summary>
        public Image Image { get { return defaultImage; } set { defaultImage = value; } }
        /// <summary>
        /// Reads and writes the same field as HoverImage.
        /// </summary>
        public Image SelectedImage { get { return hoverImage; } set { hoverImage = value; } }
        /// <summary>The command has a picture to show beside its name in the toolbar editor (its icon is loaded).</summary>
        public bool Preview { get { return Image != null; } }
        /// <summary>
        /// Loaded from the third key passed to the constructors, such as a "_click" bitmap.
        /// </summary>
        public Image ActiveImage { get { return activeImage; } set { activeImage = value; } }
        public Image MenuDefaultImage { get { return menuDefaultImage; } set { menuDefaultImage = value; } }
        public Image MenuHoverImage { get { return menuHoverImage; } set { menuHoverImage = value; } }
        public Image MenuCheckedDefaultImage { get { return menuCheckedDefaultImage; } set { menuCheckedDefaultImage = value; } }
        public Image MenuCheckedHoverImage { get { return menuCheckedHoverImage; } set { menuCheckedHoverImage = value; } }
        /// <summary>
        /// Changing a key does not reload its image. The new bitmap appears only after the next
        /// InitControls run, and only for commands in commandsById.
        /// </summary>
        public string DefaultImageKey { get { return defaultImageKey; } set { defaultImageKey = value; } }
        public string HoverImageKey { get { return hoverImageKey; } set { hoverImageKey = value; } }
        public string ActiveImageKey { get { return activeImageKey; } set { activeImageKey = value; } }
        public string MenuDefaultImageKey { get { return menuDefaultImageKey; } set { menuDefaultImageKey = value; } }
        public string MenuHoverImageKey { get { return menuHoverImageKey; } set { menuHoverImageKey = value; } }
        public string MenuCheckedDefaultImageKey { get { return menuCheckedDefaultImageKey; } set { menuCheckedDefaultImageKey = value; } }
        public string MenuCheckedHoverImageKey { get { return menuCheckedHoverImageKey; } set { menuCheckedHoverImageKey = value; } }

        /// <summary>
        /// True when the id begins with "PANELS_", whatever the group. For example,
        /// "PANELS_RSS_PANEL" gives true, while "TOOLS_SCRIPTSERVER" and "ACCOUNT_TRANSFER" give
        /// false.
        /// </summary>
        public bool IsPanel
        {
            // The comparison is case-sensitive, so a lowercase "panels_" prefix would give false.
            // A null id would throw.
            get { return id.StartsWith("PANELS_"); }
        }

        /// <summary>
        /// Gives the command's display text, with a fallback for entries whose text is missing.
        /// </summary>
        public override string ToString()
        {
            // For null or empty text it returns object's default, the type's full name. Every
            // built-in entry passes non-empty text, so they all return their text key or phrase.
            if (string.IsNullOrEmpty(text)) return base.ToString();
            return text;
        }
    }
}
