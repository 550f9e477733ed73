/*
 * Holds the settings of one order ticket and turns them into order requests sent through each
 * target account's connection manager. A caller sets the properties and calls Prepare, which
 * reprices an order of type 10031 from the live quote and builds the confirmation held in a shared
 * field. Submit then runs PrepareOrders, which resolves the target accounts, checks them, asks the
 * user to confirm (reading that field) and builds one request per account and instrument.
 * Ungrouped requests are sent one by one. Group requests are batched per instrument in
 * SendGroupOrders. Results return through OrderCallBack, which reports through StatusChanged and
 * BusyChanged.
 */
namespace OrderTypes
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using App.Alerts;
	using App.Localization;
	using App.Messages;
	using App.Portfolio;
	using ChartServices;
	using Charting;
	using Connections;
	using Dialogs;
	using HistoryRequests2;
	using TradeHistory;
	using com.TalnoNor.Trading.cache;
	using com.TalnoNor.Trading.controls.element;
	using com.TalnoNor.Trading.message;
	using com.TalnoNor.Trading.util;
	using LorbeVik.Cache.Instruments;
	using OrderRequestMessage = App.Messages.OrderRequestMessage;

	public partial class OrderTicket
	{
		/// <summary>
		/// Store of accounts, account groups, routes and portfolio data. Every account and route
		/// lookup in this class goes through it, except a few that use
		/// TradeApplication.Instance.TradeManager directly. It is set once in the constructor.
		/// </summary>
		readonly TradingDataManager dataManager;

		public string AccountName
		{
			get
			{
				return accountName;
			}
			set
			{
				accountName = value;
			}
		}

		public IInstrument Instrument
		{
			get
			{
				return instrument;
			}
			set
			{
				instrument = value;
			}
		}

		public int Side
		{
			get
			{
				return side;
			}
			set
			{
				side = value;
			}
		}

		public string ExternalId
		{
			get
			{
				return externalId;
			}
			set
			{
				externalId = value;
			}
		}

		public int TimeInForce
		{
			get
			{
				return timeInForce;
			}
			set
			{
				timeInForce = value;
			}
		}

		public int OrderType
		{
			get
			{
				return orderType;
			}
			set
			{
				orderType = value;
			}
		}

		public string Note
		{
			get
			{
				return note;
			}
			set
			{
				note = value;
			}
		}

		public int? DisplayQuantity
		{
			get
			{
				return displayQuantity;
			}
			set
			{
				displayQuantity = value;
			}
		}

		public double Quantity
		{
			get
			{
				return quantity;
			}
			set
			{
				quantity = value;
			}
		}

		public double DisplayAmount
		{
			get
			{
				// -1 marks "not set". The first read replaces it with the current Quantity and
				// keeps that value. Example: Quantity 5 gives 5 and stores 5, so a later change of
				// Quantity to 7 still reads 5.
				if (displayAmount == -1)
				{
					displayAmount = Quantity;
				}

				return displayAmount;
			}
			set
			{
				displayAmount = value;
			}
		}

		/// <summary>
		/// Цена
		/// </summary>
		public double Price
		{
			get
			{
				return price;
			}
			set
			{
				price = value;
			}
		}

		/// <summary>
		/// Цена для условного ордера
		/// </summary>
		public double StopPrice
		{
			get
			{
				return stopPrice;
			}
			set
			{
				stopPrice = value;
			}
		}

		public double? TrailingStopPrice
		{
			get
			{
				return trailingStopPrice;
			}
			set
			{
				// The value is kept only while the trailing-stop-by-price rule is allowed.
				// Otherwise any assigned value is turned into null, so reading it back right after
				// a set can give null.
				if (Rules.isAllowedRule("FUNCTION_TRAILING_STOP_BY_PRICE", null))
				{
					trailingStopPrice = value;
					return;
				}

				trailingStopPrice = null;
			}
		}

		public long ClientNumber
		{
			get
			{
				return clientNumber;
			}
			set
			{
				clientNumber = value;
			}
		}

		public double Spread
		{
			get
			{
				return spread;
			}
			set
			{
				spread = value;
			}
		}

		/// <summary>
		/// Комментарий пользователя к ордеру
		/// </summary>
		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
			}
		}

		public DateTime ExpireDate
		{
			get
			{
				return expireDate;
			}
			set
			{
				expireDate = value;
			}
		}

		public string Reference
		{
			get
			{
				return reference;
			}
			set
			{
				reference = value;
			}
		}

		public Trading.Orders.OrderTemplate Modifier
		{
			get
			{
				return modifier;
			}
			set
			{
				modifier = value;
			}
		}

		public string GroupName
		{
			get
			{
				return groupName;
			}
			set
			{
				groupName = value;
			}
		}

		public ActiveTradeManager.PlacedFrom Origin
		{
			get
			{
				return origin;
			}
			set
			{
				origin = value;
			}
		}

		public bool IsManual
		{
			get
			{
				return isManual;
			}
			set
			{
				isManual = value;
			}
		}

		public bool ConfirmAlways
		{
			get
			{
				return confirmAlways;
			}
			set
			{
				confirmAlways = value;
			}
		}

		public bool ShowOrderCheck
		{
			get
			{
				return showOrderCheck;
			}
			set
			{
				showOrderCheck = value;
			}
		}

		public NotifyingFlag ExecutionMode
		{
			get
			{
				return executionMode;
			}
			set
			{
				executionMode = value;
			}
		}

		public ArrayList Legs
		{
			get
			{
				return legs;
			}
			set
			{
				legs = value;
			}
		}

		public OrderTriggerState BracketSettings
		{
			get
			{
				return bracketSettings;
			}
			set
			{
				bracketSettings = value;
			}
		}

		public ProductType ProductType
		{
			get
			{
				return productType;
			}
			set
			{
				productType = value;
			}
		}

		public bool SilentGroupOrder
		{
			get
			{
				return silentGroupOrder;
			}
			set
			{
				silentGroupOrder = value;
			}
		}

		public SpreadSettings ParentOrder
		{
			get
			{
				return parentOrder;
			}
			set
			{
				parentOrder = value;
			}
		}

		/// <summary>
		/// Raised with false when a callback or an early exit ends the busy state, and with true
		/// once PrepareOrders begins building requests.
		/// </summary>
		public event Action<bool> BusyChanged;

		/// <summary>
		/// Carries user-facing progress and result text: confirmation, cancellation, preparing,
		/// processing, success with order id, or an error.
		/// </summary>
		public event Action<string> StatusChanged;

		/// <summary>
		/// Called by CheckAccounts for the first grouped or index account. It receives the whole
		/// account list, that account, the instrument, Quantity, the lot size, order type, time in
		/// force, expiry, display amount and product type. Its result becomes the check result, and
		/// when no handler is attached the check passes.
		/// </summary>
		public event Func<List<GroupOperation>, GroupOperation, InstrumentDescription, double, double, int, int, DateTime, double, ProductType, bool> GroupOrderHandler;

		/// <summary>
		/// Called by Confirm when GroupName names exactly one known group. It receives the
		/// accounts, the group and the confirmation text. Its result is used as the answer unless
		/// SilentGroupOrder is set.
		/// </summary>
		public event Func<List<GroupOperation>, AccountGroup, string, bool> GroupConfirmHandler;

		Double? trailingStopPrice = null;

		double displayAmount = -1;

		/// <summary>
		/// Built by Prepare through BuildConfirmation and cleared at the start of each Prepare.
		/// While it is null, Confirm shows the wrong-order text instead of the order parameters.
		/// </summary>
		OrderConfirmation confirmation;

		string accountName = String.Empty;

		IInstrument instrument = null;

		/// <summary>
		/// Side starts at 10000. GetSpreadPrice treats only 10001 differently, reading the bid side
		/// for it and the ask side for any other value.
		/// </summary>
		int side = 10000;

		/// <summary>
		/// Requests also send "-1" whenever ExternalId is empty or null, so an empty id and the
		/// default look the same on the wire.
		/// </summary>
		string externalId = "-1";

		int timeInForce = 10011;

		/// <summary>
		/// -1 means no type chosen. BuildConfirmation then takes its default branch, which formats
		/// Price with precision.
		/// </summary>
		int orderType = -1;

		string note;

		int? displayQuantity;

		double quantity = default;

		/// <summary>
		/// Цена
		/// </summary>
		double price = Double.NaN;

		/// <summary>
		/// NaN stands for "no stop price". LoadBasketOrder restores NaN for order types whose
		/// definition cannot be found.
		/// </summary>
		double stopPrice = Double.NaN;

		long clientNumber;

		double spread = default;

		/// <summary>
		/// Комментарий пользователя к ордеру
		/// </summary>
		string description = String.Empty;

		/// <summary>
		/// Used only with time-in-force 11003 or 11005 in CreateSnapshot and PrepareOrders.
		/// CreateOrder passes it on for every time in force.
		/// </summary>
		DateTime expireDate = DateTime.MinValue;

		string reference;

		Trading.Orders.OrderTemplate modifier;

		string groupName;

		ActiveTradeManager.PlacedFrom origin;

		bool isManual = false;

		bool confirmAlways = true;

		bool showOrderCheck = false;

		NotifyingFlag executionMode;

		ArrayList legs;

		OrderTriggerState bracketSettings = null;

		ProductType productType;

		bool silentGroupOrder;

		SpreadSettings parentOrder = null;

		/// <summary>
		/// The cache given here is the only source of accounts, groups and routes for the instance
		/// methods.
		/// </summary>
		public OrderTicket(TradingDataManager multiDataCache)
		{
			dataManager = multiDataCache;
		}

		/// <summary>
		/// Builds the confirmation shown before placing. It produces an account label, a price
		/// string chosen by order type and the amount, then lets bracket settings adjust the
		/// result.
		/// </summary>
		private OrderConfirmation BuildConfirmation(IInstrument instrument, ClientSettings sessionSettings)
		{
			List<GroupOperation> accounts = GetAccounts();
			string accsString = string.Empty;
			// This flag stays true when the account list is empty. In that case it is passed on as
			// true with an empty account label.
			bool ssInOn = true;
			if (accounts.Count > 0)
			{
				AccountGroup group = accounts[0].Group;
				if (group == null)
				{
					ssInOn = false;
				}
				else
				{
					// The flag holds only if every account refers to the same group object as the
					// first one. A single account outside the group switches the label to a list
					// of names.
					foreach (GroupOperation acc in accounts)
					{
						if (acc.Group != group)
						{
							ssInOn = false;
							break;
						}
					}
				}

				if (ssInOn)
				{
					accsString = group.ToString();
				}
				else
				{
					for (int i = 0; i < accounts.Count; i++)
					{
						accsString += accounts[i].AccountName.ToString() + ", ";
					}

					// TrimEnd removes every trailing space and comma. For example, "A, B, "
					// becomes "A, B".
					accsString = accsString?.TrimEnd(' ', ',');
				}
			}

			string stringPrice = string.Empty;
			if (OrderType == 10034)
			{
				// For type 10034 the trailing price is formatted when it is set. Otherwise Price
				// is shown through plain ToString, without the instrument's price formatting.
				stringPrice = TrailingStopPrice != null ? instrument.formatPrice(TrailingStopPrice.Value, true) : Price.ToString();
			}
			else if (OrderType == 10070)
			{
				stringPrice = instrument.formatPricePrecision(Price);
			}
			else if (OrderType == 10073)
			{
				stringPrice = instrument.formatPrice(StopPrice, true);
			}
			else if (OrderType == 10031)
			{
				// A NaN price shows "-". Without a valid last quote, the invalid quote is used to
				// detect a missing opposite side. Any other case where that quote exists leaves
				// the string empty.
				if (double.IsNaN(Price))
				{
					stringPrice = "-";
				}
				else if (instrument.LastQuote == null)
				{
					Quote1Message lastQuoteFree = instrument.GetLastQuote(QuoteValid.Invalid);

					if (lastQuoteFree != null)
					{
						// Заявка BUY, был только Bid
						if (Side == 10000 && double.IsNaN(lastQuoteFree.Ask))
						{
							stringPrice = "-";
						}

						// Заявка SELL, был только Ask
						if (Side == 10001 && double.IsNaN(lastQuoteFree.Bid))
						{
							stringPrice = "-";
						}
					}
				}
				else
				{
					stringPrice = instrument.formatPrice(Price, true);
				}
			}
			else if (OrderType == 10076)
			{
				stringPrice = instrument.formatPricePrecision(Price);
				if (Modifier != null && Modifier.FourthIndex == 10033)
				{
					// The second price comes from Price shifted by Utils.SelectedIndex, with the
					// sign reversed for any side other than 10000. Example: SelectedIndex 5 with
					// side 10001 gives an offset of -5, and the text reads "price/shifted price".
					int dir = Side == 10000 ? 1 : -1;
					double valStatsSynth = (double)instrument.CalculatePrice(Price, (Utils.SelectedIndex * dir), false);
					stringPrice = stringPrice + "/" + instrument.formatPricePrecision(valStatsSynth);
				}
			}
			else
			{
				stringPrice = instrument.formatPricePrecision(Price);
			}

			double amount = Quantity;
			// When the session setting is off, Quantity counts lots and is converted to units.
			// Example: Quantity 2 with LotSize 100 shows 200.
			if (!sessionSettings.IsEnabled)
			{
				amount *= instrument.LotSize;
			}

			OrderConfirmation failedMessage = Utils.CreateConfirmation(OrderType, Side, amount, TimeInForce, stringPrice, instrument.formatPrice(StopPrice, true), accsString, instrument, ProductType, Modifier, ssInOn, ParentOrder, TrailingStopPrice != null, Legs);
			if (BracketSettings != null)
			{
				// Bracket settings are applied after the base confirmation is created, so they can
				// change what CreateConfirmation produced.
				BracketSettings.ApplyToConfirmation(failedMessage, instrument, Utils.OffsetMode);
			}

			return failedMessage;
		}

		/// <summary>
		/// Maps the bracket settings onto the validator and returns its error text. The parameter
		/// is passed through to the validator unchanged.
		/// </summary>
		private string GetValidationErrors(bool OnlyAdvancedModeArrors)
		{
			OrderTriggerState algoSetup = BracketSettings;
			bool needParity = false;
			bool needFees = false;
			double selfdefFees = 0;
			double selfdefPnl = 0;

			double? maxSelfMaxValueMultiplier = null;
			double? minSelfMinValueMultiplier = null;
			double? breakevenPluses = null;
			bool? pinningChecked = null;

			// Mapping rules. The stop-price-set flag enables stop loss, and the trailing-price-set
			// flag enables take profit. StopPrice becomes the validator StopPrice when a stop
			// component exists, and StopLossLevel otherwise. TrailingPrice becomes LimitPrice when
			// a limit component exists, and TakeProfitLevel otherwise. A set LimitPrice becomes
			// StopLossAmount. Without bracket settings both flags stay false, both prices stay 0
			// and the rest stay null.
			if (algoSetup != null)
			{
				needParity = !algoSetup.IsStopPriceUnset;
				needFees = !algoSetup.IsTrailingPriceUnset;
				if (algoSetup.HasStopComponent)
				{
					selfdefPnl = algoSetup.StopPrice;
				}
				else
				{
					breakevenPluses = algoSetup.StopPrice;
				}

				if (algoSetup.HasLimitComponent)
				{
					selfdefFees = algoSetup.TrailingPrice;
				}
				else
				{
					minSelfMinValueMultiplier = algoSetup.TrailingPrice;
				}

				if (!algoSetup.IsLimitPriceUnset)
				{
					maxSelfMaxValueMultiplier = algoSetup.LimitPrice;
				}

				// IsTrailingStop is either true or null, never false. It is true only for a set
				// stop price on a stop-limit setup.
				if (needParity && algoSetup.IsStopLimit)
				{
					pinningChecked = true;
				}
			}

			OrderEntryValidator parity = new OrderEntryValidator
			{
				Instrument = Instrument,
				Account = GetAccount(),
				Operation = Side,
				OrderType = OrderType,
				LimitPrice = selfdefFees,
				StopPrice = selfdefPnl,
				StopLossAmount = maxSelfMaxValueMultiplier,
				TakeProfitLevel = minSelfMinValueMultiplier,
				StopLossLevel = breakevenPluses,
				IsTrailingStop = pinningChecked,
				IsSltpEnabled = true,
				IsStopLossEnabled = needParity,
				IsTakeProfitEnabled = needFees,
				IsModifyOrder = false,
				Quantity = Quantity,
				Price = Price,
				SecondaryPrice = StopPrice,
				EmptyValue = DisplayAmount
			};
			// The ticket's own Quantity, Price, StopPrice and DisplayAmount are checked together
			// with the bracket values. DisplayAmount may fill itself from Quantity here.
			return parity.GetValidationErrors(OnlyAdvancedModeArrors, Modifier, null);
		}

		/// <summary>
		/// Проверка подтверждения ордера, проверка паритетов
		/// </summary>
		private (bool success, string algoProErrorString) Confirm(object oneClickTrading, List<GroupOperation> accounts, Account acc1, IInstrument instrument, object owner)
		{
			bool successMessage = true;
			string algoProErrorString = string.Empty;

			IInstrument cacheToForecast = null;
			// A market order without spread passes the instrument to the dialogs. Any other order
			// passes null there.
			if (OrderType == 10031 && Spread == 0)
			{
				cacheToForecast = instrument;
			}

			AccountGroup group = null;
			if (!string.IsNullOrEmpty(GroupName))
			{
				string[] groupNames = GroupName.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				// A group is used only when GroupName holds exactly one entry. "G1,G2" finds no
				// group and goes through the standard confirmation alone.
				if (groupNames.Length == 1)
				{
					group = dataManager.AccountGroups.FindGroup(groupNames[0]);
				}
			}

			bool showConfirmation = group == null;

			string instrumentTifParamState = Utils.GetUnspreadedPriceAttention(instrument, OrderType);
			// Non-empty only when Prepare did not build a confirmation. In that case the
			// wrong-order text replaces the order details in every dialog.
			string appedMessage = confirmation == null ? Localization2.Translate("general.trading.wrongOrder") : String.Empty;

			// MAM
			if (group != null)
			{
				if (instrument != null)
				{
					// The group path validates with the advanced-only flag set. The standard path
					// below overwrites this text whenever it runs.
					algoProErrorString = GetValidationErrors(true);
					group.Instrument = instrument;
					group.Quantity = Quantity;

					string confirmationMessage = !string.IsNullOrEmpty(appedMessage) ? appedMessage : confirmation.GetConfirmationText() + "?";
					if (GroupConfirmHandler != null)
					{
						// With SilentGroupOrder the handler is called for its effect only. Its
						// answer is ignored, and the standard confirmation is shown afterwards.
						if (SilentGroupOrder)
						{
							showConfirmation = true;
							GroupConfirmHandler(accounts, group, confirmationMessage);
						}
						else
						{
							successMessage = GroupConfirmHandler(accounts, group, confirmationMessage);
						}
					}
					else
					{
						bool silenceModeMAM = Utils.SilentConfirmation;
						// The dialog can change the silent-confirmation flag through ref, and that
						// flag is stored back globally. It then affects later orders.
						successMessage = MessageBoxes.ShowMessage(confirmationMessage, ActiveTradeManager.GetProductName(), PromptButtons.YesNo, ref silenceModeMAM, cacheToForecast, acc1, owner, algoProErrorString, true, instrumentTifParamState) == PromptResult.Yes;
						Utils.SilentConfirmation = silenceModeMAM;
					}
				}
				else
				{
					// A group without an instrument always refuses the order.
					successMessage = false;
				}
			}

			if (showConfirmation)
			{
				algoProErrorString = GetValidationErrors(false);

				// A dialog can appear when no one-click flag is given, or when an order from saved
				// orders has validation errors. Otherwise the one-click branch below decides.
				if (oneClickTrading == null || (Origin == ActiveTradeManager.PlacedFrom.SAVED_ORDERS && !string.IsNullOrEmpty(algoProErrorString)))
				{
					// With neither silent confirmation nor errors, no dialog opens and the answer
					// keeps its current value, which is true unless the group path set it.
					if (Utils.SilentConfirmation || !string.IsNullOrEmpty(algoProErrorString))
					{
						if (ConfirmAlways || !string.IsNullOrEmpty(algoProErrorString))
						{
							bool silenceMode = Utils.SilentConfirmation;
							if (!string.IsNullOrEmpty(appedMessage))
							{
								successMessage = MessageBoxes.ShowMessage(appedMessage, ActiveTradeManager.GetProductName(), PromptButtons.YesNo, ref silenceMode, cacheToForecast, acc1, owner, algoProErrorString, Utils.SilentConfirmation, instrumentTifParamState) == PromptResult.Yes;
							}
							else
							{
								// The confirmation screen lists the parameters collected from the
								// confirmation that Prepare built.
								successMessage = MessageBoxes.ShowConfirmScreen(confirmation.CollectParameters(), Localization2.Translate("screen.confirmation.PlaceOrder.Message"), Localization2.Translate("screen.confirmation.PlaceOrder"), PromptButtons.YesNo, ref silenceMode, owner, algoProErrorString, Utils.SilentConfirmation, instrumentTifParamState, AdvancedMessageBoxIcon.Question) == PromptResult.Yes;
							}

							Utils.SilentConfirmation = silenceMode;
						}
						else
						{
							successMessage = true;
						}
					}
				}
				else
				{
					bool silenceMode = false;
					// oneClickTrading must be null or a boxed bool, because any other type makes
					// this cast throw. When it is false, a dialog is shown and its silence choice
					// is not saved. When it is true, the order proceeds with no dialog.
					if (!(bool)oneClickTrading)
					{
						if (!string.IsNullOrEmpty(appedMessage))
						{
							successMessage = MessageBoxes.ShowMessage(appedMessage, ActiveTradeManager.GetProductName(), PromptButtons.YesNo, ref silenceMode, cacheToForecast, acc1, owner, algoProErrorString, true, "") == PromptResult.Yes;
						}
						else
						{
							successMessage = MessageBoxes.ShowConfirmScreen(confirmation.CollectParameters(), Localization2.Translate("screen.confirmation.PlaceOrder.Message"), Localization2.Translate("screen.confirmation.PlaceOrder"), PromptButtons.YesNo, ref silenceMode, owner, algoProErrorString, true, "", AdvancedMessageBoxIcon.Question) == PromptResult.Yes;
						}
					}
					else
					{
						successMessage = true;
					}
				}
			}

			// The phone check runs only after a positive answer. It looks up AccountName through
			// the application's account store, not through dataManager.
			if (ShowOrderCheck && successMessage)
			{
				successMessage = PhoneVerifier.IsPhoneVerified(TradeApplication.Instance.TradeManager.AccountsStore.FindAccount(AccountName));
			}

			return (successMessage, algoProErrorString);
		}

		/// <summary>
		/// Callback вызывается, когда заявка на главном сервере зарегистрирована
		/// </summary>
		void OrderCallBack(OrderResult parameter)
		{
			try
			{
				string orderPlacedRes = "";
				try
				{
					if (parameter != null && !string.IsNullOrEmpty(parameter.Message))
					{
						// Both tags are searched, and the start index is moved past
						// "<order-id>" only when that tag is found. So if the opening tag is
						// missing, i1 stays -1 and the i1 > -1 test fails. The empty catch below
						// swallows any Substring failure, and the id suffix is then left empty.
						// Example: "<order-id>42</order-id>" gives i1 = 10, i2 = 12, so the suffix
						// is " #42".
						int i1 = parameter.Message.IndexOf("<order-id>");
						int i2 = parameter.Message.IndexOf("</order-id>");
						if (i1 > -1)
							i1 += "<order-id>".Length;

						if (i1 > -1 && i2 > -1)
						{
							orderPlacedRes = parameter.Message.Substring(i1, i2 - i1);
							orderPlacedRes = " #" + orderPlacedRes;
						}
					}
				}
				catch
				{
				}

				// A null result from GetOrderError means success. parameter may be null; the ?.
				// operators then pass null on.
				string error = Utils.GetOrderError(parameter?.Message);
				if (error == null)
				{
					string typeInstrument = string.Empty;

					if (parameter?.BaseOrderMessage != null)
					{
						// The label depends on the request's Priority: 10031 and 10070 use the
						// position text, and any other value uses the order text. Without a
						// priority the label is empty. Example: Priority 10070 with id 42 gives
						// "<position> #42 <opened successfully>".
						if (parameter.BaseOrderMessage.Priority.HasValue)
						{
							switch (parameter.BaseOrderMessage.Priority.Value)
							{
								case 10031:
								case 10070:
									{
										typeInstrument = Localization2.Translate("general.trading.position");
										break;
									}

								default:
									{
										typeInstrument = Localization2.Translate("general.trading.order");
										break;
									}
							}
						}
					}

					// Выводим успешный результат
					StatusChanged?.Invoke(typeInstrument + orderPlacedRes + " " + Localization2.Translate("general.trading.openedSuccessfully"));
				}
				else
				{
					// Выводим сообщение об ошибке
					StatusChanged?.Invoke(Localization2.Translate("Error") + ": " + error);
				}

				// Выводим статус "Готово"
				BusyChanged?.Invoke(false);
			}
			catch (Exception e)
			{
				// If an exception escapes before the BusyChanged call, the busy state is not
				// cleared. It is only logged.
				Utils.LogError(""
					+ "OrderEntryBase::OrderCallBack()"
					+ " Reason: {0}", e.Message);
			}
		}

		/// <summary>
		/// Получение счетов в которые будет выставляться
		/// </summary>
		/// <returns>Список счетов</returns>
		private List<GroupOperation> GetAccounts()
		{
			List<GroupOperation> accounts = new List<GroupOperation>(); // Cчета в которые будет выставляться ордер

			if (string.IsNullOrEmpty(GroupName))
			{
				if (string.IsNullOrEmpty(AccountName))
				{
					if (Utils.ImagesFolder != null && dataManager.AccountsStore.FindAccount(Utils.ImagesFolder) != null)
					{
						accounts.Add(new GroupOperation(Utils.ImagesFolder, null, Side));
					}
					else
					{
						List<Account> list1 = dataManager.AccountsStore.GetFilteredAccounts(true, true, false);
						if (list1.Count > 0)
						{
							accounts.Add(new GroupOperation(list1[0].AccountLogin, null, Side));
						}
						else
						{
							accounts.Add(new GroupOperation("", null, Side));
						}
					}
				}
				else
				{
					// An AccountName equal to a bracketed group name, such as "[G]", expands into
					// that group's usable accounts. Any other name becomes a single ungrouped
					// entry.
					if (GetGroupNames().Contains(AccountName))
					{
						List<GroupOperation> groupacounts = GetGroupAccounts(AccountName);
						accounts.AddRange(groupacounts.ToArray());
					}
					else
					{
						GroupOperation oSingleAccount = new GroupOperation(AccountName, null, Side);
						accounts.Add(oSingleAccount);
					}
				}
			}
			else
			{
				// Each comma-separated entry is expanded or taken literally, and duplicates are
				// kept. "A,A" gives two entries, and "," gives an empty list.
				string[] accNames = GroupName.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

				List<string> accArray = GetGroupNames();
				for (int i = 0; i < accNames.Length; i++)
				{
					if (accArray.Contains(accNames[i]))
					{
						List<GroupOperation> groupAccounts = GetGroupAccounts(accNames[i]);

						accounts.AddRange(groupAccounts.ToArray());
					}
					else
					{
						GroupOperation accData = new GroupOperation(accNames[i], null, Side);
						accounts.Add(accData);
					}
				}
			}

			return accounts;
		}

		/// <summary>
		/// Возвращается список группы
		/// </summary>
		/// <returns>Список строк с именами групп, обёрнутых в '[' и ']'</returns>
		private List<string> GetGroupNames()
		{
			List<string> groups = new List<string>();
			if (dataManager.IsFunctionAllowed("FUNCTION_MAM", null))
			{
				string[] groupNames = dataManager.AccountGroups.GetGroupNames();
				for (int i = 0; i < groupNames.Length; i++)
				{
					groups.Add("[" + groupNames[i] + "]");
				}
			}

			return groups;
		}

		private List<GroupOperation> GetGroupAccounts(string groupName)
		{
			List<GroupOperation> groupAccounts = new List<GroupOperation>();

			try
			{
				// The bracketed name from GetAccounts reaches FindGroup as it stands.
				AccountGroup currentGroup = dataManager.AccountGroups.FindGroup(groupName);
				if (currentGroup != null)
				{
					for (int i = 0; i < currentGroup.Accounts.Count; i++)
					{
						// Only members with an account that are enabled and not blocked are taken.
						// Each is tagged with the group, direction -1 and its group item.
						if (currentGroup.Accounts[i].Account != null && currentGroup.Accounts[i].IsEnabled && !currentGroup.Accounts[i].IsBlocked)
						{
							GroupOperation acc = new GroupOperation(currentGroup.Accounts[i].Account.AccountLogin, currentGroup, -1);
							acc.GroupItem = currentGroup.Accounts[i];
							groupAccounts.Add(acc);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// An exception is logged, and the accounts gathered so far are returned.
				Utils.LogException(ex);
			}

			return groupAccounts;
		}

		/// <summary>
		/// Sets the route per account and the amounts for ungrouped accounts. For the first grouped
		/// account, or for an index instrument, it hands the whole decision to GroupOrderHandler.
		/// Any exception gives false, which PrepareOrders reports as canceled by the user.
		/// </summary>
		private bool CheckAccounts(List<GroupOperation> accs, double amount, double disclosedQty)
		{
			try
			{
				IInstrument instrument = Instrument;
				bool isIndex = dataManager.PortfolioSummary.IsPortfolioInstrument(instrument?.InstrumentDescription);

				if (!isIndex)
				{
					// For a non-index instrument, each account gets the instrument's RouteId in
					// lastSequence. The loop stops at the first account missing from the store,
					// leaving later ones unchanged. Without an instrument, accounts whose
					// lastSequence is still -1 are marked skipped.
					for (int i = 0; i < accs.Count; i++)
					{
						if (dataManager.AccountsStore.FindAccount(accs[i].AccountName) == null)
						{
							break;
						}

						if (instrument != null)
						{
							accs[i].lastSequence = instrument.RouteId;
						}
						else
						{
							if (accs[i].lastSequence == -1)
							{
								accs[i].IsSkipped = true;
							}
						}
					}
				}

				for (int i = 0; i < accs.Count; i++)
				{
					// The | operator evaluates both sides. For an index instrument the very first
					// account leads to the handler, whether or not it has a group.
					if (accs[i].Group != null | isIndex)
					{
						if (isIndex)
						{
							var indexRv = dataManager.PortfolioSummary.GetIndex(instrument?.InstrumentDescription);
							if (indexRv.Instruments.Count == 0)
							{
								// An index with no component instruments is refused with a warning
								// before the handler is asked.
								MessageBoxes.ShowMessage("Index doesn't contains any symbol!", "Trading not allowed for this index", PromptButtons.OK, PromptIcon.Warning, true, null, null, true);
								return false;
							}
						}

						// This returns on the first matching account. Accounts after it never get
						// SetAmounts here.
						return GroupOrderHandler?.Invoke(accs, accs[i], Instrument?.InstrumentDescription, Quantity, Instrument?.LotSize ?? default, OrderType, TimeInForce, ExpireDate, DisplayAmount, ProductType) ?? true;
					}

					// Ungrouped accounts before any grouped one get the amount, the disclosed
					// quantity and a factor of 1. PrepareOrders builds requests only from each
					// account's balances table.
					accs[i].SetAmounts(instrument?.InstrumentDescription, amount, disclosedQty, 1);
				}

				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Groups the requests by instrument key. The first request of each group carries the whole
		/// group, including itself, as ChildOrders and gets the callback. Example: requests for X,
		/// Y, X give two placements, X with two children and Y with one.
		/// </summary>
		private void SendGroupOrders(List<GroupOperation> accounts, List<OrderRequestMessage> mamGroupHashTableParams)
		{
			Dictionary<InstrumentDescription, List<OrderRequestMessage>> hashOrdersByInstr = new Dictionary<InstrumentDescription, List<OrderRequestMessage>>();

			foreach (var p in mamGroupHashTableParams)
			{
				var instr = p.Instrument;
				if (!hashOrdersByInstr.ContainsKey(instr))
				{
					hashOrdersByInstr.Add(instr, new List<OrderRequestMessage>());
				}
				hashOrdersByInstr[instr].Add(p);
			}

			foreach (var x in hashOrdersByInstr)
			{
				var p = x.Value[0];
				p.ChildOrders = x.Value;
				p.Venue = new ResultCallback(OrderCallBack);
				// Every batch goes out through the connection of the first listed account. The
				// account list must therefore be non-empty whenever requests exist.
				Account account = dataManager.AccountsStore.FindAccount(accounts[0].AccountName);
				if (account != null)
				{
					account.DataCache.ConnectionManager.PlaceOrder(p);
				}
			}
		}

		/// <summary>
		/// Captures the ticket as a style snapshot. Prices pass through ValueOrDefault with 0 and a
		/// decimal round trip. That cast keeps at most 15 significant digits, so
		/// 0.30000000000000004 becomes 0.3.
		/// </summary>
		public SeriesStyle CreateSnapshot()
		{
			SeriesStyle res = new SeriesStyle
			{
				Side = Side,
				Quantity = Quantity,
				Instrument = Instrument?.InstrumentDescription,
				Price = (double)(decimal)Utils.ValueOrDefault(Price, 0d),
				StopPrice = (double)(decimal)Utils.ValueOrDefault(StopPrice, 0d),
				TimeInForce = TimeInForce,
				OrderType = OrderType,
				Account = GetAccount(),
				ClientNumber = ClientNumber,
				ExternalId = ExternalId,
				DisplayAmount = DisplayAmount,
				BracketSettings = BracketSettings,
				ProductType = ProductType
			};

			// An expiry is copied only for time-in-force 11003 or 11005. Otherwise the snapshot
			// keeps its own default.
			if (TimeInForce == 11003 || TimeInForce == 11005)
			{
				res.ExpireDate = ExpireDate;
			}

			return res;
		}

		public bool Submit(object oneClickTrading = null, bool isAsyncSubmit = true, object owner = null)
		{
			// Each call starts from a fresh parameter set, so requests from an earlier submit are
			// never resent.
			var parameters = new SubmitParameters();
			var submitOrderParameters = PrepareOrders(parameters, oneClickTrading, owner);
			return Submit(submitOrderParameters, isAsyncSubmit);
		}

		/// <summary>
		/// Sends the prepared requests: ungrouped ones one by one, each with its own callback; a MAM
		/// group in batches per instrument (SendGroupOrders sets the callback on each batch). With
		/// no request prepared it reports illegal parameters.
		/// </summary>
		public bool Submit(SubmitParameters submitOrderParameters, bool isAsyncSubmit = true)
		{
			if (submitOrderParameters.Orders.Count == 0)
			{
				BusyChanged?.Invoke(false);
				StatusChanged?.Invoke(Localization2.Translate("general.trading.illegalOrderParameters"));
				return false;
			}

			if (!submitOrderParameters.IsGrouped)
			{
				foreach (var p in submitOrderParameters.Orders)
				{
					var acc = p.Account;
					if (isAsyncSubmit)
					{
						// The foreach variable is fresh on each pass, so each task places its own
						// request. The requests can reach the server in any order.
						Task.Run(() => acc.DataCache.ConnectionManager.PlaceOrder(p));
					}
					else
					{
						acc.DataCache.ConnectionManager.PlaceOrder(p);
					}
				}
			}
			else if (submitOrderParameters.Accounts.Count > 0)
			{
				// Group batches always go out on the thread pool, whatever isAsyncSubmit says.
				// With no accounts, nothing is sent and true is still returned.
				Task.Run(() => SendGroupOrders(submitOrderParameters.Accounts, submitOrderParameters.Orders));
			}

			// true means the requests were dispatched, not that they were placed. The outcome
			// comes through OrderCallBack.
			return true;
		}

		/// <summary>
		/// Runs the account checks, the time-in-force check, the user's confirmation and a session
		/// check, then adds one request for each account and instrument. Every early return hands
		/// back the same object, which may hold accounts but no requests; Submit then reports
		/// illegal parameters.
		/// </summary>
		public SubmitParameters PrepareOrders(SubmitParameters submitOrderParameters, object oneClickTrading = null, object owner = null)
		{
			if (TradeApplication.Instance.Connections.AllConnected)
			{
				MessageBoxes.ShowMessage(Localization2.Translate("panel.watchlist.cell.disconnected"), null);
				return submitOrderParameters;
			}

			StatusChanged?.Invoke(Localization2.Translate("general.confirmation") + "...");

			//приводим формат конфигурации счетов к линейному виду
			var accounts = GetAccounts();
			// Accounts are recorded before any check, so the caller sees them even after an early
			// return.
			submitOrderParameters.Accounts.AddRange(accounts);

			// The raw displayAmount field is passed, not the property. An unset ticket therefore
			// sends -1 instead of Quantity.
			if (!CheckAccounts(accounts, Quantity, displayAmount))
			{
				StatusChanged?.Invoke(Localization2.Translate("general.trading.canceledByUser"));
				return submitOrderParameters;
			}
			//--- определяем счет к которому привязано терминальное окно
			Account acc1 = GetAccount();
			//вылетаем если счет не будет найден
			if (acc1 == null)
				return submitOrderParameters;

			if (Instrument == null)
				return submitOrderParameters;

			if (OrderType != 10070)
			{
				// If the instrument's route is unknown, the time-in-force check is skipped. For
				// type 10076 from the chart, the order is blocked only when the route accepts the
				// time in force for neither 10073 nor 10030.
				Route oRoute = dataManager.OrdersStore.FindRouteByName(Instrument.RouteName);
				if (oRoute != null)
				{
					bool isNotAllowableTif;
					if (OrderType == 10076 && Origin == ActiveTradeManager.PlacedFrom.CHART_VISUAL)
						isNotAllowableTif = !oRoute.IsAllowableTif(TimeInForce, 10073) && !oRoute.IsAllowableTif(TimeInForce, 10030);
					else
						isNotAllowableTif = !oRoute.IsAllowableTif(TimeInForce, OrderType);

					if (isNotAllowableTif)
					{
						MessageBoxes.ShowMessage(Localization2.Translate("panels.visualTrading.TIFnotSupport"), null);
						return submitOrderParameters;
					}
				}
			}
			else
			{
				// Type 10070 skips the route check and validates its legs instead.
				if (!OrderExecutionHelper.ValidateOrderProperties(Legs))
					return submitOrderParameters;
			}

			if (OrderType == 10034)
			{
				// A missing trailing price is derived from Price, shifted in ticks for the side.
				// The setter may still turn it into null when the rule is off. Other types clear
				// it, so a value left from an earlier order is not sent.
				if (!TrailingStopPrice.HasValue)
				{
					TrailingStopPrice = (double)Utils.OffsetPriceByTicks(Instrument, acc1, Side, (decimal)Price, true);
				}
			}
			else
			{
				TrailingStopPrice = null;
			}

			(bool proceed, string algoProErrorString) = Confirm(oneClickTrading, accounts, acc1, Instrument, owner);

			if (!proceed)
			{
				StatusChanged?.Invoke(Localization2.Translate("general.trading.canceledByUser"));
				return submitOrderParameters;
			}

			// Only the first active connection is checked. With no active connections, the check
			// passes.
			if (TradeApplication.Instance.Connections.ActiveConnections.Count > 0)
			{
				if (TradeApplication.Instance.Connections.ActiveConnections[0].State != Connections.ConnectionState.CONNECTED)
				{
					MessageBoxes.ShowMessage(Localization2.Translate("panel.watchlist.cell.disconnected"), null);
					return submitOrderParameters;
				}
			}

			StatusChanged?.Invoke(Localization2.Translate("general.trading.preparingRequest"));

			//отображаем слайдер загрузки
			BusyChanged?.Invoke(true);

			// MAM
			bool isIndex = accounts.Count > 0 && accounts[0].Group != null;
			submitOrderParameters.IsGrouped = isIndex;

			int expressID = -1;
			if (isIndex)
			{
				// MAM
				expressID = new Random().Next();
			}

			//формируем сам ордер и отправляем его на выставление
			for (int i = 0; i < accounts.Count; i++)
			{
				// Skipped accounts are those CheckAccounts marked because no instrument or route
				// was known.
				if (accounts[i].IsSkipped)
				{
					continue;
				}

				var acc = dataManager.AccountsStore.FindAccount(accounts[i].AccountName);
				if (acc == null)
				{
					MessageBoxes.ShowMessage(Localization2.Translate("general.trading.unknownAccount"), Localization2.Translate("general.trading.tradeOperationError"), PromptButtons.OK, PromptIcon.Warning, true, null, null, true);
					continue;
				}


				Dictionary<InstrumentDescription, OrderQuantity> haTable = accounts[i].balances;

				foreach (InstrumentDescription currentInstrumentDescription in haTable.Keys)
				{
					// Route choice: a lastSequence from CheckAccounts wins. Otherwise the
					// instrument description's own route is used when the ticket instrument has a
					// route. Otherwise the ticket instrument's RouteId is used. Example:
					// lastSequence -1, instrument RouteId 7 and description RouteId 9 give 9.
					int orderRouteID = Instrument.RouteId;
					if (accounts[i].lastSequence != -1)
					{
						orderRouteID = accounts[i].lastSequence;
					}
					else if (Instrument.RouteId != -1)
					{
						orderRouteID = currentInstrumentDescription.RouteId;
					}

					// orderTif starts as Side and goes into the request's side position. A
					// positive entry in the account's counts for this instrument replaces it.
					int orderTif = Side;
					double lotSizeImmutable = 0;
					double bpWeight = 0;

					if (haTable.ContainsKey(currentInstrumentDescription))
					{
						// Amount and weight are taken as absolute values, so a balance of -3
						// becomes 3.
						lotSizeImmutable = System.Math.Abs(haTable[currentInstrumentDescription].Amount);
						bpWeight = System.Math.Abs(haTable[currentInstrumentDescription].Weight);

						if (accounts[i].counts.ContainsKey(currentInstrumentDescription))
						{
							if (accounts[i].counts[currentInstrumentDescription] > 0)
							{
								orderTif = accounts[i].counts[currentInstrumentDescription];
							}
						}
					}

					int timeInForce = TimeInForce;
					DateTime timeInForceDateTime = DateTime.MinValue;
					if (TimeInForce == 11003 || TimeInForce == 11005)
					{
						timeInForceDateTime = ExpireDate;
					}

					// A per-account time in force replaces both the ticket's value and its expiry,
					// even when the ticket's type has no expiry.
					if (accounts[i].TimeInForces.ContainsKey(currentInstrumentDescription))
					{
						timeInForce = accounts[i].TimeInForces[currentInstrumentDescription].TimeInForce;
						timeInForceDateTime = accounts[i].TimeInForces[currentInstrumentDescription].Time;
					}

					// A zero amount shows a warning for this account and adds no request. The loop
					// goes on with the next instrument.
					if (lotSizeImmutable == 0)
					{
						MessageBoxes.ShowMessage(Localization2.Translate("general.trading.account") + " " + acc.ToString() + "\n" + Localization2.Translate("general.trading.illegalAmount"), Localization2.Translate("general.trading.tradeOperationError"), PromptButtons.OK, PromptIcon.Warning, true, null, null, true);
					}
					else
					{
						var currentInstrument = dataManager.PortfolioStore.GetInstrument(currentInstrumentDescription);
						if (OrderType == 10031 && Spread == 0)
						{
							// A market order without spread is repriced for each instrument and
							// account, and the result is written into Price. After the loop, Price
							// holds the last quote read.
							Price = GetSpreadPrice(currentInstrument, orderTif, acc, QuoteValid.ValidForMarket);
						}

						ProductType productTypeCash = ProductType;
						if (accounts[i].ProductTypes.ContainsKey(currentInstrumentDescription))
						{
							productTypeCash = accounts[i].ProductTypes[currentInstrumentDescription];
						}

						// Only ungrouped requests get the callback here. Grouped ones receive it
						// in SendGroupOrders, one per instrument batch.
						var p = acc.DataCache.ConnectionManager.CreateOrderMessage(
							currentInstrument,
							orderTif,
							lotSizeImmutable,
							Price,
							StopPrice,
							timeInForce,
							OrderType,
							acc,
							orderRouteID,
							ClientNumber,
							Description,
							string.Empty,
							string.IsNullOrEmpty(ExternalId) ? "-1" : ExternalId,
							expressID,
							ExecutionMode,
							timeInForceDateTime,
							false,
							IsManual,
							Origin,
							Modifier,
							bpWeight,
							isIndex ? null : new ResultCallback(OrderCallBack),
							ParentOrder,
							Legs,
							BracketSettings,
							productTypeCash,
							Note,
							DisplayQuantity,
							Reference,
							TrailingStopPrice,
							null,
							algoProErrorString,
							null);
						submitOrderParameters.Orders.Add(p);

						// The processing status is sent only for a single account, once per
						// request built.
						if (accounts.Count == 1)
						{
							StatusChanged?.Invoke(Localization2.Translate("general.trading.processingRequset"));
						}
					}
				}
			}

			return submitOrderParameters;
		}

		/// <summary>
		/// Builds one request per entry for the given instrument, all sharing one random express
		/// id. It sends them as batches through the first entry's account. It returns true once the
		/// work is queued, and an empty list still returns true.
		/// </summary>
		public bool SubmitOrderList(object owner, IInstrument instrument, List<AccountBalance> orderDataInfoList)
		{
			if (TradeApplication.Instance.Connections.AllConnected)
			{
				MessageBoxes.ShowMessage(Localization2.Translate("panel.watchlist.cell.disconnected"), null);
				return false;
			}

			if (TradeApplication.Instance.Connections.ActiveConnections.Count > 0)
			{
				if (TradeApplication.Instance.Connections.ActiveConnections[0].State != Connections.ConnectionState.CONNECTED)
				{
					MessageBoxes.ShowMessage(Localization2.Translate("panel.watchlist.cell.disconnected"), null);
					return false;
				}
			}

			var ons = new List<OrderRequestMessage>();
			// One shared express id is used for the whole list.
			int expressID = new Random().Next();

			for (int i = 0; i < orderDataInfoList.Count; i++)
			{
				AccountBalance orderWrapper = orderDataInfoList[i];
				GeneratedOrder order = orderWrapper.ProductInfo;
				Account acc = orderWrapper.Account;

				// Each entry's GeneratedOrder fields go into the request positions as assigned
				// here. order.Price is used as both the quantity and the weight, and
				// order.Leverage takes the time-in-force position.
				int orderType = (int)order.Side;

				int orderRouteID = instrument.RouteId;
				int orderTif = order.OrderKind;
				double lotSizeImmutable = order.Price;
				double orderVolLots = order.Price;
				int direction = order.Leverage;
				var extTTLValue = Utils.GetExpireTime((int)order.Side, Utils.LastLoginTime, Utils.LastLogoutTime, Utils.LastReconnectTime, instrument);

				ProductType productTypeCash = orderWrapper.ProductType;

				bool forceIgnoreAlgoProControl = false;

				ResultCallback cbBuildDone = null;
				SpreadSettings algoProPinning = null;
				OrderTriggerState algoSetup = null;

				double? accMargin = null;

				string calcPriceComment = null;
				int? algoProErrorCode = null;
				string algoProErrorString = null;

				// The price comes from the live quote for the entry's account. The stop price is
				// always NaN, and no callback is attached.
				double sentPriceSavedOrder = GetSpreadPrice(instrument, orderTif, acc, QuoteValid.ValidForMarket);

				OrderRequestMessage p = acc.DataCache.ConnectionManager.CreateOrderMessage(
					   instrument,
					   orderTif,
					   lotSizeImmutable,
					   sentPriceSavedOrder,
					   Double.NaN,
					   direction,
					   orderType,
					   acc,
					   orderRouteID,
					   ClientNumber,
					   Description,
					   string.Empty,
					   string.IsNullOrEmpty(ExternalId) ? "-1" : ExternalId,
					   expressID,
					   ExecutionMode,
					   extTTLValue,
					   false,
					   forceIgnoreAlgoProControl,
					   Origin,
					   Modifier,
					   orderVolLots,
					   cbBuildDone,
					   algoProPinning,
					   Legs,
					   algoSetup,
					   productTypeCash,
					   calcPriceComment,
					   algoProErrorCode,
					   algoProErrorString,
					   accMargin,
					   null,
					   null,
					   null);

				ons.Add(p);
			}

			// An empty list gives a single entry with a null account name. SendGroupOrders then
			// has nothing to place.
			var orderAccounts = new List<GroupOperation> { new GroupOperation(orderDataInfoList.FirstOrDefault()?.Account?.AccountLogin, null, -1) };
			Task.Run(() => SendGroupOrders(orderAccounts, ons));

			return true;
		}

		/// <summary>
		/// Проверка параметров ордера
		/// </summary>
		/// <param name="sessionSettings">сессионные параметры (опция показывает форму в лотах или штуках инструмента)</param>
		/// <param name="priceRequired">показывает, нужно ли проверять, заполнена ли цена</param>
		/// <returns>Параметры правильные или нет</returns>
		public bool Prepare(ClientSettings sessionSettings, bool priceRequired = true)
		{
			// The confirmation is cleared first, so any failure below leaves it null. Confirm then
			// shows the wrong-order text.
			confirmation = null;

			IInstrument instrument = Instrument;
			if (instrument == null)
				return false;

			//определяем счет к которому привязано терминальное окно
			Account m_pAccount = GetAccount();
			if (m_pAccount == null)
				return false;

			// Type 10031 always takes its price from the market quote for the ticket's side, even
			// when priceRequired is false.
			if (OrderType == 10031)
				Price = GetSpreadPrice(instrument, Side, m_pAccount, QuoteValid.ValidForMarket);

			// Prepare fails only for type 10031 when a price is required, the spread is zero, the
			// instrument is not a portfolio index and no quote price exists.
			if ((priceRequired && OrderType == 10031)
				&& Spread == 0
				&& !dataManager.PortfolioSummary.IsPortfolioInstrument(instrument.InstrumentDescription)
				&& double.IsNaN(Price))
				return false;

			//проверяем введенные значения цены, количества
			confirmation = BuildConfirmation(instrument, sessionSettings);

			return true;
		}

		/// <summary>
		/// Заполнение ордера значениями из панели BasketOrder
		/// </summary>
		/// <param name="basketOrder">Заполненная панель BasketOrder</param>
		public void LoadBasketOrder(BasketOrder basketOrder)
		{
			// The basket account goes into GroupName. GetAccounts therefore reads it as a comma
			// list that may hold bracketed groups.
			GroupName = basketOrder.Account;
			Instrument = basketOrder.Instrument;
			Side = basketOrder.Operation;
			Quantity = (double)(decimal)basketOrder.Quantity;
			// Setting DisplayAmount directly replaces the -1 "not set" value with the basket's
			// disclosed quantity.
			DisplayAmount = basketOrder.DisclosedQty;

			if (basketOrder.Message != null)
			{
				Description = basketOrder.Message;
			}

			OrderType = basketOrder.OrderType;

			// Non-option instruments get their spread reset to 0. That also makes Prepare and
			// PrepareOrders reprice type 10031 from the quote.
			if (basketOrder.Instrument.InstrType != InstrumentTypeEnum.OPTIONS)
			{
				Spread = 0;
			}

			if (basketOrder.TimeInForce == 11003 || basketOrder.TimeInForce == 11005)
			{
				ExpireDate = basketOrder.ExpiryDate;
			}

			if (OrderType == 10033 || OrderType == 10073 || OrderType == 10076 || OrderType == 10060)
			{
				Price = basketOrder.Price;
				StopPrice = basketOrder.StopPrice;
			}
			else if (OrderType == 10034)
			{
				// For type 10034 the basket price is converted into a tick offset for the account
				// and side before it is stored as Price.
				Price = (double)Utils.TicksFromRoundedOffset(basketOrder.Instrument, basketOrder.CurrentAccount, basketOrder.Operation, (decimal)basketOrder.Price, false, false);
				StopPrice = basketOrder.StopPrice;
			}
			else
			{
				// Other types ask the session calendar for the order type's definition to compute
				// trigger prices. NaN inputs are sent as 0, and a missing condition price becomes
				// 0.
				OrderTypeBase bcp = TradeApplication.Instance.TradeManager.sessionCalendar.FindOrderType(OrderType);
				if (bcp != null)
				{
					OrderDetails bpParametersAcessor = new OrderDetails();
					bpParametersAcessor.TradingAccount = TradeApplication.Instance.TradeManager.AccountsStore.FindAccount(basketOrder.Account);
					bpParametersAcessor.Request = basketOrder.Instrument;
					bpParametersAcessor.Quantity = basketOrder.Operation;
					bpParametersAcessor.Fee = double.IsNaN(basketOrder.Price) ? decimal.Zero : (decimal)basketOrder.Price;
					bpParametersAcessor.Adjustment = double.IsNaN(basketOrder.StopPrice) ? decimal.Zero : (decimal)basketOrder.StopPrice;
					bcp.GetTriggerPrices(bpParametersAcessor, out decimal order_price, out decimal? cond_price);
					Price = (double)order_price;
					StopPrice = (double)cond_price.GetValueOrDefault();
				}
				else
				{
					Price = basketOrder.Price;
					StopPrice = Double.NaN;
				}
			}

			Modifier = basketOrder.StopSettings;
			TimeInForce = basketOrder.TimeInForce;

			if (basketOrder.TimeInForce == 11003 || basketOrder.TimeInForce == 11005)
			{
				ExpireDate = basketOrder.ExpiryDate;
			}

			BracketSettings = basketOrder.SlTpHolder;
			ProductType = basketOrder.ProductType;

			if (OrderType == 10070)
			{
				// For type 10070 the basket price is written into the "Price" entry of the
				// basket's properties before those properties become Legs.
				var valueByKey = DynProperty.FindProperty(basketOrder.Properties, "Price");
				if (valueByKey != null)
				{
					valueByKey.Value = basketOrder.Price;
				}
			}

			Legs = basketOrder.Properties;
		}

		/// <summary>
		/// Получение ордера, созданного по введённым в панели параметрам
		/// </summary>
		/// <returns></returns>
		public OrderRequestMessage CreateOrder()
		{
			Account m_pAccount = GetAccount();
			return m_pAccount.DataCache.ConnectionManager.CreateOrderMessage(Instrument, Side, Quantity, Price, StopPrice, TimeInForce, OrderType, m_pAccount, Instrument.RouteId, ClientNumber, Description, string.Empty, string.IsNullOrEmpty(ExternalId) ? "-1" : ExternalId, -1, ExecutionMode, ExpireDate, false, false, Origin, Modifier, DisplayAmount, null, ParentOrder, Legs, BracketSettings, ProductType, Note, DisplayQuantity, Reference, null, null, null, null);
		}

		/// <summary>
		/// Возвращает счет терминального окна
		/// </summary>
		/// <returns></returns>
		public Account GetAccount()
		{
			List<GroupOperation> acc = GetAccounts();
			Account m_Account = null;
			if (acc.Count > 0)
			{
				m_Account = dataManager.AccountsStore.FindAccount(acc[0].AccountName);
			}
			return m_Account;
		}

		/// <summary>
		/// Side 10001 reads the bid with spread, and any other side reads the ask. A null
		/// instrument, a missing quote or a NaN side gives NaN. The decimal round trip trims the
		/// result to at most 15 significant digits.
		/// </summary>
		public static double GetSpreadPrice(IInstrument ins, int m_lBuySell, Account acc, QuoteValid quoteValid = QuoteValid.Valid)
		{
			Quote1Message pLastQuote = ins?.GetLastQuote(quoteValid);

			if (pLastQuote == null)
			{
				return Double.NaN;
			}

			var lastPrice = m_lBuySell == 10001
				? pLastQuote.BidSpread(acc, ins)
				: pLastQuote.AskSpread(acc, ins);

			if (double.IsNaN(lastPrice))
			{
				return Double.NaN;
			}

			return (double)(decimal)lastPrice;
		}

		/// <summary>
		/// Проверка доступности TIF для ордера
		/// </summary>
		/// <param name="instrument">Объект инструмента</param>
		/// <param name="m_lOrdType">Тип ордера</param>
		/// <returns>true - если TIF поддерживается роутом или Index, false - в обратном случае</returns>
		public static bool IsTifAllowed(IInstrument instrument, int lTif, int m_lOrdType)
		{
			// Type 10070 allows every time in force except -1, 11004, 11005, 11006 and 11007, and
			// needs no instrument.
			if (m_lOrdType == 10070)
				return lTif != 11004 && lTif != -1 && lTif != 11005 &&
					   lTif != 11006 && lTif != 11007;

			if (instrument == null) return false;
			if (m_lOrdType == 0) return false;
			DataCache2 cache = instrument.DataCache;
			bool isIndex = cache.TradeConnection.PortfolioSummary.IsPortfolioInstrument(instrument.InstrumentDescription);

			// For an index, every distinct route of its component instruments must allow the pair,
			// and unknown routes are ignored. An index with no components, or one that is not a
			// portfolio instrument object, is refused.
			if (isIndex)
			{
				Trading.Orders.PortfolioInstrument indexCqh = instrument as Trading.Orders.PortfolioInstrument;
				if (indexCqh == null) return false;

				HashSet<Route> routes = new HashSet<Route>();
				foreach (IInstrument cqh in indexCqh.Instruments)
				{
					routes.Add(cache.RouteCache.FindRouteByName(cqh.RouteName));
				}
				bool allowableTif = routes.Count > 0;
				foreach (Route oRoute in routes)
				{
					if (oRoute != null)
					{
						allowableTif &= oRoute.IsAllowableTif(lTif, m_lOrdType);
					}
				}

				return allowableTif;
			}

			Route pRoute = cache.RouteCache.FindRouteByName(instrument.RouteName);
			// A single instrument is allowed only if its route is found and accepts the pair.
			return pRoute?.IsAllowableTif(lTif, m_lOrdType) == true;
		}

		/// <summary>The requests PrepareOrders builds for one Submit, and the accounts they go to.</summary>
		public class SubmitParameters
		{
			public List<OrderRequestMessage> Orders { get; set; } = new List<OrderRequestMessage>();
			/// <summary>
			/// Only PrepareOrders sets this flag. It makes Submit send the requests as batches
			/// through Accounts instead of one by one.
			/// </summary>
			public bool IsGrouped { get; internal set; } = false;
			/// <summary>Set by a caller that stages papers of several accounts; each request still goes on its own.</summary>
			public bool HasMultipleAccounts { get; set; } = false;
			/// <summary>
			/// Filled by PrepareOrders before any check. In grouped mode, its first entry picks the
			/// account used to send every batch.
			/// </summary>
			public List<GroupOperation> Accounts { get; set; } = new List<GroupOperation>();
		}
	}
}
