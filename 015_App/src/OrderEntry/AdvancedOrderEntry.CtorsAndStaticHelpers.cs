/*
 * Builds the advanced order entry panel and holds static helpers that fill its combo boxes, list
 * the order types open to an account, cancel orders and check trailing-stop rights. The main
 * constructor wires an order builder to the panel, creates the child controls and subscribes to
 * instrument, data, risk-plan, account and GUI-tick events. Quantity edits, leverage changes and
 * account checks ask for a margin recalculation. The GUI tick handler batches these requests and
 * runs at most one margin update per 20 ticks, unless a request is forced. The static helpers take
 * all their input as arguments or from the current user session, so they can run without a panel
 * instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using AccountLookup;
using Controls2;
using Core2;
using DateSelector;
using Instruments2;
using Pricing;
using OrderEntry2;
using OrderEntryControls;
using QuantityEnums;
using Resources;
using Screens;
using LorbeVik.Cache.Instruments;
using AccountFilter = TradeHistory.AccountFilter;
using OrderParams = OrderTypes.OrderTypeBase;
using ApplicationHost = Charting.UserSession;
using TradeOrder = OrderTypes.ProtectiveOrder;
using OrderTypeFilter = OrderSupport.OrderDialogs;

namespace OrderEntry
{
    [ScreenName("AdvancedOE")]
    public partial class AdvancedOrderEntry : UserControl, IQuoteListener, Resources.ITopBaseControlCommandReceiver,
        Resources.ISecurityChanger, Resources.ICCYPairSubscriberBasePanel, App.Shared.ICommandHandler<AdvancedComboBoxCommand>,
        IChartQuantityHost, Resources.IPropertyProvider, CellBase, App.Panels.ChartSymbol
    {
        /// <summary>
        /// Setup order matters here: the order builder is created before its handlers are attached,
        /// the symbol lookup is added before InitializeComponent runs, and the margin info control
        /// is built only once the builder exists, because it takes the builder as an argument.
        /// </summary>
        public AdvancedOrderEntry(ApplicationHost app, SessionSettings sessionSettings)
        {
            this.isAutoRefreshEnabled = true;
            this.isQuantityLocked = true;
            this.isPriceLocked = true;
            this.isStopLossEnabled = true;
            this.paramListsByOrderType = new Dictionary<int, ArrayList>();
            // The shared price calculator uses the Utils calculation type with an offset of 2.0;
            // both constructors set it up the same way.
            PriceCalculator calculator = new PriceCalculator();
            calculator.SetCalculationType(PriceCalculator.CalculationType.Utils);
            calculator.SetOffset(2.0);
            this.priceCalculator = calculator;
            this.advancedParamList = new ArrayList();
            this.isTakeProfitEnabled = true;
            this.isTrailingStopEnabled = true;
            this.isBreakEvenEnabled = true;
            this.isOcoEnabled = true;
            this.isAdvancedQuantityVisible = true;
            this.isAdvancedPriceVisible = true;
            this.isAdvancedExpiryVisible = true;
            this.isAdvancedDurationVisible = true;
            this.isAdvancedCommentVisible = true;
            this.canShowLimitButton = true;
            this.canShowMarketButton = true;
            this.careModeEnabled = true;
            this.otherTradingAllowed = true;
            this.settingEnabled18 = true;
            this.settingEnabled19 = true;
            // Each panel instance gets a fresh id from GuidFactory, so two open panels can be told
            // apart.
            this.instanceId = GuidFactory.NewGuid();
            this.app = app;
            this.sessionSettings = sessionSettings;
            this.OrderEntryState = new OrderBuilder(this.app);
            // The builder calls back into this panel to confirm group orders and block controls,
            // and it uses OrderDialogs.ShowOrderDialog for group order dialogs.
            this.OrderEntryState.GroupConfirmHandler += this.ConfirmOrderForAccounts;
            this.OrderEntryState.GroupOrderHandler += OrderTypeFilter.ShowOrderDialog;
            this.OrderEntryState.SetBlockHandler(this.SetControlsBlocked);
            // sessionSettings may be null; in that case the panel does not rebuild itself when
            // order entry settings change.
            if (this.sessionSettings != null)
            {
                this.sessionSettings.GetOrderEntrySettings().AddChangedHandler(this.ResetInterface);
            }
            this.DoubleBuffered = true;
            this.currentDisplayMode = Utils.DefaultDisplayMode;
            // The symbol lookup is made in code and added to Controls before InitializeComponent,
            // with fixed location, size and a tab index of 4; a symbol change in it goes to
            // ApplySymbolChange.
            this.symbolsLookup = new AdvancedSymbolLookup(app, TradeHistory.SubscriptionFlags.OrderEntry, this);
            this.symbolsLookup.Location = new Point(73, 27);
            this.symbolsLookup.Margin = new Padding(2);
            this.symbolsLookup.MaximumSize = Size.Empty;
            this.symbolsLookup.MinimumSize = new Size(47, this.symbolsLookup.Height);
            this.symbolsLookup.Name = "symbolsLookup";
            this.symbolsLookup.Size = new Size(196, this.symbolsLookup.Height);
            this.symbolsLookup.TabIndex = 4;
            this.symbolsLookup.SymbolChanged += this.ApplySymbolChange;
            base.Controls.Add(this.symbolsLookup);
            this.InitializeComponent();
            this.AccountList.MaximumSize = Size.Empty;
            // SilentGroupOrder is switched on after InitializeComponent, once the designer-built
            // controls exist.
            this.OrderEntryState.SilentGroupOrder = true;
            this.Font = AppContext2.Instance.GetFonts().GetDefaultFont();
            // Runs with no default reset and without applying the parameter table, so only the
            // quantity mode and layout are set at this point.
            this.UpdateQuantityStyle(DefaultValueUpdate.None, false);
            this.lotsInput.IsQuantityEnabled = true;
            this.lotsInput.IsCalculatorEnabled = false;
            // Both validated handlers are attached in this order, so a validated quantity is
            // handled by OnQuantityChanged before OnSubmitStateChanged sees it.
            this.lotsInput.InputValidated += this.OnQuantityChanged;
            this.lotsInput.InputValidated += this.OnSubmitStateChanged;
            this.lotsInput.TypeChanged += this.QtyControl_QuantityTypeChanged;
            this.lotsInput.TypeChanged += this.HandleAccountErrorState;
            this.disclosedQtyNumeric.SetHasErrorTooltip(true);
            this.disclosedQtyNumeric.ShowControlButtons = false;
            AdvancedControls.NumericControl input = this.disclosedQtyNumeric;
            // Delegate.Combine appends OnLotAmountChanged to the handler chain the numeric control
            // already has, instead of replacing it.
            input.SetValueChangedHandler((EventHandler)Delegate.Combine(input.GetValueChangedHandler(), new EventHandler(this.OnLotAmountChanged)));
            this.dataSourceControl = new DataSourceControl(this.IsAdvancedExpiryVisible);
            this.dataSourceControl.Name = "dataSourceControl";
            this.dataSourceControl.Visible = false;
            // The data source's state change (source picked or switched off) asks for a refresh.
            this.dataSourceControl.StateChanged += new EventHandler(this.OnRefreshRequested);
            base.Controls.Add(this.dataSourceControl);
            this.advancedConditionsControl = new LeverageListControl();
            this.advancedConditionsControl.Visible = false;
            // A leverage change forces a recalculation, so the next GUI tick runs the margin
            // update without waiting out the 20-tick throttle.
            this.advancedConditionsControl.LeverageChanged += delegate (object s, EventArgs e)
            {
                this.RequestRecalculation(true);
            };
            base.Controls.Add(this.advancedConditionsControl);
            this.overnightExecutionControl = new OvernightExecutionControl();
            this.overnightExecutionControl.Name = "overnightExecutionControl";
            this.overnightExecutionControl.Checked = Utils.DefaultExecutionMode;
            this.overnightExecutionControl.Visible = false;
            base.Controls.Add(this.overnightExecutionControl);
            // The theme is applied only after the data source, leverage and overnight controls
            // have been added, so they pick up its colours too.
            this.ThemeChanged();
            this.lotsInput.TabIndex = 6;
            base.Controls.Add(this.lotsInput);
            this.InitializeSLTPControl(this.SLTPMode);
            this.placeOrderButton.Style = AdvancedButtonStyle.Buy;
            // The cancel request is handed to the builder first and then read back through
            // CancelRequestObject; when it completes, the controls are refreshed.
            this.OrderEntryState.SetCancelRequest(new CancelRequest());
            this.CancelRequestObject.SetCompletedHandler(this.RefreshControlsSafely);
            base.Height = 600;
            // The margin info block over the entry's own order (its builder) and session settings.
            this.marginInfoControl = new MarginInfoControl(sessionSettings, this.OrderEntryState);
            this.marginInfoControl.IsShown = false;
            // The panel enters the loading state before the margin info control is set up, and
            // UpdateControls runs both before and after the account list is made read-only, so
            // every control state is recomputed with the final settings.
            this.SetLoadingState(true);
            this.InitializeMarginInfoControl();
            this.UpdateControls();
            this.InitializeMarginInfoControlState();
            this.AccountList.IsEditable = false;
            this.UpdateControls();
            // The panel listens to the session's instrument cache and data changes, and to
            // risk-plan and account changes of every data cache the host returns.
            global::Charting.UserSession.Current.DCache.OnUpdateInstrumentEvent += this.OnInstrumentUpdated;
            global::Charting.UserSession.Current.AddDataChangedHandler(this.OnDataChanged);
            this.Localize();
            // The risk details panel stays visible unless its localization key is marked hidden.
            bool visible = !Localizer.IsHidden("panel.newOrderEntry.riskDetailsLabel");
            this.riskDetailsPanel.Visible = visible;
            this.InitializeMarketDataControl();
            foreach (TradeHistory.DataCache2 dataCache in this.app.GetDataCaches())
            {
                dataCache.RiskPlanChanged += this.OnRiskPlanChanged;
                dataCache.AccountChanged += this.OnAccountUpdated;
            }
            // Margin updates are driven from MainForm's GuiTick1, so they run on the UI tick and
            // not on each change.
            MainForm.Instance.GuiTick1 += this.FlushPendingUpdates;
        }

        /// <summary>
        /// Throttles margin updates: each tick raises the counter, and the update runs only on
        /// every 20th tick or at once when a forced request is waiting. For example, with a normal
        /// pending request, ticks 1 to 19 return early, tick 20 resets the counter to 0 and calls
        /// UpdateMargin. If nothing is pending on tick 20, the counter is still reset and no update
        /// runs.
        /// </summary>
        private void FlushPendingUpdates()
        {
            this.counter++;
            if (this.counter < 20 && !this.recalculationForced)
            {
                return;
            }
            this.counter = 0;
            if (!this.recalculationPending && !this.recalculationForced)
            {
                return;
            }
            this.recalculationPending = false;
            this.recalculationForced = false;
            this.UpdateMargin(this.BuildMarginParameters());
        }

        private void HandleAccountErrorState()
        {
            // Only order types 10031 and 10034 ask for a recalculation here, and it is not forced,
            // so it waits for the next throttled tick.
            if (this.OrderEntryState.OrderType == 10031 || this.OrderEntryState.OrderType == 10034)
            {
                this.RequestRecalculation(false);
            }
        }

        /// <summary>
        /// Quantity is re-evaluated only when an instrument is set; the order types, interface and
        /// control states are refreshed in every case, in that order.
        /// </summary>
        protected virtual void QtyControl_QuantityTypeChanged()
        {
            if (this.OrderEntryState.Instrument != null)
            {
                this.OnQuantityChanged(null, EventArgs.Empty);
            }
            this.RefreshOrderTypes();
            this.UpdateInterface(DefaultValueUpdate.Unchanged);
            this.UpdateControls();
        }

        /// <summary>
        /// The quantity mode is RiskAmount whenever the order type is disabled; otherwise it is
        /// CashQuantity only when the risk plan allows cash trading for the selected account,
        /// symbol and product type.
        /// </summary>
        protected virtual void UpdateQuantityStyle(DefaultValueUpdate updateToDefaultValue = DefaultValueUpdate.None, bool applyControlsParams = false)
        {
            if (!this.IsOrderTypeEnabled)
            {
                this.lotsInput.QuantityMode = QuantityMode.RiskAmount;
            }
            else
            {
                // When OrderEntryState is null, Utils.DefaultProductType is used for the cash
                // check.
                this.lotsInput.QuantityMode = (RiskPlan.GetIsCashTradingAllowed(this.SelectedAccount, this.SelectedSymbol, this.OrderEntryState?.ProductType ?? Utils.DefaultProductType) ? QuantityMode.CashQuantity : QuantityMode.RiskAmount);
            }
            // The parameter table is rebuilt from the builder's current account, instrument, order
            // type and product type only on request, and it then applies the given default-value
            // rule.
            if (applyControlsParams)
            {
                this.ApplyControlsParamsTable(this.CreateParamSettings(this.OrderEntryState.AccountName, this.OrderEntryState.Instrument, this.OrderEntryState.OrderType, this.OrderEntryState.ProductType), updateToDefaultValue);
            }
            this.lotsInput.PerformLayout();
            this.UpdateControls();
        }

        /// <summary>
        /// Runs the full constructor first, then sets the lookup's default-selection flag only if
        /// the lookup and its data provider exist.
        /// </summary>
        public AdvancedOrderEntry(ApplicationHost app, SessionSettings sessionSettings, bool useDefaultSymbolLookupSelection) : this(app, sessionSettings)
        {
            bool flag = this.symbolsLookup?.DataProvider != null;
            if (flag)
            {
                this.symbolsLookup.DataProvider.UseDefaultSelection = useDefaultSymbolLookupSelection;
            }
        }
        /// <summary>
        /// Sets the same default flags, parameter list and price calculator as the main
        /// constructor, but leaves the host, session settings, order builder and all child controls
        /// unset and does not call InitializeComponent.
        /// </summary>
        public AdvancedOrderEntry()
        {
            this.isAutoRefreshEnabled = true;
            this.isQuantityLocked = true;
            this.isPriceLocked = true;
            this.isStopLossEnabled = true;
            this.paramListsByOrderType = new Dictionary<int, ArrayList>();
            PriceCalculator calculator = new PriceCalculator();
            calculator.SetCalculationType(PriceCalculator.CalculationType.Utils);
            calculator.SetOffset(2.0);
            this.priceCalculator = calculator;
            this.advancedParamList = new ArrayList();
            this.isTakeProfitEnabled = true;
            this.isTrailingStopEnabled = true;
            this.isBreakEvenEnabled = true;
            this.isOcoEnabled = true;
            this.isAdvancedQuantityVisible = true;
            this.isAdvancedPriceVisible = true;
            this.isAdvancedExpiryVisible = true;
            this.isAdvancedDurationVisible = true;
            this.isAdvancedCommentVisible = true;
            this.canShowLimitButton = true;
            this.canShowMarketButton = true;
            this.careModeEnabled = true;
            this.otherTradingAllowed = true;
            this.settingEnabled18 = true;
            this.settingEnabled19 = true;
        }

        /// <summary>
        /// Returns null when the account or instrument is null; otherwise the balance comes from a
        /// name lookup on the account.
        /// </summary>
        private static AssetBalance GetAssetBalanceForAccount(Account account, Trading.Orders.IInstrument instrument)
        {
            bool flag = account == null || instrument == null;
            AssetBalance result;
            if (flag)
            {
                result = null;
            }
            else
            {
                // For multi-asset (cash) accounts, the balance is looked up by the instrument's Exp2 asset.
                // Every other account type uses its base currency.
                result = ((account.AccountType == AccountType.MultiAsset) ? account.GetAssetBalanceByName(instrument.Exp2) : account.GetAssetBalanceByName(account.Currency));
            }
            return result;
        }

        /// <summary>
        /// Operation is compared only with 10000; any other value on a multi-asset account, other
        /// than a future or option, reads the Exp1 balance.
        /// </summary>
        protected static AssetBalance GetAssetBalanceForOperation(Account account, Trading.Orders.IInstrument instrument, int Operation)
        {
            bool flag = account == null || instrument == null;
            AssetBalance result;
            if (flag)
            {
                result = null;
            }
            else
            {
                // For multi-asset (cash) accounts, side 10000 or any future or option uses the Exp2 asset, and
                // every other case uses Exp1. Non-cash accounts always use the base currency.
                result = ((account.AccountType == AccountType.MultiAsset) ? ((Operation == 10000 || instrument.isFutureOrOption()) ? account.GetAssetBalanceByName(instrument.Exp2) : account.GetAssetBalanceByName(instrument.Exp1)) : account.GetAssetBalanceByName(account.Currency));
            }
            return result;
        }

        /// <summary>
        /// Used as the result callback for the cancel request in CancelNearestPricedOrders, so it
        /// shows the message text of the result it gets.
        /// </summary>
        protected static void ShowParameterMessage(Connections.OrderResult parameter)
        {
            global::Dialogs.MessageBoxes.ShowMessage(parameter.Message); // the logic's common message box (ConfirmationParameters hands it the program's)
        }

        /// <summary>
        /// Clears the combo, refills it from ReceivedByOptions in its given order and selects the
        /// first entry.
        /// </summary>
        internal static void PopulateComboItems(AdvancedComboBox receivedByCombobox)
        {
            receivedByCombobox.Items.Clear();
            foreach (Utils.ComboItem item in global::Trading.Orders.ReceivedByOptions.GetReceivedByItems())
            {
                receivedByCombobox.Items.Add(item);
            }
            // Setting SelectedIndex to 0 assumes the received-by list has at least one item. With an
            // empty list the assignment throws.
            receivedByCombobox.SelectedIndex = 0;
        }

        /// <summary>
        /// The instrument is cast straight to CachedInstrument to reach its data cache, so any
        /// non-null instrument passed here must be one.
        /// </summary>
        internal static void PopulateCounterpartiesCombo(AdvancedComboBox cmbox, Trading.Orders.IInstrument instr)
        {
            cmbox.Items.Clear();
            // A null instrument, an EVENT instrument, no route found or a route with no
            // counterparties all leave the combo empty with nothing selected.
            if (!(instr == null) && instr.InstrType != InstrumentTypeEnum.EVENT)
            {
                Route route = ((CachedInstrument)instr).DataCache?.RouteCache?.FindRouteById(instr.RouteId);
                if (route != null)
                {
                    if (route.Counterparties.Count != 0)
                    {
                        // A blank entry with a null value comes first and is selected, so no
                        // counterparty is picked by default; each counterparty name is used as
                        // both text and value.
                        cmbox.Items.Add(new Utils.ComboItem(string.Empty, null));
                        List<Utils.ComboItem> list = route.Counterparties.Select((string c) => new Utils.ComboItem(c, c)).ToList<Utils.ComboItem>();
                        cmbox.Items.AddRange(list);
                        cmbox.SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// The first entry is always the translated "None" choice with value "-1", followed by one
        /// entry per power-of-attorney mapping for the account.
        /// </summary>
        internal static void PopulatePowerOfAttorneyCombo(AdvancedComboBox powerOfAttorneyCombobox, Account account)
        {
            powerOfAttorneyCombobox.Items.Clear();
            powerOfAttorneyCombobox.Items.Add(new Utils.ComboItem(Charting.Localization2.Translate("panel.newOrderEntry.PowerOfAttorney.None"), "-1"));
            foreach (KeyValuePair<string, string> keyValuePair in global::OrderTypes.PowerOfAttorneyService.GetPoaUserMap(account))
            {
                powerOfAttorneyCombobox.Items.Add(new Utils.ComboItem(keyValuePair.Key, keyValuePair.Value));
            }
            // The combo is enabled only when at least one mapping was added besides "None", and
            // "None" is selected each time.
            powerOfAttorneyCombobox.Enabled = (powerOfAttorneyCombobox.Items.Count > 1);
            powerOfAttorneyCombobox.SelectedIndex = 0;
        }

        /// <summary>
        /// Rewrites the text of TIF entries with values 11003 or 11005 to show the given date; a
        /// default DateTime leaves the combo untouched, as do items that are not ComboItem.
        /// </summary>
        internal static void AppendTifDatesToCombo(DateTime dateTime, AdvancedComboBox comboBoxTIF)
        {
            bool flag = dateTime == default(DateTime);
            if (!flag)
            {
                for (int i = 0; i < comboBoxTIF.Items.Count; i++)
                {
                    bool flag2 = comboBoxTIF.Items[i] is Utils.ComboItem;
                    if (flag2)
                    {
                        Utils.ComboItem comboItem = (Utils.ComboItem)comboBoxTIF.Items[i];
                        // Each ComboItem value must be a boxed int, since it is unboxed directly.
                        int num = (int)comboItem.value;
                        bool flag3 = num == 11003 || num == 11005;
                        if (flag3)
                        {
                            List<int> list = new List<int>(Charting.ActiveTradeManager.TifCodes);
                            // The label is rebuilt only when the value appears in
                            // the TIF codes (Charting.ActiveTradeManager.TifCodes); its name sits at the same index of
                            // Charting.ActiveTradeManager.TifNames, and "property." + name is its text key.
                            int num2 = list.IndexOf(num);
                            bool flag4 = num2 != -1;
                            if (flag4)
                            {
                                // Code 11003 shows only the short date, while 11005 shows the full
                                // date and time from ToString, both in the current culture.
                                string arg = (num == 11003) ? dateTime.ToShortDateString() : dateTime.ToString();
                                comboItem.Text = string.Concat(Charting.Localization2.Translate("property." + Charting.ActiveTradeManager.TifNames[num2]), " ", arg);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies only when the selected item is a ComboItem with code 11003 or 11005; the popup
        /// opens at the combo's screen position and is told whether the code is 11005.
        /// </summary>
        public static void ApplyExpireTimeToTif(AdvancedComboBox tifsCombo, ref DateTime expireTime, Form ParentForm)
        {
            Utils.ComboItem comboItem = (((tifsCombo != null) ? tifsCombo.SelectedItem : null) as Utils.ComboItem);
            if (!(comboItem == null))
            {
                int num = (int)comboItem.value;
                if (num == 11003 || num == 11005)
                {
                    // The combo must have a parent here, as its location is mapped through the
                    // parent to screen coordinates.
                    DateTime dateTime = GtdDateSelectorPopup.SelectDate(expireTime, true, ParentForm, tifsCombo.Parent.PointToScreen(tifsCombo.Location), num == 11005);
                    string arg = (num == 11003) ? dateTime.ToShortDateString() : dateTime.ToString();
                    // The chosen date is written back through the ref parameter before the label
                    // is rebuilt, so the caller gets the new expiry even when the code is not in
                    // TifCodes.
                    expireTime = dateTime;
                    List<int> list = new List<int>(Charting.ActiveTradeManager.TifCodes);
                    int num2 = list.IndexOf(num);
                    bool flag = num2 != -1;
                    if (flag)
                    {
                        comboItem.Text = string.Concat(Charting.Localization2.Translate("property." + Charting.ActiveTradeManager.TifNames[num2]), " ", arg);
                    }
                    // Refresh repaints the combo so the new label shows at once.
                    tifsCombo.Refresh();
                }
            }
        }

        /// <summary>
        /// Returns an empty list when the account is null or the session has no order types;
        /// otherwise the list keeps the order in which GetAll yields the order types.
        /// </summary>
        public static List<int> GetAvailableOrderTypeIds(Account account, Trading.Orders.IInstrument instrument, bool isProtectedOrdersMode, bool checkSession, OrderEntryPanelKind orderEntryPanelType, bool isCashTrading)
        {
            bool flag = account == null;
            List<int> result;
            if (flag)
            {
                result = new List<int>();
            }
            else
            {
                List<int> list = new List<int>();
                bool flag2 = global::Charting.UserSession.Current.OrderTypes == null;
                if (flag2)
                {
                    result = list;
                }
                else
                {
                    foreach (KeyValuePair<string, OrderParams> keyValuePair in global::Charting.UserSession.Current.OrderTypes.GetAll())
                    {
                        // In cash trading, order types that LotLimits says do not support cash are
                        // skipped before any availability check.
                        bool flag3 = isCashTrading && !Trading.Orders.LotLimits.SupportsCash(keyValuePair.Value.OrderTypeId);
                        if (!flag3)
                        {
                            // A fresh validation context is built for each order type, carrying
                            // the account, instrument, panel kind and protected-orders mode;
                            // checkSession is passed in as its IsVisible flag.
                            OrderValidationContext context = new OrderValidationContext
                            {
                                TradingAccount = account,
                                Request = instrument
                            };
                            context.SetPanelType(orderEntryPanelType);
                            context.SetProtectedOrdersMode(isProtectedOrdersMode);
                            context.IsVisible = checkSession;
                            OrderValidationContext state = context;
                            bool flag4 = keyValuePair.Value.IsAvailable(state);
                            if (flag4)
                            {
                                list.Add(keyValuePair.Value.OrderTypeId);
                            }
                        }
                    }
                    result = list;
                }
            }
            return result;
        }

        /// <summary>
        /// Cancels the orders of the given account and side on the instrument whose price lies
        /// closest to the instrument's last price, and cancels every order tied at that closest
        /// distance.
        /// </summary>
        public static void CancelNearestPricedOrders(Trading.Orders.IInstrument instrument, Account account, int buySell, PlacedFrom panel)
        {
            Trading.Orders.IInstrument inst = CachedInstrument.Resolve(instrument);
            double lastPrice = inst.Level1.getLastPrice(account, true);
            // With no last price (NaN), nothing is cancelled.
            bool flag = double.IsNaN(lastPrice);
            if (!flag)
            {
                // Orders are matched against the resolved instrument, not the one passed in, along
                // with the same account and side.
                List<OrderTypes.ProtectiveOrder> list = global::Charting.UserSession.Current.GetTradingCache().GetOrders().Where(delegate(OrderTypes.ProtectiveOrder order)
                {
                    TradeOrder tradeOrder = (TradeOrder)order;
                    return tradeOrder.GetInstrument() == inst && tradeOrder.GetAccount() == account && tradeOrder.GetSide() == buySell;
                }).ToList();
                List<string> ids = new List<string>();
                bool flag2 = list.Count > 0;
                if (flag2)
                {
                    // The distance is the absolute gap between order price and last price. For
                    // example, with a last price of 100 and orders at 101, 99 and 103, the
                    // distances are 1, 1 and 3, so the first two ids are kept.
                    double num = (((TradeOrder)list[0]).GetPrice() > lastPrice) ? (((TradeOrder)list[0]).GetPrice() - lastPrice) : (lastPrice - ((TradeOrder)list[0]).GetPrice());
                    ids.Add(((TradeOrder)list[0]).GetId());
                    for (int i = 1; i < list.Count; i++)
                    {
                        double num2 = (((TradeOrder)list[i]).GetPrice() > lastPrice) ? (((TradeOrder)list[i]).GetPrice() - lastPrice) : (lastPrice - ((TradeOrder)list[i]).GetPrice());
                        bool flag3 = num2 < num;
                        if (flag3)
                        {
                            // A strictly smaller distance drops every id collected so far; an
                            // equal distance adds its id to the ties.
                            ids.Clear();
                            ids.Add(((TradeOrder)list[i]).GetId());
                            num = num2;
                        }
                        else
                        {
                            bool flag4 = num2 == num;
                            if (flag4)
                            {
                                ids.Add(((TradeOrder)list[i]).GetId());
                            }
                        }
                    }
                    // The cancel request runs on a thread-pool task so the caller does not wait;
                    // its result goes to ShowParameterMessage.
                    System.Threading.Tasks.Task.Run(() => global::Charting.UserSession.Current.DCache.ConnectionManager.CancelOrders(ids,
                        new Connections.ResultCallback(ShowParameterMessage), null, panel));
                }
            }
        }

        /// <summary>
        /// First checks whether any TIF code is allowed for order type 10034 on the instrument; a
        /// strict allowance check for the account is then combined with that result.
        /// </summary>
        public static bool IsTrailingStopAllowed(Trading.Orders.IInstrument instrument, Account account, ProductType productType)
        {
            bool hasRelatedOrders = false;
            for (int i = 0; i < Charting.ActiveTradeManager.TifCodes.Length; i++)
            {
                bool flag = TradeHistory.TradeAllowance.IsOrderTypeAllowed(Charting.ActiveTradeManager.TifCodes[i], instrument, 10034);
                if (flag)
                {
                    hasRelatedOrders = true;
                    break;
                }
            }
            AccountFilter args = new AccountFilter(new List<Account> { account }, instrument, 10034, productType);
            args.SetStrictMode(true);
            bool isAllowed = hasRelatedOrders && TradeHistory.TradeAllowance.Evaluate(args).IsAllowed;
            if (account != null)
            {
                // With an account, the result also becomes true when the account's rules allow
                // both the route-setting override and FUNCTION_TRAILING_STOP; a missing data cache
                // counts as not allowed for either.
                isAllowed = (isAllowed || (account.DataCache?.Rules.IsAllowed("FUNCTION_DONT_USE_ROUTE_SETTING_FOR_CLOSE_TS_ORDER", account) == true) && (account.DataCache?.Rules.IsAllowed("FUNCTION_TRAILING_STOP", account) == true));
            }
            else
            {
                // Without an account, only the session-wide route-setting override can turn the
                // result true.
                isAllowed = (isAllowed || global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_DONT_USE_ROUTE_SETTING_FOR_CLOSE_TS_ORDER", null));
            }
            return isAllowed;
        }

        /// <summary>
        /// When called off the UI thread, it re-invokes itself synchronously on the control's
        /// thread, so the blocked flag and control states are always changed on the UI thread.
        /// </summary>
        private void SetControlsBlocked(bool block)
        {
            bool invokeRequired = base.InvokeRequired;
            if (invokeRequired)
            {
                base.Invoke(new Action<bool>(this.SetControlsBlocked), new object[]
                {
                    block
                });
            }
            else
            {
                this.controlsBlocked = block;
                this.UpdateControls();
            }
        }

        /// <summary>
        /// Side 10000 gets the Buy style and 10001 the Sell style; any other value keeps the
        /// current style, and the button is repainted in every case.
        /// </summary>
        private void SetSideButtonStyle(int side)
        {
            if (side == 10000)
            {
                this.placeOrderButton.Style = AdvancedButtonStyle.Buy;
            }
            else if (side == 10001)
            {
                this.placeOrderButton.Style = AdvancedButtonStyle.Sell;
            }
            this.placeOrderButton.Refresh();
        }
    }
}
