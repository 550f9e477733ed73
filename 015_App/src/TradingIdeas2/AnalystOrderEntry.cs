/*
 * Publishes a trade idea from an order-entry screen instead of placing an order. It reuses the
 * base order entry's side, validity and order-handling controls, pins the order type to a limit
 * type, and adds a title, description, expiry picker, chart screenshot and file attachment. The
 * constructor creates these controls and then calls UpdateControls, ThemeChanged and Localize to
 * lay out, style and label them. ProcessIsTrading validates the idea fields and sets the send
 * button's enabled state from the result. On submit, a background task places the signal in the
 * trading-ideas cache and polls until it can be read back, while quotes are marshalled to the UI
 * thread to refresh the shown ask or bid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Bindings2;
using RssManagement;
using Core2;
using Controls2;
using Instruments2;
using OrderEntry;
using OrderEntry2;
using Resources;
using AppContext = Core2.AppContext;
using Button = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton;
using DateTimePicker = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedDateTimePicker;
using DateTimePickerType = com.TalnoNor.Trading.controls.AdvancedStyle.DateTimePickerType;
using Label = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel;
using TextBox = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox;
using TradingSignal = global::TradingIdeas.TradingSignal;
using TradingSignalRequest = global::TradingIdeas.ReportRequest;
using TradingStrategy = global::TradingIdeas.TradingIdea;

namespace TradingIdeas2
{
    //Analyst Trading Idea OE
    [ScreenName("TradingIdeaAnalystAdvancedOE")]
    internal partial class AnalystOrderEntry : AdvancedOrderEntry
    {
        /// <summary>
        /// Operation is compared with BuyOperation to choose between the ask and the bid price and
        /// between the two send-button styles; any other Operation value counts as the sell side.
        /// </summary>
        private const int BuyOperation = 10000;
        /// <summary>
        /// Passed as the request result code to OrderConfirmation.Confirm.
        /// </summary>
        private const int ConfirmedRequestResult = 10030;
        /// <summary>
        /// When the order mode equals this value, SubmitOrder passes false as the third
        /// ValidateInput argument; every other mode passes true.
        /// </summary>
        private const int SkipValidationMode = 10031;
        /// <summary>
        /// ProcessIsTrading runs the expiry-versus-lifetime check only when Duration equals this
        /// value.
        /// </summary>
        private const int GoodTillDateDuration = 11003;

        // The session the base order entry was built on (it keeps it as app) and that session's
        // settings (the base's SessionSettings, the analyst's clock conversions), under the names the
        // analyst's code reads them by.
        private Charting.UserSession accountData => app;
        /// <summary>
        /// Each read calls AppSession().GetSettings() again, so nothing is cached between uses.
        /// </summary>
        private global::Session.SessionSettings timeZoneHelper => Core2.AppContext.AppSession().GetSettings();

        /// <summary>
        /// Serves as the width of the label column in UpdateControls and also sets where that
        /// column starts.
        /// </summary>
        protected override int LeftControlWidth => 216;

        /// <summary>
        /// The trailing stop, the advanced quantity and the locks are switched off before the extra
        /// controls are created. UpdateControls runs after every extra control exists because it
        /// sets their bounds without null checks. ThemeChanged and Localize come last, so their
        /// null guards pass and every control gets styled and labelled.
        /// </summary>
        public AnalystOrderEntry() : base(AppContext.AppSession().AccountData, AppContext.AppSession().GetSettings())
        {
            IsTrailingStopEnabled = false;
            IsAdvancedQuantityVisible = false;
            IsQuantityLocked = false;
            IsPriceLocked = false;
            IsStopLossEnabled = true;

            // The price label shows this placeholder until UpdatePrice finds a selected symbol,
            // and it goes back to the placeholder when the purpose changes.
            priceStr = Localizer.GetString("general.N_A");

            buyBrokerComboBox.Visible = false;
            currentPriceLabel = new Label();
            Controls.Add(currentPriceLabel);
            priceValueLabel = new Label();
            priceValueLabel.Text = priceStr;
            Controls.Add(priceValueLabel);
            expireDateLabel = new Label();
            Controls.Add(expireDateLabel);

            // MinDate is the current server UTC time converted to the user's local time. MaxDate
            // is 23:59 on 31 December of the year after MinDate's year, so a MinDate in year Y
            // allows expiries up to the end of year Y+1.
            expireDateEditbox = new DateTimePicker(isUserFormat: true);
            expireDateEditbox.DateTimePickerType = DateTimePickerType.Custom;
            expireDateEditbox.Format = DateTimePickerFormat.Custom;
            expireDateEditbox.CustomFormat = "dd.MM.yyyy HH:mm";
            var minDateTime = AppContext.AppSession().GetSettings().ToLocalTime(Utils.GetServerTimeUtc(), AppContext.AppSession().AccountData.DCache);
            expireDateEditbox.MinDate = minDateTime;
            expireDateEditbox.MaxDate = new DateTime(minDateTime.Year + 1, 12, 31, 23, 59, 0);
            // The default expiry is 23:59 today by this machine's clock (DateTime.Now), not by
            // server time.
            expireDateEditbox.ToValue = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 0);
            Controls.Add(expireDateEditbox);

            // scr1FileControl holds a file picked from disk, and scr2FileControl holds a chart
            // screenshot picked through the chart panel.
            scr1FileControl = new AnalystAttachmentControl(52, 25, 25);
            scr1FileControl.AttachClicked += Scr1FileControl_FileChanged;
            Controls.Add(scr1FileControl);
            scr2FileControl = new AnalystAttachmentControl(52, 25, 25);
            scr2FileControl.AttachClicked += Scr2FileControl_FileChanged;
            Controls.Add(scr2FileControl);

            titleLabel = new Label();
            Controls.Add(titleLabel);
            titleTextBox = new TextBox();
            // ThemeChanged later sets a theme colour on this box through CustomForegroundColor.
            titleTextBox.ForeColor = Color.Red;
            Controls.Add(titleTextBox);
            descriptionLabel = new Label();
            Controls.Add(descriptionLabel);
            descriptionTextBox = new TextBox();
            descriptionTextBox.Multiline = true;
            Controls.Add(descriptionTextBox);

            sendIdeaButton = new Button();
            sendIdeaButton.Style = AdvancedButtonStyle.Blue;
            sendIdeaButton.Width = 280;
            sendIdeaButton.Click += OnSubmitClicked;
            Controls.Add(sendIdeaButton);

            // The BDS customer flag is shown in full. KACControl_OnPurposeChanged_OUT sets the
            // same two flags again whenever the purpose changes.
            orderHandlingControl.ShowPredictFillFlag = false;
            orderHandlingControl.IsBDSCustomerFlagVisible = true;
            orderHandlingControl.IsBDSCustomerFlagVisibleInFull = true;
            orderHandlingControl.IsControlVisibleInFull = true;

            // The purpose change and both side radios refresh the shown price. Dispose detaches
            // these three handlers and the send-button handler.
            sideControl.KACCheckedChanged += KACControl_OnPurposeChanged_OUT;
            buySideRadio.CheckedChanged += BuySideRadio_CheckedChanged;
            sellSideRadio.CheckedChanged += SellSideRadio_CheckedChanged;

            showSlExpiration = false;

            isBDSCustomerControl.ShowTriggerIfTouchedPricePanel = true;

            UpdateControls();
            ThemeChanged();
            Localize();
        }

        #region Controls

        /// <summary>
        /// An empty attachment name opens the file dialog. A name that points to an existing file
        /// opens that file through the shell, in its default program. A name whose file no longer
        /// exists does nothing.
        /// </summary>
        private void Scr1FileControl_FileChanged(object sender, EventArgs e)
        {
            // Select Image
            if (string.IsNullOrEmpty(scr1FileControl.AttachmentName))
            {
                OpenFileDialog();
                return;
            }

            // Open Image
            if (File.Exists(scr1FileControl.AttachmentName))
            {
                System.Diagnostics.Process.Start(scr1FileControl.AttachmentName);
            }
        }

        /// <summary>
        /// Stops at the first failing check: a cancelled dialog, then a file over 10485760 bytes
        /// (10 × 1024 × 1024), then a format rejected by FileFormatValidator. Only a file that
        /// passes all three becomes the attachment, and nothing is read into memory until
        /// SubmitOrder.
        /// </summary>
        private void OpenFileDialog()
        {
            var fileLimit = 10485760;
            var openFileDialog = new OpenFileDialog()
            {
                InitialDirectory = ProjectPaths.DefaultImagesFolder,
                Filter = "Image Files(*.jpg;*.jpeg;*.png)|*.jpg;*.jpeg;*.png|Document Files(*.pdf;)|*.pdf;"
            };
            if (openFileDialog.ShowDialog() != DialogResult.OK)
                return;

            var fileInfo = new FileInfo(openFileDialog.FileName);
            if (fileInfo.Length > fileLimit)
            {
                AdvancedMessageBox.ShowErrorDialog(Localizer.GetString("panel.tradingIdeasV2.BigFileErrorMessage"), null);
                return;
            }

            if (!FileFormatValidator.IsAllowedFile(openFileDialog.FileName))
            {
                AdvancedMessageBox.ShowErrorDialog(Localizer.GetString("panel.tradingIdeasV2.FormatFileErrorMessage"), null);
                return;
            }

            scr1FileControl.AttachmentName = openFileDialog.FileName;
        }

        /// <summary>
        /// Resets the BDS flags and the price placeholder, then selects the limit order type again,
        /// because a purpose change may have altered the order-type list.
        /// </summary>
        private void KACControl_OnPurposeChanged_OUT(object sender)
        {
            orderHandlingControl.IsBDSCustomerFlagVisible = true;
            orderHandlingControl.IsBDSCustomerFlagVisibleInFull = true;
            priceValueLabel.Text = priceStr;

            SelectIdeaOrderType();
        }

        /// <summary>
        /// Switching the side swaps the shown price between bid and ask and restyles the send
        /// button to match the side.
        /// </summary>
        private void SellSideRadio_CheckedChanged(object sender, EventArgs e)
        {
            UpdatePrice();
            SetOrderButtonText();
        }

        private void BuySideRadio_CheckedChanged(object sender, EventArgs e)
        {
            UpdatePrice();
            SetOrderButtonText();
        }

        /// <summary>
        /// Called back by the chart panel's FileSelected event with the path of the chosen
        /// screenshot.
        /// </summary>
        private void Scr2FileControl_FileChanged_in(string fileName)
        {
            scr2FileControl.AttachmentName = fileName;
        }

        /// <summary>
        /// A missing or empty path opens a chart panel as a dialog child of the main form, which
        /// sends its chosen file back through FileSelected. A valid path is opened in the default
        /// program instead.
        /// </summary>
        private void Scr2FileControl_FileChanged(object sender, EventArgs e)
        {
            // Select Image
            if (string.IsNullOrEmpty(scr2FileControl.AttachmentName) || !File.Exists(scr2FileControl.AttachmentName))
            {
                _chartSelectionForm = new TradingIdeaAnalystChartPanel();
                _chartSelectionForm.FileSelected += Scr2FileControl_FileChanged_in;
                _chartSelectionForm.IsDialogMode = true;
                _chartSelectionForm.FormClosing += ChartSelectionForm_FormClosing;
                Application2.DockManager.MainForm.AddChild(_chartSelectionForm, true, false);
                _chartSelectionForm.populate();

                // Links the currently selected instrument into the new panel so its chart starts
                // on the same symbol.
                if (SelectedSymbol != null)
                    _chartSelectionForm.SymbolLinking_In(SelectedSymbol?.InstrumentDescription, null);
            }
            // Open Image
            else
            {
                System.Diagnostics.Process.Start(scr2FileControl.AttachmentName);
            }
        }

        /// <summary>
        /// Unhooks the handler and drops the reference so the closed panel is no longer tied to
        /// this form; the FileSelected subscription is left as it is.
        /// </summary>
        private void ChartSelectionForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_chartSelectionForm == null)
                return;

            _chartSelectionForm.FormClosing -= ChartSelectionForm_FormClosing;
            _chartSelectionForm = null;
        }

        #endregion

        #region Activity

        /// <summary>
        /// After the base has filled the combos, forces the order type back to a limit type.
        /// </summary>
        public override void Populate()
        {
            base.Populate();

            SelectIdeaOrderType();
        }

        /// <summary>
        /// Ideas are published only under the session's current account, so the account list has
        /// just that one entry.
        /// </summary>
        protected override List<Account> GetAccountsListObj()
        {
            return new List<Account>
            {
                AppContext.AppSession().AccountData.GetAccountCache().GetCurrentAccount(),
            };
        }

        /// <summary>
        /// Makes sure the order-type combo contains a limit type and then selects it. If the combo
        /// has none, every LimitOrderParams entry from the session's order types is appended with
        /// its localized name. The first limit item found is selected and the validity is reset to
        /// the default item. If neither list has a limit type, nothing is selected.
        /// </summary>
        private void SelectIdeaOrderType()
        {
            var found = false;
            for (int i = 0; i < orderTypeComboBox.Items.Count; i++)
            {
                if (((Utils.ComboItem)orderTypeComboBox.Items[i]).value is LimitOrderParams)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                foreach (var pair in AppContext.AppSession().AccountData.OrderTypes.GetAll())
                {
                    if (pair.Value is LimitOrderParams)
                        orderTypeComboBox.Items.Add(new Utils.ComboItem(Localizer.GetString(pair.Key), pair.Value));
                }
            }

            for (int i = 0; i < orderTypeComboBox.Items.Count; i++)
            {
                if (((Utils.ComboItem)orderTypeComboBox.Items[i]).value is LimitOrderParams)
                {
                    orderTypeComboBox.SelectedIndex = i;
                    ComboBoxHelper.SelectItemByValue(validityComboBox, Utils.DefaultValidityItem);
                    return;
                }
            }
        }

        /// <summary>
        /// Shows the ask for the buy side and the bid otherwise, formatted for the selected
        /// account. The price stays unchanged while no symbol is selected.
        /// </summary>
        private void UpdatePrice()
        {
            var symbol = SelectedSymbol;
            if (symbol == null)
                return;

            var account = SelectedAccount;

            if (Operation == BuyOperation)
                priceValueLabel.Text = symbol.Level1.strAsk(account, out _);
            else
                priceValueLabel.Text = symbol.Level1.strBid(account, out _);
        }

        private void SetOrderButtonText()
        {
            if (Operation == BuyOperation)
                sendIdeaButton.Style = AdvancedButtonStyle.Blue;
            else
                sendIdeaButton.Style = AdvancedButtonStyle.ExitButton;
        }

        /// <summary>
        /// Steps run in this order: read the form, load the files, validate, compute the lifetime,
        /// confirm, then send in the background. The image is disposed on every early return and
        /// after sending, which also releases the lock Image.FromFile keeps on the file.
        /// </summary>
        public override void SubmitOrder()
        {
            GetDataFromForm();

            var title = titleTextBox.Text;
            var description = descriptionTextBox.Text;
            Image screenImg = null;
            byte[] attachedFile = null;
            string attachedFileExt = null;
            // A failure reading either file is only logged. Submission goes on with whatever had
            // loaded before the failure, so a missing attachment leaves attachedFile and
            // attachedFileExt null.
            try
            {
                if (!string.IsNullOrEmpty(scr2FileControl.AttachmentName))
                    screenImg = Image.FromFile(scr2FileControl.AttachmentName);

                if (!string.IsNullOrEmpty(scr1FileControl.AttachmentName))
                {
                    attachedFile = File.ReadAllBytes(scr1FileControl.AttachmentName);
                    // The extension is stored without its dot, so "chart.PNG" gives "PNG".
                    attachedFileExt = Path.GetExtension(scr1FileControl.AttachmentName).Replace(".", string.Empty);
                }
            }
            catch (Exception err)
            {
                Utils.LogException(err);
            }

            if (!ValidateInput(false, false, OrderEntryState.GetOrderMode() != SkipValidationMode, true))
            {
                screenImg?.Dispose();
                return;
            }

            var now = Utils.GetServerTimeUtc();
            // Lifetime is the expiry converted to server time minus the current server UTC time
            // with its seconds removed. Days, hours and minutes are flattened into minutes and
            // leftover seconds are dropped. For example, a gap of 1 day 2 h 30 min 45 s gives 1440
            // + 120 + 30 = 1590.
            var left = timeZoneHelper.ToServerTime(expireDateEditbox.ToValue, accountData.DCache, false) - new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
            int lifeTimeInMinutes = (left.Days * 24 * 60) + (left.Hours * 60) + left.Minutes;

            if (!OrderConfirmation.Confirm(OrderEntryState.GetInstrument(), SelectedAccount, ConfirmedRequestResult, OrderEntryState.GetQuantity(), OrderEntryState.GetPrice()))
            {
                screenImg?.Dispose();
                return;
            }

            // Runs off the UI thread because CreateTradingIdea blocks while it polls for the
            // signal. The task is not awaited, so SubmitOrder returns at once.
            _ = Task.Factory.StartNew(() =>
            {
                TradingSignal signal;
                try
                {
                    signal = CreateTradingIdea(lifeTimeInMinutes, title, description, screenImg, attachedFile, attachedFileExt);
                }
                finally
                {
                    // The image is released whether the request succeeds or throws, because the
                    // background task owns it from here on.
                    screenImg?.Dispose();
                }
                // A message appears only when the signal could be read back. A null signal ends
                // the task without showing anything.
                if (signal != null)
                    AdvancedMessageBox.ShowErrorOnUiThread(Localizer.GetString("panel.tradingIdeasV2.Confirmation.SentSuccessfully"), Localizer.GetString("panel.tradingIdeasV2"));
            });
        }

        /// <summary>
        /// Quotes may arrive on other threads. BeginInvoke re-posts the same call onto the UI
        /// thread, and the check below skips quotes that land after disposal has started.
        /// </summary>
        public override void newQuoteAction(QuoteMessage message)
        {
            if (ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                ComboBoxHelper.UiThreadControl.BeginInvoke(new QuoteMessageHandler(newQuoteAction), message);
                return;
            }

            if (Disposing || IsDisposed)
                return;

            base.newQuoteAction(message);

            UpdatePrice();
        }

        /// <summary>
        /// PlaceTradeSignal returns a nullable id, and null ends the call at once. Otherwise the
        /// cache is polled through ThreadPool2.WaitUntil until GetSignal finds the id. signal keeps
        /// whatever the last lookup returned, so it stays null if no lookup succeeded before
        /// WaitUntil returned.
        /// </summary>
        private TradingSignal CreateTradingIdea(int lifeTime, string title, string description,
            Image screenshot, byte[] attachedFile = null, string attachedFileExt = null)
        {
            var signalId = accountData.DCache.TradingIdeas.PlaceTradeSignal(new TradingSignalRequest(OrderEntryState, title, description, lifeTime, screenshot, attachedFile, attachedFileExt));
            if (signalId == null)
                return null;

            TradingSignal signal = null;
            ThreadPool2.WaitUntil(10, 10, () =>
            {
                signal = accountData.DCache.TradingIdeas.GetSignal(signalId.Value);
                return signal != null;
            });

            return signal;
        }

        /// <summary>
        /// Each check runs only while the result is still valid: trading allowed, then a non-empty
        /// title of at most 50 characters, then the good-till-date lifetime, then a description of
        /// at most 10000 characters, then an assigned strategy, then an expiry that is not in the
        /// past. The final result both enables the send button and is returned.
        /// </summary>
        protected override ValidationResult ProcessIsTrading()
        {
            var result = CheckOrderAllowed(SelectedSymbol, null);
            if (result.IsValid)
            {
                if (string.IsNullOrEmpty(titleTextBox.Text))
                    result = ValidationResult.Error(Localizer.GetString("panel.tradingIdeasV2.AnalystOE.Errors.TitleEmpty"));
                else if (titleTextBox.Text.Length > 50)
                    result = ValidationResult.Error(Localizer.GetString("panel.tradingIdeasV2.AnalystOE.Errors.TitleMax"));
            }

            if (result.IsValid && Duration == GoodTillDateDuration)
            {
                // ExpireTime must not fall before server time shifted by the whole minutes between
                // the picker value and 1 January 3000, counted with sign.
                var lifeTime = expireDateEditbox.Value - new DateTime(3000, 1, 1, 0, 0, 0, 0);
                if (ExpireTime < Utils.ServerTime.AddMinutes((int)lifeTime.TotalMinutes))
                    result = ValidationResult.Error(Localizer.GetString("panel.tradingIdeasV2.AnalystOE.Errors.LifetimeTif"));
            }

            if (result.IsValid && descriptionTextBox.Text.Length > 10000)
                result = ValidationResult.Error(Localizer.GetString("panel.tradingIdeasV2.AnalystOE.Errors.DescriptionMax"));

            // A strategy counts as assigned when its Title equals the current account's UserLogin.
            // This loop runs even after an earlier check has failed.
            var hasStrategy = false;
            var account = AppContext.AppSession().AccountData.GetAccountCache().GetCurrentAccount();
            foreach (TradingStrategy strategy in accountData.DCache.TradingIdeas.Strategies)
            {
                if (strategy != null && account != null && strategy.Title == account.UserLogin)
                {
                    hasStrategy = true;
                    break;
                }
            }

            if (result.IsValid && !hasStrategy)
                result = ValidationResult.Error(Localizer.GetString("panel.tradingIdeasV2.AnalystOE.Errors.NoTradingSystemAssigned"));

            // The hint on the expiry picker is shown only for this specific error and is hidden in
            // every other case, including when an earlier check already failed.
            if (result.IsValid && AppContext.AppSession().GetSettings() != null
                && AppContext.AppSession().GetSettings().ToLocalTime(Utils.GetServerTimeUtc(), AppContext.AppSession().AccountData.DCache) > expireDateEditbox.ToValue)
            {
                result = ValidationResult.Error(Localizer.GetString("panel.tradingIdeasV2.AnalystOE.Errors.ExpirationDateLesscurrentTime"));
                ErrorHintManager.ShowError(expireDateEditbox, AppContext2.Current2().GetString("screen.error.title"), result.GetMessage(), ErrorHintKind.Default, true);
            }
            else
            {
                ErrorHintManager.HideError(expireDateEditbox);
            }

            if (sendIdeaButton != null)
            {
                // The failure message goes to SetEnabilityByIsAllowed with the enabled state; the
                // tooltip is then set to the button's caption.
                sendIdeaButton.SetEnabilityByIsAllowed(result.IsValid, result.GetMessage());
                sendIdeaButton.Tooltip = sendIdeaButton.Text;
            }

            return result;
        }

        /// <summary>
        /// Recomputes whether a trailing stop is allowed for the symbol and product type, and
        /// clears a trailing stop that is checked but no longer allowed.
        /// </summary>
        protected override void UpdateIsAllowTS()
        {
            isCPS = AdvancedOrderEntry.IsTrailingStopAllowed(SelectedSymbol, null, OrderEntryState.GetProductType());
            if (orderHandlingControl != null && orderHandlingControl.IsTrailingStopChecked && !isCPS)
                orderHandlingControl.IsTrailingStopChecked = false;
        }

        #endregion

        #region Destructor

        /// <summary>
        /// Detaches the four handlers wired in the constructor, each only if its control exists,
        /// before the base releases the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (sendIdeaButton != null)
                sendIdeaButton.Click -= OnSubmitClicked;

            if (sideControl != null)
                sideControl.KACCheckedChanged -= KACControl_OnPurposeChanged_OUT;

            if (buySideRadio != null)
                buySideRadio.CheckedChanged -= BuySideRadio_CheckedChanged;

            if (sellSideRadio != null)
                sellSideRadio.CheckedChanged -= SellSideRadio_CheckedChanged;

            base.Dispose(disposing);
        }

        #endregion

        #region Theme & Localization

        /// <summary>
        /// The button font is set before the base theming. Everything after the titleLabel check
        /// needs the analyst controls, which exist only once the constructor body has created them;
        /// until then the method stops after the base theming and background colour.
        /// </summary>
        public override void ThemeChanged()
        {
            if (sendIdeaButton != null)
                sendIdeaButton.Font = AppContext2.Current2().Fonts.GetButtonFont();

            base.ThemeChanged();

            BackColor = AppContext2.Current2().ThemeColors.Colors.ContentBackGroundColor;

            if (titleLabel == null)
                return;

            titleLabel.Font = AppContext2.Current2().Fonts.RegularFont();
            titleTextBox.Font = AppContext2.Current2().Fonts.RegularFont();

            var btn1Image = AppContext2.Current2().ThemeColors.GetBitmap("v_trading_ideas.chart_default.png", false);
            var btn1Hover = AppContext2.Current2().ThemeColors.GetBitmap("v_trading_ideas.chart_hover.png", false);
            var btn1Disabled = AppContext2.Current2().ThemeColors.GetBitmap("v_trading_ideas.chart_disabled.png", false);
            var btn2Image = AppContext2.Current2().ThemeColors.GetBitmap("v_trading_ideas.attach_default.png", false);
            var btn2Hover = AppContext2.Current2().ThemeColors.GetBitmap("v_trading_ideas.attach_hover.png", false);
            var btn2Disabled = AppContext2.Current2().ThemeColors.GetBitmap("v_trading_ideas.attach_disabled.png", false);
            // The screenshot control gets the chart icons and the file control gets the attach
            // icons. Both share the same remove icons.
            scr2FileControl.SetAttachImages(btn1Image, btn1Hover, btn1Disabled);
            scr1FileControl.SetAttachImages(btn2Image, btn2Hover, btn2Disabled);

            var delImage = AppContext2.Current2().ThemeColors.GetBitmap("v_trading_ideas.delete_default.png", false);
            var delHover = AppContext2.Current2().ThemeColors.GetBitmap("v_trading_ideas.delete_hover.png", false);
            var delDisabled = AppContext2.Current2().ThemeColors.GetBitmap("v_trading_ideas.delete_disabled.png", false);
            scr2FileControl.SetRemoveImages(delImage, delHover, delDisabled);
            scr1FileControl.SetRemoveImages(delImage, delHover, delDisabled);

            if (titleTextBox != null)
            {
                titleTextBox.ThemeChanged();
                titleTextBox.CustomForegroundColor = AppContext2.Current2().ThemeColors.Colors.TradingIdeas_TradingIdeaControl_TitleForeColor;
            }

            expireDateEditbox?.ThemeChanged();
            descriptionTextBox?.ThemeChanged();
            // Both attachment controls copy the form background that was just set above.
            scr2FileControl.BackColor = BackColor;
            scr1FileControl.BackColor = BackColor;
        }

        /// <summary>
        /// Every control is null-checked, so the base can call this before the analyst controls
        /// exist and only its own labels get texts.
        /// </summary>
        public override void Localize()
        {
            base.Localize();

            expireDateEditbox?.Localize();

            if (titleLabel != null)
                titleLabel.Text = Localizer.GetString("panel.tradingIdeasV2.AnalystOE.Title");
            if (descriptionLabel != null)
                descriptionLabel.Text = Localizer.GetString("panel.tradingIdeasV2.AnalystOE.Description");
            if (sendIdeaButton != null)
                sendIdeaButton.Text = Localizer.GetString("panel.tradingIdeasV2.AnalystOE.SendIdea");
            if (currentPriceLabel != null)
                currentPriceLabel.Text = Localizer.GetString("panel.tradingIdeasV2.AnalystOE.CurrentPrice");
            if (expireDateLabel != null)
                expireDateLabel.Text = Localizer.GetString("panel.tradingIdeasV2.AnalystOE.ExpirationDate");
            if (expireDateEditbox != null)
                TooltipTypes.ToolTipR.Current2().SetTooltip(expireDateEditbox, Localizer.GetString("panel.tradingIdeasV2.AnalystOE.ExpirationDate.ToolTip"), false, false);
            if (scr2FileControl != null)
            {
                scr2FileControl.AttachTooltip = Localizer.GetString("panel.tradingIdeasV2.TakeScreenShotButton.descr");
                scr2FileControl.RemoveTooltip = Localizer.GetString("panel.tradingIdeasV2.RemoveScreenShotButton.descr");
            }

            if (scr1FileControl != null)
            {
                scr1FileControl.AttachTooltip = Localizer.GetString("panel.tradingIdeasV2.TakeAttachmentButton.descr");
                scr1FileControl.RemoveTooltip = Localizer.GetString("panel.tradingIdeasV2.RemoveScreenShotButton.descr");
            }
        }

        #endregion

        #region Controls layout

        /// <summary>
        /// Lays rows top to bottom, moving ctrlY down by 33 (25 high plus an 8 margin) per row. The
        /// label column starts at leftX and the input column at rightX. For Width 500, leftX = 498
        /// / 2 − 216 + 8 = 41, rightX = 257 and doubleColWidth = 500 − 4 − 2 × 41 = 414. Title,
        /// description and send button then span the full width inside a 9-pixel inset.
        /// </summary>
        public override void UpdateControls()
        {
            var ctrlHeight = 25;
            var margin = 8;
            int controlWidth = 200;
            int leftControlWidth = LeftControlWidth;
            var leftX = (Width - 2) / 2 - leftControlWidth + 8;
            var ctrlY = 11;
            var doubleColWidth = Width - 4;
            doubleColWidth -= leftX;
            doubleColWidth -= leftX;
            var rightX = leftX + leftControlWidth;

            commissionModeRadio.Visible = AccountList.ShowCommissionControl = false;
            dockingLabel.Visible = borderHandlingVerticalControl.Visible = false;

            orderCommentLabel.Bounds = new Rectangle(leftX, ctrlY, leftControlWidth, ctrlHeight);
            sideControl.Bounds = new Rectangle(rightX, ctrlY, controlWidth, sideControl.Height);
            ctrlY += ctrlHeight + margin;
            orderCommentLabel.Visible = sideControl.Visible = true;
            sideLabel.Bounds = new Rectangle(leftX, ctrlY, leftControlWidth, ctrlHeight);
            // With a reversed side layout, the buy and sell radios swap their two slots.
            if (!Utils.IsSideLocationReversed)
            {
                buySideRadio.Bounds = new Rectangle(rightX - 3, ctrlY, controlWidth / 2, ctrlHeight);
                sellSideRadio.Bounds = new Rectangle(rightX + controlWidth / 2 - 5, ctrlY, controlWidth / 2, ctrlHeight);
            }
            else
            {
                buySideRadio.Bounds = new Rectangle(rightX + controlWidth / 2 - 5, ctrlY, controlWidth / 2, ctrlHeight);
                sellSideRadio.Bounds = new Rectangle(rightX - 3, ctrlY, controlWidth / 2, ctrlHeight);
            }

            ctrlY += ctrlHeight + margin;

            // Lots, taxes, account and order-type controls are hidden; the account is fixed and
            // SelectIdeaOrderType chooses the order type.
            if (lotsInput != null)
                lotsInput.Visible = false;
            taxesLabel.Visible = false;
            accountLabel.Visible = accountComboBox.Visible = false;
            orderTypesControl.Visible = orderTypeComboBox.Visible = false;

            var isBDSCustomerVisible = false;
            if (isBDSCustomerControl != null)
            {
                isBDSCustomerVisible = IsAdvancedExpiryVisible && isBDSCustomerControl.IsVisible;
                isBDSCustomerControl.Visible = isBDSCustomerVisible;
            }

            var isValidityVisible = true;
            validityComboBox.Visible = isValidityVisible;
            validityLabel.Visible = isValidityVisible;
            if (isValidityVisible)
            {
                validityLabel.Bounds = new Rectangle(leftX, ctrlY, leftControlWidth, ctrlHeight);
                validityComboBox.Bounds = new Rectangle(rightX, ctrlY, controlWidth, ctrlHeight);
                ctrlY += ctrlHeight + margin;
            }

            print2ActionControl.Visible = twoActionLabel.Visible = HasPendingOrders;
            if (HasPendingOrders)
            {
                print2ActionControl.Bounds = new Rectangle(leftX, ctrlY, leftControlWidth, ctrlHeight);
                twoActionLabel.Bounds = new Rectangle(rightX, ctrlY, controlWidth, ctrlHeight);
                ctrlY += ctrlHeight + margin;
            }

            // Parameter controls are arranged only once an order type is selected; otherwise the
            // advanced panel is hidden.
            if (orderTypeComboBox.SelectedItem != null)
            {
                ArrangeParamControls(leftControlWidth, controlWidth, ctrlHeight, margin, leftX, ref ctrlY);
            }
            else
            {
                advancedControlsPanel.Visible = false;
            }

            if (orderHandlingControl != null)
            {
                // The handling control starts at height 0, and its own UpdateControls sets the
                // height that ctrlY then moves by.
                orderHandlingControl.Bounds = new Rectangle(0, ctrlY, Width, 0);
                orderHandlingControl.UpdateControls(isCPS, IsCareModeEnabled, true, true
                    , leftX, leftControlWidth, rightX, controlWidth, ctrlHeight, margin);
                ctrlY += orderHandlingControl.Height;
            }

            if (limitLinkControl != null)
                limitLinkControl.Visible = false;
            callMarginLabel.Visible = callMarginControl.Visible = false;

            if (currentPriceLabel != null)
            {
                currentPriceLabel.Bounds = new Rectangle(leftX, ctrlY, leftControlWidth, ctrlHeight);
                priceValueLabel.Bounds = new Rectangle(rightX, ctrlY, controlWidth, ctrlHeight);
                ctrlY += ctrlHeight + margin;
            }

            if (expireDateLabel != null)
            {
                expireDateLabel.Bounds = new Rectangle(leftX, ctrlY, leftControlWidth, ctrlHeight);
                expireDateEditbox.Bounds = new Rectangle(rightX, ctrlY, controlWidth, ctrlHeight);
                ctrlY += ctrlHeight + margin;
            }

            //--- Screenshot button
            if (scr2FileControl == null)
                return;

            // Both attachment buttons sit in one row; the file button starts 8 pixels right of the
            // screenshot button and both sit 3 pixels above the row.
            scr2FileControl.Location = new Point(rightX, ctrlY - 3);
            scr1FileControl.Location = new Point(scr2FileControl.Right + 8, ctrlY - 3);
            ctrlY += ctrlHeight + margin;

            if (isBDSCustomerVisible)
            {
                isBDSCustomerControl.UpdateIsBDSCustomerControl(leftX + 2, ref ctrlY, doubleColWidth);
                ctrlY += margin;
            }

            var titleLabelXDivider = 9;
            var controlWidthByTitleLabel = Width - titleLabelXDivider * 2;

            titleLabel.Bounds = new Rectangle(titleLabelXDivider, ctrlY, controlWidthByTitleLabel, ctrlHeight);
            ctrlY += ctrlHeight;

            titleTextBox.Bounds = new Rectangle(titleLabelXDivider, ctrlY, controlWidthByTitleLabel, ctrlHeight);
            ctrlY += ctrlHeight + margin;

            descriptionLabel.Bounds = new Rectangle(titleLabelXDivider, ctrlY, controlWidthByTitleLabel, ctrlHeight);
            ctrlY += ctrlHeight;

            // The description box fills the height that is left after keeping room for two
            // margins, the send button and a 4-pixel bottom gap. For Height 700 and ctrlY 500, it
            // is 700 − 500 − 16 − 25 − 4 = 155 high, and the button lands at 671.
            var descriptionControlH = Height - ctrlY - margin * 2 - ctrlHeight - 4;
            descriptionTextBox.Bounds = new Rectangle(titleLabelXDivider, ctrlY, controlWidthByTitleLabel, descriptionControlH);
            ctrlY += descriptionControlH + (margin * 2);

            sendIdeaButton.Bounds = new Rectangle(titleLabelXDivider, ctrlY, controlWidthByTitleLabel, ctrlHeight);

            if (intradayLimitsControl != null)
                intradayLimitsControl.Visible = false;
        }

        /// <summary>
        /// The source form is read first so its OrderEntryState matches what is on screen. The
        /// Clone() result is applied rather than the source's own state object. Attachments are
        /// copied as paths, so both forms point to the same files.
        /// </summary>
        internal void CopyFrom(AnalystOrderEntry analystOE)
        {
            analystOE.GetDataFromForm();
            ApplyParams(analystOE.OrderEntryState.Clone());
            expireDateEditbox.Value = analystOE.expireDateEditbox.Value;
            titleTextBox.Text = analystOE.titleTextBox.Text;
            descriptionTextBox.Text = analystOE.descriptionTextBox.Text;
            scr2FileControl.AttachmentName = analystOE.scr2FileControl.AttachmentName;
            scr1FileControl.AttachmentName = analystOE.scr1FileControl.AttachmentName;
        }

        /// <summary>
        /// The description is looked up in the instrument cache first, and the instrument is
        /// changed only when a match exists and its type is supported. Because the method is async
        /// void, callers cannot await it or catch its exceptions.
        /// </summary>
        public async void LoadInstrumentAsync(InstrumentDescription newInstrDescr)
        {
            var symbol = await ((App.DataSource.InstrumentCache)accountData.GetInstrumentCache()).GetForLookupByDescriptionAsync(newInstrDescr);
            if (symbol != null && InstrumentTypeHelper.IsSupported(symbol.InstrType))
                ChangeInstrumentAsync(newInstrDescr);
        }
        #endregion
    }
}
