/*
 * Hosts an order or position modification panel in a dialog and adds static helpers that open or
 * reuse the dialog, build modify requests, confirm quick SL/TP changes and cancel protection
 * orders. The constructor picks a PositionModifyPanel for a Position2 and an OrderModifyPanel
 * otherwise, and subscribes to four MainWindow events; FormClosing unsubscribes them and disposes
 * the panel. On each StateRefresh, UpdateButtonState reads the panel's error, validity and account
 * check, then sets the Modify button's Enabled state and ErrorText, whose setter shows or hides
 * the error box and calls UpdateLayout. A shared RequestTracker turns the Modify button into a
 * cancel button while a request runs.
 */
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using AccountDetails2;
using Globals;
using OrderEntry;
using Orders2;
using OrderServices;
using PanelNameAttribute;
using Session;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using LorbeVik.Cache.Orders;

namespace App.ModifyOrders {
    [ScreenName("ModifyScreenAdvanced")]
    public partial class ModifyOrderForm : AdvancedForm, ILocalizableScreen, IThemeLocalizable {
        /// <summary>
        /// Setting a non-empty text shows the error panel sized to the label's bottom edge; null or
        /// empty hides it, and in both cases the form is laid out again.
        /// </summary>
        public string ErrorText {
            get { return errorText; }
            set
            {
                errorText = value;
                if (!string.IsNullOrEmpty(errorText)) {
                    errorPanel.Visible = true;
                    errorLabel.Text = errorText;
                    // The label's bottom edge sets the height: a top of 19 and a height of 42 give
                    // 61.
                    errorPanel.Height = errorLabel.Height + errorLabel.Top;
                    // The panel is kept at least 40 pixels high so the 32-pixel icon fits, and the
                    // icon is centred vertically: for a height of 40 its top is 4.
                    if (errorPanel.Height < 40) {
                        errorPanel.Height = 40;
                    }
                    errorPictureBox.Top = (errorPanel.Height - errorPictureBox.Height) / 2;
                } else {
                    errorPanel.Visible = false;
                }
                UpdateLayout();
            }
        }

        /// <summary>
        /// The tracker is created before the panel because the panel receives it and reports
        /// request state through it. An object that is neither a Position2 nor an Order2 fails the
        /// cast to Order2 with an InvalidCastException.
        /// </summary>
        internal ModifyOrderForm(Position3 baseOrderPosition, bool isByGroup) {
            AllowBorder = false;
            MainWindow.Instance.StateRefresh += UpdateButtonState;
            MainWindow.Instance.Ticked += OnTick;
            MainWindow.Instance.GraphicsUpdate += OnUpdateGraphics;
            MainWindow.Instance.DataReloaded += OnRepopulate;
            orderPosition = baseOrderPosition;
            requestTracker = new RequestTracker();
            requestTracker.SetStateChangedHandler(OnRequestStateChanged);
            Position2 ord2 = baseOrderPosition as Position2;
            if (ord2 != null) {
                modifyPanel = new PositionModifyPanel(ord2, requestTracker);
            } else {
                modifyPanel = new OrderModifyPanel((Order2)baseOrderPosition, requestTracker, isByGroup);
            }
            modifyPanel.IsByGroup = isByGroup;
            modifyPanel.PanelSizeChanged += OnPanelSizeChanged;
            modifyPanel.RequestCompleted += OnRequestCompleted;
            FormClosing += ModifyOrderForm_FormClosing;
            // Populate, ThemeChanged and Localize run after InitializeComponent because they touch
            // the error panel and buttons that it creates.
            InitializeComponent();
            Controls.Add(modifyPanel);
            modifyPanel.Populate();
            modifyPanel.ThemeChanged();
            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// The ID is the group id in group mode, the order id otherwise, and empty for a null
        /// order. An open form with the same ID is activated instead of a second one being created.
        /// Disconnected mode shows a message and stops. In quick mode the form is never shown, and
        /// the panel applies the SL/TP tick offset directly.
        /// </summary>
        public static void OpenModifyForm(Order2 order, int tickOffset, bool slSelected, bool tpSelected, bool isByGroup, bool isQuickSLTP, string focusedControl = null, PlacedFrom placedFrom = PlacedFrom.TERMINAL) {
            string CurrentID = "";
            if (order != null) {
                CurrentID = isByGroup ? order.GetGroupId().ToString() : order.GetId();
            }
            if (ActivateExistingForm(CurrentID)) {
                return;
            }
            if (Session.AppContext.GetCurrent().GetSession().IsDisconnectedMode()) {
                AccountDetails2.MessageBox.Show(Localizer.GetString("general.messageBox.Function is not allowed in disconnected mode!"), null);
                return;
            }
            ModifyOrderForm modifyForm = new ModifyOrderForm(order, isByGroup);
            modifyForm.isDrawCaptionSeparator = true;
            modifyForm.modifyPanel.PlacedFrom = placedFrom;
            QuickSLTPParameters p = new QuickSLTPParameters(isQuickSLTP, slSelected, tpSelected);
            modifyForm.modifyPanel.QuickParameters = p;
            if (!isQuickSLTP) {
                modifyForm.Show();
                if (!string.IsNullOrEmpty(focusedControl)) {
                    modifyForm.modifyPanel.FocusControl(focusedControl);
                } else if ((slSelected && !tpSelected) || (slSelected && tpSelected)) {
                    modifyForm.modifyPanel.FocusControl("SL");
                } else if (!slSelected && tpSelected) {
                    modifyForm.modifyPanel.FocusControl("TP");
                }
            } else {
                modifyForm.modifyPanel.ApplyQuickSLTP(p, tickOffset);
            }
        }

        /// <summary>
        /// Scans Application.OpenForms and activates, focuses and raises the first ModifyOrderForm
        /// whose ID matches, returning true. It returns false when none matches.
        /// </summary>
        public static bool ActivateExistingForm(string CurrentID) {
            for (int i = 0; i < Application.OpenForms.Count; i++) {
                if (Application.OpenForms[i] is ModifyOrderForm) {
                    ModifyOrderForm mod = Application.OpenForms[i] as ModifyOrderForm;
                    // For a group dialog CurrentID holds the group id, so it is compared with the
                    // group id of an open group panel and with the order id otherwise.
                    if (CurrentID == (mod.modifyPanel.IsByGroup ? mod.modifyPanel.OrderPosition.GetGroupId().ToString() : mod.modifyPanel.OrderPosition.GetId())) {
                        mod.Activate();
                        mod.Focus();
                        mod.BringToFront();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// For a Position2 the request comes from CreatePositionModifyRequest over the open
        /// quantity, so newPrice, newStopPrice and newAmount are ignored. For an Order2 a new order
        /// request copies the order's type, side, validity, account, instrument and route, takes
        /// the new price, stop price and amount, and stores the order id under NEW_ORDER_CLIENT_ID.
        /// Both kinds then get the same SL/TP, trailing, offset and trigger fields plus the global
        /// offset mode. Any other type returns null.
        /// </summary>
        public static OrderRequest BuildModifyParameters(
            Position3 baseOrderPosition,
            string newPrice,
            string newStopPrice,
            double newAmount,
            string newSL,
            string newSLL,
            string newTP,
            bool isSlTrail,
            bool slOffset,
            bool tpOffset,
            TriggerPrice? slTrigger,
            TriggerPrice? tpTrigger
        ) {
            if (baseOrderPosition is Position2 pos) {
                OrderRequest request = Utils.CreatePositionModifyRequest(pos, pos.GetOpenQuantity());
                request.SetBaseOrderPosition(pos);
                request.SetStopLoss(newSL);
                request.SetStopLossLimit(newSLL);
                request.SetTakeProfit(newTP);
                request.SetTrailingStop(isSlTrail);
                request.SetStopLossOffset(slOffset);
                request.SetTakeProfitOffset(tpOffset);
                request.SetOffsetMode(Utils.OffsetMode);
                request.SetStopLossTrigger(slTrigger);
                request.SetTakeProfitTrigger(tpTrigger);
                return request;
            } else if (baseOrderPosition is Order2 ord) {
                OrderRequest DependentOrder = Utils.CreateOrderRequest(
                          ord.GetOrderType(),
                          ord.GetSide(),
                          newAmount,
                          ord.GetValidity(),
                          newPrice,
                          newStopPrice,
                          ord.GetAccount().AccountLogin,
                          ord.GetInstrument(),
                          ord.Route,
                          null,
                          false,
                          null,
                          false,
                          null,
                          null,
                          null,
                          null,
                          null,
                          null);
                string OrderClientIDForSLTPModify = ord.GetId();

                DependentOrder.SetParameter(OrderConfirmationParameter.NEW_ORDER_CLIENT_ID, OrderClientIDForSLTPModify);
                DependentOrder.SetBaseOrderPosition(ord);
                DependentOrder.SetStopLoss(newSL);
                DependentOrder.SetStopLossLimit(newSLL);
                DependentOrder.SetTakeProfit(newTP);
                DependentOrder.SetTrailingStop(isSlTrail);
                DependentOrder.SetStopLossOffset(slOffset);
                DependentOrder.SetTakeProfitOffset(tpOffset);
                DependentOrder.SetOffsetMode(Utils.OffsetMode);
                DependentOrder.SetStopLossTrigger(slTrigger);
                DependentOrder.SetTakeProfitTrigger(tpTrigger);
                return DependentOrder;
            }
            return null;
        }

        /// <summary>
        /// Returns true without asking when Utils.ShowConfirmations is off. For several items it
        /// shows a plain yes/no question. For one item it builds the actual request and shows its
        /// confirmation parameters. The ref flag lets the box change ShowConfirmations. With
        /// confirmations on, list must hold at least one item, because list[0] is read.
        /// </summary>
        public static bool ConfirmModification(List<Position3> list, bool slSelected, bool tpSelected, int tickOffset, bool usePointSize = false, double? pointSize = null) {
            bool showPoints = usePointSize && pointSize.HasValue;
            // Without a point size, the tick count is printed as is. With one, the count is
            // multiplied by it and formatted with "N" and the decimal count Utils.GetDecimalPlaces
            // returns. If that count is 2 for 0.01, then 15 ticks give 0.15.
            Func<double, string> zeroPad = s => {
                if (!showPoints) {
                    return s.ToString();
                }
                return (s * pointSize.Value).ToString("N" + Utils.GetDecimalPlaces((decimal)pointSize.Value).ToString());
            };
            bool rez = true;
            if (Utils.ShowConfirmations) {
                if (list.Count > 1) {
                    string text;
                    string dialogSLOffset = Localizer.GetString("panel.newOrderEntry.stopLossCheckBox.offset");
                    string dialogTPOffset = Localizer.GetString("panel.newOrderEntry.takeProfitCheckBox.offset");
                    string captionMessage = Localizer.GetString("panels.orders.buttons.ModifyOrder.tooltip");
                    // A positive offset asks to create the SL or TP offset, while zero or a
                    // negative offset asks to remove it. The SL wording is used whenever
                    // slSelected is set, and TP otherwise.
                    if (tickOffset > 0) {
                        text = Localizer.GetString("panels.positions.AdvancedMessageBox.Do you want to create") + " " + (slSelected ? dialogSLOffset : dialogTPOffset) + " " + tickOffset + "?";
                    } else {
                        text = Localizer.GetString("panels.positions.AdvancedMessageBox.Do you want to remove") + " " + (slSelected ? Localizer.GetString("screen.modifyOrder.Remove SL") : Localizer.GetString("screen.modifyOrder.Remove TP")) + "?";
                    }
                    rez = AccountDetails2.MessageBox.Show(text, captionMessage, MessageBoxButtons.YesNo, ref Utils.ShowConfirmations) == DialogResult.Yes;
                } else {
                    // sl and tp become the offset flags of the request: true means the value is a
                    // tick offset, and they are set to false when an existing absolute price is
                    // copied instead.
                    bool sl = true, tp = true;
                    Order2 order = list[0] as Order2;
                    Position2 pos = list[0] as Position2;
                    string slValue = string.Empty, slLimitValue = string.Empty;
                    TriggerPrice? slTrigger = SLTPTriggerParameters.GetDefaultTriggerPrice(list[0], true);
                    TriggerPrice? tpTrigger = SLTPTriggerParameters.GetDefaultTriggerPrice(list[0], false);
                    // A zero offset with SL selected clears the SL with empty values. The second
                    // branch is reached only with a non-zero offset and turns it into the SL
                    // value. Otherwise a position's existing SL order is kept as absolute prices,
                    // with both stop and limit prices for a stop-limit. For an Order2 the values
                    // stay empty.
                    if (tickOffset == 0 && slSelected) {
                        slLimitValue = slValue = string.Empty;
                    } else if (slSelected && (tickOffset != 0 || !list[0].HasSL)) {
                        slValue = zeroPad(tickOffset);
                        // A limit offset is added when the item already has a stop-limit, or when
                        // a new SL is created and stop-limit is the default.
                        if (list[0].HasStopLossLimit || (Utils.UseStopLossLimitByDefault && !list[0].HasSL)) {
                            slLimitValue = zeroPad(Utils.DefaultStopLossLimitOffset);
                        }
                    } else {
                        if (pos?.GetStopLossOrder() != null) {
                            Order2 dorder = pos.GetStopLossOrder();
                            sl = false;
                            if (dorder.HasStopLossLimit) {
                                slValue = dorder.InstrumentInfo.formatPrice(dorder.GetStopPrice(), true);
                                slLimitValue = dorder.InstrumentInfo.formatPrice(dorder.GetPrice(), true);
                            } else {
                                slValue = pos.GetStopLossOrder().GetFormattedPrice();
                            }
                        }
                    }
                    string tr = "";
                    // TP follows the same three cases as SL, but without a limit part.
                    if (tickOffset == 0 && tpSelected) {
                        tr = "";
                    } else if (tpSelected && (tickOffset != 0 || !list[0].HasTP)) {
                        tr = zeroPad(tickOffset);
                    } else {
                        if (pos?.GetTakeProfitOrder() != null) {
                            tp = false;
                            tr = pos.GetTakeProfitOrder().GetFormattedPrice();
                        }
                    }
                    double newPrice = list[0].GetPrice();
                    // The stop price repeats the price only when the order type equals 10073, and
                    // it is 0 for positions and other orders.
                    double stopPrice = order != null && order.GetOrderType() == 10073 ? list[0].GetPrice() : 0;
                    OrderRequest modifyRequest = BuildModifyParameters(
                               list[0],
                               list[0].GetInstrument().formatPrice(newPrice, true),
                               list[0].GetInstrument().formatPrice(stopPrice, true),
                               list[0].GetAmount(),
                               slValue, slLimitValue, tr,
                               false,
                               sl, tp,
                               slTrigger, tpTrigger
                        );
                    string Message;
                    string captionMessage;
                    // The message and caption depend on whether the single item is a position.
                    if (pos != null) {
                        Message = Localizer.GetString("screen.confirmation.ModifyPosition.Message");
                        captionMessage = Localizer.GetString("screen.confirmation.ModifyPosition");
                    } else {
                        Message = Localizer.GetString("screen.confirmation.ModifyOrder.Message");
                        captionMessage = Localizer.GetString("screen.confirmation.ModifyOrder");
                    }
                    rez = ConfirmationBox<OrderConfirmationParameter>.Show(
                          modifyRequest.GetConfirmationParameters(),
                          Message,
                          captionMessage,
                          MessageBoxButtons.YesNo,
                          ref Utils.ShowConfirmations,
                          null,
                          null,
                          true,
                          "",
                          AdvancedMessageBoxIcon.Question,
                          ""
                          ) == DialogResult.Yes;
                }
            }
            return rez;
        }

        /// <summary>
        /// A type of 2 picks the stop-loss order, and any other value picks the take-profit order.
        /// Without such an order nothing happens. With allowModifyWithoutScreen the cancel goes
        /// through ModifyDialog.CancelOrder. Otherwise it is sent on a thread-pool task that is not
        /// awaited, so the method returns before the send finishes and its exceptions are not
        /// observed here.
        /// </summary>
        public static void CancelProtectionOrder(Position2 pos, int type, PlacedFrom ModifyFromScreen = PlacedFrom.TERMINAL) {
            Order2 sltpOrder = type == 2 ? pos.GetStopLossOrder() : pos.GetTakeProfitOrder();
            if (sltpOrder != null) {
                if (Utils.allowModifyWithoutScreen) {
                    ModifyDialog.CancelOrder(sltpOrder, ModifyFromScreen, false, null, "");
                    return;
                }
                var cancelOrderParams = OrderFactory.CreateCancelParameters(sltpOrder, null, null, ModifyFromScreen);
                Task.Run(() => sltpOrder.GetConnection().GetOrderSender().SendCancel(cancelOrderParams));
            }
        }

        /// <summary>
        /// While a request runs, the click sets CancelRequested, which OnRequestCompleted reads
        /// later, and calls the close handler. A disabled button only calls the close handler.
        /// Otherwise the panel sends the modification. With no closeHandler set, the first two
        /// branches close nothing at once.
        /// </summary>
        private void ModifyButton_Click(object sender, EventArgs e) {
            if ((requestTracker != null) && requestTracker.IsInProgress()) {
                requestTracker.CancelRequested = true;
                closeHandler?.Invoke();
            } else if (!modifyButton.Enabled) {
                closeHandler?.Invoke();
            } else {
                modifyPanel.ModifyOrder(true);
            }
        }

        private void CloseButton_Click(object sender, EventArgs e) {
            OnCloseClick();
        }

        /// <summary>
        /// A close handler, when set, replaces Close, for example when the form is hosted by
        /// another window.
        /// </summary>
        protected virtual void OnCloseClick() {
            if (closeHandler != null) {
                closeHandler.Invoke();
            } else {
                Close();
            }
        }

        /// <summary>
        /// Keys are ignored while the form is not top-level, so an embedded form does not react to
        /// shortcuts.
        /// </summary>
        protected override void ProcessKey(Keys key) {
            if (!TopLevel) {
                return;
            }
            base.ProcessKey(key);
        }

        /// <summary>
        /// The button is enabled only when there is no error, the panel is not busy, it is valid
        /// and the item is modifiable. In addition, either no request has started yet or one is
        /// still running, which keeps the cancel button clickable. Once a request has finished, the
        /// button stays disabled. A failed account check replaces the error text.
        /// </summary>
        private void UpdateButtonState() {
            string error;
            bool isButtonEnabled;
            try {
                if (modifyPanel == null) {
                    return;
                }
                error = modifyPanel.GetError();
                bool isModifiable = IsModifiable();
                isButtonEnabled = string.IsNullOrEmpty(error)
                                  && (!requestStarted || requestTracker.IsInProgress())
                                  && !modifyPanel.IsBusy
                                  && modifyPanel.IsValid()
                                  && isModifiable;
                AccountCheck? accountCheck = modifyPanel.RequiredAccountCheck;
                if (accountCheck.HasValue) {
                    ActionResult result = OrderValidator.CheckAccount(accountCheck.Value);
                    if (!result.Success) {
                        error = result.GetMessage();
                        isButtonEnabled = false;
                    }
                }

                // The UI is touched only when a value changed and the button handle exists. Invoke
                // marshals the update onto the UI thread when called from another thread.
                if (modifyButton.Enabled != isButtonEnabled || ErrorText != error) {
                    if (modifyButton.Created) {
                        if (modifyButton.InvokeRequired) {
                            modifyButton.Invoke(
                               new Action(
                                  () => {
                                      modifyButton.Enabled = isButtonEnabled;
                                      ErrorText = error;
                                  }
                               )
                            );
                        } else {
                            modifyButton.Enabled = isButtonEnabled;
                            ErrorText = error;
                        }
                    }
                }
            } catch { }
        }

        /// <summary>
        /// A position needs CanModifyPosition, and its screen key must not be locked. An order
        /// needs a successful CheckOrderModify. A null or any other type gives false.
        /// </summary>
        internal bool IsModifiable() {
            if (orderPosition != null) {
                if (orderPosition is Position2 pos) {
                    return OrderValidator.CanModifyPosition(pos) && !Localizer.IsLocked("screen.modifyOrder.modifyPosition");
                } else if (orderPosition is Order2 ord) {
                    return OrderValidator.CheckOrderModify(ord).Success;
                }
            }
            return false;
        }

        /// <summary>
        /// The null checks matter because FormClosing sets modifyPanel to null while MainWindow
        /// events may still arrive.
        /// </summary>
        private void OnTick() { modifyPanel?.Tick(); }
        private void OnUpdateGraphics() { modifyPanel?.UpdateGraphics(); }
        private void OnRepopulate() { modifyPanel.Populate(); }
        private void OnPanelSizeChanged(Size s) { UpdateLayout(); }

        /// <summary>
        /// This can be raised off the UI thread, so it re-posts itself with BeginInvoke.
        /// requestStarted, once true, changes how UpdateButtonState enables the button. The caption
        /// shows cancel while the request is in progress.
        /// </summary>
        private void OnRequestStateChanged() {
            if (modifyButton.InvokeRequired) {
                modifyButton.BeginInvoke(new Action(OnRequestStateChanged));
            } else {
                requestStarted = true;
                if (requestTracker.IsInProgress()) {
                    modifyButton.Text = Localizer.GetString("Cancel Request");
                } else {
                    modifyButton.Text = Localizer.GetString("screen.modifyOrder.modify");
                }
            }

        }

        /// <summary>
        /// Unsubscribing stops the long-lived MainWindow from calling into the closed form. The
        /// panel is disposed and set to null, which the null checks elsewhere rely on.
        /// </summary>
        private void ModifyOrderForm_FormClosing(object sender, FormClosingEventArgs e) {
            MainWindow.Instance.StateRefresh -= UpdateButtonState;
            MainWindow.Instance.Ticked -= OnTick;
            MainWindow.Instance.GraphicsUpdate -= OnUpdateGraphics;
            MainWindow.Instance.DataReloaded -= OnRepopulate;
            if (modifyPanel != null) {
                modifyPanel.PanelSizeChanged -= OnPanelSizeChanged;
                modifyPanel.RequestCompleted -= OnRequestCompleted;
                modifyPanel.Dispose();
                modifyPanel = null;
            }

        }

        /// <summary>
        /// The form closes after a completed request only if the user asked to cancel it. Otherwise
        /// it stays open.
        /// </summary>
        private void OnRequestCompleted() {
            if (requestTracker != null && requestTracker.CancelRequested) {
                if (closeHandler != null) {
                    closeHandler.Invoke();
                } else {
                    Close();
                }
            }
        }

        /// <summary>
        /// The button panel is right-aligned with a 20-pixel margin, so a width of 346 and a panel
        /// of 330 give a left of -4. Only a position panel is widened as well.
        /// </summary>
        public void SetFormWidth(int width) {
            this.Width = width;
            buttonPanel.Left = this.Width - buttonPanel.Width - 20;
            PositionModifyPanel accp = modifyPanel as PositionModifyPanel;
            if (accp != null) {
                accp.SetPanelWidth(this.Width);
            }
        }

        /// <summary>
        /// Places the error panel at y 440 and the button panel at y 530 in fixed pixels.
        /// UpdateLayout later moves both below the modify panel.
        /// </summary>
        private void InitializeComponent() {
            MinimizeBox = false;
            Name = "ModifyOrderScreen";
            StartPosition = FormStartPosition.CenterScreen;
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(346, 637);
            FormBorderStyle = FormBorderStyle.FixedDialog;

            errorPictureBox = new AdvancedPictureBox();
            errorPictureBox.Location = new Point(11, 27);
            errorPictureBox.Name = "additionalErrorsPictureBox";
            errorPictureBox.Size = new Size(32, 32);
            errorPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            errorPictureBox.TabIndex = 26;
            errorPictureBox.TabStop = false;

            errorLabel = new AdvancedLabel();
            errorLabel.AutoSize = true;
            errorLabel.BackColor = Color.Transparent;
            errorLabel.CustomBackColor = Color.Empty;
            errorLabel.CustomForeColor = Color.DarkRed;
            errorLabel.CustomShadowColor = Color.Empty;
            errorLabel.Location = new Point(57, 19);
            errorLabel.MaximumSize = new Size(200, 0);
            errorLabel.MinimumSize = new Size(200, 0);
            errorLabel.Name = "additionalErrorLabel";
            errorLabel.ShowToolTip = false;
            errorLabel.Size = new Size(200, 42);
            errorLabel.TabIndex = 27;
            errorLabel.Text = "У вас имеются незакрытые позиции.\r\nВы точн хотите выйти?";
            errorLabel.TextAlign = ContentAlignment.MiddleLeft;
            errorLabel.TextAlignment = StringAlignment.Near;
            errorLabel.TextLineAlignment = StringAlignment.Center;
            errorLabel.TextChanged += ErrorLabel_TextChanged;

            errorPanel = new BorderedPanel();
            errorPanel.Controls.Add(errorPictureBox);
            errorPanel.Controls.Add(errorLabel);
            errorPanel.Location = new Point(0, 440);
            errorPanel.Name = "additionalErrorPanel";
            errorPanel.Size = new Size(395, 88);
            errorPanel.TabIndex = 40;
            errorPanel.Visible = false;
            Controls.Add(errorPanel);

            buttonPanel = new Panel();
            buttonPanel.BackColor = Color.Transparent;
            buttonPanel.Controls.Add(closeButton);
            buttonPanel.Controls.Add(modifyButton);
            buttonPanel.Location = new Point(-3, 530);
            buttonPanel.Name = "buttonGroupBox";
            buttonPanel.Size = new Size(330, 49);
            buttonPanel.TabIndex = 39;
            Controls.Add(buttonPanel);

            closeButton = new AdvancedButton();
            closeButton.AccessibleRole = AccessibleRole.PushButton;
            closeButton.Checked = false;
            closeButton.Cursor = Cursors.Default;
            closeButton.DialogResult = DialogResult.Cancel;
            closeButton.Group = null;
            closeButton.Image = null;
            closeButton.ImageAlign = ContentAlignment.MiddleLeft;
            closeButton.ImageCheked = null;
            closeButton.LinkArea = new LinkArea(0, 0);
            closeButton.Location = new Point(231, 8);
            closeButton.MinimumDropDownSize = new Size(0, 0);
            closeButton.Name = "CloseButton";
            closeButton.Size = new Size(98, 25);
            closeButton.TabIndex = 39;
            closeButton.Style = AdvancedButtonStyle.FORM_CANCEL_BUTTON;
            closeButton.Text = "<Close>";
            closeButton.Tooltip = null;
            closeButton.TooltipSubButton = null;
            closeButton.Click += CloseButton_Click;
            buttonPanel.Controls.Add(closeButton);

            modifyButton = new AdvancedButton();
            modifyButton.AccessibleRole = AccessibleRole.PushButton;
            modifyButton.Checked = false;
            modifyButton.Cursor = Cursors.Default;
            modifyButton.DialogResult = DialogResult.None;
            modifyButton.Group = null;
            modifyButton.Image = null;
            modifyButton.ImageAlign = ContentAlignment.MiddleLeft;
            modifyButton.ImageCheked = null;
            modifyButton.LinkArea = new LinkArea(0, 0);
            modifyButton.Location = new Point(129, 8);
            modifyButton.MinimumDropDownSize = new Size(0, 0);
            modifyButton.Name = "ModifyButton";
            modifyButton.Size = new Size(98, 25);
            modifyButton.TabIndex = 38;
            modifyButton.Style = AdvancedButtonStyle.DIALOG_DEFAULT_BUTTON;
            modifyButton.Text = "<Modify>";
            modifyButton.Tooltip = null;
            modifyButton.TooltipSubButton = null;
            modifyButton.Click += ModifyButton_Click;
            buttonPanel.Controls.Add(modifyButton);
        }

        /// <summary>
        /// The panel height follows whichever is lower on screen, the label's bottom or the icon's
        /// bottom.
        /// </summary>
        private void ErrorLabel_TextChanged(object sender, EventArgs e) {
            errorPanel.Height = Math.Max(errorLabel.Bottom, errorPictureBox.Bottom);
        }

        /// <summary>
        /// A position panel's title uses the single or group key with the order id or group id. An
        /// order panel shows the group title with the group id, or the plain title without an id.
        /// The button captions are set even when there is no panel.
        /// </summary>
        public virtual void Localize() {
            if (modifyPanel != null) {
                modifyPanel.Localize();
                if (modifyPanel.OrderPosition != null) {
                    string hno = modifyPanel.OrderPosition.GetId();
                    if (modifyPanel.IsByGroup) {
                        hno = "for group id=" + modifyPanel.OrderPosition.GetGroupId().ToString();
                    }
                    if (modifyPanel is PositionModifyPanel) {
                        Text = Localizer.GetString(modifyPanel.IsByGroup ? "screen.modifyOrder.modifyPositions" : "screen.modifyOrder.modifyPosition") + " (" + hno + ")";
                    } else {
                        Text = modifyPanel.IsByGroup
                               ? Localizer.GetString("screen.modifyOrder.Change orders") + " (" + hno + ")"
                               : Localizer.GetString("screen.modifyOrder.modify.title");
                    }
                }
            }
            modifyButton.Text = Localizer.GetString("screen.modifyOrder.modify");
            closeButton.Text = Localizer.GetString("screen.modifyOrder.cancel");
        }

        /// <summary>
        /// The base theme is applied first, then the error box colours, the warning icon and the
        /// back colour from the current theme, and finally the panel's own theme.
        /// </summary>
        public override void ThemeChanged() {
            base.ThemeChanged();
            errorPanel.Background.SetTopColor(AppStyle.GetCurrent().Theme.Colors.Window_SeparatorTopColor);
            errorPanel.Background.BottomColor = AppStyle.GetCurrent().Theme.Colors.Window_SeparatorBottomColor;
            errorLabel.CustomForeColor = AppStyle.GetCurrent().Theme.Colors.TableValueDownForeColor;
            errorPictureBox.Image = AppStyle.GetCurrent().Theme.GetBitmap("i_messagebox.32x32_icon_warning.png", false);
            BackColor = AppStyle.GetCurrent().Theme.Colors.ModifyScreenAdvanced_BackColor;
            if (modifyPanel != null) {
                modifyPanel.ThemeChanged();
            }
        }

        /// <summary>
        /// The buttons go directly below the modify panel. A visible error panel takes that place,
        /// and the buttons move down by its height plus 10 pixels. The form ends 30 pixels below
        /// the buttons. With a panel of 400, an error box of 40 and buttons of 49, the error box
        /// top is 400, the buttons top is 450, their bottom is 499 and the form height is 529.
        /// </summary>
        private void UpdateLayout() {
            buttonPanel.Top = modifyPanel.Height;
            if (errorPanel.Visible) {
                errorPanel.Top = buttonPanel.Top;
                buttonPanel.Top += errorPanel.Height + 10;
            }
            Height = buttonPanel.Bottom + 30;
            Refresh();
        }
    }
}
