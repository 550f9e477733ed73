/*
 * Cancels a protective order, either at once or after a modal Yes/No confirmation dialog.
 * ShowCancelOrder picks the route: if confirmations are on or the account or instrument is locked,
 * ShowCancelConfirmation builds display data through CreateConfirmationParameters and shows an
 * OrderActions dialog; otherwise the cancel is sent straight away. Each cancel is sent with
 * Task.Run, and the server's answer comes back through a callback that moves to the UI thread and
 * then either shows a closed-position notice or logs the message. While a CancelRequest's deal
 * confirmation is active, its refresh handler sets the OK button's text and state, and clicks only
 * mark it confirmed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using com.TalnoNor.Trading.orders;
using com.TalnoNor.Trading.util;
using Resources;
using __n6d2962fbb52b06bc1e11cf67;
using Connection;
using System.Threading.Tasks;
using __n703841a823fdae69c88b983d;
using __n91b1ae632f1d7cfa6b0f5729;
using Bindings2;
using OrderEntry2;
using Core2;
using Instruments2;
using Controls2;
using __n0908984526987eec96e00687;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.cache;
using LorbeVik.Cache.Orders;
using LorbeVik.Cache.Prices;
using CancelRequest = OrderEntry.CancelRequest;
using CloseRequest = Connections.OrderResult;
using CloseCallback = Connections.ResultCallback;
using __na7f8801c06be0fead0fb6cf4 = OrderTypes.PositionBase;
// The cancel dialog's hashed type names: its confirmation (Screens.ModifyActionData), the cancel message and its factory.
using __n4e74aa5d6a9b20dc7c6b3f2c = Screens.ModifyActionData;
using __n5a075586583024f5c5aaf831 = App.Messages.GroupedOrderMessage;
using __n9c7c7a9fe14cf7d7fffea94d = OrderRequests.RequestFactory;

namespace Screens
{
    // Inside the namespace, so it wins over the namespace Rules (018 Rules/Contracts.cs).
    using Rules = com.TalnoNor.Trading.cache.Rules;

    [ScreenName("CancelOrderScreen")]
    public partial class OrderActions : ConfirmationDialog<OrderConfirmationParameter>
    {
        /// <summary>
        /// Keeps the order in tdt and a new CancelRequest in tds, whose cancel action is
        /// UpdateOkButton. OK's DialogResult is cleared so that clicking OK does not close the form
        /// by itself; okButton_Click decides when to close.
        /// </summary>
        private OrderActions(OrderTypes.ProtectiveOrder order, ConfirmationParams<OrderConfirmationParameter> confirmationParams, string message, string caption, MessageBoxButtons buttons) : base(confirmationParams, message, caption, buttons)
        {
            tdt = order;
            tds = new CancelRequest();
            tds.SetCancelAction(new RefreshHandler(UpdateOkButton));
            _okButton.DialogResult = DialogResult.None;
        }

        protected override void okButton_Click(object sender, EventArgs e)
        {
            // While the request's deal confirmation is active, OK only confirms it and leaves the
            // dialog open; no second cancel is sent.
            if (tds != null && tds.ConfirmDealActive())
            {
                tds.CancelConfirmed = true;
            }
            else
            {
                // Disabling OK first means a repeated click cannot send a second cancel.
                _okButton.Enabled = false;
                CancelRequest toCancelListener = null;
                // The CancelRequest goes in as listener, with its confirmation flag reset, only
                // for a locked account or instrument; otherwise the listener is null.
                if (Utils.IsAccountOrInstrumentLocked(tdt.Instrument, tdt.GetAccount()))
                {
                    tds.CancelConfirmed = false;
                    toCancelListener = tds;
                }
                __n5a075586583024f5c5aaf831 cancelOrderParams = __n9c7c7a9fe14cf7d7fffea94d.CreateCancelParams(tdt, new CloseCallback(OnCloseResult), toCancelListener, tdu);
                // The send runs on the thread pool so the UI thread does not block; the result
                // arrives through OnCloseResult, which moves itself to the UI thread.
                Task.Run(() => tdt.DataCache.ConnectionManager.CancelOrder(cancelOrderParams));
                // Closes the modal dialog with OK at once, without waiting for the send to finish.
                base.DialogResult = DialogResult.OK;
            }
        }

        protected override void cancelButton_Click(object sender, EventArgs e)
        {
            // Cancel also marks an active confirmation as confirmed, the same as OK, before it
            // closes the dialog with Cancel.
            if (tds != null && tds.ConfirmDealActive())
            {
                tds.CancelConfirmed = true;
            }
            base.DialogResult = DialogResult.Cancel;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (tds != null)
            {
                // Delegates for the same method on the same instance compare equal, so a new
                // RefreshHandler names UpdateOkButton here. Setting tds to null afterwards makes
                // any later UpdateOkButton call return at once.
                tds.RemoveRefreshHandler(new RefreshHandler(UpdateOkButton));
                tds = null;
            }
            // The checkbox state is saved on every close, whichever button closed the dialog.
            Utils.ConfirmOrderCanceling = _showNextTimeCheckBox.Checked;
        }

        private void UpdateOkButton()
        {
            if (tds == null)
            {
                return;
            }
            // Refresh calls can come from other threads; BeginInvoke posts this same method to the
            // button's thread and returns without waiting.
            if (_okButton.InvokeRequired)
            {
                _okButton.BeginInvoke(new RefreshHandler(UpdateOkButton));
                return;
            }
            // An active confirmation turns OK into an enabled cancel-request button; in any other
            // state it shows the plain OK text and stays disabled.
            if (tds.ConfirmDealActive())
            {
                _okButton.Text = Charting.Localization2.Translate("screen.cancelOrder.cancelRequest");
                _okButton.Enabled = true;
                return;
            }
            _okButton.Text = Charting.Localization2.Translate("screen.cancelOrder.ok");
            _okButton.Enabled = false;
        }

        private void OnCloseResult(CloseRequest parameter)
        {
            // If UiThreadControl is null, no marshalling is done and the method runs on the thread
            // that called it.
            if (ComboBoxHelper.UiThreadControl != null && ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                ComboBoxHelper.UiThreadControl.BeginInvoke(new CloseCallback(OnCloseResult), new object[]
                {
                    parameter
                });
                return;
            }
            // IndexOf is -1 when "symbol" is missing, and a match at the very start gives 0, so
            // both cases go to the log. Otherwise symbol X and account Y from the position-closed
            // element become "<translated text> X on Y".
            if (Utils.confirmClosePosition && parameter.Message.IndexOf("symbol") > 0)
            {
                string value = MessageTagReader.GetAttributeValue(parameter.Message, "position-closed", "symbol");
                string value2 = MessageTagReader.GetAttributeValue(parameter.Message, "position-closed", "account");
                AdvancedMessageBox.ShowErrorDialog(string.Concat(new string[]
                {
                    Charting.Localization2.Translate("screen.closePosition.positionWasClose"),
                    " ",
                    value,
                    " on ",
                    value2
                }), Charting.Localization2.Translate("Confirmation"));
                return;
            }
            // Any other result is logged as information under "Server".
            Utils.Log("Server", parameter.Message, global::OrderTypes.QuoteField2.Information, default(Trading.Orders.QuoteField), false);
        }

        /// <summary>
        /// Does the same as OnCloseResult but is static, so it can serve as the callback when a
        /// cancel is sent with no dialog instance.
        /// </summary>
        public static void DispatchClosedPositionNotice(CloseRequest parameter)
        {
            if (ComboBoxHelper.UiThreadControl != null && ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                ComboBoxHelper.UiThreadControl.BeginInvoke(new CloseCallback(DispatchClosedPositionNotice), new object[]
                {
                    parameter
                });
                return;
            }
            if (Utils.confirmClosePosition && parameter.Message.IndexOf("symbol") > 0)
            {
                string value = MessageTagReader.GetAttributeValue(parameter.Message, "position-closed", "symbol");
                string value2 = MessageTagReader.GetAttributeValue(parameter.Message, "position-closed", "account");
                AdvancedMessageBox.ShowErrorDialog(string.Concat(new string[]
                {
                    Charting.Localization2.Translate("screen.closePosition.positionWasClose"),
                    " ",
                    value,
                    " on ",
                    value2
                }), Charting.Localization2.Translate("Confirmation"));
                return;
            }
            Utils.Log("Server", parameter.Message, global::OrderTypes.QuoteField2.Information, default(Trading.Orders.QuoteField), false);
        }

        public static __n4e74aa5d6a9b20dc7c6b3f2c CreateConfirmationParameters(OrderTypes.ProtectiveOrder order)
        {
            // flag is true only for order type 10034 when the trailing-stop-by-price rule is
            // allowed; it is also passed on to GetActionData.
            bool flag = order.GetOrderType() == 10034 && Rules.isAllowedRule("FUNCTION_TRAILING_STOP_BY_PRICE", null);
            string chars;
            // For type 10034 without that rule, the price shown is an offset in ticks rather than
            // the formatted order price.
            if (order.GetOrderType() == 10034 && !flag)
            {
                int num;
                decimal num2;
                // num receives the precision that is later used to round the tick count.
                Utils.GetPrecisionAndIncrement(order.Instrument, out num, out num2, true, order.GetPrice(), order.ExpiryMonth, order.ExpiryYear, order.ExpiryDay, order.GetStrikePrice(), order.putCall, null);
                double num3 = 0.0;
                // Without a last quote, num3 stays 0, so the offset below becomes the absolute
                // value of the order price itself.
                if (order.Instrument.LastQuote != null)
                {
                    // Side 10000 uses the ask spread; every other side uses the bid spread.
                    if (order.GetSide() == 10000)
                    {
                        num3 = order.Instrument.LastQuote.AskSpread(order.GetAccount(), order.Instrument, true);
                    }
                    else
                    {
                        num3 = order.Instrument.LastQuote.BidSpread(order.GetAccount(), order.Instrument, true);
                    }
                }
                if (order.GetInstrument().isOptionSymbol())
                {
                    Utils.GetMinimumTick(order.GetInstrument(), order.GetPrice(), order.GetInstrument().ExpDate.Month, order.GetInstrument().ExpDate.Year, order.GetInstrument().ExpDate.Day, (double)order.GetStrikePrice(), order.putCall);
                }
                // For example, num3 = 101.25 and price 100 pass an absolute offset of 1.25, which
                // TicksFromAbsoluteOffset turns into ticks before rounding to num places.
                decimal value = Utils.TicksFromAbsoluteOffset(order.Instrument, order.GetAccount(), order.GetSide(), (decimal)Math.Abs(num3 - order.GetPrice()), true);
                value = Math.Round(value, num);
                chars = value.ToString();
            }
            else
            {
                chars = order.GetFormattedPrice();
            }
            // The quantity is multiplied by 1 when quantities are shown in lots, and by the lot
            // size otherwise: 3 with lot size 100 shows as 300. Order type 10073 shows its
            // formatted price in the stop-price field.
            return Utils.GetActionData(order.GetOrderType(), order.GetSide(), order.GetQuantity() * (Charting.AppContext.Instance.GetSettings().IsQuantityInLots ? 1 : order.GetInstrument().LotSize), order.TimeInForce, chars, (order.GetOrderType() != 10073) ? order.GetInstrument().formatPrice(order.GetStopPrice(), true) : order.GetFormattedPrice(), order.GetAccount().AccountLogin, order.GetInstrument(), order.ProductCategory, order.SlTpHolder, null, false, null, flag, null, order.GetChangeInitiator(), null, null, null, null, null, order.IfEffectiveValue());
        }

        // The default source is the chart's own trading (an order cancelled on the chart); the
        // enum has no separate chart-screen value.
        public static void ShowCancelOrder(OrderTypes.ProtectiveOrder order, PlacedFrom Placed_from = PlacedFrom.CHART_VISUAL, Form owner = null)
        {
            if (order == null)
            {
                return;
            }
            // A lock forces the dialog even when confirmations are turned off.
            if (Utils.ConfirmOrderCanceling || Utils.IsAccountOrInstrumentLocked(order.Instrument, order.GetAccount()))
            {
                string warningMessage = "";
                // The bound-orders warning is built only when linked orders exist; otherwise it
                // stays empty.
                List<OrderTypes.ProtectiveOrder> list = order.GetLinkedOrders();
                if (list.Count > 0)
                {
                    warningMessage = Utils.GetBoundOrdersWarning(order, list);
                }
                // When only the lock forced the dialog, OK is pressed by code, so the cancel goes
                // out without waiting for the user.
                bool autoPressButtonOk = Utils.IsAccountOrInstrumentLocked(order.Instrument, order.GetAccount()) && !Utils.ConfirmOrderCanceling;
                ShowCancelConfirmation(order, Placed_from, autoPressButtonOk, owner, warningMessage);
                return;
            }
            // With no dialog, the static callback handles the result and no listener is attached.
            __n5a075586583024f5c5aaf831 cancelOrderParams = __n9c7c7a9fe14cf7d7fffea94d.CreateCancelParams(order, new CloseCallback(DispatchClosedPositionNotice), null, Placed_from);
            Task.Run(() => order.DataCache.ConnectionManager.CancelOrder(cancelOrderParams));
        }

        public static DialogResult ShowCancelConfirmation(OrderTypes.ProtectiveOrder order, PlacedFrom Placed_from, bool autoPressButtonOk, IWin32Window owner = null, string warningMessage = "")
        {
            ConfirmationParams<OrderConfirmationParameter> confirmationParams = CreateConfirmationParameters(order).GetConfirmationParameters();
            // Adds the order's id to the parameter list, which CreateConfirmationParameters does
            // not fill.
            confirmationParams.GetConfirmationParamsList()[OrderConfirmationParameter.OrderId] = ((__na7f8801c06be0fead0fb6cf4)order).GetId();
            DialogResult dialogResult;
            // The using block disposes the dialog after its result has been read.
            using (OrderActions dialog = new OrderActions(order, confirmationParams, Charting.Localization2.Translate("screen.confirmation.CancelOrder.Message"), Charting.Localization2.Translate("screen.confirmation.CancelOrder"), MessageBoxButtons.YesNo))
            {
                dialog.Icon = AdvancedMessageBoxIcon.Question;
                dialog.Warnings = warningMessage;
                // tdu must be set before the automatic OK press, because okButton_Click passes it
                // into the cancel parameters.
                dialog.tdu = Placed_from;
                dialog.Warnings = warningMessage;
                dialog.ShowInTaskbar = true;
                dialog._showNextTimeCheckBox.Checked = Utils.ConfirmOrderCanceling;
                dialog.ThemeChanged();
                // The automatic press runs before ShowDialog, so the cancel is sent before the
                // dialog appears.
                if (autoPressButtonOk)
                {
                    dialog.okButton_Click(null, null);
                }
                dialogResult = dialog.ShowDialog(owner);
                // Reads the checkbox state after the modal loop ends, using the ShowNextChecked
                // property.
                Utils.ConfirmOrderCanceling = dialog.ShowNextChecked;
            }
            return dialogResult;
        }
    }
}
