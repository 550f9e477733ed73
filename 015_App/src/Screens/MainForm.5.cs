/*
 * Applies a saved list of settings to the running trading application each time callBack receives
 * it. After static properties finish loading asynchronously, the method looks up named
 * PropertyItem entries one at a time. It copies each value into static fields and setters on
 * Utils, AppContext and various panels and services, usually passing the current value as the
 * fallback argument. The lookups are split into try blocks, so a bad entry in one group is logged
 * or swallowed and the later groups still run. The code after the outer try, which re-docks tool
 * strips and feeds further services, is outside that outer handler. Two values carry state across
 * the groups: needSLTPTriggerSettingsMigration is computed early and handed to the watchlist
 * service near the end, and SLTPMappingMigrated is read first and set to true last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.util;
using Controls2;
using Resources;
using LorbeVik.Cache.Instruments;

namespace Screens
{
    [ScreenName("NewNetTrader")]
    public partial class MainForm : MainFormBase, IListener
    {
        /// <summary>
        /// Declared async void, so the caller cannot await it or observe its exceptions. An
        /// exception thrown after the outer try block, in the docking and service code at the end,
        /// is not caught anywhere in this method.
        /// </summary>
        public override async void callBack(ArrayList properties)
        {
            // Becomes true only when at least one SLTP trigger key is present and the mapping was
            // not yet migrated. It is declared outside the try so the watchlist call near the end
            // can still read it if the settings block throws.
            bool needSLTPTriggerSettingsMigration = false;
            // These three are declared before the outer try because they are only used by the
            // docking and service lookups that run after it.
            PropertyItem toolStripDock;
            PropertyItem infoToolStripDock;
            PropertyItem entry;
            try
            {
                // Every lookup below runs after this await resumes, so the individual settings
                // read afterwards can override what the static load set.
                await LoadStaticPropertiesAsync(properties);
                try
                {
                    // A failure to set the user mode is swallowed here so that the logging
                    // settings in the next block are still read.
                    try
                    {
                        AppContext.GetInstance().setUsermode(1);
                    }
                    catch
                    {
                    }
                    try
                    {
                        // The values are cast directly, for example to int or bool. A stored value
                        // of another type throws, and the empty catch then skips the remaining
                        // logging settings in this block.
                        PropertyItem settingEntry = PropertyItem.SearchEntryByName(properties, "property.errorSendingDelay");
                        if (settingEntry != null)
                        {
                            ConsoleForm.errorSendingDelay = (int)settingEntry.getValue();
                        }
                        settingEntry = PropertyItem.SearchEntryByName(properties, "LoggingMode");
                        if (settingEntry != null)
                        {
                            Utils._loggingMode = (bool)settingEntry.getValue();
                        }
                        settingEntry = PropertyItem.SearchEntryByName(properties, "LogMessageFilter");
                        if (settingEntry != null)
                        {
                            string strMessageFilter = (string)settingEntry.getValue();
                            if (!string.IsNullOrEmpty(strMessageFilter))
                            {
                                // The filter is a comma-separated list of message ids. For "12,
                                // x,7" the split gives "12", " x" and "7"; after trimming, 12 and
                                // 7 parse and are added, and "x" is skipped. The list is not
                                // cleared here, so ids added by earlier calls stay.
                                string[] strIds = strMessageFilter.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
                                foreach (string strId in strIds)
                                {
                                    short outInt;
                                    if (short.TryParse(strId.Trim(), out outInt))
                                    {
                                        Utils._messagesToFilter.Add((OffsetMode.MessageType)outInt);
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    // The stored property holds the inverse of the field. The default passed in is
                    // also inverted, so the double negation keeps the field as it is when that
                    // default is used. For example, if the field is true, the default is false and
                    // the result is negated back to true. A stored true makes the field false.
                    Utils._WarnIfWrongOrderParam = !(bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "general.WarnIfWrongOrderParam", !Utils._WarnIfWrongOrderParam);
                    // Each warning threshold is stored as a RoundingSetting: check becomes the
                    // on/off flag and value becomes the limit. getValue is called once for each
                    // field. When the entry is missing, both fields keep their previous values.
                    PropertyItem property = PropertyItem.SearchEntryByName(properties, "general.WarnIfTodayVolumeExeed");
                    if (property != null)
                    {
                        Utils._WarnIfTodayVolumeExeed = ((RoundingSetting)property.getValue()).check;
                        Utils._WarnIfTodayVolumeExeedValue = ((RoundingSetting)property.getValue()).value;
                    }
                    property = PropertyItem.SearchEntryByName(properties, "general.WarnIfOrderQtyExceed");
                    if (property != null)
                    {
                        Utils._WarnIfOrderQtyExceed = ((RoundingSetting)property.getValue()).check;
                        Utils._WarnIfOrderQtyExceedValue = ((RoundingSetting)property.getValue()).value;
                    }
                    property = PropertyItem.SearchEntryByName(properties, "general.WarnIfOrderCapitalExceed");
                    if (property != null)
                    {
                        Utils._WarnIfOrderCapitalExceed = ((RoundingSetting)property.getValue()).check;
                        Utils._WarnIfOrderCapitalExceedValue = ((RoundingSetting)property.getValue()).value;
                    }
                    property = PropertyItem.SearchEntryByName(properties, "general.WarnIfTodayGrossLess");
                    if (property != null)
                    {
                        Utils._WarnIfTodayGrossLess = ((RoundingSetting)property.getValue()).check;
                        Utils._WarnIfTodayGrossLessValue = ((RoundingSetting)property.getValue()).value;
                    }
                    property = PropertyItem.SearchEntryByName(properties, "general.WarnIfAvailibleFundsLess");
                    if (property != null)
                    {
                        Utils._WarnIfAvailibleFundsLess = ((RoundingSetting)property.getValue()).check;
                        Utils._WarnIfAvailibleFundsLessValue = ((RoundingSetting)property.getValue()).value;
                    }
                    property = PropertyItem.SearchEntryByName(properties, "property.general.WarnIfManualPriceDifferFromMarketPrice");
                    if (property != null)
                    {
                        Utils._WarnIfManualPriceDifferFromMarketPrice = ((RoundingSetting)property.getValue()).check;
                        // Unlike the thresholds above, this one stores its value as a double, so
                        // the RoundingSetting value is cast explicitly.
                        Utils._WarnIfManualPriceDifferFromMarketPriceValue = (double)((RoundingSetting)property.getValue()).value;
                    }
                    // Settings.Default receives the whole list at this point, after the warning
                    // thresholds and before the remaining general flags.
                    Settings.Default.Load(properties);
                    Utils._OvernightMarginNotificationMessage = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "general.OvernightMarginNotificationMessage", Utils._OvernightMarginNotificationMessage);
                    Utils._ShowInstrumentHalt = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "general.ShowInstrumentHalt", Utils._ShowInstrumentHalt);
                    Utils._isConfirmationForOrderOptionShown = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.general.showConfirms", Utils._isConfirmationForOrderOptionShown);
                    // The current AppContext value is passed as the fallback, so a missing entry
                    // leaves the FX lots display as it was.
                    AppContext.GetInstance().setIsShowLotsFXEnabled((bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.general.showLotsFX", AppContext.GetInstance().isShowLotsFXEnabled()));
                    property = PropertyItem.SearchEntryByName(properties, "property.general.defaultSymbol");
                    if (property != null)
                    {
                        object defaultSymbol = property.getValue();
                        // Only an InstrumentDescription replaces the global default; values of any
                        // other type are ignored. This must run before the
                        // _defaultInstrumentDescriptions step at the end of this block, which
                        // copies DefaultInstrumentDescription when its own entry is absent.
                        if (defaultSymbol is InstrumentDescription)
                        {
                            InstrumentDescription.DefaultInstrumentDescription = (InstrumentDescription)defaultSymbol;
                        }
                    }
                    property = PropertyItem.SearchEntryByName(properties, "panel.OrderEntry.PositionSizeCalculator.Info");
                    if (property != null)
                    {
                        object positionSizeInfo = property.getValue();
                        // A non-bool value is ignored rather than cast, so a stored value of the
                        // wrong type cannot throw here.
                        if (positionSizeInfo is bool)
                        {
                            bool infoShown = (bool)positionSizeInfo;
                            OrderEntry2.PositionSizeCalculator.positionSizeInfoShown = infoShown;
                        }
                    }
                    Utils._DiskSpaceLimit = (string)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.general.DiskSpaceLimit", Utils._DiskSpaceLimit);
                    // This takes its entries from ProjectPaths.PropertyEntries() rather than from
                    // the loaded list.
                    AppContext.AddInstrumentViewPropertiesToListener(ProjectPaths.PropertyEntries());
                    Utils.setSLTPOffsetMode((bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.sltpOffsetMode", Utils.getSLTPOffsetMode()));
                    // Convert.ToInt32 accepts whichever numeric type the entry holds before the
                    // cast to OffsetModeView. If pips cannot be calculated, a saved OffsetInPips
                    // is changed to OffsetInNewCurrency before it is stored, so pips reach
                    // Utils._offsetMode here only when they are available.
                    OffsetModeView offsetMode = (OffsetModeView)Convert.ToInt32(PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.OffsetMode", Utils._offsetMode));
                    if (!Pricing.PriceCalculator.IsPipsAvailable() && offsetMode == OffsetModeView.OffsetInPips)
                    {
                        offsetMode = OffsetModeView.OffsetInNewCurrency;
                    }
                    Utils._offsetMode = offsetMode;
                    Utils._DefaultValueSLTP = (int)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.defaultValueSLTP", Utils._DefaultValueSLTP);
                    AppContext.GetInstance().setCurrentTimeZone((string)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "CurrentTimeZone", AppContext.GetInstance().getCurrentTimeZone()));
                    // No fallback argument is passed, unlike the neighbouring lookups.
                    ProjectWizard.ScriptConsoleVersionForm.scrDir = (string)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "ScriptConsoleVersion.lastPath");
                    property = PropertyItem.SearchEntryByName(properties, "property.general.favoriteSymbols");
                    // A non-null value is turned into a string and parsed by InstrumentFormatter;
                    // otherwise the current favorite symbols are passed back unchanged.
                    AppContext.GetInstance().setFavoriteSymbols(property?.getValue() != null ? Instruments2.InstrumentFormatter.Parse(property.getValue().ToString()) : AppContext.GetInstance().getFavoriteSymbols());
                    AppContext.GetInstance().setFavoriteAccountsServiceKey((string)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.general.favoriteUsers", AppContext.GetInstance().getFavoriteAccountsServiceKey()));
                    AppContext.GetInstance().setFavoriteScriptsServiceKey((string)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.general.favoriteScripts", AppContext.GetInstance().getFavoriteScriptsServiceKey()));
                    Utils._OERiskDefaultValues = (string)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "OERiskDefaultValues", Utils._OERiskDefaultValues);
                    // This runs after _OERiskDefaultValues has been refreshed, so the order-entry
                    // risk defaults are parsed from the string just loaded.
                    OrderEntry.BaseOrderParameters.setDefaultRiskFromProperties(Utils._OERiskDefaultValues);
                    Utils._UseStopLimitInsteadStop = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.useStopLimitInsteadStop", Utils._UseStopLimitInsteadStop);
                    Utils._OppositeQuoteLevelForStopLimit = (int)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.stopLimitOffset", Utils._OppositeQuoteLevelForStopLimit);
                    // The saved migration flag is read before the trigger keys below, because the
                    // need for migration is computed from it. A value that is not a bool is
                    // ignored.
                    property = PropertyItem.SearchEntryByName(properties, "SLTPMappingMigrated");
                    if (property != null)
                    {
                        object migratedValue = property.getValue();
                        if (migratedValue is bool)
                        {
                            bool migrated = (bool)migratedValue;
                            SLTPTriggerParameters.SLTPMappingMigrated = migrated;
                        }
                    }
                    string[] triggerKeys = new string[]{"property.sltpTriggerNew.BuyTP", "property.sltpTriggerNew.SellTP", "property.sltpTriggerNew.BuySL", "property.sltpTriggerNew.SellSL"};
                    // The trigger block runs only if at least one of the four keys exists in the
                    // list. With none present, the triggers, IsVisibleInOE and the migration flag
                    // are left untouched.
                    if (System.Linq.Enumerable.Any(triggerKeys, (string name) => PropertyItem.SearchEntryByName(properties, name) != null))
                    {
                        // For example, with trigger keys present and SLTPMappingMigrated false,
                        // the flag becomes true and Migrate runs once all four triggers are
                        // loaded. If SLTPMappingMigrated is true, the flag stays false and Migrate
                        // is skipped.
                        needSLTPTriggerSettingsMigration = !SLTPTriggerParameters.SLTPMappingMigrated;
                        SLTPTriggerParameters.TradingDefaultsTriggers.BuyTPTriggerNew = (TriggerPrice)Convert.ToInt32(PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, triggerKeys[0], SLTPTriggerParameters.TradingDefaultsTriggers.BuyTPTriggerNew));
                        SLTPTriggerParameters.TradingDefaultsTriggers.SellTPTriggerNew = (TriggerPrice)Convert.ToInt32(PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, triggerKeys[1], SLTPTriggerParameters.TradingDefaultsTriggers.SellTPTriggerNew));
                        SLTPTriggerParameters.TradingDefaultsTriggers.BuySLTriggerNew = (TriggerPrice)Convert.ToInt32(PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, triggerKeys[2], SLTPTriggerParameters.TradingDefaultsTriggers.BuySLTriggerNew));
                        SLTPTriggerParameters.TradingDefaultsTriggers.SellSLTriggerNew = (TriggerPrice)Convert.ToInt32(PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, triggerKeys[3], SLTPTriggerParameters.TradingDefaultsTriggers.SellSLTriggerNew));
                        SLTPTriggerParameters.IsVisibleInOE = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.sltpTriggerNew", SLTPTriggerParameters.IsVisibleInOE);
                        if (needSLTPTriggerSettingsMigration)
                        {
                            // Migrate is called only after all four trigger values and
                            // IsVisibleInOE have been read from the list.
                            SLTPTriggerParameters.TradingDefaultsTriggers.Migrate();
                        }
                    }
                    // Only the date part is kept, so the comparisons below ignore the time of day.
                    DateTime todayDateTime = Utils.getTodayDateKeeper();
                    DateTime today = todayDateTime.Date;
                    ExpiryValue tif = PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "TIF") as ExpiryValue;
                    if (tif != null)
                    {
                        Utils._TIF = tif.TIFDate;
                        // An expiration date in the past is moved forward to today. For example,
                        // if the stored expiration is yesterday, the field is set to today's date;
                        // a future date is kept as it is. A value that is not an ExpiryValue
                        // leaves the fields unchanged.
                        Utils._TIFDateBeforeExp = tif.ExpirationDate < today ? today : tif.ExpirationDate;
                    }
                    tif = PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.TIF_Limit_And_Stop_Limit") as ExpiryValue;
                    if (tif != null)
                    {
                        Utils._TIF_LIMIT_AND_STOP_LIMIT = tif.TIFDate;
                        Utils._TIF_LIMIT_AND_STOP_LIMIT_DateBeforeExp = tif.ExpirationDate < today ? today : tif.ExpirationDate;
                    }
                    tif = PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.TIF_Stop") as ExpiryValue;
                    if (tif != null)
                    {
                        Utils._TIF_STOP = tif.TIFDate;
                        Utils._TIF_STOP_DateBeforeExp = tif.ExpirationDate < today ? today : tif.ExpirationDate;
                    }
                    // When no product type is stored, the default depends on OneSidePositionForIB:
                    // Margine if it is set, Cash otherwise.
                    Utils._ProductType = (ProductType)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.DefaultProductType", Utils.OneSidePositionForIB ? ProductType.Margine : ProductType.Cash);
                    Utils._isOvernightExecutionFirstSelected = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.DefaultOvernightExecution", Utils._isOvernightExecutionFirstSelected);
                    Utils.setBindOE((bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.layout.bindOE", Utils.getBindOE()));
                    Utils._useBindDetails = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.layout.useBindDetails", Utils._useBindDetails);
                    Utils._linking = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.layout.linking", Utils._linking);
                    Utils._currentWorkspaceName = (string)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.layout.specificWorkspace", Utils._currentWorkspaceName);
                    Utils.setConfirmOrderCreate((bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.oe.confirmOrderCreate", Utils.getConfirmOrderCreate()));
                    Utils._ConfirmOrderCancel = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.oe.confirmOrderCancel", Utils._ConfirmOrderCancel);
                    Utils._ConfirmOrderChange = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.oe.confirmOrderChange", Utils._ConfirmOrderChange);
                    Utils._ConfirmClosePosition = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.oe.confirmClosePosition", Utils._ConfirmClosePosition);
                    Utils._ConfirmReversePosition = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.oe.confirmReversePosition", Utils._ConfirmReversePosition);
                    Utils._shouldConfirmRapidAlerts = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "screen.Alerts.Confirmation.Property", Utils._shouldConfirmRapidAlerts);
                    Utils._confirmIdeaOrderDelete = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "oeIdeas.confirmOrderDelete", Utils._confirmIdeaOrderDelete);
                    Utils._confirmIdeaOrderPlacement = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "oeIdeas.confirmOrderPlacement", Utils._confirmIdeaOrderPlacement);
                    RightPanelPorfolio.listDefaultVisibility1 = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.dealTickets.openOnWorkspace", RightPanelPorfolio.listDefaultVisibility1);
                    // The default for the margin tickets follows listDefaultVisibility1, which was
                    // loaded on the line above, when the Localizer check passes; otherwise it is
                    // true. This default is used only when the entry is missing.
                    bool listDefaultVisibility2 = Localizer.InstantiatePropertyEntryFromFilteredDynamicTradingUI_List("property.dealTickets.openMarginOnWorkspace.Default") ? RightPanelPorfolio.listDefaultVisibility1 : true;
                    RightPanelPorfolio.listDefaultVisibility2 = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.dealTickets.openMarginOnWorkspace", listDefaultVisibility2);
                    Utils._showInLittleTray = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.dealTickets.showInApplicationTray", Utils._showInLittleTray);
                    App.Panels.ProductsPanel.showConfirmations = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.dealTickets.showInformationMessageSubscribeUnsubscribe", App.Panels.ProductsPanel.showConfirmations);
                    CopyTradingSettingsView.SetIsRestoreAccountSelectonStatus((bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "panel.CopyTrading.ShowConfirmationLabel", CopyTradingSettingsView.IsRestoreAccountSelectonStatus()));
                    // The routing account can be stored either as a login string or as a list of
                    // accounts. A string is used directly; for a list, the login of the account
                    // returned by GetFirstAccount is used. Any other type leaves _selectedAccount
                    // as it was.
                    object routingAccount = PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "routing.account", Utils._selectedAccount);
                    string accountLogin = routingAccount as string;
                    if (accountLogin != null)
                    {
                        Utils._selectedAccount = accountLogin;
                    }
                    else
                    {
                        List<Account> accounts = routingAccount as List<Account>;
                        if (accounts != null)
                        {
                            Utils._selectedAccount = Account.GetFirstAccount(accounts).AccountLogin;
                        }
                    }
                    Utils._selectedOrderType = (string)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.routing.orderType", Utils._selectedOrderType);
                    Utils._selectedOrderTif = (string)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "routing.expiration", Utils._selectedOrderTif);
                    Utils._selectedOrderPlacement = (string)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "routing.placement", Utils._selectedOrderPlacement);
                    Utils._selectedOrderClosing = (string)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "routing.closing", Utils._selectedOrderClosing);
                    Utils._IsWarnRunningTsl = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.tsl.warnRunningStrategy", Utils._IsWarnRunningTsl);
                    Utils._WarnIfQuantityToCloseMoreThanMaxLot = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "general.WarnIfQuantityToCloseMoreThanMaxLot", Utils._WarnIfQuantityToCloseMoreThanMaxLot);
                    Instruments2.LeverageSettings.SetWarnLeverageUsage((bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "general.WarnLeverageUsage", Instruments2.LeverageSettings.GetWarnLeverageUsage()));
                    CopyTradingSettingsView.SetWarningText((bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "panel.CopyTrading.Warning.Settings.Text", CopyTradingSettingsView.GetWarningText()));
                    CopyTradingSettingsView.SetWarningTextAfterRelogin((bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "panel.CopyTrading.Warning.AfterRelogin.Settings.Text", CopyTradingSettingsView.GetWarningTextAfterRelogin()));
                    Core2.OffMarketWarning.SetWarningText((bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "settings.warning.offmarket.text", Core2.OffMarketWarning.GetWarningText()));
                    Utils._ShowFullMarginInOE = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.oe.showFullMarginInOE", Utils._ShowFullMarginInOE);
                    Utils._oneClickTradingInMatrix = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.matrixOneClickTrading", Utils._oneClickTradingInMatrix);
                    Utils._matrixScrollToCenterByTrade = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.matrixScrollToCenterByTrade", Utils._matrixScrollToCenterByTrade);
                    Sounds.SoundPlayer.LoadSettings(properties);
                    // This simplifies to !isNative || !Utils.isNativeOS(), so the saved language
                    // is skipped only when both are true.
                    bool applyLanguage = !isNative || isNative && !Utils.isNativeOS();
                    property = PropertyItem.SearchEntryByName(properties, "Language");
                    // ApplyLanguage is called only when a stored language exists and differs from
                    // the current one, so loading the same language again does not re-localize.
                    if (applyLanguage && property != null && property.getValue() != null && Localizer.GetCurrentLanguage() != property.getValue().ToString())
                    {
                        ApplyLanguage(property.getValue().ToString());
                    }
                    property = PropertyItem.SearchEntryByName(properties, "property.general.favoriteInstruments");
                    // Favorite instruments are deserialized from the stored string; when the entry
                    // or its value is missing, the current list is passed back.
                    AppContext.GetInstance().setFavoriteInstruments(property?.getValue() != null ? FavoritesList.Deserialize(property.getValue().ToString()) : AppContext.GetInstance().getFavoriteInstruments());
                    property = PropertyItem.SearchEntryByName(properties, "ribbon.enviroment.showToolbar");
                    if (property != null && property.getValue() is bool)
                    {
                        ToolbarVisible = false;
                    }
                    property = PropertyItem.SearchEntryByName(properties, "ribbon.enviroment.showInfoToolbar");
                    // The info toolbar visibility is applied only when the stored value is a bool.
                    if (property != null && property.getValue() is bool)
                    {
                        AdminPanelVisible = (bool)property.getValue();
                    }
                    Bindings2.CacheBridge.SetFrontendSettings(properties);
                    // If the stored lock-trading flag differs from the current one, "0" is saved
                    // under ENVIROMENT_LOCKTRADING. The call is awaited, so everything below
                    // resumes afterwards.
                    if ((bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "general.lockTrading", Utils.isTradingDisabledByUser()) != Utils.isTradingDisabledByUser())
                    {
                        await AccountLookup.ActionRegistry.ActionDispatcher.SaveSettingInXmlSettings("ENVIROMENT_LOCKTRADING", "0");
                    }
                    _ = (string)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "style");
                    property = PropertyItem.SearchEntryByName(properties, "AccountLinkingEnabled");
                    // The cast assumes a bool value. Account linking is only ever switched on
                    // here; a stored false leaves IsAccountLinking unchanged.
                    if (property != null && (bool)property.getValue())
                    {
                        App.Panels.AccountDetailsPanel.IsAccountLinking = true;
                    }
                    property = PropertyItem.SearchEntryByName(properties, "AutoAllocateAccountsMode");
                    if (property != null)
                    {
                        // The stored value is cast directly to AllocationMode, so a value of
                        // another type throws and ends this block in the catch below.
                        Allocation.AccountAllocator.SetMode((Allocation.AllocationMode)property.getValue());
                    }
                    property = PropertyItem.SearchEntryByName(properties, "_defaultInstrumentDescriptions");
                    // The as-cast turns a missing entry, a null value or a value of another type
                    // into null, and each of these falls back to DefaultInstrumentDescription,
                    // which may have been set earlier in this method.
                    InstrumentDescription instrumentDescription = property?.getValue() as InstrumentDescription;
                    if (instrumentDescription != null)
                    {
                        App.Panels.DefaultValuesService._defaultInstrumentDescriptions = instrumentDescription;
                    }
                    else
                    {
                        App.Panels.DefaultValuesService._defaultInstrumentDescriptions = InstrumentDescription.DefaultInstrumentDescription;
                    }
                    property = PropertyItem.SearchEntryByName(properties, "_defaultTimeFrame");
                    // Any missing or mistyped value falls back to a new TimeFrame(1, 1).
                    Parties.TimeFrame timeFrame = property?.getValue() as Parties.TimeFrame;
                    if (timeFrame != null)
                    {
                        App.Panels.DefaultValuesService._defaultTimeFrame = timeFrame;
                    }
                    else
                    {
                        App.Panels.DefaultValuesService._defaultTimeFrame = new Parties.TimeFrame(1, 1);
                    }
                }
                catch (Exception error1)
                {
                    // The error is logged, and the window geometry block below still runs.
                    Utils.LogError(error1);
                }
                try
                {
                    try
                    {
                        // A minimized state is treated as normal, so only a saved maximized state
                        // sets needShowMaximizedWindowAfterLogin. A failure in this lookup is
                        // swallowed so that the position and size are still read.
                        FormWindowState windowState = (FormWindowState)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.windowState", WindowState);
                        if (windowState == FormWindowState.Minimized)
                        {
                            windowState = FormWindowState.Normal;
                        }
                        if (windowState == FormWindowState.Maximized)
                        {
                            needShowMaximizedWindowAfterLogin = true;
                        }
                    }
                    catch
                    {
                    }
                    // The current form bounds are the fallbacks, so missing entries leave the
                    // position and size as they are.
                    int X = (int)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "x", Left);
                    int Y = (int)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "y", Top);
                    int WIDTH = (int)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "w", Width);
                    int HEIGHT = (int)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "h", Height);
                    // These four values build the bounding box of all screens. They start at 0, so
                    // the box always includes the origin. For example, with a primary screen at
                    // (0,0,1920,1080) and a second screen at (-1920,0,1920,1080), the result is
                    // minleft -1920, mintop 0, maxright 1920 and maxbottom 1080.
                    int minleft = 0;
                    int mintop = 0;
                    int maxright = 0;
                    int maxbottom = 0;
                    foreach (Screen item in Screen.AllScreens)
                    {
                        if (minleft > item.Bounds.X)
                        {
                            minleft = item.Bounds.X;
                        }
                        if (mintop > item.Bounds.Y)
                        {
                            mintop = item.Bounds.Y;
                        }
                        if (maxright < item.Bounds.X + item.Bounds.Width)
                        {
                            maxright = item.Bounds.X + item.Bounds.Width;
                        }
                        if (maxbottom < item.Bounds.Y + item.Bounds.Height)
                        {
                            maxbottom = item.Bounds.Y + item.Bounds.Height;
                        }
                    }
                    // The comparisons are strict, so a saved corner lying exactly on the box edge
                    // is rejected. On a single screen at the origin, X = 0 falls back to centering
                    // the window.
                    if (X > minleft && X < maxright && (Y > mintop && Y < maxbottom))
                    {
                        Location = new Point(X, Y);
                        LocationRestoredX = X;
                        LocationRestoredY = Y;
                    }
                    else
                    {
                        StartPosition = FormStartPosition.CenterScreen;
                    }
                    // The saved size is applied only if the restored corner plus the width and
                    // height stays inside the right and bottom edges of the box. For example, if
                    // LocationRestoredX is 100 and maxright is 1920, a width of 1900 is rejected
                    // and 1800 is accepted.
                    if (LocationRestoredX + WIDTH < maxright && LocationRestoredY + HEIGHT < maxbottom)
                    {
                        Width = WIDTH;
                        Height = HEIGHT;
                        SizeRestoredWidth = WIDTH;
                        SizeRestoredHeight = HEIGHT;
                    }
                }
                catch (Exception)
                {
                    // Any error while restoring the geometry leaves the window maximized.
                    WindowState = FormWindowState.Maximized;
                }
                try
                {
                    // These two settings share one try, so a bad saveloadOffline value also skips
                    // the account groups file.
                    Utils.saveLoadOffline = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.saveloadOffline", Utils.saveLoadOffline);
                    AppContext.AccountData.GetAccountGroupsService().setAccountGroupsFile((string)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.general.accountgroups", AppContext.AccountData.GetAccountGroupsService().getAccountGroupsFile()));
                }
                catch (Exception)
                {
                }
                try
                {
                    // The current multi symbols are the fallback. A value that is not a
                    // List<SymbolName> leaves multiSymbols null, and the block then does nothing.
                    object multiSymbolsValue = PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.general.multiSymbols", AppContext.AccountData.GetMultiColumnSettingsService().GetMultiSymbols());
                    List<Instruments2.SymbolName> multiSymbols = null;
                    if (multiSymbolsValue is List<Instruments2.SymbolName>)
                    {
                        multiSymbols = (List<Instruments2.SymbolName>)multiSymbolsValue;
                    }
                    if (multiSymbols is object)
                    {
                        // If a cache exists and reports itself obsolete, the symbols are stored
                        // and saved to file; otherwise they are only set through
                        // SetMultiSymbolsTemporender.
                        if (Core2.AppContext.AppSession().AccountData.DCache != null && Core2.AppContext.AppSession().AccountData.DCache.isObsolete())
                        {
                            AppContext.AccountData.GetMultiColumnSettingsService().SetMultiSymbols(multiSymbols);
                            Core2.AppContext.AppSession().AccountData.GetMultiColumnSettingsService().SaveFile();
                        }
                        else
                        {
                            AppContext.AccountData.GetMultiColumnSettingsService().SetMultiSymbolsTemporender(multiSymbols);
                        }
                    }
                }
                catch
                {
                }
                // This call and the bind-settings loop below are covered only by the outer try.
                Core2.AppContext.AppSession().AccountData.updateForSycn(properties);
                // The bind settings are rebuilt from scratch on each call. Only entries whose type
                // code is 29 are copied, and a null value is stored as an empty string.
                Utils._bindSettings.Clear();
                foreach (PropertyItem item in properties)
                {
                    if (item.getType() == 29)
                    {
                        Utils._bindSettings.Add(new NamedValue(item.getName(), item.getValue()?.ToString() ?? ""));
                    }
                }
                try
                {
                    Utils.isAbbreviateVolumes = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.isAbbreviateVolumes", Utils.isAbbreviateVolumes);
                    Controls2.CreateParent.isShowToolTips = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.isShowToolTips", Controls2.CreateParent.isShowToolTips);
                    Utils.isRoundedAvgPrice = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.IsRoundedAvgPrice", Utils.isRoundedAvgPrice);
                    Utils.showCommissionsOE = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.showCommissionsOE", Utils.showCommissionsOE);
                    Utils.showLevel2OE = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.showLevel2OE", Utils.showLevel2OE);
                    Parties.ChartProperties.step = (int)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.chartProp.rangeHeight", Parties.ChartProperties.step);
                    PropertyItem chartEntry = PropertyItem.SearchEntryByName(properties, "property.backgroundSymbolsOpacity");
                    if (chartEntry != null)
                    {
                        // The opacity is stored as a percentage and converted to a fraction, so
                        // for example a stored 75 becomes 0.75f.
                        Utils._defaultBackgroundSymbolsOpacity = (Convert.ToInt32(chartEntry.getValue())) / 100f;
                    }
                    chartEntry = PropertyItem.SearchEntryByName(properties, "chartMouseWheelAction");
                    if (chartEntry != null)
                    {
                        // The stored number is converted with Convert.ToInt32 and cast to
                        // MouseWheelActionType.
                        Utils._storedMouseWheelAction = (MouseWheelActionType)Convert.ToInt32(chartEntry.getValue());
                    }
                }
                catch
                {
                }
                try
                {
                    Utils._traderDepRowsInMarketDepth = (int)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.defRowsInMarketDepth", Utils._traderDepRowsInMarketDepth);
                    Utils._synhronizePriceBarCursor = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.synhronizeCursor", Utils._synhronizePriceBarCursor);
                    Utils._chartPeriodDefaultValues = (string)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.chartPeriodDefaultValues", Utils._chartPeriodDefaultValues);
                    // This runs after _chartPeriodDefaultValues has been refreshed, so the chart
                    // receives the string just loaded.
                    NewBasicChartView.SetChartPeriodDefaultValues(Utils._chartPeriodDefaultValues);
                }
                catch (Exception)
                {
                }
                // These reads sit only inside the outer try. A failed cast here skips the
                // forwarding calls that follow, including BuilderManager, and lands in the outer
                // catch.
                Utils._useSellBuy = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.cellscin.useSellBuy", Utils._useSellBuy);
                Utils._HideQuickOE = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "HideQuickOE", Utils._HideQuickOE);
                Utils._kbLogin = (string)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "kbLogin", Utils._kbLogin);
                Utils._kbPassword = (string)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "kbPassword", Utils._kbPassword);
                Utils._ScriptServerLogin = (string)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.ScriptServerLogin", Utils._ScriptServerLogin);
                Utils._ScriptServerPassword = (string)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "property.ScriptServerPassword", Utils._ScriptServerPassword);
                Snapshots.SnapshotSender.wasSentGeneralSettingsSnapshot = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "IsSendedGeneralSettingsSnapshot", Snapshots.SnapshotSender.wasSentGeneralSettingsSnapshot);
                // The info toolbar receives the same list to read its own settings.
                if (environmentInfoToolStrip != null)
                {
                    environmentInfoToolStrip.callBack(properties);
                }
                // When restoreWorkspace is set, the chart drawing configuration is rebuilt and
                // SettingsUpdated subscribers are notified. Otherwise, only in integrated mode,
                // the two alert panels refresh their settings, each skipped if absent.
                if (restoreWorkspace)
                {
                    changesResolver.reinstantiateChartDrawingConfiguration();
                    if (this.SettingsUpdated != null)
                    {
                        this.SettingsUpdated();
                    }
                }
                else if (Utils.isIntegrated && RssManagement.AppContext.tabAlerts != null)
                {
                    RssManagement.AppContext.tabAlerts.rightPanelSoundAlerts?.UpdateSettings();
                    RssManagement.AppContext.tabAlerts.rightPanelAlerts?.UpdateSettings();
                }
                Builder.BuilderManager.Instance.callBack(properties);
            }
            catch (Exception ev)
            {
                // Only the message is logged. The code after this point still runs, because it is
                // outside the outer try.
                Utils.LogError("Error NetTrder.callBack(main)" + ev.Message);
            }
            // The saved dock side is compared as a string. The strip is moved only if it is not
            // already in the target panel. RefreshPanelBounds runs whenever the entry exists and
            // the strip has a parent, even if nothing moved.
            toolStripDock = PropertyItem.SearchEntryByName(properties, "toolStrip.Parent.Dock");
            if (toolStripDock != null && environmentToolStrip != null && environmentToolStrip.Parent != null)
            {
                if (toolStripDock.getValue().ToString() == "Right" && environmentToolStripContainer.RightToolStripPanel != null)
                {
                    if (environmentToolStrip.Parent != environmentToolStripContainer.RightToolStripPanel)
                    {
                        environmentToolStrip.Parent.Controls.Remove(environmentToolStrip);
                        environmentToolStripContainer.RightToolStripPanel.Controls.Add(environmentToolStrip);
                    }
                }
                else if (toolStripDock.getValue().ToString() == "Left" && environmentToolStripContainer.LeftToolStripPanel != null)
                {
                    if (environmentToolStrip.Parent != environmentToolStripContainer.LeftToolStripPanel)
                    {
                        environmentToolStrip.Parent.Controls.Remove(environmentToolStrip);
                        environmentToolStripContainer.LeftToolStripPanel.Controls.Add(environmentToolStrip);
                    }
                }
                else if (toolStripDock.getValue().ToString() == "Bottom" && environmentToolStripContainer.BottomToolStripPanel != null && environmentToolStrip.Parent != environmentToolStripContainer.BottomToolStripPanel)
                {
                    environmentToolStrip.Parent.Controls.Remove(environmentToolStrip);
                    environmentToolStripContainer.BottomToolStripPanel.Controls.Add(environmentToolStrip);
                }
                RefreshPanelBounds();
            }
            infoToolStripDock = PropertyItem.SearchEntryByName(properties, "infoToolStrip.Parent.Dock");
            if (infoToolStripDock != null && environmentInfoToolStrip != null && environmentInfoToolStrip.Parent != null)
            {
                // The stored value is cast to int and then to DockStyle. Top places the strip in
                // the top panel; any other style, for example Bottom, places it in the bottom
                // panel. Nothing moves if the parent's Dock already matches.
                DockStyle infoDock = (DockStyle)(int)infoToolStripDock.getValue();
                if (environmentInfoToolStrip.Parent.Dock != infoDock)
                {
                    environmentInfoToolStrip.Parent.Controls.Remove(environmentInfoToolStrip);
                    ((infoDock == DockStyle.Top) ? environmentToolStripContainer.TopToolStripPanel : environmentToolStripContainer.BottomToolStripPanel).Controls.Add(environmentInfoToolStrip);
                    RefreshPanelBounds();
                }
            }
            // The default here is false, not the current value, so a missing entry hides the algo
            // trader.
            algoTrader_visible = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "AlgoTraderVisible", false);
            // The algo trader entries are collected only the first time, while the list is still
            // null; later calls leave the first snapshot unchanged. Name matching uses Contains,
            // which is case-sensitive.
            if (RssManagement.AppContext.algoTraderProperties == null)
            {
                RssManagement.AppContext.algoTraderProperties = new ArrayList();
                for (int i = 0; i < properties.Count; i++)
                {
                    PropertyItem item = properties[i] as PropertyItem;
                    if (item != null && item.getName().Contains("algoTrader"))
                    {
                        RssManagement.AppContext.algoTraderProperties.Add(item);
                    }
                }
            }
            // A failure while parsing the user colors is swallowed so the later settings still
            // load.
            entry = PropertyItem.SearchEntryByName(properties, "ColorDialog_UserColors");
            if (entry != null && entry.getValue() is string)
            {
                try
                {
                    Controls2.NewCustomColor.GetInstance().SetUserColorsFromString(entry.getValue().ToString());
                }
                catch
                {
                }
            }
            entry = PropertyItem.SearchEntryByName(properties, "SelectedTimeZones");
            if (entry != null && entry.getValue() is string)
            {
                try
                {
                    // The list is cleared before it is refilled, so the stored string fully
                    // replaces earlier zones. Empty parts are dropped, for example "A;;B" gives A
                    // and B. If the split or an add throws, the list may stay partly filled.
                    Core2.AppContext.AppSession().GetInstance().TimeZones.Clear();
                    string[] timeZones = entry.getValue().ToString().Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string timeZone in timeZones)
                    {
                        Core2.AppContext.AppSession().GetInstance().TimeZones.Add(timeZone);
                    }
                }
                catch
                {
                }
            }
            OrderEntry2.OrderActionService.LoadProperties(properties);
            entry = PropertyItem.SearchEntryByName(properties, "instruments_defaults");
            if (entry != null)
            {
                // needSLTPTriggerSettingsMigration, computed in the trigger block above, tells the
                // watchlist service whether the stored instrument defaults still need migrating. A
                // value that is not a string is passed as null.
                Core2.AppContext.AppSession().GetInstance().GetWatchlistService().setProperties(entry.getValue() as string, needSLTPTriggerSettingsMigration);
            }
            entry = PropertyItem.SearchEntryByName(properties, "rss_sources");
            if (entry != null)
            {
                Core2.AppContext.AppSession().GetInstance().GetRssSettingsService().setProperties(entry.getValue() as string);
            }
            if (!Utils.isIntegrated)
            {
                // This call is made only when not integrated, and it receives the whole list.
                Bindings2.RightPanelMaxOrder.callBack(properties);
            }
            entry = PropertyItem.SearchEntryByName(properties, "update_time");
            if (entry != null)
            {
                // Like the two ping values below, this is cast directly to int; a value of another
                // type throws outside any handler in this method.
                RssManagement.NTFiveMinuteBasedBarsCreator.UpdateTimeMindUTC = (int)entry.getValue();
            }
            entry = PropertyItem.SearchEntryByName(properties, "PingTimeOut");
            if (entry != null)
            {
                Connection.PingServerSettingsSetter.timeOut = (int)entry.getValue();
            }
            entry = PropertyItem.SearchEntryByName(properties, "PingPeriod");
            if (entry != null)
            {
                Connection.PingServerSettingsSetter.duration = (int)entry.getValue();
            }
            entry = PropertyItem.SearchEntryByName(properties, "ShowLanguageSelectorOnLoginScreenProgramIni");
            if (entry != null)
            {
                // Wrapping the value in a nullable bool separates "not stored" (null) from an
                // explicit true or false.
                Utils._ShowLanguageSelectorOnLoginScreenProgramIni = new bool?((bool)entry.getValue());
            }
            Utils._HideTradingIdeasPopup = (bool)PropertyItem.SearchEntryByNameOrSetDefaultValue(properties, "hideTradingIdeasPopup", Utils._HideTradingIdeasPopup);
            entry = PropertyItem.SearchEntryByName(properties, "AppInstallId");
            if (entry != null)
            {
                Snapshots.SnapshotSender.setAppInstallId((string)entry.getValue());
            }
            if (!Utils.isIntegrated)
            {
                // The onboarding window receives only this one entry, wrapped in a new list, and
                // only when not integrated.
                entry = PropertyItem.SearchEntryByName(properties, "OnBoardingIsShown");
                if (entry != null)
                {
                    com.TalnoNor.Trading.controls.element.OnBoarding.OnBoardingWindow.Properties = new ArrayList {entry};
                }
            }
            OrderEntry2.TimeFrameSelector.LoadTimeFrames(properties);
            // After this line SLTPMappingMigrated reads true. On a later call it stays true unless
            // the SLTPMappingMigrated entry read at the start of the settings block overrides it,
            // so the trigger migration runs at most once per such state.
            SLTPTriggerParameters.SLTPMappingMigrated = true;
            Legends.TradingLegendTabActionController.callBack(properties);
            // Refresh redraws the form after all settings and dock changes have been applied.
            Refresh();
        }
    }
}
