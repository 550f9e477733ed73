/*
 * Backs an order-entry panel with properties that forward to its child controls, and with logic
 * that turns account-lookup text into Account objects. It also works out the asset balances for a
 * trade, checks the entered volume against allocation limits, and holds static helpers that cancel
 * active orders. Setters that change what is shown usually call UpdateControls so the panel
 * redraws at once. Cancel requests go through AccountQueries with ShowMessageOnUiThread as the
 * result callback, which moves itself onto the UI thread before showing any errors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AccountLookup;
using AppSettings;
using Calendar;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.message;
using Dispatch;
using IOrderEntryView;
using Localization;
using Orders2;
using Panels;
using LorbeVik.Cache.Instruments;
using Ui2;
using Ui3;

using AccountGroup = OrderTypes.AccountGroup;
using AdvancedAccountLookup = AccountLookup.AccountLookup2;
namespace OrderEntry2
{
	[ControlName("AdvancedOE")]
	public partial class NewStyleOrderEntryPanel2 : OrderEntryBase, IQuoteListener
	{
		#region Variables

		/// <summary>
        /// Определяет, доступен ли выбранный в данный момент контрагент или нет
        /// </summary>
		internal virtual bool CounterpartyIsAllowed { get { return isCounterpartyAllowedForClient; } }

		/// <summary>
		/// Reads and writes the rebuilding field; setting it also runs UpdateControls so the
		/// controls pick up the new state straight away.
		/// </summary>
		protected bool ControlsActive
		{
			get
			{
				return rebuilding;
			}
			set
			{
				rebuilding = value;
				UpdateControls();
			}
		}

		/// <summary>
		/// Forwards add and remove to the OnPlaceOrder delegate field, the same pattern used by the
		/// other event wrappers below.
		/// </summary>
		public event OrderEventHandler PlaceOrderRequested
		{
			add
			{
				OnPlaceOrder += value;
			}
			remove
			{
				OnPlaceOrder -= value;
			}
		}

		/// <summary>
		/// Write-only; the callback is handed straight to oeMini and not kept here.
		/// </summary>
		public virtual RefreshCallback RefreshHandler
		{
			set
			{
				oeMini.RefreshHandler = value;
			}
		}

		public AdvancedAccountLookup AccountSelector
		{
			get
			{
				return cmbAccount;
			}
		}

		public event Action<object, QuoteMessage> QuoteReceived
		{
			add
			{
				OnQuote += value;
			}
			remove
			{
				OnQuote -= value;
			}
		}

		/// <summary>
		/// Если истина панель OE отображается в упрощённом варианте
		/// </summary>
		public bool OE_Small
		{
			get
			{
				return oE_Small;
			}
			set
			{
				oE_Small = value;
			}
		}

		/// <summary>
		/// Включает кнопки Buy Market и Sell Market
		/// </summary>
		public bool OE_ShowBuyMarketSellMarket
		{
			get
			{
				return oE_ShowBuyMarketSellMarket;
			}
			set
			{
				oE_ShowBuyMarketSellMarket = value;
			}
		}

		/// <summary>
		/// Включает кнопки Sell Bid Buy Ask
		/// </summary>
		public bool OE_ShowSellBidBuyASk
		{
			get
			{
				// True only when the stored flag is set and RequestQuotesAvailable also holds, so
				// these buttons stay off whenever quotes can't be requested, whatever was
				// assigned.
				return oE_ShowSellBidBuyASk && RequestQuotesAvailable;
			}
			set
			{
				oE_ShowSellBidBuyASk = value;
			}
		}

		/// <summary>
		/// Включает кнопки Add Bid Add Ask
		/// </summary>
		public bool OE_AddBidAddAsk
		{
			get
			{
				// Same rule as OE_ShowSellBidBuyASk: the stored flag counts only while
				// RequestQuotesAvailable is true.
				return oE_AddBidAddAsk && RequestQuotesAvailable;
			}
			set
			{
				oE_AddBidAddAsk = value;
			}
		}

		public bool OrderEntryEnabled
		{
			// Reads true only if slTpEditAvailable and CanUseTrailingStop(true) both hold; the
			// setter stores only the first, so reading back after setting true can still give
			// false.
			get { return slTpEditAvailable && CanUseTrailingStop(true); }

			set
			{
				slTpEditAvailable = value;
				// Turning editing off hides the additional-info, stop-loss and take-profit parts
				// of oeMini; turning it back on does not show them again.
				if (!slTpEditAvailable)
				{
					oeMini.ShowAdditionalInfo = false;
					oeMini.ShowStopLossPosition = false;
					oeMini.ShowTakeProfitPosition = false;
				}
			}
		}

		public event EventHandler OrderTypeChanged
		{
			add
			{
				OrderTypeCanged += value;
			}
			remove
			{
				OrderTypeCanged -= value;
			}
		}

		public virtual bool SlTpOffsetMode
		{
			get
			{
				// The getter reads oeMini.IsOffsetMode while the setter writes oeMini.OffsetMode.
				return oeMini.IsOffsetMode;
			}
			set
			{
				oeMini.OffsetMode = value;
			}
		}

		/// <summary>
		/// Признак наличия информации для ордера. Если false 
		/// то на контрол налагается панелька не позволяющая вносить изменения в настройки 
		/// </summary>
		public bool IsOEAvailable
		{
			set
			{
				// The overlay panel is shown when value is false and brought to the front so it
				// covers the other controls and blocks edits; true just hides it.
				this.pnlAdditionalInHeader.Visible = !value;
				if (!value)
				{
					this.pnlAdditionalInHeader.BringToFront();
				}
			}
		}

		/// <summary>
		/// True if Trade is locked by MAM
		/// </summary>
		public virtual bool IsMamDisableTrading
		{
			// Always false here and assignments are ignored; being virtual, a subclass can give it
			// real behaviour.
			get { return false; }
			set { }
		}

		public bool ShowAdvancedControls
		{
			get
			{
				return sendExecOpt;
			}
			set
			{
				// Stores sendExecOpt and reruns UpdateControls so the advanced controls appear or
				// disappear at once.
				sendExecOpt = value;
				UpdateControls();
			}
		}

		public InstrumentTypeEnum InstrumentType
		{
			get
			{
				return instrumentType;
			}
			set
			{
				instrumentType = value;
			}
		}

		public virtual Account SelectedAccount
		{
			get
			{
				try
				{
					// The lookup's selected text is resolved by FindAccount; each read also
					// refreshes oeMini.AccountInfo, and any exception along the way makes the
					// result null.
					string en = cmbAccount.SelectedItems;
					Account account = FindAccount(en);
					if (oeMini != null)
						oeMini.AccountInfo = accountInfoProvider.GetAccountInfo();

					return account;
				}
				catch
				{
					return null;
				}
			}
		}

		public bool IsProductAllowed
		{
			get
			{
				// False when the SupportDeleteBuySellPending setting is off or there is no
				// instrument. Futures are always allowed. Other instruments need at least one
				// allowed product type and no Unspecified entry, so a list of {Unspecified, X}
				// gives false.
				if (!Utils.SupportDeleteBuySellPending || (OrderProcessor.GetInstrument() == null))
				{
					return false;
				}

				if (OrderProcessor.GetInstrument().InstrType != InstrumentTypeEnum.Future)
				{
					if (AllowedProductTypes.Count == 0 || AllowedProductTypes.Contains(ProductType.Unspecified))
					{
						return false;
					}
				}

				return true;
			}
		}

        protected void UpdateAssetBalances(Account account, Instrument2 lastInstrument)
        {
            // Balances are resolved into the fields before PushParamsToControl runs, so the pushed
            // values and the desk details use the new balances.
            ResolveAssetBalances(account, lastInstrument, Operation, ref feeAssetBalance, ref selectedAssetBalance);
            PushParamsToControl();

            if (oE_Desk != null && oE_Desk.ShowDetailInfo)
            {
                oE_Desk.UpdateDetails();
            }
            if (oeMini != null)
            {
                oeMini.SelectedAssetBalance = selectedAssetBalance;
            }
        }

		public static void ResolveAssetBalances(Account account, Instrument2 lastInstrument, int Operation, ref AssetBalance feeAssetBalance, ref AssetBalance SelectedAssetBalance)
		{
			// With no account or no instrument both balances become null.
			if (account == null || lastInstrument == null)
			{
				feeAssetBalance = SelectedAssetBalance = null;
				return;
			}

			// Non-trade accounts use their base-currency balance for both the fee and the selected
			// balance.
			if (account.AccountType != AccountType.Trade)
			{
				feeAssetBalance = SelectedAssetBalance = account.GetAssetBalanceByName(account.BaseCurrency);
				return;
			}

			// For trade accounts the selected balance is taken from Exp2 when Operation equals
			// 10000 or the instrument is a future or option, and from Exp1 otherwise. The fee
			// balance is always Exp2. For example, a spot instrument with any other Operation
			// gives selected = Exp1 and fee = Exp2.
			SelectedAssetBalance = account.GetAssetBalanceByName(Operation == 10000 || lastInstrument.isFutureOrOption() ?
																 lastInstrument.Exp2 : lastInstrument.Exp1);
			feeAssetBalance = account.GetAssetBalanceByName(lastInstrument.Exp2);
		}

		public Account FirstSelectedAccount
		{
			get
			{
				// Tries three ways in order: account ids the personal-info cache maps to the
				// second lookup's code, then the first entry of a comma-separated code, then the
				// code itself as an account id. Lookups go through DataCache, not multiDataCache.
				string code = cmbSecondAccount.SelectedItems;
				string[] accounts = null;

				if (code == null)
				{
					accounts = null;
				}
				else if (multiDataCache != null)
				{
					accounts = multiDataCache.GetPersonalInfoCache()
							 .GetAccountIds(code);
				}

				// Once the cache gives ids, the first one that exists as an account wins; if none
				// exist the result is null and the comma and plain-id fallbacks are not tried.
				if (accounts != null && accounts.Length > 0)
				{
					foreach (string st in accounts)
					{
					  var acc = DataCache.GetAccounts().GetAccountById(st);
					  if (acc != null)
					  {
						return acc;
					  }
					}

					return null;
				}

				if ((code != null) && code.Contains(","))
				{
					string[] accs = code.Split(',');
					if (accs.Length == 0)
					{
						return null;
					}

					// For "A,B" with no cache ids this looks up "A" only; the result is null if
					// "A" is not a known account.
					return DataCache.GetAccounts().GetAccountById(accs[0]);
				}

				if (code == null)
				{
					return null;
				}

				return DataCache.GetAccounts().GetAccountById(code);
			}
		}

        protected List<Account> SelectedAccounts
        {
            get
            {
                List<Account> resultList = new List<Account>();
                // An empty list when the lookup control is absent; otherwise the selected text is
                // parsed by ParseAccounts.
                if (cmbAccount == null) return resultList;
                return ParseAccounts(cmbAccount.SelectedItems, multiDataCache);
            }
        }

        /// <summary>
        /// Разбирает код рынка и возвращает список всех входящих в него аккаунтов.
        /// </summary>
        public static List<Account> ParseAccounts(string stAccounts, DataCache2 multiDataCache)
        {
            // Returns an empty list when multiDataCache is null. A null stAccounts throws inside
            // the try, which is logged and also gives an empty list.
            List<Account> resultList = new List<Account>();
            try
            {
                if (multiDataCache != null)
                {
                    // Empty entries are dropped, so "A,,B" yields two tokens.
                    string[] listAccounts = stAccounts.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < listAccounts.Length; i++)
                    {
                        AccountGroup stockType = null;
                        if (multiDataCache != null) stockType = multiDataCache.GetPersonalInfoCache().GetStockType(listAccounts[i]);
                        // A token that names an account group adds every sub-account marked
                        // IsTradeUsed, with no duplicate check. Any other token is looked up as an
                        // account id and added once if found. For example, "G1,acc7,acc7", where
                        // G1 has two trade-used sub-accounts, gives those two plus acc7 once.
                        if (stockType != null)
                        {
                            foreach (SubAccount sa in stockType.GetAccounts())
                            {
                                if (sa.IsTradeUsed)
                                {
                                    resultList.Add(sa.GetAccount());
                                }
                            }
                        }
                        else
                        {
                            Account acc = multiDataCache.GetAccounts().GetAccountById(listAccounts[i]);
                            if (acc != null && !resultList.Contains(acc))
                            {
                                resultList.Add(acc);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // On an exception the accounts gathered so far are still returned.
                Utils.LogException(e);
            }
            return resultList;
        }


        /// <summary>
        /// Occurs when user clicks on 'Set Default' button
        /// </summary>
        public event EventHandler DefaultSet
        {
            add
            {
                SetDefaultEvent += value;
            }
            remove
            {
                SetDefaultEvent -= value;
            }
        }

		public List<AdvancedAccountLookup> AccountControls
		{
			get
			{
				// A new list on each call, always holding the primary lookup first and the second
				// lookup after it.
				return new List<AdvancedAccountLookup>(new AdvancedAccountLookup[] { cmbAccount, cmbSecondAccount });
			}
		}

		public ArrayList DynProperties
		{
			get
			{
				ArrayList result = new ArrayList();
				// The getter returns GetClone results rather than the items of DynPropertyList
				// itself.
				foreach (DynProperty originalDp in DynPropertyList)
				{
					result.Add(originalDp.GetClone());
				}
				return result;
			}
			set
			{
				for (int i = 0; i < value.Count; ++i)
				{
					// Each property is applied, in list order, to the control
					// FindControlForProperty picks for it.
					ActionDispatcher.SetDynPropertyValue((DynProperty)value[i], FindControlForProperty((DynProperty)value[i]));
				}
			}
		}

		public bool ShowTotals
		{
			set
			{
				// Drives the place-order button's IsEnabled, and does nothing while custOEPanel or
				// its button is null.
				if (custOEPanel != null && custOEPanel.PlaceOrderButton != null)
				{
					custOEPanel.PlaceOrderButton.IsEnabled = value;
				}
			}
		}

		internal bool IsComboSelected
		{
			get
			{
				return showingTicket;
			}
			set
			{
				showingTicket = value;
			}
		}

		public Language? SelectedComboValue
		{
			get
			{
				// Gives a value only when showingTicket is set, the ReceivedByFeatures feature is
				// on and a ticket type is picked; the ComboItem value is cast to Language?.
				if (IsComboSelected && ReceivedByFeatures.IsEnabled() && cmbTicketType.SelectedItem != null)
				{
					return (Language?)((Utils.ComboItem)cmbTicketType.SelectedItem).value;
				}
				return null;
			}
		}

		public bool IsAutoFill
		{
			get
			{
				return autoFill;
			}
			set
			{
				autoFill = value;
			}
		}

		public virtual bool AllowAmountEditItem
		{
			get { return true; }
		}

		public override int Operation
		{
			get
			{
				return base.Operation;
			}
			set
			{
				base.Operation = value;
				// Reruns UpdateOrderTypeInfo after the base stores the new value, so order-type
				// details follow each change of Operation.
				UpdateOrderTypeInfo();
			}
		}

		public bool IsPanelActive
		{
			get
			{
				return panelActive;
			}
			set
			{
				panelActive = value;
				// Controls are refreshed before the margin panel is laid out again.
				UpdateControls();
				LayoutMarginPanel();
			}
		}

		public bool IsHostVisible
		{
			get
			{
				// True only when the grandparent is a ScrollablePanel whose host is visible; any
				// other nesting gives false.
				return this.Parent != null && this.Parent.Parent != null
								&& this.Parent.Parent is ScrollablePanel && ((ScrollablePanel)this.Parent.Parent).GetHost().Visible;
			}
		}

		public double MinLotVolume
		{
			get { return (double)edAmount.MinValue; }
			// The getter reports edAmount.MinValue, while the setter stores minQuantity for
			// ValidateVolume and, unlike MaxVolume, does not run the check.
			set { minQuantity = value; }
		}

		public double MaxVolume
		{
			get { return (double)edAmount.MaxValue; }

			set
			{
				maxQuantity = value;
				ValidateVolume();
			}
		}

		/// <summary>
		/// Рассчитывает контролы для объёмов ограниченных настройками MAM менеджера счета.
		/// </summary>
		private void ValidateVolume()
		{
			// Volume is turned into lots by dividing by LotSize, or by 1 when fractional amounts
			// are supported or no symbol is selected. For example, volume 500 with LotSize 100
			// gives 5, which passes for limits of 1 and 10.
			double m = (double)volume / (AppContext2.AppContext.CurrentUser().GetSettings().IsFractionalSupported() || SelectedSymbol == null ? 1 : SelectedSymbol.LotSize);
			string error = null;

			if (m < minQuantity)
			{
				error = Localizer.GetString("panel.MamAccountMrg.Warning.Not enough volume to allocate at least min lot.");
				error += Environment.NewLine + Localizer.GetString("panel.MamAccountMrg.Warning.Min quantity") + "=" + minQuantity.ToString("f" + amountPrecision);
			}

			// When both limits fail, the max message replaces the min one.
			if (m > maxQuantity)
			{
				error = Localizer.GetString("panel.MamAccountMrg.Warning.Too large volume to allocate.");
				error += Environment.NewLine + Localizer.GetString("panel.MamAccountMrg.Warning.Max quantity") + "=" + maxQuantity.ToString("f" + amountPrecision);
			}

			if (!string.IsNullOrEmpty(error))
			{
				edAmount.NumberMaskForm.SetCustomError(error);
				// Refresh runs only when the field's correctness flag disagrees with the new error
				// state, so it redraws only when that state changes.
				if (edAmount.NumberMaskForm.CorrectValue == true)
				{
					edAmount.NumberMaskForm.Refresh();
				}
			}
			else
			{
				edAmount.NumberMaskForm.RemoveCustomError();
				if (edAmount.NumberMaskForm.CorrectValue == false)
				{
					edAmount.NumberMaskForm.Refresh();
				}
			}
		}

		/// <summary>
		/// Cancels all placed orders
		/// </summary>
		/// <param name="instrument">Instrument to cancel</param>
		/// <param name="acc">Cancel order for the account</param>
		public static void CancelAllOrders(Instrument2 instrument, Account acc)
		{
			try
			{
				// Returns silently when either the account or the instrument is null.
				if (acc == null)
				{
				  return;
				}

                if (instrument == null)
                {
                  return;
                }

				List<Order> orders = AppContext2.AppContext.CurrentUser().Trading.GetOrderCache().GetActiveOrders(instrument, acc, null, true);
				// Active orders are fetched on the calling thread, and the cancel runs on the
				// thread pool. The orders and the instrument travel as a two-item array that
				// CancelOrderCallback unpacks in the same order.
				ThreadPoolHelper.QueueUserWorkItem(new WaitCallback(CancelOrderCallback), new object[] { orders, instrument});
            }
			catch (Exception ex2)
			{
				Utils.LogException(ex2, "StandartOrderEntryPanelForMD::CancelAllOrders");
			}
		}

		public static void CancelNearestOrders(Instrument2 instrument, Account account, int buySell, PlacedFrom panel)
		{
			Instrument2 baseInst = NumberFormat.GetBaseInstrument(instrument);
            // Orders are matched against the base instrument. A NaN last price cancels nothing,
            // and this method has no try, so exceptions reach the caller.
            double lastPrice = baseInst.Level1.getLastPrice(account);
            if (Double.IsNaN(lastPrice))
            {
                return;
            }
            List<Order> activeOrders = AppContext2.AppContext.CurrentUser().Trading.GetOrderCache().GetAllActiveOrders().Where(
				order => order.GetInstrument() == baseInst && order.GetOwnerAccount() == account && order.GetBuySell() == buySell).ToList();

			List<string> orderForCancel = new List<string>();
			if (activeOrders.Count > 0)
			{
				// Keeps every order of the given side and account whose price is closest to the
				// last price, so ties are all cancelled. With a last price of 100 and orders at
				// 99, 101 and 103, the orders at 99 and 101 are both cancelled.
				double diff = activeOrders[0].Price > lastPrice ? activeOrders[0].Price - lastPrice : lastPrice - activeOrders[0].Price;
				orderForCancel.Add(activeOrders[0].Id);
				for (int i = 1; i < activeOrders.Count; i++)
				{
					double tempdiff = activeOrders[i].Price > lastPrice ? activeOrders[i].Price - lastPrice : lastPrice - activeOrders[i].Price;
					if (tempdiff < diff)
					{
						orderForCancel.Clear();
						orderForCancel.Add(activeOrders[i].Id);
						diff = tempdiff;
					}
					else
						if (tempdiff == diff)
					{
						orderForCancel.Add(activeOrders[i].Id);
					}
				}
				AccountQueries accountQueries = AppContext2.AppContext.CurrentUser().Trading.DCache.GetAccountQueries();
				accountQueries.OrderCancel(orderForCancel, ShowMessageOnUiThread, null, panel);
			}
		}

		private static void CancelOrderCallback(object obj)
		{
			object[] objs = obj as object[];

			// Anything other than a two-item array, a missing order list or a null instrument ends
			// the callback without a request.
			if (objs == null || objs.Length != 2)
			{
				return;
			}

			List<Order> orders = objs[0] as List<Order>;
            Instrument2 instrument = (Instrument2)objs[1];

			if (orders == null)
			{
				return;
			}

			try
			{
                if (instrument == null)
                {
                    return;
                }

				List<string> orderIds = new List<string>();
				foreach (Order order in orders)
				{
					orderIds.Add(order.Id);
				}

                // An empty order list sends no request; the instrument's own DataCache supplies
                // the AccountQueries used.
                if (orders.Count > 0)
                {
                    DataCache dataCache = instrument.DataCache;
                    if (dataCache != null)
                    {
                        AccountQueries accountQueries = dataCache.GetAccountQueries();
                        if (accountQueries != null)
                        {
                            accountQueries.CancelOrders(orderIds, ShowMessageOnUiThread, null, PlacedFrom.AllInstrumentOrdersCanceler_panelForMD);
                        }
                    }
                }
			}
			catch (Exception ex)
			{
				Utils.LogException(ex, "StandartOrderEntryPanelForMD::CancelOrderCallback");
			}
		}

		protected static void ShowMessageOnUiThread(CallbackArgs parameter)
		{
			try
			{
				// Off the UI thread the method posts itself back through BeginInvoke and shows the
				// exceptions once it runs there; any failure is swallowed.
				if (ComboHelper.UiThreadControl.InvokeRequired)
				{
					ComboHelper.UiThreadControl.BeginInvoke(new ResultCallback(ShowMessageOnUiThread), new object[] { parameter });
				}
				else
				{
					Utils.ShowMessageBoxInfoForLayout(parameter.Exceptions, "");
				}
			}
			catch
			{
			}
		}

		#endregion
	}
}
