/*
 * Runs a dialog for changing an order or a position, built around a ModifyOrderForm child: a
 * ModifyOrderForm2 for positions and a ModifyOrderPanel for other orders, plus an error banner and
 * Modify/Close buttons. The private constructor hooks three MainForm events. The background tick
 * recomputes whether Modify may be enabled and what error to show, the GUI tick forwards Tick to
 * the child, and settings changes repopulate it. FormClosing removes those hooks and disposes the
 * child. Static helpers do four jobs: open or refocus one screen per order or group key, build
 * confirmation text, confirm offset-based SL/TP changes, and cancel a position's SL or TP order.
 */
namespace NetTrader
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;
    using AppSettings;
    using Calendar;
    using Localization;
    using OrderEntry;
    using OrderEntry2;
    using com.TalnoNor.DataAccess.OpenAccess.enums;
    using com.TalnoNor.Trading.controls.AdvancedStyle;
    using com.TalnoNor.Trading.util;
    using com.TalnoNor.Trading;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.controls.element;

    [ControlName("ModifyScreenAdvanced")]
    public class ModifyOrderScreen : AdvancedForm, ILocalizable, IApplyAutotestHash
    {
        /// <summary>
        /// Child editor whose type is chosen in the constructor. It is set to null in FormClosing,
        /// so the timer and theme handlers test for null before using it.
        /// </summary>
        private ModifyOrderForm modifyControl;
        /// <summary>
        /// Filter shared with the child. Its CustomValueChanged callback runs UpdateObject, and its
        /// Abort flag and ACAFIsInProgress state decide what a Modify click does.
        /// </summary>
        private CacheFilter sharedData;
        /// <summary>
        /// Set on the first UpdateObject call and never cleared here. From then on, OnShareChanged
        /// enables Modify only while ACAFIsInProgress is true.
        /// </summary>
        private bool isNeedReset;
        private Order localOrder;
        private string additionalErrorText;
        private AdvancedPanel additionalErrorPanel;
        private PictureBox additionalErrorPicture;
        private AdvancedLabel additionalErrorLabel;
        private Panel buttonPanel;
        private AdvancedButton closeButton;
        private AdvancedButton modifyButton;
        /// <summary>
        /// When set, the close, cancel and abort paths call this instead of closing the form,
        /// leaving the host to decide what cancelling means.
        /// </summary>
        internal Action onModifyCancelled;

        /// <summary>
        /// A non-empty value shows the banner, sized to the label's bottom edge with a 40-pixel
        /// minimum and the picture centred vertically. Null or empty hides the banner.
        /// </summary>
        public string AdditionalErrorText
        {
            get
            {
                return this.additionalErrorText;
            }
            set
            {
                this.additionalErrorText = value;
                if (!String.IsNullOrEmpty(this.additionalErrorText))
                {
                    this.additionalErrorPanel.Visible = true;
                    this.additionalErrorLabel.Text = this.additionalErrorText;
                    // Example: a label at Top 20 that wraps to height 42 gives a 62-pixel panel
                    // and a picture Top of (62-22)/2 = 20. A 14-pixel label gives 34, which is
                    // raised to 40, so the picture Top becomes 9.
                    this.additionalErrorPanel.Height = this.additionalErrorLabel.Height + this.additionalErrorLabel.Top;
                    if (this.additionalErrorPanel.Height < 40)
                    {
                        this.additionalErrorPanel.Height = 40;
                    }
                    this.additionalErrorPicture.Top = (this.additionalErrorPanel.Height - 22) / 2;
                }
                else
                {
                    this.additionalErrorPanel.Visible = false;
                }
                // Relayout runs on every set, because showing or hiding the banner moves the
                // button panel and changes the form height.
                ModifyOrderSLTPChanged();
            }
        }

        /// <summary>
        /// These subscriptions are removed only in ModifyOrderScreen_FormClosing. Every instance
        /// must pass through that handler, or MainForm keeps referencing it and keeps calling its
        /// handlers.
        /// </summary>
        private ModifyOrderScreen()
        {
            MainForm.Instance.BackgroundTimer6Elapsed += new ActionCallback(OnShareChanged);
            MainForm.Instance.GuiTimerTick6Elapsed += new ActionCallback(OnShareDataChanged);
            MainForm.Instance.SettingsChanged += new Action(OnShareChanged2);
        }

        /// <summary>
        /// The shared filter and its callback are created before the child so the child can receive
        /// the filter. Populate, theming and localization run only after InitializeComponent has
        /// created the buttons and the child has been added.
        /// </summary>
        internal ModifyOrderScreen(Order order, bool isByGroup)
            : this()
        {
            this.localOrder = order;
            this.sharedData = new CacheFilter();
            this.sharedData.CustomValueChanged(new ActionCallback(UpdateObject));
            // Positions get ModifyOrderForm2. Every other order gets ModifyOrderPanel, which also
            // receives isByGroup in its constructor.
            if (order is IPosition) 
                this.modifyControl = new ModifyOrderForm2(order, this.sharedData);
            else
                this.modifyControl = new ModifyOrderPanel(order, this.sharedData, isByGroup);
            this.modifyControl.IsByGroup = isByGroup;
            this.modifyControl.HeightChanged += new Action<Size>(modifyControl_UpdateFormSizeChanged);
            this.modifyControl.StopLossValidationError += new ActionCallback(modifyControl_StopLossValidationError);
            this.FormClosing += new FormClosingEventHandler(ModifyOrderScreen_FormClosing);
            InitializeComponent();
            this.Controls.Add(this.modifyControl);
            modifyControl.Populate();
            modifyControl.ThemeChanged();
            this.ThemeChanged();
            // Subscribed after the explicit ThemeChanged calls have applied the current theme
            // once; removed again in FormClosing.
            ThemeManager.Current2().ThemeChanged += new ThemeChangedHandler(this.ThemeChanged);
            this.Localize();
        }

        /// <summary>
        /// The key is GroupID when isByGroup and the order ID otherwise. An existing screen with
        /// the same key is brought forward instead of opening a second one. In quick SL/TP mode the
        /// form is never shown: the selection and tick offset are applied straight away and the
        /// form is torn down. In normal mode focus goes to the named control, or else to SL or TP
        /// according to the flags.
        /// </summary>
        public static void ShowModifyScreen(Order order,
                                            int tickOffset,
                                            bool slSelected,
                                            bool tpSelected,
                                            bool isByGroup,
                                            bool isQuickSLTP, //global перевод в триггеры
                                            string focusedControl = null,
                                            PlacedFrom placedFrom = PlacedFrom.None)
        {
            // With a null order the key stays empty, so only an open screen whose key is also
            // empty would match.
            string orderId = "";
            if (order != null)
            {
                orderId = isByGroup ? order.GroupID.ToString() : order.ID;
            }

            // Runs before the connection check, so an already open screen is refocused even while
            // disconnected.
            if (FocusExistingScreen(orderId))
                return;

            #region conectionLost
            if (AppContext2.AppContext.CurrentUser().GetConnection().IsDisconnected())
            {
                AdvancedMessageBox
                    .ShowError(Localizer.Translate(
                    "general.messageBox.Function is not allowed in disconnected mode!"), null);
                return;
            }
            #endregion conectionLost

            var modifyWindow = new ModifyOrderScreen(order, isByGroup);
            modifyWindow.modifyControl.placedFrom = placedFrom;
            modifyWindow.modifyControl.isQuickSLTP = isQuickSLTP;
            if (isQuickSLTP == false)
            {
                modifyWindow.Show();

                if (!String.IsNullOrEmpty(focusedControl))
                {
                    modifyWindow.modifyControl.FocusControl(focusedControl);
                }
                else
                {
                    // The condition reduces to slSelected. SL gets focus whenever it is selected,
                    // TP only when it alone is selected, and with neither flag no control is
                    // focused.
                    if (slSelected && !tpSelected || slSelected && tpSelected)
                    {
                        modifyWindow.modifyControl.FocusControl("SL");
                    }
                    else if (!slSelected && tpSelected)
                    {
                        modifyWindow.modifyControl.FocusControl("TP");
                    }
                }
            }
            else
            {
                modifyWindow.modifyControl.ApplySlTpSelection(slSelected, tpSelected, tickOffset);
                // Dispose alone does not raise FormClosing. The handler is called by hand so the
                // MainForm and theme subscriptions are removed and the child is disposed.
                modifyWindow.ModifyOrderScreen_FormClosing(modifyWindow, new FormClosingEventArgs(CloseReason.None, false));
                modifyWindow.Dispose();
            }
        }

        /// <summary>
        /// Scans Application.OpenForms and compares CurrentID with each screen's child key: GroupID
        /// for group screens, ID otherwise. The first match is activated, focused and raised. False
        /// means no match, and ShowModifyScreen then builds a new screen.
        /// </summary>
        public static bool FocusExistingScreen(string CurrentID)
        {
            for (int i = 0; i < Application.OpenForms.Count; ++i)
            {
                if (Application.OpenForms[i] is ModifyOrderScreen)
                {
                    var form = Application.OpenForms[i] as ModifyOrderScreen;

                    var formOrder = form.modifyControl.localOrder;
                    string formID = form.modifyControl.IsByGroup ? formOrder.GroupID.ToString() : formOrder.ID;
                    if (CurrentID == formID)
                    {
                        form.Activate();
                        form.Focus();
                        form.BringToFront();

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the question shown before a modification, always ending in "?". A single position
        /// yields the localized verb, "#ID", the optional status from Utils.GenerateAdditingStatus,
        /// and the account suffix, for example "&lt;modifyPosition&gt; #42, SL 1.2 for
        /// &lt;account&gt;?". A group names the group ID instead. An order yields the full order
        /// description using the new price, stop price and amount.
        /// </summary>
        public static string BuildConfirmationMessage(Order ord, string newPrice, string newStopPrice, double newAmount, string newSL, string newTP,
                bool isSlTrail,
                SessionSettings sessionSettings, bool slOffset, bool tpOffset, bool isByGroup = false, double newDisclosedQty = -1)
        {
            string modifyMessage = "";
            if (ord is IPosition)
            {
                string additinalStatus = Utils.GenerateAdditingStatus(ord, newSL, newTP, isSlTrail, sessionSettings, slOffset, tpOffset);
                // The account suffix is empty under broker hosting. Only the single-position
                // branch uses it.
                string accString = AppContext2.AppContext.CurrentUser().Settings.IsBrokerHosting() ? string.Empty : " " + Localizer.Translate("general.trading.for") + " " + ord.Account.ToString();
                if (!isByGroup)
                    modifyMessage = Localizer.Translate("screen.modifyOrder.modifyPosition", sessionSettings.Language) + " #" + ord.ID + (String.IsNullOrEmpty(additinalStatus) ? "" : ", " + additinalStatus) + accString + "?";
                else
                    modifyMessage = Localizer.Translate("screen.modifyOrder.modifyPositions", sessionSettings.Language) + (String.IsNullOrEmpty(additinalStatus) ? "" : " " + additinalStatus) + " " + Localizer.Translate("general.trading.for") + " "
                        + Localizer.Translate("screen.modifyOrder.MAMgroup") + " " + ord.GroupID + "?";
            }
            else
            {
                string additinalStatus = Utils.GenerateAdditingStatus(ord, newSL, newTP, isSlTrail, sessionSettings, slOffset, tpOffset);
                // Only a single order gets the leading ", " before the status text; for groups the
                // status goes into the description without it.
                if (!String.IsNullOrEmpty(additinalStatus) && !isByGroup)
                    additinalStatus = ", " + additinalStatus;
                // The route lookup may return null; the description then gets an empty route name.
                Route route = ord.Instr.DataCache.GetRoutes().GetRoute(ord.RouteId);
                modifyMessage = Localizer.Translate(isByGroup ? "screen.modifyOrder.Change orders" : "screen.modifyOrder.Change order", sessionSettings.Language) + (isByGroup ? "" : " #" + ord.ID) + " "
                    + Utils.GetOrderDescriptionStr(ord.Side, ord.ActType, newAmount, route != null ? route.Name : "", LocalizedTexts.GetDurationShortName(ord.Validity), ord.Instr.FullName, newPrice, newStopPrice,
                                                    isByGroup ? ord.GroupID.ToString() : ord.Account.AccountLogin,
                        "", true, ord.Instr.InstrType, ord.Expiration, ord.QuoteID, ord.Text, sessionSettings, ord.ActInstrument, ord.TerminalType, null,
                        additinalStatus, isByGroup, newDisclosedQty, null,
                        AppContext2.AppContext.CurrentUser().Settings.EnableTradingFlags
                        .ExpirationTimeQuickChange(ord.Side), null) + "?";
            }

            return modifyMessage;
        }

        /// <summary>
        /// Returns true without asking when Utils.ShowConfirmation is off. The flag is passed to
        /// the dialog by ref, so the dialog may change it for later calls. For several orders a
        /// short create-or-remove question is used. For one order the full text comes from
        /// BuildConfirmationMessage.
        /// </summary>
        public static bool ConfirmOffsetModification(List<Order> list, bool slSelected, bool tpSelected, int tickOffset, bool usePointSize = false, double? pointSize = null)
        {
            bool showPoints = usePointSize && pointSize.HasValue;
            // Formats an offset either as the raw tick count or, when a point size is given, as
            // ticks times point size. Example: 15 ticks with point size 0.5 gives 7.5, printed
            // with the N precision Utils derives from 0.5.
            Func<double, string> handler = (s) =>
            {
                if (!showPoints)
                    return s.ToString();
                else
                {
                    var res = s * pointSize.Value;
                    return res.ToString("N" + Utils.GetPrecisionByPointSize((decimal)pointSize.Value).ToString());
                }
            };
            bool result = true;
            if (Utils.ShowConfirmation)
            {
                string msg = null;
                if (list.Count > 1)
                {
                    string offsetSLstr = Localizer.Translate("panel.newOrderEntry.stopLossCheckBox.offset");
                    string offsetTPstr = Localizer.Translate("panel.newOrderEntry.takeProfitCheckBox.offset");
                    // Only one side is named: the SL wording when slSelected, the TP wording
                    // otherwise. A positive offset asks to create; zero or negative asks to
                    // remove.
                    if (tickOffset > 0)
                    {
                        msg = Localizer.Translate("panels.positions.AdvancedMessageBox.Do you want to create") + " " + (slSelected ? offsetSLstr : offsetTPstr) + " " + tickOffset + "?";
                    }
                    else
                    {
                        msg = Localizer.Translate("panels.positions.AdvancedMessageBox.Do you want to remove") + " " + (slSelected ? Localizer.Translate("screen.modifyOrder.Remove SL") : Localizer.Translate("screen.modifyOrder.Remove TP")) + "?";
                    }
                }
                else
                {
                    bool isSL = true;
                    bool isTP = true;
                    string newSL = "";
                    // Each side has three cases. A zero offset on a selected side means removal,
                    // shown as empty text. A selected side with a non-zero offset, or with no
                    // existing order, shows the offset. Otherwise the existing order's price is
                    // shown, and isSL/isTP become false to mark an absolute price rather than an
                    // offset.
                    if (tickOffset == 0 && slSelected)
                        newSL = "";
                    else if (slSelected && (tickOffset != 0 || list[0].StopLossOrder == null))
                    {
                        // The "offset/limit offset" form is used when the order already has a
                        // stop-loss limit. It is also used when stop-loss limits are on by
                        // default, no SL exists yet and no limit offset is set (NaN).
                        if (list[0].HasStopLossLimit || Utils.UseStopLossLimit && list[0].StopLossOrder == null && double.IsNaN(list[0].StopLossLimitOffset))
                            newSL = handler(tickOffset) + "/" + handler((double)Utils.DefaultStopLossLimitOffset);
                        else
                            newSL = handler(tickOffset);
                    }
                    else if (list[0].StopLossOrder != null)
                    {
                        var slOrder = list[0].StopLossOrder;
                        isSL = false;
                        if (slOrder.HasStopLossLimit)
                        {
                            // An existing stop-limit SL is shown as its formatted Price and
                            // StopPrice joined by "/".
                            newSL = slOrder.Instr.formatPrice(slOrder.Price, true) + "/" + slOrder.Instr.formatPrice(slOrder.StopPrice, true);
                        }
                        else
                            newSL = list[0].StopLossOrder.PriceStr;
                    }

                    string newTP = "";
                    if (tickOffset == 0 && tpSelected)
                        newTP = "";
                    else if (tpSelected && (tickOffset != 0 || list[0].TakeProfitOrder == null))
                        newTP = handler(tickOffset);
                    else if (list[0].TakeProfitOrder != null)
                    {
                        isTP = false;
                        newTP = list[0].TakeProfitOrder.PriceStr;
                    }

                    double newPrice = list[0].StopPrice;
                    double newStopPrice = list[0].Side == Side.Sell ? list[0].StopPrice : list[0].Price;

                    msg = BuildConfirmationMessage(list[0], list[0].ActInstrument.formatPrice(newPrice, true), list[0].ActInstrument.formatPrice(newStopPrice, true), list[0].Amount, newSL, newTP, false, AppContext2.AppContext.CurrentUser().GetMessageBoxSessionSettings(), isSL, isTP, false, list[0].DisclosedQty);
                }

                // Only a Yes answer confirms; No or closing the dialog returns false.
                result = AdvancedMessageBox.ShowInstrumentDialog(msg, LocalizedTexts.GetModifyTitle(), MessageBoxButtons.YesNo, ref Utils.ShowConfirmation, null, null, null, null, true, "") == DialogResult.Yes;
            }
            return result;
        }

        /// <summary>
        /// A type of 2 selects the position's stop-loss order; any other value selects its
        /// take-profit order. If that order is absent nothing happens. Confirmation is skipped when
        /// Utils.ShowConfirmDeleteOrder is off. The cancel then runs on a separate thread, with the
        /// ID, instrument, two nulls and the origin screen passed as the state array.
        /// </summary>
        public static void ConfirmAndCancelPosition(Order pos, int type, PlacedFrom ModifyFromScreen = PlacedFrom.None)
        {
            var CurrentOrder = type == 2 ? pos.StopLossOrder : pos.TakeProfitOrder;
            if (CurrentOrder != null)
            {
                var result = DialogResult.Yes;
                if (Utils.ShowConfirmDeleteOrder)
                {
                    result = AdvancedMessageBox.ShowWithButtonTexts(OrderBatchHelper.GetCancelMessage(CurrentOrder), Localizer.Translate("screen.cancelOrder.title"), MessageBoxButtons.YesNo, null, ref Utils.ShowConfirmDeleteOrder, AdvancedMessageBoxIcon.Question, false, true, Localizer.Translate("general.messageBox.showNextTime"), null);
                }

                if (result == DialogResult.Yes)
                {
                    ThreadPoolHelper.ExecuteInSeparateThread(new WaitCallback(((DataCacheBusinessObject)CurrentOrder).DataCache.GetDataQueik().CancelOrder),
                        new object[]
						{
							CurrentOrder.ID,
							CurrentOrder.Instr,
							null,
							null,
							ModifyFromScreen
						});
                }
            }
        }

        /// <summary>
        /// Three cases. While a request is in progress, a click sets Abort and notifies
        /// onModifyCancelled. With the button disabled, which can happen when
        /// ModifyOrderForAutotest calls this directly, it only notifies. Otherwise the child
        /// performs the modification.
        /// </summary>
        private void modifyButton_Click(object sender, System.EventArgs e)
        {
            if (this.sharedData != null && this.sharedData.ACAFIsInProgress())
            {
                this.sharedData.Abort = true;
                // The delegate is copied to a local first, so it cannot become null between the
                // check and the call.
                Action onModifyCancelled = this.onModifyCancelled;
                if (onModifyCancelled != null)
                {
                    onModifyCancelled();
                }
            }
            else if (!this.modifyButton.Enabled)
            {
                Action onModifyCancelled2 = this.onModifyCancelled;
                if (onModifyCancelled2 != null)
                {
                    onModifyCancelled2();
                }
            }
            else
            {
                this.modifyControl.ModifyOrder(true);
            }
        }

        private void closeButton_Click(object sender, System.EventArgs e)
        {
            this.OnCloseClick();
        }

        /// <summary>
        /// With a cancel callback set, the form stays open and the callback decides. Otherwise
        /// Close raises FormClosing, which runs the cleanup.
        /// </summary>
        protected virtual void OnCloseClick()
        {
            Action action = this.onModifyCancelled;
            if (action != null)
            {
                action();
            }
            else
            {
                base.Close();
            }
        }

        /// <summary>
        /// When the screen is hosted as a non-top-level control, keys are ignored here and the base
        /// key handling is skipped.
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
        /// May run off the UI thread, so control updates go through Invoke when required. Modify is
        /// enabled only when all of these hold: the child has no pending message, no reset is
        /// pending or a request is in progress, the price is not connecting, the child allows
        /// confirming, and CanModifyOrder is true. Exceptions are swallowed, so a failed tick
        /// leaves the UI unchanged until the next one.
        /// </summary>
        private void OnShareChanged()
        {
            bool isButtonEnabled;
            string errrr;
            try
            {
                if (this.modifyControl == null)
                {
                    return;
                }

                errrr = this.modifyControl.GetPendingMessage();
                bool flag = this.CanModifyOrder();
                isButtonEnabled = String.IsNullOrEmpty(errrr) &&
                                  ((!this.isNeedReset) || this.sharedData.ACAFIsInProgress()) &&
                                  (!this.modifyControl.IsPriceConnecting) &&
                                  this.modifyControl.CanConfirmModify() &&
                                  flag;
                // A selected validation type is also checked against OrderService. If it is not
                // allowed, its reason becomes the error text and Modify is disabled.
                ValidationErrorType? errorType = this.modifyControl.SelectedComboValue;
                if (errorType != null)
                {
                    ValidationErrorType valueOrDefault = errorType ?? default;
                    MenuState process = OrderService.CheckAvailability(valueOrDefault);
                    if (!process.IsAllowed)
                    {
                        errrr = process.GetReason();
                        isButtonEnabled = false;
                    }
                }

                // Comparing first avoids an Invoke and a full relayout, through the
                // AdditionalErrorText setter, on every tick when nothing has changed.
                bool flag1 = this.modifyButton.Enabled != isButtonEnabled || this.AdditionalErrorText != errrr;

                if (flag1)
                {
                    // Before the button's handle exists Invoke cannot be used, so the update is
                    // skipped and the next tick retries.
                    if (this.modifyButton.Created)
                    {
                        if (this.modifyButton.InvokeRequired)
                        {
                            this.modifyButton.Invoke(new MethodInvoker(() =>
                            {
                                modifyButton.Enabled = isButtonEnabled;
                                this.AdditionalErrorText = errrr;
                            }));
                        }
                        else
                        {
                            this.modifyButton.Enabled = isButtonEnabled;
                            this.AdditionalErrorText = errrr;
                        }
                    }
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Positions need OrderService.CanModifyPosition and an enabled modifyPosition localization
        /// key; other orders need CheckOrderModify to allow the change. A null localOrder gives
        /// false.
        /// </summary>
        internal bool CanModifyOrder()
        {
            if (this.localOrder != null)
            {
                IPosition position = this.localOrder as IPosition;
                if (position != null)
                {
                    return OrderService.CanModifyPosition(position) && !Localizer.IsKeyDisabled("screen.modifyOrder.modifyPosition");
                }
                Order order = this.localOrder;
                if (order != null)
                {
                    return OrderService.CheckOrderModify(order).IsAllowed;
                }
            }
            return false;
        }

        /// <summary>
        /// Forwards the GUI timer tick to the child; after closing, the child is null and the tick
        /// is ignored.
        /// </summary>
        private void OnShareDataChanged()
        {
            if (this.modifyControl == null) return;

            this.modifyControl.Tick();
        }
        /// <summary>
        /// Repopulates the child whenever application settings change.
        /// </summary>
        private void OnShareChanged2()
        {
            this.modifyControl.Populate();
        }

        private void modifyControl_UpdateFormSizeChanged(System.Drawing.Size s)
        {
            ModifyOrderSLTPChanged();
        }

        /// <summary>
        /// The filter may call this from another thread. In that case it re-posts itself with
        /// BeginInvoke, without waiting. On the UI thread it sets isNeedReset and shows the
        /// cancel-request caption while a request is in progress, or the normal Modify caption
        /// otherwise.
        /// </summary>
        private void UpdateObject()
        {
            if (this.modifyButton.InvokeRequired)
            {
                this.modifyButton.BeginInvoke(new ActionCallback(UpdateObject));
            }
            else
            {
                this.isNeedReset = true;
                if (this.sharedData.ACAFIsInProgress())
                {
                    this.modifyButton.Text = Localizer.Translate("Cancel Request");
                }
                else
                {
                    this.modifyButton.Text = Localizer.Translate("screen.modifyOrder.modify");
                }
            }
        }

        /// <summary>
        /// Undoes every subscription the constructors made; new delegates with the same target and
        /// method match the ones added. The child is then disposed and set to null, which the timer
        /// handlers rely on.
        /// </summary>
        private void ModifyOrderScreen_FormClosing(object sender, FormClosingEventArgs e)
        {
            MainForm.Instance.BackgroundTimer6Elapsed -= new ActionCallback(OnShareChanged);
            MainForm.Instance.GuiTimerTick6Elapsed -= new ActionCallback(OnShareDataChanged);
            MainForm.Instance.SettingsChanged -= new Action(OnShareChanged2);
            ThemeManager.Current2().ThemeChanged -= new ThemeChangedHandler(this.ThemeChanged);
            if (this.modifyControl != null)
            {
                this.modifyControl.HeightChanged -= new Action<Size>(modifyControl_UpdateFormSizeChanged);
                this.modifyControl.StopLossValidationError -= new ActionCallback(modifyControl_StopLossValidationError);
                this.modifyControl.Dispose();
                this.modifyControl = null;
            }
        }

        /// <summary>
        /// A stop-loss validation error matters here only once the user has aborted, that is when
        /// Abort is set. It then notifies the cancel callback or closes the form.
        /// </summary>
        private void modifyControl_StopLossValidationError()
        {
            if (this.sharedData != null && this.sharedData.Abort)
            {
                if (this.onModifyCancelled != null)
                {
                    this.onModifyCancelled();
                }
                else
                {
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Right-aligns the button panel with a 20-pixel margin and places the banner at (Width -
        /// button panel width) / 2. Example: width 400 with a 330-wide panel gives the buttons Left
        /// 50 and the banner Left 35. Only a ModifyOrderForm2 child receives the width.
        /// </summary>
        public void SetFormWidth(int width)
        {
            base.Width = width;

            if (this.buttonPanel != null)
                this.buttonPanel.Left = base.Width - this.buttonPanel.Width - 20;
            if (this.additionalErrorPanel != null)
                this.additionalErrorPanel.Left = (base.Width - this.buttonPanel.Width) / 2;
            if (modifyControl != null)
            {
                if (modifyControl is ModifyOrderForm2)
                    (modifyControl as ModifyOrderForm2).ApplyWidth(base.Width);
            }
        }

        /// <summary>
        /// Builds a fixed 346x637 dialog with the banner hidden. The label is fixed at 200 pixels
        /// wide so auto-size grows it only in height, which AdditionalErrorText uses to size the
        /// banner. Localize replaces the placeholder captions.
        /// </summary>
        private void InitializeComponent()
        {
            MinimizeBox = false;
            Name = "ModifyOrderScreen";
            StartPosition = FormStartPosition.CenterScreen;
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(346, 637);
            FormBorderStyle = FormBorderStyle.FixedDialog;

            this.additionalErrorPicture = new System.Windows.Forms.PictureBox();
            this.additionalErrorPicture.Location = new System.Drawing.Point(32, 27);
            this.additionalErrorPicture.Name = "additionalErrorsPictureBox";
            this.additionalErrorPicture.Size = new System.Drawing.Size(32, 32);
            this.additionalErrorPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.additionalErrorPicture.TabIndex = 26;
            this.additionalErrorPicture.TabStop = false;

            this.additionalErrorLabel = new AdvancedLabel();
            this.additionalErrorLabel.AutoSize = true;
            this.additionalErrorLabel.BackColor = System.Drawing.Color.Transparent;
            this.additionalErrorLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.additionalErrorLabel.CustomForeColor = System.Drawing.Color.DarkRed;
            this.additionalErrorLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.additionalErrorLabel.Location = new System.Drawing.Point(120, 20);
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

            this.additionalErrorPanel = new AdvancedPanel();
            this.additionalErrorPanel.Controls.Add(this.additionalErrorPicture);
            this.additionalErrorPanel.Controls.Add(this.additionalErrorLabel);

            this.additionalErrorPanel.Location = new System.Drawing.Point(2, 440);
            this.additionalErrorPanel.Name = "additionalErrorPanel";
            this.additionalErrorPanel.Size = new System.Drawing.Size(330, 88);
            this.additionalErrorPanel.TabIndex = 40;
            this.additionalErrorPanel.Visible = false;
            this.Controls.Add(this.additionalErrorPanel);

            this.buttonPanel = new System.Windows.Forms.Panel();

            this.buttonPanel.BackColor = System.Drawing.Color.Transparent;
            this.buttonPanel.Controls.Add(this.closeButton);
            this.buttonPanel.Controls.Add(this.modifyButton);

            this.buttonPanel.Location = new System.Drawing.Point(-3, 530);
            this.buttonPanel.Name = "buttonGroupBox";
            this.buttonPanel.Size = new System.Drawing.Size(330, 37);
            this.buttonPanel.TabIndex = 39;
            this.Controls.Add(this.buttonPanel);

            this.closeButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.closeButton.AccessibleRole = AccessibleRole.PushButton;
            this.closeButton.Checked = false;
            this.closeButton.Cursor = System.Windows.Forms.Cursors.Default;
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Group = null;
            this.closeButton.Image = null;
            this.closeButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.closeButton.ImageCheked = null;
            this.closeButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.closeButton.Location = new System.Drawing.Point(225, 9);
            this.closeButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.closeButton.Name = "CloseButton";
            this.closeButton.Size = new System.Drawing.Size(98, 25);
            this.closeButton.TabIndex = 39;
            this.closeButton.AdvancedButtonStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
            this.closeButton.Text = "<Close>";
            this.closeButton.Tooltip = null;
            this.closeButton.TooltipSubButton = null;
            this.closeButton.Click += new System.EventHandler(closeButton_Click);
            this.buttonPanel.Controls.Add(this.closeButton);


            this.modifyButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.modifyButton.AccessibleRole = AccessibleRole.PushButton;
            this.modifyButton.Checked = false;
            this.modifyButton.Cursor = System.Windows.Forms.Cursors.Default;
            this.modifyButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.modifyButton.Group = null;
            this.modifyButton.Image = null;
            this.modifyButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.modifyButton.ImageCheked = null;
            this.modifyButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.modifyButton.Location = new System.Drawing.Point(122, 9);
            this.modifyButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.modifyButton.Name = "ModifyButton";
            this.modifyButton.Size = new System.Drawing.Size(98, 25);
            this.modifyButton.TabIndex = 38;
            this.modifyButton.AdvancedButtonStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
            this.modifyButton.Text = "<Modify>";
            this.modifyButton.Tooltip = null;
            this.modifyButton.TooltipSubButton = null;
            this.modifyButton.Click += new System.EventHandler(modifyButton_Click);
            this.buttonPanel.Controls.Add(this.modifyButton);
        }

        /// <summary>
        /// Sets the window title from the child's order. Positions use modifyPosition or
        /// modifyPositions followed by the ID in parentheses; group orders use "Change orders";
        /// single orders use the modify.title template with the ID as its argument. Both button
        /// captions are reset, which replaces any cancel-request caption until the next
        /// UpdateObject.
        /// </summary>
        public virtual void Localize()
        {
            if (this.modifyControl != null)
            {
                this.modifyControl.Localize();
                if (this.modifyControl.localOrder != null)
                {
                    string joinedID = this.modifyControl.localOrder.ID;
                    if (this.modifyControl.IsByGroup)
                    {
                        // Example: GroupID 7 gives a title ending in "(for group id=7)".
                        joinedID = "for group id=" + this.modifyControl.localOrder.GroupID;
                    }
                    if (this.modifyControl is ModifyOrderForm2)
                    {
                        this.Text = Localizer.Translate(this.modifyControl.IsByGroup ? "screen.modifyOrder.modifyPositions" : "screen.modifyOrder.modifyPosition") + " (" + joinedID + ")";
                    }
                    else
                    {
                        this.Text = (this.modifyControl.IsByGroup) ? (Localizer.Translate("screen.modifyOrder.Change orders") + " (" + joinedID + ")") : Localizer.Translate("screen.modifyOrder.modify.title", new[] { joinedID }, null);
                    }

                }
            }
            this.modifyButton.Text = Localizer.Translate("screen.modifyOrder.modify");
            this.closeButton.Text = Localizer.Translate("screen.modifyOrder.cancel");
        }

        /// <summary>
        /// Reapplies separator colours, error colour, warning icon and background from the current
        /// palette, then forwards the change to the child.
        /// </summary>
        public void ThemeChanged()
        {
            this.additionalErrorPanel.Separator.SetTopColor(ThemeManager.Current2().ThemePalette.Window_SeparatorTopColor);
            this.additionalErrorPanel.Separator.BottomColor = ThemeManager.Current2().ThemePalette.Window_SeparatorBottomColor;
            this.additionalErrorLabel.CustomForeColor = ThemeManager.Current2().ThemePalette.TableValueDownForeColor;
            this.additionalErrorPicture.Image = (Image)ThemeManager.Current2().ThemePalette.GetBitmap("i_messagebox.32x32_icon_warning.png", false);
            this.BackColor = ThemeManager.Current2().ThemePalette.AppWindow_BackgroundColor;
            if (this.modifyControl != null)
            {
                this.modifyControl.ThemeChanged();
            }
        }

        /// <summary>
        /// Stacks the controls below the child. The buttons sit at the child's height, or, with the
        /// banner visible, the banner sits there and the buttons go below it with a 10-pixel gap.
        /// Example: child height 500 with a 62-pixel banner puts the buttons at Top 572; their
        /// bottom is 609, so the form height is 637.
        /// </summary>
        private void ModifyOrderSLTPChanged()
        {
            this.buttonPanel.Top = modifyControl.Height;
            if (this.additionalErrorPanel.Visible)
            {
                this.additionalErrorPanel.Top = this.buttonPanel.Top;
                this.buttonPanel.Top += this.additionalErrorPanel.Height + 10;
            }
            base.Height = this.buttonPanel.Bottom + 28;

            this.Refresh();
        }

        /// <summary>
        /// Fills the child from the hash, then runs the same click logic as the Modify button. If
        /// the button is disabled at that moment, only the cancel callback is notified.
        /// </summary>
        public void ModifyOrderForAutotest(Hashtable hash)
        {
            if (this.modifyControl.localOrder == null)
            {
                throw new ArgumentException("empty order to modify");
            }

            this.modifyControl.ModifyOrderAutotest(hash);
            modifyButton_Click(null, null);
        }
    }
}
