/*
 * Applies a saved list of settings properties to the main form and to shared static state such as
 * Utils, the session cache and several panel and chart settings. The colour scheme is applied
 * first; then each preference is looked up by key with DynProperty.FindProperty or read with
 * DynProperty.GetValue, with the current value passed as the fallback. Most groups of keys sit in
 * their own try/catch, so a bad value stops only the rest of its own group, and an outer catch
 * logs anything that escapes. Window placement is checked against the combined bounds of all
 * screens before it is used. Toolbar docking, AlgoTrader, colours, time zones, menus and the
 * remaining settings are applied after the outer try, and the form is repainted last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using AccountLookup;
using AppSettings;
using AppSettings2;
using Builder;
using Calendar;
using CoreTypes;
using Dispatch;
using Localization;
using OrderEntry;
using OrderEntry2;
using Panels;
using RssManagement;


namespace NetTrader
{
    [ControlName("NewNetTrader")]
    public partial class MainForm : MainFormBase, ILocalizable
    {
        /// <summary>
        /// Because the method is async void, the caller cannot await it: at the await for the
        /// lock-trading dispatch, control returns to the caller if that task has not yet completed,
        /// and every setting after that point is applied only when the task finishes. In WinForms
        /// the continuation resumes on the UI thread's synchronization context.
        /// </summary>
        public async void callBack(ArrayList properties)
        {
            // Nothing in this method sets this to true, so the window-state block further down
            // always runs.
            bool isStateImported = false;

            try
            {
                // This call sits inside the outer try but before any inner one, so if it throws,
                // control jumps straight to the outer catch and every setting up to the toolbar
                // docking code is skipped.
                ApplyColorScheme(properties);

                try
                {
                    try
                    {
                        // Any failure to set the cache mode is swallowed so that loading the
                        // remaining settings goes on.
                        session.GetCache().SetMode(1);
                    }
                    catch
                    {
                    }

                    try
                    {
                        DynProperty property;
                        // A direct cast such as (int) needs the boxed value to be exactly that
                        // type; any other type throws InvalidCastException, and the empty catch
                        // below then also skips the logging keys that follow in this block.
                        if ((property = DynProperty.FindProperty(properties, "property.errorSendingDelay")) != null)
                        {
                            Globals.ErrorSendingDelay = (int)property.Value;
                        }

                        if ((property = DynProperty.FindProperty(properties, "LoggingMode")) != null)
                        {
                            Utils.IsLoggingMode = (bool)property.Value;
                        }

                        if ((property = DynProperty.FindProperty(properties, "LogMessageFilter")) != null)
                        {
                            string filterText = (string)property.Value;
                            if (!string.IsNullOrEmpty(filterText))
                            {
                                // Example: "12, ,abc,7" splits into "12", " ", "abc" and "7"; the
                                // blank entry trims to an empty string and, like "abc", fails
                                // short.TryParse, so only 12 and 7 are added. Nothing clears the
                                // filter here, so each call adds to what is already there.
                                foreach (var item in filterText.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                                {
                                    if (short.TryParse(item.Trim(), out var result))
                                    {
                                        Utils.LogMessageFilter.Add(result);
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }

                    // The stored key says whether to warn, while the flag says whether to hide, so
                    // the value is negated; the fallback is negated as well so that, if the key is
                    // absent, the double negation leaves the flag as it was (hide false gives
                    // fallback true, which negates back to false).
                    Utils.IsHideQtyParamErrorMessages = !(bool)DynProperty.GetValue(properties, "general.WarnIfWrongOrderParam", !Utils.IsHideQtyParamErrorMessages);

                    DynProperty dynProperty;
                    // Each of these alert keys holds a BoolNumeric whose AlertValue and AlertMode
                    // are copied as a pair; a value of another type throws here and the catch
                    // below logs it and skips every later setting in this block.
                    if ((dynProperty = DynProperty.FindProperty(properties, "general.WarnIfTodayVolumeExeed")) != null)
                    {
                        Utils.AlertmountValueOfTodayVolumeExceeded = ((BoolNumeric)dynProperty.Value).AlertValue;
                        Utils.AlertModeValueOfTodayVolumeExceeded = ((BoolNumeric)dynProperty.Value).AlertMode;
                    }

                    if ((dynProperty = DynProperty.FindProperty(properties, "general.WarnIfOrderQtyExceed")) != null)
                    {
                        Utils.AlertmountValueOfOrderSizeExceeded = ((BoolNumeric)dynProperty.Value).AlertValue;
                        Utils.AlertModeValueOfOrderSizeExceeded = ((BoolNumeric)dynProperty.Value).AlertMode;
                    }

                    if ((dynProperty = DynProperty.FindProperty(properties, "general.WarnIfOrderCapitalExceed")) != null)
                    {
                        Utils.AlertmountValueOfOrderCapitalExceeded = ((BoolNumeric)dynProperty.Value).AlertValue;
                        Utils.AlertModeValueOfOrderCapitalExceeded = ((BoolNumeric)dynProperty.Value).AlertMode;
                    }

                    if ((dynProperty = DynProperty.FindProperty(properties, "general.WarnIfTodayGrossLess")) != null)
                    {
                        Utils.AlertmountValueOfTodayGrossLess = ((BoolNumeric)dynProperty.Value).AlertValue;
                        Utils.AlertModeValueOfTodayGrossLess = ((BoolNumeric)dynProperty.Value).AlertMode;
                    }

                    if ((dynProperty = DynProperty.FindProperty(properties, "general.WarnIfAvailibleFundsLess")) != null)
                    {
                        Utils.AlertmountValueOfFundsLess = ((BoolNumeric)dynProperty.Value).AlertValue;
                        Utils.AlertModeValueOfFundsLess = ((BoolNumeric)dynProperty.Value).AlertMode;
                    }

                    // Unlike the other alert keys, here AlertValue turns the check on or off and
                    // AlertMode is used as the percentage, converted to double.
                    if ((dynProperty = DynProperty.FindProperty(properties, "property.general.WarnIfManualPriceDifferFromMarketPrice")) != null)
                    {
                        Utils.IsManulaPriceDifferenceAlertEnabled = ((BoolNumeric)dynProperty.Value).AlertValue;
                        Utils.ManualPriceDifferencePercent = (double)((BoolNumeric)dynProperty.Value).AlertMode;
                    }

                    // ConfigLoader gets the whole list at this point in the sequence; an exception
                    // from it goes to the logging catch and skips every setting read after it in
                    // this block.
                    ConfigLoader.Load(properties);

                    Utils.AlertOvernightMargin = (bool)DynProperty.GetValue(properties, "general.OvernightMarginNotificationMessage", Utils.AlertOvernightMargin);
                    Utils.ShowInstrumentHaltMessage = (bool)DynProperty.GetValue(properties, "general.ShowInstrumentHalt", Utils.ShowInstrumentHaltMessage);
                    Utils.IsShowConfirmation = (bool)DynProperty.GetValue(properties, "property.general.showConfirms", Utils.IsShowConfirmation);

                    // The fallback is read from the cache itself, so a missing key writes back the
                    // value the cache already holds.
                    session.GetCache().SetShowTableInLot((bool)DynProperty.GetValue(properties, "property.general.showLotsFX", session.GetCache().GetShowTableInLot()));

                    // The type test means a value of any other type is ignored rather than
                    // throwing.
                    if ((dynProperty = DynProperty.FindProperty(properties, "property.general.defaultSymbol")) != null && dynProperty.Value is InstrumentDescription)
                    {
                        InstrumentDescription.DefaultInstrumentDescription = (InstrumentDescription)dynProperty.Value;
                    }

                    Utils.DiskSpaceLimit = (string)DynProperty.GetValue(properties, "property.general.DiskSpaceLimit", Utils.DiskSpaceLimit);
                    session.OnUseFractionalPointsChanged(ApplicationInfo.UseFractionalPoints());

                    Utils.SetOffsetMode((bool)DynProperty.GetValue(properties, "property.sltpOffsetMode", Utils.GetOffsetMode()));

                    // When the newer OffsetMode key is missing, the older boolean key is read
                    // instead: only a true value selects FractionInTick, and false or absent
                    // leaves the current mode unchanged. When the newer key exists,
                    // Convert.ToInt32 accepts any convertible numeric or string value before it is
                    // cast to the enum.
                    if (DynProperty.FindProperty(properties, "property.OffsetMode") == null)
                    {
                        DynProperty migrate = DynProperty.FindProperty(properties, "general.UseFractinalTicksForForex");
                        if (migrate != null && (bool)migrate.Value)
                            Utils.OffsetModeValue = OffsetModeView.FractionInTick;
                    }
                    else
                        Utils.OffsetModeValue = (OffsetModeView)Convert.ToInt32(DynProperty.GetValue(properties, "property.OffsetMode", Utils.OffsetModeValue));

                    Utils.TriggerDefaultValue = (int)DynProperty.GetValue(properties, "property.defaultValueSLTP", Utils.TriggerDefaultValue);
                    Utils.UseDefaultSetting = (bool)DynProperty.GetValue(properties, "property.isDefaultValueSLTP", Utils.UseDefaultSetting);

                    session.GetCache().SetTimeZoneId((string)DynProperty.GetValue(properties, "CurrentTimeZone", session.GetCache().GetTimeZoneId()));

                    // Unlike its neighbours, this read passes no fallback value.
                    ScriptConsoleControl.LastPathExplicitlyInScript = (string)DynProperty.GetValue(properties, "ScriptConsoleVersion.lastPath");

                    dynProperty = DynProperty.FindProperty(properties, "property.general.favoriteSymbols");
                    // If the property is missing or its value is null, the cache's current
                    // favourites are set back unchanged; otherwise the value is turned into a
                    // string and deserialized.
                    session.GetCache().SetFavoriteSymbols((dynProperty?.Value != null) ? NumberFormat.Deserialize(dynProperty.Value.ToString()) : session.GetCache().GetFavoriteSymbols());
                    dynProperty = DynProperty.FindProperty(properties, "property.general.favoriteInstruments");
                    session.GetCache().SetFavoritesList((dynProperty?.Value != null) ? FavoritesList.Deserialize(dynProperty.Value.ToString()) : session.GetCache().GetFavoritesList());

                    session.GetCache().SetFavoriteUsers((string)DynProperty.GetValue(properties, "property.general.favoriteUsers", session.GetCache().GetFavoriteUsers()));
                    session.GetCache().SetFavoriteScripts((string)DynProperty.GetValue(properties, "property.general.favoriteScripts", session.GetCache().GetFavoriteScripts()));

                    Utils.OERiskDefaultValues = (string)DynProperty.GetValue(properties, "OERiskDefaultValues", Utils.OERiskDefaultValues);
                    // The zoom scale is taken from the same string that was just stored in
                    // OERiskDefaultValues.
                    ImageBoxes.SetZoomScale(Utils.OERiskDefaultValues);
                    Utils.UseStopLimit = (bool)DynProperty.GetValue(properties, "property.useStopLimitInsteadStop", Utils.UseStopLimit);
                    Utils.StopLimitOffset = (int)DynProperty.GetValue(properties, "property.stopLimitOffset", Utils.StopLimitOffset);

                    // tifNow is midnight at the start of the saved expiration day, not the present
                    // moment; it is the lower bound for the three TIF dates below.
                    var tIF = Utils.GetSavedTifExpirationTime();
                    var tifNow = tIF.Date;
                    // The as-cast yields null for a missing key or a value of another type, so
                    // that TIF entry is simply skipped.
                    TifSetting limitAndStopTif = DynProperty.GetValue(properties, "TIF") as TifSetting;
                    if (limitAndStopTif != null)
                    {
                        Utils.TifOptionForLimit = limitAndStopTif.Option;
                        // Example: if the saved expiration time is 15:30 on some day, tifNow is
                        // 00:00 of that day; a stored TIF from an earlier day is raised to that
                        // midnight, while one at or after it is kept as stored.
                        Utils.TifDateTimeUTCForLimit = limitAndStopTif.DateTime < tifNow ? tifNow : limitAndStopTif.DateTime;
                    }
                    limitAndStopTif = DynProperty.GetValue(properties, "property.TIF_Limit_And_Stop_Limit") as TifSetting;
                    if (limitAndStopTif != null)
                    {
                        Utils.TifOptionForLimitAndStopLimit = limitAndStopTif.Option;
                        Utils.TifDateTimeUTCForLimitAndStopLimit = limitAndStopTif.DateTime < tifNow ? tifNow : limitAndStopTif.DateTime;
                    }
                    limitAndStopTif = DynProperty.GetValue(properties, "property.TIF_Stop") as TifSetting;
                    if (limitAndStopTif != null)
                    {
                        Utils.TifOptionForStop = limitAndStopTif.Option;
                        Utils.TifDateTimeUTCForStop = limitAndStopTif.DateTime < tifNow ? tifNow : limitAndStopTif.DateTime;
                    }

                    // The fallback is used only when the key is absent: ProductType.None when
                    // product type selection is on, ProductType.Open otherwise. The cast needs the
                    // stored value to be a boxed ProductType or its underlying integer type.
                    Utils.DefaultProductType = (ProductType)DynProperty.GetValue(properties, "property.DefaultProductType", (Utils.UseProductTypeSelection) ? ProductType.None : ProductType.Open);

                    Utils.SetBindOE((bool)DynProperty.GetValue(properties, "property.layout.bindOE", Utils.GetBindOE()));

                    Utils.UseBindDetails = (bool)DynProperty.GetValue(properties, "property.layout.useBindDetails", Utils.UseBindDetails);
                    Utils.OeLinking = (bool)DynProperty.GetValue(properties, "property.layout.linking", Utils.OeLinking);

                    Utils.NameLastLeftActiveWorkspace = (string)DynProperty.GetValue(properties, "property.layout.specificWorkspace", Utils.NameLastLeftActiveWorkspace);

                    Utils.SetConfirmOrderCreate((bool)DynProperty.GetValue(properties, "property.oe.confirmOrderCreate", Utils.GetConfirmOrderCreate()));
                    Utils.ConfirmOrderCancel = (bool)DynProperty.GetValue(properties, "property.oe.confirmOrderCancel", Utils.ConfirmOrderCancel);
                    Utils.ConfirmOrderChange = (bool)DynProperty.GetValue(properties, "property.oe.confirmOrderChange", Utils.ConfirmOrderChange);
                    Utils.ConfirmClosePosition = (bool)DynProperty.GetValue(properties, "property.oe.confirmClosePosition", Utils.ConfirmClosePosition);
                    Utils.ConfirmReversePosition = (bool)DynProperty.GetValue(properties, "property.oe.confirmReversePosition", Utils.ConfirmReversePosition);

                    Utils.ConfirmOrderDeletion = (bool)DynProperty.GetValue(properties, "screen.Alerts.Confirmation.Property", Utils.ConfirmOrderDeletion);
                    Utils.ConfirmOredetinIdeasDelete = (bool)DynProperty.GetValue(properties, "oeIdeas.confirmOrderDelete", Utils.ConfirmOredetinIdeasDelete);
                    Utils.ConfirmOredetinIdeasPlace = (bool)DynProperty.GetValue(properties, "oeIdeas.confirmOrderPlacement", Utils.ConfirmOredetinIdeasPlace);

                    DealTicketSettings.OpenOnWorkSpace = (bool)DynProperty.GetValue(properties, "property.dealTickets.openOnWorkspace", DealTicketSettings.OpenOnWorkSpace);



                    Utils.DefaultRoutingAccount = (string)DynProperty.GetValue(properties, "routing.account", Utils.DefaultRoutingAccount);
                    Utils.DefaultRoutingOrderType = (string)DynProperty.GetValue(properties, "property.routing.orderType", Utils.DefaultRoutingOrderType);
                    Utils.DefaultRoutingExpiration = (string)DynProperty.GetValue(properties, "routing.expiration", Utils.DefaultRoutingExpiration);
                    Utils.DefaultRoutingPlacement = (string)DynProperty.GetValue(properties, "routing.placement", Utils.DefaultRoutingPlacement);
                    Utils.DefaultRoutingClosing = (string)DynProperty.GetValue(properties, "routing.closing", Utils.DefaultRoutingClosing);

                    Utils.WarnRunningStrategy = (bool)DynProperty.GetValue(properties, "property.tsl.warnRunningStrategy", Utils.WarnRunningStrategy);

                    Utils.ShowFullMarginInOE = (bool)DynProperty.GetValue(properties, "property.oe.showFullMarginInOE", Utils.ShowFullMarginInOE);

                    //for OneClick trading
                    Utils.OneClickTrading = (bool)DynProperty.GetValue(properties, "property.matrixOneClickTrading", Utils.OneClickTrading);
                    Utils.ScrollToCenterByTrade = (bool)DynProperty.GetValue(properties, "property.matrixScrollToCenterByTrade", Utils.ScrollToCenterByTrade);

                    WorkspaceSettings.TradingPairs.Load(properties);

                    DynProperty Language = null;
                    // The condition reduces to "not advanced, or not demo", so the language is
                    // skipped only for an advanced demo session; it is also applied only when it
                    // differs from the current language, which avoids a needless switch.
                    if (!isAdvanced || (isAdvanced && !Utils.IsDemo()))
                        if ((Language = DynProperty.FindProperty(properties, "Language")) != null &&
                            Language.Value != null && Localizer.GetCurrentLanguage() != Language.Value.ToString())
                            ApplyLanguage2(Language.Value.ToString());

                    DynProperty ribbonVisible;
                    if ((ribbonVisible = DynProperty.FindProperty(properties, "ribbon.enviroment.showToolbar")) != null && ribbonVisible.Value is bool)
                    {
                        this.ToolbarVisible = false;
                    }

                    DynProperty showInfoToolbar;
                    if ((showInfoToolbar = DynProperty.FindProperty(properties, "ribbon.enviroment.showInfoToolbar")) != null
                        && showInfoToolbar.Value is bool)
                    {
                        // The bool type check guards the cast, and the stored value decides
                        // whether the admin panel is shown.
                        this.AdminPanelVisible = (bool)showInfoToolbar.Value;
                    }

                    Utils.SetSerial((string)DynProperty.GetValue(properties, "property.general.serial",
                        Utils.GetSerial()));

                    // The dispatch runs only when the saved lock-trading flag differs from the
                    // current one; the method suspends on the await, and the lines after it
                    // continue when the dispatch task completes.
                    if ((bool)DynProperty.GetValue(properties, "general.lockTrading", Utils.GetLockTrading()) != Utils.GetLockTrading())
                    {
                        await ActionDispatcher.Instance.SetParameterAsync("ENVIROMENT_LOCKTRADING", "0");
                    }

                    string token = (string)DynProperty.GetValue(properties, "style");

                    DynProperty AccountLinkingEnabled = DynProperty.FindProperty(properties, "AccountLinkingEnabled");
                    // A false or missing value leaves the flag as it was; this code can only turn
                    // account linking on.
                    if (AccountLinkingEnabled != null && (bool)AccountLinkingEnabled.Value)
                        AccountDetailsPanel.AccountLinkingEnabled = true;
                }
                catch (Exception ex)
                {
                    Utils.LogError(ex);
                }

                try
                {
                    // fix for TFS_203 when position was cascaded in wrong state -- set it to normal state
                    if (!isStateImported)
                    {
                        // The fallback is the form's current WindowState; a saved maximized state
                        // is recorded in _isMaximized rather than written to WindowState here.
                        FormWindowState wState = (FormWindowState)DynProperty.GetValue(properties, "property.windowState", this.WindowState);
                        if (wState == FormWindowState.Minimized) wState = FormWindowState.Normal;
                        if (wState == FormWindowState.Maximized) _isMaximized = true;
                    }
                }
                catch
                {

                }
                try
                {

                    // If any of these stored values is not a boxed int, the cast throws and the
                    // catch below maximizes the form instead of placing it.
                    int valX = (int)DynProperty.GetValue(properties, "x", this.Left);
                    int valY = (int)DynProperty.GetValue(properties, "y", this.Top);
                    int valW = (int)DynProperty.GetValue(properties, "w", this.Width);
                    int valH = (int)DynProperty.GetValue(properties, "h", this.Height);



                    // The bounds start at 0 so the box always contains the origin, and then grow
                    // to cover every screen. Example: a 1920x1080 screen at (0,0) and a 1280x1024
                    // screen at (-1280,0) give minX -1280, minY 0, maxX 1920, maxY 1080.
                    int minX = 0;
                    int minY = 0;
                    int maxX = 0;
                    int maxY = 0;

                    foreach (Screen screen in Screen.AllScreens)
                    {
                        if (minX > screen.Bounds.X)
                            minX = screen.Bounds.X;
                        if (minY > screen.Bounds.Y)
                            minY = screen.Bounds.Y;
                        if (maxX < screen.Bounds.X + screen.Bounds.Width)
                            maxX = screen.Bounds.X + screen.Bounds.Width;
                        if (maxY < screen.Bounds.Y + screen.Bounds.Height)
                            maxY = screen.Bounds.Y + screen.Bounds.Height;
                    }

                    // check location is correct
                    if ((valX > minX) && (valX < maxX) && (valY > minY) && (valY < maxY))
                    {
                        // The comparisons are strict, so a saved corner exactly on the edge is
                        // rejected: with minX 0, a saved x of 0 fails valX > minX and the form is
                        // centred instead.
                        this.Location = new Point(valX, valY);
                        // lastX and lastY are updated only when the location is accepted; the size
                        // check below uses them, so a rejected location leaves it measuring from
                        // the earlier values.
                        lastX = valX;
                        lastY = valY;
                    }
                    else
                    {
                        // StartPosition takes effect only when the form is first shown, so this
                        // centring does nothing if the form is already visible.
                        this.StartPosition = FormStartPosition.CenterScreen;
                    }
                    // The saved size is used only if the far corner stays strictly inside the
                    // screen box. Example: lastX 100 and valW 1900 give 2000, which is not below
                    // maxX 1920, so the current width and height are kept.
                    if ((lastX + valW < maxX) && (lastY + valH < maxY))
                    {
                        this.Width = valW;
                        this.Height = valH;
                        lastWidth = valW;
                        lastHeight = valH;
                    }
                }
                catch (Exception)
                {
                    // Any failure while reading or applying the geometry falls back to a maximized
                    // window.
                    this.WindowState = FormWindowState.Maximized;
                }

                try
                {
                    Utils.UseDiskCache = (bool)DynProperty.GetValue(properties, "property.saveloadOffline", Utils.UseDiskCache);
                    // Errors in either of these two reads are swallowed.
                    session.DataCache.GetAccounts().SetAccountsGroup((string)DynProperty.GetValue(properties, "property.general.accountgroups", session.DataCache.GetAccounts().GetAccountsGroup()));
                }
                catch (Exception)
                {
                }

                try
                {
                    // The fallback is the serialized current list; the result is applied only when
                    // it is a List<MultiSymbolItem>, and any other type is ignored.
                    object ob = DynProperty.GetValue(properties, "property.general.multiSymbols", session.DataCache.GetMultiSymbols().Serialize());
                    List<MultiSymbolItem> syms = null;
                    if (ob is List<MultiSymbolItem>) syms = (List<MultiSymbolItem>)ob;
                    if (syms != null)
                    {
                        // When the current user's data cache is initialized, the saved symbols are
                        // merged with AddFromSettings and the server-side entries are then
                        // cleared; before initialization they are simply added.
                        if (AppContext2.AppContext.CurrentUser().DataCache.DCache != null && AppContext2.AppContext.CurrentUser().DataCache.DCache.IsInitialized())
                        {
                            session.DataCache.GetMultiSymbols().AddFromSettings(syms);
                            AppContext2.AppContext.CurrentUser().DataCache.GetMultiSymbols().ClearFromServer();
                        }
                        else
                        {
                            session.DataCache.GetMultiSymbols().Add(syms);
                        }
                    }
                }
                catch { }

                try
                {
                    this.session.DataCache.SetBalanceCurrency(properties);
                }
                catch { }

                try
                {
                    this.session.DataCache.SetCandleCache(properties);
                }
                catch { }

                // This call has no try of its own, so an exception here jumps to the outer catch
                // and skips the event log, the display settings, the credentials, infoToolStrip
                // and BuilderController.
                AppContext2.AppContext.CurrentUser().DataCache.SetAccountSubscribeTypesFromSettings(properties);

                // The event log is rebuilt from scratch on every call. Each property whose Type is
                // 29 is added, with a null value stored as an empty string; an element that is not
                // a DynProperty makes the foreach cast throw into the outer catch.
                Utils.eventLog.Clear();
                foreach (DynProperty prop in properties)//event log
                {
                    if (prop.Type == 29)
                        Utils.eventLog.Add(new NameValuePair(prop.Name, prop.Value == null ? "" : prop.Value.ToString()));
                }

                try
                {
                    Utils.UseAbbreviateVolumes = (bool)DynProperty.GetValue(properties, "property.isAbbreviateVolumes", Utils.UseAbbreviateVolumes);
                    ToolTipHelper.IsShowToolTips = (bool)DynProperty.GetValue(properties, "property.isShowToolTips", ToolTipHelper.IsShowToolTips);
                    Utils.UseRoundedAveragePrice = (bool)DynProperty.GetValue(properties, "property.IsRoundedAvgPrice", Utils.UseRoundedAveragePrice);
                    Utils.ShowCommissionOE = (bool)DynProperty.GetValue(properties, "property.showCommissionsOE", Utils.ShowCommissionOE);
                    Utils.ShowLevel2OE = (bool)DynProperty.GetValue(properties, "property.showLevel2OE", Utils.ShowLevel2OE);

                    ChartSettings.RangeHeight = (int)DynProperty.GetValue(properties, "property.chartProp.rangeHeight", ChartSettings.RangeHeight);
                    DynProperty prop = DynProperty.FindProperty(properties, "property.backgroundSymbolsOpacity");
                    // The stored value is a percentage turned into a fraction: 75 becomes 75 /
                    // 100f = 0.75f. Convert.ToInt32 also accepts a numeric string such as "75".
                    if (prop != null) Utils.BackgroundSymbolsOpacity = Convert.ToInt32(prop.Value) / 100f;

                    prop = DynProperty.FindProperty(properties, "chartMouseWheelAction");
                    // The stored integer is converted and cast to the MouseWheelAction enum.
                    if (prop != null) Utils.ChartMouseWheelAction = (MouseWheelAction)Convert.ToInt32(prop.Value);

                    ApplicationState.SetAutogenerateIdeasEnabled((bool)DynProperty.GetValue(properties, "property.AutogenerateIdeasMode", ApplicationState.IsAutogenerateIdeasEnabled()));
                    ApplicationState.SetStartTradingAmount((bool)DynProperty.GetValue(properties, "property.SetTradingAmountForIdeaFromOrderDetails", ApplicationState.GetStartTradingAmount()));
                }
                catch
                {
                }

                try
                {
                    Utils.DefaultRowsInMarketDepth = (int)DynProperty.GetValue(properties, "property.defRowsInMarketDepth", Utils.DefaultRowsInMarketDepth);
                    Utils.UseSynhronize = (bool)DynProperty.GetValue(properties, "property.synhronizeCursor", Utils.UseSynhronize);
                    Utils.DefaultChartPeriodValues = (string)DynProperty.GetValue(properties, "property.chartPeriodDefaultValues", Utils.DefaultChartPeriodValues);
                    // The chart period settings are rebuilt from the same string that was just
                    // stored in DefaultChartPeriodValues.
                    ChartPeriodSettings.Deserialize(Utils.DefaultChartPeriodValues);
                }
                catch (Exception)
                {
                }
                // These reads have no inner try, so a value of the wrong type jumps to the outer
                // catch and skips everything after it up to the docking code.
                Utils.OrderEntryOnFx = (bool)DynProperty.GetValue(properties, "property.cellscin.useSellBuy", Utils.OrderEntryOnFx);
                Utils.ShowQuickOE = (bool)DynProperty.GetValue(properties, "HideQuickOE", Utils.ShowQuickOE);

                Utils.KBLogin = (string)DynProperty.GetValue(properties, "kbLogin", Utils.KBLogin);
                Utils.KBPassword = (string)DynProperty.GetValue(properties, "kbPassword", Utils.KBPassword);

                Utils.ScriptServerLogin = (string)DynProperty.GetValue(properties, "property.ScriptServerLogin", Utils.ScriptServerLogin);
                Utils.ScriptServerPassword = (string)DynProperty.GetValue(properties, "property.ScriptServerPassword", Utils.ScriptServerPassword);

                // The info toolbar receives the same property list so it can apply its own
                // settings; it is skipped while it does not exist.
                if (infoToolStrip != null)
                    infoToolStrip.callBack(properties);



                // At most one branch runs: the web app applies its settings and raises
                // SettingsUpdated, while the omnibus demo mode updates whichever screen-share
                // buttons exist.
                if (IsWebApp)
                {
                    webAppSettings.Apply();
                    if (SettingsUpdated != null) SettingsUpdated();
                }
                else if (Utils.OmnibusDemoModeUsed && AppState.ScreenShare != null)
                {
                    AppState.ScreenShare.ClientButton?.UpdateSettings();
                    AppState.ScreenShare.ServerButton?.UpdateSettings();
                }

                // The builder controller gets the list last inside the outer try, so any earlier
                // exception that reaches the outer catch means it is never called.
                BuilderController.Instance.callBack(properties);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, without the stack trace.
                Utils.LogError("Error NetTrder.callBack(main)" + ex.Message);
            }

            // Everything from here on runs even when the block above failed, but it has no catch
            // of its own; in an async void method an exception here is rethrown on the UI thread's
            // synchronization context.
            DynProperty toolStripDock = DynProperty.FindProperty(properties, "toolStrip.Parent.Dock");
            if (toolStripDock != null && toolStrip != null && toolStrip.Parent != null)
            {
                // The saved value is compared as text, and the toolbar is moved only when it is
                // not already in the matching panel; a value such as "Top" moves nothing.
                // LayoutChildBounds still runs whenever the property exists and the toolbar has a
                // parent.
                if (toolStripDock.Value.ToString() == "Right" && toolStripContainer.RightToolStripPanel != null)
                {
                    if (toolStrip.Parent != toolStripContainer.RightToolStripPanel)
                    {
                        toolStrip.Parent.Controls.Remove(toolStrip);
                        toolStripContainer.RightToolStripPanel.Controls.Add(toolStrip);
                    }
                }
                else if (toolStripDock.Value.ToString() == "Left" && toolStripContainer.LeftToolStripPanel != null)
                {
                    if (toolStrip.Parent != toolStripContainer.LeftToolStripPanel)
                    {
                        toolStrip.Parent.Controls.Remove(toolStrip);
                        toolStripContainer.LeftToolStripPanel.Controls.Add(toolStrip);
                    }
                }
                else if (toolStripDock.Value.ToString() == "Bottom" && toolStripContainer.BottomToolStripPanel != null && toolStrip.Parent != toolStripContainer.BottomToolStripPanel)
                {
                    toolStrip.Parent.Controls.Remove(toolStrip);
                    toolStripContainer.BottomToolStripPanel.Controls.Add(toolStrip);
                }
                LayoutChildBounds();
            }

            DynProperty infoToolStripDock = DynProperty.FindProperty(properties, "infoToolStrip.Parent.Dock");
            if (infoToolStripDock != null && infoToolStrip != null && infoToolStrip.Parent != null)
            {
                // The stored value must be a boxed integer for the unboxing cast; it is then
                // compared with the dock of the toolbar's current parent panel.
                DockStyle dock = (DockStyle)(int)infoToolStripDock.Value;
                // Only Top selects the top panel; any other dock value, such as Left, puts the
                // info toolbar in the bottom panel.
                if (infoToolStrip.Parent.Dock != dock)
                {
                    infoToolStrip.Parent.Controls.Remove(infoToolStrip);
                    (dock == DockStyle.Top ? toolStripContainer.TopToolStripPanel : toolStripContainer.BottomToolStripPanel).Controls.Add(infoToolStrip);
                    LayoutChildBounds();
                }
            }

            //AlgoTrader
            this.AlgoTraderVisible = (bool)DynProperty.GetValue(properties, "AlgoTraderVisible", false);
            // The AlgoTrader properties are captured only once: on later calls the list taken the
            // first time is kept. The name match is case-sensitive.
            if (AppState.AlgoTraderProperties == null)
            {
                AppState.AlgoTraderProperties = new ArrayList();
                for (int i = 0; i < properties.Count; i++)
                {
                    DynProperty prop = properties[i] as DynProperty;
                    if (prop != null && prop.Name.Contains("algoTrader"))
                    {
                        AppState.AlgoTraderProperties.Add(prop);
                    }
                }
            }

            DynProperty colors;
            // The colours are read only when the value is a string, and any error while
            // deserializing them is swallowed.
            if ((colors = DynProperty.FindProperty(properties, "ColorDialog_UserColors")) != null && colors.Value is string)
            {
                try
                {
                    ColorSchemeManager.Instance().UserColorsDeserialize(colors.Value.ToString());
                }
                catch
                {
                }
            }

            DynProperty timeZones;
            if ((timeZones = DynProperty.FindProperty(properties, "SelectedTimeZones")) != null && timeZones.Value is string)
            {
                try
                {
                    // The selected zones are cleared before the new ones are added, so an error
                    // partway through leaves only the zones added so far. Example: "A;B;" adds A
                    // and B; the trailing empty entry is dropped.
                    AppContext2.AppContext.CurrentUser().GetCache().SelectedTimeZonesInTL.Clear();
                    foreach (string zone in timeZones.Value.ToString().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        AppContext2.AppContext.CurrentUser().GetCache().SelectedTimeZonesInTL.Add(zone);
                    }
                }
                catch
                {
                }
            }

            // The menu builder receives the whole property list.
            MenuBuilder.SetSetting(properties);

            DynProperty dic;
            if ((dic = DynProperty.FindProperty(properties, "instruments_defaults")) != null)
            {
                // The as-cast passes null to Deserialize when the stored value is not a string.
                AppContext2.AppContext.CurrentUser().GetCache().GetOeLotAndSideParameters().Deserialize(dic.Value as string);
            }

            if ((dic = DynProperty.FindProperty(properties, "rss_sources")) != null)
            {
                AppContext2.AppContext.CurrentUser().GetCache().GetRssSources().Deserialize(dic.Value as string);
            }


            DynProperty update;
            if ((update = DynProperty.FindProperty(properties, "update_time")) != null)
            {
                // The direct cast needs a boxed int; with no try around it, any other type throws
                // out of the method and the settings below are not applied.
                RffxControl.UpdateTime = (int)update.Value;
            }

            if ((update = DynProperty.FindProperty(properties, "PingTimeOut")) != null)
            {
                PingSettings.PingTimeOut = (int)update.Value;
            }
            if ((update = DynProperty.FindProperty(properties, "PingPeriod")) != null)
            {
                PingSettings.PingPeriod = (int)update.Value;
            }

            if ((update = DynProperty.FindProperty(properties, "ShowLanguageSelectorOnLoginScreenProgramIni")) != null)
            {
                Utils.ShowLanguageSelectorOnLoginScreenProgramIni = (bool)update.Value;
            }

            Utils.HideTradingIdeasPopup = (bool)DynProperty.GetValue(properties, "hideTradingIdeasPopup", Utils.HideTradingIdeasPopup);

            // The onboarding property is taken only outside omnibus demo mode, and it replaces the
            // window's properties with a one-element list.
            if (!Utils.OmnibusDemoModeUsed)
            {
                // OnBoarding properties
                update = DynProperty.FindProperty(properties, "OnBoardingIsShown");
                if (update != null)
                {
                    com.TalnoNor.Trading.controls.element.OnBoarding.OnBoardingWindow.Properties = new ArrayList { update };
                }
            }

            if ((update = DynProperty.FindProperty(properties, "MaxBarsInHistoryRequest")) != null)
            {
                var val = update.Value;
                // The type test means a non-integer value is ignored instead of throwing like the
                // casts above.
                if (val is int)
                {
                    int maxBarsInHistoryRequest = (int)val;
                    ChartUpdate.MaxBarsInHistoryRequest = maxBarsInHistoryRequest;
                }
            }

            // Calculate Channel
            CalcChannelProcessor.ProcessProperties(properties);

            // Refresh repaints the form and its child controls at once, so the settings applied
            // above show immediately.
            this.Refresh();
        }
    }


}
