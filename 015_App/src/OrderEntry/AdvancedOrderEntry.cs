using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AccountLookup;
using App.Panels;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using Controls2;
using Instruments2;
using OrderEntry2;
using Resources;
using LorbeVik.Cache.Instruments;
using UiCommands;
using App.Shared;
using OrderSymbol = Trading.Orders.IInstrument;
// The received-by choice of an order (the received-by combo holds MessengerType values).
using ReceivedByKind = Trading.Orders.MessengerType;

namespace OrderEntry
{
    // The order request; the bare name is also 018's namespace OrderParameters.
    using OrderParameters = Instruments2.OrderParameters;

    [ScreenName("AdvancedOE")]
    public partial class AdvancedOrderEntry : UserControl, IQuoteListener, IPluginOrders, IRightClickMenuContainer,
        IAdvancedComboBoxEventsHandler, ICommandHandler<AdvancedComboBoxCommand>, IChartQuantityHost,
        IPropertyProvider, CellBase, ChartSymbol
    {
        /// <summary>
        /// Raised with no arguments, so handlers re-read the panel's own properties to pick up the
        /// new order parameters.
        /// </summary>
        public event Action UpdateOrderParams;
        public event Action<OrderParameters> PlaceOrderRequested;
        public event ThreadStart SubmitOrderSucceeded;
        public event Action<InstrumentDescription> SymbolSelected;
        public event Action<Account> AccountSelected;
        public event Action<int> OperationTypeChanged;
        public event Action<Size> ControlSizeChanged;
        public event Action OrderTypeChanged;
        public event Action<int> BeforeSubmitOrder;

        /// <summary>True if the care order comment should be shown</summary>
        protected virtual bool IsCareCommentVisible =>
            advancedOrderType != null && advancedOrderType.OrderTypeId == 10077
                && SelectedSymbol != null && SelectedSymbol.IsCommentEnabled;
        
        /// <summary>Left control panel width</summary>
        protected virtual int LeftControlWidth => 102;

        /// <summary>The width a panel of the derived entry takes at its right (the inputs are laid out beside it, as beside the side panel)</summary>
        protected virtual int RightPanelWidth => 0;

        /// <summary> SL/TP mode. This mode enables new price fields
        /// to be shown for SL and TP in newOrderEntry
        /// </summary>
        protected virtual SltpMode SLTPMode => SltpMode.DISABLED;

        /// <summary>Creates parameters object for use in
        /// order entry operations.
        /// </summary>
        protected virtual OrderValidationContext OrderTypeAdvancedParams
        {
            get
            {
                // A new context is built on every read, so each caller gets the panel state as it
                // is at that moment. A missing received quantity is passed as zero rather than
                // null.
                var validationContext = new OrderValidationContext
                {
                    Symbol = SelectedSymbol,
                    TradingAccount = SelectedAccount,
                    Operation = Operation,
                    Legs = advancedParamList,
                    Quantity = ReceivedQuantity.GetValueOrDefault()
                };
                // Each flag is copied from a panel property whose name differs from the setter's:
                // quantity lock controls limits, advanced quantity visibility controls SL/TP,
                // price lock controls MOB, care mode controls SO and advanced price visibility
                // controls EOTO. Keep these pairs in step when renaming.
                validationContext.SetCanShowLimits(IsQuantityLocked);
                validationContext.SetCanShowSLTP(IsAdvancedQuantityVisible);
                validationContext.SetCanShowMOB(IsPriceLocked);
                validationContext.SetCanShowSO(IsCareModeEnabled);
                validationContext.SetIsStandardSymbol(IsSelectedSymbolStandard);
                validationContext.SetCanShowEOTO(IsAdvancedPriceVisible);
                validationContext.SetPanelType(OrderEntryPanelType);
                validationContext.SetLot(OrderEntryState.Quantity);
                return validationContext;
            }
        }

        /// <summary>
        /// Reads and writes go through the order builder, so the cancel request has no separate
        /// copy in the panel and goes wherever the builder goes.
        /// </summary>
        protected virtual CancelRequest CancelRequestObject
        {
            get { return OrderEntryState.GetCancelRequest(); }
            set { OrderEntryState.SetCancelRequest(value); }
        }

        /// <summary>indicates whether the panel has been fully intialized or not</summary>
        protected bool IsInitialized
        {
            get { return isInitialized; }
            private set { isInitialized = value; }
        }

        /// <summary>
        /// The entry sits in a scrollable host whose vertical scroll bar shows (the host panel has
        /// no back arrow in this version; its scroll bar is what takes width from the layout).
        /// </summary>
        protected bool IsHostedInVisibleTab => this.Parent != null && this.Parent.Parent != null
            && this.Parent.Parent is AdvancedControls.AdvancedScrollablePanel && (this.Parent.Parent as AdvancedControls.AdvancedScrollablePanel).VerticalBar?.Visible == true;

        /// <summary> usually means a deal ticket</summary>
        protected virtual bool IsProtectedOrdersMode => false;

        /// <summary> unique identifier of a panel </summary>
        public string Guid { get { return uniqueId; } }

        public bool IsAutoRefreshEnabled
        {
            get { return isAutoRefreshEnabled; }
            set { isAutoRefreshEnabled = value; }
        }

        public bool IsQuantityLocked
        {
            get { return isQuantityLocked; }
            set { isQuantityLocked = value; }
        }

        public bool IsPriceLocked
        {
            get { return isPriceLocked; }
            set { isPriceLocked = value; }
        }

        public bool IsStopLossEnabled
        {
            get { return isStopLossEnabled; }
            set { isStopLossEnabled = value; }
        }

        public bool IsTakeProfitEnabled
        {
            get { return isTakeProfitEnabled; }
            set { isTakeProfitEnabled = value; }
        }

        public bool IsTrailingStopEnabled
        {
            get { return isTrailingStopEnabled; }
            set { isTrailingStopEnabled = value; }
        }

        public bool IsBreakEvenEnabled
        {
            get { return isBreakEvenEnabled; }
            set { isBreakEvenEnabled = value; }
        }

        public bool IsOcoEnabled
        {
            get { return isOcoEnabled; }
            set { isOcoEnabled = value; }
        }

        public bool IsAdvancedQuantityVisible
        {
            get { return isAdvancedQuantityVisible; }
            set { isAdvancedQuantityVisible = value; }
        }

        public bool IsAdvancedPriceVisible
        {
            get { return isAdvancedPriceVisible; }
            set { isAdvancedPriceVisible = value; }
        }

        public bool IsAdvancedExpiryVisible
        {
            get { return isAdvancedExpiryVisible; }
            set { isAdvancedExpiryVisible = value; }
        }

        public bool IsAdvancedDurationVisible
        {
            get { return isAdvancedDurationVisible; }
            set { isAdvancedDurationVisible = value; }
        }

        public bool IsAdvancedCommentVisible
        {
            get { return isAdvancedCommentVisible; }
            set { isAdvancedCommentVisible = value; }
        }

        /// <summary>
        /// Both getters AND the per-instance flag with the static flag set in the static
        /// constructor. Setting true has no effect while the static flag is false, and a read after
        /// a write can return a different value.
        /// </summary>
        public bool IsLimitButtonVisible
        {
            get
            {
                return canShowLimitButton
                                     && limitOrderButtonsVisible;
            }
            set { canShowLimitButton = value; }
        }

        public bool IsMarketButtonVisible
        {
            get
            {
                return canShowMarketButton
                            && limitOrderButtonsVisible;
            }
            set { canShowMarketButton = value; }
        }

        public bool IsCareModeEnabled
        {
            get { return careModeEnabled; }
            // Turning care mode off also clears all three care checkboxes, so no care flag stays
            // checked that the panel no longer offers. Turning it on leaves them as they are.
            set
            {
                careModeEnabled = value;

                if (!careModeEnabled)
                {
                    // when care mode is disabled automatically uncheck
                    // all care checkboxes
                    orderOptions.IsCareChecked = false;
                    orderOptions.IsCareBuyChecked = false;
                    orderOptions.IsCareSellChecked = false;
                }
            }
        }

        public bool IsOrderEntryReadOnly
        {
            get { return orderEntryReadOnly; }
            // The value is stored first, then the controls and the care button are rearranged, so
            // both layout passes see the new read-only state.
            set
            {
                orderEntryReadOnly = value;
                UpdateControls();
                ArrangeCareButton();
            }
        }

        public bool IsRiskCheckPassed
        {
            get
            {
                // Reports false when no risk check has been run.
                return riskCheck?.Passed ?? false;
            }
        }

        public bool IsAccountTradable
        {
            get
            {
                // Uses the selected account's trading state when an account is chosen. Otherwise
                // the terminal's own state decides (tradable unless in read-only mode).
                return tradingAccountState?.IsTradable() ?? !com.TalnoNor.Trading.util.Utils.IsReadOnlyMode;
            }
        }

        /// <summary>
        /// Indicates whether there are pending orders or not.
        /// </summary>
        public bool HasPendingOrders
        {
            get { return productTypeComboBox.Items.Count > 0; }
        }

        /// <summary>
        /// Indicates whether there is a pending trading operation
        /// </summary>
        public bool IsProcessTrading
        {
            get
            {
                // Each read calls ProcessIsTrading, so the result is recomputed on every access
                // and is not cached.
                return ProcessIsTrading().IsAllowed;
            }
        }

        public bool HasLeverages
        {
            get
            {
                // Leverages are only offered for symbols that pass the standard check. The
                // position type test runs first, so the leverage lookup is skipped for any other
                // symbol.
                return IsSelectedSymbolStandard && AvailableLeverages.Any();
            }
        }

        public bool IsOtherTradingAllowed
        {
            get { return otherTradingAllowed; }
            set { otherTradingAllowed = value; }
        }

        /// <summary>True if the control is enabled by user settings and the account is OTH-enabled.</summary>
        public bool CanTradeOtherSymbol
        {
            get
            {
                // Checks run cheapest first: the user setting, then whether an account is
                // selected, and only then the account's per-symbol rule. A null symbol is still
                // passed through to IsAllowOTHTrading.
                if (!IsOtherTradingAllowed)
                {
                    return false;
                }

                var account = SelectedAccount;

                if (account == null)
                {
                    return false;
                }

                return account.AllowTradingOnPrepostMarket;
            }
        }

        /// <summary>Returns a list of available leverages
        /// for the selected account, symbol and product type</summary>
        public List<short> AvailableLeverages
        {
            get
            {
                // The list is fetched again on every read and depends on the builder's current
                // product type. Keep the result in a local when it is used more than once.
                return RiskPlan.GetLeverages(SelectedAccount, SelectedSymbol, OrderEntryState.ProductType, true);
            }
        }

        public OrderBuilder OrderEntryState
        {
            get { return orderBuilder; }
            protected set { orderBuilder = value; }
        }

        public OrderParameters OrderParams
        {
            get { return orderParams; }
            private set { orderParams = value; }
        }

        public Account CurrentAccount
        {
            get { return OrderEntryState.GetAccount(); }
        }

        public virtual int Operation
        {
            get { return OrderEntryState.Side; }
            // The event sends the value read back from the builder rather than the value that was
            // assigned, so listeners see the operation as the builder stored it.
            set
            {
                OrderEntryState.Side = value;
#pragma warning disable RS0030 // Do not used banned APIs
                OperationTypeChanged?.Invoke(OrderEntryState.Side);
#pragma warning restore RS0030 // Do not used banned APIs
            }
        }

        /// <summary>Limit order duration</summary>
        public virtual int Duration
        {
            get { return OrderEntryState.TimeInForce; }
            set { OrderEntryState.TimeInForce = value; }
        }

        public virtual DateTime ExpireTime
        {
            get { return OrderEntryState.ExpireDate; }
            set { OrderEntryState.ExpireDate = value; }
        }

        public decimal? ReceivedQuantity
        {
            get { return receivedQuantity; }
            private set { receivedQuantity = value; }
        }

        public decimal? ReceivedPrice
        {
            get { return receivedPrice; }
            private set { receivedPrice = value; }
        }

        public decimal StopLossValue
        {
            get { return stopLossValue; }
            protected set { stopLossValue = value; }
        }

        public double? TrailingPercent
        {
            get { return trailingPercent; }
            protected set { trailingPercent = value; }
        }

        public decimal TakeProfitValue
        {
            get { return takeProfitValue; }
            protected set { takeProfitValue = value; }
        }

        internal AccountLookup2 AccountList
        {
            get { return accountList; }
            private set { accountList = value; }
        }

        public virtual Account SelectedAccount
        {
            get
            {
                // Only the first of the selected accounts counts. A lookup with several accounts
                // selected still yields a single account.
                return Account.GetFirstAccount(AccountList.SelectedItems);
            }
        }

        public virtual OrderSymbol SelectedSymbol
        {
            get
            {
                // The symbol lookup's current instrument (this panel's symbolsLookup).
                return symbolsLookup.SelectedInstrument;
            }
        }

        /// <summary>Returns the received by value of current account.</summary>
        public ReceivedByKind? ReceivedBy
        {
            get
            {
                // Null when the parameter is unavailable, the feature is off, the property is
                // missing, or its value is not a boxed int. Any int is cast to the enum without
                // checking it is a defined member.
                if (OrderTypeAdvancedParams.IsReceivedByAvailable() && global::Trading.Orders.ReceivedByOptions.IsDealerAdmin())
                {
                    var receivedBy = PropertyItem.Find(advancedParamList, "panel.newOrderEntry.ReceivedBy");

                    if (receivedBy != null)
                    {
                        if (receivedBy.Value is int receivedByValue)
                        {
                            return (ReceivedByKind)receivedByValue;
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>Entry point panel type parameter</summary>
        public virtual OrderEntryPanelKind OrderEntryPanelType => OrderEntryPanelKind.NEW_ORDER_ENTRY;

        public bool IsPositionOpen
        {
            get
            {
                // Reports false until the lots input has been created.
                return lotsInput?.IsCalculatorEnabled ?? false;
            }
        }

        public bool IsSkipConfirmation
        {
            // Both options read false and ignore writes while orderOptions is null, so a value set
            // before the options exist is lost.
            get { return orderOptions != null && orderOptions.SkipConfirmation; }
            set
            {
                if (orderOptions != null)
                {
                    orderOptions.SkipConfirmation = value;
                }
            }
        }

        public bool IsSkipRiskWarning
        {
            get { return orderOptions != null && orderOptions.SkipRiskWarning; }
            set
            {
                if (orderOptions != null)
                {
                    orderOptions.SkipRiskWarning = value;
                }
            }
        }

        /// <summary>
        /// Runs once per type, so the flag is shared by every panel instance, and changing the
        /// setting later has no effect on it. The flag is inverted, so a set flag hides the
        /// buttons.
        /// </summary>
        static AdvancedOrderEntry()
        {
            // Show the limit order buttons depending on the visibility setting.
            limitOrderButtonsVisible = !Localizer.GetBoolean("panel.newOrderEntry.LimitOrderButtons.Visibility");
        }
    }
}
