/*
 * Submits saved basket orders through one reused BasketOrderManager and opens a modal order-entry
 * dialog to create or edit them. SubmitOrder checks an order, loads it into the manager, sets or
 * clears the trailing stop price, prepares it against the current session and submits it.
 * ShowBasketOrderDialog fills a ResizableHostForm from an order via GetOrderParameters, shows it,
 * and on OK copies the entered parameters back via ApplyParameters, which raises OrderEdited. The
 * orderDialog field is non-null only while that dialog is open, so the pass-through methods such
 * as PopulateDialog do nothing at any other time.
 */
using AppPaths;
using BrokerModels;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using OrderSupport;
using System;
using System.Drawing;
using System.Windows.Forms;
using Utils = com.TalnoNor.Trading.util.Utils;

namespace AccountPerformance
{
    // The saved order is the terminal's basket order, run through the order ticket (it loads a basket order,
    // checks it against the session, asks its confirmations and places it); the dialog is the order entry
    // panel and its entry; the request built for an alert is the order's confirmation; the order table is the
    // order entry's order parameters, and an order's legs are its order type's parameters.
    using BasketOrder = OrderTypes.BasketOrder;
    using BasketOrderManager = OrderTypes.OrderTicket;
    using ResizableHostForm = App.Panels.AdvancedOrderEntryPanel;
    using BasketOrderPanel = OrderEntry.AdvancedOrderEntry;
    using IBasketOrderForm = OrderEntry.IBasketOrderForm;
    using OrderParamTable = Instruments2.OrderParameters;
    using OrderRequest = OrderTypes.OrderConfirmation;
    using OrderLeg = OrderEntry.OrderValidationContext;
    using PlacementInfo = Charting.ActiveTradeManager;
    using Localization = Localization.Localizer;
    using IInstrumentCache = App.DataSource.InstrumentLookupAggregator;

    public class SavedOrderController : IDisposable
    {
        /// <summary>
        /// When false, a dialog with no starting order yields no order on OK, and the panel's
        /// PlaceOrderRequested is wired to build orders instead. The value is also passed to
        /// SetMode.
        /// </summary>
        public bool AllowCreate { get; set; } = false;
        /// <summary>
        /// Applied only when the dialog opens without a starting order, because only that branch
        /// sets panel.
        /// </summary>
        public bool ReadOnlyMode { get; set; } = false;
        /// <summary>
        /// When set, its translation replaces the default add or save mode text of the dialog.
        /// </summary>
        public string LocalizationKey { get; set; } = null;
        public event Action<bool> ConnectionStateChanged
        {
            // Handlers attach straight to the manager's BusyChanged, so subscribing or
            // unsubscribing after Dispose, when basketManager is null, throws a
            // NullReferenceException.
            add { basketManager.BusyChanged += value; }
            remove { basketManager.BusyChanged -= value; }
        }
        public event Action<string> ErrorReported
        {
            add { basketManager.StatusChanged += value; }
            remove { basketManager.StatusChanged -= value; }
        }
        /// <summary>
        /// Raised only after an order passes the null and TimeInForce checks, before it is loaded
        /// into the manager.
        /// </summary>
        public event Action BeforeSubmit;
        /// <summary>
        /// Raised by ApplyParameters after every field has been copied, for edited and newly
        /// created orders alike.
        /// </summary>
        public event Action<BasketOrder> OrderEdited;
        /// <summary>
        /// Raised from CreateOrderFromParameters; with no subscriber no order is built at all.
        /// </summary>
        public event Action<BasketOrder> OrderCreated;
        private bool IsDisposed { get; set; }
        private BasketOrderManager basketManager;
        private ResizableHostForm orderDialog;
        private AppContext tradeApp;

        public SavedOrderController(AppContext app)
        {
            tradeApp = app;
            // One manager serves every submit, so state left by one order stays until the next
            // LoadBasketOrder overwrites it.
            basketManager = new BasketOrderManager(app.Baskets);
            basketManager.SetGroupConfirmation(OrderDialogs.ConfirmGroupOrder);
            basketManager.SetOrderConfirmation(OrderDialogs.ShowOrderDialog);
            basketManager.ConfirmAlways = true;
        }

        public void PopulateDialog()
        {
            orderDialog?.populate();
        }

        public void ReinitializeDialog()
        {
            orderDialog?.ReInitialize();
        }

        public void UpdateDialogTotal()
        {
            orderDialog?.UpdateTotal();
        }

        public void RecalculateDialogTotal()
        {
            orderDialog?.RecalculateTotal();
        }

        public void UpdateDialogGraphics()
        {
            orderDialog?.UpdateGraphics();
        }

        /// <summary>Submits each order of a list as SubmitOrder does; true when every one was placed.</summary>
        public bool SubmitOrders(System.Collections.Generic.List<BasketOrder> basketOrders, object oneClickTrading, PlacementInfo.PlacedFrom placedFrom)
        {
            // The &= operator does not short-circuit, so every order is submitted even after one
            // fails; an empty list returns true.
            bool placed = true;
            foreach (BasketOrder basketOrder in basketOrders)
                placed &= SubmitOrder(basketOrder, oneClickTrading, placedFrom);
            return placed;
        }

        public bool SubmitOrder(BasketOrder basketOrder, object oneClickTrading, PlacementInfo.PlacedFrom placedFrom)
        {
            // An order with no instrument, or with TimeInForce -1, is refused before any event or
            // manager call.
            if (basketOrder == null || basketOrder.Instrument == null || basketOrder.TimeInForce == -1)
                return false;
            BeforeSubmit?.Invoke();
            basketManager.LoadBasketOrder(basketOrder);
            // For order type 10034 the trailing stop price is derived from the loaded price offset
            // by ticks for the order's instrument, account and side; for any other type it is
            // cleared so a value from an earlier order does not carry over.
            if (basketManager.OrderType == 10034)
                basketManager.TrailingStopPrice = (double)Utils.OffsetPriceByTicks(basketOrder.Instrument, basketOrder.CurrentAccount, basketManager.Side, (decimal)basketManager.Price, true);
            else
                basketManager.TrailingStopPrice = null;
            // If Prepare fails against the session, nothing is submitted and Origin keeps its
            // earlier value.
            if (basketManager.Prepare(tradeApp.GetSession(), true))
            {
                basketManager.Origin = placedFrom;
                return basketManager.Submit(oneClickTrading, true, null);
            }
            return false;
        }

        /// <summary>
        /// Returns null when the dialog is cancelled, when AllowCreate is false, or when showing it
        /// throws; only with AllowCreate true and OK does it return a new order.
        /// </summary>
        public BasketOrder CreateBasketOrder(ControlHolder basketOrderParams = null)
        {
            return ShowBasketOrderDialog(null, basketOrderParams);
        }

        /// <summary>
        /// The order is changed in place by ApplyParameters, so the returned reference is not
        /// needed.
        /// </summary>
        public void EditBasketOrder(BasketOrder basketOrder, ControlHolder basketOrderParams = null)
        {
            ShowBasketOrderDialog(basketOrder, basketOrderParams);
        }

        /// <summary>
        /// Static, so it reads AppContext.Instance rather than this controller's tradeApp.
        /// </summary>
        public static OrderRequest BuildOrderRequest(BasketOrder basketOrder)
        {
            if (basketOrder == null)
                return null;
            // Falls back to a lookup by Description when the order holds no instrument object.
            IInstrument instrument = basketOrder.Instrument
                ?? AppContext.Instance.Baskets.Instruments.GetInstrument(basketOrder.Description);
            // Quantity is in lots unless the session counts units: 3 lots of an instrument with
            // LotSize 100 give 300, while in unit mode 3 stays 3. For type 10034 the price text is
            // the raw Price string; otherwise the instrument formats it.
            OrderRequest request = Utils.CreateConfirmation(
                basketOrder.OrderType,
                basketOrder.Operation,
                basketOrder.Quantity * (AppContext.Instance.GetSession().IsQuantityInUnits() ? 1 : instrument.LotSize),
                basketOrder.TimeInForce,
                basketOrder.OrderType == 10034 ? basketOrder.Price.ToString() : instrument.formatPrice(basketOrder.Price, true),
                instrument.formatPrice(basketOrder.Price, true),
                basketOrder.CurrentAccount?.ToString() ?? basketOrder.Account,
                instrument,
                basketOrder.ProductType,
                basketOrder.StopSettings,
                false,
                null,
                false,
                null);
            // Advanced parameters are applied after the request exists, using the instrument
            // resolved above.
            if (basketOrder.AdvancedParams != null)
                basketOrder.AdvancedParams.ApplyTo(request, instrument, Utils.OffsetMode);
            return request;
        }

        private BasketOrder ShowBasketOrderDialog(BasketOrder basketOrder, ControlHolder basketOrderParams = null)
        {
            // The lambda captures the local basketOrder, so assigning a new order inside it
            // changes the value this method returns.
            Action<OrderParamTable> handleParameters = orderParameters =>
            {
                if (orderParameters == null)
                    return;
                if (basketOrder == null)
                {
                    if (!AllowCreate)
                        return;
                    basketOrder = new BasketOrder((IInstrument)null, TradeHistory.TradeApplication.Instance);
                }
                // ApplyParameters sets Account again from the parameters, so this session account
                // survives only if that step throws first.
                basketOrder.Account = tradeApp.Baskets.GetTradingSession().SelectedAccount.AccountLogin;
                ApplyParameters(basketOrder, orderParameters);
            };
            BasketOrderPanel panel = null;
            ControlDialog dialog = null;
            try
            {
                // An edit whose params carry no Descriptor is still opened as a new order by the
                // host form.
                bool isNewOrder = basketOrder == null || basketOrderParams?.Descriptor == null;
                orderDialog = new ResizableHostForm(AppContext.Instance, null, isNewOrder, true);
                orderDialog.RememberPosition = false;
                // Default settings are saved only the first time, when the form has none yet.
                if (!orderDialog.HasSavedSettings)
                    orderDialog.SaveDeafaultSettings(true);
                orderDialog.StartPosition = FormStartPosition.CenterScreen;
                orderDialog.OrderEntryControl.DialogMode = true;
                orderDialog.populate();
                // Editing leaves panel null, so ReadOnlyMode, SetSymbol and the unsubscribe in
                // finally are skipped for edits.
                if (basketOrder != null)
                {
                    OrderParamTable parameters = GetOrderParameters(basketOrder);
                    if (!AllowCreate)
                        orderDialog.OrderEntryControl.PlaceOrderRequested += handleParameters;
                    if (parameters != null)
                        ((IBasketOrderForm)orderDialog.OrderEntryControl).ApplyParams(parameters);
                }
                else
                {
                    // A new order starts with an empty panel, which UpdateControls refreshes
                    // before display.
                    panel = orderDialog.OrderEntryControl;
                    if (!AllowCreate)
                        panel.PlaceOrderRequested += CreateOrderFromParameters;
                    panel.UpdateControls();
                }
                if (panel != null)
                    panel.IsOrderEntryReadOnly = ReadOnlyMode;
                if (!string.IsNullOrEmpty(LocalizationKey))
                    orderDialog.SetMode(Charting.Localization2.Translate(LocalizationKey), AllowCreate);
                else
                    orderDialog.SetMode(Charting.Localization2.Translate(basketOrder != null ? "panel.BasketOrder.activeDialogMode.saveParams" : "panel.BasketOrder.activeDialogMode.AddOrder"), AllowCreate);
                // HeightChanged is tied to the dialog's OnSizeChanged so the dialog follows the
                // panel's height; finally removes it again.
                dialog = new ResizableDialog(orderDialog, null);
                if (basketOrderParams != null)
                {
                    Control hostedControl = basketOrderParams.HostedControl;
                    IInstrument descriptor = basketOrderParams.Descriptor;
                    if (hostedControl != null)
                    {
                        // The dialog opens just under the hosted control; its bottom-left point is
                        // converted to screen coordinates through the parent, and
                        // CorrectPopupLocation then gives the final location.
                        dialog.StartPosition = FormStartPosition.Manual;
                        Point location = new Point(hostedControl.Bounds.Left, hostedControl.Bounds.Bottom);
                        dialog.Location = hostedControl.Parent != null ? hostedControl.Parent.PointToScreen(location) : location;
                        dialog.Location = AdvancedComboBox.CorrectPopupLocation(hostedControl, dialog.Bounds, false);
                    }
                    if (descriptor != null && panel != null)
                        panel.SetSymbol(descriptor);
                }
                orderDialog.HeightChanged += dialog.OnSizeChanged;
                // Parameters are read back only on OK; any other result leaves the order
                // untouched.
                if (dialog.ShowAndClose(null) == DialogResult.OK)
                    handleParameters(((IBasketOrderForm)orderDialog.OrderEntryControl)?.OrderParams);
            }
            catch (Exception ex)
            {
                // Any failure is logged and null returned, even for an edit; finally still tears
                // the dialog down.
                Utils.LogException(ex, "SavedOrderController::CreateBasketOrderFormOE");
                return null;
            }
            finally
            {
                if (orderDialog != null)
                {
                    if (dialog != null)
                        orderDialog.HeightChanged -= dialog.OnSizeChanged;
                    if (panel != null && !AllowCreate)
                        panel.PlaceOrderRequested -= CreateOrderFromParameters;
                    // Destroying and nulling orderDialog here turns PopulateDialog,
                    // UpdateDialogTotal and the others back into no-ops.
                    orderDialog.destroy();
                    orderDialog = null;
                }
            }
            // The starting order for an edit, a new order when one was created, otherwise null.
            return basketOrder;
        }

        /// <summary>
        /// Runs from the panel's PlaceOrderRequested while the dialog is still open, so each
        /// request builds a separate order; OrderEdited fires inside ApplyParameters before
        /// OrderCreated.
        /// </summary>
        private void CreateOrderFromParameters(OrderParamTable orderParameters)
        {
            if (OrderCreated != null)
            {
                BasketOrder basketOrder = new BasketOrder((IInstrument)null, TradeHistory.TradeApplication.Instance);
                ApplyParameters(basketOrder, orderParameters);
                OrderCreated.Invoke(basketOrder);
            }
        }

        /// <summary>
        /// Copies only values the parameters hold, so missing ones keep the order's current values.
        /// An exception is logged and swallowed, leaving the order partly updated and OrderEdited
        /// not raised.
        /// </summary>
        private void ApplyParameters(BasketOrder basketOrder, OrderParamTable param)
        {
            try
            {
                basketOrder.Account = param.GetAccount().AccountLogin;
                if (param.GetInstrument() != null)
                    basketOrder.SetInstrument(param.GetInstrument());
                if (param.GetSide().HasValue)
                    basketOrder.Operation = param.GetSide().Value;
                // A custom price type takes precedence over the plain order type.
                if (param.GetCustomPriceType().HasValue)
                    basketOrder.OrderType = param.GetCustomPriceType().Value;
                else if (param.GetOrderType().HasValue)
                    basketOrder.OrderType = param.GetOrderType().Value;
                if (param.GetTif().HasValue)
                    basketOrder.TimeInForce = param.GetTif().Value;
                // Expiry is read only for TimeInForce 11003 or 11005, checked after any new
                // TimeInForce is applied; other values keep the old ExpiryDate.
                if (basketOrder.TimeInForce == 11003 || basketOrder.TimeInForce == 11005)
                {
                    if (param.GetExpireTime().HasValue)
                        basketOrder.ExpiryDate = param.GetExpireTime().Value;
                }
                if (param.GetQuantity().HasValue)
                    basketOrder.SetQuantity(param.GetQuantity().Value);
                if (param.GetDisclosedQuantity().HasValue)
                    basketOrder.DisclosedQty = param.GetDisclosedQuantity().Value;
                if (param.GetPrice().HasValue)
                    basketOrder.Price = param.GetPrice().Value;
                if (param.GetStopPrice().HasValue)
                    basketOrder.StopPrice = param.GetStopPrice().Value;
                if (param.GetAdvancedParams() != null)
                    basketOrder.AdvancedParams = param.GetAdvancedParams();
                if (param.GetProductType().HasValue)
                    basketOrder.productType = param.GetProductType().Value;
                if (param.GetLegs() != null)
                    basketOrder.advancedOrdersParameters = param.GetLegs();
                OrderEdited?.Invoke(basketOrder);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// The reverse of ApplyParameters, used to prefill the dialog; on an exception it returns
        /// null and the dialog opens without applying parameters.
        /// </summary>
        private OrderParamTable GetOrderParameters(BasketOrder basketOrder)
        {
            try
            {
                if (basketOrder == null)
                    return null;
                OrderParamTable parameters = new OrderParamTable();
                parameters.SetInstrument(basketOrder.Instrument?.InstrumentDescription);
                parameters.SetSide(basketOrder.Operation);
                parameters.SetOrderType(basketOrder.OrderType);
                parameters.SetTimeInForce(basketOrder.TimeInForce);
                parameters.SetQuantity(basketOrder.Quantity);
                parameters.SetExpirationDate(basketOrder.ExpiryDate);
                parameters.SetPrice(basketOrder.Price);
                parameters.SetStopPrice(basketOrder.StopPrice);
                // A live account object is preferred; otherwise the stored login is looked up in
                // the accounts store.
                parameters.SetAccount(basketOrder.CurrentAccount ?? tradeApp.Baskets.AccountsStore.FindAccount(basketOrder.Account));
                parameters.SetAdvancedParams(basketOrder.AdvancedParams);
                parameters.SetProductType(basketOrder.ProductType);
                // When legs exist, this validation context replaces the AdvancedParams set just
                // above, carrying instrument, account, legs and order type together.
                if (basketOrder.advancedOrdersParameters != null && basketOrder.advancedOrdersParameters.Count > 0)
                {
                    parameters.SetAdvancedParams(new OrderLeg
                    {
                        Request = basketOrder.Instrument,
                        TradingAccount = basketOrder.CurrentAccount,
                        Legs = basketOrder.advancedOrdersParameters,
                        OrderTypeId = basketOrder.OrderType
                    });
                }
                return parameters;
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "SavedOrderController::GetParamsBasketOrder");
                return null;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // IsDisposed makes repeated calls harmless; the fields are nulled on both the Dispose
            // and the finalizer paths.
            if (!IsDisposed)
            {
                if (disposing)
                {
                    if (basketManager != null)
                    {
                        // Installs the same confirmation callbacks as the constructor before the
                        // manager reference is dropped.
                        basketManager.SetGroupConfirmation(OrderDialogs.ConfirmGroupOrder);
                        basketManager.SetOrderConfirmation(OrderDialogs.ShowOrderDialog);
                    }
                    orderDialog?.Dispose();
                }
                IsDisposed = true;
                basketManager = null;
                orderDialog = null;
                tradeApp = null;
            }
        }

        /// <summary>
        /// Passes false so no managed objects are touched during finalization.
        /// </summary>
        ~SavedOrderController()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed because Dispose(true) has already done all cleanup.
            GC.SuppressFinalize(this);
        }
    }
}
