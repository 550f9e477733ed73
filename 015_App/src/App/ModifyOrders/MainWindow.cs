/*
 * Restores the main window and application-wide settings from a saved list of OrderParam entries.
 * callBack first awaits LoadSettingsAsync. It then looks up keyed entries one by one and copies
 * them into static settings holders, the local data and cache managers, and the window's own
 * position, size and toolbar docking. Most groups of reads sit in their own try block, so a bad
 * entry skips only the rest of its group; the large risk and routing group reports its exception,
 * and most others drop it silently. Many reads pass the current value as the fallback argument,
 * and some later steps use values set just before them. The list then goes to the info toolbar,
 * the layout binding settings and the indicator owner, and the form is repainted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;
using com.TalnoNor;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.element.OnBoarding;
using dal;
using dal.dalfactory;
using Terminal;
using AccountDetails;
using AccountDetails2;
using App.Toolbar;
using Globals;
using OrderEntry;
using Orders2;
using TradeLogic.TradeLogicData;
using LorbeVik.Calculators;
using LorbeVik.Cache;
using LorbeVik.Cache.Instruments;
using LorbeVik.Common;
using LorbeVik.DataCache;
using LorbeVik.Iterators;
using LorbeVik.GeneralDataProvider;
using AppContext = Session.AppContext;
namespace App.ModifyOrders
{
	[ScreenName("NewNetTrader")]
	public partial class MainWindow : HeaderForm, IThemeLocalizable
	{
		/// <summary>
		/// Applies a saved settings list to the running application. The method is async void, so
		/// the caller cannot await it or catch its exceptions. LoadSettingsAsync runs before every
		/// try block, so a failure there ends the method before any setting below is applied.
		/// </summary>
		public async void callBack(ArrayList properties)
		{
			bool isClosed = false;
			await LoadSettingsAsync(properties);
			try
			{
				try
				{
					try
					{
						// A connection start failure is swallowed so the settings below are still
						// read.
						appContext.LocalData().StartConnect(1);
					}
					catch
					{
					}
					try
					{
						// The entries in this block share one try. If the error-delay value is not
						// a boxed int, the unboxing cast throws and the logging mode and filter
						// reads after it are skipped as well.
						OrderParam settingTypeErrorSendingDelay = OrderParam.Find(properties, "property.errorSendingDelay");
						if (settingTypeErrorSendingDelay != null)
						{
							int num = (int)settingTypeErrorSendingDelay.Getvalue();
							FxResultConnection.ErrorSendingDelay = num;
						}
						OrderParam settingTypeLoggingMode = OrderParam.Find(properties, "LoggingMode");
						if (settingTypeLoggingMode != null)
						{
							Utils.TR_LoggingMode = (bool)settingTypeLoggingMode.Getvalue();
						}
						OrderParam settingTypeLogMessageFilter = OrderParam.Find(properties, "LogMessageFilter");
						if (settingTypeLogMessageFilter != null)
						{
							string text = (string)settingTypeLogMessageFilter.Getvalue();
							if (!string.IsNullOrEmpty(text))
							{
								// The filter is a comma list of numeric message types. For
								// example, "1, 5,x,,7" splits into "1", " 5", "x" and "7"; the
								// empty entry is dropped, trimming turns " 5" into 5, and "x"
								// fails TryParse and is skipped, so 1, 5 and 7 are added.
								string[] array = text.Split(new char[1]
								{
									','
								}, StringSplitOptions.RemoveEmptyEntries);
								string[] array2 = array;
								foreach (string s in array2)
								{
									if (short.TryParse(s.Trim(), out var result))
									{
										// Parsed codes are added to whatever the filter set
										// already holds; nothing clears it first.
										Utils.TR_LogMessageFilter.Add((IOrderEntry.MessageType)result);
									}
								}
							}
						}
					}
					catch
					{
					}
					// The stored value is the inverse of the flag, so it is negated on read. The
					// fallback is also the inverse of the current flag, so when that fallback
					// comes back the double negation leaves the flag unchanged.
					Utils.WarnIfWrongOrderParam = !(bool)OrderParam.GetValue(properties, "general.WarnIfWrongOrderParam", !Utils.WarnIfWrongOrderParam);
					// Each risk warning entry holds a RiskCheckNotificationSettingData with an
					// on/off switch and a threshold. A value of any other type makes the cast
					// throw, which jumps to the catch that shows the exception and skips every
					// later setting in this block.
					OrderParam settingType = OrderParam.Find(properties, "general.WarnIfTodayVolumeExeed");
					if (settingType != null)
					{
						Utils.WarnIfTodayVolumeExeed = ((RiskCheckNotificationSettingData)settingType.Getvalue()).Enable;
						Utils.WarnIfTodayVolumeExeedValue = ((RiskCheckNotificationSettingData)settingType.Getvalue()).Value;
					}
					settingType = OrderParam.Find(properties, "general.WarnIfOrderQtyExceed");
					if (settingType != null)
					{
						Utils.WarnIfOrderQtyExceed = ((RiskCheckNotificationSettingData)settingType.Getvalue()).Enable;
						Utils.WarnIfOrderQtyExceedValue = ((RiskCheckNotificationSettingData)settingType.Getvalue()).Value;
					}
					settingType = OrderParam.Find(properties, "general.WarnIfOrderCapitalExceed");
					if (settingType != null)
					{
						Utils.WarnIfOrderCapitalExceed = ((RiskCheckNotificationSettingData)settingType.Getvalue()).Enable;
						Utils.WarnIfOrderCapitalExceedValue = ((RiskCheckNotificationSettingData)settingType.Getvalue()).Value;
					}
					settingType = OrderParam.Find(properties, "general.WarnIfTodayGrossLess");
					if (settingType != null)
					{
						Utils.WarnIfTodayGrossLess = ((RiskCheckNotificationSettingData)settingType.Getvalue()).Enable;
						Utils.WarnIfTodayGrossLessValue = ((RiskCheckNotificationSettingData)settingType.Getvalue()).Value;
					}
					settingType = OrderParam.Find(properties, "general.WarnIfAvailibleFundsLess");
					if (settingType != null)
					{
						Utils.WarnIfAvailibleFundsLess = ((RiskCheckNotificationSettingData)settingType.Getvalue()).Enable;
						Utils.WarnIfAvailibleFundsLessValue = ((RiskCheckNotificationSettingData)settingType.Getvalue()).Value;
					}
					settingType = OrderParam.Find(properties, "property.general.WarnIfManualPriceDifferFromMarketPrice");
					if (settingType != null)
					{
						Utils.WarnIfManualPriceDifferFromMarketPrice = ((RiskCheckNotificationSettingData)settingType.Getvalue()).Enable;
						// The threshold for the manual price check is stored as a percentage and
						// converted to double here.
						Utils.WarnIfManualPriceDifferFromMarketPricePercent = (double)((RiskCheckNotificationSettingData)settingType.Getvalue()).Value;
					}
					OptionsFX.GetData(properties);
					Utils.ShowOvernightMarginNotificationMessage = (bool)OrderParam.GetValue(properties, "general.OvernightMarginNotificationMessage", Utils.ShowOvernightMarginNotificationMessage);
					Utils.ShowInstrumentHalt = (bool)OrderParam.GetValue(properties, "general.ShowInstrumentHalt", Utils.ShowInstrumentHalt);
					Utils.ShowConfirms = (bool)OrderParam.GetValue(properties, "property.general.showConfirms", Utils.ShowConfirms);
					appContext.LocalData().ShowLotsFX = (bool)OrderParam.GetValue(properties, "property.general.showLotsFX", appContext.LocalData().ShowLotsFX);
					OrderParam settingType2 = OrderParam.Find(properties, "property.general.defaultSymbol");
					if (settingType2 != null && settingType2.Getvalue() is InstrumentDescription)
					{
						InstrumentDescription.DefaultInstrumentDescription = (InstrumentDescription)settingType2.Getvalue();
					}
					settingType2 = OrderParam.Find(properties, "panel.OrderEntry.PositionSizeCalculator.Info");
					if (settingType2 != null)
					{
						object value = settingType2.Getvalue();
						if (value is bool)
						{
							bool value2 = (bool)value;
							PositionSizeCalculatorPanel.ShowPsInfo = value2;
						}
					}
					Utils.DiskSpaceLimit = (string)OrderParam.GetValue(properties, "property.general.DiskSpaceLimit", Utils.DiskSpaceLimit);
					appContext.SetStoredDataOffSetday(StoredDataOffSetdayOption.GetValue());
					Utils.SLTPOffsetMode((bool)OrderParam.GetValue(properties, "property.sltpOffsetMode", Utils.IsSLTPOffsetMode));
					// When the newer offset mode key is absent, the older fractional-ticks flag is
					// used instead. If that flag is true, the new offset format is chosen; if it
					// is false or missing, the current mode stays as it is.
					if (OrderParam.Find(properties, "property.OffsetMode") == null)
					{
						OrderParam settingType3 = OrderParam.Find(properties, "general.UseFractinalTicksForForex");
						if (settingType3 != null && (bool)settingType3.Getvalue())
						{
							Utils.OffsetMode_SLTP = OffsetModeView.NEW_OFFSET_MODE_FORMAT;
						}
					}
					else
					{
						// Convert.ToInt32 accepts any boxed numeric or enum value, so the stored
						// mode does not have to be a plain int before it is cast to
						// OffsetModeView.
						Utils.OffsetMode_SLTP = (OffsetModeView)Convert.ToInt32(OrderParam.GetValue(properties, "property.OffsetMode", Utils.OffsetMode_SLTP));
					}
					Utils.defaultValueSLTP = (int)OrderParam.GetValue(properties, "property.defaultValueSLTP", Utils.defaultValueSLTP);
					appContext.LocalData().SetTimeZone((string)OrderParam.GetValue(properties, "CurrentTimeZone", appContext.LocalData().CurrentTimeZone));
					ScriptConsole.ScriptConsoleVersion.LastPath = (string)OrderParam.GetValue(properties, "ScriptConsoleVersion.lastPath");
					OrderParam settingType4 = OrderParam.Find(properties, "property.general.favoriteSymbols");
					// Favorite symbols are stored as a serialized string. A missing entry or a
					// null value falls back to the default favorites rather than leaving the list
					// untouched.
					appContext.LocalData().SetFavoriteSymbols((settingType4 != null && settingType4.Getvalue() != null) ? NumberFormatter.Deserialize(settingType4.Getvalue().ToString()) : appContext.LocalData().DefaultFavoriteSymbols);
					appContext.LocalData().SetFavoriteUsers((string)OrderParam.GetValue(properties, "property.general.favoriteUsers", appContext.LocalData().DefaultFavoriteUsers));
					appContext.LocalData().SetFavoriteScripts((string)OrderParam.GetValue(properties, "property.general.favoriteScripts", appContext.LocalData().DefaultFavoriteScripts));
					Utils.OERiskDefaultValuesSource = (string)OrderParam.GetValue(properties, "OERiskDefaultValues", Utils.OERiskDefaultValuesSource);
					// This must come after the line above, because the risk defaults are loaded
					// from the source string that was just restored.
					RiskDefaults.LoadDefaultDataFromConfigStatic(Utils.OERiskDefaultValuesSource);
					Utils.UseStopLimitInsteadStopSettingValue = (bool)OrderParam.GetValue(properties, "property.useStopLimitInsteadStop", Utils.UseStopLimitInsteadStopSettingValue);
					Utils.StopLimitOffsetSettingValue = (int)OrderParam.GetValue(properties, "property.stopLimitOffset", Utils.StopLimitOffsetSettingValue);
					SLTPTriggerParameters.TradingDefaultsTriggers.BuyTPTriggerNew = (TriggerPrice)Convert.ToInt32(OrderParam.GetValue(properties, "property.sltpTriggerNew.BuyTP", SLTPTriggerParameters.TradingDefaultsTriggers.BuyTPTriggerNew));
					SLTPTriggerParameters.TradingDefaultsTriggers.SellTPTriggerNew = (TriggerPrice)Convert.ToInt32(OrderParam.GetValue(properties, "property.sltpTriggerNew.SellTP", SLTPTriggerParameters.TradingDefaultsTriggers.SellTPTriggerNew));
					SLTPTriggerParameters.TradingDefaultsTriggers.BuySLTriggerNew = (TriggerPrice)Convert.ToInt32(OrderParam.GetValue(properties, "property.sltpTriggerNew.BuySL", SLTPTriggerParameters.TradingDefaultsTriggers.BuySLTriggerNew));
					SLTPTriggerParameters.TradingDefaultsTriggers.SellSLTriggerNew = (TriggerPrice)Convert.ToInt32(OrderParam.GetValue(properties, "property.sltpTriggerNew.SellSL", SLTPTriggerParameters.TradingDefaultsTriggers.SellSLTriggerNew));
					SLTPTriggerParameters.IsVisibleInOE = (bool)OrderParam.GetValue(properties, "property.sltpTriggerNew", SLTPTriggerParameters.IsVisibleInOE);
					// Today's date with no time part is the lower bound for all three default
					// expirations below.
					DateTime date = Utils.GetCurrentDateTime().Date;
					TifOption tifOption = OrderParam.GetValue(properties, "TIF") as TifOption;
					if (tifOption != null)
					{
						Utils.DefaultTif = tifOption.Value;
						// A stale expiration is moved up to today. For example, if today is the
						// 10th and the saved expiration is the 7th at 15:00, the default becomes
						// the 10th at 00:00; a future expiration is kept as it is.
						Utils.DefaultExpDateTimeMarket = ((tifOption.ExpirationDateTime < date) ? date : tifOption.ExpirationDateTime);
					}
					tifOption = (OrderParam.GetValue(properties, "property.TIF_Limit_And_Stop_Limit") as TifOption);
					if (tifOption != null)
					{
						Utils.DefaultTifLimitStopLimit = tifOption.Value;
						Utils.DefaultExpDateTimeLimitStopLimit = ((tifOption.ExpirationDateTime < date) ? date : tifOption.ExpirationDateTime);
					}
					tifOption = (OrderParam.GetValue(properties, "property.TIF_Stop") as TifOption);
					if (tifOption != null)
					{
						Utils.DefaultTifForStop = tifOption.Value;
						Utils.DefaultExpDateTimeForStop = ((tifOption.ExpirationDateTime < date) ? date : tifOption.ExpirationDateTime);
					}
					// With no saved product type, the fallback is Net when the indicator flag is
					// set and Hedged otherwise.
					Utils.DefaultProductType = (ProductType)OrderParam.GetValue(properties, "property.DefaultProductType", Utils.DefaultProductTypeIndicator ? ProductType.Net : ProductType.Hedged);
					Utils.BindOEToGui((bool)OrderParam.GetValue(properties, "property.layout.bindOE", Utils.BindOEWidth));
					Utils.UseBindDetails = (bool)OrderParam.GetValue(properties, "property.layout.useBindDetails", Utils.UseBindDetails);
					Utils.GUILinking = (bool)OrderParam.GetValue(properties, "property.layout.linking", Utils.GUILinking);
					Utils.GUISpecificWorkspace = (string)OrderParam.GetValue(properties, "property.layout.specificWorkspace", Utils.GUISpecificWorkspace);
					Utils.ConfirmOrderCreate = (bool)OrderParam.GetValue(properties, "property.oe.confirmOrderCreate", Utils.ConfirmOrderCreate);
					Utils.ConfirmOrderCancel = (bool)OrderParam.GetValue(properties, "property.oe.confirmOrderCancel", Utils.ConfirmOrderCancel);
					Utils.ConfirmOrderChange = (bool)OrderParam.GetValue(properties, "property.oe.confirmOrderChange", Utils.ConfirmOrderChange);
					Utils.ConfirmClose = (bool)OrderParam.GetValue(properties, "property.oe.confirmClosePosition", Utils.ConfirmClose);
					Utils.ConfirmReverse = (bool)OrderParam.GetValue(properties, "property.oe.confirmReversePosition", Utils.ConfirmReverse);
					Utils.ConfirmationCreateAlertFromMouseMenu = (bool)OrderParam.GetValue(properties, "screen.Alerts.Confirmation.Property", Utils.ConfirmationCreateAlertFromMouseMenu);
					Utils.ConfirmOrderDeleteInOE = (bool)OrderParam.GetValue(properties, "oeIdeas.confirmOrderDelete", Utils.ConfirmOrderDeleteInOE);
					Utils.ConfirmOrderPlacementInOE = (bool)OrderParam.GetValue(properties, "oeIdeas.confirmOrderPlacement", Utils.ConfirmOrderPlacementInOE);
					DealTicketSettings.OpenDealTicketsOnWorkspace = (bool)OrderParam.GetValue(properties, "property.dealTickets.openOnWorkspace", DealTicketSettings.OpenDealTicketsOnWorkspace);
					// The margin deal-ticket setting defaults to true. When the option for it
					// named ".Default" exists, it instead follows the workspace deal-ticket value
					// read on the line above, so these two lines must stay in this order.
					bool openDealTickets = true;
					if (Options.Exists("property.dealTickets.openMarginOnWorkspace.Default"))
					{
						openDealTickets = DealTicketSettings.OpenDealTicketsOnWorkspace;
					}
					DealTicketSettings.OpenMarginDealTicketsOnWorkspace = (bool)OrderParam.GetValue(properties, "property.dealTickets.openMarginOnWorkspace", openDealTickets);
					Utils.ShowInApplicationTray = (bool)OrderParam.GetValue(properties, "property.dealTickets.showInApplicationTray", Utils.ShowInApplicationTray);
					SubscriptionManagementWindow.ShowInformationMessageSubscribeUnsubscribe = (bool)OrderParam.GetValue(properties, "property.dealTickets.showInformationMessageSubscribeUnsubscribe", SubscriptionManagementWindow.ShowInformationMessageSubscribeUnsubscribe);
					// The routing account may be saved either as a plain login string or as a list
					// of accounts; for a list, the first account's login is used. A value of any
					// other type leaves the current default account unchanged.
					object value3 = OrderParam.GetValue(properties, "routing.account", Utils.DefaultAccountNumberForOrders);
					if (value3 is string)
					{
						Utils.DefaultAccountNumberForOrders = (string)value3;
					}
					else if (value3 is List<Account>)
					{
						Utils.DefaultAccountNumberForOrders = Account.GetFirstAccount((List<Account>)value3).AccountLogin;
					}
					Utils.DefaultOrderType = (string)OrderParam.GetValue(properties, "property.routing.orderType", Utils.DefaultOrderType);
					Utils.DefaultExpiration = (string)OrderParam.GetValue(properties, "routing.expiration", Utils.DefaultExpiration);
					Utils.DefaultOrderPlacement = (string)OrderParam.GetValue(properties, "routing.placement", Utils.DefaultOrderPlacement);
					Utils.DefaultOrderClosing = (string)OrderParam.GetValue(properties, "routing.closing", Utils.DefaultOrderClosing);
					Utils.WarnRunningStrategy = (bool)OrderParam.GetValue(properties, "property.tsl.warnRunningStrategy", Utils.WarnRunningStrategy);
					Utils.WarnQuantityToCloseMoreThenMaxLot = (bool)OrderParam.GetValue(properties, "general.WarnIfQuantityToCloseMoreThanMaxLot", Utils.WarnQuantityToCloseMoreThenMaxLot);
					LeverageSettings.WarnLeverageUsage = (bool)OrderParam.GetValue(properties, "general.WarnLeverageUsage", LeverageSettings.WarnLeverageUsage);
					Utils.ShowFullMarginInOE = (bool)OrderParam.GetValue(properties, "property.oe.showFullMarginInOE", Utils.ShowFullMarginInOE);
					Utils.MatrixOneClickTrading = (bool)OrderParam.GetValue(properties, "property.matrixOneClickTrading", Utils.MatrixOneClickTrading);
					Utils.MatrixIsScrollToCenterByTrade = (bool)OrderParam.GetValue(properties, "property.matrixScrollToCenterByTrade", Utils.MatrixIsScrollToCenterByTrade);
					NotificationsManager.ReadSettings(properties);
					// This reduces to: check the language unless the app is offline and a custom
					// app. ChangeLanguage is only called when the saved language differs from the
					// current one.
					bool checkLanguage = !offLine || (offLine && !Utils.IsCustomApp());
					OrderParam settingTypeLanguage = OrderParam.Find(properties, "Language");
					if (checkLanguage && settingTypeLanguage != null && settingTypeLanguage.Getvalue() != null && Options.GetCurrentLanguage() != settingTypeLanguage.Getvalue().ToString())
					{
						ChangeLanguage(settingTypeLanguage.Getvalue().ToString());
					}
					OrderParam settingTypeFavoriteInstruments = OrderParam.Find(properties, "property.general.favoriteInstruments");
					// The null-conditional treats a missing entry and a null value the same way,
					// and both fall back to the default last-selected instruments.
					appContext.LocalData().SetLastSelectedInstruments((settingTypeFavoriteInstruments?.Getvalue() != null) ? FavoritesList.Deserialize(settingTypeFavoriteInstruments.Getvalue().ToString()) : appContext.LocalData().DefaultLastSelectedInstruments);
					OrderParam settingTypeShowToolbar = OrderParam.Find(properties, "ribbon.enviroment.showToolbar");
					if (settingTypeShowToolbar != null && settingTypeShowToolbar.Getvalue() is bool)
					{
						showFunctionsPanel = false;
					}
					OrderParam settingTypeShowInfoToolbar = OrderParam.Find(properties, "ribbon.enviroment.showInfoToolbar");
					if (settingTypeShowInfoToolbar != null && settingTypeShowInfoToolbar.Getvalue() is bool)
					{
						showInfoToolbarTrader = (bool)settingTypeShowInfoToolbar.Getvalue();
					}
					AlgoTradingRiskVisibleOption.SetValue(properties);
					// When the saved lock-trading value differs from the default, the config value
					// is written as "0" and awaited. A failure there is caught by the same catch
					// as the settings above.
					if ((bool)OrderParam.GetValue(properties, "general.lockTrading", Utils.GetLockTradingDefault()) != Utils.GetLockTradingDefault())
					{
						await ToolbarSettings.AppConfigProvider.SetAppConfigValueAsync("ENVIROMENT_LOCKTRADING", "0");
					}
					string obj = (string)OrderParam.GetValue(properties, "style");
					OrderParam settingType5 = OrderParam.Find(properties, "AccountLinkingEnabled");
					if (settingType5 != null && (bool)settingType5.Getvalue())
					{
						AccountDetailsPanel.IsLinkingEnabled = true;
					}
					OrderParam settingType6 = OrderParam.Find(properties, "AutoAllocateAccountsMode");
					if (settingType6 != null)
					{
						// The stored value must already be an AutoAllocateModeProperty, or the
						// cast throws into the catch below.
						AutoAllocateSettings.SetAutoAllocateMode((AutoAllocateModeProperty)settingType6.Getvalue());
					}
				}
				catch (Exception ex)
				{
					// Any failed cast or lookup in the block above ends up here. Settings read
					// before the failure stay applied, and those after it are skipped.
					Utils.ShowExceptionMessage(ex);
				}
				try
				{
					if (!isClosed)
					{
						// The saved state is normalized rather than applied: a minimized state is
						// treated as normal, and only a maximized state is recorded, through
						// isRestoredMaxWindow.
						FormWindowState formWindowState = (FormWindowState)OrderParam.GetValue(properties, "property.windowState", WindowState);
						if (formWindowState == FormWindowState.Minimized)
						{
							formWindowState = FormWindowState.Normal;
						}
						if (formWindowState == FormWindowState.Maximized)
						{
							isRestoredMaxWindow = true;
						}
					}
				}
				catch
				{
				}
				try
				{
					// Each coordinate falls back to the current bounds, so a missing key keeps the
					// form where it is.
					int num3 = (int)OrderParam.GetValue(properties, "x", Left);
					int num4 = (int)OrderParam.GetValue(properties, "y", Top);
					int num5 = (int)OrderParam.GetValue(properties, "w", Width);
					int num6 = (int)OrderParam.GetValue(properties, "h", Height);
					// These four values hold the union rectangle of all screens (left, top, right,
					// bottom). They start at 0, so the rectangle always includes the origin even
					// if no screen does.
					int num7 = 0;
					int num8 = 0;
					int num9 = 0;
					int num10 = 0;
					Screen[] allScreens = Screen.AllScreens;
					foreach (Screen screen in allScreens)
					{
						if (num7 > screen.Bounds.X)
						{
							num7 = screen.Bounds.X;
						}
						if (num8 > screen.Bounds.Y)
						{
							num8 = screen.Bounds.Y;
						}
						if (num9 < screen.Bounds.X + screen.Bounds.Width)
						{
							num9 = screen.Bounds.X + screen.Bounds.Width;
						}
						if (num10 < screen.Bounds.Y + screen.Bounds.Height)
						{
							num10 = screen.Bounds.Y + screen.Bounds.Height;
						}
					}
					// The saved corner must lie strictly inside the union. For two 1920x1080
					// screens side by side the union is 0..3840 by 0..1080: (2000, 100) is
					// accepted, while (0, 0) fails the strict comparison and the form is centered
					// instead.
					if (num3 > num7 && num3 < num9 && num4 > num8 && num4 < num10)
					{
						Location = new Point(num3, num4);
						firstLocationX = num3;
						firstLocationY = num4;
					}
					else
					{
						StartPosition = FormStartPosition.CenterScreen;
					}
					// The size check uses the stored first location fields, which hold the
					// restored corner only when that corner was accepted above. With x = 2000 and
					// a saved width of 1900, the right edge would be 3900, past 3840, so the saved
					// size is not applied.
					if (firstLocationX + num5 < num9 && firstLocationY + num6 < num10)
					{
						Width = num5;
						Height = num6;
						firstSizeWith = num5;
						firstSizeHeight = num6;
					}
				}
				catch (Exception)
				{
					// A failed cast or lookup while restoring bounds falls back to a maximized
					// window.
					WindowState = FormWindowState.Maximized;
				}
				try
				{
					Utils.OffLine = (bool)OrderParam.GetValue(properties, "property.saveloadOffline", Utils.OffLine);
					// Account groups round-trip as a string. The fallback is the cache's own
					// current string, so a missing key re-applies the current groups.
					appContext.GeneralCacheManager.AccountGroupCache().FromString((string)OrderParam.GetValue(properties, "property.general.accountgroups", appContext.GeneralCacheManager.AccountGroupCache().AsString()));
				}
				catch (Exception)
				{
				}
				try
				{
					// Only a List<MultipleSymbolsGroup> is used; any other stored value leaves the
					// groups untouched. With a live connection in the cache manager the saved
					// groups are converted and checked; otherwise they are assigned as stored.
					object value4 = OrderParam.GetValue(properties, "property.general.multiSymbols", appContext.GeneralCacheManager.MultipleSymbolsCache.MultipleSymbolsGroups);
					List<MultipleSymbolsGroup> list = null;
					if (value4 is List<MultipleSymbolsGroup>)
					{
						list = (List<MultipleSymbolsGroup>)value4;
					}
					if (list != null)
					{
						if (AppContext.Instance.GeneralCacheManager.DCache != null && AppContext.Instance.GeneralCacheManager.DCache.IsDConnection())
						{
							appContext.GeneralCacheManager.MultipleSymbolsCache.ConvertMultipleSymbolsData(list);
							AppContext.Instance.GeneralCacheManager.MultipleSymbolsCache.CheckMultipleSymbolsData();
						}
						else
						{
							appContext.GeneralCacheManager.MultipleSymbolsCache.Groups = list;
						}
					}
				}
				catch
				{
				}
				AppContext.Instance.GeneralCacheManager.LoadCommodititesFromString(properties);
				// The list is cleared first so each call rebuilds it from this settings list
				// alone, without keeping entries from earlier calls.
				Utils.TR_EntitlementsGUID.Clear();
				foreach (OrderParam property in properties)
				{
					// Entries of key type 29 are collected as name and value pairs, and a null
					// value is stored as an empty string.
					if (property.GetKeyType() == 29)
					{
						Utils.TR_EntitlementsGUID.Add(new KeyValueItem(property.GetKeyName(), property.Getvalue()?.ToString() ?? ""));
					}
				}
				try
				{
					Utils.AbbreviateVolumes = (bool)OrderParam.GetValue(properties, "property.isAbbreviateVolumes", Utils.AbbreviateVolumes);
					PanelNameAttribute.ToolTipSettings.ShowToolTips = (bool)OrderParam.GetValue(properties, "property.isShowToolTips", PanelNameAttribute.ToolTipSettings.ShowToolTips);
					Utils.ShowAvgPrices = (bool)OrderParam.GetValue(properties, "property.IsRoundedAvgPrice", Utils.ShowAvgPrices);
					Utils.ShowCommissions = (bool)OrderParam.GetValue(properties, "property.showCommissionsOE", Utils.ShowCommissions);
					Utils.ShowLevel2 = (bool)OrderParam.GetValue(properties, "property.showLevel2OE", Utils.ShowLevel2);
					ChartProp.RangeHeight = (int)OrderParam.GetValue(properties, "property.chartProp.rangeHeight", ChartProp.RangeHeight);
					OrderParam settingType7 = OrderParam.Find(properties, "property.backgroundSymbolsOpacity");
					if (settingType7 != null)
					{
						// The opacity is saved as a whole percentage and stored as a fraction; for
						// example, 75 becomes 0.75.
						Utils.BackgroundSymbolsOpacty = (float)Convert.ToInt32(settingType7.Getvalue()) / 100f;
					}
					settingType7 = OrderParam.Find(properties, "chartMouseWheelAction");
					if (settingType7 != null)
					{
						Utils.ChartMouseWheelAction = (MouseWheelAction)Convert.ToInt32(settingType7.Getvalue());
					}
				}
				catch
				{
				}
				try
				{
					Utils.DefaultRowsInMarketDepth = (int)OrderParam.GetValue(properties, "property.defRowsInMarketDepth", Utils.DefaultRowsInMarketDepth);
					Utils.SynchronizeCursorInCharts = (bool)OrderParam.GetValue(properties, "property.synhronizeCursor", Utils.SynchronizeCursorInCharts);
					Utils.ChartPeriodDefaultValues = (string)OrderParam.GetValue(properties, "property.chartPeriodDefaultValues", Utils.ChartPeriodDefaultValues);
					// The period defaults are parsed from the string stored on the line before, so
					// these two lines must stay in this order.
					ChartPeriodDefaults.SetValuesFromString(Utils.ChartPeriodDefaultValues);
				}
				catch (Exception)
				{
				}
				// These reads have no try of their own. A failed cast here goes to the outer
				// catch, which skips the info toolbar, tab and layout updates below but still lets
				// the docking steps after it run.
				Utils.UseSellBuyForCS = (bool)OrderParam.GetValue(properties, "property.cellscin.useSellBuy", Utils.UseSellBuyForCS);
				Utils.HideQuickOE = (bool)OrderParam.GetValue(properties, "HideQuickOE", Utils.HideQuickOE);
				Utils.kbLogin = (string)OrderParam.GetValue(properties, "kbLogin", Utils.kbLogin);
				Utils.kbPassword = (string)OrderParam.GetValue(properties, "kbPassword", Utils.kbPassword);
				Utils.ScriptServerLogin = (string)OrderParam.GetValue(properties, "property.ScriptServerLogin", Utils.ScriptServerLogin);
				Utils.ScriptServerPassword = (string)OrderParam.GetValue(properties, "property.ScriptServerPassword", Utils.ScriptServerPassword);
				DBAPI.isSendedGeneralSettingsSnapshot = (bool)OrderParam.GetValue(properties, "IsSendedGeneralSettingsSnapshot", DBAPI.isSendedGeneralSettingsSnapshot);

				if (infoToolStrip != null)
				{
					// The info toolbar receives the whole settings list and reads its own entries
					// from it.
					infoToolStrip.callBack(properties);
				}
				// When controls are hidden by tab, the tab hider is refreshed and SettingsUpdated
				// is raised. Otherwise, on the pocket terminal build, the chat application's view
				// updaters are refreshed instead.
				if (isHideControlsByTab)
				{
					tabHider.UpdateSettings();
					if (this.SettingsUpdated != null)
					{
						this.SettingsUpdated();
					}
				}
				else if (Utils.IsBetaPocketTerminal && ChatApplication._instance != null)
				{
					if (ChatApplication._instance.viewUpdaterAlgotrading != null)
					{
						ChatApplication._instance.viewUpdaterAlgotrading.UpdateSettings();
					}
					if (ChatApplication._instance.viewUpdaterSymbolsTab != null)
					{
						ChatApplication._instance.viewUpdaterSymbolsTab.UpdateSettings();
					}
				}
				LayoutBindSettings.Instance.callBack(properties);
			}
			catch (Exception ee)
			{
				Utils.ShowExceptionMessage("Error NetTrder.callBack(main)" + ee.Message);
			}
			OrderParam settingType9 = OrderParam.Find(properties, "toolStrip.Parent.Dock");
			OrderParam settingType10 = OrderParam.Find(properties, "toolStrip.Parent.toolStripInHeaderNow");
			// The header ribbon is moved only when the saved dock names Right, Left or Bottom and
			// it is not already in that panel. Any other value leaves it where it is, but the
			// sorting update still runs whenever the key exists and the ribbon has a parent.
			if (settingType9 != null && headerRibbonControl != null && headerRibbonControl.Parent != null)
			{
				if (settingType9.Getvalue().ToString() == "Right" && toolStripContainer.RightToolStripPanel != null)
				{
					if (headerRibbonControl.Parent != toolStripContainer.RightToolStripPanel)
					{
						headerRibbonControl.Parent.Controls.Remove(headerRibbonControl);
						toolStripContainer.RightToolStripPanel.Controls.Add(headerRibbonControl);
					}
				}
				else if (settingType9.Getvalue().ToString() == "Left" && toolStripContainer.LeftToolStripPanel != null)
				{
					if (headerRibbonControl.Parent != toolStripContainer.LeftToolStripPanel)
					{
						headerRibbonControl.Parent.Controls.Remove(headerRibbonControl);
						toolStripContainer.LeftToolStripPanel.Controls.Add(headerRibbonControl);
					}
				}
				else if (settingType9.Getvalue().ToString() == "Bottom" && toolStripContainer.BottomToolStripPanel != null && headerRibbonControl.Parent != toolStripContainer.BottomToolStripPanel)
				{
					headerRibbonControl.Parent.Controls.Remove(headerRibbonControl);
					toolStripContainer.BottomToolStripPanel.Controls.Add(headerRibbonControl);
				}
				UpdateInterfaceControlsGcSorting();
			}
			OrderParam settingType11 = OrderParam.Find(properties, "infoToolStrip.Parent.Dock");
			if (settingType11 != null && infoToolStrip != null && infoToolStrip.Parent != null)
			{
				// The dock is stored as an int. The strip is moved only when its parent's dock
				// differs from the saved one, and then it goes to the top panel for Top and to the
				// bottom panel for every other value.
				DockStyle dockStyle = (DockStyle)(int)settingType11.Getvalue();
				OrderParam settingType12 = OrderParam.Find(properties, "infoToolStrip.InHeaderNow");
				if (infoToolStrip.Parent.Dock != dockStyle)
				{
					infoToolStrip.Parent.Controls.Remove(infoToolStrip);
					((dockStyle == DockStyle.Top) ? toolStripContainer.TopToolStripPanel : toolStripContainer.BottomToolStripPanel).Controls.Add(infoToolStrip);
					UpdateInterfaceControlsGcSorting();
				}
			}
			// The algo trader panel is hidden unless the saved entry says otherwise.
			AlgotraderVisible = (bool)OrderParam.GetValue(properties, "AlgoTraderVisible", false);
			// The restore button entries are captured only on the first call, while the list is
			// still null. Later calls keep that first set even if their settings differ.
			if (ChatApplication.RestoreButtons == null)
			{
				ChatApplication.RestoreButtons = new ArrayList();
				for (int i = 0; i < properties.Count; i++)
				{
					OrderParam settingType13 = properties[i] as OrderParam;
					// The match is a case-sensitive substring test on the key name, so any key
					// containing "algoTrader" is included.
					if (settingType13 != null && settingType13.GetKeyName().Contains("algoTrader"))
					{
						ChatApplication.RestoreButtons.Add(settingType13);
					}
				}
			}
			OrderParam settingType14 = OrderParam.Find(properties, "ColorDialog_UserColors");
			if (settingType14 != null && settingType14.Getvalue() is string)
			{
				try
				{
					// A malformed color string is ignored, and the dialog keeps whatever values it
					// already had.
					PanelNameAttribute.ColorDialog.UserData.SetValues((string)settingType14.Getvalue());
				}
				catch
				{
				}
			}
			settingType14 = OrderParam.Find(properties, "SelectedTimeZones");
			if (settingType14 != null && settingType14.Getvalue() is string)
			{
				try
				{
					// The selected time zones are replaced, not merged. For example, "A;;B" clears
					// the list and then adds A and B, because the empty entry is removed by the
					// split.
					AppContext.Instance.LocalData().SelectedTimeZonesIds.Clear();
					string[] array3 = ((string)settingType14.Getvalue()).Split(new char[1]
					{
						';'
					}, StringSplitOptions.RemoveEmptyEntries);
					string[] array4 = array3;
					foreach (string item in array4)
					{
						AppContext.Instance.LocalData().SelectedTimeZonesIds.Add(item);
					}
				}
				catch
				{
				}
			}
			IdeasPropManager.ReadSettings(properties);
			settingType14 = OrderParam.Find(properties, "instruments_defaults");
			if (settingType14 != null)
			{
				// The as operator passes null when the stored value is not a string.
				AppContext.Instance.LocalData().DefaultInstrumentsGroupValues.SetValues(settingType14.Getvalue() as string);
			}
			settingType14 = OrderParam.Find(properties, "rss_sources");
			if (settingType14 != null)
			{
				AppContext.Instance.LocalData().DefaultRSSSources.SetValues(settingType14.Getvalue() as string);
			}
			// RSS settings are not applied on the pocket terminal build.
			if (!Utils.IsBetaPocketTerminal)
			{
				RssNews.SetProperty(properties);
			}
			settingType14 = OrderParam.Find(properties, "update_time");
			if (settingType14 != null)
			{
				// These casts run outside any try block, so they depend on the stored values being
				// boxed ints.
				UpdateTimer.UpdateTimeDelay = (int)settingType14.Getvalue();
			}
			settingType14 = OrderParam.Find(properties, "PingTimeOut");
			if (settingType14 != null)
			{
				PaketSender.WaitResponsePingTimeOut = (int)settingType14.Getvalue();
			}
			settingType14 = OrderParam.Find(properties, "PingPeriod");
			if (settingType14 != null)
			{
				PaketSender.PingPeriod = (int)settingType14.Getvalue();
			}
			settingType14 = OrderParam.Find(properties, "ShowLanguageSelectorOnLoginScreenProgramIni");
			if (settingType14 != null)
			{
				Utils.ShowLanguageSelectorOnLoginScreenProgramIni = (bool)settingType14.Getvalue();
			}
			Utils.hideTradingIdeasPopup = (bool)OrderParam.GetValue(properties, "hideTradingIdeasPopup", Utils.hideTradingIdeasPopup);
			settingType14 = OrderParam.Find(properties, "AppInstallId");
			if (settingType14 != null)
			{
				DBAPI.SetAppInstallId((string)settingType14.Getvalue());
			}
			if (!Utils.IsBetaPocketTerminal)
			{
				settingType14 = OrderParam.Find(properties, "OnBoardingIsShown");
				if (settingType14 != null)
				{
					// Onboarding is given a list holding only its own entry, not the full settings
					// list.
					OnBoardingWindow.Properties = new ArrayList { settingType14 };
				}
			}
			PriceBarsAnotherPeriodsOwnerIndicator.callBack(properties);
			// Repaints the form once all restored settings and layout moves have been applied.
			Refresh();
		}
	}
}
