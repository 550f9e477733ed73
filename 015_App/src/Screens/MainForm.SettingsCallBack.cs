/*
 * Applies a loaded list of settings items to process-wide state and to this main window. callBack
 * first awaits the static property load, then reads each key with PropertyItem.Find or
 * PropertyItem.GetValue and writes the result into static fields of Utils and other settings
 * classes, the current session, chart defaults, and the form's own bounds and toolbars. The work
 * is split into try blocks, so a bad value in one group is swallowed or logged while the later
 * groups still run. Order matters: some later reads depend on values written earlier, and the
 * trigger migration flag found early is passed to the alert settings near the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AccountLookup;
using App.Panels;
using Builder;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.controls.element.OnBoarding;
using com.TalnoNor.Trading.util;
using Connection;
using Controls2;
using GeneralSettings;
using Instruments2;
using OrderEntry2;
using Parties;
using Pricing;
using ProjectWizard;
using Resources;
using Telemetry;
using LorbeVik.Cache.Instruments;
using RoundingSetting = Charting.CheckedValue;
using ExpiryValue = Charting.OrderExpiry;
using MouseWheelAction = ChartStyles.WheelZoomMode;
using QuickSltpManagerForm = App.Trading.Ui.QuickSltpManagerForm;

namespace Screens
{
	[ScreenName("NewNetTrader")]
	public partial class MainForm : MainFormBase
	{
		/// <summary>
		/// Entry point that receives the full settings list. It is async void, so callers cannot
		/// await it or observe its exceptions. Everything after the outer try/catch runs even when
		/// the main block failed. An exception thrown in that later part leaves this method and is
		/// raised on the synchronization context.
		/// </summary>
		public override async void callBack(ArrayList properties)
		{
			// Set when new-style SL/TP trigger keys are present and the mapping is not yet marked
			// migrated. It is kept outside the try so the alert settings load further down can use
			// it.
			bool migrateTriggers = false;
			try
			{
				// Awaited before any setting is applied, so all the reads below run only after the
				// static properties have finished loading.
				await LoadStaticPropertiesAsync(properties);
				try
				{
					// A failure here is ignored so the remaining settings still load.
					try
					{
						session.GetSession().SetSettingsState(1);
					}
					catch
					{
					}
					// Diagnostics settings get their own empty catch, so a wrongly typed value
					// here cannot stop the warnings and order settings below.
					try
					{
						PropertyItem g = PropertyItem.Find(properties, "property.errorSendingDelay");
						if (g != null)
						{
							ConsoleForm.errorSendingMaxDelay = (int)g.Value;
						}
						PropertyItem h = PropertyItem.Find(properties, "LoggingMode");
						if (h != null)
						{
							Utils.isLoggingMode = (bool)h.Value;
						}
						// The filter is a comma-separated list of numeric message types. For
						// example, "3, 7,x" adds types 3 and 7 and skips "x" because TryParse
						// fails. Entries are added to the existing filter, which is not cleared
						// first.
						h = PropertyItem.Find(properties, "LogMessageFilter");
						if (h != null)
						{
							string text = (string)h.Value;
							if (!string.IsNullOrEmpty(text))
							{
								string[] array = text.Split(new char[1] { ',' }, StringSplitOptions.RemoveEmptyEntries);
								foreach (string text2 in array)
								{
									short result;
									if (short.TryParse(text2.Trim(), out result))
									{
										Utils.logMessageFilter.Add((MessageType)result);
									}
								}
							}
						}
					}
					catch
					{
					}
					// The stored flag has the opposite sense of the field. The default passed in
					// is the inverted current value, and the result is inverted back. So with the
					// field true, the default is false, and a stored false gives true.
					Utils.warningIfTwoOrdersIsIdentical = !(bool)PropertyItem.GetValue(properties, "general.WarnIfWrongOrderParam", !Utils.warningIfTwoOrdersIsIdentical);
					// Each of these warning thresholds is stored as one checked-value object. Its
					// IsChecked turns the warning on and its Amount is the limit. A missing key
					// leaves both fields as they were.
					PropertyItem i = PropertyItem.Find(properties, "general.WarnIfTodayVolumeExeed");
					if (i != null)
					{
						Utils.warnIfTodayVolumeExeed = ((RoundingSetting)i.Value).IsChecked;
						Utils.todayVolumeExceed = ((RoundingSetting)i.Value).Amount;
					}
					i = PropertyItem.Find(properties, "general.WarnIfOrderQtyExceed");
					if (i != null)
					{
						Utils.warnIfOrderQtyExceed = ((RoundingSetting)i.Value).IsChecked;
						Utils.orderQtyExceed = ((RoundingSetting)i.Value).Amount;
					}
					i = PropertyItem.Find(properties, "general.WarnIfOrderCapitalExceed");
					if (i != null)
					{
						Utils.warnIfOrderCapitalExceed = ((RoundingSetting)i.Value).IsChecked;
						Utils.orderCapitalExceed = ((RoundingSetting)i.Value).Amount;
					}
					i = PropertyItem.Find(properties, "general.WarnIfTodayGrossLess");
					if (i != null)
					{
						Utils.warnIfTodayGrossLess = ((RoundingSetting)i.Value).IsChecked;
						Utils.todayGrossLess = ((RoundingSetting)i.Value).Amount;
					}
					i = PropertyItem.Find(properties, "general.WarnIfAvailibleFundsLess");
					if (i != null)
					{
						Utils.warnIfAvailibleFundsLess = ((RoundingSetting)i.Value).IsChecked;
						Utils.availibleFundsLess = ((RoundingSetting)i.Value).Amount;
					}
					i = PropertyItem.Find(properties, "property.general.WarnIfManualPriceDifferFromMarketPrice");
					if (i != null)
					{
						Utils.warnIfManualPriceDifferFromMarketPrice = ((RoundingSetting)i.Value).IsChecked;
						// Amount is cast to double here, unlike the other thresholds.
						Utils.permissibleManualPriceDeviation = (double)((RoundingSetting)i.Value).Amount;
					}
					OrderTicketSettings.Load(properties);
					Utils.overnightMargin_Notification = (bool)PropertyItem.GetValue(properties, "general.OvernightMarginNotificationMessage", Utils.overnightMargin_Notification);
					Utils.showInstrumentHalt = (bool)PropertyItem.GetValue(properties, "general.ShowInstrumentHalt", Utils.showInstrumentHalt);
					Utils.isShowConfirms = (bool)PropertyItem.GetValue(properties, "property.general.showConfirms", Utils.isShowConfirms);
					session.GetSession().IsEnabled = (bool)PropertyItem.GetValue(properties, "property.general.showLotsFX", session.GetSession().IsEnabled);
					i = PropertyItem.Find(properties, "property.general.defaultSymbol");
					// The type check means a value of any other type is ignored and the previous
					// default instrument is kept. The chart default instrument further down falls
					// back to this value.
					if (i != null && i.Value is InstrumentDescription)
					{
						InstrumentDescription.DefaultInstrumentDescription = (InstrumentDescription)i.Value;
					}
					i = PropertyItem.Find(properties, "panel.OrderEntry.PositionSizeCalculator.Info");
					if (i != null)
					{
						object value = i.Value;
						if (value is bool)
						{
							PositionSizeCalculator.positionSizeInfoShown = (bool)value;
						}
					}
					Utils.diskSpaceLimit = (string)PropertyItem.GetValue(properties, "property.general.DiskSpaceLimit", Utils.diskSpaceLimit);
					session.SetProjectPaths(ProjectPaths.Current());
					Utils.SetSLTPOffsetMode((bool)PropertyItem.GetValue(properties, "property.sltpOffsetMode", Utils.GetSltpOffsetMode()));
					// Convert.ToInt32 accepts the value whether it was stored as the enum or as an
					// integer.
					OffsetModeView num = (OffsetModeView)Convert.ToInt32(PropertyItem.GetValue(properties, "property.OffsetMode", Utils.OffsetMode));
					// Percent offsets are used only when the price calculator supports them;
					// otherwise the mode is forced to ticks.
					if (!PriceCalculator.IsPercentOffsetSupported() && num == OffsetModeView.Percent)
					{
						num = OffsetModeView.Ticks;
					}
					Utils.OffsetMode = num;
					Utils.percentDefaultValue = (int)PropertyItem.GetValue(properties, "property.defaultValueSLTP", Utils.percentDefaultValue);
					session.GetSession().TimeZoneId = (string)PropertyItem.GetValue(properties, "CurrentTimeZone", session.GetSession().TimeZoneId);
					ScriptConsoleVersionForm.lastPath = (string)PropertyItem.GetValue(properties, "ScriptConsoleVersion.lastPath");
					i = PropertyItem.Find(properties, "property.general.favoriteSymbols");
					// When the key is missing or its value is null, the current favorites are
					// written back unchanged.
					session.GetSession().Favorites = (i?.Value != null) ? FavoritesList.Deserialize(i.Value.ToString()) : session.GetSession().Favorites;
					session.GetSession().SetFavoriteUsers((string)PropertyItem.GetValue(properties, "property.general.favoriteUsers", session.GetSession().GetFavoriteUsers()));
					session.GetSession().SetFavoriteScripts((string)PropertyItem.GetValue(properties, "property.general.favoriteScripts", session.GetSession().GetFavoriteScripts()));
					Utils.OERiskDefaultValues = (string)PropertyItem.GetValue(properties, "OERiskDefaultValues", Utils.OERiskDefaultValues);
					// The order entry risk defaults are taken from the Utils value just read, so
					// these two lines must stay in this order.
					OrderEntry.RiskDefaults.Values = Utils.OERiskDefaultValues;
					Utils.useStopLimitInsteadStop = (bool)PropertyItem.GetValue(properties, "property.useStopLimitInsteadStop", Utils.useStopLimitInsteadStop);
					Utils.stopLimitOffset = (int)PropertyItem.GetValue(properties, "property.stopLimitOffset", Utils.stopLimitOffset);
					// Only a boolean value is accepted; anything else leaves the migrated flag as
					// it was.
					i = PropertyItem.Find(properties, "SLTPMappingMigrated");
					if (i != null)
					{
						object value2 = i.Value;
						if (value2 is bool)
						{
							bool sLTPMappingMigrated = (bool)value2;
							SLTPTriggerParameters.SLTPMappingMigrated = sLTPMappingMigrated;
						}
					}
					string[] source = new string[4] { "property.sltpTriggerNew.BuyTP", "property.sltpTriggerNew.SellTP", "property.sltpTriggerNew.BuySL", "property.sltpTriggerNew.SellSL" };
					// The trigger block runs only if at least one of the four keys exists. Once it
					// runs, each of the four triggers is read, and a missing key falls back to its
					// current value.
					if (source.Any((string key) => PropertyItem.Find(properties, key) != null))
					{
						// Migration is needed only when new-format keys exist and the mapping has
						// not been marked migrated. The flag is set to true unconditionally near
						// the end of the method, so a later call sees it as done.
						migrateTriggers = !SLTPTriggerParameters.SLTPMappingMigrated;
						SLTPTriggerParameters.TradingDefaultsTriggers.BuyTPTriggerNew = (TriggerPrice)Convert.ToInt32(PropertyItem.GetValue(properties, source[0], SLTPTriggerParameters.TradingDefaultsTriggers.BuyTPTriggerNew));
						SLTPTriggerParameters.TradingDefaultsTriggers.SellTPTriggerNew = (TriggerPrice)Convert.ToInt32(PropertyItem.GetValue(properties, source[1], SLTPTriggerParameters.TradingDefaultsTriggers.SellTPTriggerNew));
						SLTPTriggerParameters.TradingDefaultsTriggers.BuySLTriggerNew = (TriggerPrice)Convert.ToInt32(PropertyItem.GetValue(properties, source[2], SLTPTriggerParameters.TradingDefaultsTriggers.BuySLTriggerNew));
						SLTPTriggerParameters.TradingDefaultsTriggers.SellSLTriggerNew = (TriggerPrice)Convert.ToInt32(PropertyItem.GetValue(properties, source[3], SLTPTriggerParameters.TradingDefaultsTriggers.SellSLTriggerNew));
						SLTPTriggerParameters.IsVisibleInOE = (bool)PropertyItem.GetValue(properties, "property.sltpTriggerNew", SLTPTriggerParameters.IsVisibleInOE);
						if (migrateTriggers)
						{
							SLTPTriggerParameters.TradingDefaultsTriggers.Migrate();
						}
					}
					// The server date, without its time of day, is the lower limit for every saved
					// expiry below.
					DateTime dateTime = Utils.ServerTime.Date;
					ExpiryValue timeInForceWrapper = PropertyItem.GetValue(properties, "TIF") as ExpiryValue;
					if (timeInForceWrapper != null)
					{
						Utils.tif_Limit = timeInForceWrapper.timeInForce;
						// An expiry already in the past is raised to today's server date. For
						// example, a saved expiry two days earlier becomes today, and a future
						// expiry is kept as is.
						Utils.months56_Limit = ((timeInForceWrapper.expiresAt < dateTime) ? dateTime : timeInForceWrapper.expiresAt);
					}
					timeInForceWrapper = PropertyItem.GetValue(properties, "property.TIF_Limit_And_Stop_Limit") as ExpiryValue;
					if (timeInForceWrapper != null)
					{
						Utils.tif_StopLimit = timeInForceWrapper.timeInForce;
						Utils.months56_StopLimit = ((timeInForceWrapper.expiresAt < dateTime) ? dateTime : timeInForceWrapper.expiresAt);
					}
					timeInForceWrapper = PropertyItem.GetValue(properties, "property.TIF_Stop") as ExpiryValue;
					if (timeInForceWrapper != null)
					{
						Utils.tif_Stop = timeInForceWrapper.timeInForce;
						Utils.months56_Stop = ((timeInForceWrapper.expiresAt < dateTime) ? dateTime : timeInForceWrapper.expiresAt);
					}
					// When no product type is saved, the default depends on margin trading:
					// Intraday if Utils.isMarginTrading is set, otherwise Delivery.
					Utils.DefaultProductType = (ProductType)PropertyItem.GetValue(properties, "property.DefaultProductType", Utils.isMarginTrading ? ProductType.Intraday : ProductType.Delivery);
					Utils.DefaultOvernightExecution = (bool)PropertyItem.GetValue(properties, "property.DefaultOvernightExecution", Utils.DefaultOvernightExecution);
					Utils.bindOE((bool)PropertyItem.GetValue(properties, "property.layout.bindOE", Utils.bindOEDefaultState()));
					Utils.useBindDetails = (bool)PropertyItem.GetValue(properties, "property.layout.useBindDetails", Utils.useBindDetails);
					Utils.linking = (bool)PropertyItem.GetValue(properties, "property.layout.linking", Utils.linking);
					Utils.specificWorkspace = (string)PropertyItem.GetValue(properties, "property.layout.specificWorkspace", Utils.specificWorkspace);
					Utils.SilentConfirmation = (bool)PropertyItem.GetValue(properties, "property.oe.confirmOrderCreate", Utils.SilentConfirmation);
					Utils.confirmOrderCancel = (bool)PropertyItem.GetValue(properties, "property.oe.confirmOrderCancel", Utils.confirmOrderCancel);
					Utils.confirmOrderChange = (bool)PropertyItem.GetValue(properties, "property.oe.confirmOrderChange", Utils.confirmOrderChange);
					Utils.confirmClosePosition = (bool)PropertyItem.GetValue(properties, "property.oe.confirmClosePosition", Utils.confirmClosePosition);
					Utils.confirmReversePosition = (bool)PropertyItem.GetValue(properties, "property.oe.confirmReversePosition", Utils.confirmReversePosition);
					Utils.confirmSendAlert = (bool)PropertyItem.GetValue(properties, "screen.Alerts.Confirmation.Property", Utils.confirmSendAlert);
					Utils.ConfirmOrderDelete = (bool)PropertyItem.GetValue(properties, "oeIdeas.confirmOrderDelete", Utils.ConfirmOrderDelete);
					Utils.ConfirmOrderPlacement = (bool)PropertyItem.GetValue(properties, "oeIdeas.confirmOrderPlacement", Utils.ConfirmOrderPlacement);
					DealTickets.openOnWorkspace = (bool)PropertyItem.GetValue(properties, "property.dealTickets.openOnWorkspace", DealTickets.openOnWorkspace);
					// When the localizer has the default key, the margin ticket setting follows
					// openOnWorkspace. Otherwise it defaults to true.
					bool flag = Localizer.HasKey("property.dealTickets.openMarginOnWorkspace.Default") ? DealTickets.openOnWorkspace : true;
					DealTickets.openMarginOnWorkspace = (bool)PropertyItem.GetValue(properties, "property.dealTickets.openMarginOnWorkspace", flag);
					Utils.showInApplicationTray = (bool)PropertyItem.GetValue(properties, "property.dealTickets.showInApplicationTray", Utils.showInApplicationTray);
					ProductsPanel.showConfirmations = (bool)PropertyItem.GetValue(properties, "property.dealTickets.showInformationMessageSubscribeUnsubscribe", ProductsPanel.showConfirmations);
					CopyTradingSettings.SetShowConfirmationLabel((bool)PropertyItem.GetValue(properties, "panel.CopyTrading.ShowConfirmationLabel", CopyTradingSettings.IsShowConfirmationLabel()));
					// The saved routing account may be a plain login string or a list of accounts.
					// For a list, the login of the account picked by Account.GetFirstAccount is
					// used, and a value of any other type leaves the routing account unchanged.
					object value3 = PropertyItem.GetValue(properties, "routing.account", Utils.routingAccount);
					if (value3 is string)
					{
						Utils.routingAccount = (string)value3;
					}
					else if (value3 is List<Account>)
					{
						Utils.routingAccount = Account.GetFirstAccount((List<Account>)value3).AccountLogin;
					}
					Utils.routingOrderType = (string)PropertyItem.GetValue(properties, "property.routing.orderType", Utils.routingOrderType);
					Utils.routingExpiration = (string)PropertyItem.GetValue(properties, "routing.expiration", Utils.routingExpiration);
					Utils.routingPlacement = (string)PropertyItem.GetValue(properties, "routing.placement", Utils.routingPlacement);
					Utils.routingClosing = (string)PropertyItem.GetValue(properties, "routing.closing", Utils.routingClosing);
					Utils.warnRunningStrategy = (bool)PropertyItem.GetValue(properties, "property.tsl.warnRunningStrategy", Utils.warnRunningStrategy);
					Utils.warnIfQuantityToCloseMoreThanMaxLot = (bool)PropertyItem.GetValue(properties, "general.WarnIfQuantityToCloseMoreThanMaxLot", Utils.warnIfQuantityToCloseMoreThanMaxLot);
					LeverageSettings.SetShowWarning((bool)PropertyItem.GetValue(properties, "general.WarnLeverageUsage", LeverageSettings.IsShowWarning()));
					CopyTradingSettings.SetShowWarning((bool)PropertyItem.GetValue(properties, "panel.CopyTrading.Warning.Settings.Text", CopyTradingSettings.IsShowWarning()));
					CopyTradingSettings.SetShowAfterReloginWarning((bool)PropertyItem.GetValue(properties, "panel.CopyTrading.Warning.AfterRelogin.Settings.Text", CopyTradingSettings.IsShowAfterReloginWarning()));
					Core2.OffMarketWarning.SetNeedToShow((bool)PropertyItem.GetValue(properties, "settings.warning.offmarket.text", Core2.OffMarketWarning.IsNeedToShow()));
					Utils.showFullMarginInOE = (bool)PropertyItem.GetValue(properties, "property.oe.showFullMarginInOE", Utils.showFullMarginInOE);
					Utils.oneClickTrading = (bool)PropertyItem.GetValue(properties, "property.matrixOneClickTrading", Utils.oneClickTrading);
					Utils.scrollToCenterByTrade = (bool)PropertyItem.GetValue(properties, "property.matrixScrollToCenterByTrade", Utils.scrollToCenterByTrade);
					App.Sounds.SoundManager.ApplyOptions(properties);
					// This simplifies to !isWOS || !Utils.isWOSOnline(). The language can change
					// outside WOS, or in WOS only when it is not online.
					bool canChangeLanguage = !isWOS || (isWOS && !Utils.isWOSOnline());
					i = PropertyItem.Find(properties, "Language");
					// ApplyLanguage is called only when the saved locale differs from the current
					// one, so an unchanged language triggers no re-localization.
					if (canChangeLanguage && i != null && i.Value != null && global::Charting.Localization2.CurrentLocale != i.Value.ToString())
					{
						ApplyLanguage(i.Value.ToString());
					}
					i = PropertyItem.Find(properties, "property.general.favoriteInstruments");
					session.GetSession().Favorites = (i?.Value != null) ? FavoritesList.Deserialize(i.Value.ToString()) : session.GetSession().Favorites; // (the client settings' favourites list)
					i = PropertyItem.Find(properties, "ribbon.enviroment.showToolbar");
					if (i != null && i.Value is bool)
					{
						ToolbarVisible = false;
					}
					i = PropertyItem.Find(properties, "ribbon.enviroment.showInfoToolbar");
					if (i != null && i.Value is bool)
					{
						AdminPanelVisible = (bool)i.Value;
					}
					ControlLayout.SessionInactivityMonitor.ApplyInactivityProperties(properties);
					// The lock action is dispatched only when the saved lock state differs from
					// Utils.IsReadOnlyMode. It is awaited, so the settings below are applied after
					// it completes.
					if ((bool)PropertyItem.GetValue(properties, "general.lockTrading", Utils.IsReadOnlyMode) != Utils.IsReadOnlyMode)
					{
						await ActionRegistry.ActionDispatcher.Execute("ENVIROMENT_LOCKTRADING", "0");
					}
					_ = (string)PropertyItem.GetValue(properties, "style");
					i = PropertyItem.Find(properties, "AccountLinkingEnabled");
					// This can only switch account linking on. A false or missing value leaves the
					// current state untouched.
					if (i != null && (bool)i.Value)
					{
						AccountDetailsPanel.IsAccountLinking = true;
					}
					i = PropertyItem.Find(properties, "AutoAllocateAccountsMode");
					if (i != null)
					{
						MamAllocation.MultiAccount.SetAutoAllocateMode((MamAllocation.AccountsAutoAllocationMode)i.Value);
					}
					i = PropertyItem.Find(properties, "_defaultInstrumentDescriptions");
					object value4;
					// When no default chart instrument is saved, the chart falls back to
					// InstrumentDescription.DefaultInstrumentDescription. That may have just been
					// set from property.general.defaultSymbol above.
					if ((value4 = i?.Value) is InstrumentDescription)
					{
						InstrumentDescription instrumentDescription = (InstrumentDescription)value4;
						ChartDefaults.DefaultInstrument = instrumentDescription;
					}
					else
					{
						ChartDefaults.DefaultInstrument = InstrumentDescription.DefaultInstrumentDescription;
					}
					i = PropertyItem.Find(properties, "_defaultTimeFrame");
					object obj;
					// A missing or wrongly typed time frame resets the chart default to new
					// TimeFrame(1, 1) rather than keeping the previous one.
					if ((obj = i?.Value) != null && obj is Parties.TimeFrame)
					{
						Parties.TimeFrame timeframe = (Parties.TimeFrame)obj;
						ChartDefaults.DefaultTimeFrame = timeframe;
					}
					else
					{
						ChartDefaults.DefaultTimeFrame = new Parties.TimeFrame(1, 1);
					}
				}
				catch (Exception ex2)
				{
					// One failed cast in the large block above skips all the remaining settings in
					// that block, but it is logged and the later groups still run.
					Utils.LogException(ex2);
				}
				try
				{
					try
					{
						// Only a saved Maximized state has an effect here. It sets maximizeOnLoad
						// instead of maximizing immediately, and any other state is ignored.
						FormWindowState formWindowState = (FormWindowState)PropertyItem.GetValue(properties, "property.windowState", WindowState);
						if (formWindowState == FormWindowState.Maximized)
						{
							maximizeOnLoad = true;
						}
					}
					catch
					{
					}
					int num2 = (int)PropertyItem.GetValue(properties, "x", Left);
					int num3 = (int)PropertyItem.GetValue(properties, "y", Top);
					int num4 = (int)PropertyItem.GetValue(properties, "w", Width);
					int num5 = (int)PropertyItem.GetValue(properties, "h", Height);
					// These four values build the bounding box of all monitors, as left, top,
					// right and bottom. They start at 0, so the box always includes the origin.
					// For example, monitors at X=-1920 and X=0, each 1920 wide, give left -1920
					// and right 1920.
					int num6 = 0;
					int num7 = 0;
					int num8 = 0;
					int num9 = 0;
					foreach (Screen screen in Screen.AllScreens)
					{
						if (num6 > screen.Bounds.X)
						{
							num6 = screen.Bounds.X;
						}
						if (num7 > screen.Bounds.Y)
						{
							num7 = screen.Bounds.Y;
						}
						if (num8 < screen.Bounds.X + screen.Bounds.Width)
						{
							num8 = screen.Bounds.X + screen.Bounds.Width;
						}
						if (num9 < screen.Bounds.Y + screen.Bounds.Height)
						{
							num9 = screen.Bounds.Y + screen.Bounds.Height;
						}
					}
					// The saved position is used only when it lies strictly inside the combined
					// screen area. Otherwise the window is centered, for example after a monitor
					// it was on has been removed.
					if (num2 > num6 && num2 < num8 && num3 > num7 && num3 < num9)
					{
						Location = new Point(num2, num3);
						x = num2;
						y = num3;
					}
					else
					{
						StartPosition = FormStartPosition.CenterScreen;
					}
					// The size check uses the x and y fields. When the saved position was
					// rejected, they still hold their earlier values. The size is kept only if the
					// right and bottom edges stay inside the combined area, and the pre-width and
					// pre-height fields are updated to match.
					if (x + num4 < num8 && y + num5 < num9)
					{
						Width = num4;
						Height = num5;
						_mainFormPrewidth = num4;
						_mainFormPreheight = num5;
					}
				}
				catch (Exception)
				{
					// Any failure while reading the bounds, such as a wrongly typed value, falls
					// back to a maximized window.
					WindowState = FormWindowState.Maximized;
				}
				try
				{
					Utils.saveloadOffline = (bool)PropertyItem.GetValue(properties, "property.saveloadOffline", Utils.saveloadOffline);
					// The current account group settings are passed as the default, so a missing
					// key reloads the groups from their own saved form.
					global::Charting.UserSession.Current.AccountGroups.LoadSettings((string)PropertyItem.GetValue(properties, "property.general.accountgroups", global::Charting.UserSession.Current.AccountGroups.SaveSettings()));
				}
				catch (Exception)
				{
				}
				try
				{
					object value5 = PropertyItem.GetValue(properties, "property.general.multiSymbols", global::Charting.UserSession.Current.MultiSymbols().DefaultValue());
					List<MultiSymbolItem> list = null;
					// A value that is not a list of multi-symbol items is ignored.
					if (value5 is List<MultiSymbolItem>)
					{
						list = (List<MultiSymbolItem>)value5;
					}
					if (list != null)
					{
						// With a ready data cache, the list is replaced and refreshed right away.
						// Otherwise it is only stored with Set, with no refresh.
						if (global::Charting.UserSession.Current.DCache != null && global::Charting.UserSession.Current.DCache.IsReady)
						{
							global::Charting.UserSession.Current.MultiSymbols().Replace(list);
							global::Charting.UserSession.Current.MultiSymbols().Refresh();
						}
						else
						{
							global::Charting.UserSession.Current.MultiSymbols().Set(list);
						}
					}
				}
				catch
				{
				}
				global::Charting.UserSession.Current.LoadSettings(properties);
				// The list is cleared first so that calling callBack again does not accumulate
				// entries. A null value is stored as an empty string.
				Utils.customProperties.Clear();
				foreach (PropertyItem item in properties)
				{
					if (item.TypeCode == 29) // (the item's type code, the kind its constructor is given)
					{
						Utils.customProperties.Add(new NamedValue(item.Name, item.Value?.ToString() ?? ""));
					}
				}
				try
				{
					Utils.AbbreviateVolumes = (bool)PropertyItem.GetValue(properties, "property.isAbbreviateVolumes", Utils.AbbreviateVolumes);
					ToolTipSettings.showToolTips = (bool)PropertyItem.GetValue(properties, "property.isShowToolTips", ToolTipSettings.showToolTips);
					Utils.RoundAvgPrice = (bool)PropertyItem.GetValue(properties, "property.IsRoundedAvgPrice", Utils.RoundAvgPrice);
					Utils.showCommissionsOE = (bool)PropertyItem.GetValue(properties, "property.showCommissionsOE", Utils.showCommissionsOE);
					Utils.showLevel2OE = (bool)PropertyItem.GetValue(properties, "property.showLevel2OE", Utils.showLevel2OE);
					ChartProperties.rangeHeight = (int)PropertyItem.GetValue(properties, "property.chartProp.rangeHeight", ChartProperties.rangeHeight);
					PropertyItem properties2 = PropertyItem.Find(properties, "property.backgroundSymbolsOpacity");
					if (properties2 != null)
					{
						// The opacity is stored as a percentage and converted to a fraction. For
						// example, 40 becomes 0.4.
						Utils.backSymblsOpacity = Convert.ToInt32(properties2.Value) / 100f;
					}
					properties2 = PropertyItem.Find(properties, "chartMouseWheelAction");
					if (properties2 != null)
					{
						Utils.chartMouseWheelAction = (MouseWheelAction)Convert.ToInt32(properties2.Value);
					}
				}
				catch
				{
				}
				try
				{
					Utils.DefaultNumRowsInMarketDepth = (int)PropertyItem.GetValue(properties, "property.defRowsInMarketDepth", Utils.DefaultNumRowsInMarketDepth);
					Utils.syncCrossHair = (bool)PropertyItem.GetValue(properties, "property.synhronizeCursor", Utils.syncCrossHair);
					Utils.defaultPeriodControlValues = (string)PropertyItem.GetValue(properties, "property.chartPeriodDefaultValues", Utils.defaultPeriodControlValues);
					// The period defaults are parsed from the string just read, so the parse
					// depends on the previous line.
					Charting.ChartPeriods.ParseDefaults(Utils.defaultPeriodControlValues);
				}
				catch (Exception)
				{
				}
				Utils.useSellBuy = (bool)PropertyItem.GetValue(properties, "property.cellscin.useSellBuy", Utils.useSellBuy);
				Utils.autoHideQuickOE = (bool)PropertyItem.GetValue(properties, "HideQuickOE", Utils.autoHideQuickOE);
				Utils.login = (string)PropertyItem.GetValue(properties, "kbLogin", Utils.login);
				Utils.password = (string)PropertyItem.GetValue(properties, "kbPassword", Utils.password);
				Utils.SSPLogin = (string)PropertyItem.GetValue(properties, "property.ScriptServerLogin", Utils.SSPLogin);
				Utils.SSPPassword = (string)PropertyItem.GetValue(properties, "property.ScriptServerPassword", Utils.SSPPassword);
				SettingsSnapshot.isSent = (bool)PropertyItem.GetValue(properties, "IsSendedGeneralSettingsSnapshot", SettingsSnapshot.isSent);
				// infoBar may be null, and then it receives no settings.
				infoBar?.callBack(properties);
				// An extended form notifies SettingsUpdated subscribers. Otherwise, only in the
				// web terminal, the chart and quotes views are told to reload their settings.
				if (isExtended)
				{
					if (SettingsUpdated != null)
					{
						SettingsUpdated();
					}
				}
				else if (Utils.isWebTerminal && Charting.AppContext.webTerminal != null)
				{
					Charting.AppContext.webTerminal.chartView?.UpdateSettings();
					Charting.AppContext.webTerminal.quotesView?.UpdateSettings();
				}
				BuilderManager.Instance.callBack(properties);
			}
			catch (Exception ex3)
			{
				Utils.LogError("Error NetTrder.callBack(main)" + ex3.Message);
			}
			// Only Right, Left and Bottom move the toolbar, and it moves only if it is not already
			// in that panel. Any other value leaves it where it is. The panel bounds are refreshed
			// whenever the key is found and the toolbar has a parent.
			PropertyItem properties3 = PropertyItem.Find(properties, "toolStrip.Parent.Dock");
			if (properties3 != null && toolStrip != null && toolStrip.Parent != null)
			{
				if (properties3.Value.ToString() == "Right" && toolStripContainer.RightToolStripPanel != null)
				{
					if (toolStrip.Parent != toolStripContainer.RightToolStripPanel)
					{
						toolStrip.Parent.Controls.Remove(toolStrip);
						toolStripContainer.RightToolStripPanel.Controls.Add(toolStrip);
					}
				}
				else if (properties3.Value.ToString() == "Left" && toolStripContainer.LeftToolStripPanel != null)
				{
					if (toolStrip.Parent != toolStripContainer.LeftToolStripPanel)
					{
						toolStrip.Parent.Controls.Remove(toolStrip);
						toolStripContainer.LeftToolStripPanel.Controls.Add(toolStrip);
					}
				}
				else if (properties3.Value.ToString() == "Bottom" && toolStripContainer.BottomToolStripPanel != null && toolStrip.Parent != toolStripContainer.BottomToolStripPanel)
				{
					toolStrip.Parent.Controls.Remove(toolStrip);
					toolStripContainer.BottomToolStripPanel.Controls.Add(toolStrip);
				}
				RefreshPanelBounds();
			}
			PropertyItem properties4 = PropertyItem.Find(properties, "infoToolStrip.Parent.Dock");
			if (properties4 != null && infoBar != null && infoBar.Parent != null)
			{
				// The dock is stored as an integer. Top puts the info bar in the top panel, and
				// every other dock style puts it in the bottom panel.
				DockStyle dockStyle = (DockStyle)(int)properties4.Value;
				if (infoBar.Parent.Dock != dockStyle)
				{
					infoBar.Parent.Controls.Remove(infoBar);
					((dockStyle == DockStyle.Top) ? toolStripContainer.TopToolStripPanel : toolStripContainer.BottomToolStripPanel).Controls.Add(infoBar);
					RefreshPanelBounds();
				}
			}
			isAlgoTraderVisible = (bool)PropertyItem.GetValue(properties, "AlgoTraderVisible", false);
			// Algo trader items are collected only the first time, while the list is still null.
			// Later calls keep the earlier snapshot. The match is a case-sensitive substring test
			// on the item name.
			if (Charting.AppContext.algoTraderProperties == null)
			{
				Charting.AppContext.algoTraderProperties = new ArrayList();
				for (int j = 0; j < properties.Count; j++)
				{
					PropertyItem properties6 = properties[j] as PropertyItem;
					if (properties6 != null && properties6.Name.Contains("algoTrader"))
					{
						Charting.AppContext.algoTraderProperties.Add(properties6);
					}
				}
			}
			properties3 = PropertyItem.Find(properties, "ColorDialog_UserColors");
			// A failure while parsing the custom colors is ignored, and the color dialog keeps
			// whatever it had.
			if (properties3 != null && properties3.Value is string)
			{
				try
				{
					ColorDialogSettings.Instance().LoadUserColors(properties3.Value.ToString());
				}
				catch
				{
				}
			}
			properties3 = PropertyItem.Find(properties, "SelectedTimeZones");
			if (properties3 != null && properties3.Value is string)
			{
				try
				{
					// The list is cleared before it is refilled from the semicolon-separated
					// value, with empty entries dropped. For example, "A;;B" yields A and B. If an
					// error occurs after the clear, the list may be left partly filled.
					Charting.AppContext.Instance.GetSession().TimeZoneIds.Clear();
					string[] array2 = properties3.Value.ToString().Split(new char[1] { ';' }, StringSplitOptions.RemoveEmptyEntries);
					foreach (string item2 in array2)
					{
						Charting.AppContext.Instance.GetSession().TimeZoneIds.Add(item2);
					}
				}
				catch
				{
				}
			}
			QuickSltpManagerForm.LoadSettings(properties);
			PropertyItem obj2 = PropertyItem.Find(properties, "instruments_defaults");
			if (obj2 != null)
			{
				// The trigger migration flag found earlier is passed on, so the alert defaults can
				// be migrated in the same step.
				Charting.AppContext.Instance.GetSession().AlertSettings.Load(obj2.Value as string, migrateTriggers);
			}
			obj2 = PropertyItem.Find(properties, "rss_sources");
			if (obj2 != null)
			{
				RssManagement.RssSourceList.Current.Load(obj2.Value as string);
			}
			// Linked settings are not loaded in the web terminal.
			if (!Utils.isWebTerminal)
			{
				Bindings2.LinkedSettings.Load(properties);
			}
			obj2 = PropertyItem.Find(properties, "update_time");
			if (obj2 != null)
			{
				// These integer settings are cast directly, so a value of another type throws.
				// Nothing in this part of the method catches that.
				RssManagement.UpdateChecker.CheckInterval = (int)obj2.Value;
			}
			obj2 = PropertyItem.Find(properties, "PingTimeOut");
			if (obj2 != null)
			{
				Connections.PingMonitor.PingInterval = (int)obj2.Value;
			}
			obj2 = PropertyItem.Find(properties, "PingPeriod");
			if (obj2 != null)
			{
				Connections.PingMonitor.PingPeriod = (int)obj2.Value;
			}
			obj2 = PropertyItem.Find(properties, "ShowLanguageSelectorOnLoginScreenProgramIni");
			if (obj2 != null)
			{
				Utils.showLanguageSelectorOnLogin = (bool)obj2.Value;
			}
			Utils.hideTradingIdeasPopup = (bool)PropertyItem.GetValue(properties, "hideTradingIdeasPopup", Utils.hideTradingIdeasPopup);
			obj2 = PropertyItem.Find(properties, "AppInstallId");
			if (obj2 != null)
			{
				SettingsSnapshot.AppInstallId = (string)obj2.Value;
			}
			if (!Utils.isWebTerminal)
			{
				obj2 = PropertyItem.Find(properties, "OnBoardingIsShown");
				if (obj2 != null)
				{
					// Only the on-boarding item is passed on, wrapped in a new list of one
					// element.
					SetOnBoardingProperties(new ArrayList { obj2 });
				}
			}
			TimeFrameSelector.LoadTimeFrames(properties);
			// The mapping is marked migrated whether or not migration ran, so later loads will not
			// migrate again.
			SLTPTriggerParameters.SLTPMappingMigrated = true;
			Layouts.LayoutSettings.Load(properties);
			// A final repaint after all window and toolbar changes.
			Refresh();
		}
	}
}
