/*
 * An editor dialog that creates or edits one instrument alert. It works on a clone of the given
 * InstrumentAlert. InitializeValues copies the clone into the controls, and each On...Changed
 * handler writes a control's change back into the clone, then calls ResetMessage, ValidateAlert or
 * UpdateLayout as needed. Only one screen exists at a time: ShowAlert closes the static
 * currentScreen before opening another, and OnClosed clears it together with isOpen. While open,
 * newQuote only raises quoteChanged, and the main form's GuiTick6 repaints the quote labels from
 * Level1 data. Apply sends a create or modify request to AlertManager and closes the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.Alerts;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Label = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel;
using LorbeVik.Cache.Instruments;
using App.Panels;
using AccountLookup;
using TableItems;
using OrderEntry2;
using Bindings2;
using Screens;
using Controls2;
using Instruments2;
using Core2;
using Resources;
using AlertStorage;
using AccountsModel;
using ApplicationHost = Charting.UserSession;
using static com.TalnoNor.Trading.util.Utils;
using InfoLabel2 = InfoLabels.ValueLabel;
using PropertyBag = AlertSettings.AlertSettingsBase;
using AlertManager = AlertManagement.AlertManager;
using LostFocusAction = AdvancedControls.HitArea;
using AccountLinking = Charting.AccountLinking;
// The account details panel (its static IsAccountLinking), not the Utils constant of that name.
using AccountDetailsPanel = App.Panels.AccountDetailsPanel;
// The session's account store (UserSession.GetAccountsCache()).
using AccountsCache = Accounts2.IAccountRepository;

namespace App.Alerts
{
    [ScreenName("AlertScreen")]
    public partial class AlertScreen : AdvancedForm, IQuoteListener, ChartSymbol
    {
        /// <summary>
        /// Moves the Alerts quote subscription from the old instrument to the new one. The basket
        /// order's instrument is cleared while the old subscription is dropped and refreshed once
        /// the new one is in place. Assigning null, as OnClosed does, only unsubscribes. Assigning
        /// the same instrument again unsubscribes and then resubscribes.
        /// </summary>
        private global::Trading.Orders.IInstrument CurrentInstrument
        {
            get => instrumentSource;
            set
            {
                if (instrumentSource != null)
                {
                    instrumentSource.UnsubscribeListener(this, TradeHistory.SubscriptionFlags.Alerts, TradeHistory.SubscriptionSource.Default);
                    alert?.BasketOrder?.SetInstrument(null);
                }

                instrumentSource = value;

                if (instrumentSource != null)
                {
                    instrumentSource.SubscribeListener(this, TradeHistory.SubscriptionFlags.Alerts, TradeHistory.SubscriptionSource.Default, true);
                    alert?.BasketOrder?.RefreshInstrument();
                }
            }
        }

        /// <summary>
        /// False when GetAccount returns no account; otherwise the account's
        /// AllowTradingOnPrepostMarket. It decides whether overnightExecutionControl is shown,
        /// whether UpdateLayout adds a row to the form height, and whether OnApplyClick keeps
        /// IsAllowOTHTrading.
        /// </summary>
        public bool AccountAllowsOthTrading
        {
            get
            {
                Account account = GetAccount();
                return account != null && account.AllowTradingOnPrepostMarket;
            }
        }

        /// <summary>
        /// Does only the form setup; the public constructor fills in the alert values. The last
        /// prices start as NaN, so the first painted quote uses the neutral color, because
        /// UpdateQuoteLabel has no earlier value to compare against.
        /// </summary>
        private AlertScreen(Form owner, bool allowMove)
        {
            notAvailableText = string.Empty;
            lastAskPrice = lastBidPrice = lastLastPrice = double.NaN;

            InitializeComponent();
            ShowInTaskbar = false;
            AllowCloseButton = false;
            AllowMove = allowMove;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            cancelButton.Text = global::Charting.Localization2.Translate("general.messageBox.cancel");
            StartPosition = FormStartPosition.Manual;

            // In fixed mode the form is made buttonsWidthOffset narrower. UpdateLayout subtracts
            // the same offset from lineX and maxBottom, so the rows shrink with it. The form is
            // then centered on the owner's form bounds.
            if (!allowMove)
            {
                buttonsWidthOffset = 58;
                Width -= buttonsWidthOffset;
                SetPadding(new Padding(0));
                Form mainForm = owner?.FindForm();

                if (mainForm != null)
                {
                    Location = Runtime.ThemeManager.CenterImageRect(mainForm.Bounds, Size).Location;
                }
            }

            // Each of these four subscriptions is removed in OnClosed. Without that, the
            // long-lived MainForm would keep the closed screen reachable and go on calling its
            // tick handlers.
            MainForm.Instance.GuiTick6 += OnGuiTick6;
            MainForm.Instance.GuiTick1 += OnGuiTick1;
            MainForm.Instance.Repopulated += OnRepopulated;
            MainForm.Instance.Reinitialized += OnReinitialized;
            Owner = owner;
        }

        /// <summary>
        /// The order of the calls matters. ThemeChanged caches the colors used by the quote labels.
        /// LocalizeTexts sets notAvailableText and the fonts. InitializeValues fills the controls
        /// and hooks the handlers. UpdateLayout positions the rows, and ApplyImportanceStyle colors
        /// the apply button last.
        /// </summary>
        public AlertScreen(bool isEdit, InstrumentAlert alert, Form owner, bool allowMove) : this(owner, allowMove)
        {
            this.isEdit = isEdit;
            // The form edits only this clone, so Cancel or a lost focus leaves the caller's alert
            // as it was. The original argument is still read below to choose how the instrument is
            // set up.
            this.alert = (InstrumentAlert)alert.Clone();

            ThemeChanged();
            LocalizeTexts(isEdit);
            InitializeValues();
            UpdateLayout();
            ApplyImportanceStyle();

            // With no instrument on the alert, OnSymbolChanged takes whatever symbolLookup
            // selected during InitializeValues and seeds the value settings from it. For a new
            // alert, the message is then cleared in both the model and the text box.
            if (alert.Instrument == null)
            {
                OnSymbolChanged(sender: null);

                if (!isEdit)
                {
                    this.alert.MessageText = null;
                    messageTextBox.Text = this.alert.MessageText;
                }
            }
            else
            {
                // With an instrument, only the quote subscription is made. OnSymbolChanged is not
                // called, so the loaded value and message stay as they are.
                CurrentInstrument = alert.Instrument;
            }
        }

        /// <summary>
        /// The single way to open the screen. Any screen already open is closed first, and its
        /// OnClosed also nulls currentScreen. isOpen is raised before construction, and it is reset
        /// before the exception is rethrown if construction or Show fails.
        /// </summary>
        public static void ShowAlert(bool isEdit, bool allowMove, InstrumentAlert alert, Form owner)
        {
            if (currentScreen != null)
            {
                currentScreen.Close();
                currentScreen = null;
            }

            isOpen = true;

            try
            {
                currentScreen = new AlertScreen(isEdit, alert, owner, allowMove);

                // A movable screen is centered on the screen. A fixed screen keeps the
                // owner-centered location set in the private constructor.
                if (allowMove)
                {
                    currentScreen.StartPosition = FormStartPosition.CenterScreen;
                }

                currentScreen.Show();
            }
            catch
            {
                isOpen = false;
                throw;
            }
        }

        /// <summary>
        /// Runs when the symbol lookup selection changes, and once from the constructor. The
        /// previous prices are reset to NaN so the new instrument's first quote is not colored
        /// against the old instrument's prices. The message is cleared only when the instrument
        /// description actually changed. UpdateValueSettings(true) then reseeds the value from the
        /// new instrument.
        /// </summary>
        private void OnSymbolChanged(object sender)
        {
            lastAskPrice = lastBidPrice = lastLastPrice = double.NaN;
            CurrentInstrument = symbolLookup.SelectedInstrument;
            InstrumentDescription beforeAlertInstrumentDescription = alert.InstrumentDescription;
            // Null when the lookup has been cleared, which ValidateAlert then reports through the
            // instrument rule.
            alert.InstrumentDescription = CurrentInstrument?.InstrumentDescription;

            if (beforeAlertInstrumentDescription != alert.InstrumentDescription)
            {
                ResetMessage();
            }

            UpdateValueSettings(true);
            // Forces the next GuiTick6 to repaint the quote labels for the new instrument, even
            // before any quote arrives.
            quoteChanged = true;
            ValidateAlert();
            UpdateLayout();
        }

        /// <summary>
        /// Takes the first account in the lookup's current selection as the alert's account.
        /// </summary>
        private void OnAccountsChanged(List<Account> accounts)
        {
            Account account = Account.GetFirstAccount(accountsLookup.SelectedItems);
            alert.AccountId = account.AccountId;

            if (alert.BasketOrder != null)
            {
                // The order keeps the account by its id and resolves the account object itself.
                alert.BasketOrder.Account = account.AccountId;
            }

            // Prices are read per account in OnGuiTick6, so quoteChanged forces a repaint.
            // UpdateLayout runs because AccountAllowsOthTrading, and with it the overnight row and
            // the form height, can change with the account.
            ResetMessage();
            quoteChanged = true;
            UpdateLayout();
        }

        /// <summary>
        /// A new type needs a new precision, step and range on the value control.
        /// UpdateValueSettings(true) sets these and also seeds a fresh starting value for that
        /// type.
        /// </summary>
        private void OnAlertTypeChanged(object sender, EventArgs e)
        {
            alert.Settings.SetAlertType(ComboBoxHelper.GetSelectedValue<AlertType>(sender as AdvancedComboBox));
            UpdateValueSettings(true);
            ResetMessage();
            ValidateAlert();
        }

        private void OnConditionChanged(object sender, EventArgs e)
        {
            alert.Settings.SetCondition(ComboBoxHelper.GetSelectedValue<AlertCondition>(sender as AdvancedComboBox));
            ResetMessage();
        }

        /// <summary>
        /// Input that the numeric control marks as not correct is ignored, so alert.Value keeps its
        /// last valid number. For a Volume alert shown in lots, the value is stored in units: 3
        /// lots with LotSize 100 becomes 300. InitializeValues does the reverse division when it
        /// shows the value.
        /// </summary>
        private void OnValueChanged(object sender, EventArgs e)
        {
            if (valueNumeric.CorrectValue)
            {
                if (alert.Settings.GetAlertType() == AlertType.Volume && alert.Instrument != null)
                {
                    // A missing AppContext or missing settings is treated as quantities not being
                    // in lots.
                    if (AppContext.Instance?.GetSettings()?.IsQuantityInLots ?? false)
                    {
                        alert.Value = (double)(valueNumeric.GetValue() * (decimal)alert.Instrument.LotSize);
                    }
                    else
                    {
                        alert.Value = (double)valueNumeric.GetValue();
                    }
                }
                else
                {
                    alert.Value = (double)valueNumeric.GetValue();
                }
                ResetMessage();
            }
        }

        private void OnActionChanged(object sender, EventArgs e)
        {
            AlertAction alertAction = ComboBoxHelper.GetSelectedValue<AlertAction>(sender as AdvancedComboBox);
            alert.Action = alertAction;
            UpdateLayout();
        }

        /// <summary>
        /// Combines the tags of the checked items with OR. With nothing checked, the alert gets the
        /// zero value, which means no notification flags.
        /// </summary>
        private void OnNotificationsChanged(object sender, EventArgs e)
        {
            AlertNotification notifications = 0;

            foreach (AlertNotification notification in notificationCombobox.Values.Where(boolValue => boolValue.Checked).Select((BoolValue boolValue) => boolValue.Tag).Cast<AlertNotification>())
            {
                notifications |= notification;
            }

            alert.Settings.SetNotifications(notifications);
        }

        private void OnAfterExecuteChanged(object sender, EventArgs e) => alert.Settings.SetAfterExecuteAction(ComboBoxHelper.GetSelectedValue<AlertAfterExecuteAction>(sender as AdvancedComboBox));

        private void OnImportanceChanged(object sender, EventArgs e)
        {
            alert.Settings.SetImportance(ComboBoxHelper.GetSelectedValue<AlertImportance>(sender as AdvancedComboBox));
            ApplyImportanceStyle();
        }

        /// <summary>
        /// The checkbox always writes true or false. Null reaches this field only from the loaded
        /// alert or from OnApplyClick.
        /// </summary>
        private void OnOvernightExecutionChanged(object sender, EventArgs e) => alert.IsAllowOTHTrading = overnightExecutionControl.Checked;

        private void OnCancelClick(object sender, EventArgs e) => Close();

        /// <summary>
        /// Before sending, the overnight flag is dropped when the account cannot use it, and the
        /// message is trimmed. A prepared basket order is kept only for PlaceOrderAndNotify, so
        /// switching the action away discards the order only at this point. The form closes right
        /// after the request is started.
        /// </summary>
        private void OnApplyClick(object sender, EventArgs e)
        {
            if (!AccountAllowsOthTrading && alert.IsAllowOTHTrading != null)
            {
                alert.IsAllowOTHTrading = null;
            }

            alert.MessageText = messageTextBox.Text.Trim();

            if (alert.Action != AlertAction.PlaceOrderAndNotify)
            {
                alert.BasketOrder = null;
            }

            if (isEdit)
            {
                // The modify request runs on the thread pool, and the form closes without waiting
                // for it. The create request below runs on the calling thread.
                Task.Run(() => AlertManager.Instance.SendModifyRequest(alert));
            }
            else
            {
                AlertManager.Instance.SendCreateRequest(alert);
            }
            Close();
        }

        /// <summary>
        /// isOrderEntryBusy stays true while the order entry dialog runs. This makes
        /// ShouldCloseOnDeactivate false, so this form does not close when focus moves to that
        /// dialog, and the finally block clears the flag even on an exception. The first click
        /// creates a basket order for the current instrument; later clicks edit that order in
        /// place.
        /// </summary>
        private void OnOrderEntryClick(object sender, EventArgs e)
        {
            try
            {
                isOrderEntryBusy = true;

                OrderEntryRequest request = new()
                {
                    SourceButton = orderEntryButton,
                    Account = GetAccount()
                };

                if (alert.BasketOrder == null)
                {
                    request.Instrument = CurrentInstrument;
                    alert.BasketOrder = AlertOrderEntryManager.Instance.CreateBasketOrder(request, true, Owner);
                }
                else
                {
                    AlertOrderEntryManager.Instance.EditBasketOrder(alert.BasketOrder, request, true, Owner);
                }

                // Refreshes the order description shown by the info icon and, through
                // ValidateAlert, the apply button's state.
                UpdateLayout();
            }
            finally
            {
                isOrderEntryBusy = false;
            }
        }

        /// <summary>
        /// A message made only of spaces counts as empty and puts the box in the Error state.
        /// ValidateAlert reads that state to disable Apply.
        /// </summary>
        private void OnMessageTextChanged(object sender, EventArgs e)
        {
            if (messageTextBox.Text.Trim().Length < 1)
            {
                messageTextBox.SetTextBoxState(AdvancedTextBoxState.Error, string.Empty, false);
            }
            else
            {
                messageTextBox.ResetState();
            }

            ValidateAlert();
        }

        /// <summary>
        /// Callback passed to the picker in InitializeComponent. The picker shows local time, and
        /// the value is stored converted to server time, which is the clock ValidateAlert compares
        /// against.
        /// </summary>
        private void OnExpirationChanged()
        {
            alert.Expiration = AppContext.Instance.GetSettings().ToServerTime(expirationPicker.ToValue, global::Charting.UserSession.Current.DCache, false);
            ValidateAlert();
        }

        /// <summary>
        /// Caches the up, down and neutral colors that UpdateQuoteLabel uses on later ticks, and
        /// resets every quote label to the neutral color. accountsLookup is null-checked before it
        /// is re-themed.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            var colors = AppContext2.Instance.ThemeColors.Colors;
            topPanel.BackColor = colors.DetailQuoteDesign_BackColor;
            upColor = colors.TableValueUpForeColor;
            downColor = colors.TableValueDownForeColor;
            foreColor = colors.TableForeColor;

            bidLabelControl.SetCaptionColor(foreColor);
            bidLabelControl.SetValueColor(foreColor);
            askLabelControl.SetCaptionColor(foreColor);
            askLabelControl.SetValueColor(foreColor);
            lastLabelControl.SetCaptionColor(foreColor);
            lastLabelControl.SetValueColor(foreColor);
            changeLabelControl.SetCaptionColor(foreColor);
            changeLabelControl.SetValueColor(foreColor);
            volumeLabelControl.SetCaptionColor(foreColor);
            volumeLabelControl.SetValueColor(foreColor);

            accountsLookup?.ThemeChanged();
        }

        /// <summary>
        /// Also sets notAvailableText, which UpdateQuoteLabel shows whenever a Level1 string is
        /// empty, and puts it on all five quote labels until the first tick. The isEdit parameter
        /// hides the field of the same name.
        /// </summary>
        public void LocalizeTexts(bool isEdit)
        {
            Font captionFont = AppContext2.Instance.GetFonts().GetCaptionFont();

            volumeLabelControl.SetCaptionFont(captionFont);
            changeLabelControl.SetCaptionFont(captionFont);
            lastLabelControl.SetCaptionFont(captionFont);
            askLabelControl.SetCaptionFont(captionFont);
            bidLabelControl.SetCaptionFont(captionFont);

            Font largeFont = AppContext2.Instance.GetFonts().GetLargeFont();

            volumeLabelControl.SetValueFont(largeFont);
            changeLabelControl.SetValueFont(largeFont);
            lastLabelControl.SetValueFont(largeFont);
            askLabelControl.SetValueFont(largeFont);
            bidLabelControl.SetValueFont(largeFont);

            // Edit mode uses the generic apply caption. Create mode also sets a tooltip, although
            // ValidateAlert sets the apply button's tooltip again on every call.
            if (isEdit)
            {
                Text = global::Charting.Localization2.Translate("screen.Alerts.Header.Edit");
                applyButton.Text = global::Charting.Localization2.Translate("screen.PanelSettingsScreen.applyButton");
            }
            else
            {
                Text = global::Charting.Localization2.Translate("screen.Alerts.Header.Create");
                applyButton.Text = global::Charting.Localization2.Translate("screen.Alerts.Button.Create");
                applyButton.Tooltip = global::Charting.Localization2.Translate("screen.Alerts.AddAlert.Tooltip");
            }

            notAvailableText = global::Charting.Localization2.Translate("panel.watchlist.NA");
            string caption = global::Charting.Localization2.Translate("panel.watchlist.Bid");
            bidLabelControl.SetCaption(caption);
            bidLabelControl.SetCaptionToolTip(caption);
            bidLabelControl.SetValue(notAvailableText);
            caption = global::Charting.Localization2.Translate("panel.watchlist.Ask");
            askLabelControl.SetCaption(caption);
            askLabelControl.SetCaptionToolTip(caption);
            askLabelControl.SetValue(notAvailableText);
            caption = global::Charting.Localization2.Translate("panel.watchlist.Last");
            lastLabelControl.SetCaption(caption);
            lastLabelControl.SetCaptionToolTip(caption);
            lastLabelControl.SetValue(notAvailableText);
            caption = global::Charting.Localization2.Translate("panel.watchlist.ChangePr");
            changeLabelControl.SetCaption(caption);
            changeLabelControl.SetCaptionToolTip(caption);
            changeLabelControl.SetValue(notAvailableText);
            caption = global::Charting.Localization2.Translate("panel.watchlist.Volume");
            volumeLabelControl.SetCaption(caption);
            volumeLabelControl.SetCaptionToolTip(caption);
            volumeLabelControl.SetValue(notAvailableText);
            // These four tooltips are registered with the shared ToolTipR instance, and OnClosed
            // removes the same four controls.
            TooltipTypes.ToolTipR.Instance().SetToolTip(alertTypeCombobox, global::Charting.Localization2.Translate("screen.Alerts.Label.AlertType.Tooltip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(conditionCombobox, global::Charting.Localization2.Translate("screen.Alerts.Label.Condition.Tooltip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(afterExecuteCombobox, global::Charting.Localization2.Translate("screen.Alerts.Label.AfterExecute.Tooltip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(expirationPicker, global::Charting.Localization2.Translate("screen.Alerts.Label.Expiration.Tooltip"), false, false);
            expirationInfoControl.InfoText = global::Charting.Localization2.Translate("screen.Alerts.Label.Expiration.Info");
            notificationCombobox.AllItemsText = global::Charting.Localization2.Translate("screen.Alerts.NotificationsAll");
            accountsLookup?.Localize();
            overnightExecutionControl.Text = global::Charting.Localization2.Translate("screen.Alerts.OvernightProcessing");
            overnightExecutionControl.ActiveInfoText = global::Charting.Localization2.Translate("screen.Alerts.OvernightProcessing.Info.Active");
            overnightExecutionControl.InactiveInfoText = global::Charting.Localization2.Translate("screen.Alerts.OvernightProcessing.Info.InActive");
        }

        /// <summary>
        /// True only when none of the form's own popups or helpers hold focus. That covers the
        /// symbol dropdown for this lookup, a running order entry, the open notification list, the
        /// month calendar popup, a symbol selection still being updated, and the account lookup
        /// form showing this form's lookup, matched by Guid. Any one of them keeps the form open.
        /// </summary>
        public bool ShouldCloseOnDeactivate => !ReferenceEquals(AdvancedSymbolLookupDropDownForm.Instance.ActiveLookup, symbolLookup) &&
                            isOrderEntryBusy == false && notificationCombobox.IsDroppedDown == false && AdvancedControls.MonthCalendarPopup.Instance.IsOpened() == false &&
                            symbolLookup.IsUpdatingSelection == false &&
                            (AccountLookupComboBox<Account>.AccountLookupForm.ActiveLookup == null || AccountLookupComboBox<Account>.AccountLookupForm.ActiveLookup.Guid != accountsLookup.Guid);

        /// <summary>
        /// Chooses the apply button's brushes by importance: High and Low have their own colors,
        /// and any other value uses the Medium colors. Five brushes are passed; the last two repeat
        /// the hover color. Refresh repaints the button with them.
        /// </summary>
        private void ApplyImportanceStyle()
        {
            var colors = AppContext2.Instance.ThemeColors.Colors;
            AlertImportance importance = alert.Settings.GetImportance();

            applyButton.ApplyCustomBackgroundStyle(importance switch
            {
                AlertImportance.High => BrushFactory.CreateSolidBrush(colors.AlertScreen_ImportanceHigh_DefaultColor),
                AlertImportance.Low => BrushFactory.CreateSolidBrush(colors.AlertScreen_ImportanceLow_DefaultColor),
                _ => BrushFactory.CreateSolidBrush(colors.AlertScreen_ImportanceMedium_DefaultColor)
            }, importance switch
            {
                AlertImportance.High => BrushFactory.CreateSolidBrush(colors.AlertScreen_ImportanceHigh_HoverColor),
                AlertImportance.Low => BrushFactory.CreateSolidBrush(colors.AlertScreen_ImportanceLow_HoverColor),
                _ => BrushFactory.CreateSolidBrush(colors.AlertScreen_ImportanceMedium_HoverColor)
            }, importance switch
            {
                AlertImportance.High => BrushFactory.CreateSolidBrush(colors.AlertScreen_ImportanceHigh_DisabledColor),
                AlertImportance.Low => BrushFactory.CreateSolidBrush(colors.AlertScreen_ImportanceLow_DisabledColor),
                _ => BrushFactory.CreateSolidBrush(colors.AlertScreen_ImportanceMedium_DisabledColor)
            }, importance switch
            {
                AlertImportance.High => BrushFactory.CreateSolidBrush(colors.AlertScreen_ImportanceHigh_HoverColor),
                AlertImportance.Low => BrushFactory.CreateSolidBrush(colors.AlertScreen_ImportanceLow_HoverColor),
                _ => BrushFactory.CreateSolidBrush(colors.AlertScreen_ImportanceMedium_HoverColor)
            }, importance switch
            {
                AlertImportance.High => BrushFactory.CreateSolidBrush(colors.AlertScreen_ImportanceHigh_HoverColor),
                AlertImportance.Low => BrushFactory.CreateSolidBrush(colors.AlertScreen_ImportanceLow_HoverColor),
                _ => BrushFactory.CreateSolidBrush(colors.AlertScreen_ImportanceMedium_HoverColor)
            });

            applyButton.Refresh();
        }

        /// <summary>
        /// isLoading stays true for the whole method so that ResetMessage does not wipe an edited
        /// alert's saved message while the selections are set. Most combobox handlers are attached
        /// only after the initial SelectValue, so loading does not reach them. SymbolChanged is
        /// attached before ResetLookup, and the account handler is attached in InitializeComponent,
        /// before LoadAccounts.
        /// </summary>
        private void InitializeValues()
        {
            isLoading = true;

            accountLabel.Text = global::Charting.Localization2.Translate("AdditionalProperty.Account");
            LoadAccounts();

            symbolLabel.Text = global::Charting.Localization2.Translate("screen.Alerts.Label.Symbol");
            symbolLookup.SymbolChanged += OnSymbolChanged;
            symbolLookup.ResetLookup(alert.Instrument, false);

            actionLabel.Text = global::Charting.Localization2.Translate("screen.Alerts.Label.Action");
            ComboBoxHelper.FillEnum<AlertAction>(actionCombobox, InstrumentAlert.GetAlertActionStr);

            // When the loaded action is not among the filled items, the clone falls back to
            // Notify.
            if (ComboBoxHelper.SelectValue(actionCombobox, alert.Action) == false)
            {
                alert.Action = AlertAction.Notify;
            }

            actionCombobox.SelectedIndexChanged += OnActionChanged;

            notificationLabel.Text = global::Charting.Localization2.Translate("screen.Alerts.Notification");

            List<BoolValue> notifications = new();

            // Only visible notifications are listed, ordered by GetNotificationIndex. Each one
            // starts checked when the alert's flags contain it.
            foreach (AlertNotification notification in Enum.GetValues(typeof(AlertNotification))
                         .OfType<AlertNotification>().OrderBy((AlertNotification notification) => InstrumentAlert.GetNotificationIndex(notification)))
            {
                if (InstrumentAlert.IsVisibleNotification(notification))
                {
                    notifications.Add(new BoolValue(InstrumentAlert.GetAlertNotificationStr(notification), alert.Settings.GetNotifications().HasFlag(notification), notification, null));
                }
            }

            notificationCombobox.Values = notifications;
            notificationCombobox.RefreshButtonText();
            notificationCombobox.ValueSelectionChanged += OnNotificationsChanged;

            orderParamsLabel.Text = global::Charting.Localization2.Translate("screen.Alerts.OrderParams");

            orderEntryButton.Text = global::Charting.Localization2.Translate("screen.Alerts.OrderEntryButton");
            orderEntryButton.Tooltip = global::Charting.Localization2.Translate("screen.Alerts.OrderEntryButton.Tooltip");
            orderEntryButton.Click += OnOrderEntryClick;

            alertTypeLabel.Text = global::Charting.Localization2.Translate("screen.Alerts.Label.AlertType");
            ComboBoxHelper.FillEnum<AlertType>(alertTypeCombobox, InstrumentAlert.GetTypeStr);
            ComboBoxHelper.SelectValue(alertTypeCombobox, alert.Settings.GetAlertType());
            alertTypeCombobox.SelectedIndexChanged += OnAlertTypeChanged;

            conditionLabel.Text = global::Charting.Localization2.Translate("screen.Alerts.Label.Condition");
            ComboBoxHelper.FillEnum<AlertCondition>(conditionCombobox, InstrumentAlert.GetConditionStr);
            ComboBoxHelper.SelectValue(conditionCombobox, alert.Settings.GetCondition());
            conditionCombobox.SelectedIndexChanged += OnConditionChanged;

            valueLabel.Text = global::Charting.Localization2.Translate("screen.Alerts.Label.Value");
            // A new alert gets a value seeded from the instrument. An edited alert keeps its saved
            // value, which is shown below.
            UpdateValueSettings(!isEdit);

            // A saved value is shown back in lots when quantities are in lots: 300 with LotSize
            // 100 shows as 3. A NaN value is replaced by whatever the control currently holds.
            if (double.IsNaN(alert.Value) == false)
            {
                if (alert.Settings.GetAlertType() == AlertType.Volume && (AppContext.Instance?.GetSettings()?.IsQuantityInLots ?? false) &&
                    alert.Instrument != null)
                {
                    valueNumeric.SetValue((decimal)(alert.Value / alert.Instrument.LotSize));
                }
                else
                {
                    valueNumeric.SetValue((decimal)alert.Value);
                }
            }
            else
            {
                alert.Value = (double)valueNumeric.GetValue();
            }

            // OnValueChanged is chained after any existing handler, and only once the value has
            // been loaded, so loading does not write back into the alert.
            valueNumeric.SetValueChanged((EventHandler)Delegate.Combine(valueNumeric.GetValueChanged(), new EventHandler(OnValueChanged)));

            importanceLabel.Text = global::Charting.Localization2.Translate("screen.Alerts.Label.Importance");
            ComboBoxHelper.FillEnum<AlertImportance>(importanceCombobox, InstrumentAlert.GetImportanceStr);
            ComboBoxHelper.SelectValue(importanceCombobox, alert.Settings.GetImportance());
            importanceCombobox.SelectedIndexChanged += OnImportanceChanged;

            expirationLabel.Text = global::Charting.Localization2.Translate("screen.Alerts.Label.Expiration");
            expirationPicker.MinDate = expirationPicker.ToMinDate = Utils.GetMinDate();
            // The expiration is stored in server time and shown converted to local time.
            expirationPicker.ToValue = AppContext.Instance.GetSettings().ToLocalTime(alert.Expiration, global::Charting.UserSession.Current.DCache);

            afterExecuteLabel.Text = global::Charting.Localization2.Translate("screen.Alerts.Label.AfterExecute");
            ComboBoxHelper.FillEnum<AlertAfterExecuteAction>(afterExecuteCombobox, InstrumentAlert.GetAfterExecutionStr);
            ComboBoxHelper.SelectValue(afterExecuteCombobox, alert.Settings.GetAfterExecuteAction());
            afterExecuteCombobox.SelectedIndexChanged += OnAfterExecuteChanged;

            // A null flag shows Utils.DefaultOvernightExecution. The alert itself stays null until
            // the user toggles the control.
            overnightExecutionControl.Checked = alert.IsAllowOTHTrading ?? Utils.DefaultOvernightExecution;
            overnightExecutionControl.CheckedChanged += OnOvernightExecutionChanged;

            messageLabel.Text = global::Charting.Localization2.Translate("screen.Alerts.Message");
            // Assigning the text raises OnMessageTextChanged, which sets the box's error state and
            // validates.
            messageTextBox.Text = alert.MessageText;
            isLoading = false;
        }

        /// <summary>
        /// Chooses the preselected account in this order: the alert's own AccountId, then the first
        /// linked account when account linking is on, then the account of the current login. If
        /// none is found, the first account in the list is used. The list holds only linked
        /// accounts when linking is on and an account was found; otherwise it holds the cache's
        /// filtered accounts.
        /// </summary>
        public void LoadAccounts()
        {
            if (accountsLookup == null)
            {
                return;
            }

            AccountsCache accountsCache = global::Charting.UserSession.Current.GetAccountCache();
            bool isEnabled = AccountDetailsPanel.IsAccountLinking;
            Account alertAccount = null;

            if (!string.IsNullOrEmpty(alert.AccountId))
            {
                alertAccount = accountsCache.GetAccountById(alert.AccountId);
            }
            else if (AccountDetailsPanel.IsAccountLinking && ApplicationPanelBase.LinkedAccounts.Any())
            {
                alertAccount = ApplicationPanelBase.LinkedAccounts[0];
            }
            else if (string.IsNullOrEmpty(Utils.CurrentAccountLogin) == false)
            {
                alertAccount = accountsCache.GetByAccountLogin(Utils.CurrentAccountLogin);
            }

            List<Account> accounts = isEnabled && alertAccount != null ? global::Charting.UserSession.Current.GetAccountSelection().GetLinkedAccounts().ToList() : accountsCache.GetFilteredAccounts(false, true, false);

            if (alertAccount == null)
            {
                alertAccount = accounts[0];
            }

            accountsLookup.AddItems(accounts, true, alertAccount, true);
        }

        /// <summary>
        /// Stacks the rows from the top, with labels at x 12 and controls at lineX. For example,
        /// lineX is 160 - 0 + 12 = 172 for a movable form and 160 - 58 + 12 = 114 for a fixed one.
        /// Each optional row shown moves both cursors down 33 (25 + 8 with controlSize).
        /// buttonsHeight starts at 108 and becomes the message box height: with both the action row
        /// and the order row shown it is 108 - 33 - 33 = 42.
        /// </summary>
        private void UpdateLayout()
        {
            int buttonsHeight = 108;
            int lineX = 160 - buttonsWidthOffset + 12;
            Point topPoint = new(12, 11);
            Point bottomPoint = new(lineX, 8);

            #region Accounts

            bool someAccounts = true;

            // An edited alert never shows the account row. With linking on, the row is shown when
            // the cache holds more than one account; otherwise when the lookup holds more than one
            // item.
            if (isEdit)
            {
                someAccounts = false;
            }
            else if (AccountDetailsPanel.IsAccountLinking)
            {
                someAccounts = global::Charting.UserSession.Current.GetAccountCache().AccountCount > 1;
            }
            else
            {
                someAccounts = accountsLookup.Items.Count > 1;
            }

            if (someAccounts)
            {
                accountLabel.Location = topPoint;
                accountsLookup.Location = bottomPoint;
                accountsLookup.Size = accountsLookup.MinimumSize = accountsLookup.MaximumSize = controlSize;
                accountLabel.Visible = accountsLookup.ShowEnabled = true;

                topPoint.Y += 33;
                bottomPoint.Y += controlSize.Height + 8;
            }
            else
            {
                accountLabel.Visible = accountsLookup.ShowEnabled = false;
            }

            #endregion

            #region Instrument

            // The instrument row is shown only for new alerts, so an edited alert keeps its
            // instrument.
            bool someInstruments = !isEdit;

            if (someInstruments)
            {
                symbolLabel.Location = topPoint;
                symbolLookup.Location = bottomPoint;
                symbolLookup.Size = symbolLookup.MinimumSize = symbolLookup.MaximumSize = controlSize;
                symbolLabel.Visible = symbolLookup.Visible = true;

                topPoint.Y += 33;
                bottomPoint.Y += controlSize.Height + 8;
            }
            else
            {
                symbolLabel.Visible = symbolLookup.Visible = false;
            }

            #endregion

            #region Action

            // The action row appears only when more than one action is offered. A hidden row is
            // still positioned, because the rows below are placed from actionLabel and
            // actionCombobox.
            bool isActionVisible = actionCombobox.Items.Count > 1;

            if (isActionVisible)
            {
                actionCombobox.Visible = actionLabel.Visible = true;
                actionLabel.Location = topPoint;
                actionCombobox.Location = bottomPoint;
                buttonsHeight -= actionCombobox.Height + 8;
            }
            else
            {
                actionCombobox.Visible = actionLabel.Visible = false;
                actionLabel.Location = topPoint;
                actionCombobox.Location = bottomPoint;
            }

            actionCombobox.Size = controlSize;

            #endregion

            #region Notification

            // The order row exists only for PlaceOrderAndNotify. The info icon shows the prepared
            // order's description, and it is disabled and empty while no order exists.
            if (alert.Action == AlertAction.PlaceOrderAndNotify)
            {
                orderParamsLabel.Visible = orderEntryButton.Visible = orderEntryInfoControl.Visible = true;
                orderParamsLabel.Location = new Point(12, actionLabel.Bottom + 18);
                orderEntryButton.Size = new Size(controlSize.Width - 25, controlSize.Height);
                orderEntryButton.Location = new Point(lineX + 25, actionCombobox.Bottom + 8);
                orderEntryInfoControl.Location = new Point(lineX, orderEntryButton.Location.Y + 4);

                buttonsHeight -= orderEntryButton.Height + 8;

                if (alert.BasketOrder != null)
                {
                    orderEntryInfoControl.InfoText = OrderEntryDialogSettings.FromBasketOrder(alert.BasketOrder).GetDescription();
                    orderEntryInfoControl.Enabled = true;
                }
                else
                {
                    orderEntryInfoControl.Enabled = false;
                    orderEntryInfoControl.InfoText = string.Empty;
                }
            }
            else
            {
                orderEntryInfoControl.Enabled = false;
                actionCombobox.InfoMessage = null;
                orderParamsLabel.Visible = orderEntryButton.Visible = orderEntryInfoControl.Visible = false;
                orderEntryInfoControl.InfoText = string.Empty;
            }

            int alertTypePositionY;
            int notificationPositionY;

            // The next row starts below the order row, below the action row, or at the running
            // cursors when neither of those rows is shown.
            if (alert.Action == AlertAction.PlaceOrderAndNotify)
            {
                alertTypePositionY = orderParamsLabel.Bottom + 18;
                notificationPositionY = orderEntryButton.Bottom + 8;
            }
            else if (isActionVisible)
            {
                alertTypePositionY = actionLabel.Bottom + 18;
                notificationPositionY = actionCombobox.Bottom + 8;
            }
            else
            {
                alertTypePositionY = topPoint.Y;
                notificationPositionY = bottomPoint.Y;
            }


            notificationLabel.Location = new Point(12, alertTypePositionY);
            notificationCombobox.Location = new Point(lineX, notificationPositionY);
            notificationCombobox.Size = controlSize;

            #endregion

            #region Alert parameters

            alertTypeLabel.Location = new Point(12, notificationLabel.Bottom + 18);
            alertTypeCombobox.Location = new Point(lineX, notificationCombobox.Bottom + 8);
            alertTypeCombobox.Size = controlSize;

            conditionLabel.Location = new Point(12, alertTypeLabel.Bottom + 18);
            conditionCombobox.Location = new Point(lineX, alertTypeCombobox.Bottom + 8);
            conditionCombobox.Size = controlSize;

            valueLabel.Location = new Point(12, conditionLabel.Bottom + 18);
            valueNumeric.Location = new Point(lineX, conditionCombobox.Bottom + 8);
            valueNumeric.Size = controlSize;

            importanceLabel.Location = new Point(12, valueLabel.Bottom + 18);
            importanceCombobox.Location = new Point(lineX, valueNumeric.Bottom + 8);
            importanceCombobox.Size = controlSize;

            expirationLabel.Location = new Point(12, importanceLabel.Bottom + 18);
            expirationPicker.Location = new Point(lineX + 25, importanceCombobox.Bottom + 8);
            expirationPicker.Size = new Size(controlSize.Width - 25, controlSize.Height);
            expirationInfoControl.Location = new Point(lineX, expirationPicker.Location.Y + 4);

            afterExecuteLabel.Location = new Point(12, expirationLabel.Bottom + 18);
            afterExecuteCombobox.Location = new Point(lineX, expirationPicker.Bottom + 8);
            afterExecuteCombobox.Size = controlSize;
            // maxBottom is used as a width, for the overnight control and the message box: 358 on
            // a movable form and 300 on a fixed one.
            int maxBottom = 358 - buttonsWidthOffset;
            int notificationBottom = afterExecuteCombobox.Bottom;

            if (AccountAllowsOthTrading)
            {
                overnightExecutionControl.Bounds = new Rectangle(12, notificationBottom + 8, maxBottom, controlSize.Height);
                overnightExecutionControl.Visible = true;
                notificationBottom = overnightExecutionControl.Bottom;
            }
            else
            {
                overnightExecutionControl.Visible = false;
            }

            // The message label sits 10 pixels (18 - 8) below the last row, whether that is the
            // after-execute row or the overnight row.
            messageLabel.Location = new Point(12, notificationBottom + 18 - 8);
            messageTextBox.Size = new Size(maxBottom, buttonsHeight);
            messageTextBox.Location = new Point(14, messageLabel.Bottom + 6);

            #endregion

            // The height starts at 574, loses 33 for each hidden account or instrument row, and
            // gains controlSize.Height + 8 when the overnight row shows. An edit with overnight
            // shown gives 574 - 33 - 33 + 33 = 541. Only a movable form is resized.
            int newHeight = 574;

            if (someAccounts == false)
            {
                newHeight -= 33;
            }

            if (someInstruments == false)
            {
                newHeight -= 33;
            }

            if (AccountAllowsOthTrading)
            {
                newHeight += controlSize.Height + 8;
            }

            if (newHeight != Height && AllowMove)
            {
                Height = newHeight;
            }

            // The widths are recomputed after the rows are placed. ValidateAlert runs last so that
            // Apply reflects the current action and basket order.
            Refresh();
            UpdateQuoteLabelsWidth();
            UpdateButtonsWidth();
            ValidateAlert();
        }

        /// <summary>
        /// The five quote labels share topPanel equally; a 390-pixel panel gives each label 78.
        /// </summary>
        private void UpdateQuoteLabelsWidth()
        {
            int separator = topPanel.Width / 5;

            changeLabelControl.Width = volumeLabelControl.Width = separator;
            lastLabelControl.Width = askLabelControl.Width = bidLabelControl.Width = separator;
        }

        /// <summary>
        /// Apply and Cancel each take half the form width, minus the buttons panel's left padding,
        /// the form's left padding and 2 more pixels.
        /// </summary>
        private void UpdateButtonsWidth()
        {
            int separator = (base.Width / 2) - buttonsPanel.Padding.Left - base.Padding.Left - 2;

            applyButton.Width = cancelButton.Width = separator;
            applyButton.Padding = new Padding(0, 0, 4, 0);
        }

        /// <summary>
        /// Rules are checked in this order, and only the first failing one sets the tooltip:
        /// missing prepared order, volume on a ccy instrument, bad message, past expiry, basket
        /// instrument. An alert is on an instrument: with none chosen (no default symbol or watchlist
        /// gave one) it can't be applied either.
        /// </summary>
        private void ValidateAlert()
        {
            // Each call resets Apply to enabled with the default create tooltip, and then lets the
            // first failing rule override both.
            bool isValid = true;
            string applyAlertTooltip = global::Charting.Localization2.Translate("screen.Alerts.AddAlert.Tooltip");

            if (alert.Action == AlertAction.PlaceOrderAndNotify && alert.BasketOrder == null)
            {
                isValid = false;
                applyAlertTooltip = global::Charting.Localization2.Translate("screen.Alerts.AddAlert.PlaceOrderError.Tooltip");
            }
            else if (alert.Settings.GetAlertType() == AlertType.Volume && alert.Instrument.InstrType == InstrumentTypeEnum.FOREX)
            {
                isValid = false;
                applyAlertTooltip = global::Charting.Localization2.Translate("screen.Alerts.AddAlert.InstrumentTypeError.Tooltip");
            }
            else if (messageTextBox.State == AdvancedTextBoxState.Error)
            {
                isValid = false;
                applyAlertTooltip = global::Charting.Localization2.Translate("screen.Alerts.AddAlert.MessageError.Tooltip");
            }
            else if (alert.Expiration < Utils.ServerTime)
            {
                isValid = false;
                applyAlertTooltip = global::Charting.Localization2.Translate("screen.Alerts.AddAlert.ExpirationError.Tooltip");
            }
            else if (alert.Instrument == null || alert.Instrument.InstrType == InstrumentTypeEnum.PORTFOLIO)
            {
                isValid = false;
                applyAlertTooltip = global::Charting.Localization2.Translate("screen.Alerts.AddAlert.SyntheticInstrumentError.Tooltip");
            }

            applyButton.Enabled = isValid;
            applyButton.Tooltip = applyAlertTooltip;
        }

        /// <summary>
        /// Configures the value control for the current alert type. isSetValue also seeds a
        /// starting value. No case matches an alert type outside the four listed, so the control
        /// then keeps its previous settings.
        /// </summary>
        private void UpdateValueSettings(bool isSetValue)
        {
            switch (alert.Settings.GetAlertType())
            {
                case AlertType.Last:
                case AlertType.Bid:
                case AlertType.Ask:
                    // Price types take their precision and step from the instrument, with no
                    // effective lower bound, and nothing is configured while no instrument is
                    // chosen.
                    if (alert.Instrument != null)
                    {
                        valueNumeric.SetDecimalPlaces(alert.Instrument.getPrecision());
                        decimal pointSize;
                        valueNumeric.SetIncrement(pointSize = (decimal)alert.Instrument.PointSize);
                        valueNumeric.AltIncrement = pointSize;
                        ControlLayout.UiHelper.ApplyNumericIntervals(valueNumeric.InnerNumeric, alert.Instrument);
                        valueNumeric.SetMinimum(decimal.MinValue);

                        if (isSetValue)
                        {
                            AccountsCache accountsCache = global::Charting.UserSession.Current.GetAccountCache();
                            // Reads the current price for the alert's account, or for the default
                            // account when the alert's account is not in the cache.
                            Account account = accountsCache.GetAccountById(alert.AccountId) ?? com.TalnoNor.Trading.cache.Account.GetDefaultAccout();
                            double value = InstrumentAlert.GetValueByType(alert.Instrument, account, alert.Settings.GetAlertType());

                            if (value != (double)valueNumeric.GetValue())
                            {
                                // Without a price, the control falls back to the instrument's
                                // MinimumPointSize. The explicit OnValueChanged call below writes
                                // that fallback into alert.Value.
                                valueNumeric.SetValue(double.IsNaN(value) ? alert.Instrument.MinimumPointSize : (decimal)value);
                            }

                            valueNumeric.SetUnitInPip(true);

                            if (double.IsNaN(value))
                            {
                                OnValueChanged(valueNumeric.InnerNumeric, EventArgs.Empty);
                            }

                        }
                    }

                    break;
                // Percent change is unbounded, with 2 decimals and a 0.01 step (the decimal is 1
                // with scale 2). The seed is the current change percent, or 0.01 when there is no
                // instrument or no change.
                case AlertType.ChangePR:
                    {
                        valueNumeric.SetMinimum(decimal.MinValue);
                        valueNumeric.SetMaximum(decimal.MaxValue);
                        valueNumeric.SetDecimalPlaces(2);

                        decimal step = new decimal(1, 0, 0, false, 2);
                        valueNumeric.SetIncrement(step);
                        valueNumeric.AltIncrement = step;

                        if (isSetValue)
                        {
                            valueNumeric.SetValue((decimal)(CurrentInstrument?.Level1.getChangePercent(GetAccount()) ?? 0.01));
                        }

                        valueNumeric.InnerNumeric.Intervals.Clear();
                        valueNumeric.SetUnitInPip(false);
                        break;
                    }
                // Volume takes its quantity settings from the instrument and the account and keeps
                // their minimum. The maximum is lifted to decimal.MaxValue, because all 96 bits
                // are set with scale 0.
                case AlertType.Volume:
                {
                    ComboBoxHelper.ApplyQuantitySettings(valueNumeric.InnerNumeric, alert.Instrument, AppContext.Instance.GetSettings(), GetAccount());

                    valueNumeric.SetMinimum(valueNumeric.Minimum);
                    valueNumeric.SetMaximum(new decimal(-1, -1, -1, false, (byte)0));

                    if (isSetValue)
                    {
                        // Seeds the day volume, with a missing value counted as 0, but never below
                        // the control's minimum.
                        valueNumeric.SetValue(Math.Max((decimal)Utils.ValueOrDefault(alert.Instrument.InstrumentDayInfo.GetVolume(), 0d), valueNumeric.GetMinimum()));
                    }

                    valueNumeric.InnerNumeric.Intervals.Clear();
                    valueNumeric.SetUnitInPip(false);
                    break;
                }
            }
        }

        /// <summary>
        /// Losing focus closes the form, and discards the edits, unless ShouldCloseOnDeactivate
        /// reports that one of the form's own popups took the focus.
        /// </summary>
        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);

            if (ShouldCloseOnDeactivate == false)
            {
                return;
            }

            Close();
        }

        /// <summary>
        /// The owner is read before teardown. The method removes the tooltips and the MainForm
        /// subscriptions, drops the quote subscription through CurrentInstrument, and clears the
        /// static state so that ShowAlert can open a new screen. It then reactivates the owner.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            TooltipTypes.ToolTipR.Instance().RemoveTooltip(alertTypeCombobox);
            TooltipTypes.ToolTipR.Instance().RemoveTooltip(conditionCombobox);
            TooltipTypes.ToolTipR.Instance().RemoveTooltip(afterExecuteCombobox);
            TooltipTypes.ToolTipR.Instance().RemoveTooltip(expirationPicker);

            Form owner = base.Owner;
            MainForm.Instance.GuiTick6 -= OnGuiTick6;
            MainForm.Instance.GuiTick1 -= OnGuiTick1;
            MainForm.Instance.Repopulated -= OnRepopulated;
            MainForm.Instance.Reinitialized -= OnReinitialized;

            CurrentInstrument = null;
            isOpen = false;
            currentScreen = null;
            base.OnClosed(e);

            if (owner == null)
            {
                return;
            }

            owner.Activate();
        }

        /// <summary>
        /// Only raises a flag. Any number of quotes between two ticks leads to a single repaint in
        /// OnGuiTick6.
        /// </summary>
        public void newQuote(QuoteMessage message) => quoteChanged = true;

        /// <summary>
        /// Each price is colored against the previously painted one: a last price going from 10.5
        /// to 10.4 turns down-colored. Change is compared with 0, so a positive change is
        /// up-colored and a negative one down-colored. Volume always stays neutral. The new prices
        /// are stored only after painting, and the tick is forwarded to AlertOrderEntryManager on
        /// every call.
        /// </summary>
        private void OnGuiTick6()
        {
            if (quoteChanged && CurrentInstrument != null)
            {
                quoteChanged = false;
                Account account = GetAccount();
                string ask = CurrentInstrument.Level1.strAsk(account, out double newAsk);
                string bid = CurrentInstrument.Level1.strBid(account, out double newBid);
                double lastPrice = CurrentInstrument.Level1.getLastPrice(account, true);
                string lastPriceStr = CurrentInstrument.Level1.strLastPrice(account);
                double? changePercent = CurrentInstrument.Level1.getChangePercent(account);
                string changePercentStr = CurrentInstrument.Level1.strChangePercent(account, "F2");
                string volume = CurrentInstrument.Level1.strVolume(false);
                UpdateQuoteLabel(lastAskPrice, newAsk, ask, askLabelControl);
                UpdateQuoteLabel(lastBidPrice, newBid, bid, bidLabelControl);
                UpdateQuoteLabel(lastLastPrice, lastPrice, lastPriceStr, lastLabelControl);
                UpdateQuoteLabel(0, changePercent ?? double.NaN, changePercentStr, changeLabelControl);
                UpdateQuoteLabel(double.NaN, double.NaN, volume, volumeLabelControl);
                FitQuoteFonts();
                lastAskPrice = newAsk;
                lastBidPrice = newBid;
                lastLastPrice = lastPrice;
            }

            if (applyButton.Enabled && alert.Expiration < Utils.ServerTime)
            {
                ValidateAlert();
            }

            AlertOrderEntryManager.Instance.OnGuiTick6();
        }

        private void OnGuiTick1() => AlertOrderEntryManager.Instance.OnGuiTick1();

        /// <summary>
        /// After a repopulate, the symbol lookup is reset with no instrument before the event is
        /// forwarded.
        /// </summary>
        private void OnRepopulated(object sender, EventArgs e)
        {
            symbolLookup?.ResetLookup((global::Trading.Orders.IInstrument)null, false);
            AlertOrderEntryManager.Instance.OnRepopulated();
        }

        private void OnReinitialized(object sender, EventArgs e) => AlertOrderEntryManager.Instance.OnReinitialized();

        /// <summary>
        /// If the current value font fits all five labels, nothing changes. Otherwise the fonts are
        /// tried from largest to smallest, and the first one that fits all five is used, or the
        /// smallest if none fits. One font is applied to all five labels so the row stays uniform.
        /// Once a label has shrunk, the method returns early as long as that smaller font still
        /// fits.
        /// </summary>
        private void FitQuoteFonts()
        {
            List<InfoLabel2> controls = new() { askLabelControl, bidLabelControl, lastLabelControl, changeLabelControl, volumeLabelControl };

            List<Font> fonts = new()
            {
                AppContext2.Instance.GetFonts().GetLargeFont(),
                AppContext2.Instance.GetFonts().GetMediumFont(),
                AppContext2.Instance.GetFonts().GetRegularFont(),
                AppContext2.Instance.GetFonts().GetSmallFont(),
                AppContext2.Instance.GetFonts().GetSmallestFont()
            };

            bool isDefaultFontValid = true;

            foreach (InfoLabel2 control in controls)
            {
                if (IsFontFitting(control, control.GetValueFont()) == false)
                {
                    isDefaultFontValid = false;
                    break;
                }
            }

            if (isDefaultFontValid)
            {
                return;
            }

            Font newFont = null;

            foreach (Font font in fonts)
            {
                bool fontIsValid = true;

                foreach (InfoLabel2 control in controls)
                {
                    if (IsFontFitting(control, font) == false)
                    {
                        fontIsValid = false;
                        break;
                    }
                }

                if (fontIsValid)
                {
                    newFont = font;
                    break;
                }
            }

            newFont ??= AppContext2.Instance.GetFonts().GetSmallestFont();

            foreach (InfoLabel2 control in controls)
            {
                control.SetValueFont(newFont);
            }
        }

        /// <summary>
        /// The text must be strictly narrower than the label to count as fitting.
        /// </summary>
        private bool IsFontFitting(InfoLabel2 control, Font font)
        {
            return TextRenderer.MeasureText(control.GetValue(), font).Width < control.Width;
        }

        /// <summary>
        /// A NaN on either side paints the label neutral. An unchanged value counts as up, because
        /// the comparison is &gt;=. An empty or null string shows notAvailableText.
        /// </summary>
        private void UpdateQuoteLabel(double oldValue, double newValue, string newValueStr, InfoLabel2 control)
        {
            if (double.IsNaN(newValue) || double.IsNaN(oldValue))
            {
                control.SetValueColor(foreColor);
                control.SetCaptionColor(foreColor);
            }
            else
            {
                bool isNewValueIsGreater = newValue >= oldValue;
                Color color = isNewValueIsGreater ? upColor : downColor;
                control.SetValueColor(color);
                control.SetCaptionColor(color);
            }

            control.SetValue(string.IsNullOrEmpty(newValueStr) == false ? newValueStr : notAvailableText);
        }

        /// <summary>
        /// Skipped only while an edited alert is loading, so that its saved message survives
        /// InitializeValues. Otherwise both the model and the box are cleared. When the box held
        /// text, its change event then marks it as Error, and Apply stays disabled until a message
        /// is typed.
        /// </summary>
        private void ResetMessage()
        {
            if (isEdit && isLoading)
            {
                return;
            }

            alert.MessageText = null;
            messageTextBox.Text = alert.MessageText;
        }

        public Account GetAccount() => Account.GetFirstAccount(accountsLookup.SelectedItems);

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires the handlers for apply, cancel, the account selection and
        /// the message text before any values are loaded. The value control's maximum is set last,
        /// to decimal.MaxValue, replacing the earlier 100.
        /// </summary>
        private void InitializeComponent()
        {
            topPanel = new Panel();
            buttonsPanel = new Panel();
            cancelButton = new AdvancedButton();
            applyButton = new AdvancedButton();
            orderEntryButton = new AdvancedButton();
            orderEntryInfoControl = new InfoIconControl();
            contentPanel = new Panel();
            symbolLabel = new Label();
            accountLabel = new Label();
            alertTypeLabel = new Label();
            orderParamsLabel = new Label();
            conditionLabel = new Label();
            valueLabel = new Label();
            importanceLabel = new Label();
            expirationLabel = new Label();
            afterExecuteLabel = new Label();
            actionLabel = new Label();
            notificationLabel = new Label();
            alertTypeCombobox = new AdvancedComboBox();
            conditionCombobox = new AdvancedComboBox();
            valueNumeric = new AdvancedControls.NumericControl();
            importanceCombobox = new AdvancedComboBox();
            expirationInfoControl = new InfoIconControl();
            expirationPicker = new AdvancedDateTimePicker(OnExpirationChanged, true);
            afterExecuteCombobox = new AdvancedComboBox();
            actionCombobox = new InfoCombobox();
            notificationCombobox = new MultiCheckBoxSelector(null, null, null);
            symbolLookup = new AdvancedSymbolLookup((ApplicationHost)null, TradeHistory.SubscriptionFlags.AlertsLookup, this);
            accountsLookup = new AccountLookup2();
            messageLabel = new Label();
            messageTextBox = new AdvancedTextBox();
            overnightExecutionControl = new OvernightExecutionControl();
            bidLabelControl = new InfoLabel2();
            askLabelControl = new InfoLabel2();
            lastLabelControl = new InfoLabel2();
            changeLabelControl = new InfoLabel2();
            volumeLabelControl = new InfoLabel2();
            bidLabelControl.SuspendLayout();
            askLabelControl.SuspendLayout();
            lastLabelControl.SuspendLayout();
            changeLabelControl.SuspendLayout();
            volumeLabelControl.SuspendLayout();
            buttonsPanel.SuspendLayout();
            ((ISupportInitialize)orderEntryButton).BeginInit();
            orderEntryInfoControl.SuspendLayout();
            expirationInfoControl.SuspendLayout();
            ((ISupportInitialize)cancelButton).BeginInit();
            ((ISupportInitialize)applyButton).BeginInit();
            contentPanel.SuspendLayout();
            ((ISupportInitialize)valueNumeric).BeginInit();
            SuspendLayout();

            topPanel.Controls.Add(volumeLabelControl);
            topPanel.Controls.Add(changeLabelControl);
            topPanel.Controls.Add(lastLabelControl);
            topPanel.Controls.Add(askLabelControl);
            topPanel.Controls.Add(bidLabelControl);
            topPanel.Dock = DockStyle.Top;
            topPanel.Location = new Point(0, 0);
            topPanel.Name = "topPanel";
            topPanel.Height = 50;
            topPanel.TabIndex = 0;

            bidLabelControl.Name = "bidLabelControl";
            bidLabelControl.SetAutoFit(true);
            bidLabelControl.Dock = DockStyle.Left;

            askLabelControl.Name = "askLabelControl";
            askLabelControl.SetAutoFit(true);
            askLabelControl.Dock = DockStyle.Left;

            lastLabelControl.Name = "lastLabelControl";
            lastLabelControl.SetAutoFit(true);
            lastLabelControl.Dock = DockStyle.Left;

            changeLabelControl.Name = "changeLabelControl";
            changeLabelControl.SetAutoFit(true);
            changeLabelControl.Dock = DockStyle.Left;

            volumeLabelControl.Name = "volumeLabelControl";
            volumeLabelControl.SetAutoFit(true);
            volumeLabelControl.Dock = DockStyle.Left;

            buttonsPanel.Controls.Add(cancelButton);
            buttonsPanel.Controls.Add(applyButton);
            buttonsPanel.Dock = DockStyle.Top;
            buttonsPanel.Name = "buttonsPanel";
            buttonsPanel.Padding = new Padding(14, 13, 14, 16);
            buttonsPanel.Size = new Size(374, 55);
            buttonsPanel.TabIndex = 1;

            cancelButton.Style = AdvancedButtonStyle.ToolBar;
            cancelButton.Checked = false;
            cancelButton.DialogResult = DialogResult.None;
            cancelButton.Group = null;
            cancelButton.Image = null;
            cancelButton.ImageAlign = ContentAlignment.MiddleLeft;
            cancelButton.ImageCheked = null;
            cancelButton.LinkArea = new LinkArea(0, 0);
            cancelButton.MinimumDropDownSize = new Size(0, 0);
            cancelButton.Name = "cancelButton";
            cancelButton.NotAllowedReasonMainButtons = null;
            cancelButton.Dock = DockStyle.Right;
            cancelButton.TabIndex = 1;
            cancelButton.Text = "Cancel";
            cancelButton.TextAlign = ContentAlignment.MiddleCenter;
            cancelButton.ToolStripItemGroupIndex = -1;
            cancelButton.ToolStripItemText = "Cancel";
            cancelButton.Tooltip = null;
            cancelButton.TooltipDirection = AdvancedControls.TooltipPlacement.Up;
            cancelButton.Click += OnCancelClick;

            applyButton.Style = AdvancedButtonStyle.Buy;
            applyButton.Checked = false;
            applyButton.DialogResult = DialogResult.None;
            applyButton.Group = null;
            applyButton.Image = null;
            applyButton.ImageAlign = ContentAlignment.MiddleLeft;
            applyButton.ImageCheked = null;
            applyButton.LinkArea = new LinkArea(0, 0);
            applyButton.MinimumDropDownSize = new Size(0, 0);
            applyButton.Name = "applyButton";
            applyButton.NotAllowedReasonMainButtons = null;
            applyButton.Dock = DockStyle.Left;
            applyButton.TabIndex = 0;
            applyButton.Text = "Apply";
            applyButton.TextAlign = ContentAlignment.MiddleCenter;
            applyButton.ToolStripItemGroupIndex = -1;
            applyButton.ToolStripItemText = "Apply";
            applyButton.Tooltip = null;
            applyButton.TooltipDirection = AdvancedControls.TooltipPlacement.Up;
            applyButton.Click += OnApplyClick;

            orderEntryButton.Style = AdvancedButtonStyle.ToolBar;
            orderEntryButton.AutoSize = false;
            orderEntryButton.Checked = false;
            orderEntryButton.DialogResult = DialogResult.None;
            orderEntryButton.Group = null;
            orderEntryButton.Image = null;
            orderEntryButton.ImageAlign = ContentAlignment.MiddleLeft;
            orderEntryButton.ImageCheked = null;
            orderEntryButton.LinkArea = new LinkArea(0, 0);
            orderEntryButton.Location = new Point(287, 3);
            orderEntryButton.MinimumDropDownSize = new Size(0, 0);
            orderEntryButton.Name = "oeButton";
            orderEntryButton.NotAllowedReasonMainButtons = null;
            orderEntryButton.Size = new Size(75, 23);
            orderEntryButton.TabIndex = 0;
            orderEntryButton.Text = "Order entry";
            orderEntryButton.TextAlign = ContentAlignment.MiddleCenter;
            orderEntryButton.ToolStripItemGroupIndex = -1;
            orderEntryButton.ToolStripItemText = "Order entry";
            orderEntryButton.Tooltip = null;
            orderEntryButton.TooltipDirection = AdvancedControls.TooltipPlacement.Up;
            orderEntryButton.Visible = false;

            orderEntryInfoControl.Name = "oeButtonInfoControl";
            orderEntryInfoControl.Location = new Point(262, 3);
            orderEntryInfoControl.Visible = false;

            contentPanel.Controls.Add(accountsLookup);
            contentPanel.Controls.Add(symbolLookup);
            contentPanel.Controls.Add(actionCombobox);
            contentPanel.Controls.Add(notificationCombobox);
            contentPanel.Controls.Add(afterExecuteCombobox);
            contentPanel.Controls.Add(importanceCombobox);
            contentPanel.Controls.Add(expirationInfoControl);
            contentPanel.Controls.Add(expirationPicker);
            contentPanel.Controls.Add(valueNumeric);
            contentPanel.Controls.Add(conditionCombobox);
            contentPanel.Controls.Add(alertTypeCombobox);
            contentPanel.Controls.Add(orderEntryButton);
            contentPanel.Controls.Add(orderEntryInfoControl);
            contentPanel.Controls.Add(actionLabel);
            contentPanel.Controls.Add(notificationLabel);
            contentPanel.Controls.Add(messageLabel);
            contentPanel.Controls.Add(afterExecuteLabel);
            contentPanel.Controls.Add(importanceLabel);
            contentPanel.Controls.Add(expirationLabel);
            contentPanel.Controls.Add(valueLabel);
            contentPanel.Controls.Add(conditionLabel);
            contentPanel.Controls.Add(alertTypeLabel);
            contentPanel.Controls.Add(orderParamsLabel);
            contentPanel.Controls.Add(accountLabel);
            contentPanel.Controls.Add(symbolLabel);
            contentPanel.Controls.Add(overnightExecutionControl);
            contentPanel.Controls.Add(messageTextBox);
            contentPanel.Dock = DockStyle.Top;
            contentPanel.AutoSize = true;
            contentPanel.Location = new Point(0, 50);
            contentPanel.Name = "contentPanel";
            contentPanel.Size = new Size(374, 202);
            contentPanel.TabIndex = 2;

            accountLabel.CustomBackColor = Color.Empty;
            accountLabel.CustomForeColor = Color.Empty;
            accountLabel.CustomShadowColor = Color.Empty;
            accountLabel.Location = new Point(3, 3);
            accountLabel.Name = "accountLabel";
            accountLabel.ShowToolTip = false;
            accountLabel.Size = new Size(170, 15);
            accountLabel.TabIndex = 0;
            accountLabel.Text = "Account";
            accountLabel.TextAlign = ContentAlignment.MiddleLeft;
            accountLabel.TextAlignment = StringAlignment.Near;
            accountLabel.TextLineAlignment = StringAlignment.Center;

            symbolLabel.CustomBackColor = Color.Empty;
            symbolLabel.CustomForeColor = Color.Empty;
            symbolLabel.CustomShadowColor = Color.Empty;
            symbolLabel.Location = new Point(3, 3);
            symbolLabel.Name = "symbolLabel";
            symbolLabel.ShowToolTip = false;
            symbolLabel.Size = new Size(170, 15);
            symbolLabel.TabIndex = 0;
            symbolLabel.Text = "Symbol";
            symbolLabel.TextAlign = ContentAlignment.MiddleLeft;
            symbolLabel.TextAlignment = StringAlignment.Near;
            symbolLabel.TextLineAlignment = StringAlignment.Center;

            alertTypeLabel.CustomBackColor = Color.Empty;
            alertTypeLabel.CustomForeColor = Color.Empty;
            alertTypeLabel.CustomShadowColor = Color.Empty;
            alertTypeLabel.Location = new Point(3, 21);
            alertTypeLabel.Name = "alertTypeLabel";
            alertTypeLabel.ShowToolTip = false;
            alertTypeLabel.Size = new Size(170, 15);
            alertTypeLabel.TabIndex = 4;
            alertTypeLabel.Text = "Alert type";
            alertTypeLabel.TextAlign = ContentAlignment.MiddleLeft;
            alertTypeLabel.TextAlignment = StringAlignment.Near;
            alertTypeLabel.TextLineAlignment = StringAlignment.Center;

            orderParamsLabel.CustomBackColor = Color.Empty;
            orderParamsLabel.CustomForeColor = Color.Empty;
            orderParamsLabel.CustomShadowColor = Color.Empty;
            orderParamsLabel.Location = new Point(3, 21);
            orderParamsLabel.Name = "oeButtonLabel";
            orderParamsLabel.ShowToolTip = false;
            orderParamsLabel.Size = new Size(170, 15);
            orderParamsLabel.TabIndex = 6;
            orderParamsLabel.Text = "Order parameters";
            orderParamsLabel.TextAlign = ContentAlignment.MiddleLeft;
            orderParamsLabel.TextAlignment = StringAlignment.Near;
            orderParamsLabel.TextLineAlignment = StringAlignment.Center;
            orderParamsLabel.Visible = false;

            conditionLabel.CustomBackColor = Color.Empty;
            conditionLabel.CustomForeColor = Color.Empty;
            conditionLabel.CustomShadowColor = Color.Empty;
            conditionLabel.Location = new Point(3, 39);
            conditionLabel.Name = "conditionLabel";
            conditionLabel.ShowToolTip = false;
            conditionLabel.Size = new Size(170, 15);
            conditionLabel.TabIndex = 8;
            conditionLabel.Text = "Condition";
            conditionLabel.TextAlign = ContentAlignment.MiddleLeft;
            conditionLabel.TextAlignment = StringAlignment.Near;
            conditionLabel.TextLineAlignment = StringAlignment.Center;

            valueLabel.CustomBackColor = Color.Empty;
            valueLabel.CustomForeColor = Color.Empty;
            valueLabel.CustomShadowColor = Color.Empty;
            valueLabel.Location = new Point(3, 57);
            valueLabel.Name = "valueLabel";
            valueLabel.ShowToolTip = false;
            valueLabel.Size = new Size(170, 15);
            valueLabel.TabIndex = 10;
            valueLabel.Text = "Value";
            valueLabel.TextAlign = ContentAlignment.MiddleLeft;
            valueLabel.TextAlignment = StringAlignment.Near;
            valueLabel.TextLineAlignment = StringAlignment.Center;

            importanceLabel.CustomBackColor = Color.Empty;
            importanceLabel.CustomForeColor = Color.Empty;
            importanceLabel.CustomShadowColor = Color.Empty;
            importanceLabel.Location = new Point(3, 75);
            importanceLabel.Name = "importanceLabel";
            importanceLabel.ShowToolTip = false;
            importanceLabel.Size = new Size(170, 15);
            importanceLabel.TabIndex = 12;
            importanceLabel.Text = "Importance";
            importanceLabel.TextAlign = ContentAlignment.MiddleLeft;
            importanceLabel.TextAlignment = StringAlignment.Near;
            importanceLabel.TextLineAlignment = StringAlignment.Center;

            expirationLabel.CustomBackColor = Color.Empty;
            expirationLabel.CustomForeColor = Color.Empty;
            expirationLabel.CustomShadowColor = Color.Empty;
            expirationLabel.Location = new Point(3, 75);
            expirationLabel.Name = "expirationLabel";
            expirationLabel.ShowToolTip = false;
            expirationLabel.Size = new Size(170, 15);
            expirationLabel.TabIndex = 14;
            expirationLabel.Text = "Expiration";
            expirationLabel.TextAlign = ContentAlignment.MiddleLeft;
            expirationLabel.TextAlignment = StringAlignment.Near;
            expirationLabel.TextLineAlignment = StringAlignment.Center;

            afterExecuteLabel.CustomBackColor = Color.Empty;
            afterExecuteLabel.CustomForeColor = Color.Empty;
            afterExecuteLabel.CustomShadowColor = Color.Empty;
            afterExecuteLabel.Location = new Point(3, 93);
            afterExecuteLabel.Name = "afterExecuteLabel";
            afterExecuteLabel.ShowToolTip = false;
            afterExecuteLabel.Size = new Size(170, 15);
            afterExecuteLabel.TabIndex = 16;
            afterExecuteLabel.Text = "After execute";
            afterExecuteLabel.TextAlign = ContentAlignment.MiddleLeft;
            afterExecuteLabel.TextAlignment = StringAlignment.Near;
            afterExecuteLabel.TextLineAlignment = StringAlignment.Center;

            actionLabel.CustomBackColor = Color.Empty;
            actionLabel.CustomForeColor = Color.Empty;
            actionLabel.CustomShadowColor = Color.Empty;
            actionLabel.Location = new Point(3, 111);
            actionLabel.Name = "actionLabel";
            actionLabel.ShowToolTip = false;
            actionLabel.Size = new Size(170, 15);
            actionLabel.TabIndex = 18;
            actionLabel.Text = "Action";
            actionLabel.TextAlign = ContentAlignment.MiddleLeft;
            actionLabel.TextAlignment = StringAlignment.Near;
            actionLabel.TextLineAlignment = StringAlignment.Center;

            notificationLabel.CustomBackColor = Color.Empty;
            notificationLabel.CustomForeColor = Color.Empty;
            notificationLabel.CustomShadowColor = Color.Empty;
            notificationLabel.Location = new Point(3, 111);
            notificationLabel.Name = "notificationLabel";
            notificationLabel.ShowToolTip = false;
            notificationLabel.Size = new Size(170, 15);
            notificationLabel.TabIndex = 20;
            notificationLabel.Text = "Notification";
            notificationLabel.TextAlign = ContentAlignment.MiddleLeft;
            notificationLabel.TextAlignment = StringAlignment.Near;
            notificationLabel.TextLineAlignment = StringAlignment.Center;

            messageLabel.CustomBackColor = Color.Empty;
            messageLabel.CustomForeColor = Color.Empty;
            messageLabel.CustomShadowColor = Color.Empty;
            messageLabel.Location = new Point(3, 130);
            messageLabel.Name = "messageLabel";
            messageLabel.ShowToolTip = false;
            messageLabel.Size = new Size(170, 15);
            messageLabel.TabIndex = 22;
            messageLabel.Text = "Message";
            messageLabel.TextAlign = ContentAlignment.MiddleLeft;
            messageLabel.TextAlignment = StringAlignment.Near;
            messageLabel.TextLineAlignment = StringAlignment.Center;

            symbolLookup.Name = "advancedSymbolLookup";
            symbolLookup.TabIndex = 1;
            symbolLookup.IsClearOnEscape = true;

            accountsLookup.DropDownStyle = ComboBoxStyle.DropDownList;
            accountsLookup.DroppedDown = false;
            accountsLookup.MaxDisplayedItems = 10;
            accountsLookup.MaxDropDownWidth = 400;
            accountsLookup.MinDropDownWidth = 20;
            accountsLookup.MinimumSize = new Size(47, 21);
            accountsLookup.Name = "accountsLookup";
            accountsLookup.SelectedIndex = -1;
            accountsLookup.SelectedItem = null;
            accountsLookup.Size = new Size(196, 21);
            accountsLookup.TabIndex = 0;
            accountsLookup.SelectedItemsChanged += OnAccountsChanged;
            accountsLookup.ForceShow = true;

            alertTypeCombobox.DropDownStyle = ComboBoxStyle.DropDownList;
            alertTypeCombobox.DroppedDown = false;
            alertTypeCombobox.Location = new Point(287, 3);
            alertTypeCombobox.MaxDisplayedItems = 10;
            alertTypeCombobox.MaxDropDownWidth = 400;
            alertTypeCombobox.MinDropDownWidth = 20;
            alertTypeCombobox.Name = "alertTypeCombobox";
            alertTypeCombobox.SelectedIndex = -1;
            alertTypeCombobox.SelectedItem = null;
            alertTypeCombobox.Size = new Size(75, 23);
            alertTypeCombobox.TabIndex = 1;
            alertTypeCombobox.ToolStripItemGroupIndex = -1;
            alertTypeCombobox.ToolStripItemText = "";
            alertTypeCombobox.TooltipDirection = AdvancedControls.TooltipPlacement.Up;
            alertTypeCombobox.UseVisualStyleBackColor = true;

            conditionCombobox.DropDownStyle = ComboBoxStyle.DropDownList;
            conditionCombobox.DroppedDown = false;
            conditionCombobox.Location = new Point(287, 32);
            conditionCombobox.MaxDisplayedItems = 10;
            conditionCombobox.MaxDropDownWidth = 400;
            conditionCombobox.MinDropDownWidth = 20;
            conditionCombobox.Name = "conditionCombobox";
            conditionCombobox.SelectedIndex = -1;
            conditionCombobox.SelectedItem = null;
            conditionCombobox.Size = new Size(75, 25);
            conditionCombobox.TabIndex = 3;
            conditionCombobox.ToolStripItemGroupIndex = -1;
            conditionCombobox.ToolStripItemText = "";
            conditionCombobox.TooltipDirection = AdvancedControls.TooltipPlacement.Up;
            conditionCombobox.UseVisualStyleBackColor = true;

            valueNumeric.SetAutoValidate(true);
            valueNumeric.LostFocusAction = LostFocusAction.Custom;
            valueNumeric.SetIncrement(new decimal(new int[] { 1, 0, 0, 0 }));
            valueNumeric.Coefficient = new decimal(new int[] { 1, 0, 0, 0 });
            valueNumeric.SetCheckBounds(true);
            valueNumeric.CtrlIncrement = new decimal(new int[] { 1, 0, 0, 0 });
            valueNumeric.SetCustomBackColor(Color.Empty);
            valueNumeric.SetDecimalPlaces(0);
            valueNumeric.EvenOddMode = EvenOddMode.None;
            valueNumeric.SetIncrement(new decimal(new int[] { 1, 0, 0, 0 }));
            valueNumeric.KeyDownHandler = null;
            valueNumeric.Location = new Point(242, 63);
            valueNumeric.LocationStyle = AdvancedButtonGroupLocation.Right;
            valueNumeric.SetMaximum(new decimal(new int[] { 100, 0, 0, 0 }));
            valueNumeric.SetMinimum(new decimal(new int[] { 0, 0, 0, 0 }));
            valueNumeric.Name = "ValueNumeric";
            valueNumeric.Padding = new Padding(8, 0, 8, 0);
            valueNumeric.ReadOnly = false;
            valueNumeric.AltIncrement = new decimal(new int[] { 1, 0, 0, 0 });
            valueNumeric.Size = new Size(120, 25);
            valueNumeric.TabIndex = 5;
            valueNumeric.SetUnitInPip(false);
            valueNumeric.SetValue(new decimal(new int[] { 0, 0, 0, 0 }));
            valueNumeric.SetValueChanged(null);
            valueNumeric.SetMaximum(new decimal(-1, -1, -1, false, (byte)0));

            importanceCombobox.DropDownStyle = ComboBoxStyle.DropDownList;
            importanceCombobox.DroppedDown = false;
            importanceCombobox.Location = new Point(287, 94);
            importanceCombobox.MaxDisplayedItems = 10;
            importanceCombobox.MaxDropDownWidth = 400;
            importanceCombobox.MinDropDownWidth = 20;
            importanceCombobox.Name = "importanceCombobox";
            importanceCombobox.SelectedIndex = -1;
            importanceCombobox.SelectedItem = null;
            importanceCombobox.Size = new Size(75, 23);
            importanceCombobox.TabIndex = 7;
            importanceCombobox.ToolStripItemGroupIndex = -1;
            importanceCombobox.ToolStripItemText = "";
            importanceCombobox.TooltipDirection = AdvancedControls.TooltipPlacement.Up;
            importanceCombobox.UseVisualStyleBackColor = true;

            expirationInfoControl.Name = "expirationDateInfoControl";
            expirationInfoControl.Location = new Point(287, 94);

            expirationPicker.Location = new Point(287, 94);
            expirationPicker.Name = "expirationDateTimeSelector";
            expirationPicker.Size = new Size(75, 23);
            expirationPicker.TabIndex = 7;
            expirationPicker.UseVisualStyleBackColor = true;
            expirationPicker.DateTimePickerType = DateTimePickerType.TradingIdeas;
            expirationPicker.Format = DateTimePickerFormat.Custom;
            expirationPicker.CustomFormat = "dd.MM.yyyy hh:mm";
            expirationPicker.TooltipDirection = AdvancedControls.TooltipPlacement.Up;

            afterExecuteCombobox.DropDownStyle = ComboBoxStyle.DropDownList;
            afterExecuteCombobox.DroppedDown = false;
            afterExecuteCombobox.Location = new Point(287, 123);
            afterExecuteCombobox.MaxDisplayedItems = 10;
            afterExecuteCombobox.MaxDropDownWidth = 400;
            afterExecuteCombobox.MinDropDownWidth = 20;
            afterExecuteCombobox.Name = "afterExecuteCombobox";
            afterExecuteCombobox.SelectedIndex = -1;
            afterExecuteCombobox.SelectedItem = null;
            afterExecuteCombobox.Size = new Size(75, 25);
            afterExecuteCombobox.TabIndex = 9;
            afterExecuteCombobox.ToolStripItemGroupIndex = -1;
            afterExecuteCombobox.ToolStripItemText = "";
            afterExecuteCombobox.TooltipDirection = AdvancedControls.TooltipPlacement.Up;
            afterExecuteCombobox.UseVisualStyleBackColor = true;

            actionCombobox.DropDownStyle = ComboBoxStyle.DropDownList;
            actionCombobox.DroppedDown = false;
            actionCombobox.Location = new Point(287, 154);
            actionCombobox.MaxDisplayedItems = 10;
            actionCombobox.MaxDropDownWidth = 400;
            actionCombobox.MinDropDownWidth = 20;
            actionCombobox.Name = "actionCombobox";
            actionCombobox.SelectedIndex = -1;
            actionCombobox.SelectedItem = null;
            actionCombobox.Size = new Size(75, 25);
            actionCombobox.TabIndex = 11;
            actionCombobox.ToolStripItemGroupIndex = -1;
            actionCombobox.ToolStripItemText = "";
            actionCombobox.TooltipDirection = AdvancedControls.TooltipPlacement.Up;
            actionCombobox.UseVisualStyleBackColor = true;

            notificationCombobox.ShowSelectAll = false;
            notificationCombobox.ShowSearchBox = false;
            notificationCombobox.BackColor = Color.Gray;
            notificationCombobox.Values = null;
            notificationCombobox.ItemsCheckedText = "Items Checked";
            notificationCombobox.Location = new Point(287, 154);
            notificationCombobox.Name = "notificationCombobox";
            notificationCombobox.NoItemsText = "None";
            notificationCombobox.Size = new Size(75, 25);
            notificationCombobox.TabIndex = 2;

            overnightExecutionControl.Name = "overnightExecutionControl";

            messageTextBox.Location = new Point(3, 200);
            messageTextBox.Name = "messageTextBox";
            messageTextBox.Multiline = true;
            messageTextBox.Size = new Size(363, 69);
            messageTextBox.TabIndex = 15;
            messageTextBox.ForceHideScrollbar = true;
            messageTextBox.MaxLength = 100;
            messageTextBox.TextChanged += OnMessageTextChanged;

            ClientSize = new Size(390, 574);
            Controls.Add(buttonsPanel);
            Controls.Add(contentPanel);
            Controls.Add(topPanel);
            Name = "AlertScreen";
            Text = "AlertScreen";
            buttonsPanel.ResumeLayout(false);
            ((ISupportInitialize)orderEntryButton).EndInit();
            orderEntryInfoControl.ResumeLayout(true);
            expirationInfoControl.ResumeLayout(true);
            ((ISupportInitialize)cancelButton).EndInit();
            ((ISupportInitialize)applyButton).EndInit();
            contentPanel.ResumeLayout(false);
            contentPanel.PerformLayout();
            ((ISupportInitialize)valueNumeric).EndInit();
            bidLabelControl.ResumeLayout(true);
            askLabelControl.ResumeLayout(true);
            lastLabelControl.ResumeLayout(true);
            changeLabelControl.ResumeLayout(true);
            volumeLabelControl.ResumeLayout(true);
            ResumeLayout(false);
        }

        /// <summary>
        /// controlSize is shared by every row. Its 25-pixel height, plus the 8-pixel gap, gives the
        /// 33-pixel row step used in UpdateLayout.
        /// </summary>
        static AlertScreen()
        {
            controlSize = new Size(200, 25);
            isOpen = false;
        }
    }
}
