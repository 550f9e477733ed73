/*
 * Shows a floating form that creates a new instrument alert or edits an existing one, and writes
 * the result to the configuration store when Apply is pressed. OpenAlert keeps at most one screen
 * open through the static current field. Each screen works on a clone of the alert: control
 * handlers write into editedAlert, and only Apply saves it. In edit mode the original is removed
 * first. While open, the screen subscribes to Level 1 quotes of the selected instrument. newQuote
 * only raises a flag, and the shared GUI timer tick redraws the bid, ask, last, change and volume
 * labels. OnClosed undoes the static state, the timer hook and the quote subscription.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.Alerts;

using AccountLookup;
using AppSettings;
using Calendar;
using IOrderEntryView;
using Localization;
using NetTrader;
using OrderEntry;
using Panels;
using Ui2;
using Ui3;

namespace AlertUi
{
    [ControlName("AlertScreen")]
    public partial class AlertScreen : AdvancedForm, IQuoteListener
    {
        /// <summary>
        /// Runs once per type. ControlSize (200x25) is the size LayoutFields gives every input
        /// control. closeOnDeactivate stays false until OpenAlert turns it on for the screen it
        /// shows.
        /// </summary>
        static AlertScreen()
        {
            ControlSize = new System.Drawing.Size(200, 25);
            closeOnDeactivate = false;
        }

        /// <summary>
        /// The setter drops the subscription on the previous instrument before it stores the new
        /// one, so a screen listens to at most one instrument. Assigning null only unsubscribes;
        /// closing and failed construction both do this. Assigning the same instrument unsubscribes
        /// and then subscribes it again.
        /// </summary>
        private Instrument2 QuotedInstrument
        {
            get { return quotedInstrument; }
            set
            {
                if (quotedInstrument != null)
                {
                    quotedInstrument.UnsubscribeListener(this, QuoteEvent.Level1Quotes);
                }
                quotedInstrument = value;
                if (quotedInstrument != null)
                {
                    quotedInstrument.SubscribeListener(this, QuoteEvent.Level1Quotes);
                }
            }
        }

        /// <summary>
        /// The previous prices start as NaN, which UpdateQuoteLabel reads as "no earlier value", so
        /// the first quotes draw in the neutral colour. The timer hook added at the end keeps the
        /// form referenced by MainForm, so every exit path must remove it: OnClosed does, and so
        /// does the catch in the other constructor.
        /// </summary>
        private AlertScreen(Form owner, bool allowMove)
        {
            notAvailableText = string.Empty;
            previousAsk = double.NaN;
            previousBid = double.NaN;
            previousLast = double.NaN;
            InitializeComponent();
            this.ShowInTaskbar = false;
            AllowCloseButton = false;
            AllowMove = allowMove;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            cancelButton.Text = Localizer.Translate("general.messageBox.cancel");
            StartPosition = FormStartPosition.Manual;
            // A fixed screen is centred on the owner's form bounds. A movable one keeps its
            // default location here, and OpenAlert then switches it to CenterScreen. With a null
            // owner, or an owner without a form, Location is left unchanged.
            if (!allowMove)
            {
                var ownerForm = owner?.FindForm();
                if (ownerForm != null)
                {
                    Location = ThemeManager.CenterInBounds(ownerForm.Bounds, Size).Location;
                }
            }
            MainForm.Instance.GuiTimerTick6Elapsed += new ActionCallback(OnGuiTimerTick);
        }

        /// <summary>
        /// Cloning means Cancel or a lost focus leaves the caller's alert untouched.
        /// ApplyHeaderText must run before LayoutFields because it fills placeOrderInfo, which
        /// LayoutFields shows for the PlaceOrder action. It also fills notAvailableText, which the
        /// quote labels fall back to.
        /// </summary>
        private AlertScreen(bool isEdit, InstrumentAlert alert, Form owner, bool allowMove) : this(owner, allowMove)
        {
            try
            {
                isEditMode = isEdit;
                originalAlert = alert;
                editedAlert = (InstrumentAlert)alert.Clone();
                ApplyColorTheme();
                ApplyHeaderText(isEdit);
                InitializeFields();
                LayoutFields();
                ApplyImportanceStyle();
                // With no instrument, OnInstrumentChanged resets the quote state and value range
                // from whatever the lookup holds. It clears the message only if the description
                // changed, so a new alert clears it explicitly to make sure it starts empty.
                if (alert.Instrument == null)
                {
                    OnInstrumentChanged(null);
                    if (!isEdit)
                    {
                        editedAlert.MessageText = null;
                        messageTextBox.Text = editedAlert.MessageText;
                    }
                }
                else
                {
                    // quotesChanged is still false at this point, so the labels keep the
                    // not-available text until the first quote message arrives.
                    QuotedInstrument = alert.Instrument;
                }
            }
            catch
            {
                // Removing a freshly built delegate works because delegates with the same target
                // and method compare equal. This undoes the hook added by the chained constructor
                // before the exception is rethrown.
                MainForm.Instance.GuiTimerTick6Elapsed -= new ActionCallback(OnGuiTimerTick);
                QuotedInstrument = null;
                throw;
            }
        }

        /// <summary>
        /// Closing the previous screen runs its OnClosed, which sets closeOnDeactivate to false and
        /// current to null. That is why the flag is set to true only after the old screen is gone.
        /// If construction or Show throws, the flag is reset so that no half-open state remains.
        /// </summary>
        public static void OpenAlert(bool isEdit, bool allowMove, InstrumentAlert alert, Form owner)
        {
            if (current != null)
            {
                current.Close();
                current = null;
            }
            closeOnDeactivate = true;
            try
            {
                current = new AlertScreen(isEdit, alert, owner, allowMove);
                if (allowMove)
                {
                    // Overrides the Manual start position set in the constructor, so a movable
                    // screen is centred on the screen and not on its owner.
                    current.StartPosition = FormStartPosition.CenterScreen;
                }
                current.Show(owner);
            }
            catch
            {
                closeOnDeactivate = false;
                throw;
            }
        }

        /// <summary>
        /// Clearing the previous prices makes the next tick paint the new symbol's quotes neutral,
        /// not coloured against the old symbol. The message is kept when the same symbol is picked
        /// again, for example description "ABC" replaced by "ABC". It is cleared when the
        /// description differs or becomes null. Setting quotesChanged forces a redraw on the next
        /// timer tick even before a quote arrives.
        /// </summary>
        private void OnInstrumentChanged(object sender)
        {
            previousAsk = previousBid = previousLast = double.NaN;
            QuotedInstrument = symbolLookup.SelectedInstrument;
            var oldInstrumentDescription = editedAlert.InstrumentDescription;
            editedAlert.InstrumentDescription = QuotedInstrument?.InstrumentDescription;
            if (oldInstrumentDescription != editedAlert.InstrumentDescription)
            {
                ClearMessage();
            }
            SelectDefaultAlertType();
            // Runs after the default type is chosen so that decimals, step and starting value
            // match the new instrument and type.
            UpdateValueRange();
            quotesChanged = true;
        }

        private void OnAlertTypeChanged(object sender, EventArgs e)
        {
            // The value range is rebuilt because each alert type uses different limits, and
            // building it resets the number shown.
            editedAlert.Type = ComboHelper.GetSelectedValue<AlertType>(sender as AdvancedComboBox);
            UpdateValueRange();
            ClearMessage();
        }

        private void OnConditionChanged(object sender, EventArgs e)
        {
            editedAlert.Condition = ComboHelper.GetSelectedValue<AlertCondition>(sender as AdvancedComboBox);
            ClearMessage();
        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            // Invalid or partial input is ignored, so editedAlert keeps its last valid value. For
            // Position alerts on a lot-based connection the field shows lots and the alert stores
            // units. With a LotSize of 100, typing 3 stores 300; InitializeFields divides it back
            // to 3.
            if (valueNumeric.HasValidValue())
            {
                if (editedAlert.Type == AlertType.Position && AppContext2.AppContext.CurrentUser()?.GetConnection()?.UsesLots() == true && editedAlert.Instrument != null)
                {
                    editedAlert.Value = (double)(valueNumeric.GetValue() * (decimal)editedAlert.Instrument.LotSize);
                }
                else
                {
                    editedAlert.Value = (double)valueNumeric.GetValue();
                }
                ClearMessage();
            }
        }

        /// <summary>
        /// A new action needs a new layout: PlaceOrder inserts the order row, moves the rows below
        /// it and controls whether Apply is enabled.
        /// </summary>
        private void OnActionChanged(object sender, EventArgs e)
        {
            AlertAction action = ComboHelper.GetSelectedValue<AlertAction>(sender as AdvancedComboBox);
            editedAlert.Action = action;
            LayoutFields();
        }

        private void OnAfterExecuteActionChanged(object sender, EventArgs e)
        {
            editedAlert.AfterExecuteAction = ComboHelper.GetSelectedValue<AlertAfterExecuteAction>(sender as AdvancedComboBox);
        }

        /// <summary>
        /// Importance has no effect on the layout; it only recolours the Apply button.
        /// </summary>
        private void OnImportanceChanged(object sender, EventArgs e)
        {
            editedAlert.Importance = ComboHelper.GetSelectedValue<AlertImportance>(sender as AdvancedComboBox);
            ApplyImportanceStyle();
        }

        private void OnCancelClick(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// A PlaceOrder alert is saved only after the user accepts the warning dialog. The order is
        /// dropped for any other action, so no order stays attached to an alert that will not place
        /// it. In edit mode the original is removed and the edited clone saved, keeping the clone's
        /// state. A new alert is always saved as Active.
        /// </summary>
        private void OnApplyClick(object sender, EventArgs e)
        {
            if (editedAlert.Action == AlertAction.PlaceOrder && !OrderEntryWarningAccepted())
            {
                return;
            }
            editedAlert.MessageText = messageTextBox.Text;
            if (editedAlert.Action != AlertAction.PlaceOrder)
            {
                editedAlert.BasketOrder = null;
            }
            if (isEditMode)
            {
                Configuration.ConfigurationHolder.Instance().RemoveAlert(originalAlert);
                Configuration.ConfigurationHolder.Instance().SaveAlert(editedAlert);
            }
            else
            {
                editedAlert.State = AlertState.Active;
                Configuration.ConfigurationHolder.Instance().SaveAlert(editedAlert);
            }
            this.Close();
        }

        /// <summary>
        /// suppressDeactivate keeps OnDeactivate from closing this screen while the order entry
        /// window has focus. The finally block clears it even if order entry throws. The first
        /// click creates the order and later clicks edit the same one. LayoutFields then refreshes
        /// the order description and enables Apply once an order exists.
        /// </summary>
        private void OnOrderEntryClick(object sender, EventArgs e)
        {
            try
            {
                suppressDeactivate = true;
                if (editedAlert.BasketOrder == null)
                {
                    editedAlert.BasketOrder = AlertOrderEntry.Current.CreateOrder(orderEntryButton);
                }
                else
                {
                    AlertOrderEntry.Current.EditOrder(editedAlert.BasketOrder, orderEntryButton);
                }
                LayoutFields();
            }
            finally
            {
                suppressDeactivate = false;
            }
        }

        /// <summary>
        /// Every quote label gets a 12px regular caption font and a 16px bold value font;
        /// FitQuoteFonts may shrink the value font later. The up, down and neutral colours are kept
        /// in fields for UpdateQuoteLabel, and all labels start in the neutral colour.
        /// </summary>
        public void ApplyColorTheme()
        {
            topPanel.BackColor = ThemeManager.Current2().ThemePalette.TableRowBackColor;
            valueUpColor = ThemeManager.Current2().ThemePalette.TableValueUpForeColor;
            valueDownColor = ThemeManager.Current2().ThemePalette.TableValueDownForeColor;
            valueColor = ThemeManager.Current2().ThemePalette.TableForeColor;
            var bid = bidQuoteLabel;
            var ask = askQuoteLabel;
            var last = lastQuoteLabel;
            var change = changeQuoteLabel;
            var volume = volumeQuoteLabel;
            Font matchingFont;
            volume.SetCaptionFont(matchingFont = ThemeManager.Current2().ThemePalette.Font_12px_regular);
            change.SetCaptionFont(matchingFont);
            last.SetCaptionFont(matchingFont);
            ask.SetCaptionFont(matchingFont);
            bid.SetCaptionFont(matchingFont);
            bid = bidQuoteLabel;
            ask = askQuoteLabel;
            last = lastQuoteLabel;
            change = changeQuoteLabel;
            volume = volumeQuoteLabel;
            volume.SetValueFont(matchingFont = ThemeManager.Current2().ThemePalette.Font_16px_bold);
            change.SetValueFont(matchingFont);
            last.SetValueFont(matchingFont);
            ask.SetValueFont(matchingFont);
            bid.SetValueFont(matchingFont);
            var foreColor = valueColor;
            bidQuoteLabel.SetValueColor(foreColor);
            bidQuoteLabel.SetCaptionColor(foreColor);
            askQuoteLabel.SetValueColor(foreColor);
            askQuoteLabel.SetCaptionColor(foreColor);
            lastQuoteLabel.SetValueColor(foreColor);
            lastQuoteLabel.SetCaptionColor(foreColor);
            changeQuoteLabel.SetValueColor(foreColor);
            changeQuoteLabel.SetCaptionColor(foreColor);
            volumeQuoteLabel.SetValueColor(foreColor);
            volumeQuoteLabel.SetCaptionColor(foreColor);
        }

        /// <summary>
        /// Only the create mode sets an Apply tooltip here, but LayoutFields sets one in both modes
        /// anyway. Each quote label's tooltip repeats its caption, and its value starts as the
        /// localized not-available text.
        /// </summary>
        public void ApplyHeaderText(bool isEdit)
        {
            if (isEdit)
            {
                Text = Localizer.Translate("screen.Alerts.Header.Edit");
                applyButton.Text = Localizer.Translate("screen.PanelSettingsScreen.applyButton");
            }
            else
            {
                Text = Localizer.Translate("screen.Alerts.Header.Create");
                applyButton.Text = Localizer.Translate("screen.Alerts.Button.Create");
                applyButton.Tooltip = Localizer.Translate("screen.Alerts.AddAlert.Tooltip");
            }
            notAvailableText = Localizer.Translate("panel.watchlist.NA");
            string label;
            bidQuoteLabel.SetCaption(label = Localizer.Translate("panel.watchlist.Bid"));
            bidQuoteLabel.SetCaptionTooltip(label);
            bidQuoteLabel.SetValueText(notAvailableText);
            askQuoteLabel.SetCaption(label = Localizer.Translate("panel.watchlist.Ask"));
            askQuoteLabel.SetCaptionTooltip(label);
            askQuoteLabel.SetValueText(notAvailableText);
            lastQuoteLabel.SetCaption(label = Localizer.Translate("panel.watchlist.Last"));
            lastQuoteLabel.SetCaptionTooltip(label);
            lastQuoteLabel.SetValueText(notAvailableText);
            changeQuoteLabel.SetCaption(label = Localizer.Translate("panel.watchlist.ChangePr"));
            changeQuoteLabel.SetCaptionTooltip(label);
            changeQuoteLabel.SetValueText(notAvailableText);
            volumeQuoteLabel.SetCaption(label = Localizer.Translate("panel.watchlist.Volume"));
            volumeQuoteLabel.SetCaptionTooltip(label);
            volumeQuoteLabel.SetValueText(notAvailableText);
            ToolTipHelper.ToolTipService().SetToolTip(alertTypeComboBox, Localizer.Translate("screen.Alerts.Label.AlertType.Tooltip"), false, false);
            ToolTipHelper.ToolTipService().SetToolTip(conditionComboBox, Localizer.Translate("screen.Alerts.Label.Condition.Tooltip"), false, false);
            ToolTipHelper.ToolTipService().SetToolTip(afterExecuteComboBox, Localizer.Translate("screen.Alerts.Label.AfterExecute.Tooltip"), false, false);
            placeOrderInfo = Localizer.Translate("screen.Alerts.Action.PlaceOrder.Info");
        }

        /// <summary>
        /// Medium brushes are the fallback, so any importance other than High or Low is drawn as
        /// medium. The hover brush is passed in two argument positions. Refresh repaints the button
        /// at once.
        /// </summary>
        private void ApplyImportanceStyle()
        {
            var background = ThemeManager.Current2().ThemePalette.AlertScreen_ImportanceMedium_DefaultBrush;
            var highlight = ThemeManager.Current2().ThemePalette.AlertScreen_ImportanceMedium_HoverBrush;
            var disabled = ThemeManager.Current2().ThemePalette.AlertScreen_ImportanceMedium_DisabledBrush;
            switch (editedAlert.Importance)
            {
                case AlertImportance.High:
                    background = ThemeManager.Current2().ThemePalette.AlertScreen_ImportanceHigh_DefaultBrush;
                    highlight = ThemeManager.Current2().ThemePalette.AlertScreen_ImportanceHigh_HoverBrush;
                    disabled = ThemeManager.Current2().ThemePalette.AlertScreen_ImportanceHigh_DisabledBrush;
                    break;
                case AlertImportance.Low:
                    background = ThemeManager.Current2().ThemePalette.AlertScreen_ImportanceLow_DefaultBrush;
                    highlight = ThemeManager.Current2().ThemePalette.AlertScreen_ImportanceLow_HoverBrush;
                    disabled = ThemeManager.Current2().ThemePalette.AlertScreen_ImportanceLow_DisabledBrush;
                    break;
                default:
                    break;
            }
            applyButton.ApplyCustomBackgroundStyle(background, highlight, disabled, highlight, null);
            applyButton.Refresh();
        }

        /// <summary>
        /// Each combo is filled and set to the alert's value before its SelectedIndexChanged
        /// handler is attached, so setting the initial selections does not run the handlers, clear
        /// the message or rebuild the layout.
        /// </summary>
        private void InitializeFields()
        {
            symbolLabel.Text = Localizer.Translate("screen.Alerts.Label.Symbol");
            symbolLookup.SymbolSelected += new SymbolEventHandler(OnInstrumentChanged);
            symbolLookup.Reset(editedAlert.Instrument, false);
            actionLabel.Text = Localizer.Translate("screen.Alerts.Label.Action");
            ComboHelper.FillWithEnum<AlertAction>(actionComboBox, InstrumentAlert.GetAlertActionStr);
            ComboHelper.SelectValue(actionComboBox, editedAlert.Action);
            actionComboBox.SelectedIndexChanged += OnActionChanged;
            orderEntryLabel.Text = Localizer.Translate("screen.Alerts.OrderParams");
            orderEntryButton.Text = Localizer.Translate("screen.Alerts.OrderEntryButton");
            orderEntryButton.Tooltip = Localizer.Translate("screen.Alerts.OrderEntryButton.Tooltip");
            orderEntryButton.Click += OnOrderEntryClick;
            alertTypeLabel.Text = Localizer.Translate("screen.Alerts.Label.AlertType");
            ComboHelper.FillWithEnum<AlertType>(alertTypeComboBox, InstrumentAlert.GetTypeStr);
            ComboHelper.SelectValue(alertTypeComboBox, editedAlert.Type);
            alertTypeComboBox.SelectedIndexChanged += OnAlertTypeChanged;
            conditionLabel.Text = Localizer.Translate("screen.Alerts.Label.Condition");
            ComboHelper.FillWithEnum<AlertCondition>(conditionComboBox, InstrumentAlert.GetConditionStr);
            ComboHelper.SelectValue(conditionComboBox, editedAlert.Condition);
            conditionComboBox.SelectedIndexChanged += OnConditionChanged;
            valueLabel.Text = Localizer.Translate("screen.Alerts.Label.Value");
            // UpdateValueRange overwrites the field with a default for the type, so the saved
            // value is applied after it. A NaN value means the alert has none yet, and the alert
            // then takes that default. The lot conversion mirrors OnValueChanged: 300 units with
            // LotSize 100 shows as 3.
            UpdateValueRange();
            if (!double.IsNaN(editedAlert.Value))
            {
                if (editedAlert.Type == AlertType.Position && AppContext2.AppContext.CurrentUser()?.GetConnection()?.UsesLots() == true && editedAlert.Instrument != null)
                {
                    valueNumeric.SetValue((decimal) (editedAlert.Value / editedAlert.Instrument.LotSize));
                }
                else
                {
                    valueNumeric.SetValue((decimal) editedAlert.Value);
                }
            }
            else
            {
                editedAlert.Value =  (double) valueNumeric.GetValue();
            }
            // Combine adds OnValueChanged to any handler the control already has instead of
            // replacing it.
            valueNumeric.SetValueChanged((EventHandler) Delegate.Combine(valueNumeric.GetValueChanged(), new EventHandler(OnValueChanged)));
            importanceLabel.Text = Localizer.Translate("screen.Alerts.Label.Importance");
            ComboHelper.FillWithEnum<AlertImportance>(importanceComboBox, InstrumentAlert.GetImportanceStr);
            ComboHelper.SelectValue(importanceComboBox, editedAlert.Importance);
            importanceComboBox.SelectedIndexChanged += OnImportanceChanged;
            afterExecuteLabel.Text = Localizer.Translate("screen.Alerts.Label.AfterExecute");
            ComboHelper.FillWithEnum<AlertAfterExecuteAction>(afterExecuteComboBox, InstrumentAlert.GetAfterExecutionStr);
            ComboHelper.SelectValue(afterExecuteComboBox, editedAlert.AfterExecuteAction);
            afterExecuteComboBox.SelectedIndexChanged += OnAfterExecuteActionChanged;
            messageLabel.Text = Localizer.Translate("screen.Alerts.Message");
            messageTextBox.Text = editedAlert.MessageText;
        }

        /// <summary>
        /// Builds two columns: labels at x=13 and inputs at x=176. Each label sits 18 px below the
        /// previous label and each input 11 px below the previous input, so moving or hiding a row
        /// shifts every row under it. In PlaceOrder mode Apply is enabled only once an order
        /// exists, and the tooltip explains why when it is disabled.
        /// </summary>
        private void LayoutFields()
        {
            symbolLabel.Location = new Point(13, 7);
            symbolLookup.Location = new Point(176, 4);
            // Setting minimum, maximum and size to the same value fixes the lookup at 200x25.
            var size = symbolLookup.MinimumSize = symbolLookup.MaximumSize = ControlSize;
            symbolLookup.Size = size;
            actionLabel.Location = new Point(13, symbolLabel.Bottom + 18);
            actionComboBox.Size = ControlSize;
            actionComboBox.Location = new Point(176, symbolLookup.Bottom + 11);
            if (editedAlert.Action == AlertAction.PlaceOrder)
            {
                orderEntryLabel.Visible = orderEntryButton.Visible = orderEntryInfoControl.Visible = true;
                orderEntryLabel.Location = new Point(13, actionLabel.Bottom + 18);
                // The button is 175x26 at x=201, so its right edge is at 376. That is the same
                // edge as the other inputs (176 + 200), and the 25 px to its left hold the order
                // info control.
                orderEntryButton.Size = new Size(ControlSize.Width - 25, ControlSize.Height + 1);
                orderEntryButton.Location = new Point(201, actionComboBox.Bottom + 11);
                orderEntryInfoControl.Location = new Point(176, orderEntryButton.Location.Y + 4);
                actionComboBox.InfoMessage = placeOrderInfo;
                if (editedAlert.BasketOrder != null)
                {
                    orderEntryInfoControl.InfoText = BasketOrderInfo.Describe(editedAlert.BasketOrder);
                    applyButton.Enabled = true;
                    orderEntryInfoControl.Enabled = true;
                    applyButton.Tooltip = Localizer.Translate("screen.Alerts.AddAlert.Tooltip");
                }
                else
                {
                    orderEntryInfoControl.Enabled = false;
                    orderEntryInfoControl.InfoText = string.Empty;
                    applyButton.Enabled = false;
                    applyButton.Tooltip = Localizer.Translate("screen.Alerts.AddAlert.PlaceOrderError.Tooltip");
                }
            }
            else
            {
                orderEntryInfoControl.Enabled = false;
                actionComboBox.InfoMessage = null;
                orderEntryLabel.Visible = orderEntryButton.Visible = orderEntryInfoControl.Visible = false;
                orderEntryInfoControl.InfoText = string.Empty;
                applyButton.Enabled = true;
                applyButton.Tooltip = Localizer.Translate("screen.Alerts.AddAlert.Tooltip");
            }
            // Rows from alert type down are placed below the order row when it is visible, and
            // below the action row when it is not.
            alertTypeLabel.Location = new Point(13, (editedAlert.Action == AlertAction.PlaceOrder ? orderEntryLabel.Bottom : actionLabel.Bottom) + 18);
            alertTypeComboBox.Size = ControlSize;
            alertTypeComboBox.Location = new Point(176, (editedAlert.Action == AlertAction.PlaceOrder ? orderEntryButton.Bottom : actionComboBox.Bottom) + 11);
            conditionLabel.Location = new Point(13, alertTypeLabel.Bottom + 18);
            conditionComboBox.Size = ControlSize;
            conditionComboBox.Location = new Point(176, alertTypeComboBox.Bottom + 11);
            valueLabel.Location = new Point(13, conditionLabel.Bottom + 18);
            valueNumeric.Size = ControlSize;
            valueNumeric.Location = new Point(176, conditionComboBox.Bottom + 11);
            importanceLabel.Location = new Point(13, valueLabel.Bottom + 18);
            importanceComboBox.Size = ControlSize;
            importanceComboBox.Location = new Point(176, valueNumeric.Bottom + 11);
            afterExecuteLabel.Location = new Point(13, importanceLabel.Bottom + 18);
            afterExecuteComboBox.Size = ControlSize;
            afterExecuteComboBox.Location = new Point(176, importanceComboBox.Bottom + 11);
            messageLabel.Location = new Point(13, afterExecuteLabel.Bottom + 18);
            // The message box spans both columns at a fixed 363x69.
            messageTextBox.Size = new Size(363, 69);
            messageTextBox.Location = new Point(13, messageLabel.Bottom + 11);
        }

        /// <summary>
        /// Picks the type from the instrument's DefaultChartHistoryType: 1 selects FOREX, 1000
        /// selects Index, and any other value selects Price. With no instrument the current
        /// selection stays.
        /// </summary>
        private void SelectDefaultAlertType()
        {
            if (editedAlert?.Instrument != null)
            {
                if (editedAlert.Instrument.DefaultChartHistoryType == 1)
                {
                    ComboHelper.SelectValue(alertTypeComboBox, AlertType.FOREX);
                }
                else if(editedAlert.Instrument.DefaultChartHistoryType == 1000)
                {
                    ComboHelper.SelectValue(alertTypeComboBox, AlertType.Index);
                }
                else
                {
                    ComboHelper.SelectValue(alertTypeComboBox, AlertType.Price);
                }
            }
        }

        /// <summary>
        /// Price, Index and FOREX use the instrument's precision, minimum and point size as the
        /// step. They start at GetValueByType, or at the minimum when that returns NaN. Change is
        /// unbounded with two decimals and a 0.01 step. Position starts at the lowest value of its
        /// position intervals. Any other type leaves the field unchanged.
        /// </summary>
        private void UpdateValueRange()
        {
            double value;
            decimal increment;
            switch (editedAlert.Type)
            {
                case AlertType.Price:
                case AlertType.Index:
                case AlertType.FOREX:
                    {
                        valueNumeric.SetDecimalPlaces(editedAlert.Instrument.getPrecision());
                        valueNumeric.SetMinimum(editedAlert.Instrument.MinimumPointSize);
                        valueNumeric.SetIncrement(increment = (decimal)editedAlert.Instrument.PointSize);
                        valueNumeric.SetLinearIncrement(increment);
                        ComboHelper.ApplyPriceIntervals(valueNumeric.Editor, editedAlert.Instrument);
                        value = InstrumentAlert.GetValueByType(editedAlert.Instrument, editedAlert.Type);
                        valueNumeric.SetValue(double.IsNaN(value) ? valueNumeric.GetMinimum() : (decimal)value);
                        break;
                    }
                case AlertType.Change:
                    {
                        valueNumeric.SetMinimum(decimal.MinValue);
                        valueNumeric.SetMaximum(decimal.MaxValue);
                        valueNumeric.SetDecimalPlaces(2);
                        increment = 0.01M;
                        valueNumeric.SetIncrement(increment);
                        valueNumeric.SetLinearIncrement(increment);
                        // The null-conditional gives a nullable double, and GetValueOrDefault
                        // turns a missing instrument or missing change into 0.01 before the cast.
                        valueNumeric.SetValue((decimal)(editedAlert.Instrument?.Level1.getChangePercent(AppContext2.AppContext.CurrentUser().GetConnection().ServerTimeZone, false)).GetValueOrDefault(0.01));
                        valueNumeric.Editor.Intervals.Clear();
                        break;
                    }
                case AlertType.Position:
                    {
                        ComboHelper.ApplyPositionIntervals(valueNumeric.Editor, editedAlert.Instrument, AppContext2.AppContext.CurrentUser().GetConnection(), AppContext2.AppContext.CurrentUser().GetConnection().ServerTimeZone);

                        decimal minimum = valueNumeric.GetIntervalMinimum();

                        valueNumeric.SetMinimum(minimum);
                        valueNumeric.SetValue(minimum);
                        valueNumeric.SetMaximum(decimal.MaxValue);
                        valueNumeric.Editor.Intervals.Clear();
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Deactivation is suppressed while the message box is shown so the screen does not close
        /// under it. Only OK counts as accepted.
        /// </summary>
        private bool OrderEntryWarningAccepted()
        {
            suppressDeactivate = true;
            string warning = Localizer.Translate("panel.orders.Warning");
            DialogResult result = AdvancedMessageBox.ShowMarshaled(Localizer.Translate("screen.Alerts.Action.PlaceOrder.Warning"), warning, MessageBoxButtons.OKCancel, AdvancedMessageBoxIcon.Exclamation);
            suppressDeactivate = false;
            return result == DialogResult.OK;
        }

        /// <summary>
        /// The screen stays open while its own symbol lookup drop-down is active or
        /// suppressDeactivate is set. Otherwise it closes on losing focus only when
        /// closeOnDeactivate is set, which OpenAlert does.
        /// </summary>
        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            if (AdvancedSymbolLookupDropDownForm.Instance.CurrentLookup == symbolLookup || suppressDeactivate)
            {
                return;
            }
            if (closeOnDeactivate)
            {
                Close();
            }
        }

        /// <summary>
        /// The owner is read before base.OnClosed and is activated afterwards, so focus returns to
        /// it. Clearing the static current and closeOnDeactivate here lets OpenAlert start cleanly
        /// next time.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            ToolTipHelper.ToolTipService().RemoveToolTip(alertTypeComboBox);
            ToolTipHelper.ToolTipService().RemoveToolTip(conditionComboBox);
            ToolTipHelper.ToolTipService().RemoveToolTip(afterExecuteComboBox);
            var owner = Owner;
            MainForm.Instance.GuiTimerTick6Elapsed -= new ActionCallback(OnGuiTimerTick);
            QuotedInstrument = null;
            closeOnDeactivate = false;
            current = null;
            base.OnClosed(e);
            if (owner == null)
                return;
            owner.Activate();
        }

        /// <summary>
        /// Only raises the flag; the labels are rebuilt on the next GUI timer tick, so many quotes
        /// between ticks cost one redraw.
        /// </summary>
        public void newQuote(QuoteMessage message)
        {
            quotesChanged = true;
        }

        /// <summary>
        /// Ask, bid and last are coloured against the previous tick's values. Change is compared
        /// with 0, so +1.5% shows the up colour and -0.3% the down colour. Volume gets NaN on both
        /// sides and stays neutral. The order entry quotes refresh on every tick, whether or not a
        /// quote arrived.
        /// </summary>
        private void OnGuiTimerTick()
        {
            if (quotesChanged && QuotedInstrument != null)
            {
                quotesChanged = false;
                double newAskPrice;
                string newAskStr = QuotedInstrument.Level1.strAsk(AppContext2.AppContext.CurrentUser().GetConnection().ServerTimeZone, out newAskPrice);
                double newBidPrice;
                string newBidStr = QuotedInstrument.Level1.strBid(AppContext2.AppContext.CurrentUser().GetConnection().ServerTimeZone, out newBidPrice);
                double newLastPrice = QuotedInstrument.Level1.getLastPrice(AppContext2.AppContext.CurrentUser().GetConnection().ServerTimeZone);
                string newLastStr = QuotedInstrument.Level1.strLastPrice(AppContext2.AppContext.CurrentUser().GetConnection().ServerTimeZone);
                double? newChangePrice = QuotedInstrument.Level1.getChangePercent(AppContext2.AppContext.CurrentUser().GetConnection().ServerTimeZone, false);
                string newChangeStr = QuotedInstrument.Level1.strChangePercent(AppContext2.AppContext.CurrentUser().GetConnection().ServerTimeZone, "F2");
                string newVolumeStr = QuotedInstrument.Level1.strVolume(false);
                UpdateQuoteLabel(previousAsk, newAskPrice, newAskStr, askQuoteLabel);
                UpdateQuoteLabel(previousBid, newBidPrice, newBidStr, bidQuoteLabel);
                UpdateQuoteLabel(previousLast, newLastPrice, newLastStr, lastQuoteLabel);
                UpdateQuoteLabel(0.0, newChangePrice.GetValueOrDefault(double.NaN), newChangeStr, changeQuoteLabel);
                UpdateQuoteLabel(double.NaN, double.NaN, newVolumeStr, volumeQuoteLabel);
                FitQuoteFonts();
                previousAsk = newAskPrice;
                previousBid = newBidPrice;
                previousLast = newLastPrice;
            }
            AlertOrderEntry.Current.RefreshQuotes();
        }

        /// <summary>
        /// Returns early while every label's current font still fits, so a shrunk font never grows
        /// back by itself. Otherwise it tries 16, 15, 12, 9 and 7 px bold in turn and takes the
        /// first size at which all five values fit, falling back to 7 px. One font is applied to
        /// every label so they stay uniform.
        /// </summary>
        private void FitQuoteFonts()
        {
            var SymbolFields = new List<QuoteLabel>()
            {
                askQuoteLabel, bidQuoteLabel, lastQuoteLabel, changeQuoteLabel, volumeQuoteLabel
            };
            var matchingFonts = new List<Font>() {
                ThemeManager.Current2().ThemePalette.Font_16px_bold,
                ThemeManager.Current2().ThemePalette.Font_15px_bold,
                ThemeManager.Current2().ThemePalette.Font_12px_bold,
                ThemeManager.Current2().ThemePalette.Font_9px_bold,
                ThemeManager.Current2().ThemePalette.Font_7px_bold
            };
            bool noChange = true;
            foreach (var control in SymbolFields)
            {
                if (!this.TextFits(control, control.GetValueFont()))
                {
                    noChange = false;
                    break;
                }
            }
            if (noChange)
            {
                return;
            }
            Font matchingFont = null;
            foreach (var font in matchingFonts)
            {
                bool isMatching = true;
                foreach (var control in SymbolFields)
                {
                    if (!this.TextFits(control, font))
                    {
                        isMatching = false;
                        break;
                    }
                }
                if (isMatching)
                {
                    matchingFont = font;
                    break;
                }
            }
            if (matchingFont == null)
            {
                matchingFont = ThemeManager.Current2().ThemePalette.Font_7px_bold;
            }
            foreach (QuoteLabel control in SymbolFields)
            {
                control.SetValueFont(matchingFont);
            }
        }

        /// <summary>
        /// The width test is strict, so text exactly as wide as the label does not fit.
        /// </summary>
        private bool TextFits(QuoteLabel control, System.Drawing.Font font)
        {
            var textSize = System.Windows.Forms.TextRenderer.MeasureText(control.GetValueText(), font);
            return (textSize.Width < control.Width);
        }

        /// <summary>
        /// When both numbers are real, a value equal to the old one also counts as up; if either is
        /// NaN the label is neutral. A null or empty string shows the not-available text.
        /// </summary>
        private void UpdateQuoteLabel(double oldValue, double newValue, string newValueStr, QuoteLabel control)
        {
            if (!double.IsNaN(newValue) && !double.IsNaN(oldValue))
            {
                bool positive = newValue >= oldValue;
                Color foreColor;
                control.SetCaptionColor(foreColor = positive ? valueUpColor : valueDownColor);
                control.SetValueColor(foreColor);
            }
            else
            {
                Color foreColor;
                control.SetCaptionColor(foreColor = valueColor);
                control.SetValueColor(foreColor);
            }
            control.SetValueText(!string.IsNullOrEmpty(newValueStr) ? newValueStr : notAvailableText);
        }

        /// <summary>
        /// Empties both the alert's message and the text box, so the two stay equal; it runs after
        /// symbol, type, condition and value edits.
        /// </summary>
        private void ClearMessage()
        {
            editedAlert.MessageText = null;
            messageTextBox.Text = editedAlert.MessageText;
        }

        /// <summary>
        /// components is disposed only when disposing is true and the container exists; the base
        /// form then releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls with layout suspended. The quote labels are each a fifth of the 374
        /// px top panel (74 px by integer division) and are docked left. Because the last control
        /// added is docked first, they run bid, ask, last, change, volume from left to right.
        /// Positions set here for the content controls are replaced by LayoutFields.
        /// </summary>
        private void InitializeComponent()
        {
            this.topPanel = new Panel();
            this.buttonsPanel = new Panel();
            this.cancelButton = new AdvancedButton();
            this.applyButton = new AdvancedButton();
            this.orderEntryButton = new AdvancedButton();
            this.orderEntryInfoControl = new OrderButtonInfoControl();
            this.contentPanel = new Panel();
            this.symbolLabel = new AdvancedLabel();
            this.alertTypeLabel = new AdvancedLabel();
            this.orderEntryLabel = new AdvancedLabel();
            this.conditionLabel = new AdvancedLabel();
            this.valueLabel = new AdvancedLabel();
            this.importanceLabel = new AdvancedLabel();
            this.afterExecuteLabel = new AdvancedLabel();
            this.actionLabel = new AdvancedLabel();
            this.alertTypeComboBox = new AdvancedComboBox();
            this.conditionComboBox = new AdvancedComboBox();
            this.valueNumeric = new NumericInput();
            this.importanceComboBox = new AdvancedComboBox();
            this.afterExecuteComboBox = new AdvancedComboBox();
            this.actionComboBox = new InfoCombobox();
            this.symbolLookup = new AdvancedSymbolLookup((DataCache2)null);
            this.messageLabel = new AdvancedLabel();
            this.messageTextBox = new AdvancedTextBox();
            this.bidQuoteLabel = new QuoteLabel();
            this.askQuoteLabel = new QuoteLabel();
            this.lastQuoteLabel = new QuoteLabel();
            this.changeQuoteLabel = new QuoteLabel();
            this.volumeQuoteLabel = new QuoteLabel();
            this.bidQuoteLabel.SuspendLayout();
            this.askQuoteLabel.SuspendLayout();
            this.lastQuoteLabel.SuspendLayout();
            this.changeQuoteLabel.SuspendLayout();
            this.volumeQuoteLabel.SuspendLayout();
            this.buttonsPanel.SuspendLayout();
            this.orderEntryButton.BeginInit();
            this.orderEntryInfoControl.SuspendLayout();
            this.cancelButton.BeginInit();
            this.applyButton.BeginInit();
            this.contentPanel.SuspendLayout();
            this.valueNumeric.BeginInit();
            base.SuspendLayout();
            this.topPanel.Controls.Add(this.volumeQuoteLabel);
            this.topPanel.Controls.Add(this.changeQuoteLabel);
            this.topPanel.Controls.Add(this.lastQuoteLabel);
            this.topPanel.Controls.Add(this.askQuoteLabel);
            this.topPanel.Controls.Add(this.bidQuoteLabel);
            this.topPanel.Dock = DockStyle.Top;
            this.topPanel.Location = new Point(0, 0);
            this.topPanel.Name = "topPanel";
            this.topPanel.Size = new Size(374, 50);
            this.topPanel.Padding = new Padding(7, 0, 7, 0);
            this.topPanel.TabIndex = 0;
            this.bidQuoteLabel.Name = "bidLabelControl";
            this.bidQuoteLabel.SetCompact(true);
            this.bidQuoteLabel.Dock = DockStyle.Left;
            this.bidQuoteLabel.Width = this.topPanel.Width / 5;
            this.askQuoteLabel.Name = "askLabelControl";
            this.askQuoteLabel.SetCompact(true);
            this.askQuoteLabel.Dock = DockStyle.Left;
            this.askQuoteLabel.Width = this.topPanel.Width / 5;
            this.lastQuoteLabel.Name = "lastLabelControl";
            this.lastQuoteLabel.SetCompact(true);
            this.lastQuoteLabel.Dock = DockStyle.Left;
            this.lastQuoteLabel.Width = this.topPanel.Width / 5;
            this.changeQuoteLabel.Name = "changeLabelControl";
            this.changeQuoteLabel.SetCompact(true);
            this.changeQuoteLabel.Dock = DockStyle.Left;
            this.changeQuoteLabel.Width = this.topPanel.Width / 5;
            this.volumeQuoteLabel.Name = "volumeLabelControl";
            this.volumeQuoteLabel.SetCompact(true);
            this.volumeQuoteLabel.Dock = DockStyle.Left;
            this.volumeQuoteLabel.Width = this.topPanel.Width / 5;
            this.buttonsPanel.Controls.Add(this.cancelButton);
            this.buttonsPanel.Controls.Add(this.applyButton);
            this.buttonsPanel.Dock = DockStyle.Bottom;
            this.buttonsPanel.Location = new Point(0, 252);
            this.buttonsPanel.Name = "buttonsPanel";
            this.buttonsPanel.Size = new Size(374, 38);
            this.buttonsPanel.TabIndex = 1;
            this.cancelButton.AdvancedButtonStyle = AdvancedButtonStyle.DarkRed;
            this.cancelButton.Checked = false;
            this.cancelButton.DialogResult = DialogResult.None;
            this.cancelButton.Group = null;
            this.cancelButton.Image = null;
            this.cancelButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.cancelButton.ImageCheked = null;
            this.cancelButton.LinkArea = new LinkArea(0, 0);
            this.cancelButton.Location = new Point(199, 5);
            this.cancelButton.MinimumDropDownSize = new Size(0, 0);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.NotAllowedReasonMainButtons = null;
            this.cancelButton.Size = new Size(177, 25);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.TextAlign = ContentAlignment.MiddleCenter;
            this.cancelButton.ToolStripItemGroupIndex = -1;
            this.cancelButton.ToolStripItemText = "Cancel";
            this.cancelButton.Tooltip = null;
            this.cancelButton.TooltipDirection = TooltipDirection2.Up;
            this.cancelButton.Click += OnCancelClick;
            this.applyButton.AdvancedButtonStyle = AdvancedButtonStyle.DarkRed;
            this.applyButton.Checked = false;
            this.applyButton.DialogResult = DialogResult.None;
            this.applyButton.Group = null;
            this.applyButton.Image = null;
            this.applyButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.applyButton.ImageCheked = null;
            this.applyButton.LinkArea = new LinkArea(0, 0);
            this.applyButton.Location = new Point(13, 5);
            this.applyButton.MinimumDropDownSize = new Size(0, 0);
            this.applyButton.Name = "applyButton";
            this.applyButton.NotAllowedReasonMainButtons = null;
            this.applyButton.Size = new Size(177, 25);
            this.applyButton.TabIndex = 0;
            this.applyButton.Text = "Apply";
            this.applyButton.TextAlign = ContentAlignment.MiddleCenter;
            this.applyButton.ToolStripItemGroupIndex = -1;
            this.applyButton.ToolStripItemText = "Apply";
            this.applyButton.Tooltip = null;
            this.applyButton.TooltipDirection = TooltipDirection2.Up;
            this.applyButton.Click += OnApplyClick;
            this.orderEntryButton.AdvancedButtonStyle = AdvancedButtonStyle.DarkRed;
            this.orderEntryButton.AutoSize = false;
            this.orderEntryButton.Checked = false;
            this.orderEntryButton.DialogResult = DialogResult.None;
            this.orderEntryButton.Group = null;
            this.orderEntryButton.Image = null;
            this.orderEntryButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.orderEntryButton.ImageCheked = null;
            this.orderEntryButton.LinkArea = new LinkArea(0, 0);
            this.orderEntryButton.Location = new Point(287, 3);
            this.orderEntryButton.MinimumDropDownSize = new Size(0, 0);
            this.orderEntryButton.Name = "oeButton";
            this.orderEntryButton.NotAllowedReasonMainButtons = null;
            this.orderEntryButton.Size = new Size(75, 23);
            this.orderEntryButton.TabIndex = 0;
            this.orderEntryButton.Text = "Order entry";
            this.orderEntryButton.TextAlign = ContentAlignment.MiddleCenter;
            this.orderEntryButton.ToolStripItemGroupIndex = -1;
            this.orderEntryButton.ToolStripItemText = "Order entry";
            this.orderEntryButton.Tooltip = null;
            this.orderEntryButton.TooltipDirection = TooltipDirection2.Up;
            this.orderEntryButton.Visible = false;
            this.orderEntryInfoControl.Name = "oeButtonInfoControl";
            this.orderEntryInfoControl.Location = new Point(262, 3);
            this.orderEntryInfoControl.Visible = false;
            this.contentPanel.Controls.Add(this.symbolLookup);
            this.contentPanel.Controls.Add(this.actionComboBox);
            this.contentPanel.Controls.Add(this.afterExecuteComboBox);
            this.contentPanel.Controls.Add(this.importanceComboBox);
            this.contentPanel.Controls.Add(this.valueNumeric);
            this.contentPanel.Controls.Add(this.conditionComboBox);
            this.contentPanel.Controls.Add(this.alertTypeComboBox);
            this.contentPanel.Controls.Add(this.orderEntryButton);
            this.contentPanel.Controls.Add(this.orderEntryInfoControl);
            this.contentPanel.Controls.Add(this.actionLabel);
            this.contentPanel.Controls.Add(this.messageLabel);
            this.contentPanel.Controls.Add(this.afterExecuteLabel);
            this.contentPanel.Controls.Add(this.importanceLabel);
            this.contentPanel.Controls.Add(this.valueLabel);
            this.contentPanel.Controls.Add(this.conditionLabel);
            this.contentPanel.Controls.Add(this.alertTypeLabel);
            this.contentPanel.Controls.Add(this.orderEntryLabel);
            this.contentPanel.Controls.Add(this.symbolLabel);
            this.contentPanel.Controls.Add(this.messageTextBox);
            this.contentPanel.Dock = DockStyle.Fill;
            this.contentPanel.Location = new Point(0, 50);
            this.contentPanel.Name = "contentPanel";
            this.contentPanel.Size = new Size(374, 202);
            this.contentPanel.TabIndex = 2;
            this.symbolLabel.AutoSize = true;
            this.symbolLabel.CustomBackColor = Color.Empty;
            this.symbolLabel.CustomForeColor = Color.Empty;
            this.symbolLabel.CustomShadowColor = Color.Empty;
            this.symbolLabel.Location = new Point(3, 3);
            this.symbolLabel.Name = "symbolLabel";
            this.symbolLabel.PreferSystemRenderingHint = false;
            this.symbolLabel.ShowToolTip = false;
            this.symbolLabel.Size = new Size(54, 18);
            this.symbolLabel.TabIndex = 0;
            this.symbolLabel.Text = "Symbol";
            this.symbolLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.symbolLabel.TextAlignment = StringAlignment.Near;
            this.symbolLabel.TextLineAlignment = StringAlignment.Center;
            this.alertTypeLabel.AutoSize = true;
            this.alertTypeLabel.CustomBackColor = Color.Empty;
            this.alertTypeLabel.CustomForeColor = Color.Empty;
            this.alertTypeLabel.CustomShadowColor = Color.Empty;
            this.alertTypeLabel.Location = new Point(3, 21);
            this.alertTypeLabel.Name = "alertTypeLabel";
            this.alertTypeLabel.PreferSystemRenderingHint = false;
            this.alertTypeLabel.ShowToolTip = false;
            this.alertTypeLabel.Size = new Size(72, 18);
            this.alertTypeLabel.TabIndex = 2;
            this.alertTypeLabel.Text = "Alert type";
            this.alertTypeLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.alertTypeLabel.TextAlignment = StringAlignment.Near;
            this.alertTypeLabel.TextLineAlignment = StringAlignment.Center;
            this.orderEntryLabel.AutoSize = true;
            this.orderEntryLabel.CustomBackColor = Color.Empty;
            this.orderEntryLabel.CustomForeColor = Color.Empty;
            this.orderEntryLabel.CustomShadowColor = Color.Empty;
            this.orderEntryLabel.Location = new Point(3, 21);
            this.orderEntryLabel.Name = "oeButtonLabel";
            this.orderEntryLabel.PreferSystemRenderingHint = false;
            this.orderEntryLabel.ShowToolTip = false;
            this.orderEntryLabel.Size = new Size(72, 18);
            this.orderEntryLabel.TabIndex = 2;
            this.orderEntryLabel.Text = "Order parameters";
            this.orderEntryLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.orderEntryLabel.TextAlignment = StringAlignment.Near;
            this.orderEntryLabel.TextLineAlignment = StringAlignment.Center;
            this.orderEntryLabel.Visible = false;
            this.conditionLabel.AutoSize = true;
            this.conditionLabel.CustomBackColor = Color.Empty;
            this.conditionLabel.CustomForeColor = Color.Empty;
            this.conditionLabel.CustomShadowColor = Color.Empty;
            this.conditionLabel.Location = new Point(3, 39);
            this.conditionLabel.Name = "conditionLabel";
            this.conditionLabel.PreferSystemRenderingHint = false;
            this.conditionLabel.ShowToolTip = false;
            this.conditionLabel.Size = new Size(68, 18);
            this.conditionLabel.TabIndex = 4;
            this.conditionLabel.Text = "Condition";
            this.conditionLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.conditionLabel.TextAlignment = StringAlignment.Near;
            this.conditionLabel.TextLineAlignment = StringAlignment.Center;
            this.valueLabel.AutoSize = true;
            this.valueLabel.CustomBackColor = Color.Empty;
            this.valueLabel.CustomForeColor = Color.Empty;
            this.valueLabel.CustomShadowColor = Color.Empty;
            this.valueLabel.Location = new Point(3, 57);
            this.valueLabel.Name = "valueLabel";
            this.valueLabel.PreferSystemRenderingHint = false;
            this.valueLabel.ShowToolTip = false;
            this.valueLabel.Size = new Size(44, 18);
            this.valueLabel.TabIndex = 6;
            this.valueLabel.Text = "Value";
            this.valueLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.valueLabel.TextAlignment = StringAlignment.Near;
            this.valueLabel.TextLineAlignment = StringAlignment.Center;
            this.importanceLabel.AutoSize = true;
            this.importanceLabel.CustomBackColor = Color.Empty;
            this.importanceLabel.CustomForeColor = Color.Empty;
            this.importanceLabel.CustomShadowColor = Color.Empty;
            this.importanceLabel.Location = new Point(3, 75);
            this.importanceLabel.Name = "importanceLabel";
            this.importanceLabel.PreferSystemRenderingHint = false;
            this.importanceLabel.ShowToolTip = false;
            this.importanceLabel.Size = new Size(76, 18);
            this.importanceLabel.TabIndex = 8;
            this.importanceLabel.Text = "Importance";
            this.importanceLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.importanceLabel.TextAlignment = StringAlignment.Near;
            this.importanceLabel.TextLineAlignment = StringAlignment.Center;
            this.afterExecuteLabel.AutoSize = true;
            this.afterExecuteLabel.CustomBackColor = Color.Empty;
            this.afterExecuteLabel.CustomForeColor = Color.Empty;
            this.afterExecuteLabel.CustomShadowColor = Color.Empty;
            this.afterExecuteLabel.Location = new Point(3, 93);
            this.afterExecuteLabel.Name = "afterExecuteLabel";
            this.afterExecuteLabel.PreferSystemRenderingHint = false;
            this.afterExecuteLabel.ShowToolTip = false;
            this.afterExecuteLabel.Size = new Size(92, 18);
            this.afterExecuteLabel.TabIndex = 10;
            this.afterExecuteLabel.Text = "After execute";
            this.afterExecuteLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.afterExecuteLabel.TextAlignment = StringAlignment.Near;
            this.afterExecuteLabel.TextLineAlignment = StringAlignment.Center;
            this.actionLabel.AutoSize = true;
            this.actionLabel.CustomBackColor = Color.Empty;
            this.actionLabel.CustomForeColor = Color.Empty;
            this.actionLabel.CustomShadowColor = Color.Empty;
            this.actionLabel.Location = new Point(3, 111);
            this.actionLabel.Name = "actionLabel";
            this.actionLabel.PreferSystemRenderingHint = false;
            this.actionLabel.ShowToolTip = false;
            this.actionLabel.Size = new Size(50, 18);
            this.actionLabel.TabIndex = 12;
            this.actionLabel.Text = "Action";
            this.actionLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.actionLabel.TextAlignment = StringAlignment.Near;
            this.actionLabel.TextLineAlignment = StringAlignment.Center;
            this.messageLabel.AutoSize = true;
            this.messageLabel.CustomBackColor = Color.Empty;
            this.messageLabel.CustomForeColor = Color.Empty;
            this.messageLabel.CustomShadowColor = Color.Empty;
            this.messageLabel.Location = new Point(3, 130);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.PreferSystemRenderingHint = false;
            this.messageLabel.ShowToolTip = false;
            this.messageLabel.Size = new Size(50, 18);
            this.messageLabel.TabIndex = 13;
            this.messageLabel.Text = "Message";
            this.messageLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.messageLabel.TextAlignment = StringAlignment.Near;
            this.messageLabel.TextLineAlignment = StringAlignment.Center;
            this.symbolLookup.Name = "advancedSymbolLookup";
            this.symbolLookup.TabIndex = 1;
            this.alertTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.alertTypeComboBox.DroppedDown = false;
            this.alertTypeComboBox.Location = new Point(287, 3);
            this.alertTypeComboBox.MaxDisplayedItems = 10;
            this.alertTypeComboBox.MaxDropDownWidth = 400;
            this.alertTypeComboBox.MinDropDownWidth = 20;
            this.alertTypeComboBox.Name = "alertTypeCombobox";
            this.alertTypeComboBox.SelectedIndex = -1;
            this.alertTypeComboBox.SelectedItem = null;
            this.alertTypeComboBox.Size = new Size(75, 23);
            this.alertTypeComboBox.TabIndex = 3;
            this.alertTypeComboBox.ToolStripItemGroupIndex = -1;
            this.alertTypeComboBox.ToolStripItemText = "";
            this.alertTypeComboBox.TooltipDirection = TooltipDirection2.Up;
            this.alertTypeComboBox.UseVisualStyleBackColor = true;
            this.conditionComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.conditionComboBox.DroppedDown = false;
            this.conditionComboBox.Location = new Point(287, 32);
            this.conditionComboBox.MaxDisplayedItems = 10;
            this.conditionComboBox.MaxDropDownWidth = 400;
            this.conditionComboBox.MinDropDownWidth = 20;
            this.conditionComboBox.Name = "conditionCombobox";
            this.conditionComboBox.SelectedIndex = -1;
            this.conditionComboBox.SelectedItem = null;
            this.conditionComboBox.Size = new Size(75, 25);
            this.conditionComboBox.TabIndex = 5;
            this.conditionComboBox.ToolStripItemGroupIndex = -1;
            this.conditionComboBox.ToolStripItemText = "";
            this.conditionComboBox.TooltipDirection = TooltipDirection2.Up;
            this.conditionComboBox.UseVisualStyleBackColor = true;
            this.valueNumeric.SetEnableOddEvenButtons(true);
            this.valueNumeric.Editor.roundOnLostFocus = false;
            this.valueNumeric.SetMaximumOddEvenButton(new decimal(new int[] { 1, 0, 0, 0 }));
            this.valueNumeric.SetMinimumOddEvenButton(new decimal(new int[] { 1, 0, 0, 0 }));
            this.valueNumeric.SetShowUpDown(true);
            this.valueNumeric.SetOddEvenClickIncrement(new decimal(new int[] { 1, 0, 0, 0 }));
            this.valueNumeric.SetCustomBackColor(Color.Empty);
            this.valueNumeric.SetDecimalPlaces(0);
            this.valueNumeric.SetIncrementMode(EvenOddMode.Linear);
            this.valueNumeric.SetIncrement(new decimal(new int[] { 1, 0, 0, 0 }));
            this.valueNumeric.SetKeyDownHandler(null);
            this.valueNumeric.Location = new Point(242, 63);
            this.valueNumeric.SetIconLocation(AdvancedButtonGroupLocation.Right);
            this.valueNumeric.SetMaximum(new decimal(new int[] { 100, 0, 0, 0 }));
            this.valueNumeric.SetMinimum(new decimal(new int[] { 0, 0, 0, 0 }));
            this.valueNumeric.Name = "ValueNumeric";
            this.valueNumeric.Padding = new Padding(8, 0, 8, 0);
            this.valueNumeric.SetPreventKeyUpIncrease(false);
            this.valueNumeric.SetLinearIncrement(new decimal(new int[] { 1, 0, 0, 0 }));
            this.valueNumeric.Size = new Size(120, 25);
            this.valueNumeric.TabIndex = 7;
            this.valueNumeric.SetUseCustomColor(true);
            this.valueNumeric.SetIncreaseRoundedByClickIncrement(false);
            this.valueNumeric.SetValue(new decimal(new int[] { 0, 0, 0, 0 }));
            this.valueNumeric.SetValueChanged(null);
            this.valueNumeric.SetTooltip(null);
            this.valueNumeric.SetMaximum(decimal.MaxValue);
            this.importanceComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.importanceComboBox.DroppedDown = false;
            this.importanceComboBox.Location = new Point(287, 94);
            this.importanceComboBox.MaxDisplayedItems = 10;
            this.importanceComboBox.MaxDropDownWidth = 400;
            this.importanceComboBox.MinDropDownWidth = 20;
            this.importanceComboBox.Name = "importanceCombobox";
            this.importanceComboBox.SelectedIndex = -1;
            this.importanceComboBox.SelectedItem = null;
            this.importanceComboBox.Size = new Size(75, 23);
            this.importanceComboBox.TabIndex = 9;
            this.importanceComboBox.ToolStripItemGroupIndex = -1;
            this.importanceComboBox.ToolStripItemText = "";
            this.importanceComboBox.TooltipDirection = TooltipDirection2.Up;
            this.importanceComboBox.UseVisualStyleBackColor = true;
            this.afterExecuteComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.afterExecuteComboBox.DroppedDown = false;
            this.afterExecuteComboBox.Location = new Point(287, 123);
            this.afterExecuteComboBox.MaxDisplayedItems = 10;
            this.afterExecuteComboBox.MaxDropDownWidth = 400;
            this.afterExecuteComboBox.MinDropDownWidth = 20;
            this.afterExecuteComboBox.Name = "afterExecuteCombobox";
            this.afterExecuteComboBox.SelectedIndex = -1;
            this.afterExecuteComboBox.SelectedItem = null;
            this.afterExecuteComboBox.Size = new Size(75, 25);
            this.afterExecuteComboBox.TabIndex = 11;
            this.afterExecuteComboBox.ToolStripItemGroupIndex = -1;
            this.afterExecuteComboBox.ToolStripItemText = "";
            this.afterExecuteComboBox.TooltipDirection = TooltipDirection2.Up;
            this.afterExecuteComboBox.UseVisualStyleBackColor = true;
            this.actionComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.actionComboBox.DroppedDown = false;
            this.actionComboBox.Location = new Point(287, 154);
            this.actionComboBox.MaxDisplayedItems = 10;
            this.actionComboBox.MaxDropDownWidth = 400;
            this.actionComboBox.MinDropDownWidth = 20;
            this.actionComboBox.Name = "actionCombobox";
            this.actionComboBox.SelectedIndex = -1;
            this.actionComboBox.SelectedItem = null;
            this.actionComboBox.Size = new Size(75, 25);
            this.actionComboBox.TabIndex = 13;
            this.actionComboBox.ToolStripItemGroupIndex = -1;
            this.actionComboBox.ToolStripItemText = "";
            this.actionComboBox.TooltipDirection = TooltipDirection2.Up;
            this.actionComboBox.UseVisualStyleBackColor = true;
            this.messageTextBox.Location = new Point(3, 200);
            this.messageTextBox.Name = "messageTextBox";
            this.messageTextBox.Multiline = true;
            this.messageTextBox.Size = new Size(363, 69);
            this.messageTextBox.TabIndex = 14;
            this.messageTextBox.ForceHideScrollbar = true;
            base.ClientSize = new Size(390, 480);
            base.Controls.Add(this.contentPanel);
            base.Controls.Add(this.buttonsPanel);
            base.Controls.Add(this.topPanel);
            base.Name = "AlertScreen";
            this.Text = "AlertScreen";
            this.buttonsPanel.ResumeLayout(false);
            this.orderEntryButton.EndInit();
            this.orderEntryInfoControl.ResumeLayout(true);
            this.cancelButton.EndInit();
            this.applyButton.EndInit();
            this.contentPanel.ResumeLayout(false);
            this.contentPanel.PerformLayout();
            this.valueNumeric.EndInit();
            this.bidQuoteLabel.ResumeLayout(true);
            this.askQuoteLabel.ResumeLayout(true);
            this.lastQuoteLabel.ResumeLayout(true);
            this.changeQuoteLabel.ResumeLayout(true);
            this.volumeQuoteLabel.ResumeLayout(true);
            base.ResumeLayout(false);
        }
    }
}
