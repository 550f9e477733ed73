/*
 * Builds one fixed catalog of ribbon, toolbar and menu entries for the whole process, and keeps
 * each entry's bitmaps in step with the current theme. The static constructor first adds each
 * entry to Items2 in declaration order. It then indexes the entries by id into ItemsById, loads
 * their images, and subscribes LoadImages to theme changes. That order matters, because LoadImages
 * reads the dictionary. Entries hold only text strings and image key names, and LoadImages turns
 * each non-null key into an Image from the active palette. Every constructor overload chains down
 * to the twelve-parameter one; the longer overloads then add Param, rightMode and display style on
 * top of its defaults.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using com.TalnoNor.Trading;

namespace AccountLookup
{
    public partial class RibbonItem : Localization.IRibbonEntry, Localization.IImageItem, Localization.IToolbarItem
    {
        /// <summary>
        /// Runs once, before RibbonItem is first used, so Items2, ItemsById and the images exist
        /// before any caller reads them. If anything here throws, such as a bitmap lookup or the
        /// theme manager call, the runtime raises TypeInitializationException and the type stays
        /// unusable for the rest of the process.
        /// </summary>
        static RibbonItem()
        {
            // Items2 keeps declaration order. SortIndex values repeat within a group (four
            // Enviroment entries use 80 and four use 90), so SortIndex alone does not give each
            // entry a distinct position.
            Items2 = new List<RibbonItem>() { };
            // Eight arguments select the overload with three toolbar keys and a sort index. Here
            // all three keys are null, and the chain nulls the menu and checked-menu keys too, so
            // LoadImages loads nothing for this entry. Display style stays Image because this
            // chain never reaches the style-setting overload.
            Items2.Add(new RibbonItem("WORKSPACE_RENAME", "workspace.Rename", "workspace.Rename", "Enviroment", null, null, null, 80));
            Items2.Add(new RibbonItem("WORKSPACE_LOCK", "workspace.menu.Lock", "workspace.menu.Lock", "Enviroment", null, null, null, 80));

            Items2.Add(new RibbonItem("WORKSPACE_DETACH", "workspace.menu.Detach", "workspace.menu.Detach", "Enviroment", null, null, null, 80));
            Items2.Add(new RibbonItem("WORKSPACE_CLEAR", "workspace.Clear", "workspace.Clear", "Enviroment", null, null, null, 90));
            Items2.Add(new RibbonItem("WORKSPACE_CLOSEALL", "workspace.menu.CloseAllButThis", "workspace.menu.CloseAllButThis", "Enviroment", null, null, null, 80));
            Items2.Add(new RibbonItem("WORKSPACE_CLOSE", "workspace.Close", "workspace.Close", "Enviroment", null, null, null, 90));
            Items2.Add(new RibbonItem("WORKSPACE_CLONE", "workspace.menu.Clone", "workspace.menu.Clone", "Enviroment", null, null, null, 90));
            Items2.Add(new RibbonItem("ENVIROMENT_WORKSPACE_RESET_TO_DEFAULT", "workspace.ResetToDefault", "workspace.ResetToDefault", "Enviroment", null, null, null, 90));
            // Thirteen arguments with a bool in twelfth place resolve to the overload taking two
            // menu keys plus Param, rightMode and style. Here the pressed-state and both menu keys
            // are null, rightMode is true and the style ends as ImageAndText. The tooltip uses the
            // separate .descr key rather than the text key.
            Items2.Add(new RibbonItem("ENVIROMENT_SETTINGS", "ribbon.enviroment.settings", "ribbon.enviroment.settings.descr", "Enviroment", "b_toolbar.icons.17_24x24_icon_settings_default.png", "b_toolbar.icons.17_24x24_icon_settings_hover.png", null, null, null, 120, null, true, ToolStripItemDisplayStyle.ImageAndText));
            // Eleven arguments ending in a bool and a style resolve to the short overload with
            // toolbar keys, Param, rightMode and style. All image keys are null, so this toggle
            // gets no bitmaps and keeps the explicit Image style.
            Items2.Add(new RibbonItem("ENVIROMENT_SHOW_WORKSPACE_BAR", "ribbon.enviroment.showWorkspace", "ribbon.enviroment.showWorkspace.descr", "Enviroment", null, null, null, 100, null, true, ToolStripItemDisplayStyle.Image));
            Items2.Add(new RibbonItem("ENVIROMENT_SHOW_STATUSBAR", "ribbon.enviroment.showStatusbar", "ribbon.enviroment.showStatusbar.descr", "Enviroment", null, null, null, 100, null, true, ToolStripItemDisplayStyle.Image));
            // This run of Enviroment entries, from settings down to help, passes rightMode true.
            // Outside this run, only the builder toolbar toggle near the end of the table does.
            // Lock is the only one of them with a pressed-state key, so it is the only one that
            // gets an ActiveImage.
            Items2.Add(new RibbonItem("ENVIROMENT_LOCKTRADING", "ribbon.enviroment.lockTrading", "ribbon.enviroment.lockTrading", "Enviroment", "b_toolbar.icons.71_24x24_icon_lock_default.png", "b_toolbar.icons.71_24x24_icon_lock_hover.png", "b_toolbar.icons.71_24x24_icon_lock_click.png", 200, null, true, ToolStripItemDisplayStyle.Image));
            // Login and logout share SortIndex 400, so their relative order has to come from
            // something other than SortIndex.
            Items2.Add(new RibbonItem("ENVIROMENT_LOGIN", "ribbon.enviroment.login", "ribbon.enviroment.login", "Enviroment", "b_toolbar.icons.92_24x24_login_default.png", "b_toolbar.icons.92_24x24_login_hover.png", null, 400, null, true, ToolStripItemDisplayStyle.ImageAndText));
            Items2.Add(new RibbonItem("ENVIROMENT_LOGOUT", "ribbon.enviroment.logout", "ribbon.enviroment.logout", "Enviroment", "b_toolbar.icons.logout_default_large.png", "b_toolbar.icons.logout_hover_large.png", null, 400, null, true, ToolStripItemDisplayStyle.ImageAndText));
            Items2.Add(new RibbonItem("ENVIROMENT_HELP", "ribbon.enviroment.help", "ribbon.enviroment.help", "Enviroment", "b_toolbar.icons.94_24x24_help_default.png", "b_toolbar.icons.94_24x24_help_hover.png", null, 500, null, true, ToolStripItemDisplayStyle.ImageAndText));

            // Nine strings and an int resolve to the ten-parameter overload, which passes null for
            // both checked-menu keys. With all five remaining keys present, LoadImages fills
            // DefaultImage, HoverImage, ActiveImage, MenuDefaultImage and MenuHoverImage for this
            // entry.
            Items2.Add(new RibbonItem("PANELS_NAME_TERCERACHART_PANEL", "panel.advancedChart", "panel.advancedChart", "Terminal", "b_toolbar.icons.01_24x24_icon_chart_default.png", "b_toolbar.icons.01_24x24_icon_chart_hover.png", "b_toolbar.icons.01_24x24_icon_chart_click.png", "b_toolbar.menu.01_16x16_icon_chart_default.png", "b_toolbar.menu.01_16x16_icon_chart_hover.png", 10));
            Items2.Add(new RibbonItem("PANELS_NAME_ADVANCED_ORDER_ENTRY_PANEL", "panel.neworder", "panel.neworder", "Terminal", "b_toolbar.icons.42_24x24_icon_order_entry_default.png", "b_toolbar.icons.42_24x24_icon_order_entry_hover.png", "b_toolbar.icons.42_24x24_icon_order_entry_click.png", "b_toolbar.menu.42_16x16_icon_order_entry_default.png", "b_toolbar.menu.42_16x16_icon_order_entry_hover.png", 20));
            Items2.Add(new RibbonItem("PANELS_INFORMERPANEL", "panel.watchlist", "panel.watchlist", "Terminal", "b_toolbar.icons.02_24x24_icon_watchlist_default.png", "b_toolbar.icons.02_24x24_icon_watchlist_hover.png", "b_toolbar.icons.02_24x24_icon_watchlist_click.png", "b_toolbar.menu.02_16x16_icon_watchlist_default.png", "b_toolbar.menu.02_16x16_icon_watchlist_hover.png", 30));
            Items2.Add(new RibbonItem("PANELS_INSTRUMENTDETAILSPANEL", "panel.instrumentsInfo", "panel.instrumentsInfo", "Terminal", "b_toolbar.icons.45_24x24_icon_instrument_info_default.png", "b_toolbar.icons.45_24x24_icon_instrument_info_hover.png", "b_toolbar.icons.45_24x24_icon_instrument_info_click.png", "b_toolbar.menu.45_16x16_icon_instrument_info_default.png", "b_toolbar.menu.45_16x16_icon_instrument_info_hover.png", 50));
            Items2.Add(new RibbonItem("PANELS_LEVEL2PANEL", "panel.level2", "panel.level2", "Terminal", "b_toolbar.icons.03_24x24_icon_marketdepth_default.png", "b_toolbar.icons.03_24x24_icon_marketdepth_hover.png", "b_toolbar.icons.03_24x24_icon_marketdepth_click.png", "b_toolbar.menu.03_16x16_icon_marketdepth_default.png", "b_toolbar.menu.03_16x16_icon_marketdepth_hover.png", 60));
            Items2.Add(new RibbonItem("PANELS_BALANCEPANEL", "panel.balance", "panel.balance", "Terminal", "b_toolbar.icons.39_24x24_icon_balance_panel_default.png", "b_toolbar.icons.39_24x24_icon_balance_panel_hover.png", "b_toolbar.icons.39_24x24_icon_balance_panel_click.png", "b_toolbar.menu.39_16x16_icon_balance_panel_default.png", "b_toolbar.menu.39_16x16_icon_balance_panel_hover.png", 70));
            Items2.Add(new RibbonItem("PANELS_EXPOSITIONPANEL", "panel.exposition", "panel.exposition", "Terminal", "b_toolbar.icons.40_24x24_icon_exposure_panel_default.png", "b_toolbar.icons.40_24x24_icon_exposure_panel_hover.png", "b_toolbar.icons.40_24x24_icon_exposure_panel_click.png", "b_toolbar.menu.40_16x16_icon_exposure_panel_default.png", "b_toolbar.menu.40_16x16_icon_exposure_panel_hover.png", 80));
            Items2.Add(new RibbonItem("PANELS_POSITIONSPANEL", "panel.positions", "panel.positions", "Terminal", "b_toolbar.icons.07_24x24_icon_positions_default.png", "b_toolbar.icons.07_24x24_icon_positions_hover.png", "b_toolbar.icons.07_24x24_icon_positions_click.png", "b_toolbar.menu.07_16x16_icon_positions_default.png", "b_toolbar.menu.07_16x16_icon_positions_hover.png", 90));
            Items2.Add(new RibbonItem("PANELS_ORDERSPANEL", "panel.orders", "panel.orders", "Terminal", "b_toolbar.icons.08_24x24_icon_orders_default.png", "b_toolbar.icons.08_24x24_icon_orders_hover.png", "b_toolbar.icons.08_24x24_icon_orders_click.png", "b_toolbar.menu.08_16x16_icon_orders_default.png", "b_toolbar.menu.08_16x16_icon_orders_hover.png", 100));
            // Options and option-strategy pass only three toolbar keys and a sort index, so their
            // menu keys stay null and LoadImages leaves their menu images unset.
            Items2.Add(new RibbonItem("PANELS_OPTIONSPANEL", "panel.options", "panel.options", "Terminal", "b_toolbar.icons.05_24x24_icon_optionchain_default.png", "b_toolbar.icons.05_24x24_icon_optionchain_hover.png", "b_toolbar.icons.05_24x24_icon_optionchain_click.png", 110));
            Items2.Add(new RibbonItem("PANELS_OPTION_STRATEGY_PANEL", "panel.optionsStrategy", "panel.optionsStrategy", "Terminal", "b_toolbar.icons.41_24x24_icon_option_strategy_default.png", "b_toolbar.icons.41_24x24_icon_option_strategy_hover.png", "b_toolbar.icons.41_24x24_icon_option_strategy_click.png", 120));

            Items2.Add(new RibbonItem("PANELS_OPTIONTRADERPANEL", "panel.OptionTrader", "panel.OptionTrader", "Terminal", "b_toolbar.icons.74_24x24_icon_OptionMaster_default.png", "b_toolbar.icons.74_24x24_icon_OptionMaster_hover.png", "b_toolbar.icons.74_24x24_icon_OptionMaster_clik.png", "b_toolbar.menu.74_16x16_icon_optionMaster_default.png", "b_toolbar.menu.74_16x16_icon_optionMaster_hover.png", 125));

            Items2.Add(new RibbonItem("PANELS_BLOTTERPANEL", "panel.blotter", "panel.blotter", "Terminal", "b_toolbar.icons.47_24x24_icon_blotter_default.png", "b_toolbar.icons.47_24x24_icon_blotter_hover.png", "b_toolbar.icons.47_24x24_icon_blotter_click.png", "b_toolbar.menu.47_16x16_icon_blotter_default.png", "b_toolbar.menu.47_16x16_icon_blotter_hover.png", 130));
            Items2.Add(new RibbonItem("PANELS_BASKETPANEL", "panel.basket", "panel.basket", "Terminal", "b_toolbar.icons.46_24x24_icon_basket_panel_default.png", "b_toolbar.icons.46_24x24_icon_basket_panel_hover.png", "b_toolbar.icons.46_24x24_icon_basket_panel_click.png", "b_toolbar.menu.46_16x16_icon_basket_panel_default.png", "b_toolbar.menu.46_16x16_icon_basket_panel_hover.png", 140));
            Items2.Add(new RibbonItem("PANELS_NEW_MATRIXPANEL", "panel.newMatrix", "panel.newMatrix", "Terminal", "b_toolbar.icons.38_24x24_icon_matrix_panel_default.png", "b_toolbar.icons.38_24x24_icon_matrix_panel_hover.png", "b_toolbar.icons.38_24x24_icon_matrix_panel_click.png", "b_toolbar.menu.38_16x16_icon_matrix_panel_default.png", "b_toolbar.menu.38_16x16_icon_matrix_panel_hover.png", 150));
            // Reuses the matrix entry's three toolbar keys and differs only in its menu keys, so
            // both entries show the same toolbar bitmaps.
            Items2.Add(new RibbonItem("PANELS_LADDER_VIEW", "panel.LadderViewPanel", "panel.LadderViewPanel", "Terminal", "b_toolbar.icons.38_24x24_icon_matrix_panel_default.png", "b_toolbar.icons.38_24x24_icon_matrix_panel_hover.png", "b_toolbar.icons.38_24x24_icon_matrix_panel_click.png", "b_toolbar.menu.icon_superdom_panel_default.png", "b_toolbar.menu.icon_superdom_panel_hover.png", 155));
            Items2.Add(new RibbonItem("PANELS_NAME_ORDERHISTORY_PANEL", "panel.orderHistory", "panel.orderHistory", "Terminal", "b_toolbar.icons.09_24x24_icon_orderbook_default.png", "b_toolbar.icons.09_24x24_icon_orderbook_hover.png", "b_toolbar.icons.09_24x24_icon_orderbook_click.png", "b_toolbar.menu.09_16x16_icon_orderbook_default.png", "b_toolbar.menu.09_16x16_icon_orderbook_hover.png", 160));
            Items2.Add(new RibbonItem("PANELS_EVENTSPANEL", "panel.log", "panel.log", "Terminal", "b_toolbar.icons.13_24x24_icon_eventlog_default.png", "b_toolbar.icons.13_24x24_icon_eventlog_hover.png", "b_toolbar.icons.13_24x24_icon_eventlog_click.png", "b_toolbar.menu.13_16x16_icon_eventlog_default.png", "b_toolbar.menu.13_16x16_icon_eventlog_hover.png", 170));
            Items2.Add(new RibbonItem("PANELS_NEWTRADESPANEL", "panel.trades", "panel.trades", "Terminal", "b_toolbar.icons.59_24x24_icon_trades_default.png", "b_toolbar.icons.59_24x24_icon_trades_hover.png", "b_toolbar.icons.59_24x24_icon_trades_click.png", "b_toolbar.menu.59_16x16_icon_trades_default.png", "b_toolbar.menu.59_16x16_icon_trades_hover.png", 190));
            Items2.Add(new RibbonItem("PANELS_TRADESPANEL", "panel.timeSales.MenuName", "panel.timeSales", "Terminal", "b_toolbar.icons.04_24x24_icon_timensales_default.png", "b_toolbar.icons.04_24x24_icon_timensales_hover.png", "b_toolbar.icons.04_24x24_icon_timensales_click.png", "b_toolbar.menu.04_16x16_icon_timensales_default.png", "b_toolbar.menu.04_16x16_icon_timensales_hover.png", 200));
            // The pressed-state key repeats the hover key, so ActiveImage and HoverImage are
            // loaded from the same resource name.
            Items2.Add(new RibbonItem("PANELS_ASSETS_PANEL", "ribbon.assets", "ribbon.assets", "Terminal", "b_toolbar.icons.85_24x24_assets_default.png", "b_toolbar.icons.85_24x24_assets_hover.png", "b_toolbar.icons.85_24x24_assets_hover.png", "b_toolbar.menu.85_16x16_assets.png", "b_toolbar.menu.85_16x16_assets_hover.png", 230));


            // These Terminal entries come after higher Terminal indices in the list but carry
            // lower SortIndex values (50, 120, 121, 125). List order and SortIndex order therefore
            // disagree within the group, and 50 also collides with the instrument-details entry.
            Items2.Add(new RibbonItem("PANELS_GRIDPANEL", "ribbon.tools.grid", "ribbon.tools.grid", "Terminal", "b_toolbar.icons.68_24x24_icon_grid_default.png", "b_toolbar.icons.68_24x24_icon_grid_hover.png", "b_toolbar.icons.68_24x24_icon_grid_click.png", "b_toolbar.menu.68_16x16_icon_grid_default.png", "b_toolbar.menu.68_16x16_icon_grid_hover.png", 50));
            Items2.Add(new RibbonItem("PANELS_SCALPERPANEL", "panel.scalper", "panel.scalper", "Terminal", "b_toolbar.icons.72_24x24_icon_Scalper_default.png", "b_toolbar.icons.72_24x24_icon_Scalper_hover.png", "b_toolbar.icons.72_24x24_icon_Scalper_clik.png", "b_toolbar.menu.72_16x16_icon_Scalper_default.png", "b_toolbar.menu.72_16x16_icon_Scalper_hover.png", 120));
            // The id starts with PANELS_, so IsPanel is true, yet the group is Tools. IsPanel
            // looks only at the id prefix, never at Group.
            Items2.Add(new RibbonItem("PANELS_NAME_AGGRESSOR_BALANCE_PANEL_NEW", "panel.aggressorBalancePanel", "panel.aggressorBalancePanel", "Tools", "b_toolbar.icons.87_24x24_icon_aggressor_balance_default.png", "b_toolbar.icons.87_24x24_icon_aggressor_balance_hover.png", "b_toolbar.icons.87_24x24_icon_aggressor_balance_click.png", "b_toolbar.menu.87_16x16_icon_aggresser_balance_defaul.png", "b_toolbar.menu.87_16x16_icon_aggresser_balance_hover.png", 90));
            // The pressed-state key equals the default key, so ActiveImage is the same resource as
            // DefaultImage.
            Items2.Add(new RibbonItem("PANELS_NAME_FORWARD_CURVE_PANEL", "panel.forwardCurve", "panel.forwardCurve", "Terminal", "b_toolbar.icons.89_24x24_forward_curve_default.png", "b_toolbar.icons.89_24x24_forward_curve_hover.png", "b_toolbar.icons.89_24x24_forward_curve_default.png", "b_toolbar.menu.89_16x16_fc_default.png", "b_toolbar.menu.89_16x16_fc_hover.png", 121));
            Items2.Add(new RibbonItem("PANELS_NAME_VOLUME_AT_PRICE_PANEL", "panel.VolumeAtPrice", "panel.VolumeAtPrice", "Terminal", "b_toolbar.icons.24x24_icon_volumeAtPrice_default.png", "b_toolbar.icons.24x24_icon_volumeAtPrice_hover.png", "b_toolbar.icons.24x24_icon_volumeAtPrice_click.png", "b_toolbar.menu.24x24_icon_volumeAtPrice_default.png", "b_toolbar.menu.24x24_icon_volumeAtPrice_hover.png", 125));


            // The Account group starts here. Its first seven entries carry both toolbar and menu
            // keys; the three after them carry menu keys only.
            Items2.Add(new RibbonItem("PANELS_ASSET_BALANCES_PANEL", "panel.assetBalances", "panel.assetBalances", "Account", "b_toolbar.icons.36_24x24_icon_account_groups_default.png", "b_toolbar.icons.36_24x24_icon_account_groups_hover.png", "b_toolbar.icons.36_24x24_icon_account_groups_click.png", "b_toolbar.menu.36_16x16_icon_account_groups_default.png", "b_toolbar.menu.36_16x16_icon_account_groups_hover.png", 11));
            Items2.Add(new RibbonItem("ACCOUNT_WITHDRAWAL", "ribbon.tools.withdrawal", "ribbon.tools.withdrawal", "Account", "b_toolbar.icons.31_24x24_icon_withdrawal_default.png", "b_toolbar.icons.31_24x24_icon_withdrawal_hover.png", "b_toolbar.icons.31_24x24_icon_withdrawal_click.png", "b_toolbar.menu.31_16x16_icon_withdrawal_default.png", "b_toolbar.menu.31_16x16_icon_withdrawal_hover.png", 30));
            Items2.Add(new RibbonItem("ACCOUNT_TRANSFER", "ribbon.tools.transfer", "ribbon.tools.transfer", "Account", "b_toolbar.icons.62_24x24_icon_transfer_default.png", "b_toolbar.icons.62_24x24_icon_transfer_hover.png", "b_toolbar.icons.62_24x24_icon_transfer_click.png", "b_toolbar.menu.62_24x24_icon_transfer_default.png", "b_toolbar.menu.62_24x24_icon_transfer_hover.png", 40));
            Items2.Add(new RibbonItem("PANELS_NEWREPORTSPANEL", "ribbon.tools.reports", "ribbon.tools.reports", "Account", "b_toolbar.icons.12_24x24_icon_reports_default.png", "b_toolbar.icons.12_24x24_icon_reports_hover.png", "b_toolbar.icons.12_24x24_icon_reports_click.png", "b_toolbar.menu.12_16x16_icon_reports_default.png", "b_toolbar.menu.12_16x16_icon_reports_hover.png", 50));
            Items2.Add(new RibbonItem("PANELS_NAMEACCOUNTOPERATIONPANEL", "ribbon.tools.AccOperRequest", "ribbon.tools.AccOperRequest", "Account", "b_toolbar.icons.75_24x24_icon_TransactionRequest_default.png", "b_toolbar.icons.75_24x24_icon_TransactionRequest_hover.png", "b_toolbar.icons.75_24x24_icon_TransactionRequest_clik.png", "b_toolbar.menu.75_16x16_icon_transaction_request_default.png", "b_toolbar.menu.75_16x16_icon_transaction_request_hover.png", 110));
            // The old and new trade-performance entries share every image key and SortIndex 21.
            // Only the id and the text and tooltip keys tell them apart.
            Items2.Add(new RibbonItem("PANELS_TRADEPERFORMANCEPANEL", "panel.TradePerformance", "panel.TradePerformance", "Account", "b_toolbar.icons.69_24x24_icon_account_performance_default.png", "b_toolbar.icons.69_24x24_icon_account_performance_hover.png", "b_toolbar.icons.69_24x24_icon_account_performance_click.png", "b_toolbar.menu.69_16x16_icon_account_performance_default.png", "b_toolbar.menu.69_16x16_icon_account_performance_hover.png", 21));
            Items2.Add(new RibbonItem("PANELS_NEW_TRADEPERFORMANCEPANEL", "panel.NewTradePerformance", "panel.NewTradePerformance", "Account", "b_toolbar.icons.69_24x24_icon_account_performance_default.png", "b_toolbar.icons.69_24x24_icon_account_performance_hover.png", "b_toolbar.icons.69_24x24_icon_account_performance_click.png", "b_toolbar.menu.69_16x16_icon_account_performance_default.png", "b_toolbar.menu.69_16x16_icon_account_performance_hover.png", 21));
            // Toolbar keys are null and only the two menu keys are given, so this entry gets menu
            // bitmaps while DefaultImage, HoverImage and ActiveImage stay unset.
            Items2.Add(new RibbonItem("PANELS_NAME_OMNIBUS_ACCOUNT_MANAGEMENT_PANEL", "panel.OmnubusAccountManagementPanel", "panel.OmnubusAccountManagementPanel", "Account", null, null, null, "b_toolbar.menu.omnibus_accounts_management_default.png", "b_toolbar.menu.omnibus_accounts_management_hover.png", 22));
            // Group does not follow the id prefix: this ENVIROMENT_ id is filed under Account,
            // with menu images only and SortIndex 15.
            Items2.Add(new RibbonItem("ENVIROMENT_TRADING_PASSWORD", "ribbon.enviroment.changeTradingPassword", "ribbon.enviroment.changeTradingPassword", "Account", null, null, null, "b_toolbar.menu.82_16x16_icon_change_trading_password_default.png", "b_toolbar.menu.82_16x16_icon_change_trading_password_hover.png", 15));
            Items2.Add(new RibbonItem("ENVIROMENT_PASSWORD", "ribbon.enviroment.changePassword", "ribbon.enviroment.changePassword", "Account", null, null, null, "b_toolbar.menu.82_16x16_icon_change_password_default.png", "b_toolbar.menu.82_16x16_icon_change_password_hover.png", 20));



            // The Tools group starts here. It mixes PANELS_, TOOLS_ and other ids, and SortIndex
            // values 60 and 80 each appear twice below.
            Items2.Add(new RibbonItem("TOOLS_EVOCODE", "EvoCode", "EvoCode", "Tools", "b_toolbar.icons.65_24x24_icon_evocode_default.png", "b_toolbar.icons.65_24x24_icon_evocode_hover.png", "b_toolbar.icons.65_24x24_icon_evocode_click.png", "b_toolbar.menu.65_16x16_icon_evocode_default.png", "b_toolbar.menu.65_16x16_icon_evocode_hover.png", 10));
            Items2.Add(new RibbonItem("PANELS_AUTOTRADINGPANEL", "ribbon.technicalAnalysis.tradingSystemList", "ribbon.technicalAnalysis.tradingSystemList", "Tools", "b_toolbar.icons.60_24x24_icon_trading_system_list_default.png", "b_toolbar.icons.60_24x24_icon_trading_system_list_hover.png", "b_toolbar.icons.60_24x24_icon_trading_system_list_click.png", "b_toolbar.menu.60_16x16_icon_trading_system_list_default.png", "b_toolbar.menu.60_16x16_icon_trading_system_list_hover.png", 20));
            // The pressed-state key is null while the other four keys are set, so LoadImages loads
            // every image for this entry except ActiveImage.
            Items2.Add(new RibbonItem("TOOLS_FUTURES_FAIR_VALUE", "ribbon.tools.futuresFairValue", "ribbon.tools.futuresFairValue", "Tools", "b_toolbar.icons.86_24x24_icon_fair_value_default.png", "b_toolbar.icons.86_24x24_icon_fair_value_hover.png", null, "b_toolbar.menu.86_16x16_icon_fair_value_default.png", "b_toolbar.menu.86_16x16_icon_fair_value_hover.png", 25));
            Items2.Add(new RibbonItem("PANELS_PORTFOLIOINSTRUMENTPANEL", "ribbon.tools.instrumentPortfolio", "ribbon.tools.instrumentPortfolio", "Tools", "b_toolbar.icons.32_24x24_icon_instruments_portfolio_default.png", "b_toolbar.icons.32_24x24_icon_instruments_portfolio_hover.png", "b_toolbar.icons.32_24x24_icon_instruments_portfolio_click.png", "b_toolbar.menu.32_16x16_icon_instruments_portfolio_default.png", "b_toolbar.menu.32_16x16_icon_instruments_portfolio_hover.png", 40));
            Items2.Add(new RibbonItem("PANELS_TRADING_IDEAS_PANEL_V2", "ribbon.tradingIdeasV2", "ribbon.tradingIdeasV2", "Tools", "b_toolbar.icons.90_24x24_ideas_default.png", "b_toolbar.icons.90_24x24_ideas_hover.png", "b_toolbar.icons.90_24x24_ideas_hover.png", "b_toolbar.menu.90_16x16_ideas_default.png", "b_toolbar.menu.90_16x16_ideas_hover.png", 50));
            Items2.Add(new RibbonItem("PANELS_NEWS_BLOTTER_PANEL", "ribbon.news", "ribbon.news", "Tools", "b_toolbar.icons.14_24x24_icon_news_default.png", "b_toolbar.icons.14_24x24_icon_news_hover.png", "b_toolbar.icons.14_24x24_icon_news_click.png", "b_toolbar.menu.14_16x16_icon_news_default.png", "b_toolbar.menu.14_16x16_icon_news_hover.png", 60));
            Items2.Add(new RibbonItem("PANELS_RSS_PANEL", "ribbon.Rss", "ribbon.Rss", "Tools", "b_toolbar.icons.84_24x24_rss_default.png", "b_toolbar.icons.84_24x24_rss_hover.png", "b_toolbar.icons.84_24x24_rss_click.png", "b_toolbar.menu.84_16x16_rss_default.png", "b_toolbar.menu.84_16x16_rss_hover.png", 60));
            Items2.Add(new RibbonItem("PANELS_ECONOMICCALENDARPANEL", "ribbon.economic_calendar", "ribbon.economic_calendar", "Tools", "b_toolbar.icons.76_24x24_icon_economic_calendar_default.png", "b_toolbar.icons.76_24x24_icon_economic_calendar_hover.png", "b_toolbar.icons.76_24x24_icon_economic_calendar_clik.png", "b_toolbar.menu.76_16x16_icon_economic_calendar_default.png", "b_toolbar.menu.76_16x16_icon_economic_calendar_hover.png", 70));
            Items2.Add(new RibbonItem("PANELS_NAME_TRADING_CENTRAL_PANEL", "panel.tradingCentral", "panel.tradingCentral", "Tools", null, null, null, "b_toolbar.menu.icon_trading_central_default.png", "b_toolbar.menu.icon_trading_central_hover.png", 75));
            Items2.Add(new RibbonItem("PANELS_MESSAGESPANEL", "panel.chat", "panel.chat", "Tools", "b_toolbar.icons.43_24x24_icon_chat_panel_default.png", "b_toolbar.icons.43_24x24_icon_chat_panel_hover.png", "b_toolbar.icons.43_24x24_icon_chat_panel_click.png", "b_toolbar.menu.43_16x16_icon_chat_panel_default.png", "b_toolbar.menu.43_16x16_icon_chat_panel_hover.png", 80));
            // Same text, tooltip, every image key and SortIndex 80 as the entry above. The id is
            // the only difference, and both ids stay separate in ItemsById.
            Items2.Add(new RibbonItem("PANELS_XMPP_MESSAGESPANEL", "panel.chat", "panel.chat", "Tools", "b_toolbar.icons.43_24x24_icon_chat_panel_default.png", "b_toolbar.icons.43_24x24_icon_chat_panel_hover.png", "b_toolbar.icons.43_24x24_icon_chat_panel_click.png", "b_toolbar.menu.43_16x16_icon_chat_panel_default.png", "b_toolbar.menu.43_16x16_icon_chat_panel_hover.png", 80));
            // Full logs and script server pass only three toolbar keys, so they get no menu
            // images.
            Items2.Add(new RibbonItem("PANELS_NAME_FULL_LOGS_PANEL", "ribbon.tools.full_logs", "ribbon.tools.full_logs", "Tools", "b_toolbar.icons.33_24x24_icon_full_logs_default.png", "b_toolbar.icons.33_24x24_icon_full_logs_hover.png", "b_toolbar.icons.33_24x24_icon_full_logs_click.png", 90));
            Items2.Add(new RibbonItem("TOOLS_SCRIPTSERVER", "panel.scriptServer", "panel.scriptServer", "Tools", "b_toolbar.icons.58_24x24_icon_scripts_on_server_default.png", "b_toolbar.icons.58_24x24_icon_scripts_on_server_hover.png", "b_toolbar.icons.58_24x24_icon_scripts_on_server_click.png", 100));
            // The menu keys use the b_toolbar.icons prefix instead of b_toolbar.menu, and the
            // pressed-state key repeats the hover key. GetBitmap receives these names exactly as
            // written.
            Items2.Add(new RibbonItem("TOOLS_INSTALL_PRO_PANELS", "ribbon.tools.installplugins", "ribbon.tools.installplugins", "Tools", "b_toolbar.icons.24x24install_plug-ins_default.png", "b_toolbar.icons.24x24install_plug-ins_hover.png", "b_toolbar.icons.24x24install_plug-ins_hover.png", "b_toolbar.icons.16x16install_plug-ins_default.png", "b_toolbar.icons.16x16install_plug-ins_hover.png", 320));
            Items2.Add(new RibbonItem("PANELS_MARGININFOPANEL", "panel.MarginInfo", "panel.MarginInfo", "Tools", "b_toolbar.icons.78_24x24_icon_MarginInfo_default.png", "b_toolbar.icons.78_24x24_icon_MarginInfo_hover.png", "b_toolbar.icons.78_24x24_icon_MarginInfo_click.png", "b_toolbar.menu.78_16x16_icon_MarginInfo_default.png", "b_toolbar.menu.78_16x16_icon_MarginInfo_hover.png", 330));
            Items2.Add(new RibbonItem("PANELS_NAMEMAMMANAGERPANEL", "ribbon.tools.mamManager", "ribbon.tools.mamManager", "Tools", "b_toolbar.icons.35_24x24_icon_mam_manager_default.png", "b_toolbar.icons.35_24x24_icon_mam_manager_hover.png", "b_toolbar.icons.35_24x24_icon_mam_manager_click.png", "b_toolbar.menu.35_16x16_icon_mam_manager_default.png", "b_toolbar.menu.35_16x16_icon_mam_manager_hover.png", 340));

            // The menu keys are the same 24x24 default and hover names as the toolbar keys, so the
            // menu and toolbar images load from identical resources.
            Items2.Add(new RibbonItem("PANELS_NAME_IBOV_PANEL", "panel.Ibov", "panel.Ibov", "Tools", "b_toolbar.icons.24x24_icon_IBOV_default.png", "b_toolbar.icons.24x24_icon_IBOV_hover.png", "b_toolbar.icons.24x24_icon_IBOV_click.png", "b_toolbar.icons.24x24_icon_IBOV_default.png", "b_toolbar.icons.24x24_icon_IBOV_hover.png", 125));



            // The More group starts here with menu-only keys. Viewlog, data folder and onboarding
            // then carry full sets, and data folder and onboarding share SortIndex 550.
            Items2.Add(new RibbonItem("MORE_HOME", "ribbon.help.home", "ribbon.help.home", "More", null, null, null, "b_toolbar.menu.83_16x16_home_page_default.png", "b_toolbar.menu.83_16x16_home_page_hover.png", 520));
            Items2.Add(new RibbonItem("MORE_VIEWLOG", "ribbon.help.viewLog", "ribbon.help.viewLog", "More", "b_toolbar.icons.55_24x24_icon_log_file_default.png", "b_toolbar.icons.55_24x24_icon_log_file_hover.png", "b_toolbar.icons.55_24x24_icon_log_file_click.png", "b_toolbar.menu.55_16x16_icon_log_file_default.png", "b_toolbar.menu.55_16x16_icon_log_file_hover.png", 540));
            Items2.Add(new RibbonItem("MORE_DATAFOLDER", "ribbon.help.dataFolder", "ribbon.help.dataFolder", "More", "b_toolbar.icons.52_24x24_icon_data_folder_default.png", "b_toolbar.icons.52_24x24_icon_data_folder_hover.png", "b_toolbar.icons.52_24x24_icon_data_folder_click.png", "b_toolbar.menu.52_16x16_icon_data_folder_default.png", "b_toolbar.menu.52_16x16_icon_data_folder_hover.png", 550));

            // These keys have no b_toolbar prefix; the menu keys repeat the toolbar default and
            // hover names, and the pressed-state key repeats hover.
            Items2.Add(new RibbonItem("MORE_ONBOARDING", "ribbon.help.onboarding", "ribbon.help.onboarding", "More", "onboarding.icon.png", "onboarding.iconHover.png", "onboarding.iconHover.png", "onboarding.icon.png", "onboarding.iconHover.png", 550));

            Items2.Add(new RibbonItem("EXTERNAL_TRADING_TOOLS", "ribbon.help.externalTradingTools", "ribbon.help.externalTradingTools", "More", null, null, null, "b_toolbar.icons.16x16_icon_external_trading_tools_default.png", "b_toolbar.icons.16x16_icon_external_trading_tools_hover.png", 570));
            Items2.Add(new RibbonItem("MORE_BROKER_INFO", "ribbon.help.brokerinfo", "ribbon.help.brokerinfo", "More", null, null, null, "b_toolbar.menu.16x16_icon_broker_info_default.png", "b_toolbar.menu.16x16_icon_broker_info_hover.png", 575));
            Items2.Add(new RibbonItem("MORE_ABOUT", "ribbon.help.about", "ribbon.help.about", "More", "b_toolbar.icons.49_24x24_icon_about_default.png", "b_toolbar.icons.49_24x24_icon_about_hover.png", "b_toolbar.icons.49_24x24_icon_about_click.png", "b_toolbar.menu.49_16x16_icon_about_default.png", "b_toolbar.menu.49_16x16_icon_about_hover.png", 580));


            // The builder file and run entries pass null for the pressed-state key, so none of
            // them gets an ActiveImage. The three mode buttons near the end are the only builder
            // entries that set one.
            Items2.Add(new RibbonItem("BUILDER_NEWMODULE", "builder.ribbon.project.wizard", "builder.ribbon.project.wizard", "BUILDER_FILE", "j_evocode.icons.18_24x24_icon_new_module_default.png", "j_evocode.icons.18_24x24_icon_new_module_hover.png", null, "j_evocode.menu.18_16x16_icon_new_module_default.png", "j_evocode.menu.18_16x16_icon_new_module_hover.png", 440));
            Items2.Add(new RibbonItem("BUILDER_OPEN", "builder.ribbon.project.open", "builder.ribbon.project.open", "BUILDER_FILE", "j_evocode.icons.20_24x24_icon_open_module_default.png", "j_evocode.icons.20_24x24_icon_open_module_hover.png", null, "j_evocode.menu.20_16x16_icon_open_module_default.png", "j_evocode.menu.20_16x16_icon_open_module_hover.png", 450));
            Items2.Add(new RibbonItem("BUILDER_SAVE", "builder.ribbon.project.save", "builder.ribbon.project.save", "BUILDER_FILE", "j_evocode.icons.22_24x24_icon_save_default.png", "j_evocode.icons.22_24x24_icon_save_hover.png", null, "j_evocode.menu.22_16x16_icon_save_default.png", "j_evocode.menu.22_16x16_icon_save_hover.png", 460));
            Items2.Add(new RibbonItem("BUILDER_SAVEAS", "builder.ribbon.project.saveas", "builder.ribbon.project.saveas", "BUILDER_FILE", null, null, null, "j_evocode.menu.24_16x16_icon_save_as_default.png", "j_evocode.menu.24_16x16_icon_save_as_hover.png", 470));
            Items2.Add(new RibbonItem("BUILDER_SAVEALL", "builder.ribbon.project.saveAll", "builder.ribbon.project.saveAll", "BUILDER_FILE", "j_evocode.icons.23_24x24_icon_save_all_default.png", "j_evocode.icons.23_24x24_icon_save_all_hover.png", null, "j_evocode.menu.23_16x16_icon_save_all_default.png", "j_evocode.menu.23_16x16_icon_save_all_hover.png", 480));
            // The edit entries carry only menu keys, so they get menu bitmaps but no toolbar
            // images. SortIndex rises by 10 from 600 to 700 across the group.
            Items2.Add(new RibbonItem("BUILDER_UNDO", "builder.ribbon.edit.Undo", "builder.ribbon.edit.Undo", "BUILDER_EDIT", null, null, null, "j_evocode.menu.45_16x16_icon_undo_default.png", "j_evocode.menu.45_16x16_icon_undo_hover.png", 600));
            Items2.Add(new RibbonItem("BUILDER_REDO", "builder.ribbon.edit.Redo", "builder.ribbon.edit.Redo", "BUILDER_EDIT", null, null, null, "j_evocode.menu.46_16x16_icon_redo_default.png", "j_evocode.menu.46_16x16_icon_redo_hover.png", 610));
            Items2.Add(new RibbonItem("BUILDER_COPY", "builder.ribbon.edit.Copy", "builder.ribbon.edit.Copy", "BUILDER_EDIT", null, null, null, "j_evocode.menu.47_16x16_icon_copy_default.png", "j_evocode.menu.47_16x16_icon_copy_hover.png", 620));
            Items2.Add(new RibbonItem("BUILDER_CUT", "builder.ribbon.edit.Cut", "builder.ribbon.edit.Cut", "BUILDER_EDIT", null, null, null, "j_evocode.menu.48_16x16_icon_cut_default.png", "j_evocode.menu.48_16x16_icon_cut_hover.png", 630));
            Items2.Add(new RibbonItem("BUILDER_PASTE", "builder.ribbon.edit.Paste", "builder.ribbon.edit.Paste", "BUILDER_EDIT", null, null, null, "j_evocode.menu.49_16x16_icon_paste_default.png", "j_evocode.menu.49_16x16_icon_paste_hover.png", 640));
            Items2.Add(new RibbonItem("BUILDER_DELETE", "builder.ribbon.edit.Delete", "builder.ribbon.edit.Delete", "BUILDER_EDIT", null, null, null, "j_evocode.menu.50_16x16_icon_delete_default.png", "j_evocode.menu.50_16x16_icon_delete_hover.png", 650));
            // Find is the one edit entry with a hover toolbar key but no default toolbar key.
            // LoadImages therefore sets HoverImage and leaves DefaultImage unset.
            Items2.Add(new RibbonItem("BUILDER_FIND", "builder.ribbon.edit.Find", "builder.ribbon.edit.Find", "BUILDER_EDIT", null, "j_evocode.icons.37_24x24_icon_find_hover.png", null, "j_evocode.menu.51_16x16_icon_find_default.png", "j_evocode.menu.51_16x16_icon_find_hover.png", 660));
            Items2.Add(new RibbonItem("BUILDER_REPLACE", "builder.ribbon.edit.Replace", "builder.ribbon.edit.Replace", "BUILDER_EDIT", null, null, null, "j_evocode.menu.52_16x16_icon_replace_default.png", "j_evocode.menu.52_16x16_icon_replace_hover.png", 670));
            Items2.Add(new RibbonItem("BUILDER_SELECT_ALL", "builder.ribbon.edit.SelectAll", "builder.ribbon.edit.SelectAll", "BUILDER_EDIT", null, null, null, "j_evocode.menu.53_16x16_icon_select_all_default.png", "j_evocode.menu.53_16x16_icon_select_all_hover.png", 680));
            Items2.Add(new RibbonItem("BUILDER_COMMENT", "builder.ribbon.edit.Comment", "builder.ribbon.edit.Comment", "BUILDER_EDIT", null, null, null, "j_evocode.menu.54_16x16_icon_comment_default.png", "j_evocode.menu.54_16x16_icon_comment_hover.png", 690));
            Items2.Add(new RibbonItem("BUILDER_UNCOMMENT", "builder.ribbon.edit.Uncomment", "builder.ribbon.edit.Uncomment", "BUILDER_EDIT", null, null, null, "j_evocode.menu.55_16x16_icon_uncomment_default.png", "j_evocode.menu.55_16x16_icon_uncomment_hover.png", 700));
            // Thirteen arguments ending in a bool and a style go through the thirteen-parameter
            // overload, which has two menu keys. The eighth argument becomes MenuDefaultImageKey
            // and the ninth MenuHoverImageKey; rightMode is false and the style is replaced by
            // Text. These entries share SortIndex 440 with many of the builder entries below.
            Items2.Add(new RibbonItem("BUILDER_CLOSE", "builder.ribbon.BUILDER_CLOSE", "builder.ribbon.BUILDER_CLOSE", "Terminal", null, null, null, "j_evocode.menu.19_16x16_icon_remove_module_default.png", "j_evocode.menu.19_16x16_icon_remove_module_hover.png", 440, null, false, ToolStripItemDisplayStyle.Text));
            // Both menu keys are also null here, so no bitmap is loaded for this entry at all.
            Items2.Add(new RibbonItem("BUILDER_CLOSE_ALL_BUT_THIS", "builder.ribbon.BUILDER_CLOSE_ALL_BUT_THIS", "builder.ribbon.BUILDER_CLOSE_ALL_BUT_THIS", "Terminal", null, null, null, null, null, 440, null, false, ToolStripItemDisplayStyle.Text));
            // Eleven arguments resolve to the short overload with Param, rightMode and style. With
            // no image keys, only the Text style and the text key matter for this entry.
            Items2.Add(new RibbonItem("BUILDER_COPYPATH", "builder.ribbon.BUILDER_COPYPATH", "builder.ribbon.BUILDER_COPYPATH", "Terminal", null, null, null, 440, null, false, ToolStripItemDisplayStyle.Text));
            Items2.Add(new RibbonItem("BUILDER_OPENFOLDER", "builder.ribbon.BUILDER_OPENFOLDER", "builder.ribbon.BUILDER_OPENFOLDER", "Terminal", null, null, null, 440, null, false, ToolStripItemDisplayStyle.Text));


            // Export and import are menu-only file entries. Console, by contrast, passes three
            // toolbar keys and a sort index, so it has no menu images.
            Items2.Add(new RibbonItem("BUILDER_EXPORT", "builder.ribbon.enviroment.Export", "builder.ribbon.enviroment.Export", "BUILDER_FILE", null, null, null, "j_evocode.menu.16_16x16_icon_export_default.png", "j_evocode.menu.16_16x16_icon_export_hover.png", 500));
            Items2.Add(new RibbonItem("BUILDER_IMPORT", "builder.ribbon.enviroment.Import", "builder.ribbon.enviroment.Import", "BUILDER_FILE", null, null, null, "j_evocode.menu.17_16x16_icon_import_default.png", "j_evocode.menu.17_16x16_icon_import_hover.png", 510));
            Items2.Add(new RibbonItem("BUILDER_CONSOLE", "builder.ribbon.enviroment.Console", "builder.ribbon.enviroment.Console", "BUILDER_FILE", "j_evocode.icons.16_24x24_icon_console-script_default.png", "j_evocode.icons.16_24x24_icon_console-script_hover.png", null, 520));
            Items2.Add(new RibbonItem("BUILDER_PRINT", "builder.ribbon.enviroment.Print", "builder.ribbon.enviroment.Print", "BUILDER_FILE", null, null, null, "j_evocode.menu.44_16x16_icon_print_default.png", "j_evocode.menu.44_16x16_icon_print_hover.png", 521));
            // Eight arguments with null keys give Exit no images. It keeps the base constructor's
            // display style Image.
            Items2.Add(new RibbonItem("BUILDER_EXIT", "builder.ribbon.enviroment.Exit", "builder.ribbon.enviroment.Exit", "BUILDER_FILE", null, null, null, 522));

            // Run, stop, compile and the breakpoint and step entries each carry toolbar default
            // and hover keys plus both menu keys. SortIndex runs 530, 540, 550 to 553, then 560 to
            // 580.
            Items2.Add(new RibbonItem("BUILDER_RUN", "builder.ribbon.project.run", "builder.ribbon.project.run", "BUILDER_RUN", "j_evocode.icons.28_24x24_icon_start_default.png", "j_evocode.icons.28_24x24_icon_start_hover.png", null, "j_evocode.menu.28_16x16_icon_start_default.png", "j_evocode.menu.28_16x16_icon_start_hover.png", 530));
            Items2.Add(new RibbonItem("BUILDER_STOP", "builder.ribbon.project.stop", "builder.ribbon.project.stop", "BUILDER_RUN", "j_evocode.icons.29_24x24_icon_stop_default.png", "j_evocode.icons.29_24x24_icon_stop_hover.png", null, "j_evocode.menu.29_16x16_icon_stop_default.png", "j_evocode.menu.29_16x16_icon_stop_hover.png", 540));
            Items2.Add(new RibbonItem("BUILDER_COMPILE", "builder.ribbon.project.compile", "builder.ribbon.project.compile", "BUILDER_RUN", "j_evocode.icons.14_24x24_icon_compile_default.png", "j_evocode.icons.14_24x24_icon_compile_hover.png", null, "j_evocode.menu.14_16x16_icon_compile_default.png", "j_evocode.menu.14_16x16_icon_compile_hover.png", 550));
            Items2.Add(new RibbonItem("BUILDER_COMPILE_ALL", "builder.ribbon.project.compileALL", "builder.ribbon.project.compileALL", "BUILDER_RUN", "j_evocode.icons.32_24x24_icon_compileAll_default.png", "j_evocode.icons.32_24x24_icon_compileAll_hover.png", null, "j_evocode.menu.15_16x16_icon_compile_all_default.png", "j_evocode.menu.15_16x16_icon_compile_all_hover.png", 551));
            Items2.Add(new RibbonItem("BUILDER_TOGGLE_BREAKPOINT", "builder.ribbon.project.TOGGLE_BREAKPOINT", "builder.ribbon.project.TOGGLE_BREAKPOINT", "BUILDER_RUN", "j_evocode.icons.12_24x24_icon_breakpoint_default.png", "j_evocode.icons.12_24x24_icon_breakpoint_hover.png", null, "j_evocode.menu.12_16x16_icon_breakpoint_default.png", "j_evocode.menu.12_16x16_icon_breakpoint_hover.png", 552));
            Items2.Add(new RibbonItem("BUILDER_CLEAR_BREAKPOINT", "builder.ribbon.project.CLEAR_BREAKPOINT", "builder.ribbon.project.CLEAR_BREAKPOINT", "BUILDER_RUN", "j_evocode.icons.13_24x24_icon_remove_breakpoint_default.png", "j_evocode.icons.13_24x24_icon_remove_breakpoint_hover.png", null, "j_evocode.menu.13_16x16_icon_remove_breakpoint_default.png", "j_evocode.menu.13_16x16_icon_remove_breakpoint_hover.png", 553));
            Items2.Add(new RibbonItem("BUILDER_STEPINTO", "builder.ribbon.project.stepInto", "builder.ribbon.project.stepInto", "BUILDER_RUN", "j_evocode.icons.25_24x24_icon_step_into_default.png", "j_evocode.icons.25_24x24_icon_step_into_hover.png", null, "j_evocode.menu.25_16x16_icon_step_into_default.png", "j_evocode.menu.25_16x16_icon_step_into_hover.png", 560));
            Items2.Add(new RibbonItem("BUILDER_STEPOVER", "builder.ribbon.project.stepOver", "builder.ribbon.project.stepOver", "BUILDER_RUN", "j_evocode.icons.27_24x24_icon_step_over_default.png", "j_evocode.icons.27_24x24_icon_step_over_hover.png", null, "j_evocode.menu.27_16x16_icon_step_over_default.png", "j_evocode.menu.27_16x16_icon_step_over_hover.png", 570));
            Items2.Add(new RibbonItem("BUILDER_STEPOUT", "builder.ribbon.project.stepOut", "builder.ribbon.project.stepOut", "BUILDER_RUN", "j_evocode.icons.26_24x24_icon_step_out_default.png", "j_evocode.icons.26_24x24_icon_step_out_hover.png", null, "j_evocode.menu.26_16x16_icon_step_out_default.png", "j_evocode.menu.26_16x16_icon_step_out_hover.png", 580));

            // The Release and Debug text entries use Text style and rightMode false. The _COMBOBOX
            // entries below reuse these text keys under their own ids.
            Items2.Add(new RibbonItem("BUILDER_EDITING_RELEASE", "builder.ribbon.Release", "builder.ribbon.Release", "Terminal", null, null, null, 440, null, false, ToolStripItemDisplayStyle.Text));
            Items2.Add(new RibbonItem("BUILDER_EDITING_DEBUG", "builder.ribbon.Debug", "builder.ribbon.Debug", "Terminal", null, null, null, 440, null, false, ToolStripItemDisplayStyle.Text));

            Items2.Add(new RibbonItem("BUILDER_BACKTESTING_QUICKBACKTESTING", "builder.ribbon.QuickBacktesting", "builder.ribbon.QuickBacktesting", "Terminal", null, null, null, 440, null, false, ToolStripItemDisplayStyle.Text));
            Items2.Add(new RibbonItem("BUILDER_BACKTESTING_VISUALIZEBACKTESTING", "builder.ribbon.VisualizeBacktesing", "builder.ribbon.VisualizeBacktesing", "Terminal", null, null, null, 440, null, false, ToolStripItemDisplayStyle.Text));

            Items2.Add(new RibbonItem("BUILDER_OPTIMIZATION_OPTIMIZATION", "builder.ribbon.Optimization", "builder.ribbon.Optimization", "Terminal", null, null, null, 440, null, false, ToolStripItemDisplayStyle.Text));
            Items2.Add(new RibbonItem("BUILDER_OPTIMIZATION_WALKFORWARD", "builder.ribbon.WalkForward", "builder.ribbon.WalkForward", "Terminal", null, null, null, 440, null, false, ToolStripItemDisplayStyle.Text));
            // Repeats the debug entry's text and tooltip key under a different id, so both entries
            // remain reachable through ItemsById.
            Items2.Add(new RibbonItem("BUILDER_EDITING_DEBUG_COMBOBOX", "builder.ribbon.Debug", "builder.ribbon.Debug", "Terminal", null, null, null, 440, null, false, ToolStripItemDisplayStyle.Text));
            Items2.Add(new RibbonItem("BUILDER_BACKTESTING_QUICKBACKTESTING_COMBOBOX", "builder.ribbon.QuickBacktesting", "builder.ribbon.QuickBacktesting", "Terminal", null, null, null, 440, null, false, ToolStripItemDisplayStyle.Text));
            Items2.Add(new RibbonItem("BUILDER_OPTIMIZATION_OPTIMIZATION_COMBOBOX", "builder.ribbon.Optimization", "builder.ribbon.Optimization", "Terminal", null, null, null, 440, null, false, ToolStripItemDisplayStyle.Text));

            // Nine arguments ending in a string resolve to the overload with toolbar keys and
            // Param. These six run entries are the only ones in the table with a non-null Param
            // (here debug). They keep display style Image because their chain never reaches the
            // style-setting overload.
            Items2.Add(new RibbonItem("BUILDER_RUN_DEBUG", "builder.ribbon.run.RUN_DEBUG", "builder.ribbon.run.RUN_DEBUG", "BUILDER_RUN", null, null, null, 440, "debug"));
            Items2.Add(new RibbonItem("BUILDER_RUN_RELEASE", "builder.ribbon.run.RUN_RELEASE", "builder.ribbon.run.RUN_RELEASE", "BUILDER_RUN", null, null, null, 440, "release"));
            Items2.Add(new RibbonItem("BUILDER_RUN_WALKFORWARD", "builder.ribbon.run.RUN_WALKFORWARD", "builder.ribbon.run.RUN_WALKFORWARD", "BUILDER_RUN", null, null, null, 440, "walkforward"));
            Items2.Add(new RibbonItem("BUILDER_RUN_OPTIMIZATION", "builder.ribbon.run.RUN_OPTIMIZATION", "builder.ribbon.run.RUN_OPTIMIZATION", "BUILDER_RUN", null, null, null, 440, "optimization"));
            Items2.Add(new RibbonItem("BUILDER_RUN_QUICK_BACKTESTING", "builder.ribbon.run.RUN_QUICK_BACKTESTING", "builder.ribbon.run.RUN_QUICK_BACKTESTING", "BUILDER_RUN", null, null, null, 440, "backtesting"));
            Items2.Add(new RibbonItem("BUILDER_RUN_VISUALIZE_BACKTESTING", "builder.ribbon.run.RUN_VISUALIZE_BACKTESTING", "builder.ribbon.run.RUN_VISUALIZE_BACKTESTING", "BUILDER_RUN", null, null, null, 440, "visualize"));

            // This builder toolbar toggle is filed under Enviroment with rightMode true and Image
            // style. It has no image keys, so it gets no bitmaps.
            Items2.Add(new RibbonItem("BUILDER_SHOW_TOOLBAR", "ribbon.enviroment.showToolbar", "ribbon.enviroment.showToolbar.descr", "Enviroment", null, null, null, 450, null, true, ToolStripItemDisplayStyle.Image));

            // The two properties buttons pass null for the pressed-state and menu keys and use
            // Image style, so only DefaultImage and HoverImage are loaded for them.
            Items2.Add(new RibbonItem("BUILDER_SHOW_MAIN_SCRIPT_PROPERTIES", "builder.ribbon.enviroment.scriptproperties", "builder.ribbon.enviroment.scriptproperties", "BUILDER_FILE", "j_evocode.icons.31_24x24_icon_properties_default.png", "j_evocode.icons.31_24x24_icon_properties_hover.png", null, null, null, 460, null, false, ToolStripItemDisplayStyle.Image));
            Items2.Add(new RibbonItem("BUILDER_SHOW_INPUT_PROPERTIES", "builder.ribbon.enviroment.inputproperties", "builder.ribbon.enviroment.inputproperties", "BUILDER_FILE", "j_evocode.icons.input_properties_default.png", "j_evocode.icons.input_properties_hover.png", null, null, null, 470, null, false, ToolStripItemDisplayStyle.Image));

            // The three mode buttons pass the hover key again as the pressed-state key, so
            // ActiveImage loads the hover resource. Their tooltips use separate .Tooltip keys, and
            // SortIndex 480, 490 and 500 orders them.
            Items2.Add(new RibbonItem("BUILDER_EDITING_MODE", "builder.ribbon.project.editingButton", "builder.ribbon.project.editingButton.Tooltip", "Enviroment", "j_evocode.icons.editing_default.png", "j_evocode.icons.editing_hover.png", "j_evocode.icons.editing_hover.png", null, null, 480, null, false, ToolStripItemDisplayStyle.ImageAndText));
            Items2.Add(new RibbonItem("BUILDER_BACKTESTING_MODE", "builder.ribbon.project.backtestingButton", "builder.ribbon.project.backtestingButton.Tooltip", "Enviroment", "j_evocode.icons.backtesting_default.png", "j_evocode.icons.backtesting_hover.png", "j_evocode.icons.backtesting_hover.png", null, null, 490, null, false, ToolStripItemDisplayStyle.ImageAndText));
            Items2.Add(new RibbonItem("BUILDER_OPTIMIZATION_MODE", "builder.ribbon.project.optimizatorButton", "builder.ribbon.project.optimizatorButton.Tooltip", "Enviroment", "j_evocode.icons.optimization_default.png", "j_evocode.icons.optimization_hover.png", "j_evocode.icons.optimization_hover.png", null, null, 500, null, false, ToolStripItemDisplayStyle.ImageAndText));


            // Built only after the table is complete, so it holds one reference per id to the same
            // objects that Items2 holds.
            ItemsById = new Dictionary<string, RibbonItem>();
            int index = 0;
            while (index < Items2.Count)
            {
                // Indexer assignment, not Add, so a repeated id would replace the earlier entry in
                // the dictionary while both stay in Items2; LoadImages would then skip the
                // replaced one. A null itemId would make this line throw ArgumentNullException.
                ItemsById[Items2[index].itemId] = Items2[index];
                index++;
            }
            // Must follow the dictionary build because LoadImages enumerates ItemsById.Values. The
            // first load happens here so entries have images before any theme change occurs.
            LoadImages();
            // Each later theme change reruns LoadImages, which overwrites every image whose key is
            // non-null with the new theme's bitmap. Images behind null keys are neither cleared
            // nor reloaded.
            AppContext2.ThemeManager.Current2().SubscribeThemeChanged(new AppContext2.ThemeChangedHandler(LoadImages));
        }
        /// <summary>
        /// Загрузка в память иконок, от текущей темы.
        /// </summary>
        private static void LoadImages()
        {
            // Reads the palette once per run, so every bitmap in a pass comes from the same theme
            // even if the current theme changes while the loop runs.
            Theme theme = AppContext2.ThemeManager.Current2().ThemePalette;
            // Walks the dictionary rather than Items2, so an entry present only in the list, or
            // created outside the static constructor and never added here, gets no images.
            foreach (RibbonItem panelInfo in ItemsById.Values)
            {
                // Each key is tested on its own. A null key leaves the matching image as it was
                // (unset on first load, or whatever was assigned since), and a non-null key
                // replaces it with a new GetBitmap result. Example: BUILDER_FIND has a null
                // default key and a non-null hover key, so each run changes only its HoverImage.
                if (panelInfo.DefaultImageKey != null) panelInfo.DefaultImage = theme.GetBitmap(panelInfo.DefaultImageKey, false);
                if (panelInfo.ActiveImageKey != null) panelInfo.ActiveImage = theme.GetBitmap(panelInfo.ActiveImageKey, false);
                if (panelInfo.HoverImageKey != null) panelInfo.HoverImage = theme.GetBitmap(panelInfo.HoverImageKey, false);
                if (panelInfo.MenuDefaultImageKey != null) panelInfo.MenuDefaultImage = theme.GetBitmap(panelInfo.MenuDefaultImageKey, false);
                if (panelInfo.MenuHoverImageKey != null) panelInfo.MenuHoverImage = theme.GetBitmap(panelInfo.MenuHoverImageKey, false);
                if (panelInfo.MenuCheckedDefaultImageKey != null) panelInfo.MenuCheckedDefaultImage = theme.GetBitmap(panelInfo.MenuCheckedDefaultImageKey, false);
                if (panelInfo.MenuCheckedHoverImageKey != null) panelInfo.MenuCheckedHoverImage = theme.GetBitmap(panelInfo.MenuCheckedHoverImageKey, false);
                // None of the constructors here sets IconKey or IconHoverKey, so Icon and
                // IconHover load only after those keys are assigned through their properties and
                // LoadImages runs again.
                if (panelInfo.IconKey != null) panelInfo.Icon = theme.GetBitmap(panelInfo.IconKey, false);
                if (panelInfo.IconHoverKey != null) panelInfo.IconHover = theme.GetBitmap(panelInfo.IconHoverKey, false);
            }
        }
        /// <summary>
        /// Every overload chains down to this base constructor. It marks the entry enabled and
        /// visible, sets display style Image, and copies the id, text, tooltip, group, seven image
        /// keys and SortIndex. It assigns neither param nor rightMode; the longer overloads set
        /// those after this body runs. No images are loaded here, because the static constructor
        /// loads them once the whole table exists.
        /// </summary>
        public RibbonItem(
                  string ID
                , string Text
                , string ToolTip
                , string Group
                , string defaultImageKey
                , string hoverImageKey
                , string activeImageKey
                , string menuDefaultImageKey
                , string menuHoverImageKey
                , string menuCheckedDefaultImageKey
                , string menuCheckedHoverImageKey
                , int SortIndex
            )
        {
            isEnabled = true;
            isVisible = true;
            displayStyle = ToolStripItemDisplayStyle.Image;
            itemId = ID;
            text = Text;
            toolTip = ToolTip;
            group = Group;
            DefaultImageKey = defaultImageKey;
            HoverImageKey = hoverImageKey;
            ActiveImageKey = activeImageKey;
            MenuDefaultImageKey = menuDefaultImageKey;
            MenuHoverImageKey = menuHoverImageKey;
            MenuCheckedDefaultImageKey = menuCheckedDefaultImageKey;
            MenuCheckedHoverImageKey = menuCheckedHoverImageKey;
            sortIndex = SortIndex;
        }
        /// <summary>
        /// Sets param after the base body runs. Arguments pass by position, so the eighth becomes
        /// MenuDefaultImageKey and the ninth MenuHoverImageKey, whatever the parameter names here
        /// say.
        /// </summary>
        public RibbonItem(
              string ID
            , string Text
            , string ToolTip
            , string Group
            , string defaultImage
            , string hoverImage
            , string activeImage
            , string menuHoverImage
            , string menuDefaultImage
            , string menuCheckedDefaultImage
            , string menuCheckedHoverImage
            , int SortIndex
            , string Param
        ) : this(ID, Text, ToolTip, Group, defaultImage, hoverImage, activeImage, menuHoverImage, menuDefaultImage, menuCheckedDefaultImage, menuCheckedHoverImage, SortIndex)
        {
            param = Param;
        }
        /// <summary>
        /// The only overload that sets rightMode and display style. The Param chain runs first, so
        /// the style given here replaces the Image default set by the base constructor. Example:
        /// BUILDER_CLOSE reaches here through the thirteen-parameter overload and ends with style
        /// Text and rightMode false.
        /// </summary>
        public RibbonItem(
            string ID
            , string Text
            , string ToolTip
            , string Group
            , string defaultImage
            , string hoverImage
            , string activeImage
            , string menuDefaultImage
            , string menuHoverImage
            , string menuCheckedDefaultImage
            , string menuCheckedHoverImage
            , int SortIndex
            , string Param
            , bool rightMode
            , ToolStripItemDisplayStyle textMode
        ) : this(ID, Text, ToolTip, Group, defaultImage, hoverImage, activeImage, menuDefaultImage, menuHoverImage, menuCheckedDefaultImage, menuCheckedHoverImage, SortIndex, Param)
        {
            this.rightMode = rightMode;
            displayStyle = textMode;
        }
        /// <summary>
        /// Passes null for both checked-menu keys. Most panel entries in the table use this form,
        /// such as the chart entry with SortIndex 10.
        /// </summary>
        public RibbonItem(
            string ID
            , string Text
            , string ToolTip
            , string Group
            , string defaultImage
            , string hoverImage
            , string activeImage
            , string menuDefaultImage
            , string menuHoverImage
            , int SortIndex
        ) : this(ID, Text, ToolTip, Group, defaultImage, hoverImage, activeImage, menuDefaultImage, menuHoverImage, null, null, SortIndex)
        { }
        /// <summary>
        /// Like the ten-parameter form but keeps Param. The run-mode entries reach it through the
        /// nine-parameter overload, carrying values such as release into param.
        /// </summary>
        public RibbonItem(
            string ID
            , string Text
            , string ToolTip
            , string Group
            , string defaultImage
            , string hoverImage
            , string activeImage
            , string menuDefaultImage
            , string menuHoverImage
            , int SortIndex
            , string Param
        ) : this(ID, Text, ToolTip, Group, defaultImage, hoverImage, activeImage, menuDefaultImage, menuHoverImage, null, null, SortIndex, Param)
        { }
        /// <summary>
        /// Nulls both checked-menu keys and forwards Param, rightMode and style to the
        /// fifteen-parameter form. The settings entry, the builder close entries, and the
        /// properties and mode buttons take this path.
        /// </summary>
        public RibbonItem(
            string ID
            , string Text
            , string ToolTip
            , string Group
            , string defaultImage
            , string hoverImage
            , string activeImage
            , string menuDefaultImage
            , string menuHoverImage
            , int SortIndex
            , string Param
            , bool rightMode
            , ToolStripItemDisplayStyle textMode
        ) : this(ID, Text, ToolTip, Group, defaultImage, hoverImage, activeImage, menuDefaultImage, menuHoverImage, null, null, SortIndex, Param, rightMode, textMode)
        { }
        /// <summary>
        /// Nulls both menu keys and forwards to the ten-parameter form, which nulls the checked
        /// keys too, so only the three toolbar keys can be set. The workspace entries, console,
        /// options and Exit use it.
        /// </summary>
        public RibbonItem(
            string ID
            , string Text
            , string ToolTip
            , string Group
            , string defaultImageKey
            , string hoverImageKey
            , string activeImageKey
            , int SortIndex
        ) : this(ID, Text, ToolTip, Group, defaultImageKey, hoverImageKey, activeImageKey, null, null, SortIndex)
        { }
        /// <summary>
        /// Nulls both menu keys and keeps Param. Only the six run-mode entries, debug through
        /// visualize, use it.
        /// </summary>
        public RibbonItem(
            string ID
            , string Text
            , string ToolTip
            , string Group
            , string defaultImageKey
            , string hoverImageKey
            , string activeImageKey
            , int SortIndex
            , string Param
        ) : this(ID, Text, ToolTip, Group, defaultImageKey, hoverImageKey, activeImageKey, null, null, SortIndex, Param)
        { }
        /// <summary>
        /// Nulls both menu keys and forwards Param, rightMode and style. The workspace-bar,
        /// status-bar, lock, login, logout and help entries use it, as do the builder text entries
        /// and the toolbar toggle.
        /// </summary>
        public RibbonItem(
            string ID
            , string Text
            , string ToolTip
            , string Group
            , string defaultImageKey
            , string hoverImageKey
            , string activeImageKey
            , int SortIndex
            , string Param
            , bool rightMode
            , ToolStripItemDisplayStyle textMode
        ) : this(ID, Text, ToolTip, Group, defaultImageKey, hoverImageKey, activeImageKey, null, null, SortIndex, Param, rightMode, textMode)
        { }

        /// <summary>
        /// The base constructor starts this flag at true; the setter only stores the new value.
        /// </summary>
        public bool IsEnabled { get { return isEnabled; } set { isEnabled = value; } }
        /// <summary>
        /// No constructor sets this key. LoadImages reads it and fills Icon when it is non-null.
        /// </summary>
        public string IconKey { get { return iconKey; } set { iconKey = value; } }
        public string IconHoverKey { get { return iconHoverKey; } set { iconHoverKey = value; } }
        /// <summary>
        /// Filled by LoadImages from IconKey. An image assigned here is replaced on the next
        /// LoadImages run whenever IconKey is non-null.
        /// </summary>
        public Image Icon { get { return icon; } set { icon = value; } }
        public Image IconHover { get { return iconHover; } set { iconHover = value; } }
        /// <summary>
        /// Loaded by LoadImages from DefaultImageKey. An image assigned by hand lasts only until
        /// the next run, such as one triggered by a theme change, if the key is non-null.
        /// </summary>
        public Image DefaultImage { get { return defaultImage; } set { defaultImage = value; } }
        public Image HoverImage { get { return hoverImage; } set { hoverImage = value; } }
        public Image ActiveImage { get { return activeImage; } set { activeImage = value; } }
        public Image MenuDefaultImage { get { return menuDefaultImage; } set { menuDefaultImage = value; } }
        public Image MenuHoverImage { get { return menuHoverImage; } set { menuHoverImage = value; } }
        public Image MenuCheckedDefaultImage { get { return menuCheckedDefaultImage; } set { menuCheckedDefaultImage = value; } }
        public Image MenuCheckedHoverImage { get { return menuCheckedHoverImage; } set { menuCheckedHoverImage = value; } }
        /// <summary>
        /// Setting a key does not reload its image. The new key takes effect on the next LoadImages
        /// run, such as the one a theme change triggers.
        /// </summary>
        public string DefaultImageKey { get { return defaultImageKey; } set { defaultImageKey = value; } }
        public string HoverImageKey { get { return hoverImageKey; } set { hoverImageKey = value; } }
        public string ActiveImageKey { get { return activeImageKey; } set { activeImageKey = value; } }
        public string MenuDefaultImageKey { get { return menuDefaultImageKey; } set { menuDefaultImageKey = value; } }
        public string MenuHoverImageKey { get { return menuHoverImageKey; } set { menuHoverImageKey = value; } }
        public string MenuCheckedDefaultImageKey { get { return menuCheckedDefaultImageKey; } set { menuCheckedDefaultImageKey = value; } }
        public string MenuCheckedHoverImageKey { get { return menuCheckedHoverImageKey; } set { menuCheckedHoverImageKey = value; } }
        /// <summary>
        /// True when the id begins with PANELS_, using the culture-sensitive string.StartsWith
        /// overload. For example, PANELS_GRIDPANEL gives true and ACCOUNT_TRANSFER gives false.
        /// Group is ignored, so PANELS_ entries filed under Tools or Account count as panels too,
        /// and a null id would throw NullReferenceException.
        /// </summary>
        public bool IsPanel { get { return itemId.StartsWith("PANELS_"); } }
        /// <summary>
        /// Overridden
        /// </summary>
        public override string ToString()
        {
            // When text is null or empty this falls back to object.ToString, which returns the
            // type's full name. Otherwise it returns the stored text string as is; for example,
            // WORKSPACE_RENAME returns workspace.Rename.
            if (string.IsNullOrEmpty(text))
            {
                return base.ToString();
            }
            return text;
        }
    }

}
