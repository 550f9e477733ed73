/*
 * Applies a loaded list of settings, each a DynProperty looked up by key, to the running trading
 * terminal. It covers static flags and defaults on Utils and other settings holders, per-user
 * parameters, the main window's position and size, and the docking of its tool strips. callBack is
 * the single entry point: it applies the color scheme first, then reads groups of keys, and
 * forwards the same list to other callBack handlers along the way. Most groups sit in their own
 * try block, so one bad value skips only that group. Most reads pass the field's current value as
 * the fallback, so the list may hold any subset of keys. The tool strip docking and the steps
 * after it run after the main try block whether or not it failed, and the form is repainted last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.element.OnBoarding;
using com.TalnoNor.Trading.util;

using LorbeVik.Cache.Instruments;

using ZstdNet;

namespace NetTrader
{
	[ControlName("NewNetTrader")]
	public partial class MainForm : MainFormBase, Localization.ISettingsReceiver
	{
		/// <summary>
		/// Settings receiver entry point. Because it is async void, callers cannot await it or
		/// catch its exceptions. Code after the await on a lock-trading change runs only once that
		/// server call completes. The steps run in order because later ones read state that earlier
		/// ones set, such as the window size check that reads the LastX and LastY values stored by
		/// the position check.
		/// </summary>
		public override async void callBack(ArrayList properties)
		{
			DynProperty toolStipParentDock;
			DynProperty infoToolStripParentDock;
			try
			{
				bool scipWindowState = false;
				// Runs first and inside only the outer try, so an exception here jumps straight to
				// the outer catch and skips every setting up to the tool strip docking.
				this.ApplyColorScheme(properties);
				try
				{
					try
					{
						// Failures of this call are swallowed so the settings below are still
						// read.
						AppContext3.GetParameters().instrMon(1);
					}
					catch
					{
					}
					try
					{
						// The logging settings share their own try block; a cast failure in any of
						// them skips the rest of this group but not the warnings below.
						DynProperty dynPropSendDelay = DynProperty.FindProperty(properties, "property.errorSendingDelay");
						bool flag = dynPropSendDelay != null;
						if (flag)
						{
							// The value must be a boxed int; any other type throws and ends this
							// logging group.
							Globals.errorSendingDelay = (int)dynPropSendDelay.Value;
						}
						DynProperty dynPropLoggingMode = DynProperty.FindProperty(properties, "LoggingMode");
						bool flag2 = dynPropLoggingMode != null;
						if (flag2)
						{
							Utils.IsLoggingMode = (bool)dynPropLoggingMode.Value;
						}
						DynProperty dynPropLogFilterList = DynProperty.FindProperty(properties, "LogMessageFilter");
						bool flag3 = dynPropLogFilterList != null;
						if (flag3)
						{
							string logFilterList = (string)dynPropLogFilterList.Value;
							bool flag4 = !string.IsNullOrEmpty(logFilterList);
							if (flag4)
							{
								// Message filter ids are comma separated and parsed as short;
								// blanks and unparseable items are dropped, so "3, 7,x,,12" adds
								// 3, 7 and 12. Items are appended, and the collection is not
								// cleared in this method.
								string[] array = logFilterList.Split(new char[]
								{
									','
								}, StringSplitOptions.RemoveEmptyEntries);
								foreach (string filterData in array)
								{
									bool flag5 = short.TryParse(filterData.Trim(), out short filterInt);
									if (flag5)
									{
										Utils.iFilterMessages.Add(filterInt);
									}
								}
							}
						}
					}
					catch
					{
					}
					// The stored key holds the inverse of WARN_IF_WRONG_ORDER_PARAMS, so the
					// fallback is negated before the read and the result is negated after it. When
					// the fallback comes back, true becomes false and then true again, leaving the
					// field as it was.
					object val = DynProperty.GetValue(properties, "general.WarnIfWrongOrderParam", (object)!Utils.WARN_IF_WRONG_ORDER_PARAMS);
					Utils.WARN_IF_WRONG_ORDER_PARAMS = !(bool)val;
					DynProperty dynPropWarnIfTodayVolumeExeed = DynProperty.FindProperty(properties, "general.WarnIfTodayVolumeExeed");
					bool flag6 = dynPropWarnIfTodayVolumeExeed != null;
					if (flag6)
					{
						// Each warning setting is a BoolNumeric carrying an enabled switch and a
						// threshold value, copied to a matching FLAG and VALUE pair; a missing key
						// leaves both untouched.
						Utils.WARN_IF_TODAY_VOLUME_EXEED_VALUE = ((Localization.BoolNumeric)dynPropWarnIfTodayVolumeExeed.Value).value;
						Utils.WARN_IF_TODAY_VOLUME_EXEED_FLAG = ((Localization.BoolNumeric)dynPropWarnIfTodayVolumeExeed.Value).enabled;
					}
					DynProperty dynPropWarnIfQtyExceed = DynProperty.FindProperty(properties, "general.WarnIfOrderQtyExceed");
					bool flag7 = dynPropWarnIfQtyExceed != null;
					if (flag7)
					{
						Utils.WARN_IF_QTY_EXCEED_VALUE = ((Localization.BoolNumeric)dynPropWarnIfQtyExceed.Value).value;
						Utils.WARN_IF_QTY_EXCEED_FLAG = ((Localization.BoolNumeric)dynPropWarnIfQtyExceed.Value).enabled;
					}
					DynProperty dynPropWarnIfSumQtyExceed = DynProperty.FindProperty(properties, "general.WarnIfOrderCapitalExceed");
					bool flag8 = dynPropWarnIfSumQtyExceed != null;
					if (flag8)
					{
						Utils.WARN_IF_SUM_QTY_EXCEED_VALUE = ((Localization.BoolNumeric)dynPropWarnIfSumQtyExceed.Value).value;
						Utils.WARN_IF_SUM_QTY_EXCEED_FLAG = ((Localization.BoolNumeric)dynPropWarnIfSumQtyExceed.Value).enabled;
					}
					DynProperty dynPropWarnIfTodayGrossLess = DynProperty.FindProperty(properties, "general.WarnIfTodayGrossLess");
					bool flag9 = dynPropWarnIfTodayGrossLess != null;
					if (flag9)
					{
						Utils.WARN_IF_TODAY_GROSS_LESS_FLAG = ((Localization.BoolNumeric)dynPropWarnIfTodayGrossLess.Value).enabled;
						Utils.WARN_IF_TODAY_GROSS_LESS_VALUE = ((Localization.BoolNumeric)dynPropWarnIfTodayGrossLess.Value).value;
					}
					DynProperty dynPropWarnIfAvailableFundsLess = DynProperty.FindProperty(properties, "general.WarnIfAvailibleFundsLess");
					bool flag10 = dynPropWarnIfAvailableFundsLess != null;
					if (flag10)
					{
						Utils.WARN_IF_AVAILABLE_FUNDS_LESS_FLAG = ((Localization.BoolNumeric)dynPropWarnIfAvailableFundsLess.Value).enabled;
						Utils.WARN_IF_AVAILABLE_FUNDS_LESS_VALUE = ((Localization.BoolNumeric)dynPropWarnIfAvailableFundsLess.Value).value;
					}
					DynProperty dynPropWarnIfManualPriceDifferFromMarketPrice = DynProperty.FindProperty(properties, "property.general.WarnIfManualPriceDifferFromMarketPrice");
					bool flag11 = dynPropWarnIfManualPriceDifferFromMarketPrice != null;
					if (flag11)
					{
						Utils.WARN_IF_MANUAL_PRICE_DIFFERS_FROM_MARKET_PRICE_FLAG = ((Localization.BoolNumeric)dynPropWarnIfManualPriceDifferFromMarketPrice.Value).enabled;
						// This threshold is used as a percentage and widened to double.
						Utils.WARN_IF_MANUAL_PRICE_DIFFERS_FROM_MARKET_PRICE_VALUE_PERCENT = (double)((Localization.BoolNumeric)dynPropWarnIfManualPriceDifferFromMarketPrice.Value).value;
					}
					// Configuration.ConfigLoader gets the whole list mid-way, after the warning
					// thresholds and before the general flags below.
					Configuration.ConfigLoader.callBack(properties);
					Utils.OVERNIGHT_MARGIN_NOTIFICATION = (bool)DynProperty.GetValue(properties, "general.OvernightMarginNotificationMessage", (object)Utils.OVERNIGHT_MARGIN_NOTIFICATION);
					Utils.SHOW_PLACED_FROM_BROKER_ORDER = (bool)DynProperty.GetValue(properties, "general.ShowInstrumentHalt", (object)Utils.SHOW_PLACED_FROM_BROKER_ORDER);
					Utils.SHOW_ORDER_CONFIRMS = (bool)DynProperty.GetValue(properties, "property.general.showConfirms", (object)Utils.SHOW_ORDER_CONFIRMS);
					AppContext3.GetParameters().SetForexLots((bool)DynProperty.GetValue(properties, "property.general.showLotsFX", (object)AppContext3.GetParameters().GetForexLots()));
					DynProperty dynProdefaultSymbol = DynProperty.FindProperty(properties, "property.general.defaultSymbol");
					// The type test means a value of any other type keeps the current default
					// instrument instead of throwing on the cast.
					bool flag13 = dynProdefaultSymbol != null && dynProdefaultSymbol.Value is InstrumentDescription;
					if (flag13)
					{
						InstrumentDescription.DefaultInstrumentDescription = (InstrumentDescription)dynProdefaultSymbol.Value;
					}
					Utils.DISK_SPACE_LIMIT = (string)DynProperty.GetValue(properties, "property.general.DiskSpaceLimit", (object)Utils.DISK_SPACE_LIMIT);
					AppContext3.setMessageLogLevel(Localization.ApplicationInfo.getSelectedSeverity());
					Utils.enableSLTPOffsetMode((bool)DynProperty.GetValue(properties, "property.sltpOffsetMode", (object)Utils.getSLTPOffsetMode()));
					DynProperty dynPropOffsetMode = DynProperty.FindProperty(properties, "property.OffsetMode");
					// When the OffsetMode key is absent, the fractional-ticks key can only switch
					// the mode to Ticks; false or missing leaves OFFSET_MODE as it was. When the
					// key is present, Convert.ToInt32 accepts any numeric boxed type before the
					// enum cast.
					bool flag14 = dynPropOffsetMode == null;
					if (flag14)
					{
						DynProperty dynProUseFTForex = DynProperty.FindProperty(properties, "general.UseFractinalTicksForForex");
						bool flag15 = dynProUseFTForex != null && (bool)dynProUseFTForex.Value;
						if (flag15)
						{
							Utils.OFFSET_MODE = OffsetModeView.Ticks;
						}
					}
					else
					{
						Utils.OFFSET_MODE = (OffsetModeView)Convert.ToInt32((object)DynProperty.GetValue(properties, "property.OffsetMode", (object)Utils.OFFSET_MODE));
					}
					Utils.DEFAULT_SLTP_VALUE = (int)DynProperty.GetValue(properties, "property.defaultValueSLTP", (object)Utils.DEFAULT_SLTP_VALUE);
					Utils.IS_DEFAULT_SLTP_VALUE = (bool)DynProperty.GetValue(properties, "property.isDefaultValueSLTP", (object)Utils.IS_DEFAULT_SLTP_VALUE);
					AppContext3.GetParameters().SetTimeZone((string)DynProperty.GetValue(properties, "CurrentTimeZone", (object)AppContext3.GetParameters().GetTimeZone()));
					AppSettings2.ScriptConsoleSettings.ScriptConsoleIni = (string)DynProperty.GetValue(properties, "ScriptConsoleVersion.lastPath");
					DynProperty favSymbols = DynProperty.FindProperty(properties, "property.general.favoriteSymbols");
					// Favorites are kept as they are when the key is missing or its value is null;
					// otherwise the text form is parsed, with symbols and instruments going
					// through different parsers.
					AppContext3.GetParameters().SetFavoriteSymbols((favSymbols?.Value != null) ? Calendar.NumberFormat.ParseFavorites(favSymbols.Value.ToString()) : AppContext3.GetParameters().GetFavoriteSymbols());
					favSymbols = DynProperty.FindProperty(properties, "property.general.favoriteInstruments");
					AppContext3.GetParameters().SetFavoriteInstruments((favSymbols?.Value != null) ? FavoritesList.Deserialize(favSymbols.Value.ToString()) : AppContext3.GetParameters().GetFavoriteInstruments());
					AppContext3.GetParameters().SetFavoriteUsers((string)DynProperty.GetValue(properties, "property.general.favoriteUsers", (object)AppContext3.GetParameters().GetFavoriteUsers()));
					AppContext3.GetParameters().SetFavoriteScripts((string)DynProperty.GetValue(properties, "property.general.favoriteScripts", (object)AppContext3.GetParameters().GetFavoriteScripts()));
					Utils.OERiskManagementDefaultValues = (string)DynProperty.GetValue(properties, "OERiskDefaultValues", (object)Utils.OERiskManagementDefaultValues);
					// The XML is stored into Utils first and only then parsed, so the parser sees
					// either the value just loaded or the prior one.
					OrderEntry2.OERiskManagementDefaultValuesSingleton.InitFromXML(Utils.OERiskManagementDefaultValues);
					Utils.USE_STOPLIMIT_INSTEAD_STOP = (bool)DynProperty.GetValue(properties, "property.useStopLimitInsteadStop", (object)Utils.USE_STOPLIMIT_INSTEAD_STOP);
					Utils.STOPLIMIT_OFFSET = (int)DynProperty.GetValue(properties, "property.stopLimitOffset", (object)Utils.STOPLIMIT_OFFSET);
					// The date part of the current instrument time is the earliest allowed GTD
					// date for all three TIF defaults below.
					DateTime tif_gtdDate = Utils.GetInstrumentDateTime().Date;
					// A value that is not a TifSetting becomes null through the as cast and leaves
					// these TIF defaults unchanged.
					Localization.TifSetting tif = DynProperty.GetValue(properties, "TIF") as Localization.TifSetting;
					bool flag16 = tif != null;
					if (flag16)
					{
						Utils.TIF_DEFAULT = tif.tif;
						// A saved GTD date earlier than the instrument date is raised to that
						// date, so a date that has already passed becomes the instrument date
						// while a later one is kept.
						Utils.TIF_GTD_DATE_DEFAULT = ((tif.gtdDate < tif_gtdDate) ? tif_gtdDate : tif.gtdDate);
					}
					tif = (DynProperty.GetValue(properties, "property.TIF_Limit_And_Stop_Limit") as Localization.TifSetting);
					bool flag17 = tif != null;
					if (flag17)
					{
						Utils.TIF_Limit_And_Stop_Limit_DEFAULT = tif.tif;
						Utils.TIF_Limit_And_Stop_Limit_GTD_DATE_DEFAULT = ((tif.gtdDate < tif_gtdDate) ? tif_gtdDate : tif.gtdDate);
					}
					tif = (DynProperty.GetValue(properties, "property.TIF_Stop") as Localization.TifSetting);
					bool flag18 = tif != null;
					if (flag18)
					{
						Utils.TIF_Stop_DEFAULT = tif.tif;
						Utils.TIF_Stop_GTD_DATE_DEFAULT = ((tif.gtdDate < tif_gtdDate) ? tif_gtdDate : tif.gtdDate);
					}
					// Without a saved product type, the fallback is margin when IsShowMarginTo is
					// set and cash otherwise.
					Utils.DefaultProductType = (ProductType)DynProperty.GetValue(properties, "property.DefaultProductType", (object)(Utils.IsShowMarginTo ? ProductType.margin : ProductType.cash));
					Utils.bindChanged((bool)DynProperty.GetValue(properties, "property.layout.bindOE", (object)Utils.getBindOE()));
					Utils.SHOW_SYMBOL_SELECTOR_IN_DETAILS = (bool)DynProperty.GetValue(properties, "property.layout.useBindDetails", (object)Utils.SHOW_SYMBOL_SELECTOR_IN_DETAILS);
					Utils.IS_BIND_ENABLED = (bool)DynProperty.GetValue(properties, "property.layout.linking", (object)Utils.IS_BIND_ENABLED);
					Utils.SPECIFIC_WORKSPACE_NAME = (string)DynProperty.GetValue(properties, "property.layout.specificWorkspace", (object)Utils.SPECIFIC_WORKSPACE_NAME);
					Utils.setConfirmedOrderCreate((bool)DynProperty.GetValue(properties, "property.oe.confirmOrderCreate", (object)Utils.isConfirmedOrderCreate()));
					Utils.is_Confirmed_Order_Cancel = (bool)DynProperty.GetValue(properties, "property.oe.confirmOrderCancel", (object)Utils.is_Confirmed_Order_Cancel);
					Utils.is_Confirmed_Order_Change = (bool)DynProperty.GetValue(properties, "property.oe.confirmOrderChange", (object)Utils.is_Confirmed_Order_Change);
					Utils.IS_CONFIRMED_POSITION_CLOSE = (bool)DynProperty.GetValue(properties, "property.oe.confirmClosePosition", (object)Utils.IS_CONFIRMED_POSITION_CLOSE);
					Utils.IS_CONFIRMED_POSITION_REVERSE = (bool)DynProperty.GetValue(properties, "property.oe.confirmReversePosition", (object)Utils.IS_CONFIRMED_POSITION_REVERSE);
					Utils.ALERTS_CONFIRM_WINDOW = (bool)DynProperty.GetValue(properties, "screen.Alerts.Confirmation.Property", (object)Utils.ALERTS_CONFIRM_WINDOW);
					Utils.IDEAS_CONFIRM_ORDER_DELETE = (bool)DynProperty.GetValue(properties, "oeIdeas.confirmOrderDelete", (object)Utils.IDEAS_CONFIRM_ORDER_DELETE);
					Utils.IDEAS_CONFIRM_ORDER_PLACEMENT = (bool)DynProperty.GetValue(properties, "oeIdeas.confirmOrderPlacement", (object)Utils.IDEAS_CONFIRM_ORDER_PLACEMENT);
					DealTicketSettings.IsAddTicketToActiveWorkspace = (bool)DynProperty.GetValue(properties, "property.dealTickets.openOnWorkspace", (object)DealTicketSettings.IsAddTicketToActiveWorkspace);
					Utils.PreferedRoutingAccount = (string)DynProperty.GetValue(properties, "routing.account", (object)Utils.PreferedRoutingAccount);
					Utils.OrderTypesRoutingParameters = (string)DynProperty.GetValue(properties, "property.routing.orderType", (object)Utils.OrderTypesRoutingParameters);
					Utils.ExpirationRoutingParameters = (string)DynProperty.GetValue(properties, "routing.expiration", (object)Utils.ExpirationRoutingParameters);
					Utils.PlacementRoutingParameters = (string)DynProperty.GetValue(properties, "routing.placement", (object)Utils.PlacementRoutingParameters);
					Utils.ClosingRoutingParameters = (string)DynProperty.GetValue(properties, "routing.closing", (object)Utils.ClosingRoutingParameters);
					Utils.WARN_IF_RUNNING_STARTEGY = (bool)DynProperty.GetValue(properties, "property.tsl.warnRunningStrategy", (object)Utils.WARN_IF_RUNNING_STARTEGY);
					Utils.isShowAllMarginInOE = (bool)DynProperty.GetValue(properties, "property.oe.showFullMarginInOE", (object)Utils.isShowAllMarginInOE);
					Utils.IsMatrixOneClickTrading = (bool)DynProperty.GetValue(properties, "property.matrixOneClickTrading", (object)Utils.IsMatrixOneClickTrading);
					Utils.IsCenterByTrade = (bool)DynProperty.GetValue(properties, "property.matrixScrollToCenterByTrade", (object)Utils.IsCenterByTrade);
					WorkspaceSettings.Current.callBack(properties);
					// This is equivalent to "not demo mode, or Deserialize_UserTablesTypeColumns
					// returns false"; because of short-circuiting, that method is called only in
					// demo mode.
					bool flag19 = !IsDemoMode || (IsDemoMode && !Utils.Deserialize_UserTablesTypeColumns());
					DynProperty dynProLanguage = DynProperty.FindProperty(properties, "Language");
					// The language is applied only when the gate above passes and the saved name
					// differs from the current one, so reloading the same language does nothing
					// here.
					bool flag32 = flag19 && dynProLanguage != null && dynProLanguage.Value != null && Localization.Localizer.GetCurrentLanguage() != dynProLanguage.Value.ToString();
					if (flag32)
					{
						this.ApplyLanguage2(dynProLanguage.Value.ToString());
					}
					DynProperty dynProToolbar = DynProperty.FindProperty(properties, "ribbon.enviroment.showToolbar");
					bool flag20 = dynProToolbar != null && dynProToolbar.Value is bool;
					if (flag20)
					{
						this.ToolbarVisible = false;
					}
					DynProperty dynProInfoToolbar = DynProperty.FindProperty(properties, "ribbon.enviroment.showInfoToolbar");
					// Only a bool value is acted on; a value of any other type leaves the admin
					// panel visibility as it is.
					bool flag21 = dynProInfoToolbar != null && dynProInfoToolbar.Value is bool;
					if (flag21)
					{
						this.AdminPanelVisible = (bool)dynProInfoToolbar.Value;
					}
					Utils.setSerial((string)DynProperty.GetValue(properties, "property.general.serial", (object)Utils.getSerial()));
					// Compares the saved lock flag with the live one and contacts the deal server
					// only when they differ. An unchanged key, or a missing one that falls back to
					// the live flag, sends nothing.
					bool flag22 = (bool)DynProperty.GetValue(properties, "general.lockTrading", (object)Utils.getLockOrderEntryFlag()) != Utils.getLockOrderEntryFlag();
					if (flag22)
					{
						await AccountLookup.ActionDispatcher.Instance.deal_server_async("ENVIROMENT_LOCKTRADING", "0");
					}
					string skinName = (string)DynProperty.GetValue(properties, "style");
					DynProperty dynProAccountLinkingEnabled = DynProperty.FindProperty(properties, "AccountLinkingEnabled");
					// Account linking can only be switched on here; false or a missing key leaves
					// AccountDetailsPanel.AccountLinkingEnabled unchanged.
					bool flag23 = dynProAccountLinkingEnabled != null && (bool)dynProAccountLinkingEnabled.Value;
					if (flag23)
					{
						Panels.AccountDetailsPanel.AccountLinkingEnabled = true;
					}
				}
				catch (Exception ex)
				{
					// Any exception in the block above is logged and skips that block's remaining
					// keys, but the window, multi-symbol and later steps still run.
					Utils.LOG(ex);
				}
				try
				{
					bool flag2 = !scipWindowState;
					if (flag2)
					{
						// A saved Minimized state is mapped to Normal, and only Maximized has an
						// effect here, by setting IsMaximized.
						FormWindowState st = (FormWindowState)DynProperty.GetValue(properties, "property.windowState", base.WindowState);
						bool flag3 = st == FormWindowState.Minimized;
						if (flag3)
						{
							st = FormWindowState.Normal;
						}
						bool flag4 = st == FormWindowState.Maximized;
						if (flag4)
						{
							IsMaximized = true;
						}
					}
				}
				catch
				{
				}
				try
				{
					// Despite their names, neww and newh hold the saved left and top, and neww2
					// and newh2 hold the width and height; each falls back to the form's current
					// value.
					int neww = (int)DynProperty.GetValue(properties, "x", base.Left);
					int newh = (int)DynProperty.GetValue(properties, "y", base.Top);
					int neww2 = (int)DynProperty.GetValue(properties, "w", base.Width);
					int newh2 = (int)DynProperty.GetValue(properties, "h", base.Height);
					int xmin = 0;
					int ymin = 0;
					int xmax = 0;
					int ymax = 0;
					// Builds the bounding box of all screens. Because the minima start at 0, the
					// box always contains the origin, so with monitors spanning 0 to 1920 and 1920
					// to 3840 the box is 0 to 3840 wide.
					foreach (Screen screen in Screen.AllScreens)
					{
						bool flag5 = xmin > screen.Bounds.X;
						if (flag5)
						{
							xmin = screen.Bounds.X;
						}
						bool flag6 = ymin > screen.Bounds.Y;
						if (flag6)
						{
							ymin = screen.Bounds.Y;
						}
						bool flag7 = xmax < screen.Bounds.X + screen.Bounds.Width;
						if (flag7)
						{
							xmax = screen.Bounds.X + screen.Bounds.Width;
						}
						bool flag8 = ymax < screen.Bounds.Y + screen.Bounds.Height;
						if (flag8)
						{
							ymax = screen.Bounds.Y + screen.Bounds.Height;
						}
					}
					// The saved top-left corner must lie strictly inside that box. In the example
					// a left of 2000 is restored, while 4000, or exactly 0, fails the test and the
					// form is centered instead.
					bool flag9 = neww > xmin && neww < xmax && newh > ymin && newh < ymax;
					if (flag9)
					{
						this.Location = new Point(neww, newh);
						LastX = neww;
						LastY = newh;
					}
					else
					{
						base.StartPosition = FormStartPosition.CenterScreen;
					}
					// The size test uses LastX and LastY, which hold the restored position only
					// when it was accepted above. The saved size is applied only if the right and
					// bottom edges stay inside the box.
					bool flag10 = LastX + neww2 < xmax && LastY + newh2 < ymax;
					if (flag10)
					{
						base.Width = neww2;
						base.Height = newh2;
						LastWidth = neww2;
						LastHeight = newh2;
					}
				}
				catch (Exception)
				{
					// Any exception while reading or applying the bounds, such as a value that is
					// not an int, falls back to a maximized window.
					base.WindowState = FormWindowState.Maximized;
				}
				try
				{
					Utils.SAVE_LOAD_OFFLINE_FLAG = (bool)DynProperty.GetValue(properties, "property.saveloadOffline", (object)Utils.SAVE_LOAD_OFFLINE_FLAG);
					AppContext3.Services.GetAccountParameters().SetAccountGroups((string)DynProperty.GetValue(properties, "property.general.accountgroups", (object)AppContext3.Services.GetAccountParameters().getAccountGroups()));
				}
				catch (Exception)
				{
				}
				try
				{
					// Multi-symbol settings are applied only when the value is a List of
					// MultiSymbolItem. If the user's data cache has finished starting, they are
					// loaded and the holder is rebuilt; otherwise they are stored through
					// setLastSavedGC.
					object grr = DynProperty.GetValue(properties, "property.general.multiSymbols", (object)AppContext3.Services.GetMultiHolder().getDefaultSymbol());
					List<Calendar.MultiSymbolItem> vip = null;
					bool flag11 = grr is List<Calendar.MultiSymbolItem>;
					if (flag11)
					{
						vip = (List<Calendar.MultiSymbolItem>)grr;
					}
					bool flag12 = vip != null;
					if (flag12)
					{
						bool flag13 = AppContext2.AppContext.CurrentUser().Services.DCache != null && AppContext2.AppContext.CurrentUser().Services.DCache.IsStartDone();
						if (flag13)
						{
							AppContext3.Services.GetMultiHolder().loadSettings(vip);
							AppContext2.AppContext.CurrentUser().Services.GetMultiHolder().setup_multiHolder();
						}
						else
						{
							AppContext3.Services.GetMultiHolder().setLastSavedGC(vip);
						}
					}
				}
				catch
				{
				}
				try
				{
					// The menu item and alert handlers each get their own try, so a failure in one
					// does not stop the other.
					AppContext3.Services.MenuItemsCallBack(properties);
				}
				catch
				{
				}
				try
				{
					AppContext3.Services.AlertsCallBack(properties);
				}
				catch
				{
				}
				// Unlike the neighbouring handlers, this user services callback has no try of its
				// own, so a failure here goes to the outer catch and skips everything up to the
				// tool strip docking.
				AppContext2.AppContext.CurrentUser().Services.callback(properties);
				// Rebuilt from scratch on each call from every property whose Type equals 29, with
				// a null value stored as an empty string. The foreach casts each element to
				// DynProperty, so an element of another type throws into the outer catch.
				Utils.idealProperties.Clear();
				foreach (DynProperty prop in properties)
				{
					bool flag14 = prop.Type == 29;
					if (flag14)
					{
						Utils.idealProperties.Add(new Localization.NameValuePair(prop.Name, prop.Value?.ToString() ?? ""));
					}
				}
				try
				{
					Utils.IsAbbreviateVolumes = (bool)DynProperty.GetValue(properties, "property.isAbbreviateVolumes", (object)Utils.IsAbbreviateVolumes);
					AppSettings.ToolTipHelper.IsShowToolTips = (bool)DynProperty.GetValue(properties, "property.isShowToolTips", (object)AppSettings.ToolTipHelper.IsShowToolTips);
					Utils.IsRoundedAvgPrice = (bool)DynProperty.GetValue(properties, "property.IsRoundedAvgPrice", (object)Utils.IsRoundedAvgPrice);
					Utils.IsShowCommission = (bool)DynProperty.GetValue(properties, "property.showCommissionsOE", (object)Utils.IsShowCommission);
					Utils.IsLevel2 = (bool)DynProperty.GetValue(properties, "property.showLevel2OE", (object)Utils.IsLevel2);
					CoreTypes.ChartSettings.RANGE_HEIGHT = (int)DynProperty.GetValue(properties, "property.chartProp.rangeHeight", (object)CoreTypes.ChartSettings.RANGE_HEIGHT);
					DynProperty dynProModalExternalTabOpacity = DynProperty.FindProperty(properties, "property.backgroundSymbolsOpacity");
					bool flag15 = dynProModalExternalTabOpacity != null;
					if (flag15)
					{
						// The opacity is stored as a percentage and kept as a fraction, so 80
						// becomes 0.8f.
						Utils.MODAL_EXTERNAL_TAB_OPACITY = Convert.ToInt32(dynProModalExternalTabOpacity.Value) / 100f;
					}
					DynProperty dynProChartMouseWheelAction = DynProperty.FindProperty(properties, "chartMouseWheelAction");
					bool flag16 = dynProChartMouseWheelAction != null;
					if (flag16)
					{
						// The action is stored as an integer and converted to the MouseWheelAction
						// enum.
						Utils.chartMouseWheelAction = (Localization.MouseWheelAction)Convert.ToInt32(dynProChartMouseWheelAction.Value);
					}
					StateManagement.ApplicationState.SetAutoacceptAutogeneratedIdeas((bool)DynProperty.GetValue(properties, "property.AutogenerateIdeasMode", (object)StateManagement.ApplicationState.GetAutoacceptAutogeneratedIdeas()));
					StateManagement.ApplicationState.SetOverrideTradingAmount((bool)DynProperty.GetValue(properties, "property.SetTradingAmountForIdeaFromOrderDetails", (object)StateManagement.ApplicationState.GetOverrideTradingAmount()));
				}
				catch
				{
				}
				try
				{
					Utils.DEFAULT_ROWS_IN_MARKET_DEPTH = (int)DynProperty.GetValue(properties, "property.defRowsInMarketDepth", (object)Utils.DEFAULT_ROWS_IN_MARKET_DEPTH);
					Utils.SynhronizeCursor = (bool)DynProperty.GetValue(properties, "property.synhronizeCursor", (object)Utils.SynhronizeCursor);
					Utils.ChartPeriodDefaultValuesXml = (string)DynProperty.GetValue(properties, "property.chartPeriodDefaultValues", (object)Utils.ChartPeriodDefaultValuesXml);
					// The chart period XML is parsed right after it is loaded, in the same way as
					// the risk-management XML earlier.
					Localization.ChartPeriodSettings.InitializeFromXML(Utils.ChartPeriodDefaultValuesXml);
				}
				catch (Exception)
				{
				}
				// These reads have no try of their own; a cast failure goes to the outer catch and
				// skips the InfoToolStrip, skin and builder steps.
				Utils.isBID_ASKContent = (bool)DynProperty.GetValue(properties, "property.cellscin.useSellBuy", (object)Utils.isBID_ASKContent);
				Utils.HIDE_QUICK_OE = (bool)DynProperty.GetValue(properties, "HideQuickOE", (object)Utils.HIDE_QUICK_OE);
				Utils.KB_LOGIN = (string)DynProperty.GetValue(properties, "kbLogin", (object)Utils.KB_LOGIN);
				Utils.KB_PASSWORD = (string)DynProperty.GetValue(properties, "kbPassword", (object)Utils.KB_PASSWORD);
				Utils.NAPI_LOGIN = (string)DynProperty.GetValue(properties, "property.ScriptServerLogin", (object)Utils.NAPI_LOGIN);
				Utils.NAPI_PASSWORD = (string)DynProperty.GetValue(properties, "property.ScriptServerPassword", (object)Utils.NAPI_PASSWORD);
				if (InfoToolStrip != null)
				{
					InfoToolStrip.callBack(properties);
				}
				// After a user-applied skin, the skin settings are reloaded and SettingsUpdated
				// subscribers are notified. Otherwise, once the app has started, both ribbon
				// updaters refresh from the settings instead.
				if (SkinApllyedByUser)
				{
					MainWindowHost.LoadSkinSettings();
					SettingsUpdated?.Invoke();
				}
				else
				{
					if (Utils.IsStart && RssManagement.AppState.MainTerminal != null)
					{
						RssManagement.AppState.MainTerminal.ribbonUpdate?.UpdateSettings();
						RssManagement.AppState.MainTerminal.ribbon2Update?.UpdateSettings();
					}
				}
				// BuilderController is last inside the outer try, so it is skipped whenever any
				// earlier step without its own try throws.
				Builder.BuilderController.Instance.callBack(properties);
			}
			catch (Exception H_ex)
			{
				// Only the message is logged; execution continues with the tool strip docking
				// below.
				Utils.LOG("Error NetTrder.callBack(main)" + H_ex.Message, new object[0]);
			}
			// Tool strip docking and everything after it run outside the outer try, after the
			// settings above, whether those succeeded or not.
			toolStipParentDock = DynProperty.FindProperty(properties, "toolStrip.Parent.Dock");
			DynProperty dynProToolStripInHeaderNow = DynProperty.FindProperty(properties, "toolStrip.Parent.toolStripInHeaderNow");
			bool flag17 = toolStipParentDock != null && ToolStrip2 != null && ToolStrip2.Parent != null;
			if (flag17)
			{
				string dockName = toolStipParentDock.Value.ToString();
				// Only Right, Left and Bottom move ToolStrip2, and only when it is not already in
				// that panel; any other value, such as Top, leaves it in place. LayoutChildBounds
				// runs whenever the key exists and the strip has a parent, even if nothing moved.
				bool flag18 = dockName == "Right" && MainForm.RightToolStripPanel != null;
				if (flag18)
				{
					bool flag19 = ToolStrip2.Parent != MainForm.RightToolStripPanel;
					if (flag19)
					{
						ToolStrip2.Parent.Controls.Remove(ToolStrip2);
						MainForm.RightToolStripPanel.Controls.Add(ToolStrip2);
					}
				}
				else
				{
					bool flag20 = dockName == "Left" && MainForm.LeftToolStripPanel != null;
					if (flag20)
					{
						bool flag21 = ToolStrip2.Parent != MainForm.LeftToolStripPanel;
						if (flag21)
						{
							ToolStrip2.Parent.Controls.Remove(ToolStrip2);
							MainForm.LeftToolStripPanel.Controls.Add(ToolStrip2);
						}
					}
					else
					{
						bool flag22 = dockName == "Bottom" && MainForm.BottomToolStripPanel != null && ToolStrip2.Parent != MainForm.BottomToolStripPanel;
						if (flag22)
						{
							ToolStrip2.Parent.Controls.Remove(ToolStrip2);
							MainForm.BottomToolStripPanel.Controls.Add(ToolStrip2);
						}
					}
				}
				LayoutChildBounds();
			}
			infoToolStripParentDock = DynProperty.FindProperty(properties, "infoToolStrip.Parent.Dock");
			bool flag23 = infoToolStripParentDock != null && InfoToolStrip != null && InfoToolStrip.Parent != null;
			if (flag23)
			{
				// The saved value is a DockStyle stored as an int. Top selects the top panel and
				// every other style the bottom panel, and the strip moves only when its parent's
				// Dock differs.
				DockStyle dock = (DockStyle)((int)infoToolStripParentDock.Value);
				DynProperty infoToolStripInHeaderNow = DynProperty.FindProperty(properties, "infoToolStrip.InHeaderNow");
				bool flag24 = InfoToolStrip.Parent.Dock != dock;
				if (flag24)
				{
					InfoToolStrip.Parent.Controls.Remove(InfoToolStrip);
					ToolStripPanel tool = (dock == DockStyle.Top) ? MainForm.TopToolStripPanel : MainForm.BottomToolStripPanel;
					tool.Controls.Add(InfoToolStrip);
					LayoutChildBounds();
				}
			}
			this.showAlgoTrader = (bool)DynProperty.GetValue(properties, "AlgoTraderVisible", false);
			// algoListeners is filled only on the first call, while it is still null; later calls
			// leave the collected list unchanged. Matching is a case-sensitive substring test on
			// the name, and the as cast skips elements that are not DynProperty.
			bool flag28 = RssManagement.AppState.algoListeners == null;
			if (flag28)
			{
				RssManagement.AppState.algoListeners = new ArrayList();
				for (int i = 0; i < properties.Count; i++)
				{
					DynProperty dynAlgoListener = properties[i] as DynProperty;
					bool flag29 = dynAlgoListener != null && dynAlgoListener.Name.Contains("algoTrader");
					if (flag29)
					{
						RssManagement.AppState.algoListeners.Add(dynAlgoListener);
					}
				}
			}
			DynProperty dynPropForColorDialog = DynProperty.FindProperty(properties, "ColorDialog_UserColors");
			// The custom colors are applied only for a string value, and errors from the color
			// manager are swallowed.
			bool flag30 = dynPropForColorDialog != null && dynPropForColorDialog.Value is string;
			if (flag30)
			{
				try
				{
					AppSettings.ColorSchemeManager.GetInstance().setCustomColor(dynPropForColorDialog.Value.ToString());
				}
				catch
				{
				}
			}
			// The same variable is reused for each key that follows. The selected time zones are
			// cleared and then refilled from a semicolon-separated list with empty items dropped,
			// so "A;B;" yields two entries.
			dynPropForColorDialog = DynProperty.FindProperty(properties, "SelectedTimeZones");
			bool flag31 = dynPropForColorDialog != null && dynPropForColorDialog.Value is string;
			if (flag31)
			{
				try
				{
					AppContext2.AppContext.CurrentUser().GetParameters().selectedTimeZones.Clear();
					string[] tzList = ((string)dynPropForColorDialog.Value).Split(new char[]
					{
						';'
					}, StringSplitOptions.RemoveEmptyEntries);
					foreach (string tz2 in tzList)
					{
						AppContext2.AppContext.CurrentUser().GetParameters().selectedTimeZones.Add(tz2);
					}
				}
				catch
				{
				}
			}
			OrderEntry.MenuBuilder.callBack(properties);
			dynPropForColorDialog = DynProperty.FindProperty(properties, "instruments_defaults");
			if (dynPropForColorDialog != null)
			{
				// The as cast passes null to setColumns when the value is not a string.
				AppContext2.AppContext.CurrentUser().GetParameters().getHolderSymbols().setColumns(dynPropForColorDialog.Value as string);
			}
			dynPropForColorDialog = DynProperty.FindProperty(properties, "rss_sources");
			if (dynPropForColorDialog != null)
			{
				AppContext2.AppContext.CurrentUser().GetParameters().getHolderNews().setColumns(dynPropForColorDialog.Value as string);
			}
			dynPropForColorDialog = DynProperty.FindProperty(properties, "update_time");
			if (dynPropForColorDialog != null)
			{
				// These direct casts require the value to be a boxed int.
				RssManagement.RssUpdater.update_time = (int)dynPropForColorDialog.Value;
			}
			dynPropForColorDialog = DynProperty.FindProperty(properties, "PingTimeOut");
			if (dynPropForColorDialog != null)
			{
				Dispatch.PingSettings.PingTimeOut = (int)dynPropForColorDialog.Value;
			}
			dynPropForColorDialog = DynProperty.FindProperty(properties, "PingPeriod");
			if (dynPropForColorDialog != null)
			{
				Dispatch.PingSettings.PingPeriod = (int)dynPropForColorDialog.Value;
			}
			dynPropForColorDialog = DynProperty.FindProperty(properties, "ShowLanguageSelectorOnLoginScreenProgramIni");
			bool flag33 = dynPropForColorDialog != null;
			if (flag33)
			{
				Utils.ShowLanguageSelectorOnLoginScreenProgramIni = new bool?((bool)dynPropForColorDialog.Value);
			}
			Utils.HideTradingIdeasPopup = (bool)DynProperty.GetValue(properties, "hideTradingIdeasPopup", (object)Utils.HideTradingIdeasPopup);
			bool flag34 = !Utils.IsStart;
			// Onboarding state is passed on only while Utils.IsStart is false, as a one-element
			// list holding the found property.
			if (flag34)
			{
				dynPropForColorDialog = DynProperty.FindProperty(properties, "OnBoardingIsShown");
				bool flag35 = dynPropForColorDialog != null;
				if (flag35)
				{
					OnBoardingWindow.Properties = new ArrayList
					{
						dynPropForColorDialog
					};
				}
			}
			dynPropForColorDialog = DynProperty.FindProperty(properties, "MaxBarsInHistoryRequest");
			bool flag36 = dynPropForColorDialog != null;
			if (flag36)
			{
				object valueObj = dynPropForColorDialog.Value;
				// Unlike the direct casts above, a value that is not an int is ignored here rather
				// than thrown on.
				bool flag37 = valueObj is int;
				if (flag37)
				{
					int value = (int)valueObj;
					CoreTypes.ChartUpdate.MAX_BARS_IN_HISTORY_REQUEST = value;
				}
			}
			// LayoutManager gets the list after every other setting, just before the form is
			// repainted.
			OrderEntry.LayoutManager.callBack(properties);
			this.Refresh();
		}
	}
}
