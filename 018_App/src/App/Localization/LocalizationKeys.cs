/*
 * Declares one class of string constants, most of which hold a dotted key such as
 * "screen.Alerts.Label.Symbol". The first segment groups keys by area (general, chart, property,
 * panel, screen and others), and the later segments narrow down to a control, column, option or
 * message. The class has no fields that change and no methods, so no call order applies: code
 * reads a member such as LocalizationKeys.PanelWatchlistBid and gets its value. Because every
 * member is const, the compiler copies each value into the code that reads it. Most names are the
 * value with punctuation removed and each segment capitalized, but several differ, so treat the
 * value as the key.
 */
using System;

namespace App.Localization
{
    /// <summary>
    /// Every member is a const, and consts are static by rule, so callers use the class name and
    /// never need an instance. Nothing in the class can be assigned at run time, which makes each
    /// value fixed for the life of the build. Members are public unless marked internal. An
    /// internal member can be read only from inside the same assembly.
    /// </summary>
    public class LocalizationKeys
    {
        /// <summary>
        /// Keys under "general." serve as shared texts. Case varies within this prefix:
        /// "general.MessageBox.error" here and "general.messageBox.cancel" further down differ in
        /// the case of the second segment, and they are different strings. The value here keeps an
        /// underscore ("N_A") that the constant name drops.
        /// </summary>
        public const string GeneralNA = "general.N_A";
        public const string GeneralWaitingForData = "general.WaitingForData";
        public const string GeneralNoResultsForSearchCriteria = "general.NoResultsForSearchCriteria";
        public const string GeneralInstrumentIsNotAvailableNow = "general.InstrumentIsNotAvailableNow";
        public const string GeneralMessageBoxError = "general.MessageBox.error";
        /// <summary>
        /// This chart.TemplateList key sits apart from the rest of its prefix, which follows
        /// further down. A search for every template-list key has to cover both places.
        /// </summary>
        public const string ChartTemplateListTemplateButtonTooltip = "chart.TemplateList.TemplateButton.Tooltip";
        /// <summary>
        /// The VolumeDots settings pair a label key with a tooltip key formed by appending
        /// ".Tooltip". For example, "property.VolumeDots.SellColor" becomes
        /// "property.VolumeDots.SellColor.Tooltip", and the constant name gains a matching
        /// "Tooltip" suffix.
        /// </summary>
        public const string PropertyVolumeDotsMinDisplayedVolume = "property.VolumeDots.MinDisplayedVolume";
        public const string PropertyVolumeDotsMinDisplayedVolumeTooltip = "property.VolumeDots.MinDisplayedVolume.Tooltip";
        public const string PropertyVolumeDotsSellColor = "property.VolumeDots.SellColor";
        public const string PropertyVolumeDotsSellColorTooltip = "property.VolumeDots.SellColor.Tooltip";
        public const string PropertyVolumeDotsBuyColor = "property.VolumeDots.BuyColor";
        public const string PropertyVolumeDotsBuyColorTooltip = "property.VolumeDots.BuyColor.Tooltip";
        public const string PropertyVolumeDotsScaleFactor = "property.VolumeDots.ScaleFactor";
        public const string PropertyVolumeDotsIgnoreAuctionTrades = "property.VolumeDots.IgnoreAuctionTrades";
        public const string PropertyVolumeDotsIgnoreAuctionTradesTooltip = "property.VolumeDots.IgnoreAuctionTrades.Tooltip";
        /// <summary>
        /// These two property keys have no sub-group segment between "property." and the setting
        /// name, unlike the VolumeDots keys above.
        /// </summary>
        public const string PropertyLeftVolumeProfile = "property.LeftVolumeProfile";
        public const string PropertyRightVolumeProfile = "property.RightVolumeProfile";


        /// <summary>
        /// The second key extends the first by one more segment. That segment holds a "+" sign,
        /// which the constant name spells as "Plus".
        /// </summary>
        public const string ChartMenuPlateIndicatorOverlayViewHide = "chart.menu.PlateIndicatorOverlay.ViewHide";
        public const string ChartMenuPlateIndicatorOverlayViewHideVwapPlus = "chart.menu.PlateIndicatorOverlay.ViewHide.VWAP+";

        /// <summary>
        /// The last segment holds a space ("Invalid price"). The value is therefore not a single
        /// identifier-like token, and only this exact text, space included, matches it.
        /// </summary>
        public const string ChartVisualTradingInvalidPrice = "chart.visualTrading.Invalid price";

        public const string ChartTemplateListCreateTemplateTooltip = "chart.TemplateList.CreateTemplate.Tooltip";
        public const string ChartTemplateListCreateTemplate = "chart.TemplateList.CreateTemplate";
        public const string ChartTemplateListTemplateName = "chart.TemplateList.TemplateName";
        public const string ChartTemplateListTemplateNotValid = "chart.TemplateList.TemplateNotValid";
        public const string ChartTemplateListRemoveTemplate = "chart.TemplateList.RemoveTemplate";
        public const string ChartTemplateListRemoveTemplateTooltip = "chart.TemplateList.RemoveTemplate.Tooltip";
        public const string ChartTemplateListRenameTemplateTooltip = "chart.TemplateList.RenameTemplate.Tooltip";
        public const string ChartTemplateListResaveTemplateTooltip = "chart.TemplateList.ResaveTemplate.Tooltip";


        /// <summary>
        /// Several values in this group end in phrases with spaces and trailing dots, while the
        /// constant names drop them. For example, "panels.BasketOrder.BasketOrderListCtrl.Create
        /// Failed" maps to PanelsBasketOrderListCtrlCreateFailed. The names also skip the
        /// "BasketOrder" segment that the values carry. Note the plural "panels." prefix, which
        /// differs from the singular "panel." used elsewhere.
        /// </summary>
        public const string PanelsBasketOrderListCtrlAlreadyExists = "panels.BasketOrder.BasketOrderListCtrl.alredy exists..";
        public const string PanelsBasketOrderListCtrlCaptionError = "panels.BasketOrder.BasketOrderListCtrl.Caption.Error";
        public const string PanelsBasketOrderListCtrlCreateFailed = "panels.BasketOrder.BasketOrderListCtrl.Create Failed";
        public const string PanelsBasketOrderListCtrlSaveFailed = "panels.BasketOrder.BasketOrderListCtrl.Save Failed";
        public const string PanelsBasketOrderListCtrlRename = "panels.BasketOrder.BasketOrderListCtrl.Rename";
        public const string PanelsBasketOrderListCtrlRemove = "panels.BasketOrder.BasketOrderListCtrl.Remove";

        /// <summary>
        /// The constant names here start with CorporateAction, but the values start with
        /// "corporateActionType.". The name alone does not spell out the value's prefix.
        /// </summary>
        public const string CorporateActionBonusIssue = "corporateActionType.BonusIssue";
        public const string CorporateActionStockDividends = "corporateActionType.StockDividends";
        public const string CorporateActionSpinOff = "corporateActionType.SpinOff";
        public const string CorporateActionRightsIssue = "corporateActionType.RightsIssue";

        /// <summary>
        /// These names follow the common rule of removing the dots and capitalizing each segment.
        /// For example, "screen.ImportAccountOperations.Account" becomes
        /// ScreenImportAccountOperationsAccount. The names keep a "Label" ending only where the
        /// value's last segment has one.
        /// </summary>
        public const string ScreenImportAccountOperationsCreatedAtLabel = "screen.ImportAccountOperations.CreatedAtLabel";
        public const string ScreenImportAccountOperationsSettlementDateLabel = "screen.ImportAccountOperations.SettlementDateLabel";
        public const string ScreenImportAccountOperationsOrderIdLabel = "screen.ImportAccountOperations.OrderIdLabel";
        public const string ScreenImportAccountOperationsTradeIdLabel = "screen.ImportAccountOperations.TradeIdLabel";
        public const string ScreenImportAccountOperationsCounterSummLabel = "screen.ImportAccountOperations.CounterSummLabel";
        public const string ScreenImportAccountOperationsCounterAccountLabel = "screen.ImportAccountOperations.CounterAccountLabel";
        public const string ScreenImportAccountOperationsBasisLabel = "screen.ImportAccountOperations.BasisLabel";
        public const string ScreenImportAccountOperationsSummLabel = "screen.ImportAccountOperations.SummLabel";
        public const string ScreenImportAccountOperationsOperationLabel = "screen.ImportAccountOperations.OperationLabel";
        public const string ScreenImportAccountOperationsAccount = "screen.ImportAccountOperations.Account";
        public const string ScreenImportAccountOperationsSettlementSystem = "screen.ImportAccountOperations.SettlementSystem";
        public const string ScreenImportAccountOperationsSessionId = "screen.ImportAccountOperations.SessionId";
        public const string ScreenImportAccountOperationsPositionId = "screen.ImportAccountOperations.PositionId";


        /// <summary>
        /// Position-import fields, one key per field, each adding a single last segment to
        /// "screen.ImportPositions.". Each name again mirrors its value segment by segment.
        /// </summary>
        public const string ScreenImportPositionsAccount = "screen.ImportPositions.Account";
        public const string ScreenImportPositionsSymbol = "screen.ImportPositions.Symbol";
        public const string ScreenImportPositionsRoute = "screen.ImportPositions.Route";
        public const string ScreenImportPositionsPrice = "screen.ImportPositions.Price";
        public const string ScreenImportPositionsOpenTime = "screen.ImportPositions.OpenTime";
        public const string ScreenImportPositionsSide = "screen.ImportPositions.Side";
        public const string ScreenImportPositionsAmount = "screen.ImportPositions.Amount";
        public const string ScreenImportPositionsPowerOfAttorney = "screen.ImportPositions.PowerOfAttorney";
        public const string ScreenImportPositionsOrderAlgorithm = "screen.ImportPositions.OrderAlgorithm";
        public const string ScreenImportPositionsOnBehalfOf = "screen.ImportPositions.OnBehalfOf";
        public const string ScreenImportPositionsReceivedBy = "screen.ImportPositions.ReceivedBy";
        public const string ScreenImportPositionsCommission = "screen.ImportPositions.Commission";
        public const string ScreenImportPositionsSpread = "screen.ImportPositions.Spread";
        public const string ScreenImportPositionsCounterparty = "screen.ImportPositions.Counterparty";
        public const string ScreenImportPositionsExchange = "screen.ImportPositions.Exchange";
        public const string ScreenImportPositionsCrossRate = "screen.ImportPositions.CrossRate";

        /// <summary>
        /// These values begin with "InstrumentDetailsPanel." and have no lower-case area segment in
        /// front, unlike most other groups. The ExtField keys add one more segment ("ExtField")
        /// before the field name.
        /// </summary>
        public const string InstrumentDetailsPanelClosed = "InstrumentDetailsPanel.Closed";
        public const string InstrumentDetailsPanelExchange = "InstrumentDetailsPanel.Exchange";
        public const string InstrumentDetailsPanelExchangeTrading = "InstrumentDetailsPanel.ExchangeTrading";
        public const string InstrumentDetailsPanelExchangeMarketData = "InstrumentDetailsPanel.ExchangeMarketData";
        public const string InstrumentDetailsPanelExtFieldTradingUnit = "InstrumentDetailsPanel.ExtField.TradingUnit";
        public const string InstrumentDetailsPanelExtFieldPriceQuoteUnit = "InstrumentDetailsPanel.ExtField.PriceQuoteUnit";
        public const string InstrumentDetailsPanelExtFieldDeliveryUnit = "InstrumentDetailsPanel.ExtField.DeliveryUnit";
        public const string InstrumentDetailsPanelExtFieldLotSize = "InstrumentDetailsPanel.ExtField.LotSize";
        public const string InstrumentDetailsPanelExtFieldTenderPeriodStartDate = "InstrumentDetailsPanel.ExtField.TenderPeriodStartDate";
        public const string InstrumentDetailsPanelExtFieldTenderPeriodEndDate = "InstrumentDetailsPanel.ExtField.TenderPeriodEndDate";

        /// <summary>
        /// A parent key followed by its option keys. Each option key extends the parent by one
        /// segment: "InstrumentDetailsPanel.OptionExerciseStyle" plus ".European" gives the first
        /// child.
        /// </summary>
        public const string InstrumentDetailsPanelOptionExerciseStyle = "InstrumentDetailsPanel.OptionExerciseStyle";
        public const string InstrumentDetailsPanelOptionExerciseStyleEuropean = "InstrumentDetailsPanel.OptionExerciseStyle.European";
        public const string InstrumentDetailsPanelOptionExerciseStyleAmerican = "InstrumentDetailsPanel.OptionExerciseStyle.American";
        public const string InstrumentDetailsPanelOptionExerciseStyleBrazilian = "InstrumentDetailsPanel.OptionExerciseStyle.Brazilian";

        /// <summary>
        /// Fee and rebate labels share the InstrumentDetailsPanel prefix. The names copy each
        /// value's last segment letter for letter, so a name and its value keep the same spelling.
        /// </summary>
        public const string InstrumentDetailsPanelPerLot = "InstrumentDetailsPanel.PerLot";
        public const string InstrumentDetailsPanelOrderPerLot = "InstrumentDetailsPanel.OrderPerLot";
        public const string InstrumentDetailsPanelPerFill = "InstrumentDetailsPanel.PerFill";
        public const string InstrumentDetailsPanelPerTransaction = "InstrumentDetailsPanel.PerTransaction";
        public const string InstrumentDetailsPanelPerPhoneTransaction = "InstrumentDetailsPanel.PerPhoneTransaction";
        public const string InstrumentDetailsPanelPerVolume = "InstrumentDetailsPanel.PerVolume";
        public const string InstrumentDetailsPanelPerOrderVolume = "InstrumentDetailsPanel.PerOrderVolume";
        public const string InstrumentDetailsPanelVat = "InstrumentDetailsPanel.VAT";
        public const string InstrumentDetailsPanelVolumeWithMinPD = "InstrumentDetailsPanel.VolumeWithMinPD";
        public const string InstrumentDetailsPanelVolume = "InstrumentDetailsPanel.Volume";
        public const string InstrumentDetailsPanelOrderVolume = "InstrumentDetailsPanel.OrderVolume";
        public const string InstrumentDetailsPanelOptionExercise = "InstrumentDetailsPanel.OptionExercise";
        /// <summary>
        /// This key has its own "OrderEntry.InfoBlock." prefix and a space in its last segment
        /// ("Total fee"), even though it sits among the InstrumentDetailsPanel keys. Other
        /// OrderEntry.InfoBlock keys appear further down.
        /// </summary>
        public const string OrderEntryInfoBlockTotalFee = "OrderEntry.InfoBlock.Total fee";
        public const string InstrumentDetailsPanelAddLiqudityRebatePerLot = "InstrumentDetailsPanel.AddLiqudityRebatePerLot";
        public const string InstrumentDetailsPanelAddLiqudityRebateOrderPerLot = "InstrumentDetailsPanel.AddLiqudityRebateOrderPerLot";
        public const string InstrumentDetailsPanelAddLiqudityRebatePerVolume = "InstrumentDetailsPanel.AddLiqudityRebatePerVolume";
        public const string InstrumentDetailsPanelRemoveLiqudityRebatePerLot = "InstrumentDetailsPanel.RemoveLiqudityRebatePerLot";
        public const string InstrumentDetailsPanelRemoveLiqudityRebateOrderPerLot = "InstrumentDetailsPanel.RemoveLiqudityRebateOrderPerLot";
        public const string InstrumentDetailsPanelRemoveLiqudityRebatePerVolume = "InstrumentDetailsPanel.RemoveLiqudityRebatePerVolume";
        public const string InstrumentDetailsPanelShortPostionInterest = "InstrumentDetailsPanel.ShortPostionInterest";
        public const string InstrumentDetailsPanelShortComissionInfo = "InstrumentDetailsPanel.ShortComissionInfo";



        /// <summary>
        /// Single key with its own "ExchangeId." prefix.
        /// </summary>
        public const string ExchangeIdAll = "ExchangeId.All";

        /// <summary>
        /// The value prefix "Externalpanels." has a lower-case "p". Description keys append
        /// ".descr" to an item key; for example, "...Item.LosersSymbols" gains ".descr" and the
        /// name gains "Descr".
        /// </summary>
        public const string ExternalpanelsGainersLosersListHeader = "Externalpanels.GainersLosersList.Header";
        public const string ExternalpanelsGainersLosersListItemLosersSymbols = "Externalpanels.GainersLosersList.Item.LosersSymbols";
        public const string ExternalpanelsGainersLosersListItemLosersSymbolsDescr = "Externalpanels.GainersLosersList.Item.LosersSymbols.descr";
        public const string ExternalpanelsGainersLosersListItemGainersSymbols = "Externalpanels.GainersLosersList.Item.GainersSymbols";
        public const string ExternalpanelsGainersLosersListItemGainersSymbolsDescr = "Externalpanels.GainersLosersList.Item.GainersSymbols.descr";
        public const string ExternalpanelsGainersLosersListItemChangeGainersDescr = "Externalpanels.GainersLosersList.Item.ChangeGainers.descr";
        public const string ExternalpanelsGainersLosersListItemChangeLosersDescr = "Externalpanels.GainersLosersList.Item.ChangeLosers.descr";
        public const string ExternalpanelsGainersLosersListItemChange = "Externalpanels.GainersLosersList.Item.Change";
        public const string ExternalpanelsGainersLosersListItemLast = "Externalpanels.GainersLosersList.Item.Last";
        /// <summary>
        /// The same "Externalpanels." prefix is used for a different panel, so the second segment,
        /// not the prefix, tells these panels apart.
        /// </summary>
        public const string ExternalpanelsStatementReportPanelHeader = "Externalpanels.StatementReportPanel.Header";


        /// <summary>
        /// High/low list keys mirror the gainers/losers layout: one Header key, then Item keys that
        /// add one segment each.
        /// </summary>
        public const string ExternalpanelsHighLowListHeader = "Externalpanels.HighLowList.Header";
        public const string ExternalpanelsHighLowListItemChange = "Externalpanels.HighLowList.Item.Change";
        public const string ExternalpanelsHighLowListItemChangePr = "Externalpanels.HighLowList.Item.ChangePr";
        public const string ExternalpanelsHighLowListItemPrice = "Externalpanels.HighLowList.Item.Price";
        public const string ExternalpanelsHighLowListItemTime = "Externalpanels.HighLowList.Item.Time";

        /// <summary>
        /// The value equals the constant's own name and has no dot, so it does not follow the
        /// area-prefix layout.
        /// </summary>
        public const string EvoCode = "EvoCode";
        public const string Copyright = "© 2017-2023 VeldeLix Global LTD.";


        /// <summary>
        /// Context-menu keys under "panel.menu.". Panel-specific menu keys such as
        /// "panel.orders.menu." appear further down.
        /// </summary>
        public const string PanelMenuGroupBy = "panel.menu.GroupBy";
        public const string PanelMenuPrint = "panel.menu.Print";
        public const string PanelMenuColumnsManager = "panel.menu.ColumnsManager";


        /// <summary>
        /// Chart keys mix prefixes. The first info-window value is "chart.infowindow.infoWindow",
        /// with a lower-case "w" in the second segment, while the display-variant values use
        /// "chart.infoWindow.". These are different strings.
        /// </summary>
        public const string PanelAdvancedChart = "panel.advancedChart";
        public const string PanelAdvancedChartTradingLimiting = "panel.advancedChart.TradingLimiting";
        public const string ChartInfoWindow = "chart.infowindow.infoWindow";
        public const string ChartInfoWindowDisplayVariantsAttachedToCursor = "chart.infoWindow.displayVariants.AttachedToCursor";
        public const string ChartInfoWindowDisplayVariantsSeparateWindow = "chart.infoWindow.displayVariants.SeparateWindow";
        public const string ChartInfoWindowDisplayVariantsHidden = "chart.infoWindow.displayVariants.Hidden";

        /// <summary>
        /// Chart view and grid keys. The "chart.mainlayer." grid keys (time, price, percent,
        /// balance, returns) and the crosshair key each add one segment.
        /// </summary>
        public const string ChartLayerManager = "chart.layerManager";
        public const string ChartView = "chart.view";
        public const string ChartRefresh = "chart.refresh";
        public const string ChartMainlayerGridTime = "chart.mainlayer.gridTime";
        public const string ChartMainlayerGridPrice = "chart.mainlayer.gridPrice";
        public const string ChartMainlayerGridPercent = "chart.mainlayer.gridPercent";
        public const string ChartMainlayerGridBalance = "chart.mainlayer.gridBalance";
        public const string ChartMainlayerGridReturns = "chart.mainlayer.gridReturns";
        public const string ChartMainlayerCrosshair = "chart.mainlayer.crosshair";
        public const string ChartHeadCharttype = "chart.head.charttype";
        /// <summary>
        /// The chart-type keys use all lower-case last segments, and the names Pascal-case them.
        /// For example, "chart.tool.dotline" becomes ChartToolDotLine and "chart.tool.linesbreak"
        /// becomes ChartToolLinesBreak.
        /// </summary>
        public const string ChartToolLine = "chart.tool.line";
        public const string ChartToolBar = "chart.tool.bar";
        public const string ChartToolCandle = "chart.tool.candle";
        public const string ChartToolDot = "chart.tool.dot";
        public const string ChartToolDotLine = "chart.tool.dotline";
        public const string ChartToolForest = "chart.tool.forest";
        public const string ChartToolSolid = "chart.tool.solid";
        public const string ChartToolTicTac = "chart.tool.tictac";
        public const string ChartToolKagi = "chart.tool.kagi";
        public const string ChartToolLinesBreak = "chart.tool.linesbreak";
        public const string ChartToolRenko = "chart.tool.renko";
        public const string ChartToolCluster = "chart.tool.cluster";
        public const string ChartToolProfile = "chart.tool.profile";


        /// <summary>
        /// The short name PanelAdvancedSymbolLookup covers the longer value prefix
        /// "panel.AdvancedSymbolLookupDropDownForm.exchangeComboBox.". Two of the last segments
        /// hold spaces ("All exchanges", "No exchanges").
        /// </summary>
        public const string PanelAdvancedSymbolLookupAllExchanges = "panel.AdvancedSymbolLookupDropDownForm.exchangeComboBox.All exchanges";
        public const string PanelAdvancedSymbolLookupNoExchanges = "panel.AdvancedSymbolLookupDropDownForm.exchangeComboBox.No exchanges";
        public const string PanelAdvancedSymbolLookupExchanges = "panel.AdvancedSymbolLookupDropDownForm.exchangeComboBox.exchanges";

        
        /// <summary>
        /// Order-entry keys use three distinct prefixes: "panel.neworder", "panel.newOrderEntry."
        /// and "panel.OrderEntry.". A further "panel.orderEntry" key appears near the end. They
        /// differ in case and wording, so they are separate keys.
        /// </summary>
        public const string PanelNewOrder = "panel.neworder";
        public const string PanelOrderEntryStopLimitInsteadStopTooltip = "panel.OrderEntry.StopLimitInsteadStop.Tooltip";
        public const string PanelNewOrderEntryStopLossLimit = "panel.newOrderEntry.stopLossLimit";
        public const string PanelNewOrderEntryStopLossLimitNumericToolTip = "panel.newOrderEntry.stopLossLimitNumeric.ToolTip";
        /// <summary>
        /// The offset variants append ".offset" to the stop-loss-limit label and tooltip keys. The
        /// names instead append "Offset" to the end of each identifier.
        /// </summary>
        public const string PanelNewOrderEntryStopLossLimitOffset = "panel.newOrderEntry.stopLossLimit.offset";
        public const string PanelNewOrderEntryStopLossLimitNumericToolTipOffset = "panel.newOrderEntry.stopLossLimitNumeric.ToolTip.offset";
        public const string PanelNewOrderEntryPlaceOrderButtonDialogMode = "panel.newOrderEntry.placeOrderButtonDialogMode";
        /// <summary>
        /// Position-size-calculator keys nest under "panel.OrderEntry.PositionSizeCalculator.".
        /// Sub-keys add Button, Info, Type and risk segments below it.
        /// </summary>
        public const string PanelOrderEntryPositionSizeCalculator = "panel.OrderEntry.PositionSizeCalculator";
        public const string PanelOrderEntryPositionSizeCalculatorButtonTooltip = "panel.OrderEntry.PositionSizeCalculator.Button.Tooltip";
        public const string PanelOrderEntryPositionSizeCalculatorSlNotAllowed = "panel.OrderEntry.PositionSizeCalculator.SLNotAllowed";
        public const string PanelOrderEntryPositionSizeCalculatorInfo = "panel.OrderEntry.PositionSizeCalculator.Info";
        public const string PanelOrderEntryPositionSizeCalculatorInfoLink = "panel.OrderEntry.PositionSizeCalculator.Info.Link";
        public const string PanelOrderEntryPositionSizeCalculatorInfoLinkText = "panel.OrderEntry.PositionSizeCalculator.Info.LinkText";
        public const string PanelOrderEntryPositionSizeCalculatorInfoLinkTextAlt = "panel.OrderEntry.PositionSizeCalculator.Info.LinkText";
        public const string PanelOrderEntryPositionSizeCalculatorTypeFixed = "panel.OrderEntry.PositionSizeCalculator.Type.Fixed";
        public const string PanelOrderEntryPositionSizeCalculatorTypePercentage = "panel.OrderEntry.PositionSizeCalculator.Type.Percentage";
        public const string PanelOrderEntryPositionSizeCalculatorAccountRisk = "panel.OrderEntry.PositionSizeCalculator.AccountRisk";
        public const string PanelOrderEntryPositionSizeCalculatorAccountRiskTooltip = "panel.OrderEntry.PositionSizeCalculator.AccountRisk.Tooltip";
        public const string PanelOrderEntryPositionSizeCalculatorPercentageRisk = "panel.OrderEntry.PositionSizeCalculator.PercentageRisk";
        public const string PanelOrderEntryPositionSizeCalculatorCashRisk = "panel.OrderEntry.PositionSizeCalculator.CashRisk";
        /// <summary>
        /// Snapshot keys for order entry, with a "GetSnapshot" label and separate tooltip keys for
        /// getting and refreshing.
        /// </summary>
        public const string PanelOrderEntryOeSnapshotDelayedData = "panel.OrderEntry.OeSnapshot.DelayedData";
        public const string PanelOrderEntryOeSnapshotGetSnapshot = "panel.OrderEntry.OeSnapshot.GetSnapshot";
        public const string PanelOrderEntryOeSnapshotGetSnapshotTooltip = "panel.OrderEntry.OeSnapshot.GetSnapshot.Tooltip";
        public const string PanelOrderEntryOeSnapshotRefreshSnapshotTooltip = "panel.OrderEntry.OeSnapshot.RefreshSnapshot.Tooltip";
        /// <summary>
        /// Further "OrderEntry.InfoBlock." keys. One more key with this prefix, whose value holds
        /// an extra "2" segment, appears among the account keys.
        /// </summary>
        public const string OrderEntryInfoBlockHidePerLot = "OrderEntry.InfoBlock.HidePerLot";
        public const string OrderEntryInfoBlockHideOrderPerLot = "OrderEntry.InfoBlock.HideOrderPerLot";


        /// <summary>
        /// A toolbar-toggle key for the orders panel. A matching "panel.positions.menu.ShowToolbar"
        /// key appears in the internal positions group.
        /// </summary>
        public const string PanelOrdersMenuShowToolbar = "panel.orders.menu.ShowToolbar";


        public const string PanelAutochartist = "panel.autochartist";
        /// <summary>
        /// A time-and-sales key. Another "panel.timeSales." key appears further down as an internal
        /// member.
        /// </summary>
        public const string PanelTimeSalesMenuName = "panel.timeSales.MenuName";


        /// <summary>
        /// Scalper keys: the panel key and one nested render option three segments deep.
        /// </summary>
        public const string PanelScalper = "panel.scalper";
        public const string PanelScalperMarketDepthChartRenderCollapseSpread = "panel.scalper.marketDepthChartRender.CollapseSpread";


        /// <summary>
        /// This group mixes "panel." and "ribbon.tools." values, and the names do not always mirror
        /// them. For example, "panel.LadderViewPanel" maps to PanelLadderView.
        /// </summary>
        public const string PanelLadderView = "panel.LadderViewPanel";
        public const string PanelOptionTrader = "panel.OptionTrader";
        public const string RibbonToolsGrid = "ribbon.tools.grid";
        public const string PanelNewMatrix = "panel.newMatrix";
        public const string PanelAggressorBalancePanel = "panel.aggressorBalancePanel";

        
        public const string RibbonToolsInstrumentPortfolio = "ribbon.tools.instrumentPortfolio";


        /// <summary>
        /// Market-consensus keys nest under "panel.Algorithm.MarketConsensus.". The TopLong and
        /// TopShort keys each have a "...Symbols" companion.
        /// </summary>
        public const string PanelAlgorithmMarketConsensus = "panel.Algorithm.MarketConsensus";
        public const string PanelAlgorithmMarketConsensusTopLong = "panel.Algorithm.MarketConsensus.TopLong";
        public const string PanelAlgorithmMarketConsensusTopShort = "panel.Algorithm.MarketConsensus.TopShort";
        public const string PanelAlgorithmMarketConsensusExpertChoice = "panel.Algorithm.MarketConsensus.ExpertChoice";
        public const string PanelAlgorithmMarketConsensusPercentLongTooltip = "panel.Algorithm.MarketConsensus.PercentLongTooltip";
        public const string PanelAlgorithmMarketConsensusPercentShortTooltip = "panel.Algorithm.MarketConsensus.PercentShortTooltip";
        public const string PanelAlgorithmMarketConsensusTopLongSymbols = "panel.Algorithm.MarketConsensus.TopLongSymbols";
        public const string PanelAlgorithmMarketConsensusTopShortSymbols = "panel.Algorithm.MarketConsensus.TopShortSymbols";
        public const string RibbonToolsAlgotrader = "ribbon.tools.algotrader";
        /// <summary>
        /// The last segment of this value is upper case with an underscore, while the name
        /// Pascal-cases it without the underscore.
        /// </summary>
        public const string AdditionalPropertyFunctionBindedOrders = "AdditionalProperty.FUNCTION_BINDEDORDERS";
        /// <summary>
        /// A run of chart keys for timeframe-selector entries and main-layer items, listed without
        /// blank-line grouping. "chart.mainlayer.vwap" pairs with a ".Tooltip" key.
        /// </summary>
        public const string ChartTimeframeselectorCluster = "chart.timeframeselector.cluster";
        public const string ChartTimeframeselectorMarketProfile = "chart.timeframeselector.marketProfile";
        public const string PanelAllPriceName = "panel.AllPrice.Name";
        public const string ChartVolumeProfileName = "chart.volumeProfile.Name";
        public const string ChartBarStatiticsName = "chart.barStatitics.Name";
        public const string ChartMainlayerVolume = "chart.mainlayer.volume";
        public const string ChartTimeAndSalesBarAnalysisName = "chart.timeAndSalesBarAnalysis.Name";
        public const string ChartBarPatternName = "chart.barPattern.Name";
        public const string ChartMainlayerVwap = "chart.mainlayer.vwap";
        public const string ChartMainlayerVwapTooltip = "chart.mainlayer.vwap.Tooltip";
        public const string PropertyTickLevel2ShowMarketData = "property.tickLevel2.ShowMarketData";
        public const string ChartTimeframeselectorVolumeDots = "chart.timeframeselector.VolumeDots";
        /// <summary>
        /// Dividends-calendar keys: the panel key, table-column keys under ".DividendsTableItem.",
        /// and renderer keys under ".AdvancedChartDividendsRenderer.". One name reads ExDate where
        /// its value reads "EXDate".
        /// </summary>
        public const string PanelDividendsCalendar = "panel.DividendsCalendar";
        public const string PanelDividendsCalendarShares = "panel.DividendsCalendar.Shares";
        public const string PanelDividendsCalendarDividendsTableItemSymbol = "panel.DividendsCalendar.DividendsTableItem.Symbol";
        public const string PanelDividendsCalendarDividendsTableItemDescription = "panel.DividendsCalendar.DividendsTableItem.Description";
        public const string PanelDividendsCalendarDividendsTableItemExchange = "panel.DividendsCalendar.DividendsTableItem.Exchange";
        public const string PanelDividendsCalendarDividendsTableItemAnnouncementDate = "panel.DividendsCalendar.DividendsTableItem.AnnouncementDate";
        public const string PanelDividendsCalendarDividendsTableItemDeclarationDate = "panel.DividendsCalendar.DividendsTableItem.DeclarationDate";
        public const string PanelDividendsCalendarDividendsTableItemExDate = "panel.DividendsCalendar.DividendsTableItem.EXDate";
        public const string PanelDividendsCalendarDividendsTableItemRecordDate = "panel.DividendsCalendar.DividendsTableItem.RecordDate";
        public const string PanelDividendsCalendarDividendsTableItemPaymentDate = "panel.DividendsCalendar.DividendsTableItem.PaymentDate";
        public const string PanelDividendsCalendarDividendsTableItemDividends = "panel.DividendsCalendar.DividendsTableItem.Dividends";
        public const string PanelDividendsCalendarDividendsTableItemTaxation = "panel.DividendsCalendar.DividendsTableItem.Taxation";
        public const string PanelDividendsCalendarAdvancedChartDividendsRendererD = "panel.DividendsCalendar.AdvancedChartDividendsRenderer.D";
        public const string PanelDividendsCalendarAdvancedChartDividendsRendererAmount = "panel.DividendsCalendar.AdvancedChartDividendsRenderer.Amount";
        public const string PanelDividendsCalendarAdvancedChartDividendsRendererDividendPaymentHistory = "panel.DividendsCalendar.AdvancedChartDividendsRenderer.DividendPaymentHistory";



        /// <summary>
        /// Values spell the abbreviation in upper case ("IPOCalendar", "IPOUpcomingItem"), while
        /// names use "Ipo". Calendar-type keys (Upcoming, Listed) select between the upcoming-item
        /// and listed-item column sets below.
        /// </summary>
        public const string PanelIpoCalendar = "panel.IPOCalendar";
        public const string PanelIpoCalendarCalendarTypeUpcoming = "panel.IPOCalendar.CalendarType.Upcoming";
        public const string PanelIpoCalendarCalendarTypeListed = "panel.IPOCalendar.CalendarType.Listed";
        public const string PanelIpoCalendarIpoUpcomingItemSymbol = "panel.IPOCalendar.IPOUpcomingItem.Symbol";
        public const string PanelIpoCalendarIpoUpcomingItemName = "panel.IPOCalendar.IPOUpcomingItem.Name";
        public const string PanelIpoCalendarIpoUpcomingItemIpoMaxPrice = "panel.IPOCalendar.IPOUpcomingItem.IPOMaxPrice";
        public const string PanelIpoCalendarIpoUpcomingItemIpoMinPrice = "panel.IPOCalendar.IPOUpcomingItem.IPOMinPrice";
        public const string PanelIpoCalendarIpoUpcomingItemCurrency = "panel.IPOCalendar.IPOUpcomingItem.Currency";
        public const string PanelIpoCalendarIpoUpcomingItemListingDate = "panel.IPOCalendar.IPOUpcomingItem.ListingDate";
        public const string PanelIpoCalendarIpoUpcomingItemExchangeName = "panel.IPOCalendar.IPOUpcomingItem.ExchangeName";
        /// <summary>
        /// Seven weekday keys, Sunday through Saturday in that order, each adding one segment to
        /// "panel.IPOCalendar.IPOWeekItem.".
        /// </summary>
        public const string PanelIpoCalendarIpoWeekItemSunday = "panel.IPOCalendar.IPOWeekItem.Sunday";
        public const string PanelIpoCalendarIpoWeekItemMonday = "panel.IPOCalendar.IPOWeekItem.Monday";
        public const string PanelIpoCalendarIpoWeekItemTuesday = "panel.IPOCalendar.IPOWeekItem.Tuesday";
        public const string PanelIpoCalendarIpoWeekItemWednesday = "panel.IPOCalendar.IPOWeekItem.Wednesday";
        public const string PanelIpoCalendarIpoWeekItemThursday = "panel.IPOCalendar.IPOWeekItem.Thursday";
        public const string PanelIpoCalendarIpoWeekItemFriday = "panel.IPOCalendar.IPOWeekItem.Friday";
        public const string PanelIpoCalendarIpoWeekItemSaturday = "panel.IPOCalendar.IPOWeekItem.Saturday";
        public const string PanelIpoCalendarMonthCalendarDay = "panel.IPOCalendar.MonthCalendar.Day";
        public const string PanelIpoCalendarMonthCalendarWeek = "panel.IPOCalendar.MonthCalendar.Week";
        public const string PanelIpoCalendarIpoListedItemSymbol = "panel.IPOCalendar.IPOListedItem.Symbol";
        public const string PanelIpoCalendarIpoListedItemName = "panel.IPOCalendar.IPOListedItem.Name";
        public const string PanelIpoCalendarIpoListedItemListingDate = "panel.IPOCalendar.IPOListedItem.ListingDate";
        public const string PanelIpoCalendarIpoListedItemInitPrice = "panel.IPOCalendar.IPOListedItem.InitPrice";
        public const string PanelIpoCalendarIpoListedItemPrice = "panel.IPOCalendar.IPOListedItem.Price";
        public const string PanelIpoCalendarIpoListedItemSinceIpo = "panel.IPOCalendar.IPOListedItem.SinceIpo";
        public const string PanelIpoCalendarIpoListedItemFirstDayChange = "panel.IPOCalendar.IPOListedItem.FirstDayChange";
        public const string PanelIpoCalendarIpoListedItemCurrency = "panel.IPOCalendar.IPOListedItem.Currency";
        public const string PanelIpoCalendarIpoListedItemExchangeName = "panel.IPOCalendar.IPOListedItem.ExchangeName";
        /// <summary>
        /// These last segments start with a digit. The names move the number to the end, so
        /// "IPOListedItem.30dRanking" maps to PanelIpoCalendarIpoListedItemRanking30d.
        /// </summary>
        public const string PanelIpoCalendarIpoListedItemRanking30d = "panel.IPOCalendar.IPOListedItem.30dRanking";
        public const string PanelIpoCalendarIpoListedItemRanking60d = "panel.IPOCalendar.IPOListedItem.60dRanking";
        public const string PanelIpoCalendarIpoListedItemRanking120d = "panel.IPOCalendar.IPOListedItem.120dRanking";



        public const string PanelTradingCentral = "panel.tradingCentral";
        /// <summary>
        /// Term keys sit one segment below the Term label key. The upper-case segments "ST" and
        /// "MT" become "St" and "Mt" in the names.
        /// </summary>
        public const string PanelTradingCentralTerm = "panel.tradingCentral.Term";
        public const string PanelTradingCentralDays = "panel.tradingCentral.Days";
        public const string PanelTradingCentralLastOnly = "panel.tradingCentral.LastOnly";
        public const string PanelTradingCentralOpenAllSignals = "panel.tradingCentral.OpenAllSignals";
        public const string PanelTradingCentralTermAll = "panel.tradingCentral.Term.All";
        public const string PanelTradingCentralTermIntraday = "panel.tradingCentral.Term.Intraday";
        public const string PanelTradingCentralTermSt = "panel.tradingCentral.Term.ST";
        public const string PanelTradingCentralTermMt = "panel.tradingCentral.Term.MT";
        public const string PanelTradingCentralTechnicalAnalysis = "panel.tradingCentral.TechnicalAnalysis";
        public const string PanelTradingCentralTechnicalAlerts = "panel.tradingCentral.TechnicalAlerts";
        public const string PanelTradingCentralCandlestickPatterns = "panel.tradingCentral.CandlestickPatterns";
        public const string PanelTradingCentralScreenButton = "panel.tradingCentral.ScreenButton";
        /// <summary>
        /// Info keys under the same panel prefix add one segment each below ".Info.".
        /// </summary>
        public const string PanelTradingCentralInfoOurPreference = "panel.tradingCentral.Info.OurPreference";
        public const string PanelTradingCentralInfoAltScenario = "panel.tradingCentral.Info.AltScenario";
        public const string PanelTradingCentralInfoTitle = "panel.tradingCentral.Info.Title";
        public const string PanelTradingCentralInfoDate = "panel.tradingCentral.Info.Date";
        public const string PanelTradingCentralInfoPeriod = "panel.tradingCentral.Info.Period";
        public const string PanelTradingCentralInfoPivot = "panel.tradingCentral.Info.Pivot";
        public const string PanelTradingCentralInfoLast = "panel.tradingCentral.Info.Last";
        public const string PanelTradingCentralInfoResistances = "panel.tradingCentral.Info.Resistances";
        public const string PanelTradingCentralInfoSupports = "panel.tradingCentral.Info.Supports";
        public const string PanelTradingCentralInfoCandlestickName = "panel.tradingCentral.Info.CandlestickName";
        public const string PanelTradingCentralInfoTrend = "panel.tradingCentral.Info.Trend";
        public const string PanelTradingCentralInfoLastPrice = "panel.tradingCentral.Info.LastPrice";
        public const string PanelTradingCentralInfoInvalidationPrice = "panel.tradingCentral.Info.InvalidationPrice";
        public const string PanelTradingCentralInfoComment = "panel.tradingCentral.Info.Comment";
        public const string PanelTradingCentralInfoExpectedMovePr = "panel.tradingCentral.Info.ExpectedMovePr";


        /// <summary>
        /// A column key for the Assets quick table. A second Assets column key appears further down
        /// as an internal member.
        /// </summary>
        public const string PanelAssetsQuickTableColumnExchangeTrading = "panel.Assets.QuickTable.Column.ExchangeTrading";


        /// <summary>
        /// The trades keys share most of their last segments with the OrderBook group below. Only
        /// the second key differs: "ExternalPrice" here, "StopPrice" there.
        /// </summary>
        public const string PanelNewTradesPrice = "panel.NewTrades.Price";
        public const string PanelNewTradesExternalPrice = "panel.NewTrades.ExternalPrice";
        public const string PanelNewTradesBought = "panel.NewTrades.Bought";
        public const string PanelNewTradesSold = "panel.NewTrades.Sold";
        public const string PanelNewTradesStrikePrice = "panel.NewTrades.StrikePrice";
        public const string PanelNewTradesExchangeTrading = "panel.NewTrades.ExchangeTrading";
        public const string PanelNewTradesSpreadId = "panel.NewTrades.SpreadId";
        public const string PanelNewTradesSpreadName = "panel.NewTrades.SpreadName";
        public const string PanelNewTradesDescription = "panel.NewTrades.Description";

        /// <summary>
        /// Besides the columns, the position-balance keys include four menu keys ending in
        /// showChartMI, showMDMI, showTSMI and showOEMI. The same four appear under the watchlist,
        /// orders and positions prefixes, with upper-case "MI" kept in the names.
        /// </summary>
        public const string PanelPositionBalanceEverOpen = "panel.PositionBalance.EverOpen";
        public const string PanelPositionBalanceCurPrice = "panel.PositionBalance.CurPrice";
        public const string PanelPositionBalanceAverageBuy = "panel.PositionBalance.AverageBuy";
        public const string PanelPositionBalanceAverageSell = "panel.PositionBalance.AverageSell";
        public const string PanelPositionBalanceStrikePrice = "panel.PositionBalance.StrikePrice";
        public const string PanelPositionBalanceSymbolType = "panel.PositionBalance.SymbolType";
        public const string PanelPositionBalanceShowChartMI = "panel.PositionBalance.showChartMI";
        public const string PanelPositionBalanceShowMDMI = "panel.PositionBalance.showMDMI";
        public const string PanelPositionBalanceShowTSMI = "panel.PositionBalance.showTSMI";
        public const string PanelPositionBalanceShowOEMI = "panel.PositionBalance.showOEMI";

        /// <summary>
        /// Products keys: tabs, filters, and subscribe/unsubscribe popups. Each popup has a message
        /// key and a "...Caption" key, and unsubscribe has an extra warning key.
        /// </summary>
        public const string PanelProducts = "panel.Products";
        public const string PanelProductsEmptyCatalougePlaceholder = "panel.Products.EmptyCatalougePlaceholder";
        public const string PanelProductsTabSubscriptions = "panel.Products.Tab.Subscriptions";
        public const string PanelProductsTabRequests = "panel.Products.Tab.Requests";
        public const string PanelProductsTabRequestsTooltip = "panel.Products.Tab.Requests.Tooltip";
        public const string PanelProductsFilterAll = "panel.Products.Filter.All";
        public const string PanelProductsFilterSubscribed = "panel.Products.Filter.Subscribed";
        public const string PanelProductsFilterProcessing = "panel.Products.Filter.Processing";
        public const string PanelProductsFilterAvailableForSubscription = "panel.Products.Filter.AvailableForSubscription";
        public const string PanelProductsSubscribePopupMessage = "panel.Products.Subscribe.PopupMessage";
        public const string PanelProductsSubscribePopupMessageCaption = "panel.Products.Subscribe.PopupMessageCaption";
        public const string PanelProductsUnsubscribePopupMessage = "panel.Products.Unsubscribe.PopupMessage";
        public const string PanelProductsUnsubscribePopupMessageCaption = "panel.Products.Unsubscribe.PopupMessageCaption";
        public const string PanelProductsUnsubscribeWarningMessage = "panel.Products.Unsubscribe.WarningMessage";
        
        /// <summary>
        /// Cancel-request keys: a base key plus ".Message" and ".Tooltip" variants.
        /// </summary>
        public const string PanelProductsRequestCancelRequest = "panel.Products.Request.CancelRequest";
        public const string PanelProductsRequestCancelRequestMessage = "panel.Products.Request.CancelRequest.Message";
        public const string PanelProductsRequestCancelRequestTooltip = "panel.Products.Request.CancelRequest.Tooltip";

        /// <summary>
        /// Column keys for the requests table, each one segment below ".Request.TableItem.".
        /// </summary>
        public const string PanelProductsRequestTableItemName = "panel.Products.Request.TableItem.Name";
        public const string PanelProductsRequestTableItemType = "panel.Products.Request.TableItem.Type";
        public const string PanelProductsRequestTableItemStatus = "panel.Products.Request.TableItem.Status";
        public const string PanelProductsRequestTableItemDateTime = "panel.Products.Request.TableItem.DateTime";
        public const string PanelProductsRequestTableItemCancel = "panel.Products.Request.TableItem.Cancel";
        public const string PanelProductsRequestTableItemComment = "panel.Products.Request.TableItem.Comment";

        /// <summary>
        /// Request status keys, one per status, each one segment below ".Request.Status.".
        /// </summary>
        public const string PanelProductsRequestStatusNone = "panel.Products.Request.Status.None";
        public const string PanelProductsRequestStatusProcessing = "panel.Products.Request.Status.Processing";
        public const string PanelProductsRequestStatusApproved = "panel.Products.Request.Status.Approved";
        public const string PanelProductsRequestStatusRejected = "panel.Products.Request.Status.Rejected";
        public const string PanelProductsRequestStatusCanceled = "panel.Products.Request.Status.Canceled";

        /// <summary>
        /// Rejection keys put the reason code as a segment before ".Message". For example,
        /// "...RejectionCode.NotEnoughBalance.Message".
        /// </summary>
        public const string PanelProductsRequestRejectionCodeNoActiveAccountsMessage = "panel.Products.Request.RejectionCode.NoActiveAccounts.Message";
        public const string PanelProductsRequestRejectionCodeNotEnoughBalanceMessage = "panel.Products.Request.RejectionCode.NotEnoughBalance.Message";
        public const string PanelProductsRequestRejectionCodeCantProcessMessage = "panel.Products.Request.RejectionCode.CantProcess.Message";

        /// <summary>
        /// Keys under "panel.tradingIdeasV2." carry "V2" in both value and name. More keys with
        /// this prefix appear near the end.
        /// </summary>
        public const string PanelTradingIdeasV2ModifyProductType = "panel.tradingIdeasV2.ModifyProductType";

        /// <summary>
        /// Watchlist column and menu keys. "panel.watchlist.NA" is a separate key from the general
        /// "general.N_A" near the top.
        /// </summary>
        public const string PanelWatchlistAsk = "panel.watchlist.Ask";
        public const string PanelWatchlistBid = "panel.watchlist.Bid";
        public const string PanelWatchlistChange = "panel.watchlist.Change";
        public const string PanelWatchlistChangePr = "panel.watchlist.ChangePr";
        public const string PanelWatchlistInstrument = "panel.watchlist.Instrument";
        public const string PanelWatchlistLast = "panel.watchlist.Last";
        public const string PanelWatchlistExchangeTrading = "panel.watchlist.ExchangeTrading";
        public const string PanelWatchlistExchangeMarketData = "panel.watchlist.ExchangeMarketData";
        public const string PanelWatchlistVolume = "panel.watchlist.Volume";
        public const string PanelWatchlistShowChartMI = "panel.watchlist.showChartMI";
        public const string PanelWatchlistShowMDMI = "panel.watchlist.showMDMI";
        public const string PanelWatchlistShowTSMI = "panel.watchlist.showTSMI";
        public const string PanelWatchlistShowOEMI = "panel.watchlist.showOEMI";
        public const string PanelWatchlistItAdvancedChart = "panel.watchlist.ITAdvancedChart";
        /// <summary>
        /// The price-source keys append "Source" to the Ask, Bid and Last column names.
        /// </summary>
        public const string PanelWatchlistAskSource = "panel.watchlist.AskSource";
        public const string PanelWatchlistBidSource = "panel.watchlist.BidSource";
        public const string PanelWatchlistLastSource = "panel.watchlist.LastSource";
        public const string PanelWatchlistOrder = "panel.watchlist.Order";
        public const string PanelWatchlistMarketOrder = "panel.watchlist.MarketOrder";
        public const string PanelWatchlistNA = "panel.watchlist.NA";

        /// <summary>
        /// Alert keys nest under "screen.Alerts.". The sub-groups are Label, Condition, Importance,
        /// AfterExecute, Action, Notification and Log, and each item adds one segment to its
        /// sub-group. Several labels pair with a ".Tooltip" key.
        /// </summary>
        public const string ScreenAlerts = "screen.Alerts";
        public const string ScreenAlertsAlert = "screen.Alerts.Alert";
        public const string ScreenAlertsButtonCreate = "screen.Alerts.Button.Create";
        public const string ScreenAlertsHeaderCreate = "screen.Alerts.Header.Create";
        public const string ScreenAlertsHeaderEdit = "screen.Alerts.Header.Edit";
        public const string ScreenAlertsTableItemCondition = "screen.Alerts.TableItem.Condition";
        public const string ScreenAlertsAddAlert = "screen.Alerts.AddAlert";
        public const string ScreenAlertsAddAlertTooltip = "screen.Alerts.AddAlert.Tooltip";
        /// <summary>
        /// The add-alert error tooltips insert the error name between "AddAlert." and ".Tooltip".
        /// For example, "screen.Alerts.AddAlert.MessageError.Tooltip".
        /// </summary>
        public const string ScreenAlertsAddAlertPlaceOrderErrorTooltip = "screen.Alerts.AddAlert.PlaceOrderError.Tooltip";
        public const string ScreenAlertsAddAlertInstrumentTypeErrorTooltip = "screen.Alerts.AddAlert.InstrumentTypeError.Tooltip";
        public const string ScreenAlertsAddAlertMessageErrorTooltip = "screen.Alerts.AddAlert.MessageError.Tooltip";
        public const string ScreenAlertsAddAlertExpirationErrorTooltip = "screen.Alerts.AddAlert.ExpirationError.Tooltip";
        public const string ScreenAlertsRemoveAlertMessage = "screen.Alerts.RemoveAlertMessage";
        public const string ScreenAlertsLabelSymbol = "screen.Alerts.Label.Symbol";
        public const string ScreenAlertsLabelAlertType = "screen.Alerts.Label.AlertType";
        public const string ScreenAlertsLabelAlertTypeTooltip = "screen.Alerts.Label.AlertType.Tooltip";
        public const string ScreenAlertsLabelCondition = "screen.Alerts.Label.Condition";
        public const string ScreenAlertsLabelConditionTooltip = "screen.Alerts.Label.Condition.Tooltip";
        public const string ScreenAlertsLabelValue = "screen.Alerts.Label.Value";
        public const string ScreenAlertsLabelImportance = "screen.Alerts.Label.Importance";
        public const string ScreenAlertsLabelExpiration = "screen.Alerts.Label.Expiration";
        public const string ScreenAlertsLabelExpirationInfo = "screen.Alerts.Label.Expiration.Info";
        public const string ScreenAlertsLabelExpirationTooltip = "screen.Alerts.Label.Expiration.Tooltip";
        public const string ScreenAlertsLabelAfterExecute = "screen.Alerts.Label.AfterExecute";
        public const string ScreenAlertsLabelAfterExecuteTooltip = "screen.Alerts.Label.AfterExecute.Tooltip";
        public const string ScreenAlertsLabelAction = "screen.Alerts.Label.Action";
        /// <summary>
        /// Four comparison keys: LessOrEqual, Less, MoreOrEqual and More.
        /// </summary>
        public const string ScreenAlertsConditionLessOrEqual = "screen.Alerts.Condition.LessOrEqual";
        public const string ScreenAlertsConditionLess = "screen.Alerts.Condition.Less";
        public const string ScreenAlertsConditionMoreOrEqual = "screen.Alerts.Condition.MoreOrEqual";
        public const string ScreenAlertsConditionMore = "screen.Alerts.Condition.More";
        /// <summary>
        /// Three importance keys, High, Medium and Low, in that order.
        /// </summary>
        public const string ScreenAlertsImportanceHigh = "screen.Alerts.Importance.High";
        public const string ScreenAlertsImportanceMedium = "screen.Alerts.Importance.Medium";
        public const string ScreenAlertsImportanceLow = "screen.Alerts.Importance.Low";
        public const string ScreenAlertsAfterExecuteRemove = "screen.Alerts.AfterExecute.Remove";
        public const string ScreenAlertsAfterExecuteStop = "screen.Alerts.AfterExecute.Stop";
        /// <summary>
        /// Action keys cover notification channels and combinations such as "SoundAndPopup" and
        /// "PlaceOrderAndNotify". Edit and Start appear under the same ".Action." segment.
        /// </summary>
        public const string ScreenAlertsActionPlaceOrderAndNotify = "screen.Alerts.Action.PlaceOrderAndNotify";
        public const string ScreenAlertsActionNotify = "screen.Alerts.Action.Notify";
        public const string ScreenAlertsActionPopup = "screen.Alerts.Action.Popup";
        public const string ScreenAlertsActionSound = "screen.Alerts.Action.Sound";
        public const string ScreenAlertsActionEmail = "screen.Alerts.Action.Email";
        public const string ScreenAlertsActionPush = "screen.Alerts.Action.Push";
        public const string ScreenAlertsActionSoundAndPopup = "screen.Alerts.Action.SoundAndPopup";
        public const string ScreenAlertsActionPlaceOrder = "screen.Alerts.Action.PlaceOrder";
        public const string ScreenAlertsActionEdit = "screen.Alerts.Action.Edit";
        public const string ScreenAlertsActionStart = "screen.Alerts.Action.Start";
        public const string ScreenAlertsMessage = "screen.Alerts.Message";
        public const string ScreenAlertsOrderParams = "screen.Alerts.OrderParams";
        public const string ScreenAlertsOrderEntryButton = "screen.Alerts.OrderEntryButton";
        public const string ScreenAlertsOrderEntryButtonTooltip = "screen.Alerts.OrderEntryButton.Tooltip";
        public const string ScreenAlertsConfirmationPropertyGroup = "screen.Alerts.Confirmation.Property.Group";
        public const string ScreenAlertsConfirmationProperty = "screen.Alerts.Confirmation.Property";
        public const string ScreenAlertsNotification = "screen.Alerts.Notification";
        public const string ScreenAlertsNotificationsAll = "screen.Alerts.NotificationsAll";
        public const string ScreenAlertsNotificationTheOrderHasBeenSend = "screen.Alerts.Notification.TheOrderHasBeenSend";
        /// <summary>
        /// Seven log-event keys: Create, Modify, Restart, Delete, Execute, Expire and Stop.
        /// </summary>
        public const string ScreenAlertsLogCreate = "screen.Alerts.Log.Create";
        public const string ScreenAlertsLogModify = "screen.Alerts.Log.Modify";
        public const string ScreenAlertsLogRestart = "screen.Alerts.Log.Restart";
        public const string ScreenAlertsLogDelete = "screen.Alerts.Log.Delete";
        public const string ScreenAlertsLogExecute = "screen.Alerts.Log.Execute";
        public const string ScreenAlertsLogExpire = "screen.Alerts.Log.Expire";
        public const string ScreenAlertsLogStop = "screen.Alerts.Log.Stop";
        public const string ScreenAlertsVisualTradingNoPrice = "screen.Alerts.VisualTrading.NoPrice";


        public const string ScreenBrokerInformation = "screen.brokerinformation";


        /// <summary>
        /// A key for the panel-settings screen's apply button. The general property-screen buttons
        /// appear a few keys later.
        /// </summary>
        public const string ScreenPanelSettingsApplyButton = "screen.PanelSettingsScreen.applyButton";


        /// <summary>
        /// Confirmation keys come in pairs where shown: an action key and the same key with
        /// ".Message" appended. For example, "screen.confirmation.PlaceOrder" and
        /// "screen.confirmation.PlaceOrder.Message".
        /// </summary>
        public const string ScreenConfirmationCancelOrder = "screen.confirmation.CancelOrder";
        public const string ScreenConfirmationCancelOrderMessage = "screen.confirmation.CancelOrder.Message";
        public const string ScreenConfirmationModifyPosition = "screen.confirmation.ModifyPosition";
        public const string ScreenConfirmationModifyPositionMessage = "screen.confirmation.ModifyPosition.Message";
        public const string ScreenConfirmationModifyOrder = "screen.confirmation.ModifyOrder";
        public const string ScreenConfirmationModifyOrderMessage = "screen.confirmation.ModifyOrder.Message";
        public const string ScreenConfirmationPlaceOrder = "screen.confirmation.PlaceOrder";
        public const string ScreenConfirmationPlaceOrderMessage = "screen.confirmation.PlaceOrder.Message";
        public const string ScreenConfirmationReversePosition = "screen.confirmation.ReversePosition";
        /// <summary>
        /// The first internal members. They are visible only inside this assembly. A public const's
        /// value is copied into other assemblies when those are compiled, and those copies stay
        /// unchanged until the other assemblies are rebuilt.
        /// </summary>
        internal const string ScreenClosePositionCancel = "screen.closePosition.cancel";
        internal const string ScreenExerciseOptionHeader = "screen.exerciseOption.Header";
        internal const string ScreenExerciseOptionExercise = "screen.exerciseOption.Exercise";
        internal const string ScreenExerciseOptionConfirmationCancelExercise = "screen.exerciseOption.Confirmation.CancelExercise";
        internal const string ScreenExerciseOptionReceivedStatusHeader = "screen.exerciseOption.ReceivedStatusHeader";
        internal const string ScreenExerciseOptionReceivedStatusMessage = "screen.exerciseOption.ReceivedStatusMessage";

        /// <summary>
        /// Dialog button keys for the property screen: apply, cancel and ok.
        /// </summary>
        internal const string ScreenPropertiesApply = "screen.properties.apply";
        internal const string ScreenPropertiesCancel = "screen.properties.cancel";
        internal const string ScreenPropertiesOk = "screen.properties.ok";

        /// <summary>
        /// Sign-documents keys: the screen key and an error key for its Next button.
        /// </summary>
        public const string ScreenSignDocuments = "screen.SignDocuments";
        public const string ScreenSignDocumentsNextButtonError = "screen.SignDocuments.NextButtonError";

        /// <summary>
        /// Basket-order keys mix lower-case segments ("price", "bid") with underscored ones
        /// ("SL_Price", "SLL_Offset"). The names drop the underscores, so
        /// "panel.BasketOrder.SL_Price" becomes PanelBasketOrderSlPrice.
        /// </summary>
        public const string PanelBasketOrderPrice = "panel.BasketOrder.price";
        public const string PanelBasketOrderStopPrice = "panel.BasketOrder.stopPrice";
        public const string PanelBasketOrderBid = "panel.BasketOrder.bid";
        public const string PanelBasketOrderAsk = "panel.BasketOrder.ask";
        public const string PanelBasketOrderLast = "panel.BasketOrder.last";
        public const string PanelBasketOrderOffset = "panel.BasketOrder.Offset";
        public const string PanelBasketOrderSlPrice = "panel.BasketOrder.SL_Price";
        public const string PanelBasketOrderTpPrice = "panel.BasketOrder.TP_Price";
        public const string PanelBasketOrderSlOffset = "panel.BasketOrder.SL_Offset";
        public const string PanelBasketOrderTpOffset = "panel.BasketOrder.TP_Offset";
        public const string PanelBasketOrderSymbolType = "panel.BasketOrder.SymbolType";
        public const string PanelBasketOrderSllPrice = "panel.BasketOrder.SLL_Price";
        public const string PanelBasketOrderSllOffset = "panel.BasketOrder.SLL_Offset";

        /// <summary>
        /// Orders-panel column keys, with the same SL_/TP_/SLL_ underscored segments as the
        /// basket-order keys. The four show...MI menu keys close the group.
        /// </summary>
        public const string PanelOrdersExchangeTrading = "panel.orders.ExchangeTrading";
        public const string PanelOrdersPrice = "panel.orders.price";
        public const string PanelOrdersStopPrice = "panel.orders.StopPrice";
        public const string PanelOrdersCurrentPrice = "panel.orders.CurrentPrice";
        public const string PanelOrdersStrikePrice = "panel.orders.StrikePrice";
        public const string PanelOrdersSlPrice = "panel.orders.SL_Price";
        public const string PanelOrdersTpPrice = "panel.orders.TP_Price";
        public const string PanelOrdersSlOffset = "panel.orders.SL_Offset";
        public const string PanelOrdersTpOffset = "panel.orders.TP_Offset";
        public const string PanelOrdersQuantity = "panel.orders.quantity";
        public const string PanelOrdersSpreadId = "panel.orders.SpreadId";
        public const string PanelOrdersSpreadName = "panel.orders.SpreadName";
        public const string PanelOrdersQuantityFilled = "panel.orders.QuantityFilled";
        public const string PanelOrdersQuantityRemaining = "panel.orders.QuantityRemaining";
        public const string PanelOrdersSllPrice = "panel.orders.SLL_Price";
        public const string PanelOrdersSllOffset = "panel.orders.SLL_Offset";
        public const string PanelOrdersShowChartMI = "panel.orders.showChartMI";
        public const string PanelOrdersShowMDMI = "panel.orders.showMDMI";
        public const string PanelOrdersShowTSMI = "panel.orders.showTSMI";
        public const string PanelOrdersShowOEMI = "panel.orders.showOEMI";

        /// <summary>
        /// Order-book keys share their last segments with the trades keys above, except that the
        /// second one is "StopPrice".
        /// </summary>
        public const string PanelOrderBookPrice = "panel.OrderBook.Price";
        public const string PanelOrderBookStopPrice = "panel.OrderBook.StopPrice";
        public const string PanelOrderBookBought = "panel.OrderBook.Bought";
        public const string PanelOrderBookSold = "panel.OrderBook.Sold";
        public const string PanelOrderBookStrikePrice = "panel.OrderBook.StrikePrice";
        public const string PanelOrderBookExchangeTrading = "panel.OrderBook.ExchangeTrading";
        public const string PanelOrderBookSpreadId = "panel.OrderBook.SpreadId";
        public const string PanelOrderBookSpreadName = "panel.OrderBook.SpreadName";
        public const string PanelOrderBookDescription = "panel.OrderBook.Description";

        /// <summary>
        /// Position keys. All members from here through the exercise-option menu keys are internal,
        /// and the four show...MI keys that follow are public. Some values use underscores
        /// ("cur_price", "PL_ticks") that the names drop.
        /// </summary>
        internal const string PanelPositionsCurPrice = "panel.positions.cur_price";
        internal const string PanelPositionsBasis = "panel.positions.Basis";
        internal const string PanelPositionsPlTicks = "panel.positions.PL_ticks";
        internal const string PanelPositionsSl = "panel.positions.SL";
        internal const string PanelPositionsTp = "panel.positions.TP";
        internal const string PanelPositionsExchangeTrading = "panel.positions.ExchangeTrading";
        internal const string PanelPositionsSpreadId = "panel.positions.SpreadId";
        internal const string PanelPositionsSpreadName = "panel.positions.SpreadName";
        internal const string PanelPositionsSLLimitPrice = "panel.positions.SLLimitPrice";
        internal const string PanelPositionsTarget = "panel.positions.Target";
        internal const string PanelPositionsActual = "panel.positions.Actual";
        internal const string PanelPositionsStartOfDayQty = "panel.positions.StartOfDayQty";
        internal const string PanelPositionsAssetName = "panel.positions.AssetName";
        internal const string PanelPositionsPropertiesDisplayTrades = "panel.positions.properties.DisplayTrades";
        internal const string PanelPositionsMenuShowToolbar = "panel.positions.menu.ShowToolbar";
        internal const string PanelPositionsMenuExerciseOption = "panel.positions.menu.ExerciseOption";
        internal const string PanelPositionsMenuCancelExerciseOption = "panel.positions.menu.CancelExerciseOption";
        public const string PanelPositionsShowChartMI = "panel.positions.showChartMI";
        public const string PanelPositionsShowMDMI = "panel.positions.showMDMI";
        public const string PanelPositionsShowTSMI = "panel.positions.showTSMI";
        public const string PanelPositionsShowOEMI = "panel.positions.showOEMI";

        /// <summary>
        /// A context-menu key with its own "OptionTraderPanel." prefix.
        /// </summary>
        public const string OptionTraderPanelContextMenuAddToWatchlist = "OptionTraderPanel.ContextMenu.AddToWatchlist";

        /// <summary>
        /// More general keys. The quantity checks nest under "general.trading.", and the session
        /// rules add three segments, e.g. "general.trading.Limit.NotAllowed.ByTradingSession".
        /// </summary>
        public const string GeneralInstrument = "general.Instrument";
        public const string GeneralConfirmation = "general.confirmation";
        public const string GeneralTradingQtyLessMinQty = "general.trading.qtyLessMinQty";
        public const string GeneralTradingQtyMoreMaxQty = "general.trading.qtyMoreMaxQty";
        public const string GeneralTradingQtyLessMinValue = "general.trading.qtyLessMinValue";
        public const string GeneralTradingQtyMoreMaxValue = "general.trading.qtyMoreMaxValue";
        public const string GeneralTradingQtyMoreTodayTradedValue = "general.trading.qtyMoreTodayTradedValue";
        public const string GeneralTradingQtyNoAvailableToModify = "general.trading.qtyNoAvailableToModify";
        public const string GeneralTradingQtyNotMultiple = "general.trading.qtyNotMultiple";
        public const string GeneralTradingLimitNotAllowedByTradingSession = "general.trading.Limit.NotAllowed.ByTradingSession";
        public const string GeneralTradingStopNotAllowedByTradingSession = "general.trading.Stop.NotAllowed.ByTradingSession";
        public const string GeneralMessageBoxCancel = "general.messageBox.cancel";
        /// <summary>
        /// Property and additional-property keys. "AdditionalProperty.crossrate" is extended by
        /// ".button.text" and ".button.tooltip" for its button.
        /// </summary>
        public const string PropertyIsSupportNegativePrice = "property.isSupportNegativePrice";
        public const string GeneralProductTypeModificationRejected = "general.ProductTypeModificationRejected";
        public const string PropertyAutocenterTooltip = "property.Autocenter.Tooltip";
        public const string AdditionalPropertyCrossRate = "AdditionalProperty.crossrate";

        public const string AdditionalPropertyCrossRateButtonText = "AdditionalProperty.crossrate.button.text";
        public const string AdditionalPropertyCrossRateButtonTooltip = "AdditionalProperty.crossrate.button.tooltip";
        public const string AdditionalPropertyFrom = "AdditionalProperty.from";
        public const string AdditionalPropertyFree = "AdditionalProperty.free";
        public const string PropertyGridPercent = "property.GridPercent";
        public const string PropertyGridBalance = "property.GridBalance";
        public const string PropertyGridReturn = "property.GridReturn";
        public const string PropertyHigh = "property.High";
        public const string PropertyLow = "property.Low";

        /// <summary>
        /// Buy and Sell each exist under both the "property." and the "AdditionalProperty."
        /// prefixes, as four separate keys.
        /// </summary>
        public const string PropertyBuy = "property.Buy";
        public const string AdditionalPropertyBuy = "AdditionalProperty.Buy";
        public const string PropertySell = "property.Sell";
        public const string AdditionalPropertySell = "AdditionalProperty.Sell";
        /// <summary>
        /// These scale keys hold a space in their last segment ("Percent Scale"), which the names
        /// remove.
        /// </summary>
        public const string PropertyPercentScale = "property.Percent Scale";
        public const string PropertyBalanceScale = "property.Balance Scale";
        public const string PropertyReturnScale = "property.Return Scale";
        /// <summary>
        /// Subscription-state keys: Subscribe, Subscribed, Unsubscribe and Processing.
        /// </summary>
        public const string AdditionalPropertySubscribe = "AdditionalProperty.Subscribe";
        public const string AdditionalPropertySubscribed = "AdditionalProperty.Subscribed";
        public const string AdditionalPropertyUnsubscribe = "AdditionalProperty.Unsubscribe";
        public const string AdditionalPropertyProcessing = "AdditionalProperty.Processing";

        public const string PropertyScaleTypeIsInverted = "property.ScaleType.IsInverted";
        /// <summary>
        /// Help-menu keys under "ribbon.help.". The page-navigation keys after them name the Next,
        /// Back and Done buttons.
        /// </summary>
        public const string RibbonHelpBrokerInfo = "ribbon.help.brokerinfo";
        public const string RibbonHelpOnboarding = "ribbon.help.onboarding";
        public const string RibbonHelpExternalTradingTools = "ribbon.help.externalTradingTools";
        public const string PageNavigationNextButton = "pageNavigation.nextButton";
        public const string PageNavigationBackButton = "pageNavigation.backButton";
        public const string PageNavigationDoneButton = "pageNavigation.doneButton";
        public const string OnBoardingWindowStartButton = "onBoardingWindow.startButton";
        /// <summary>
        /// Close-position and modify-close-position keys. A cancel key for the same close-position
        /// screen appears earlier as an internal member.
        /// </summary>
        public const string ScreenClosePositionTitle = "screen.closePosition.title";
        public const string ScreenModifyClosePositionHeader = "screen.ModifyClosePosition.Header";
        /// <summary>
        /// Workspace tab and button tooltips, then the rename, clone and reset keys. The reset key
        /// has a ".Confirmation" companion.
        /// </summary>
        public const string WorkspaceActionButtonTooltip = "workspace.ActionButton.Tooltip";
        public const string WorkspaceActionTabTooltip = "workspace.ActionTab.Tooltip";
        public const string WorkspaceAddButtonTooltip = "workspace.AddButton.Tooltip";
        public const string WorkspaceCloseTabTooltip = "workspace.CloseTab.Tooltip";
        public const string WorkspaceMoreButtonTooltip = "workspace.MoreButton.Tooltip";
        public const string WorkspaceMoreTabTooltip = "workspace.MoreTab.Tooltip";
        public const string WorkspaceRename = "workspace.Rename";
        public const string WorkspaceMenuClone = "workspace.menu.Clone";
        public const string WorkspaceResetToDefault = "workspace.ResetToDefault";
        public const string WorkspaceResetToDefaultConfirmation = "workspace.ResetToDefault.Confirmation";
        /// <summary>
        /// Modify-position keys nest under "screen.modifyOrder.modifyPosition.". The quantity entry
        /// has a button key and a ".SlTpInfo" key.
        /// </summary>
        public const string ScreenModifyOrderModifyPosition = "screen.modifyOrder.modifyPosition";
        public const string ScreenModifyOrderModifyPositionModifyQuantity = "screen.modifyOrder.modifyPosition.ModifyQuantity";
        public const string ScreenModifyOrderModifyPositionModifyQuantityButton = "screen.modifyOrder.modifyPosition.ModifyQuantityButton";
        public const string ScreenModifyOrderModifyPositionModifyQuantitySlTpInfo = "screen.modifyOrder.modifyPosition.ModifyQuantity.SlTpInfo";
        public const string ScreenModifyOrderModifyPositionTargetProductType = "screen.modifyOrder.modifyPosition.TargetProductType";
        public const string QuickTableEditableCellToolTip = "QuickTable.EditableCell.ToolTip";

        /// <summary>
        /// Internal time-and-sales key with an upper-case last segment ("RLP").
        /// </summary>
        internal const string PanelTimeSalesAgressorFlagRlp = "panel.timeSales.AgressorFlag.RLP";
        public const string AdditionalPropertyExchange = "AdditionalProperty.Exchange";
        /// <summary>
        /// Disconnect dialog keys: header, text, and a button key plus a ".descr" description key
        /// for each of the logout and cancel buttons.
        /// </summary>
        public const string DisconnectMessageBoxHeader = "disconnectMessageBox.Header";
        public const string DisconnectMessageBoxText = "disconnectMessageBox.Text";
        public const string DisconnectMessageBoxLogoutButtonDescr = "disconnectMessageBox.logoutButton.descr";
        public const string DisconnectMessageBoxCancelButtonDescr = "disconnectMessageBox.cancelButton.descr";
        public const string DisconnectMessageBoxLogoutButton = "disconnectMessageBox.logoutButton";
        public const string DisconnectMessageBoxCancelButton = "disconnectMessageBox.cancelButton";
        /// <summary>
        /// These two values have no dot at all, so they sit outside the area-prefix layout.
        /// </summary>
        public const string DisconnectDueToInactivity = "disconnectDueToInactivity";
        public const string DisconnectDueToInactivityLogMessage = "disconnectDueToInactivityLogMessage";
        /// <summary>
        /// Settlement-price keys in pairs, current and previous, for both the watchlist column and
        /// the chart line.
        /// </summary>
        internal const string PanelWatchlistSettlementPrice = "panel.watchlist.SettlementPrice";
        internal const string PanelWatchlistPrevSettlementPrice = "panel.watchlist.PrevSettlementPrice";
        internal const string ChartViewSettlementPriceLine = "chart.view.SettlementPriceLine";
        internal const string ChartViewPrevSettlementPriceLine = "chart.view.PrevSettlementPriceLine";
        internal const string PanelNewOrderEntryLimitOrderButtonsVisibility = "panel.newOrderEntry.LimitOrderButtons.Visibility";
        internal const string PanelTradingIdeasV2SubscriberOEPlaceBuyOrder = "panel.tradingIdeasV2.SubscriberOE.PlaceBuyOrder";
        internal const string PanelTradingIdeasV2SubscriberOEPlaceSellOrder = "panel.tradingIdeasV2.SubscriberOE.PlaceSellOrder";
        internal const string PanelTradingIdeasV2SubscriberOEAmount = "panel.tradingIdeasV2.SubscriberOE.amount";
        /// <summary>
        /// Account keys, mostly internal. One value ends in "%" ("panel.accounts.WarnMarginReq%"),
        /// which the name spells as "Percent". The initial-margin key in this run is public.
        /// </summary>
        internal const string PanelAccountsWarnMarginReq = "panel.accounts.WarnMarginReq";
        internal const string PanelAccountsWarnMarginReqPercent = "panel.accounts.WarnMarginReq%";
        internal const string PanelAccountsMarginBeforeWarning = "panel.accounts.MarginBeforeWarning";
        public const string PanelAccountsInitialMarginWithoutWaived = "panel.accounts.InitialMarginWithoutWaived";
        internal const string PanelAccountsMarginWarnPercent = "panel.accounts.marginWarnPercent";
        internal const string PanelAssetsQuickTableColumnSellExchange = "panel.Assets.QuickTable.Column.SellExchange";
        public const string PropertySum = "property.Sum";
        public const string PropertyNetQty = "property.NetQty";
        internal const string PanelAccountsMaxOrdersPerDay = "panel.accounts.MaxOrdersPerDay";
        internal const string PanelAccountsActive = "panel.accounts.Active";
        internal const string PanelAccountsRemove = "panel.accounts.Remove";
        internal const string PanelAccountsBuyingPower = "panel.accounts.BuyingPower";
        /// <summary>
        /// The value holds a "2" segment between "InfoBlock" and "FeeGroup" that the name leaves
        /// out, so the name does not show the full key.
        /// </summary>
        internal const string OrderEntryInfoBlockFeeGroupHideFeeCurrency = "OrderEntry.InfoBlock.2.FeeGroup.HideFeeCurrency";
        internal const string PanelAccountsDayTraderPatternProtection = "panel.accounts.DayTraderPatternProtection";
        internal const string PanelAccountsDailyPnl = "panel.accounts.DailyPnl";
        internal const string PanelAccountsAvailableDayTrades = "panel.accounts.AvailableDayTrades";
        internal const string PanelAccountsLiveLeverage = "panel.accounts.LiveLeverage";
        internal const string PanelAccountsGivenLeverage = "panel.accounts.GivenLeverage";
        internal const string PanelAccountsOpenBalance = "panel.accounts.OpenBalance";
        internal const string PanelAccountsMaxRelativeDrawDownLevel = "panel.accounts.MaxRelativeDrawDownLevel";
        internal const string PanelAccountsStopOut = "panel.accounts.StopOut";
        internal const string PanelAccountsLossLimitPerTrade = "panel.accounts.LossLimitPerTrade";
        internal const string PanelAccountsIncomingFunds = "panel.accounts.IncomingFunds";
        /// <summary>
        /// Account-details widget keys: LiveStream and Share, each with a ".Tooltip" key, and
        /// share-mode keys one segment below ".ShareMode.".
        /// </summary>
        internal const string AccountDetailsWidgetLiveStream = "accountDetailsWidget.LiveStream";
        internal const string AccountDetailsWidgetLiveStreamTooltip = "accountDetailsWidget.LiveStream.Tooltip";
        internal const string AccountDetailsWidgetShare = "accountDetailsWidget.Share";
        internal const string AccountDetailsWidgetShareTooltip = "accountDetailsWidget.Share.Tooltip";
        internal const string AccountDetailsWidgetShareModeDefaultShare = "accountDetailsWidget.ShareMode.DefaultShare";
        internal const string AccountDetailsWidgetShareModeFaceBook = "accountDetailsWidget.ShareMode.FaceBook";
        public const string GeneralTradingOrderCancelingWarningBoundedOrders = "general.trading.orderCanceling.Warning.boundedOrders";
        /// <summary>
        /// Portfolio-management panel keys. Sub-panels (Chart, GroupsPanel, SummaryPanel,
        /// ReturnsPanel, DrawDownsPanel, GrowthPanel and others) form the third segment, and items
        /// nest below them.
        /// </summary>
        public const string PanelPortfolioManagementChartNoData = "panel.PortfolioManagement.Chart.NoData";
        public const string PanelPortfolioManagementChartLoadingData = "panel.PortfolioManagement.Chart.LoadingData";
        public const string PanelPortfolioManagementChartSelectAccount = "panel.PortfolioManagement.Chart.SelectAccount";
        public const string PanelPortfolioManagementGroupsPanelHeader = "panel.PortfolioManagement.GroupsPanel.Header";
        public const string PanelPortfolioManagementGroupsAndAccountsPanelHeader = "panel.PortfolioManagement.GroupsAndAccountsPanel.Header";
        public const string PanelPortfolioManagementSummaryPanelHeader = "panel.PortfolioManagement.SummaryPanel.Header";
        public const string PanelPortfolioManagementReturnsPanelHeader = "panel.PortfolioManagement.ReturnsPanel.Header";
        public const string PanelPortfolioManagementReturnsPanelSeparatorGroupPortfolioReturn = "panel.PortfolioManagement.ReturnsPanel.SeparatorGroup.PortfolioReturn";
        public const string PanelPortfolioManagementReturnsPanelSeparatorGroupAssetReturn = "panel.PortfolioManagement.ReturnsPanel.SeparatorGroup.AssetReturn";
        public const string PanelPortfolioManagementReturnsPanelTableItemPeriod = "panel.PortfolioManagement.ReturnsPanel.TableItem.Period";
        public const string PanelPortfolioManagementReturnsPanelTableItemReturn = "panel.PortfolioManagement.ReturnsPanel.TableItem.Return";
        public const string PanelPortfolioManagementReturnsPanelTableItemBalance = "panel.PortfolioManagement.ReturnsPanel.TableItem.Balance";
        public const string PanelPortfolioManagementReturnsPanelMenuItemDetails = "panel.PortfolioManagement.ReturnsPanel.MenuItem.Details";
        public const string PanelPortfolioManagementReturnsPanelMenuItemReturns = "panel.PortfolioManagement.ReturnsPanel.MenuItem.Returns";
        public const string PanelPortfolioManagementReturnsPanelMenuItemAssets = "panel.PortfolioManagement.ReturnsPanel.MenuItem.Assets";
        public const string PanelPortfolioManagementReturnsPanelMenuItemAssetsError = "panel.PortfolioManagement.ReturnsPanel.MenuItem.Assets.Error";
        /// <summary>
        /// The aggregation-type selector key comes with its two choices, Monthly and Daily.
        /// </summary>
        public const string PanelPortfolioManagementReturnsPanelSelectorAggregationTypes = "panel.PortfolioManagement.ReturnsPanel.Selector.AggregationTypes";
        public const string PanelPortfolioManagementReturnsPanelSelectorMonthly = "panel.PortfolioManagement.ReturnsPanel.Selector.Monthly";
        public const string PanelPortfolioManagementReturnsPanelSelectorDaily = "panel.PortfolioManagement.ReturnsPanel.Selector.Daily";
        public const string PanelPortfolioManagementReturnsPanelInstrumentRendererFitMinMax = "panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.FitMinMax";
        public const string PanelPortfolioManagementReturnsPanelInstrumentRendererAssetReturnsVisible = "panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.AssetReturnsVisible";
        public const string PanelPortfolioManagementReturnsPanelInstrumentRendererGridColor = "panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.GridColor";
        public const string PanelPortfolioManagementReturnsPanelInstrumentRendererHeaderFontColor = "panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.HeaderFontColor";
        public const string PanelPortfolioManagementReturnsPanelInstrumentRendererHeaderGridColor = "panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.HeaderGridColor";
        public const string PanelPortfolioManagementReturnsPanelInstrumentRendererReturnsColor = "panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.ReturnsColor";
        /// <summary>
        /// Return-colour child keys append ".Positive", ".Negative" or ".SeparatorGroup" to the
        /// ReturnsColor key.
        /// </summary>
        public const string PanelPortfolioManagementReturnsPanelInstrumentRendererReturnsColorPositive = "panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.ReturnsColor.Positive";
        public const string PanelPortfolioManagementReturnsPanelInstrumentRendererReturnsColorNegative = "panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.ReturnsColor.Negative";
        public const string PanelPortfolioManagementReturnsPanelInstrumentRendererReturnsColorSeparatorGroup = "panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.ReturnsColor.SeparatorGroup";
        /// <summary>
        /// The LastRenderer trio (SeparatorGroup, Style, Color) repeats with the same last segments
        /// under the returns, drawdowns and growth panels.
        /// </summary>
        public const string PanelPortfolioManagementReturnsPanelLastRendererSeparatorGroup = "panel.PortfolioManagement.ReturnsPanel.LastRenderer.SeparatorGroup";
        public const string PanelPortfolioManagementReturnsPanelLastRendererStyle = "panel.PortfolioManagement.ReturnsPanel.LastRenderer.Style";
        public const string PanelPortfolioManagementReturnsPanelLastRendererColor = "panel.PortfolioManagement.ReturnsPanel.LastRenderer.Color";
        public const string PanelPortfolioManagementDrawDownsPanelHeader = "panel.PortfolioManagement.DrawDownsPanel.Header";
        public const string PanelPortfolioManagementDrawDownsPanelTableItemDate = "panel.PortfolioManagement.DrawDownsPanel.TableItem.Date";
        public const string PanelPortfolioManagementDrawDownsPanelTableItemDrawdown = "panel.PortfolioManagement.DrawDownsPanel.TableItem.Drawdown";
        public const string PanelPortfolioManagementDrawDownsPanelChartMax = "panel.PortfolioManagement.DrawDownsPanel.Chart.Max";
        public const string PanelPortfolioManagementDrawDownsPanelLastRendererSeparatorGroup = "panel.PortfolioManagement.DrawDownsPanel.LastRenderer.SeparatorGroup";
        public const string PanelPortfolioManagementDrawDownsPanelLastRendererStyle = "panel.PortfolioManagement.DrawDownsPanel.LastRenderer.Style";
        public const string PanelPortfolioManagementDrawDownsPanelLastRendererColor = "panel.PortfolioManagement.DrawDownsPanel.LastRenderer.Color";
        /// <summary>
        /// Groups-panel table columns, toolbar tooltips and an empty-table text, followed by
        /// confirmation keys for deleting a group and for rebalancing.
        /// </summary>
        public const string PanelPortfolioManagementGroupsPanelTableItemActive = "panel.PortfolioManagement.GroupsPanel.TableItem.Active";
        public const string PanelPortfolioManagementGroupsPanelTableItemName = "panel.PortfolioManagement.GroupsPanel.TableItem.Name";
        public const string PanelPortfolioManagementGroupsPanelTableItemModel = "panel.PortfolioManagement.GroupsPanel.TableItem.Model";
        public const string PanelPortfolioManagementGroupsPanelTableItemRemove = "panel.PortfolioManagement.GroupsPanel.TableItem.Remove";
        public const string PanelPortfolioManagementGroupsPanelAddButtonTooltip = "panel.PortfolioManagement.GroupsPanel.AddButton.Tooltip";
        public const string PanelPortfolioManagementGroupsPanelGenerateOrdersButtonTooltip = "panel.PortfolioManagement.GroupsPanel.GenerateOrdersButton.Tooltip";
        public const string PanelPortfolioManagementGroupsPanelRebalanceButtonTooltip = "panel.PortfolioManagement.GroupsPanel.RebalanceButton.Tooltip";
        public const string PanelPortfolioManagementGroupsPanelReportsButtonTooltip = "panel.PortfolioManagement.GroupsPanel.ReportsButton.Tooltip";
        public const string PanelPortfolioManagementGroupsPanelQuickTableEmptyTableText = "panel.PortfolioManagement.GroupsPanel.QuickTable.EmptyTableText";
        public const string PanelPortfolioManagementAccountsPanelAddButtonTooltip = "panel.PortfolioManagement.AccountsPanel.AddButton.Tooltip";
        public const string PanelPortfolioManagementGroupsPanelConfirmationDeleteGroupHeader = "panel.PortfolioManagement.GroupsPanel.Confiramtion.DeleteGroup.Header";
        public const string PanelPortfolioManagementGroupsPanelConfirmationDeleteGroupText = "panel.PortfolioManagement.GroupsPanel.Confiramtion.DeleteGroup.Text";
        public const string PanelPortfolioManagementGroupsPanelConfirmationRebalancingRequiredChangeModel = "panel.PortfolioManagement.GroupsPanel.Confiramtion.Rebalancing.RequiredChangeModel";
        public const string PanelPortfolioManagementGroupsPanelConfirmationRebalancingNoModelAssignment = "panel.PortfolioManagement.GroupsPanel.Confiramtion.Rebalancing.NoModelAssignment";
        public const string PanelPortfolioManagementGrowthPanelHeader = "panel.PortfolioManagement.GrowthPanel.Header";
        public const string PanelPortfolioManagementGrowthPanelLastRendererSeparatorGroup = "panel.PortfolioManagement.GrowthPanel.LastRenderer.SeparatorGroup";
        public const string PanelPortfolioManagementGrowthPanelLastRendererStyle = "panel.PortfolioManagement.GrowthPanel.LastRenderer.Style";
        public const string PanelPortfolioManagementGrowthPanelLastRendererColor = "panel.PortfolioManagement.GrowthPanel.LastRenderer.Color";
        /// <summary>
        /// Screen-level portfolio-management keys for creating a model, model details, order
        /// preview and adding metrics. The Overview sub-keys split further into General and
        /// Allocation.
        /// </summary>
        public const string ScreenPortfolioManagementCreateNewModelHeader = "screen.PortfolioManagement.CreateNewModel.Header";
        public const string ScreenPortfolioManagementCreateNewModelName = "screen.PortfolioManagement.CreateNewModel.Name";
        public const string ScreenPortfolioManagementCreateNewModelDescription = "screen.PortfolioManagement.CreateNewModel.Description";
        public const string ScreenPortfolioManagementCreateNewModelCreate = "screen.PortfolioManagement.CreateNewModel.Create";
        public const string ScreenPortfolioManagementNameNotAllowedResponse = "screen.PortfolioManagement.NameNotAllowedResponse";
        public const string ScreenPortfolioManagementModelDetailsHeader = "screen.PortfolioManagement.ModelDetails.Header";
        public const string ScreenPortfolioManagementModelDetailsButtonSave = "screen.PortfolioManagement.ModelDetails.Button.Save";
        public const string ScreenPortfolioManagementModelDetailsButtonCancel = "screen.PortfolioManagement.ModelDetails.Button.Cancel";
        public const string ScreenPortfolioManagementModelDetailsCash = "screen.PortfolioManagement.ModelDetails.Cash";
        public const string ScreenPortfolioManagementModelDetailsErrorAllocation = "screen.PortfolioManagement.ModelDetails.Error.Allocation";
        public const string ScreenPortfolioManagementModelDetailsErrorNoChanges = "screen.PortfolioManagement.ModelDetails.Error.NoChanges";
        public const string ScreenPortfolioManagementModelDetailsOverviewHeader = "screen.PortfolioManagement.ModelDetails.Overview.Header";
        public const string ScreenPortfolioManagementModelDetailsOverviewGeneralLabelGeneral = "screen.PortfolioManagement.ModelDetails.Overview.General.Lablel.General";
        public const string ScreenPortfolioManagementModelDetailsOverviewGeneralTableItemModelName = "screen.PortfolioManagement.ModelDetails.Overview.General.TableItem.ModelName";
        public const string ScreenPortfolioManagementModelDetailsOverviewGeneralTableItemModelDescription = "screen.PortfolioManagement.ModelDetails.Overview.General.TableItem.ModelDescription";
        public const string ScreenPortfolioManagementModelDetailsOverviewGeneralTableItemLiquidationLevel = "screen.PortfolioManagement.ModelDetails.Overview.General.TableItem.LiquidationLevel";
        public const string ScreenPortfolioManagementModelDetailsOverviewGeneralTableItemCreationDate = "screen.PortfolioManagement.ModelDetails.Overview.General.TableItem.CreationDate";
        public const string ScreenPortfolioManagementModelDetailsOverviewAllocationLabelAssetAllocation = "screen.PortfolioManagement.ModelDetails.Overview.Allocation.Lablel.AssetAllocation";
        public const string ScreenPortfolioManagementModelDetailsOverviewAllocationButtonAddAssetTooltip = "screen.PortfolioManagement.ModelDetails.Overview.Allocation.Button.AddAsset.Tooltip";
        public const string ScreenPortfolioManagementModelDetailsOverviewAllocationTableItemSymbol = "screen.PortfolioManagement.ModelDetails.Overview.Allocation.TableItem.Symbol";
        public const string ScreenPortfolioManagementModelDetailsOverviewAllocationTableItemSymbolDescription = "screen.PortfolioManagement.ModelDetails.Overview.Allocation.TableItem.SymbolDescription";
        public const string ScreenPortfolioManagementModelDetailsOverviewAllocationTableItemCountry = "screen.PortfolioManagement.ModelDetails.Overview.Allocation.TableItem.Country";
        public const string ScreenPortfolioManagementModelDetailsOverviewAllocationTableItemSector = "screen.PortfolioManagement.ModelDetails.Overview.Allocation.TableItem.Sector";
        public const string ScreenPortfolioManagementModelDetailsOverviewAllocationTableItemIndustry = "screen.PortfolioManagement.ModelDetails.Overview.Allocation.TableItem.Industry";
        public const string ScreenPortfolioManagementModelDetailsOverviewAllocationTableItemAllocation = "screen.PortfolioManagement.ModelDetails.Overview.Allocation.TableItem.Allocation";
        public const string ScreenPortfolioManagementModelDetailsOverviewAllocationTableItemRemove = "screen.PortfolioManagement.ModelDetails.Overview.Allocation.TableItem.Remove";
        public const string ScreenPortfolioManagementModelDetailsOverviewAllocationTableItemTradingExchange = "screen.PortfolioManagement.ModelDetails.Overview.Allocation.TableItem.TradingExchange";
        public const string ScreenPortfolioManagementModelDetailsOverviewAllocationTotal = "screen.PortfolioManagement.ModelDetails.Overview.Allocation.Total";
        public const string ScreenPortfolioManagementModelDetailsAllocationsHeader = "screen.PortfolioManagement.ModelDetails.Allocations.Header";
        /// <summary>
        /// Background-chart keys, one per grouping of the allocation chart: instrument, instrument
        /// type, country, sector, industry and currency.
        /// </summary>
        public const string ScreenPortfolioManagementModelDetailsAllocationsBackgroundChartInstrument = "screen.PortfolioManagement.ModelDetails.Allocations.BackgroundChart.Instrument";
        public const string ScreenPortfolioManagementModelDetailsAllocationsBackgroundChartInstrumentType = "screen.PortfolioManagement.ModelDetails.Allocations.BackgroundChart.InstrumentType";
        public const string ScreenPortfolioManagementModelDetailsAllocationsBackgroundChartCountry = "screen.PortfolioManagement.ModelDetails.Allocations.BackgroundChart.Country";
        public const string ScreenPortfolioManagementModelDetailsAllocationsBackgroundChartSector = "screen.PortfolioManagement.ModelDetails.Allocations.BackgroundChart.Sector";
        public const string ScreenPortfolioManagementModelDetailsAllocationsBackgroundChartIndustry = "screen.PortfolioManagement.ModelDetails.Allocations.BackgroundChart.Industry";
        public const string ScreenPortfolioManagementModelDetailsAllocationsBackgroundChartCurrency = "screen.PortfolioManagement.ModelDetails.Allocations.BackgroundChart.Currency";
        public const string ScreenPortfolioManagementModelDetailsAccountsHeader = "screen.PortfolioManagement.ModelDetails.Accounts.Header";
        /// <summary>
        /// Order-preview keys: a header, a place-orders button, and table-column keys under
        /// ".OrdersPreview.TableItem.".
        /// </summary>
        public const string ScreenPortfolioManagementOrdersPreviewHeader = "screen.PortfolioManagement.OrdersPreview.Header";
        public const string ScreenPortfolioManagementOrdersPreviewButtonPlaceOrders = "screen.PortfolioManagement.OrdersPreview.Button.PlaceOrders";
        public const string ScreenPortfolioManagementOrdersPreviewTableItemActive = "screen.PortfolioManagement.OrdersPreview.TableItem.Active";
        public const string ScreenPortfolioManagementOrdersPreviewTableItemSymbol = "screen.PortfolioManagement.OrdersPreview.TableItem.Symbol";
        public const string ScreenPortfolioManagementOrdersPreviewTableItemTradingExchange = "screen.PortfolioManagement.OrdersPreview.TableItem.TradingExchange";
        public const string ScreenPortfolioManagementOrdersPreviewTableItemSide = "screen.PortfolioManagement.OrdersPreview.TableItem.Side";
        public const string ScreenPortfolioManagementOrdersPreviewTableItemCurrentPrice = "screen.PortfolioManagement.OrdersPreview.TableItem.CurrentPrice";
        public const string ScreenPortfolioManagementOrdersPreviewTableItemQuantity = "screen.PortfolioManagement.OrdersPreview.TableItem.Quantity";
        public const string ScreenPortfolioManagementOrdersPreviewTableItemAccount = "screen.PortfolioManagement.OrdersPreview.TableItem.Account";
        public const string ScreenPortfolioManagementOrdersPreviewTableItemUserLogin = "screen.PortfolioManagement.OrdersPreview.TableItem.UserLogin";
        public const string ScreenPortfolioManagementOrdersPreviewTableItemProductType = "screen.PortfolioManagement.OrdersPreview.TableItem.ProductType";
        public const string ScreenPortfolioManagementOrdersPreviewTableItemRemove = "screen.PortfolioManagement.OrdersPreview.TableItem.Remove";
        /// <summary>
        /// These account-table keys belong to ".ModelDetails.Accounts." even though they follow the
        /// order-preview group.
        /// </summary>
        public const string ScreenPortfolioManagementModelDetailsAccountsTableItemAccount = "screen.PortfolioManagement.ModelDetails.Accounts.TableItem.Account";
        public const string ScreenPortfolioManagementModelDetailsAccountsTableItemUserLogin = "screen.PortfolioManagement.ModelDetails.Accounts.TableItem.UserLogin";
        public const string ScreenPortfolioManagementModelDetailsAccountsTableItemOwner = "screen.PortfolioManagement.ModelDetails.Accounts.TableItem.Owner";
        public const string ScreenPortfolioManagementModelDetailsAccountsTableItemGroup = "screen.PortfolioManagement.ModelDetails.Accounts.TableItem.Group";
        public const string ScreenPortfolioManagementModelDetailsAccountsTableItemReturn = "screen.PortfolioManagement.ModelDetails.Accounts.TableItem.Return";
        public const string ScreenPortfolioManagementAddMethricsHeader = "screen.PortfolioManagement.AddMethrics.Header";
        public const string ScreenPortfolioManagementAddMethricsButtonAdd = "screen.PortfolioManagement.AddMethrics.Button.Add";
        public const string PropertyDisableStartEndSounds = "property.DisableStartEndSounds";
        public const string AdditionalPropertyChangeValidityToTIF = "AdditionalProperty.ChangeValidityToTIF";
        public const string PanelTradingIdeasV2CarouselControlVisibility = "panel.tradingIdeasV2.CarouselControlVisibility";
        /// <summary>
        /// The name leaves out the value's "tbx" part ("screen.LoginScreen.tbxCustomerNo.ToolTip"),
        /// and the value spells "ToolTip" with a capital T in the middle.
        /// </summary>
        public const string ScreenLoginScreenCustomerNoTooltip = "screen.LoginScreen.tbxCustomerNo.ToolTip";
        public const string ScreenLoginScreenCustomerNo = "screen.LoginScreen.CustomerNo";
        /// <summary>
        /// Snapshot-screen values start with a capital "Screen.", unlike the lower-case "screen."
        /// used elsewhere. The two prefixes are different strings.
        /// </summary>
        public const string ScreenGetSnapshotTitle = "Screen.GetSnapshot.Title";
        public const string ScreenGetSnapshotButtonGetSnapshot = "Screen.GetSnapshot.Button.GetSnapshot";
        public const string ScreenGetSnapshotButtonClose = "Screen.GetSnapshot.Button.Close";
        public const string ScreenGetSnapshotLablelPrice = "Screen.GetSnapshot.Lablel.Price";
        public const string ScreenGetSnapshotLablelSize = "Screen.GetSnapshot.Lablel.Size";
        public const string ScreenGetSnapshotLablelChange = "Screen.GetSnapshot.Lablel.Change";
        public const string ScreenGetSnapshotLablelTodayHigh = "Screen.GetSnapshot.Lablel.TodayHigh";
        public const string ScreenGetSnapshotLablelTodayLow = "Screen.GetSnapshot.Lablel.TodayLow";
        public const string ScreenGetSnapshotLablelLast = "Screen.GetSnapshot.Lablel.Last";
        public const string ScreenGetSnapshotLablelBid = "Screen.GetSnapshot.Lablel.Bid";
        public const string ScreenGetSnapshotLablelAsk = "Screen.GetSnapshot.Lablel.Ask";
        public const string ScreenGetSnapshotLablelChangePercent = "Screen.GetSnapshot.Lablel.ChangePercent";
        public const string ScreenGetSnapshotLablelTodayVolume = "Screen.GetSnapshot.Lablel.TodayVolume";
        public const string ScreenGetSnapshotErrorToManyRequests = "Screen.GetSnapshot.Error.ToManyRequests";
        /// <summary>
        /// Inactivity-period settings: a toggle key, a value key and a confirmation message and
        /// caption pair.
        /// </summary>
        public const string PropertyGeneralDisableInactivityPeriod = "property.general.DisableInactivityPeriod";
        public const string PropertyGeneralDisableInactivityPeriodValue = "property.general.DisableInactivityPeriodValue";
        public const string PropertyGeneralDisableInactivityPeriodConfirmationMessage = "property.general.DisableInactivityPeriod.confirmation.message";
        public const string PropertyGeneralDisableInactivityPeriodConfirmationCaption = "property.general.DisableInactivityPeriod.confirmation.caption";
        /// <summary>
        /// Heatmap keys: a "SettingsGroup." subtree names setting sections, and a "Settings."
        /// subtree holds the options inside them, grouped by sector, industry and symbol level.
        /// </summary>
        public const string PanelHeatmap = "panel.Heatmap";
        public const string PanelHeatmapGradationScaleTooltip = "panel.Heatmap.GradationScale.Tooltip";
        public const string PanelHeatmapSettingsGroupSectorLevel = "panel.Heatmap.SettingsGroup.SectorLevel";
        public const string PanelHeatmapSettingsGroupIndustryLevel = "panel.Heatmap.SettingsGroup.IndustryLevel";
        public const string PanelHeatmapSettingsGroupSymbolLevel = "panel.Heatmap.SettingsGroup.SymbolLevel";
        public const string PanelHeatmapSettingsGroupNumberOfDisplayedSymbols = "panel.Heatmap.SettingsGroup.NumberOfDisplayedSymbols";
        public const string PanelHeatmapSettingsGroupGradationScale = "panel.Heatmap.SettingsGroup.GradationScale";
        public const string PanelHeatmapSettingsGroupVisibility = "panel.Heatmap.SettingsGroup.Visibility";
        public const string PanelHeatmapSettingsGroupView = "panel.Heatmap.SettingsGroup.View";
        public const string PanelHeatmapSettingsSectorLevelColor = "panel.Heatmap.Settings.SectorLevel.Color";
        public const string PanelHeatmapSettingsSectorLevelFontColor = "panel.Heatmap.Settings.SectorLevel.FontColor";
        public const string PanelHeatmapSettingsIndustryLevelColor = "panel.Heatmap.Settings.IndustryLevel.Color";
        public const string PanelHeatmapSettingsIndustryLevelFontColor = "panel.Heatmap.Settings.IndustryLevel.FontColor";
        public const string PanelHeatmapSettingsSymbolLevelCellColors = "panel.Heatmap.Settings.SymbolLevel.CellColors";
        public const string PanelHeatmapSettingsSymbolLevelCellColorsDecrease = "panel.Heatmap.Settings.SymbolLevel.CellColors.Decrease";
        public const string PanelHeatmapSettingsSymbolLevelCellColorsIncrease = "panel.Heatmap.Settings.SymbolLevel.CellColors.Increase";
        public const string PanelHeatmapSettingsSymbolLevelLabelMode = "panel.Heatmap.Settings.SymbolLevel.LabelMode";
        public const string PanelHeatmapSettingsSymbolLevelLabelModeSymbolChange = "panel.Heatmap.Settings.SymbolLevel.LabelMode.SymbolChange";
        public const string PanelHeatmapSettingsSymbolLevelLabelModeSymbol = "panel.Heatmap.Settings.SymbolLevel.LabelMode.Symbol";
        public const string PanelHeatmapSettingsSymbolLevelColor = "panel.Heatmap.Settings.SymbolLevel.Color";
        public const string PanelHeatmapSettingsSymbolLevelNumberOfDisplayedSymbolsVisible = "panel.Heatmap.Settings.SymbolLevel.NumberOfDisplayedSymbols.Visible";
        public const string PanelHeatmapSettingsSymbolLevelNumberOfDisplayedSymbolsColor = "panel.Heatmap.Settings.SymbolLevel.NumberOfDisplayedSymbols.Color";
        public const string PanelHeatmapSettingsSymbolLevelGradationScaleVisible = "panel.Heatmap.Settings.SymbolLevel.GradationScale.Visible";
        /// <summary>
        /// Info-window mode keys: a parent and two child modes, AttachedToCursor and Hidden.
        /// </summary>
        public const string PanelHeatmapSettingsSymbolLevelVisibilityInfoWindowMode = "panel.Heatmap.Settings.SymbolLevel.Visibility.InfoWindowMode";
        public const string PanelHeatmapSettingsSymbolLevelVisibilityInfoWindowModeAttachedToCursor = "panel.Heatmap.Settings.SymbolLevel.Visibility.InfoWindowMode.AttachedToCursor";
        public const string PanelHeatmapSettingsSymbolLevelVisibilityInfoWindowModeHidden = "panel.Heatmap.Settings.SymbolLevel.Visibility.InfoWindowMode.Hidden";
        /// <summary>
        /// View keys, one per field shown on heatmap cells, each one segment below
        /// ".Settings.View.".
        /// </summary>
        public const string PanelHeatmapSettingsViewSector = "panel.Heatmap.Settings.View.Sector";
        public const string PanelHeatmapSettingsViewIndustry = "panel.Heatmap.Settings.View.Industry";
        public const string PanelHeatmapSettingsViewSymbol = "panel.Heatmap.Settings.View.Symbol";
        public const string PanelHeatmapSettingsViewSymbolDescription = "panel.Heatmap.Settings.View.SymbolDescription";
        public const string PanelHeatmapSettingsViewExchange = "panel.Heatmap.Settings.View.Exchange";
        public const string PanelHeatmapSettingsViewLast = "panel.Heatmap.Settings.View.Last";
        public const string PanelHeatmapSettingsViewChange = "panel.Heatmap.Settings.View.Change";
        public const string PanelHeatmapSettingsViewChangePercent = "panel.Heatmap.Settings.View.ChangePercent";
        public const string PanelHeatmapSettingsViewMarketCap = "panel.Heatmap.Settings.View.MarketCap";
        public const string PanelHeatmapFilterShowHideFilterTooltip = "panel.Heatmap.Filter.ShowHideFilter.Tooltip";
        /// <summary>
        /// After its prefix, the value holds a full sentence with spaces and punctuation. The name
        /// reduces it to ScreenRecoveryPassFormRequestSent.
        /// </summary>
        public const string ScreenRecoveryPassFormRequestSent = "screen.RecoveryPassForm.Your request for password recovering has sent successfully. Please check your email!";
        /// <summary>
        /// Password-change result keys, one segment each below "screen.changepass.".
        /// </summary>
        public const string ScreenChangepassUnknownError = "screen.changepass.unknownError";
        public const string ScreenChangepassChanged = "screen.changepass.changed";
        public const string ScreenChangepassNeedVerification = "screen.changepass.needVerification";
        public const string ScreenChangepassWrongVerification = "screen.changepass.wrongVerification";
        public const string ScreenChangepassMinPasswordLength = "screen.changepass.minPasswordLength";
        public const string ScreenChangepassMinPasswordLengthAndCharacterRegisterAndNumberRequired = "screen.changepass.minPasswordLengthAndCharacterRegisterAndNumberRequired";
        public const string ScreenChangepassMinPasswordLengthAndSpecialCharRequirement = "screen.changepass.minPasswordLengthAndSpecialCharRequirement";
        public const string ScreenChangepassLockedAfterBrut = "screen.changepass.lockedAfterBrut";
        public const string ScreenChangepassWrongOldOrNewPassword = "screen.changepass.wrongOldOrNewPassword";
        public const string ScreenChangepassWrongKey = "screen.changepass.wrongKey";
        public const string ScreenChangepassPwdMustBeDifferent = "screen.changepass.pwdMustBeDifferent";
        public const string ScreenChangepassErrorEmail = "screen.changepass.errorEmail";
        public const string ScreenChangepassWrongLogin = "screen.changepass.wrongLogin";
        /// <summary>
        /// Risk-management status keys. Many last segments are phrases with spaces. Two of the keys
        /// sit under ".Trading." instead of ".TradingStatus.".
        /// </summary>
        public const string PanelAccountsAccountDetailsRiskManagementTradingStatusActive = "panel.accounts.accountDetails.RiskManagement.TradingStatus.Active";
        public const string PanelAccountsAccountDetailsRiskManagementTradingStatusClosed = "panel.accounts.accountDetails.RiskManagement.TradingStatus.Closed";
        public const string PanelAccountsAccountDetailsRiskManagementTradingStatusSuspend = "panel.accounts.accountDetails.RiskManagement.TradingStatus.Suspend";
        public const string PanelAccountsAccountDetailsRiskManagementTradingStatusAutoClosed = "panel.accounts.accountDetails.RiskManagement.TradingStatus.Auto closed";
        public const string PanelAccountsAccountDetailsRiskManagementTradingStatusFinraDayTraderStatus = "panel.accounts.accountDetails.RiskManagement.TradingStatus.FinraDayTraderStatus";
        public const string PanelAccountsAccountDetailsRiskManagementTradingStatusLiquidationOnlyStatus = "panel.accounts.accountDetails.RiskManagement.TradingStatus.LiquidationOnlyStatus";
        public const string PanelAccountsAccountDetailsRiskManagementTradingStatusDisabledByRiskRules = "panel.accounts.accountDetails.RiskManagement.TradingStatus.Disabled by risk rules";
        public const string PanelAccountsAccountDetailsRiskManagementTradingStatusNone = "panel.accounts.accountDetails.RiskManagement.TradingStatus.None";
        public const string PanelAccountsAccountDetailsRiskManagementTradingDailyLossLimitReached = "panel.accounts.accountDetails.RiskManagement.Trading.Daily loss limit reached";
        /// <summary>
        /// The value has two spaces before "reached". The key is this exact string, spacing
        /// included.
        /// </summary>
        public const string PanelAccountsAccountDetailsRiskManagementTradingMaxDayVolumeReached = "panel.accounts.accountDetails.RiskManagement.Trading.Max day volume  reached";
        public const string PanelAccountsAccountDetailsRiskManagementTradingStatusWeeklyLostLimitReached = "panel.accounts.accountDetails.RiskManagement.TradingStatus.Weekly lost limit reached";
        public const string PanelAccountsAccountDetailsRiskManagementTradingStatusMaxTrailingDrawdownReached = "panel.accounts.accountDetails.RiskManagement.TradingStatus.Max trailing drawdown was reached";
        public const string PanelAccountsAccountDetailsRiskManagementTradingStatusUnrealizedLossLimitReached = "panel.accounts.accountDetails.RiskManagement.TradingStatus.Unrealized loss limit reached";
        public const string PanelAccountsAccountDetailsRiskManagementTradingStatusMaxDailyProfitReached = "panel.accounts.accountDetails.RiskManagement.TradingStatus.Max daily profit reached";
        public const string PanelAccountsAccountDetailsRiskManagementTradingStatusMaxDrawdownLevelReached = "panel.accounts.accountDetails.RiskManagement.TradingStatus.Max drawdown level was reached";
        public const string PanelAccountsAccountDetailsRiskManagementTradingStatusMaxOrdersPerDayReached = "panel.accounts.accountDetails.RiskManagement.TradingStatus.The maximum number of orders per day was reached";
        public const string PanelAccountsAccountDetailsRiskManagementTradingStatusMaxRelativeDrawdownLevelReached = "panel.accounts.accountDetails.RiskManagement.TradingStatus.Max relative drawdown level was reached";
        /// <summary>
        /// A key for a WebView2 initialization error message.
        /// </summary>
        public const string WebView2InitializationError = "WebView2.InitializationError";
        /// <summary>
        /// Custom-column keys for the project form and the columns manager.
        /// </summary>
        public const string BuilderCreateProjectFormCustomColumn = "builder.createprojectform.Customcolumn";
        public const string ScreenColumnsManagerAddCustom = "screen.columnsManager.AddCustom";
        /// <summary>
        /// A key with a lower-case "panel.orderEntry" prefix, distinct from the "panel.OrderEntry."
        /// keys above.
        /// </summary>
        public const string PanelOrderEntry = "panel.orderEntry";
        /// <summary>
        /// Risk-calculator keys. The calculation-mode key has two children, ByStopLossPrice and
        /// ByMaxRisk, and the rule items hold stop-loss and max-risk values.
        /// </summary>
        public const string PanelRiskCalculatorOrderEntryCalculationMode = "panel.RiskCalculator.OrderEntry.CalculationMode";
        public const string PanelRiskCalculatorOrderEntryQuantity = "panel.RiskCalculator.OrderEntry.Quantity";
        public const string PanelRiskCalculatorOrderEntryMaxRiskPerTrade = "panel.RiskCalculator.OrderEntry.MaxRiskPerTrade";
        public const string PanelRiskCalculatorOrderEntryCalculationModeByStopLossPrice = "panel.RiskCalculator.OrderEntry.CalculationMode.ByStopLossPrice";
        public const string PanelRiskCalculatorOrderEntryCalculationModeByMaxRisk = "panel.RiskCalculator.OrderEntry.CalculationMode.ByMaxRisk";
        public const string PanelRiskCalculatorRiskTableAndAbove = "panel.RiskCalculator.RiskTable.AndAbove";
        public const string PanelRiskCalculatorDailyLossLimitItemRiskRules = "panel.RiskCalculator.DailyLossLimitItem.RiskRules";
        public const string PanelRiskCalculatorDailyLossLimitItemRiskRulesValue = "panel.RiskCalculator.DailyLossLimitItem.RiskRulesValue";
        public const string PanelRiskCalculatorRiskRuleItemStopLossOffsetPercent = "panel.RiskCalculator.RiskRuleItem.StopLossOffsetPercent";
        public const string PanelRiskCalculatorRiskRuleItemMaxRiskPerTrade = "panel.RiskCalculator.RiskRuleItem.MaxRiskPerTrade";
        /// <summary>
        /// A logout-message key for the multi-policy case.
        /// </summary>
        public const string LogoutMessageMultiPolicyLastIsValid = "logoutMessage.MultiPolicy.LastIsValid";
        /// <summary>
        /// Tooltips for the log filters by symbol, route and user.
        /// </summary>
        public const string FullLogsUseSymbolFilterTooltip = "FullLogs.UseSymbolFilter.Tooltip";
        public const string FullLogsUseRouteFilterTooltip = "FullLogs.UseRouteFilter.Tooltip";
        public const string FullLogsUseUserFilterTooltip = "FullLogs.UseUserFilter.Tooltip";
        /// <summary>
        /// Another key with the plural "panels." prefix, this one for an orders button tooltip.
        /// </summary>
        public const string PanelsOrdersButtonsModifyOrderTooltip = "panels.orders.buttons.ModifyOrder.tooltip";
        /// <summary>
        /// A key with its own "AboutScr." prefix.
        /// </summary>
        public const string AboutScrAbout = "AboutScr.About";
    }
}
