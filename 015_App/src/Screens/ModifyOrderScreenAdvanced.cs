/*
 * Runs a dialog for changing an open position or a protective order. Static methods find an
 * already open screen or build a new one, assemble confirmation data, confirm SL/TP changes and
 * cancel SL/TP orders. Each instance hosts a modify panel whose type depends on the item. The
 * constructor subscribes to MainForm events. The background tick revalidates the panel and sets
 * the modify button's enabled state and the error text, while GUI and graphics ticks pass through
 * to the panel. A shared cancel request ties the panel's request state to the button caption and
 * to closing, and closing removes every subscription and disposes the panel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;
using Execution;
using Instruments2;
using OrderEntry;
using OrderEntry2;
using Resources;
using LorbeVik.Cache.Orders;
using HistoryRequests2;
using CloseRequest = Connections.OrderResult;
using CloseCallback = Connections.ResultCallback;
using ErrorCode = Trading.Orders.MessengerType;
using QuickSltpHolder = OrderEntry.QuickSlTpParams;

namespace Screens
{
    [Controls2.ScreenName("ModifyScreenAdvanced")]
    public partial class ModifyOrderScreen : com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedForm, IModifyOrderInterface, IEscapable
    {
        /// <summary>
        /// Error text shown under the panel. OnBackgroundTick compares it with the latest
        /// validation message and sets it only when the message differs, so a null or empty value
        /// hides the panel again.
        /// </summary>
        public string AdditionalError
        {
            get
            {
                return additionalError;
            }
            set
            {
                // Setting the label text first raises AdditionalErrorLabel_TextChanged, which
                // re-measures the label, so the height taken from the label below already fits the
                // new text.
                additionalError = value;
                if (!string.IsNullOrEmpty(additionalError))
                {
                    additionalErrorPanel.Visible = true;
                    additionalErrorLabel.Text = additionalError;
                    additionalErrorPanel.Height = additionalErrorLabel.Height + additionalErrorLabel.Top;
                    // The panel is kept at least 40 px high. The icon is centred using its own height
                    // of 32, so a 40 px panel puts it at (40 - 32) / 2 = 4.
                    if (additionalErrorPanel.Height < 40)
                    {
                        additionalErrorPanel.Height = 40;
                    }
                    additionalErrorsPictureBox.Top = (additionalErrorPanel.Height - additionalErrorsPictureBox.Height) / 2;
                }
                else
                {
                    additionalErrorPanel.Visible = false;
                }
                // Any change of visibility or height moves the buttons and resizes the form.
                UpdateLayout();
            }
        }

        /// <summary>
        /// The panel is picked by the runtime type: a Position2 gets ModifyOrderPanel3, and
        /// anything else is cast to ProtectiveOrder for ModifyOrderPanel2, so any other
        /// PositionBase type fails that cast.
        /// </summary>
        internal ModifyOrderScreen(OrderTypes.PositionBase baseOrderPosition, bool isByGroup)
        {
            AllowBorder = false;
            // These four subscriptions stay live until OnFormClosing removes them; the tick
            // handlers tolerate a null panel because closing clears it.
            MainForm.Instance.Backgr6Tick += new RefreshHandler(OnBackgroundTick);
            MainForm.Instance.GuiTick6 += new RefreshHandler(OnGuiTick);
            MainForm.Instance.GuiTick1 += new RefreshHandler(OnGraphicsTick);
            MainForm.Instance.SettingsChanged += new Action(OnSettingsChanged);
            orderPosition = baseOrderPosition;

            // The cancel request is created before the panel because both panel constructors take
            // it, and its state-change callback updates this form's button.
            cancelRequest = new CancelRequest();
            cancelRequest.SetCancelAction(new RefreshHandler(OnCancelStateChanged));

            OrderTypes.Position2 position = baseOrderPosition as OrderTypes.Position2;
            if (position != null)
            {
                modifyPanel = new ModifyOrderPanel3(position, cancelRequest);
            }
            else
            {
                modifyPanel = new ModifyOrderPanel2((OrderTypes.ProtectiveOrder)baseOrderPosition, cancelRequest, isByGroup);
            }
            modifyPanel.IsByGroup = isByGroup;
            modifyPanel.ControlSizeChanged += new Action<Size>(OnControlSizeChanged);
            modifyPanel.CloseRequested += new RefreshHandler(OnCloseRequested);
            FormClosing += OnFormClosing;
            // The error panel and button group are built before the modify panel is added, so
            // UpdateLayout, which reads the panel height, has all three controls in place.
            BuildLayout();
            Controls.Add(modifyPanel);
            // Populate and the theme come before Localize so that the title can use the panel's
            // Position.
            modifyPanel.Populate();
            modifyPanel.ThemeChanged();
            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// Entry point for opening the dialog: it reuses a screen already open for the same key,
        /// refuses to open while disconnected, and otherwise builds a screen and either shows it
        /// with a focused field or applies a quick SL/TP directly with the given offset.
        /// </summary>
        public static void OpenModifyScreen(OrderTypes.PositionBase order, double offset, bool slSelected, bool tpSelected, bool isByGroup, bool isQuickSLTP, string focusedControl = null, PlacedFrom placedFrom = PlacedFrom.OTHER /* not given: the enum's default, as the modify panel's own */)
        {
            // A null order leaves the id empty, which ActivateExisting compares against each open
            // screen's id (its group id for a group screen, else its order id).
            string currentID = "";
            if (order != null)
            {
                currentID = isByGroup ? order.GetGroupId().ToString() : order.GetOrderID();
            }
            // An already open screen for this key is brought forward, and no second one is
            // created.
            if (ActivateExisting(currentID))
            {
                return;
            }
            if (!Charting.AppContext.Instance.GetConnection().IsConnected) // the connection is not up
            {
                AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("general.messageBox.Function is not allowed in disconnected mode!"), null);
                return;
            }
            // The screen is built only after the connection check, so no tick subscriptions are
            // made while disconnected.
            ModifyOrderScreen modifyOrderScreen = new ModifyOrderScreen(order, isByGroup);
            modifyOrderScreen.isDrawCaptionSeparator = true;
            modifyOrderScreen.modifyPanel.PlacedFrom = placedFrom;
            QuickSltpHolder slTpHolder = new QuickSltpHolder(isQuickSLTP, slSelected, tpSelected);
            modifyOrderScreen.modifyPanel.SltpSelection = slTpHolder;
            // In quick mode the screen is not shown here; the holder and offset go straight to
            // ApplyQuickSltp.
            if (!isQuickSLTP)
            {
                modifyOrderScreen.Show();
                // An explicit focusedControl overrides the SL/TP flags.
                if (!string.IsNullOrEmpty(focusedControl))
                {
                    modifyOrderScreen.modifyPanel.HandleControlChanged(focusedControl);
                    return;
                }
                // Both branches of this condition need slSelected, so SL wins whenever it is
                // selected; for example slSelected=true, tpSelected=true focuses "SL". With
                // neither flag set, no control is focused.
                if ((slSelected && !tpSelected) || (slSelected && tpSelected))
                {
                    modifyOrderScreen.modifyPanel.HandleControlChanged("SL");
                    return;
                }
                if (!slSelected && tpSelected)
                {
                    modifyOrderScreen.modifyPanel.HandleControlChanged("TP");
                }
            }
            else
            {
                modifyOrderScreen.modifyPanel.ApplyQuickSltp(slTpHolder, offset);
            }
        }

        /// <summary>
        /// Linear scan of Application.OpenForms. The key is built the same way as in
        /// OpenModifyScreen (group id as text for group screens, otherwise the order id), so the
        /// two must stay in step. The first match is activated and raised, and false means no
        /// screen holds that key.
        /// </summary>
        public static bool ActivateExisting(string CurrentID)
        {
            for (int i = 0; i < Application.OpenForms.Count; i++)
            {
                if (Application.OpenForms[i] is ModifyOrderScreen)
                {
                    ModifyOrderScreen screen = Application.OpenForms[i] as ModifyOrderScreen;
                    if (CurrentID == (screen.modifyPanel.IsByGroup ? screen.modifyPanel.Position.GetGroupId().ToString() : screen.modifyPanel.Position.GetOrderID()))
                    {
                        screen.Activate();
                        screen.Focus();
                        screen.BringToFront();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the data for a confirmation dialog. A position passes through
        /// Utils.CreateModifyActionData with separate SL and TP effective values, a protective
        /// order is unpacked field by field, and any other type yields null.
        /// </summary>
        public static ModifyActionData BuildConfirmationParams(OrderTypes.PositionBase baseOrderPosition, OrderTriggerState slTpHolder)
        {
            OrderTypes.Position2 position = baseOrderPosition as OrderTypes.Position2;
            if (position != null)
            {
                bool? slOrderEffectiveValue = GetSltpAllowed(true, position, slTpHolder);
                bool? tpOrderEffectiveValue = GetSltpAllowed(false, position, slTpHolder);
                return Utils.CreateModifyActionData(position, slTpHolder, position.IsLong(), null, slOrderEffectiveValue, tpOrderEffectiveValue, null);
            }
            OrderTypes.ProtectiveOrder order = baseOrderPosition as OrderTypes.ProtectiveOrder;
            if (order != null)
            {
                double sL = order.GetPrice();
                // The second formatted price equals the order price only when OrderType is 10073;
                // otherwise it is 0 formatted by the instrument.
                double tp = order.OrderType == 10073 ? order.GetPrice() : 0d;
                int typeGroup = order.OrderType;
                // The local named id holds the order's side, and it is passed in that argument
                // position to GetActionData.
                int id = order.GetSide();
                double volume = order.GetQuantity();
                int orderKind = order.TimeInForce;
                string price = order.GetInstrument().formatPrice(sL, true);
                string takeProfitPrice = order.GetInstrument().formatPrice(tp, true);
                string accountLogin = order.GetAccount().AccountLogin;
                IInstrument instrument = order.GetInstrument();
                com.TalnoNor.Trading.cache.ProductType productType = order.ProductCategory;
                OrderTriggerState sltpHolder = slTpHolder;
                bool? effectiveValue = order.IfEffectiveValue();
                ModifyActionData actionData = Utils.GetActionData(typeGroup, id, volume, orderKind, price, takeProfitPrice, accountLogin, instrument, productType, sltpHolder, null, false, null, false, null, null, null, null, null, null, null, effectiveValue);
                // Beyond the fields given to GetActionData, the order id is added as its own
                // confirmation parameter, and the order is recorded as the initiator of the
                // change.
                actionData.AddConfirmationParameter(OrderConfirmationParameter.OrderId, order.GetOrderID());
                actionData.SetChangeInitiatorPosition(order);
                return actionData;
            }
            return null;
        }

        /// <summary>
        /// The result is null when the account does not allow OTH trading, or
        /// when the holder already carries a new SL/TP for this side. It is the default value when
        /// no protective order exists, and otherwise the existing order's own value.
        /// </summary>
        public static bool? GetSltpAllowed(bool isSL, OrderTypes.Position2 position, OrderTriggerState slTpHolder)
        {
            OrderTypes.PositionBase basePosition = position;
            if (!basePosition.GetAccount().AllowTradingOnPrepostMarket)
            {
                return null;
            }
            // The SL side checks the stop price on the holder and the TP side checks the trailing
            // price. Because the account check comes first, a null from it hides both other cases.
            bool isSLTPExist = isSL ? !slTpHolder.IsStopPriceUnset : !slTpHolder.IsTrailingPriceUnset;
            OrderTypes.ProtectiveOrder sLTPOrder = isSL ? position.GetStopLossOrder() : position.GetTakeProfitOrder();
            bool? effectiveValue;
            if (isSLTPExist)
            {
                effectiveValue = null;
            }
            else if (sLTPOrder == null)
            {
                effectiveValue = new bool?(Utils.DefaultEffectiveValue);
            }
            else
            {
                effectiveValue = sLTPOrder.IfEffectiveValue();
            }
            return effectiveValue;
        }

        /// <summary>
        /// Returns whether the SL/TP change may go ahead. When Utils.ShowWarningsSetting is off it
        /// returns true without asking. Otherwise several items get one generic question and a
        /// single item gets a detailed confirmation of its own fields.
        /// </summary>
        public static bool ConfirmSltpChange(List<OrderTypes.PositionBase> list, bool slSelected, bool tpSelected, double offset)
        {
            bool flag = true;
            if (Utils.ShowWarningsSetting)
            {
                if (list.Count > 1)
                {
                    string text;
                    string str = Charting.Localization2.Translate("panel.newOrderEntry.stopLossCheckBox.offset");
                    string str2 = Charting.Localization2.Translate("panel.newOrderEntry.takeProfitCheckBox.offset");
                    string tooltip = Charting.Localization2.Translate("panels.orders.buttons.ModifyOrder.tooltip");
                    // Worked example: slSelected=true and offset=5 gives the "create" text, then
                    // the SL offset label, then " 5?". An offset of 0 or less asks about removal
                    // instead. In both cases slSelected picks SL, and only otherwise TP, whatever
                    // tpSelected holds.
                    if (offset > 0.0)
                    {
                        text = Charting.Localization2.Translate("panels.positions.AdvancedMessageBox.Do you want to create") + " " +
                        (slSelected ? str : str2) + " " + offset + "?";
                    }
                    else
                    {
                        text = Charting.Localization2.Translate("panels.positions.AdvancedMessageBox.Do you want to remove") + " " +
                        (slSelected ? Charting.Localization2.Translate("screen.modifyOrder.Remove SL") :
                        Charting.Localization2.Translate("screen.modifyOrder.Remove TP")) + "?";
                    }
                    // ShowWarningsSetting is passed by ref, so the dialog can switch warnings off
                    // for every later call.
                    flag = (AdvancedMessageBox.ShowWithInstrumentAndWarnings(text, tooltip, MessageBoxButtons.YesNo, ref Utils.ShowWarningsSetting, null, null, null, null, true, "") ==
                    DialogResult.Yes);
                }
                else
                {
                    // With a count of one or less, the first entry is read directly and its SL/TP
                    // parameters are built from the same flags and offset that the change will
                    // use.
                    OrderTypes.PositionBase baseOrderPosition = list[0];
                    OrderTriggerState slTpHolder = ModifyOrderPanel.BuildSltpParams(baseOrderPosition, slSelected, tpSelected, offset);
                    ModifyActionData actionData = BuildConfirmationParams(baseOrderPosition, slTpHolder);
                    string text2;
                    string title2;
                    if (baseOrderPosition is OrderTypes.Position2)
                    {
                        text2 = Charting.Localization2.Translate("screen.confirmation.ModifyPosition.Message");
                        title2 = Charting.Localization2.Translate("screen.confirmation.ModifyPosition");
                    }
                    else
                    {
                        text2 = Charting.Localization2.Translate("screen.confirmation.ModifyOrder.Message");
                        title2 = Charting.Localization2.Translate("screen.confirmation.ModifyOrder");
                    }
                    // Position and order confirmations differ only in their message and title
                    // keys; the parameters come from BuildConfirmationParams.
                    flag = (ConfirmationDialog<OrderConfirmationParameter>.ShowConfirmation(actionData.GetConfirmationParameters(),
                    text2, title2, MessageBoxButtons.YesNo, ref Utils.ShowWarningsSetting, null, null, true, "", com.TalnoNor.Trading.controls.element.AdvancedMessageBoxIcon.Question,
                    "") == DialogResult.Yes);
                }
            }
            return flag;
        }

        /// <summary>
        /// Cancels the position's stop-loss order when type is 2, and its take-profit order for any
        /// other value. With no such order it does nothing.
        /// </summary>
        public static void CancelSltpOrder(OrderTypes.Position2 pos, int type, PlacedFrom ModifyFromScreen = PlacedFrom.OTHER)
        {
            App.Messages.GroupedOrderMessage cancelOrderParams;
            OrderTypes.ProtectiveOrder sltpOrder = type == 2 ? pos.GetStopLossOrder() : pos.GetTakeProfitOrder();
            if (sltpOrder != null)
            {
                // With Utils.ModifyDoubleClick set, the cancel goes through the cancel
                // confirmation flow instead of being sent here.
                if (Utils.ModifyDoubleClick)
                {
                    OrderActions.ShowCancelConfirmation(sltpOrder, ModifyFromScreen, false, null, "");
                    return;
                }
                cancelOrderParams = OrderRequests.RequestFactory.CreateCancelParams(sltpOrder, (CloseCallback)null, (CancelRequest)null, ModifyFromScreen);
                // The cancel request runs on a thread-pool task that is not awaited, so this
                // method returns before the connection manager answers.
                Task.Run<CloseRequest>(() => sltpOrder.DataCache.ConnectionManager.CancelOrder(cancelOrderParams));
            }
        }

        /// <summary>
        /// The button has two roles. While a deal confirmation is active it confirms the cancel and
        /// closes through closeAction; otherwise it submits the panel's modification.
        /// </summary>
        private void ModifyBtn_Click(object sender, EventArgs e)
        {
            if (cancelRequest != null && cancelRequest.ConfirmDealActive())
            {
                cancelRequest.CancelConfirmed = true;
                closeAction?.Invoke();
                return;
            }
            // When the button is disabled, the click only closes through closeAction, if one is
            // set, and no modification is sent.
            if (!modifyBtn.Enabled)
            {
                closeAction?.Invoke();
                return;
            }
            modifyPanel.ModifyOrder(true);
        }
        private void CloseBtn_Click(object sender, EventArgs e)
        {
            OnCloseClick();
        }
        /// <summary>
        /// When closeAction is set it replaces Close, which is how a host can keep the form open or
        /// handle closing itself.
        /// </summary>
        protected virtual void OnCloseClick()
        {
            if (closeAction != null)
            {
                closeAction.Invoke();
                return;
            }
            Close();
        }
        /// <summary>
        /// Keys are handled only while this form is a top-level window; when it is hosted as a
        /// child, the base key handling is skipped.
        /// </summary>
        protected override void ProcessKey(Keys key)
        {
            if (!base.TopLevel)
            {
                return;
            }
            base.ProcessKey(key);
        }
        /// <summary>
        /// Runs on the background tick. It recomputes the validation message and the button state,
        /// then changes the UI only when either differs from what is shown, marshalling to the UI
        /// thread when needed. Any exception leaves the button and error as they were.
        /// </summary>
        private void OnBackgroundTick()
        {
            bool isButtonEnabled;
            string errrr;
            try
            {
                // Reading the field once into a local means a concurrent null from OnFormClosing
                // cannot take the panel away during this pass.
                ModifyOrderPanel panel = modifyPanel;
                if (panel == null)
                {
                    return;
                }
                errrr = panel.ValidateSltpParams();
                bool canModify = this.IsModifiable();
                // Example: no error text, no cancel requested, panel idle, order valid and
                // modifiable gives true. Once a cancel has been requested, the button stays
                // enabled only while a deal confirmation is active.
                isButtonEnabled = (string.IsNullOrEmpty(errrr) && (!cancelRequested || cancelRequest.ConfirmDealActive()) && !panel.IsBusy && panel.IsOrderValid()) & canModify;
                // A ReceivedBy value can veto the button even when everything else passes, and its
                // message replaces the validation text.
                ErrorCode? receivedBy = panel.ReceivedBy;
                if (receivedBy.HasValue)
                {
                    TradeHistory.TradeAccessResult result = TradeHistory.TradeAllowance.CheckReceivedBy(receivedBy.Value);
                    if (!result.IsAllowed)
                    {
                        errrr = result.Message;
                        isButtonEnabled = false;
                    }
                }
                if (modifyBtn.Enabled != isButtonEnabled || AdditionalError != errrr)
                {
                    // Until the button's handle exists, nothing is updated; the next tick tries
                    // again.
                    if (this.modifyBtn.Created)
                    {
                        if (modifyBtn.InvokeRequired)
                        {
                            modifyBtn.Invoke(new Action(delegate
                            {
                                this.modifyBtn.Enabled = isButtonEnabled;
                                AdditionalError = errrr;
                            }));
                        }
                        else
                        {
                            modifyBtn.Enabled = isButtonEnabled;
                            AdditionalError = errrr;
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// A position needs trade permission and its localizer key not hidden; a protective order
        /// needs CheckOrderModify to allow it. Null or any other type is never modifiable.
        /// </summary>
        internal bool IsModifiable()
        {
            if (this.orderPosition != null)
            {
                OrderTypes.Position2 position = this.orderPosition as OrderTypes.Position2;
                if (position != null)
                {
                    return TradeHistory.TradeAllowance.CanModifyPosition(position) && !Localizer.IsHidden("screen.modifyOrder.modifyPosition");
                }
                OrderTypes.ProtectiveOrder order = this.orderPosition as OrderTypes.ProtectiveOrder;
                if (order != null)
                {
                    return TradeHistory.TradeAllowance.CheckOrderModify(order).IsAllowed;
                }
            }
            return false;
        }
        private void OnGuiTick()
        {
            modifyPanel?.Tick();
        }
        private void OnGraphicsTick()
        {
            modifyPanel?.UpdateGraphics();
        }
        /// <summary>
        /// No null check is needed here because this handler is removed in OnFormClosing before the
        /// panel is cleared.
        /// </summary>
        private void OnSettingsChanged()
        {
            modifyPanel.Populate();
        }
        private void OnControlSizeChanged(Size s)
        {
            UpdateLayout();
        }
        /// <summary>
        /// Called by the cancel request, possibly off the UI thread. It re-posts itself with
        /// BeginInvoke, then marks the cancel as requested, which in the shown code is never reset.
        /// The button caption shows the cancel wording only while a deal confirmation is active.
        /// </summary>
        private void OnCancelStateChanged()
        {
            if (modifyBtn.InvokeRequired)
            {
                modifyBtn.BeginInvoke(new RefreshHandler(this.OnCancelStateChanged));
                return;
            }
            cancelRequested = true;
            if (cancelRequest.ConfirmDealActive())
            {
                modifyBtn.Text = Charting.Localization2.Translate("Cancel Request");
                return;
            }
            modifyBtn.Text = Charting.Localization2.Translate("screen.modifyOrder.modify");
        }
        /// <summary>
        /// Removing a newly created delegate works because delegates built on the same target and
        /// method compare equal. The panel is disposed and set to null last, which the null checks
        /// in the tick handlers rely on.
        /// </summary>
        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            MainForm.Instance.Backgr6Tick -= new RefreshHandler(OnBackgroundTick);
            MainForm.Instance.GuiTick6 -= new RefreshHandler(OnGuiTick);
            MainForm.Instance.GuiTick1 -= new RefreshHandler(OnGraphicsTick);
            MainForm.Instance.SettingsChanged -= new Action(OnSettingsChanged);
            if (modifyPanel != null)
            {
                modifyPanel.ControlSizeChanged -= new Action<Size>(OnControlSizeChanged);
                modifyPanel.CloseRequested -= new RefreshHandler(OnCloseRequested);
                modifyPanel.Dispose();
                modifyPanel = null;
            }
        }
        /// <summary>
        /// Raised by the panel. With closeAction set, that action runs instead of closing.
        /// </summary>
        private void OnCloseRequested()
        {
            // The screen closes once the answer to its request has been handled.
            if (cancelRequest != null && cancelRequest.Handled)
            {
                if (closeAction != null)
                {
                    closeAction.Invoke();
                    return;
                }
                // For a hidden form, the closing cleanup is run directly, so subscriptions are
                // removed and the panel disposed before Close is called.
                if (!this.Visible)
                {
                    this.OnFormClosing(this, new FormClosingEventArgs(CloseReason.None, false));
                }
                base.Close();
            }
        }
        /// <summary>
        /// Only the position panel is resized; an order panel keeps its own width.
        /// </summary>
        public void SetWidth(int width)
        {
            this.Width = width;
            // Keeps the buttons 20 px from the right edge; for example, width 346 with a 330 px
            // group gives Left = 346 - 330 - 20 = -4.
            this.buttonGroupBox.Left = this.Width - this.buttonGroupBox.Width - 20;
            ModifyOrderPanel3 positionPanel = this.modifyPanel as ModifyOrderPanel3;
            if (positionPanel != null)
            {
                positionPanel.ApplyWidth(this.Width);
            }
        }

        /// <summary>
        /// Builds the controls around the modify panel. The client size set here is only a start,
        /// since UpdateLayout recomputes the height from the panel.
        /// </summary>
        private void BuildLayout()
        {
            this.MinimizeBox = false;
            this.Name = "ModifyOrderScreen";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(346, 637);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.additionalErrorsPictureBox = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedPictureBox();
            this.additionalErrorsPictureBox.Location = new System.Drawing.Point(11, 27);
            this.additionalErrorsPictureBox.Name = "additionalErrorsPictureBox";
            this.additionalErrorsPictureBox.Size = new System.Drawing.Size(32, 32);
            this.additionalErrorsPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.additionalErrorsPictureBox.TabIndex = 26;
            this.additionalErrorsPictureBox.TabStop = false;
            this.additionalErrorLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.additionalErrorLabel.BackColor = System.Drawing.Color.Transparent;
            this.additionalErrorLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.additionalErrorLabel.CustomForeColor = System.Drawing.Color.DarkRed;
            this.additionalErrorLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.additionalErrorLabel.Location = new System.Drawing.Point(57, 19);
            // Equal minimum and maximum widths fix the label at 200 px, so only its height changes
            // with the text.
            this.additionalErrorLabel.MaximumSize = new System.Drawing.Size(200, 0);
            this.additionalErrorLabel.MinimumSize = new System.Drawing.Size(200, 0);
            this.additionalErrorLabel.Name = "additionalErrorLabel";
            this.additionalErrorLabel.ShowToolTip = false;
            this.additionalErrorLabel.Size = new System.Drawing.Size(200, 42);
            this.additionalErrorLabel.TabIndex = 27;
            this.additionalErrorLabel.Text = "У вас имеются незакрытые позиции.\r\nВы точн хотите выйти?";
            this.additionalErrorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.additionalErrorLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.additionalErrorLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // Re-measures the label whenever its text changes, ahead of the AdditionalError
            // setter's own height logic.
            this.additionalErrorLabel.TextChanged += AdditionalErrorLabel_TextChanged;
            this.additionalErrorPanel = new Controls2.ColoredPanel();
            this.additionalErrorPanel.Controls.Add(this.additionalErrorsPictureBox);
            this.additionalErrorPanel.Controls.Add(this.additionalErrorLabel);
            this.additionalErrorPanel.Location = new System.Drawing.Point(0, 440);
            this.additionalErrorPanel.Name = "additionalErrorPanel";
            this.additionalErrorPanel.Size = new System.Drawing.Size(395, 88);
            this.additionalErrorPanel.TabIndex = 40;
            // Hidden until the AdditionalError setter receives a non-empty text.
            this.additionalErrorPanel.Visible = false;
            this.Controls.Add(this.additionalErrorPanel);
            this.buttonGroupBox = new System.Windows.Forms.Panel();
            this.buttonGroupBox.BackColor = System.Drawing.Color.Transparent;
            this.buttonGroupBox.Controls.Add(this.CloseBtn);
            this.buttonGroupBox.Controls.Add(this.modifyBtn);
            this.buttonGroupBox.Location = new System.Drawing.Point(-3, 530);
            this.buttonGroupBox.Name = "buttonGroupBox";
            this.buttonGroupBox.Size = new System.Drawing.Size(330, 49);
            this.buttonGroupBox.TabIndex = 39;
            this.Controls.Add(this.buttonGroupBox);
            this.CloseBtn = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.CloseBtn.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.CloseBtn.Checked = false;
            this.CloseBtn.Cursor = System.Windows.Forms.Cursors.Default;
            // Cancel as DialogResult marks the close button as the cancel choice; its Click
            // handler closes the form through OnCloseClick.
            this.CloseBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CloseBtn.Group = null;
            this.CloseBtn.Image = null;
            this.CloseBtn.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.CloseBtn.ImageCheked = null;
            this.CloseBtn.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.CloseBtn.Location = new System.Drawing.Point(231, 8);
            this.CloseBtn.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.CloseBtn.Name = "CloseButton";
            this.CloseBtn.Size = new System.Drawing.Size(98, 25);
            this.CloseBtn.TabIndex = 39;
            this.CloseBtn.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.CancelButton;
            this.CloseBtn.Text = "<Close>";
            this.CloseBtn.Tooltip = null;
            this.CloseBtn.TooltipSubButton = null;
            this.CloseBtn.Click += CloseBtn_Click;
            this.buttonGroupBox.Controls.Add(this.CloseBtn);
            this.modifyBtn = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.modifyBtn.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.modifyBtn.Checked = false;
            this.modifyBtn.Cursor = System.Windows.Forms.Cursors.Default;
            this.modifyBtn.DialogResult = System.Windows.Forms.DialogResult.None;
            this.modifyBtn.Group = null;
            this.modifyBtn.Image = null;
            this.modifyBtn.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.modifyBtn.ImageCheked = null;
            this.modifyBtn.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.modifyBtn.Location = new System.Drawing.Point(129, 8);
            this.modifyBtn.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.modifyBtn.Name = "ModifyButton";
            this.modifyBtn.Size = new System.Drawing.Size(98, 25);
            this.modifyBtn.TabIndex = 38;
            this.modifyBtn.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
            this.modifyBtn.Text = "<Modify>";
            this.modifyBtn.Tooltip = null;
            this.modifyBtn.TooltipSubButton = null;
            this.modifyBtn.Click += ModifyBtn_Click;
            this.buttonGroupBox.Controls.Add(this.modifyBtn);
        }
        /// <summary>
        /// Word-wraps the text within the label's fixed width and fits the label height to it. The
        /// panel then fits the taller of label and icon; for example, top 19 with a measured height
        /// of 42 gives 61, against the icon's bottom of 27 + 32 = 59, so the panel becomes 61.
        /// Empty text changes nothing.
        /// </summary>
        private void AdditionalErrorLabel_TextChanged(object sender, EventArgs e)
        {
            string text = this.additionalErrorLabel.Text;
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            Size size = TextRenderer.MeasureText(text, this.additionalErrorLabel.Font, new Size(this.additionalErrorLabel.Width, int.MaxValue), TextFormatFlags.WordBreak);
            this.additionalErrorLabel.Height = size.Height;
            this.additionalErrorPanel.Height = Math.Max(this.additionalErrorLabel.Bottom, this.additionalErrorsPictureBox.Bottom);
        }
        /// <summary>
        /// Sets the title from the panel and its Position, then the button captions. This also
        /// resets the modify button to its normal caption, whatever the cancel state is.
        /// </summary>
        public virtual void Localize()
        {
            if (modifyPanel != null)
            {
                modifyPanel.Localize();
                if (modifyPanel.Position != null)
                {
                    string text = modifyPanel.Position.GetOrderID();
                    // For a group, the id shown becomes "for group id=" followed by the group id,
                    // in place of the order id.
                    if (modifyPanel.IsByGroup)
                    {
                        text = "for group id=" + modifyPanel.Position.GetGroupId();
                    }
                    if (modifyPanel is ModifyOrderPanel3)
                    {
                        Text = Charting.Localization2.Translate((modifyPanel.IsByGroup) ? "screen.modifyOrder.modifyPositions" : "screen.modifyOrder.modifyPosition") + " (" + text + ")";
                    }
                    else
                    {
                        // A single order gets a plain title without an id; a group of orders gets
                        // the "Change orders" title with the group text.
                        Text = ((modifyPanel.IsByGroup) ? (Charting.Localization2.Translate("screen.modifyOrder.Change orders") + " (" + text + ")") : Charting.Localization2.Translate("screen.modifyOrder.modify.title"));
                    }
                }
            }
            modifyBtn.Text = Charting.Localization2.Translate("screen.modifyOrder.modify");
            CloseBtn.Text = Charting.Localization2.Translate("screen.modifyOrder.cancel");
        }
        /// <summary>
        /// Applies the base theme first, then the error panel borders, the label colour, the
        /// warning icon and the background, and finally passes the change to the panel.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            this.additionalErrorPanel.Borders.TopColor = AppContext2.Instance.ThemeColors.Colors.Window_SeparatorTopColor;
            this.additionalErrorPanel.Borders.BottomColor = AppContext2.Instance.ThemeColors.Colors.Window_SeparatorBottomColor;
            this.additionalErrorLabel.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.TableValueDownForeColor;
            this.additionalErrorsPictureBox.Image = AppContext2.Instance.ThemeColors.GetBitmap("i_messagebox.32x32_icon_warning.png", false);
            this.BackColor = AppContext2.Instance.ThemeColors.Colors.ModifyScreenAdvanced_BackColor;
            if (this.modifyPanel != null)
            {
                this.modifyPanel.ThemeChanged();
            }
        }
        /// <summary>
        /// Stacks the controls vertically: buttons directly under the panel, or, while an error is
        /// visible, the error panel there and the buttons 10 px below it. Example: panel height 400
        /// with a 61 px error puts the buttons at 471, their bottom at 520, and the form Height at
        /// 550.
        /// </summary>
        private void UpdateLayout()
        {
            buttonGroupBox.Top = this.modifyPanel.Height;
            if (this.additionalErrorPanel.Visible)
            {
                this.additionalErrorPanel.Top = this.buttonGroupBox.Top;
                this.buttonGroupBox.Top += this.additionalErrorPanel.Height + 10;
            }
            // The 30 px added to the buttons' bottom leaves room below the button row.
            Height = buttonGroupBox.Bottom + 30;
            this.Refresh();
        }
    }
}
