/*
 * Builds the advanced order entry panel, routes quotes for the selected instrument into it, and
 * submits orders from it. The constructor creates and styles the child controls and registers
 * handlers on the session's groups, instruments and data-change sources and on each product-type
 * cache; Dispose removes those same handlers, so anything added in one must be mirrored in the
 * other. Subscribe registers the panel as a quote listener on the selected instrument and pushes
 * its last quote through newQuote. newQuoteAction moves work onto the UI thread, filters out
 * quotes for other instruments and raises OnQuote. SubmitOrder checks the connection, validates,
 * copies the form into orderModel, then either hands a parameter table to an OnPlaceOrder
 * subscriber or falls back to the base submission.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;

using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.AdvancedStyle;

using AccountLookup;
using AppSettings;
using Calendar;
using Hints;
using Localization;
using Panels;
using Theming;
using Ui2;

namespace OrderEntry2
{
	[ControlName("AdvancedOE")]
	public partial class NewStyleOrderEntryPanel2 : OrderEntryBase, IQuoteListener, ILocalizable
	{
		private bool showMenu = true;
		private bool showAccount = true;
		private bool showSymbol = true;
		private bool showCounterparty = true;
		protected bool showTif = true;
		private AdvancedLabel tradingNotAvailableLabel = new AdvancedLabel();
		private Point hiddenPoint = new Point(-200, -200);
		private bool showRisks = true;
		private Color warningColor = Color.IndianRed;
		private bool slEnabled = true;
		private bool tpEnabled = true;
		private bool sllEnabled = true;
		private bool showProductType = true;
		private bool showDisclosedQty = true;
		private bool showSide = true;
		private bool showPrice = true;
		private bool showOrderType = true;
		private PlacedFrom placedFrom = PlacedFrom.ADVANCED_ORDER_ENTRY;
		private bool confirmOrders = true;
		private bool validatePrice = true;
		private bool showVwap = true;
		private Dictionary<int, ArrayList> groupItems = new Dictionary<int, ArrayList>();
		private ArrayList pendingItems = new ArrayList();

		/// <summary>
		/// The symbol lookup is built and added to Controls before InitializeComponent, so it is
		/// already in the collection when the designer controls are added; its minimum width is 47
		/// and its heights follow its own Height.
		/// </summary>
		public NewStyleOrderEntryPanel2(DataCache2 app, SessionSettings sessionSettings)
			: base(app, sessionSettings)
		{
			priceFormat = Utils.DefaultPriceFormat;
			productTypes = new List<ProductType>();
			symbolsLookup = new AdvancedSymbolLookup(app);
			symbolsLookup.DroppedDown = false;
			symbolsLookup.Location = new Point(73, 27);
			symbolsLookup.Margin = new Padding(2);
			symbolsLookup.MaximumSize = Size.Empty;
			symbolsLookup.MinimumSize = new Size(47, symbolsLookup.Height);
			symbolsLookup.Name = "symbolsLookup";
			symbolsLookup.Size = new Size(196, symbolsLookup.Height);
			symbolsLookup.TabIndex = 4;
			symbolsLookup.SymbolSelected += new SymbolEventHandler(OnInstrumentChanged);
			Controls.Add(symbolsLookup);
			InitializeComponent();
			usersLookup.MaximumSize = Size.Empty;
			orderModel.SetNewStyle(true);
			Font = ThemeManager.Current2().ThemePalette.Font_11_25px_regular;
			amountNumeric.Numeric.TradingNumeric = true;
			amountNumeric.Numeric.AllowMinus = false;
			amountNumeric.ValueChanged += new EventHandler(OnVolumeChanged);
			disclosedNumeric.SetTradingNumeric(true);
			disclosedNumeric.SetAllowMinus(false);
			// The disclosed quantity control exposes its handler through a getter and setter
			// rather than an event, so Delegate.Combine appends OnDisclosedQtyChanged to the
			// existing chain instead of replacing it.
			disclosedNumeric.SetValueChanged((EventHandler)Delegate.Combine(disclosedNumeric.GetValueChanged(), new EventHandler(OnDisclosedQtyChanged)));
			DoubleBuffered = true;
			ThemeChanged();
			InitializeSLTPControl();
			// Binds the model's SL/TP description to sltpControl, so it must follow
			// InitializeSLTPControl.
			orderModel.SlTpDescriptionProvider = new Func<string>(sltpControl.GetDescription);
			placeOrderButton.AdvancedButtonStyle = AdvancedButtonStyle.Primary;
			cancelButton.AdvancedButtonStyle = AdvancedButtonStyle.Secondary;
			orderModel.SetCacheFilter(new CacheFilter());
			// Dispose removes this callback with a new ActionCallback for the same method.
			CancelRequestObject.AddOnCancel(new ActionCallback(RefreshControlsSafe));
			Height = 600;
			hintProvider = new HintProvider(this);
			// Tooltips are not shown automatically; Populate refreshes them with UpdateTooltip.
			hintProvider.AutoShow = false;
			hintProvider.Start();
			InitializeMarginInfoControl();
			RefreshLotDescription();
			usersLookup.AllowEmptySelection = false;
			toAccountsLookup.AllowEmptySelection = false;
			slRiskValueLabel.CustomForeColor = Color.FromArgb(255, 80, 80);
			slLossValueLabel.CustomForeColor = Color.FromArgb(255, 80, 80);
			tpRiskValueLabel.CustomForeColor = Color.FromArgb(30, 170, 0);
			tpProfitValueLabel.CustomForeColor = Color.FromArgb(30, 170, 0);
			amountHint.Top = amountNumeric.Top;
			amountHint.Visible = false;
			UpdateControls();
			AddMenuNew();
			menuStrip.Renderer = ButtonImages.Instance();
			// These three session handlers are removed in Dispose in the same form.
			AppContext2.AppContext.CurrentUser().Session.GetGroupsCache().AddGroupsChangedHandler(new GroupsChangedHandler(UpdateGroupItems));
			AppContext2.AppContext.CurrentUser().Session.GetInstrumentsCache().AddInstrumentUpdateHandler(new InstrumentUpdateHandler(HandleInstrumentUpdate));
			AppContext2.AppContext.CurrentUser().Session.AddDataChangedHandler(new EventHandler<DataChangedEventArgs>(HandleDataChanged));
			Controls.Add(overlayPanel);
			overlayPanel.Visible = false;
			// The label is created again here and docked to fill the panel; BringToFront puts it
			// above every control added earlier, so showing it covers the whole entry form.
			tradingNotAvailableLabel = new AdvancedLabel();
			tradingNotAvailableLabel.Text = Localizer.GetString("panel.newOrderEntry.TradingCustomNotAvailable");
			tradingNotAvailableLabel.Font = ThemeManager.Current2().ThemePalette.Font_15px_bold;
			tradingNotAvailableLabel.TextAlignment = StringAlignment.Center;
			tradingNotAvailableLabel.WordWrap = true;
			tradingNotAvailableLabel.Visible = false;
			tradingNotAvailableLabel.Dock = DockStyle.Fill;
			tradingNotAvailableLabel.TabStop = false;
			Controls.Add(tradingNotAvailableLabel);
			tradingNotAvailableLabel.BringToFront();
			Localize();
			SetToolTips();
			// The risk details toggle and label appear only when the localization resource gives
			// this key a non-empty text, so the resource decides whether the feature is shown.
			bool riskDetailsVisible = !Localizer.IsEmpty("panel.newOrderEntry.riskDetailsLabel");
			riskDetailsToggle.Visible = riskDetailsVisible;
			riskDetailsLabel.Visible = riskDetailsVisible;
			InitializeMarketDataControl();
			// Each product-type cache refreshes the available product types when it updates;
			// Dispose unsubscribes them behind a null check.
			foreach (DataCache cache in cacheProvider.GetCaches())
			{
				cache.Updated += new Action(UpdateAvailableProductTypes);
			}
		}

		/// <summary>
		/// Setting the flag repaints the background and the toggle, so expand and collapse take
		/// effect at once.
		/// </summary>
		private bool RiskDetailsExpanded
		{
			get
			{
				return riskDetailsExpanded;
			}
			set
			{
				riskDetailsExpanded = value;
				UpdateBackground();
				riskDetailsToggle.Invalidate();
			}
		}

		private void CollapseRiskDetails(object sender, EventArgs e)
		{
			RiskDetailsExpanded = false;
		}

		private void ExpandRiskDetails(object sender, EventArgs e)
		{
			RiskDetailsExpanded = true;
		}

		/// <summary>
		/// Does no setup: base(app, sessionSettings) and all control wiring are skipped, so the
		/// fields the other members use stay unset.
		/// </summary>
		public NewStyleOrderEntryPanel2()
		{
		}

		public override void Populate()
		{
			// Nothing is refreshed while the session is disconnected, and no message is shown.
			if (!AppContext2.AppContext.CurrentUser().Session.IsConnected)
				return;
			if (hintProvider != null) hintProvider.UpdateTooltip();
			RefreshAccountsList();
			ResetPowerOfAttorneyCombo();
			ResetReceivedByCombo();
			// Counterparties are reloaded for the current instrument only when counterparties are
			// allowed.
			if(CounterpartyIsAllowed)
				PopulateCounterparties(counterpartyCombo, orderModel.Instrument);
			vwapControl?.ReverseConvertClick();
		}

		public virtual void newQuote(QuoteMessage message)
		{
			// Level 1 quotes are stored and passed to the SL/TP control at once, and Tick hands the
			// latest one to newQuoteAction; every other quote type goes through newQuoteAction here.
			if (message is Quote1Message)
			{
				// pendingQuote and lastLevel1Quote end up holding the same message.
				pendingQuote = lastLevel1Quote = (Quote1Message)message;
				sltpControl?.updateQuote(lastLevel1Quote);
			}
			else
				newQuoteAction(message);
		}

		//устанавливает фокус в зависимости от контрола и настроек
		public void FocusControl(string controlName = null)
		{
			if (controlName != null)
			{
				// A null name and an empty name both focus the instrument label; a name not listed
				// here changes nothing. SL, TP and SLL move focus only when the matching SL/TP
				// flag lets them.
				switch (controlName)
				{
					case "Quantity":
						amountNumeric.Focus();
						break;
					case "SL":
						if (slEnabled)
							sltpControl.FocusModificator(controlName);
						break;
					case "TP":
						if (tpEnabled)
							sltpControl.FocusModificator(controlName);
						break;
					case "SLL":
						if (slEnabled)
							sltpControl.FocusModificator(controlName);
						break;
					case "Price":
					case "StopPrice":
						PriceFocusHelper.FocusPrice(this, controlName);
						break;
					case "":
						instrumentLabel.Focus();
						break;
				}
			}
			else
			{
				instrumentLabel.Focus();
			}
		}

		public virtual void newQuoteAction(QuoteMessage message)
		{
			// Also catches calls queued by BeginInvoke that run after Dispose has set the flag.
			if(disposed)
			{
				return;
			}
			if(ComboHelper.UiThreadControl.InvokeRequired)
			{
				// BeginInvoke queues the same method with the same message on the UI thread and
				// returns at once, so the caller is never blocked and the second run passes this
				// check.
				ComboHelper.UiThreadControl.BeginInvoke(new NewQuoteCallback(newQuoteAction), new object[] { message });
				return;
			}
			// Exceptions from any step, OnQuote subscribers included, are caught and discarded.
			try
			{
				Instrument2 tradable = SelectedSymbol;

				// A quote is dropped only when both its tradable id and its quote route id differ
				// from the selected symbol's; a match on either lets it through.
				if (message != null
				    && message.TradableId != SelectedSymbol?.TradableId
				    && message.QuoteRouteId != SelectedSymbol?.QuoteRouteId)
					return;

				// A null message or no selected instrument clears lastValidQuote, but OnQuote
				// below is still raised.
				if(message == null || tradable == null)
				{
					lastValidQuote = null;
				}
				else if(message is Quote1Message)
				{
					Quote1Message message1 = (Quote1Message)message;
					if (trailingStopEnabled)
					{
						// With a trailing stop enabled, a quote with both Ask and Bid NaN makes
						// the panel check again whether a trailing stop is allowed for SL and
						// refresh its controls.
						if(double.IsNaN(message1.Ask) && double.IsNaN(message1.Bid))
						{
							IsAllowableTS_ForSL();
							UpdateInterface(InterfaceUpdateKind.P_PostCheck, null);
							UpdateControls();
						}
					}
					// An invalid level 1 quote reaches only the VWAP control: lastValidQuote keeps
					// its old value and OnQuote is not raised.
					if(!message1.IsValid)
					{
						if(vwapControl != null)
						{
							vwapControl.newQuote(message1);
						}
						return;
					}
					sltpControl?.updateQuote(message);
					lastValidQuote = message1;
				}
				// OnQuote is raised for valid level 1 quotes, for every other quote type and for
				// null messages.
				if(OnQuote != null)
				{
					OnQuote(this, message);
				}
			}
			catch
			{
			}
		}

		//убирает подписку на котировки
		protected void UnsubscribeQuotes()
		{
			// Removes the listener from subscribedSymbol, which may differ from the current
			// SelectedSymbol; with none recorded it does nothing.
			subscribedSymbol?.UnsubscribeListener(this, QuoteEvent.ALL);
		}

		protected virtual void Subscribe()
		{
			if(SelectedSymbol == null)
				return;
			SelectedSymbol.SubscribeListener(this, QuoteEvent.ALL);
			// Pushing the last quote of any validity right after subscribing fills the panel
			// without waiting for the next tick.
			newQuote(SelectedSymbol.GetLastQuote(QuoteValid.ANY));
		}

		public override void SubmitOrder()
		{
			//проверка наличия связи с сервером
			if (AppContext2.AppContext.CurrentUser().GetConnection().IsClosed())
			{
				OrderEntry.AdvancedMessageBox.ShowError(Localizer.GetString("panel.watchlist.cell.disconnected"), null);
				return;
			}
			// One order type code skips ValidateOrderInput entirely and another passes false as
			// its third flag; every other type runs all four checks.
			if (orderModel.OrderType != 10070)
				if (!ValidateOrderInput(true, true, !(orderModel.OrderType == 10031), true))
					return;

			// The form is copied into orderModel before OnBeforeSubmitOrder and the risk check
			// read from it.
			GetDataFromForm();

			OnBeforeSubmitOrder?.Invoke(orderModel.OrderType);

			try
			{
				//при выборе создавать SL\TP собираем нужную информацию
				Hashtable hash = orderModel.HasSlTpRisks(sideAction, false, orderType, useSlTp) ? orderModel.GetOppositeOperationSlTp() : null;

				if (OnPlaceOrder != null)
				{
					// Each entry already in the table is replaced with the model's current value;
					// pAcc is turned into its string form, and absent keys are not added.
					Hashtable hash2 = hash;
					if (hash2 != null && hash2.ContainsKey("pAcc"))
						hash2["pAcc"] = hash2["pAcc"].ToString();
					if (hash2 != null && hash2.ContainsKey("lVolume"))
						hash2["lVolume"] = orderModel.GetMVolume();
					if (hash2 != null && hash2.ContainsKey("confirmMessage"))
						hash2["confirmMessage"] = orderModel.GetConfirm();
					if (hash2 != null && hash2.ContainsKey("disClosedQty"))
						hash2["disClosedQty"] = orderModel.GetIQty();
					if (hash2 != null && hash2.ContainsKey("SlTpHolder"))
						hash2["SlTpHolder"] = orderModel.m_slTpResult;
					if (hash2 != null && hash2.ContainsKey("productType"))
						hash2["productType"] = orderModel.ProductType;

					hash2["advancedParameters"] = orderModel.AdvancedParameter;

					// displayOrdType is written only when a display order type is set and differs
					// from the real order type.
					if (displayOrderType != null && displayOrderType != orderType)
					{
						hash2["displayOrdType"] = displayOrderType.GetState();
					}
					OnPlaceOrder(null, hash2);
				}
				else
				{
					// Without an OnPlaceOrder subscriber the order is placed through the base
					// class, and only when the risk table exists. The cancel request is reset to
					// not waiting and attached to the table first.
					if(hash != null)
					{
						CancelRequestObject.SetCanBeWaitingCancel(false);
						CancelRequestObject.IsWaitingCancel = false;
						hash["CancelRequestObject"] = CancelRequestObject;
						SetPlaceFrom(hash);
						base.SubmitOrder();
						// Origin returns to DEFAULT after submission, so a later submission does
						// not keep this panel's origin.
						orderModel.Origin = (Charting.ActiveTradeManager.PlacedFrom)(int)(PlacedFrom.DEFAULT);
					}
				}
			}
			catch
			{
			}
		}

		private void ClearAmountSelection()
		{
			// Setting -1 clears the combo's selection; nothing happens when no value is selected.
			if(SelectedComboValue.HasValue)
				ComboHelper.SetSelectedValue(amountCombo, -1);
		}

		private void SelectFirstCounterparty()
		{
			// Index 0 is selected only when the combo is enabled.
			if(counterpartyCombo.Enabled)
				counterpartyCombo.SelectedIndex = 0;
		}

		protected virtual void SetPlaceFrom(Hashtable hash)
		{
			// Ladder panels (MarketDepthOrderEntry) report LADDER and all others
			// NEW_ORDER_ENTRY_PANEL; the value is cast through int from this enum to the charting
			// enum.
			orderModel.Origin = (Charting.ActiveTradeManager.PlacedFrom)(int)(this is MarketDepthOrderEntry ? PlacedFrom.LADDER : PlacedFrom.NEW_ORDER_ENTRY_PANEL);
		}

		protected override void Dispose(bool disposing)
		{
			// Set first so quote calls already queued on the UI thread return at once.
			disposed = true;
			UnsubscribeQuotes();

			if(accountData != null)
				accountData.RemoveChangedHandler(new Action(RefreshAccountData));
			if(CancelRequestObject != null)
			{
				CancelRequestObject.RemoveOnCancel(new ActionCallback(RefreshControlsSafe));
				CancelRequestObject = null;
			}
			if(tifButtonList != null)
			{
				tifButtonList.OnSameItemSelected -= new EventHandler(tiffButtonList_OnSameItemSelected);
			}
			// The close-on-OK handler is removed only when ControlsActive is true.
			if(ControlsActive)
				PlaceOrderRequested -= new HashtableEventHandler(CloseDialogWithOk);

			AppContext2.AppContext.CurrentUser().Session.GetGroupsCache().RemoveGroupsChangedHandler(new GroupsChangedHandler(UpdateGroupItems));
			AppContext2.AppContext.CurrentUser().Session.GetInstrumentsCache().RemoveInstrumentUpdateHandler(new InstrumentUpdateHandler(HandleInstrumentUpdate));
			AppContext2.AppContext.CurrentUser().Session.RemoveDataChangedHandler(new EventHandler<DataChangedEventArgs>(HandleDataChanged));
			if (cacheProvider != null && cacheProvider.GetCaches() != null)
			{
				foreach (DataCache cache in cacheProvider.GetCaches())
				{
					cache.Updated -= new Action(UpdateAvailableProductTypes);
				}
			}
			lastOrderData = null;
			lastRiskData = null;

			usersLookup?.Destroy();
			if(symbolsLookup != null)
				symbolsLookup.Dispose();
			toAccountsLookup?.Destroy();
			if(sltpControl != null)
			{
				sltpControl.Dispose();
				// Clearing the field makes later null-conditional calls such as
				// sltpControl?.updateQuote skip the disposed control.
				sltpControl = null;
			}

			// Designer components are disposed only when disposing is true; the other cleanup runs
			// either way.
			if(disposing)
				components?.Dispose();
			hintProvider?.Dispose();
			hintProvider = null;

			base.Dispose(disposing);
		}


		public override void Localize()
		{
			amountNumeric.GetNumericUpDown().SetCustomErrorHeader(Localizer.GetString("advancedNumeric.ErrorHeaderText"));
			disclosedNumeric.GuiNumericUpDown.SetCustomErrorHeader(Localizer.GetString("advancedNumeric.ErrorHeaderText"));

			typeLabel.Text = Localizer.GetString("panel.newOrderEntry.typePanel");

			powerOfAttorneyLabel.Text = Localizer.GetString("panel.newOrderEntry.PowerOfAttorney");
			receivedByLabel.Text = Localizer.GetString("panel.newOrderEntry.ReceivedBy");
			tifLabel.Text = Localizer.GetString("panel.newOrderEntry.tifPanel");
			productTypeLabel.Text = Localizer.GetString("panel.newOrderEntry.ProductType");
			sellSideCheckBox.Text = Localizer.GetString("panel.newOrderEntry.sellSideCheckBox");
			buySideCheckBox.Text = Localizer.GetString("panel.newOrderEntry.buySideCheckBox");
			sideLabel.Text = Localizer.GetString("panel.newOrderEntry.Side");
			amountPanel.Text = Localizer.GetString("panel.newOrderEntry.amountPanel");
			risksPanel.Text = Localizer.GetString("panel.newOrderEntry.risksPanel");
			ToolTipHelper.ToolTipService().SetToolTip(riskDetailsToggle, Localizer.GetString("panel.newOrderEntry.riskDetailsPanel"), false, false);
			if(tradingNotAvailableLabel != null)
				tradingNotAvailableLabel.Text = Localizer.GetString("panel.newOrderEntry.TradingCustomNotAvailable");

			placeOrderButton.Text = Localizer.GetString("panel.newOrderEntry.placeOrderButton");
			instrumentLabel.Text = Localizer.GetString("panel.newOrderEntry.instrumentLabel");
			accountLabel.Text = Localizer.GetString("panel.newOrderEntry.accountLabel");
			cancelButton.Text = Localizer.GetString("panel.newOrderEntry.cancelButton");
			// The cancel button is hidden when its localized text is empty.
			cancelButton.Visible = !Localizer.IsEmpty("panel.newOrderEntry.cancelButton");
			slRiskLabel.Text = Localizer.GetString("panel.newOrderEntry.risksParams.SLRisk");
			slApproxLossLabel.Text = Localizer.GetString("panel.newOrderEntry.risksParams.SLApproxLoss");
			tpRiskLabel.Text = Localizer.GetString("panel.newOrderEntry.risksParams.TPRisk");
			tpApproxProfitLabel.Text = Localizer.GetString("panel.newOrderEntry.risksParams.TPApproxProfit");
			setRisksLabel.Text = Localizer.GetString("panel.newOrderEntry.risksParams.Set");

			ToolTipHelper.ToolTipService().SetToolTip(usersLookup, Localizer.GetString("panel.newOrderEntry.usersLookup.ToolTip"), false, false);

			symbolsLookup.Localize();

			amountLabel.Text = Localizer.GetString("panel.newOrderEntry.amountLabel");
			disclosedLabel.Text = Localizer.GetString("panel.newOrderEntry.disclosedLabel");
			counterpartyLabel.Text = Localizer.GetString("panel.newOrderEntry.Counterparty");

			if(priceControl != null)
			{
				priceControl.Localize();
			}
			// Menu items are null-checked one by one, since each may not exist.
			if(copyPanelMenuItem != null)
				copyPanelMenuItem.Text = Localizer.GetString("panel.copypanel");
			if(chartMenuItem != null)
				chartMenuItem.Text = Localizer.GetString("panel.chart");
			if(level2MenuItem != null)
				level2MenuItem.Text = Localizer.GetString("panel.level2");
			if(optionsMenuItem != null)
				optionsMenuItem.Text = Localizer.GetString("panel.options");
			if(tradesMenuItem != null)
				tradesMenuItem.Text = Localizer.GetString("panel.trades");
			if(newMenuItem != null)
				newMenuItem.Text = Localizer.GetString("panel.menu.new");
			if(sltpControl != null)
			{
				sltpControl.Localize();
			}
			// The order state and both combos are reset at the end so their texts and items use
			// the new language.
			RefreshOrderState();
			ResetPowerOfAttorneyCombo();
			ResetReceivedByCombo();
			if(vwapControl != null)
			{
				vwapControl.Localize();	
			}
		}

		public override ArrayList Properties
		{
			get
			{
				// Saves the symbol code (empty when none is selected), the account selections and
				// panel visibility, then appends SL/TP, base and amount properties in that order.
				ArrayList properties = new ArrayList();
				try
				{
					properties.Add(new DynProperty("Symbol", symbolsLookup != null && symbolsLookup.SelectedInstrument != null ? NumberFormat.GetSymbolCode(symbolsLookup.SelectedInstrument) : "", 3, "property.hidden"));
					properties.Add(new DynProperty("Account", usersLookup.SelectedItems, 3, "property.hidden"));
					properties.Add(new DynProperty("ToAccount", toAccountsLookup.SelectedItems, 3, "property.hidden"));
					if(vwapControl != null)
					{
						properties.Add(new DynProperty("vwapPanelVisible", vwapControl.PanelVisible, 4, "property.hidden"));
					}
					properties.Add(new DynProperty("Level1PanelVisible", ShowAdvancedControls, 4, "property.hidden"));

					if(sltpControl != null)
					{
						properties.AddRange(sltpControl.Properties);
					}
					ArrayList arrayList = base.Properties;
					if(arrayList != null)
					{
						properties.AddRange(arrayList);
					}

					if (amountNumeric.PanelProperties != null)
					{
						properties.AddRange(amountNumeric.PanelProperties);
					}

					return properties;
				}
				catch(Exception ex)
				{
					Utils.LogException(ex, "NewStyleOrderEntryPanel::Properties");
				}
				return properties;
			}
		}
	}
}
