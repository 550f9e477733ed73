/*
 * Provides a base WinForms panel for entering orders. It keeps no order fields of its own and
 * forwards them to a Calendar.IOrderProcessor that the full constructor creates with this panel as
 * its view. The processor's duration and stage callbacks, and a trading-rules update callback,
 * drive the virtual hooks BlockControls, ProcessStage and UpdateInterface. Static helpers fill
 * order-type combos, show an expiry-date picker for good-till-date durations and check rules
 * across accounts. GetControlsParamsTable turns the current instrument, account and order type
 * into a table of per-control settings that derived panels apply in ApplyControlsParamsTable.
 * Members that call orderProcessor need the full constructor, and the InChanging flag silences the
 * symbol, account and route change events.
 */
namespace Panels
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Threading;
	using System.Windows.Forms;
	using LorbeVik.Cache.Instruments;
	using com.TalnoNor.Trading.cache;
	using com.TalnoNor.Trading.message;
	using com.TalnoNor.Trading.util;
	using com.TalnoNor.Trading.controls.AdvancedStyle;
	#region formType
	/// <summary>
	/// Most virtual members are empty or return null here, so a derived panel overrides only the
	/// hooks it uses.
	/// </summary>
	[ControlName("OrderEntryBase")]
	public class OrderEntryBase : System.Windows.Forms.UserControl, IThemeable, ILocalizable, Calendar.IOrderEntryView, IContentControl
	{
		/// <summary>
		/// Order-type and duration ids that are compared with combo item values and with the
		/// processor's state, so they must match the ids that OrderTerms and OrderFormatter use.
		/// </summary>
		private const int LimitOrderType = 10031;
		private const int TrailingStopOrderType = 10034;
		private const int PositionsCloseOrderType = 10070;
		private const int GoodTillDateDuration = 11003;
		private const int GoodTillDateTimeDuration = 11005;

		/// <summary>
		/// Set only by the full constructor and stays null when the parameterless constructor is
		/// used.
		/// </summary>
		private string guid;
		protected DataCache multiDataCache;
		protected AppContext2.SessionSettings sessionSettings;
		protected Calendar.IOrderProcessor orderProcessor;
		/// <summary>
		/// Backing field for CloseAfterFirstTrading. When it is true, a successful TrySubmit raises
		/// CloseRequested.
		/// </summary>
		private bool studatAfterFirstTrading;
		/// <summary>
		/// While true, the symbol, account and route Raise methods publish nothing, so a derived
		/// panel can set several values without echoing events. HeightChanged is not affected.
		/// </summary>
		protected bool InChanging;
		/// <summary>
		/// Written by GetControlsParamsTable. It is true when the quote's bid spread is zero,
		/// missing or NaN.
		/// </summary>
		protected bool isBidSpreadFilters;
		/// <summary>
		/// Created by both constructors, so Properties never returns null.
		/// </summary>
		private ArrayList properties;

		/// <summary>
		/// Wires the processor's duration-changed callback to BlockControls, its stage callback to
		/// ProcessStage and trading-rule updates to RefreshInterface. Dispose removes all three, so
		/// any handler added here needs a matching removal there.
		/// </summary>
		public OrderEntryBase(DataCache multiDataCache, AppContext2.SessionSettings sessionSettings)
		{
			properties = new System.Collections.ArrayList();
			guid = Theming.GuidProvider.NewGuid();
			this.multiDataCache = multiDataCache;
			this.sessionSettings = sessionSettings;
			orderProcessor = new Calendar.IOrderProcessor(multiDataCache, new OrderConfirmation(), this);
			orderProcessor.AddDurationChangedHandler(BlockControls);
			orderProcessor.AddEnterStageHandler(ProcessStage);
			AppContext2.AppContext.CurrentUser().GetSessionSettings().GetTradingRules().AddUpdateInterfaceHandler(new Localization.ActionCallback(RefreshInterface));
			DoubleBuffered = true;
		}
		/// <summary>
		/// Leaves orderProcessor, multiDataCache, sessionSettings and guid null. Only members that
		/// do not touch the processor are usable after this constructor.
		/// </summary>
		public OrderEntryBase()
		{
			properties = new System.Collections.ArrayList();
		}

		/// <summary>
		/// Runs when trading rules change and rebuilds every control with a full update and an
		/// empty rules table.
		/// </summary>
		private void RefreshInterface()
		{
			UpdateInterface(InterfaceUpdateKind.Full, new Hashtable());
		}

		/// <summary>
		/// Pass-through to the processor; the panel holds no copy, so reads always reflect the
		/// processor's current value.
		/// </summary>
		public virtual int Operation
		{
			get { return orderProcessor.GetOperation();}
			set { orderProcessor.SetOperation(value);}
		}
		/// <summary>
		/// срок действия ордера по TimeInForce
		/// </summary>
		public virtual int Duration
		{
			get { return orderProcessor.GetDurationType(); }
			set { orderProcessor.SetDurationType(value); }
		}
		public virtual string ConfirmMessage
		{
			get
			{
				return orderProcessor.GetConfirmMessage();
			}
			set
			{
				orderProcessor.SetConfirmMessage(value);
			}
		}
		/// <summary>
		/// дата истечения заявки
		/// </summary>
		public virtual System.DateTime ExpireTime
		{
			get
			{
				return orderProcessor.GetExpireTime();
			}
			set
			{
				orderProcessor.SetExpireTime(value);
			}
		}
		public string SelectedRoute
		{
			get
			{
				return orderProcessor.GetSelectedRoute();
			}
			set
			{
				orderProcessor.SetSelectedRoute(value);
			}
		}

		/// <summary>
		/// Opens a date picker only when the selected time-in-force item is good-till-date or
		/// good-till-date-time. It writes the chosen date into expireTime and appends it to the
		/// item text. An item value may be a string time-in-force code or an int duration id, and
		/// each form has its own branch. Other items change nothing except a combo refresh.
		/// </summary>
		public static void PickExpireTime(AdvancedComboBox tifsCombo, ref DateTime expireTime, Form ParentForm, DateTime? maxDate = null)
		{
			if (tifsCombo != null && tifsCombo.SelectedItem != null)
			{
				Utils.ComboItem oi = tifsCombo.SelectedItem as Utils.ComboItem;
				if (oi != null)
				{
					if (oi.value is string)
					{
						// DurationTypeIds and DurationTifs are parallel arrays: the index of a
						// duration id in the first gives its string code in the second. For
						// example, ids {A, 11003} with codes {x, y} give index 1, so only an item
						// whose value is y opens the date-only picker.
						System.Collections.Generic.List<int> orderInstrumentDurationTypes = new System.Collections.Generic.List<int>(Localization.OrderTerms.DurationTypeIds);
						int indexGTDFull = orderInstrumentDurationTypes.IndexOf(GoodTillDateDuration);
						// The length check covers parallel arrays of unequal length, where the
						// id's index has no matching code.
						if (indexGTDFull != -1 && indexGTDFull < Localization.OrderTerms.DurationTifs.Length && Localization.OrderTerms.DurationTifs[indexGTDFull] == (string)oi.value)
						{
							// This branch and the date-time branch differ only in the final
							// argument, which matches the short-date or full date-time text each
							// writes.
							var date = Dialogs.ExpireTimeDialog.PickDate(expireTime, true, ParentForm, tifsCombo.Parent.PointToScreen(tifsCombo.Location), null, false);
							expireTime = date;
							oi.Text = Localization.Localizer.GetString((string) oi.value) + " " + date.ToShortDateString();
						}
						int indexGTWFull = orderInstrumentDurationTypes.IndexOf(GoodTillDateTimeDuration);
						if (indexGTWFull != -1 && indexGTWFull < Localization.OrderTerms.DurationTifs.Length && Localization.OrderTerms.DurationTifs[indexGTWFull] == (string)oi.value)
						{
							var date = Dialogs.ExpireTimeDialog.PickDate( expireTime, true, ParentForm, tifsCombo.Parent.PointToScreen(tifsCombo.Location),null, true);
							expireTime = date;
							oi.Text = Localization.Localizer.GetString((string)oi.value) + " " + date.ToString();
						}
					}
					else if ((int)oi.value == GoodTillDateDuration)
					{
						// The picker is skipped when maxDate is not later than today's server
						// date, so expireTime and the label stay as they were. For example, a
						// future whose last trade date is today gets no dialog.
						var dateNow = Utils.GetServerTime().Date;
						if (maxDate == null || maxDate.Value > dateNow )
                        {
							// maxDate is passed to the picker as its upper limit, and null means
							// no limit.
							var newDate = Dialogs.ExpireTimeDialog.PickDate(expireTime, true, ParentForm, tifsCombo.Parent.PointToScreen(tifsCombo.Location), maxDate, false);
							expireTime = newDate;

							var orderInstrumentDurationTypes = new System.Collections.Generic.List<int>(Localization.OrderTerms.DurationTypeIds);
							var indexDurFull = orderInstrumentDurationTypes.IndexOf(GoodTillDateDuration);
							// The label takes the localized code from DurationTifs rather than the
							// item's own value, because here the value is an int id.
							if (indexDurFull != -1 && indexDurFull < Localization.OrderTerms.DurationTifs.Length)
							{
								oi.Text = Localization.Localizer.GetString(Localization.OrderTerms.DurationTifs[indexDurFull]) + " " + newDate.ToShortDateString();
							}
						}
					}
					else if ((int)oi.value == GoodTillDateTimeDuration)
					{
						// Unlike the good-till-date branch, there is no server-date check here,
						// but maxDate is still passed as the limit.
						var dt = Dialogs.ExpireTimeDialog.PickDate(expireTime, true, ParentForm, tifsCombo.Parent.PointToScreen(tifsCombo.Location), maxDate, true);
						expireTime = dt;
						var orderInstrumentDurationTypes = new System.Collections.Generic.List<int>(Localization.OrderTerms.DurationTypeIds);
						var indexDurFull = orderInstrumentDurationTypes.IndexOf(GoodTillDateTimeDuration);
						if (indexDurFull != -1 && indexDurFull < Localization.OrderTerms.DurationTifs.Length)
						{
							oi.Text = Localization.Localizer.GetString(Localization.OrderTerms.DurationTifs[indexDurFull]) + " " + dt.ToString();
						}
					}
					// Repaints the combo so the changed item text appears at once.
					tifsCombo.Refresh();
				}                            
		 }
		}

		/// <summary>
		/// Works out the latest allowed expiry date, then calls the picker overload. The
		/// processor's instrument comes first: a future gives its last trade date, and a warrant or
		/// corporate bond gives its maturity date when one is set. Only when neither applies is the
		/// instr argument used, and only if it is a future.
		/// </summary>
		public static void PickExpireTime(AdvancedComboBox tifsCombo, Form ParentForm, Calendar.IOrderProcessor orderProcessor, Instrument2 instr, ref DateTime expireTime)
		{
			DateTime? maxDate = null;
			if (orderProcessor != null && orderProcessor.GetInstrument() != null && orderProcessor.GetInstrument().isFutureSymbol())
				maxDate = orderProcessor.GetInstrument().LastTradeDate;
			else
			{
				if (orderProcessor != null && orderProcessor.GetInstrument() != null && (orderProcessor.GetInstrument().InstrType == InstrumentTypeEnum.Warrant ||
												orderProcessor.GetInstrument().InstrType == InstrumentTypeEnum.CorporateBond)
					&& orderProcessor.GetInstrument().MaturityDate != default(DateTime))
				{
					maxDate = orderProcessor.GetInstrument().MaturityDate;
				}
				else if (instr != null && instr.isFutureSymbol())
					maxDate = instr.LastTradeDate;
			}

				// A MinValue date counts as unset. Mapping it to null removes the limit, so the
				// date check does not block the good-till-date picker.
				if (maxDate == DateTime.MinValue)
					maxDate = null;
			PickExpireTime(tifsCombo, ref expireTime, ParentForm, maxDate);
		}

		/// <summary>
		/// Returns null here; derived panels return their selected instrument.
		/// </summary>
		public virtual Instrument2 GetInstrument()
		{
			return null;
		}
		public virtual Account GetAccount()
		{
			return null;
		}

		/// <summary>
		/// Reads the user's account names from the panel's cache.
		/// </summary>
		public List<string> GetAccountNames()
		{
			return Orders2.AccountQueries.GetUserAccounts(multiDataCache, null);
		}

		public virtual void UpdateLots(bool showLots) { }
		public virtual void Reinitilize() { }
		public virtual void Populate() { }
		public virtual void SetSymbol(Instrument2 symbol) { }
		public virtual void SetAccount(string account) { }

		/// <summary>
		/// Resolves an account name and records any master account or account list in the
		/// processor. A master with sub-accounts returns its first group member that is
		/// close-positions-only and not blocked. A comma-separated list returns its first named
		/// account. Any other name is looked up directly. Any exception gives null.
		/// </summary>
		public Account FindAccount(string accName)
		{
			try
			{
				// Clears the master recorded by an earlier call, so only the current lookup can
				// leave one set.
				orderProcessor.SetLastSessionPosMasterAccount("");

				string[] currentAccountSubAccounts = null;
				if (accName is null)
					currentAccountSubAccounts = null;
				else if (multiDataCache != null)
					currentAccountSubAccounts =
						multiDataCache.GetUserService().GetSubAccountsForMaster(accName);
				// Once a name has sub-accounts, this path always returns, possibly null when no
				// member qualifies, and the plain-name lookup is never tried.
				if (currentAccountSubAccounts != null && currentAccountSubAccounts.Length>0)
				{
					Account accountWithMaxPosition = null;
					Calendar.AccountGroup mp = multiDataCache.GetUserService().GetAccountGroup(accName);
                    if (mp != null)
                    {
						foreach (Calendar.AccountGroupMember item in mp.GetMembers())
						{
							if (item.GetAccount() != null && item.IsClosingPositionsOnly && !item.IsBlocked && accountWithMaxPosition == null)
							{
								accountWithMaxPosition = item.GetAccount();
								break;
							}
						}
						// The group is recorded as the master even when no member qualified.
						orderProcessor.SetLastSessionPosMasterAccount(mp.ToString());
					}
					return accountWithMaxPosition;
				}

				// For example, "A1,A2" records "A1,A2" as the master and returns the account named
				// "A1".
				if (accName != null && accName.Contains(","))
				{
					orderProcessor.SetLastSessionPosMasterAccount(accName);
					var list = accName.Split(',');
					return list.Length > 0 ? DataCache.GetAccounts().FindByName(list[0]) : null;

				}
				else
					return accName != null && multiDataCache !=null ? DataCache.GetAccounts().FindByName(accName) : null;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Rebuilds the combo with int order-type ids and returns the ids that are allowed. A
		/// portfolio gets only limit orders. Any other instrument needs a route, and each candidate
		/// must pass the route, the instrument and the forbidden list. Exceptions are logged and
		/// give an empty list.
		/// </summary>
		public static List<int> PopulateOrderTypes(List<Account> accounts, Instrument2 selectedInstrument, AdvancedComboBox orderTypeButtonList, List<int> fobiddenOrderTypes)
		{
			try
			{
				List<int> orderTypes = new List<int>();
				// The default order type is the fallback selection, replaced by the current combo
				// item when there is one.
				int selectedOrderType = Calendar.OrderFormatter.ToOrderTypeId(Utils.DefaultOrderType);
				if (orderTypeButtonList != null && orderTypeButtonList.SelectedItem != null)
				{
					// The current selection is read before the items are cleared, so it can be
					// restored after the rebuild.
					selectedOrderType = (int)((Utils.ComboItem)orderTypeButtonList.SelectedItem).value;
				}
				if (orderTypeButtonList != null)
				{
					orderTypeButtonList.Items.Clear();
				}
				DataCache userCache = AppContext2.AppContext.CurrentUser().DataCache;
				Route route = selectedInstrument == null ? null : ((IDataCacheHolder)selectedInstrument).DataCache.GetRoutes().FindRoute(selectedInstrument.RouteName);
				// Without a route, a non-portfolio instrument returns an empty list and leaves the
				// combo cleared with nothing selected.
				if (route == null && !(selectedInstrument is Calendar.IPortfolio))
				{
					return orderTypes;
				}
				if (selectedInstrument is Calendar.IPortfolio)
				{
					if (orderTypeButtonList != null)
					{
						orderTypeButtonList.Items.Add(new Utils.ComboItem(Calendar.OrderFormatter.GetOrderTypeText(LimitOrderType, null), LimitOrderType));
					}
					orderTypes.Add(LimitOrderType);
				}
				else
				{
					List<Utils.ComboItem> items = new List<Utils.ComboItem>();
					// The order of this array sets the order of the combo items.
					foreach (int orderType in new int[] { 10031, 10030, 10073, 10033, 10060, 10034 })
					{
						if (route.IsAllowableOrderType(orderType) && selectedInstrument.IsAllowOrderType(orderType))
						{
							if (fobiddenOrderTypes == null || !fobiddenOrderTypes.Contains(orderType))
							{
								// A trailing stop is checked only against the first account's
								// FUNCTION_TRAILING_STOP rule, and it passes when the list is
								// empty.
								if (orderType != TrailingStopOrderType || accounts.Count <= 0 || accounts[0].FDataCache.GetRulesManager().IsAllowed("FUNCTION_TRAILING_STOP", accounts[0]))
								{
									items.Add(new Utils.ComboItem(Calendar.OrderFormatter.GetOrderTypeText(orderType, null), orderType));
									orderTypes.Add(orderType);
								}
							}
						}
					}
					// Id 10076 is added only when both 10030 and 10073 passed every check above.
					if (orderTypes.Contains(10030) && orderTypes.Contains(10073))
					{
						if (fobiddenOrderTypes == null || !fobiddenOrderTypes.Contains(10076))
						{
							orderTypes.Add(10076);
							items.Add(new Utils.ComboItem(Calendar.OrderFormatter.GetOrderTypeText(10076, null), 10076));
						}
					}
					if (orderTypeButtonList != null)
					{
						for (int i = 0; i < items.Count; i++)
						{
							orderTypeButtonList.Items.Add(items[i]);
						}
					}
				}
				// The position-close type goes into the combo only; it is not added to the
				// returned list.
				if (!(selectedInstrument is Calendar.IPortfolio) && userCache.HasRule("FUNCTION_POSITIONSADMIN"))
				{
					if (fobiddenOrderTypes == null || !fobiddenOrderTypes.Contains(PositionsCloseOrderType))
					{
						if (orderTypeButtonList != null)
						{
							orderTypeButtonList.Items.Add(new Utils.ComboItem(Calendar.OrderFormatter.GetOrderTypeText(PositionsCloseOrderType, null), PositionsCloseOrderType));
						}
					}
				}
				// Restores the earlier id if it is still present, otherwise selects the first
				// item.
				if (orderTypeButtonList != null && !Ui2.ComboHelper.TrySelect(orderTypeButtonList, selectedOrderType) && orderTypeButtonList.Items.Count > 0)
				{
					orderTypeButtonList.SelectedIndex = 0;
				}
				return orderTypes;
			}
			catch (Exception exc)
			{
				Utils.LogError(exc);
				return new List<int>();
			}
		}

		/// <summary>
		/// Returns an empty list for no accounts. Otherwise it reads the current item as an
		/// OrderType2 and uses the first account with MAM mode off, session check on and
		/// OCO-from-chart off.
		/// </summary>
		public static List<int> PopulateOrderTypesForAccounts(List<Account> accounts, Instrument2 selectedInstrument, AdvancedComboBox orderTypeButtonList, List<int> forbiddenOrderTypes)
		{
			if (accounts == null || accounts.Count == 0)
			{
				return new List<int>();
			}
			OrderType2 lastSelectedOrderType = null;
			if (orderTypeButtonList != null && orderTypeButtonList.SelectedItem != null)
			{
				lastSelectedOrderType = (OrderType2)((Utils.ComboItem)orderTypeButtonList.SelectedItem).value;
			}
			return PopulateOrderTypes(accounts[0], selectedInstrument, orderTypeButtonList, forbiddenOrderTypes, lastSelectedOrderType, false, true, false);
		}

		/// <summary>
		/// Rebuilds the combo with OrderType2 items from the user's cache. Each type's IsAllowed is
		/// asked with these parameters and each id is checked against the forbidden list. Selection
		/// prefers lastSelectedOrderType, then the type named Utils.DefaultOrderType, then the
		/// first item. When the cache has no order types, the combo is left untouched and the list
		/// is empty.
		/// </summary>
		public static List<int> PopulateOrderTypes(Account SelectedAccount, Instrument2 selectedInstrument, AdvancedComboBox orderTypeButtonList, List<int> forbiddenOrderTypes, OrderType2 lastSelectedOrderType, bool mamMode = false, bool checkSession = true, bool ocoFromChart = false)
		{
			List<int> orderTypes = new List<int>();
			if (AppContext2.AppContext.CurrentUser().DataCache.OrderTypes == null)
			{
				return orderTypes;
			}
			orderTypeButtonList.Items.Clear();
			Dictionary<string, OrderType2> allOrderTypes = AppContext2.AppContext.CurrentUser().DataCache.OrderTypes.GetAll();
			OrderType2 defaultOrderType = null;
			foreach (KeyValuePair<string, OrderType2> pair in allOrderTypes)
			{
				// A fresh parameter object per type, so IsAllowed cannot carry state from one type
				// to the next.
				Calendar.AdvancedOrderParams orderParams = new Calendar.AdvancedOrderParams
				{
					Instrument = selectedInstrument,
					Account = SelectedAccount,
					MamMode = mamMode,
					CheckSession = checkSession,
					OcoFromChart = ocoFromChart
				};
				if (pair.Value.IsAllowed(orderParams))
				{
					if (forbiddenOrderTypes == null || !forbiddenOrderTypes.Contains(pair.Value.GetId()))
					{
						orderTypeButtonList.Items.Add(new Utils.ComboItem(Localization.Localizer.GetString(pair.Key), pair.Value));
						orderTypes.Add(pair.Value.GetId());
						// If several allowed types had the default name, the last one would win.
						if (pair.Value.GetName() == Utils.DefaultOrderType)
						{
							defaultOrderType = pair.Value;
						}
					}
				}
			}
			if (!Ui2.ComboHelper.TrySelect(orderTypeButtonList, lastSelectedOrderType) && !Ui2.ComboHelper.TrySelect(orderTypeButtonList, defaultOrderType) && orderTypeButtonList.Items.Count > 0)
			{
				orderTypeButtonList.SelectedIndex = 0;
			}
			return orderTypes;
		}

		public virtual void SetParams(Hashtable orderParams) { }
		public virtual void SetLimitPrice(double limitPrice) { }
		public virtual void Localize() { }

		public Account GetSelectedAccount()
		{
			return orderProcessor.GetSelectedAccount();
		}

		/// <summary>
		/// Submits asynchronously with no one-click object and ignores the result.
		/// </summary>
		public virtual void SubmitOrder()
		{
			TrySubmit(null, true);
		}

		public bool TrySubmit(object oneClickTrading)
		{
			return TrySubmit(oneClickTrading, true);
		}

		/// <summary>
		/// The parent form is passed to the processor's Submit. A close request follows only a
		/// successful submit when CloseAfterFirstTrading is set.
		/// </summary>
		public bool TrySubmit(object oneClickTrading, bool @async)
		{
			bool submitted = orderProcessor.Submit(oneClickTrading, @async, FindParentForm());
			if (submitted && studatAfterFirstTrading)
			{
				RaiseCloseRequested();
			}
			return submitted;
		}

		/// <summary>
		/// Walks up the parents to the nearest Form. Returns null when the top-level parent is not
		/// a Form or the panel has no parent.
		/// </summary>
		private Form FindParentForm()
		{
			Control current = this;
			while (current.Parent != null)
			{
				current = current.Parent;
				if (current is Form)
					break;
			}
			return current as Form;
		}

		/// <summary>
		/// Checks the rule against the accounts the processor currently holds.
		/// </summary>
		public bool IsRuleAllowed(string rule)
		{
			return IsRuleAllowed(rule, orderProcessor.GetAccountInfos(), multiDataCache);
		}

		/// <summary>
		/// A conversion failure is logged and the empty list is kept, which falls back to the
		/// user-level check.
		/// </summary>
		public static bool IsRuleAllowed(string rule, List<Calendar.AccountInfo> listAccInfo, DataCache multiDataCache)
		{
			List<Account> accounts = new List<Account>();
			try
			{
				accounts = Orders2.AccountQueries.ToAccounts(listAccInfo, multiDataCache);
			}
			catch (Exception exc)
			{
				Utils.LogError(exc);
			}
			return IsRuleAllowed(rule, accounts, multiDataCache);
		}

		/// <summary>
		/// With no accounts, the rule is checked for the current user with no account. Otherwise
		/// each non-null account is checked by its own cache's rules manager and the results are
		/// ANDed. For example, if one of two accounts denies the rule, the result is false. A list
		/// holding only nulls gives true.
		/// </summary>
		public static bool IsRuleAllowed(string rule, List<Account> accounts, DataCache multiDataCache)
		{
			bool allowed = true;
			if (accounts.Count == 0)
			{
				allowed = AppContext2.AppContext.CurrentUser().DataCache.IsAllowed(rule, (Account)null);
			}
			else
			{
				for (int i = 0; i < accounts.Count; i++)
				{
					Account account = accounts[i];
					if (account != null)
					{
						allowed &= account.DataCache.GetRulesManager().IsAllowed(rule, account);
					}
				}
			}
			return allowed;
		}

		/// <summary>
		/// Always false here; the setter discards its value.
		/// </summary>
		public virtual bool MamMode
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		public virtual bool CloseAfterFirstTrading
		{
			get 
			{
				return studatAfterFirstTrading;
			}
			set 
			{
				studatAfterFirstTrading = value;
			}
		}

		/// <summary>
		/// Raised by RaiseCloseRequested, for example after a successful submit when
		/// CloseAfterFirstTrading is set.
		/// </summary>
		public event ThreadStart CloseRequested;

		public void RaiseCloseRequested()
		{
			CloseRequested?.Invoke();
		}

		/// <summary>
		/// Hooked to the processor's duration changes by the full constructor.
		/// </summary>
		public virtual void BlockControls(bool block) { }
		
		/// <summary>
		/// Receives the stage text from the processor's stage callback.
		/// </summary>
		public virtual void ProcessStage(string text) { }
		protected void ConfigureNumeric(System.Windows.Forms.NumericUpDown numeric)
		{
		}
		/// <summary>
		/// Up and Down step the AdvancedNumeric sender. Once an instrument is set, Handled and
		/// SuppressKeyPress are set whatever key was pressed. With no instrument, keys go through
		/// untouched. Exceptions are logged with their message only.
		/// </summary>
		public void HandleNumericKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			try
			{
				if (orderProcessor.GetInstrument() == null)
					return;

				if (e.KeyCode == System.Windows.Forms.Keys.Up)
					((AdvancedNumeric)sender).UpButton();
				else if (e.KeyCode == System.Windows.Forms.Keys.Down)
					((AdvancedNumeric)sender).DownButton();

				e.Handled = true;
				e.SuppressKeyPress = true;
			}
			catch (Exception exc)
			{
				Utils.LogError("Key press error:" + exc.Message);
			}
		}

		/// <summary>
		/// Width -1 and height 120.
		/// </summary>
		public virtual Size GetDefaultHeight()
		{
			return new Size(-1, 120);
		}

		public event Action<InstrumentDescription> SymbolChanged;  
		/// <summary>
		/// Publishes the processor's instrument description, or null when there is no instrument.
		/// </summary>
		public void RaiseSymbolChanged()
		{
			if (SymbolChanged != null && !InChanging)
				SymbolChanged(orderProcessor.GetInstrument()?.InstrumentDescription);
		}

		public void RaiseSymbolChanged(InstrumentDescription newSymbol)
		{
			if (SymbolChanged != null && !InChanging)
				SymbolChanged(newSymbol);
		}

		public event Action<string> AccountChanged;   
		/// <summary>
		/// Publishes the processor's current account name.
		/// </summary>
		public void RaiseAccountChanged()
		{
			if (AccountChanged != null && !InChanging)
				AccountChanged(orderProcessor.GetAccount());
		}

		public void RaiseAccountChanged(string newAccount)
		{
			if (AccountChanged != null && !InChanging)
				AccountChanged(newAccount);
		}

		public event Action<string> RouteChanged;  
		public void RaiseRouteChanged()
		{
			// Publishes the processor's current route name.
			if (RouteChanged != null && !InChanging)
				RouteChanged(orderProcessor.GetRoute());
		}

		public void RaiseRouteChanged(string newRoute)
		{
			if (RouteChanged != null && !InChanging)
				RouteChanged(newRoute);
		}

		public event Action<System.Drawing.Size> HeightChanged;

		/// <summary>
		/// Not gated by InChanging, unlike the symbol, account and route events.
		/// </summary>
		public void RaiseHeightChanged(Size s)
		{
			if (HeightChanged != null)
				HeightChanged(s);
		}

		/// <summary>
		/// Passes a child's mouse-move to this panel's OnMouseMove unchanged, so the coordinates
		/// stay relative to the child.
		/// </summary>
		void AddMouseMove(object sender, MouseEventArgs args)
		{
			OnMouseMove(args);
		}


		/// <summary>
		/// Hooks direct AdvancedLabel children, plus each GroupBox or Panel child and the
		/// AdvancedLabels directly inside it. Deeper controls are not hooked, and each call
		/// subscribes again, so call it once per set of controls.
		/// </summary>
		protected void HookMouseForwarding()
		{
			foreach (Control c in Controls)
			{
				if (c is AdvancedLabel)
				{
					c.MouseMove += AddMouseMove;
				}

				if (c is System.Windows.Forms.GroupBox || c is System.Windows.Forms.Panel)
				{
					c.MouseMove += AddMouseMove;
					foreach (Control c1 in c.Controls)
					{
						if (c1 is AdvancedLabel)
							c1.MouseMove += AddMouseMove;
					}
				}
			}
		}

		/// <summary>
		/// Builds the settings table keyed by the control names that ApplyControlsParamsTable
		/// reads. All fourteen base entries are always present with default settings. Visibility is
		/// filled only for OrderType &gt; 0, button text only when both instrument and account name
		/// are given, and numeric limits and defaults only when an instrument is given. Offset-tick
		/// entries exist only when the instrument has a rule set.
		/// </summary>
		public virtual Dictionary<string, ControlParam> GetControlsParamsTable(string Account, Instrument2 Instrument, int OrderType, int TIF, ProductType productType, Hashtable rulesSet)
		{
			Dictionary<string, ControlParam> controlsParam = new Dictionary<string, ControlParam>();
			controlsParam.Add("SymbolsCombo", new ControlParam());
			controlsParam.Add("AccountsCombo", new ControlParam());
			controlsParam.Add("RoutesCombo", new ControlParam());
			controlsParam.Add("Quantity", new ControlParam());
			controlsParam.Add("TiffCombo", new ControlParam());
			controlsParam.Add("TrailOffset", new ControlParam());
			controlsParam.Add("Price", new ControlParam());
			controlsParam.Add("StopPrice", new ControlParam());
			controlsParam.Add("BuyButton", new ControlParam());
			controlsParam.Add("SellButton", new ControlParam());
			controlsParam.Add("RangeCombo", new ControlParam());
			controlsParam.Add("havePosition", new ControlParam());
			controlsParam.Add("DisclosedQty", new ControlParam());
			controlsParam.Add("ProductType", new ControlParam());

			if (OrderType > 0)
			{
				controlsParam["SymbolsCombo"].visibility = true;
				controlsParam["AccountsCombo"].visibility = true;
				controlsParam["RoutesCombo"].visibility = true;
				controlsParam["Quantity"].visibility = true;
				controlsParam["TiffCombo"].visibility = true;
				// The range combo is shown only for limit orders.
				controlsParam["RangeCombo"].visibility = OrderType == LimitOrderType;
				controlsParam["TrailOffset"].visibility =  Localization.OrderTerms.HasTrailingOffset(OrderType);
				// Because && binds tighter than ||, Price shows when the type has a limit price,
				// or when the processor's current type is a trailing stop and OrderType has a
				// trailing offset.
				controlsParam["Price"].visibility = Localization.OrderTerms.HasLimitPrice(OrderType) || orderProcessor.GetOrderType() == TrailingStopOrderType && Localization.OrderTerms.HasTrailingOffset(OrderType);
				controlsParam["StopPrice"].visibility = Localization.OrderTerms.HasStopPrice(OrderType);
				controlsParam["havePosition"].visibility = true;
				// Uses the Duration property rather than the TIF argument. Instrument.CFD is read
				// only after the bracket proves Instrument is non-null.
				controlsParam["DisclosedQty"].visibility = (OrderType == LimitOrderType || OrderType == 10030) && ( Duration == 10011  && Instrument != null &&
					Instrument.InstrType != InstrumentTypeEnum.FUND && Instrument.InstrType != InstrumentTypeEnum.SpecialInstrumentType) && !Instrument.CFD;
				controlsParam["ProductType"].visibility = Utils.isMARGIN_OPTION_ON;
			}
            if (Instrument != null && Account != null)
            {
                string buyButtonText, sellButtonText;
				generateBuySellButtonText(Instrument, Account,  out buyButtonText, out sellButtonText);
				controlsParam["BuyButton"].valueString = buyButtonText;
				controlsParam["SellButton"].valueString = sellButtonText;
			}
			if (Instrument != null)
			{
				// May be null. Price step, default quantity, quantity increment and the
				// offset-tick entries all switch on whether it exists.
				RuleSets.LevelSource offsetTicksRoutesRuleSet = AppContext2.AppContext.CurrentUser().GetSessionSettings().GetTradingRules().GetRuleSet(Instrument);

				Account account = DataCache.GetAccounts().FindByName(Account);
				// The lot size, used to turn lot quantities into units when ShowLots is false.
				int Precision = Instrument.LotSize;
				// Position-close orders use the default precision instead of the instrument's.
				Int32 priceTifPrecision = OrderType == PositionsCloseOrderType ? Calendar.NumberFormat.DefaultPrecision : Instrument.getPrecision();
				decimal priceIncrement = (decimal)Instrument.MinDelta;
				decimal priceStep = offsetTicksRoutesRuleSet == null ? Instrument.getInstrumentTypeSttings().PriceIncKoef : (decimal)offsetTicksRoutesRuleSet.GetPriceStepKoef();
				if (OrderType == TrailingStopOrderType)
				{
					// Replaces the price precision and increment with trailing-stop values through
					// the out parameters.
					Utils.adjustPrecisionsForTrailingStopOrder(Instrument, out priceTifPrecision, out priceIncrement, OrderType == TrailingStopOrderType,-1,-1,-1,-1,-1, -1);
				}

				InstrumentTypeSettings its = Instrument.getInstrumentTypeSttings();
				
				double bidSpred = 0;

				// The quote's bid spread becomes the default for Price and StopPrice, and 0 is
				// used when there is no quote or the spread is NaN.
				Quote1Message quote = Instrument.GetLastQuote(OrderType);
				if (quote != null)
				{
					bidSpred = quote.BidSpread(account, Instrument);
				}

				if (Double.IsNaN(bidSpred))
					bidSpred = 0;

				isBidSpreadFilters = bidSpred == 0;

				decimal qtyMinimalValue = Calendar.NumberFormat.GetMinAmount(Instrument, productType).Value;
				decimal qtyMaximumValue = (decimal) multiDataCache.getMaxAmount(Instrument, account, productType);

				// In unit mode, the limits scale by lot size. For example, with a lot size of 100,
				// a minimum of 1 lot becomes 100.
				if (!ShowLots)
				{
					qtyMinimalValue *= Precision;
					qtyMaximumValue *= Precision;
				}
				int precisionQty = multiDataCache.getAmountPrecision(Instrument, ShowLots, productType);

				double defaultQtyValueTop = its != null ? (double)its.Qty : 1;

				// The smallest default top value among the rule set's default levels replaces the
				// instrument-type quantity. For example, defaults of 5 and 2 give 2.
				if (offsetTicksRoutesRuleSet != null)
				{
					double? defQty = null;

					for (int i = 0; i < offsetTicksRoutesRuleSet.GetLevels().Count; i++)
					{
						RuleSets.Level item = offsetTicksRoutesRuleSet.GetLevels()[i];

						if (item.IsDefault())
						{
							if (defQty == null || item.GetDefaultTopValue() < defQty)
								defQty = item.GetDefaultTopValue();
						}

					}

					if (defQty != null)
						defaultQtyValueTop = (double)defQty;
				}

				if (!ShowLots)
				{
					defaultQtyValueTop *= Precision;
				}


				decimal quanInc;
				// Without a rule set, the increment is the cache increment times the type's
				// QtyInc, or 1 when there are no type settings. With a rule set, it is the rule's
				// default increment times LotStep.
				if (offsetTicksRoutesRuleSet == null)
				{
					quanInc = ((decimal)multiDataCache.getAmountIncrement(Instrument.InstrumentDescription)) * (Instrument.getInstrumentTypeSttings() == null ? 1 : Instrument.getInstrumentTypeSttings().QtyInc);
				}
				else
				{
					quanInc = (decimal)offsetTicksRoutesRuleSet.GetDefaultQuantityIncrement() * Instrument.LotStep;
				}

				if (!ShowLots)
				{
					quanInc *= Precision;
				}

				// The default is rounded to the increment first and then raised to the minimum, so
				// the minimum wins. For example, a rounded default of 3 with a minimum of 5
				// becomes 5.
				defaultQtyValueTop =
					  AdvancedNumeric.RoundTo(defaultQtyValueTop, (double)quanInc);


				if (defaultQtyValueTop < (double)qtyMinimalValue)
				{
					defaultQtyValueTop = (double)qtyMinimalValue;
				}

				// The trail offset, price and stop-price controls share one precision, increment
				// and step.
				controlsParam["TrailOffset"].valuePrecision = priceTifPrecision;
				controlsParam["Price"].valuePrecision = priceTifPrecision;
				controlsParam["StopPrice"].valuePrecision = priceTifPrecision;

				controlsParam["Quantity"].valuePrecision = precisionQty;

				controlsParam["TrailOffset"].valueIncrement = priceIncrement;
				controlsParam["Price"].valueIncrement = priceIncrement;
				controlsParam["StopPrice"].valueIncrement = priceIncrement;

				controlsParam["TrailOffset"].valueStep = priceStep;
				controlsParam["Price"].valueStep = priceStep;
				controlsParam["StopPrice"].valueStep = priceStep;

				controlsParam["Quantity"].valueIncrement = quanInc;
				controlsParam["Quantity"].valueMinimal = qtyMinimalValue;
				controlsParam["Quantity"].valueMaximal = qtyMaximumValue;



				controlsParam["Price"].valueDefault = (decimal)bidSpred;
				controlsParam["StopPrice"].valueDefault = (decimal)bidSpred;
				controlsParam["Quantity"].valueDefault = (decimal)defaultQtyValueTop;

				if (offsetTicksRoutesRuleSet != null)
				{
					controlsParam.Add("SL_DEFAULT_OFFSET_TICKS", new ControlParam());
					controlsParam.Add("TP_DEFAULT_OFFSET_TICKS", new ControlParam());
					controlsParam["SL_DEFAULT_OFFSET_TICKS"].valueDefault = offsetTicksRoutesRuleSet.GetDefaultOffsetTicksSL();
					controlsParam["TP_DEFAULT_OFFSET_TICKS"].valueDefault = offsetTicksRoutesRuleSet.GetDefaultOffsetTicksTP();
					// The SLL entry copies the stop-loss offset value and appears only when
					// Utils.ShowSLLOffsetTicks is set.
					if (Utils.ShowSLLOffsetTicks)
					{
						controlsParam.Add("SLL_DEFAULT_OFFSET_TICKS", new ControlParam());
						controlsParam["SLL_DEFAULT_OFFSET_TICKS"].valueDefault = offsetTicksRoutesRuleSet.GetDefaultOffsetTicksSL();
					}
				}

				// The trail-offset default is MinDelta times DefaultValueTP, for example 0.01 × 10
				// = 0.1, or one MinDelta when there are no type settings.
				if (its != null)
				{
					controlsParam["TrailOffset"].valueDefault = (decimal)Instrument.MinDelta * (decimal)its.DefaultValueTP;
				}
				else
				{
					controlsParam["TrailOffset"].valueDefault = (decimal)Instrument.MinDelta;
				}
			}
			return controlsParam;
		}

		/// <summary>
		/// Builds localized Buy and Sell labels followed by the instrument's display name, or empty
		/// text when the cache or processor is missing.
		/// </summary>
		private void generateBuySellButtonText(Instrument2 insSymbol,string Account, out string buyButtonText, out string sellButtonText)
		{
			if (multiDataCache != null && orderProcessor!=null)
			{
				buyButtonText = Localization.Localizer.GetString("general.trading.Buy") + " " + insSymbol.DisplayName;
				sellButtonText = Localization.Localizer.GetString("general.trading.Sell") + " " + insSymbol.DisplayName;
			}
			else {
				buyButtonText = "";
				sellButtonText = "";
			}
		}

		/// <summary>
		/// Empty here; derived panels apply the table built by GetControlsParamsTable to their
		/// controls.
		/// </summary>
		public virtual void ApplyControlsParamsTable(Dictionary<string, ControlParam> controlsParam, InterfaceUpdateKind updateToDefaultValue) { }


		/// <summary>
		/// Builds the table from the processor's current account, instrument, order type, product
		/// type and the Duration property, then applies it. When called off the UI thread, it runs
		/// through ComboHelper.InvokeTarget.Invoke, which waits for completion. Errors are logged,
		/// not rethrown.
		/// </summary>
		public virtual void UpdateInterface(InterfaceUpdateKind updateToDefaultValue, Hashtable rulesTable)
		{

			try
			{
				if (Ui2.ComboHelper.InvokeTarget.InvokeRequired)
				{
					Ui2.ComboHelper.InvokeTarget.Invoke(new Action(
						() => { ApplyControlsParamsTable(GetControlsParamsTable(orderProcessor.GetAccount(), orderProcessor.GetInstrument(), orderProcessor.GetOrderType(), Duration, orderProcessor.MappedProductType, rulesTable), updateToDefaultValue); }));
				}
				else
				{
					ApplyControlsParamsTable(GetControlsParamsTable(orderProcessor.GetAccount(), orderProcessor.GetInstrument(), orderProcessor.GetOrderType(), Duration, orderProcessor.MappedProductType, rulesTable), updateToDefaultValue);
				}
			}
			catch (Exception e)
			{
				Utils.LogError("OrderEntryBase::UpdateInterface() erro: " + e.Message);
			}

		}

		/// <summary>
		/// Removes the handlers the full constructor added and disposes the processor. The rules
		/// handler is removed through a new delegate for the same method on this instance, which
		/// compares equal to the one added. The null checks let Dispose run after the parameterless
		/// constructor.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (multiDataCache != null)
			{
				multiDataCache = null;
			}
			if (orderProcessor != null)
			{
				orderProcessor.RemoveDurationChangedHandler(BlockControls);
				orderProcessor.RemoveEnterStageHandler(ProcessStage);
				orderProcessor.Dispose();
			}

			if (AppContext2.AppContext.CurrentUser() != null
				&& AppContext2.AppContext.CurrentUser().GetSessionSettings() != null &&
				AppContext2.AppContext.CurrentUser().GetSessionSettings().GetTradingRules() != null)
			{
				AppContext2.AppContext.CurrentUser().GetSessionSettings().GetTradingRules().
					RemoveUpdateInterfaceHandler(new Localization.ActionCallback(RefreshInterface));
			}
			sessionSettings = null;
			base.Dispose(disposing);
		}
		public virtual ArrayList Properties
		{
			get { return properties; }
		}

		public virtual void callBack(ArrayList v) { }

		/// <summary>
		/// Uses the session settings passed to the constructor when present, otherwise the current
		/// user's.
		/// </summary>
		public virtual bool ShowLots
		{
			get
			{
                if(sessionSettings != null)
				    return sessionSettings.GetShowLots();
                return AppContext2.AppContext.CurrentUser().GetSessionSettings().GetShowLots();
			}
		}

		public Calendar.IOrderProcessor OrderProcessor
		{
			get
			{
				return orderProcessor;
			}
		}

		public string Guid
		{
			get
			{
				return guid; 
			}
		}


		/// <summary>
		/// The setter changes only this field, which rule checks, amount limits and account lookups
		/// read.
		/// </summary>
		public DataCache DataCache
		{
			get
			{
				return multiDataCache;
			}
			set
			{
				multiDataCache = value;
			}
		}
	}


	#endregion
}
