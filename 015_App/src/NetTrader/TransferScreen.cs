/*
 * Lets the user move funds from the account picked in usersLookup to the one picked in
 * usersLookup2, showing the available balance, fee, required amount, cross rate and resulting
 * amount before running the transfer. Selection events from the lookups and asset combos call
 * UpdateDataCache, which resolves the accounts, assets and balances into fields, and then
 * RefreshState, which recomputes the figures, the blocking message and the enabled flag and relays
 * out the form. A one-second timer also calls RefreshState. OpenTransferScreen keeps a single
 * static instance. The transfer runs on a worker thread that stores its outcome in fields and
 * hands back to the UI thread through BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Math=System.Math;
using System.Threading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace NetTrader
{
    [ControlName("TransferScreen")]
    public partial class TransferScreen : AdvancedForm, ILocalizable, Localization.IThemeChangeable
    {
        /// <summary>
        /// Accounts resolved by name from the two lookups: asset1 is the source from usersLookup,
        /// asset2 the destination from usersLookup2; null until UpdateDataCache finds both.
        /// </summary>
        private Account asset1;
        private Account asset2;
        /// <summary>
        /// Asset used on each side: the combo's choice for a MASTER account, otherwise the asset of
        /// the account's default balance.
        /// </summary>
        private Asset asset1Combo;
        private Asset asset2Combo;
        /// <summary>
        /// Balances the figures are computed from; RefreshState skips all amount labels while
        /// either is null.
        /// </summary>
        private AssetBalance accountBalance1;
        private AssetBalance accountBalance2;
        /// <summary>
        /// Last amount accepted by OnWithdrawValueChanged; RefreshState and calcFee read this
        /// rather than the numeric control.
        /// </summary>
        private decimal withdrawalValue;
        /// <summary>
        /// Starts true because the designer shows the fee row; ShowFeeUi relays out only when the
        /// requested visibility differs from this.
        /// </summary>
        private bool _isFeeShowed = true;
        private System.Windows.Forms.Timer timer;
        /// <summary>
        /// Re-entrancy guard: UpdateDataCache changes combo selections, which can fire
        /// comboBox_SelectedIndexChanged and call UpdateDataCache again while it is still running.
        /// </summary>
        private bool dataCacheUpdating;
        /// <summary>
        /// Outcome of RefreshState's checks (different accounts, both known, connected, enough
        /// funds); UpdateControlLayout and IsExecuting combine it with the other conditions to
        /// enable the transfer button.
        /// </summary>
        private bool enabled = true;
        private bool executing;
        /// <summary>
        /// The one open screen, reused by OpenTransferScreen and cleared in OnClosed so the next
        /// call builds a new form.
        /// </summary>
        private static TransferScreen _instance;
        private Thread operationThread;
        /// <summary>
        /// Written by ExecuteTransfer on the worker thread and read by OnTransferCompleted only
        /// after BeginInvoke has moved back to the UI thread.
        /// </summary>
        private bool transferResult = true;
        private string transferLog;

        public TransferScreen(Account activeAccount)
        {
            InitializeComponent();
            asset2ComboBox.AutoComplete = asset1ComboBox.AutoComplete = true;
            withdrawalNumeric.SetShiftEnabled(true);
            withdrawalNumeric.SetForceUpDownButtonWidth(false);
            this.isDrawCaptionSeparator = true;
            // Accounts and combos must be filled before the first RefreshState so the initial
            // layout reflects the selected pair.
            LoadAccounts(activeAccount);
            RefreshState();
            // Ticks every 1000 ms on the UI thread and re-runs RefreshState, keeping balances and
            // the connection message current without other events.
            timer = new System.Windows.Forms.Timer { Interval = 1000 };
            timer.Tick += OnTimerTick;
            timer.Enabled = true;
            AppContext2.ThemeManager.Current2().AddThemeChangedHandler(new AppContext2.ThemeChangedHandler(ThemeChanged));
            Localize();
            ThemeChanged();
            // Reloads the account lists whenever the main form repopulates; OnClosed removes this
            // handler.
            MainForm.Instance.RepopulateRequested += OnAccountsChanged;
            HelpTopic = "TransferScreen.helpIndex";
            // MaximumSize is cleared first so that the following 190x25 Size is not clamped by a
            // smaller maximum.
            usersLookup.MaximumSize = Size.Empty;
            usersLookup.Size = new Size(190, 25);
            usersLookup2.MaximumSize = Size.Empty;
            usersLookup2.Size = new Size(190, 25);
        }
        #region Theme

        public void ThemeChanged()
        {
            BackColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            // The blocking message uses the palette's down-value colour, while the five value
            // labels below share the content colour.
            operationTextLabel.CustomForeColor = AppContext2.ThemeManager.Current2().ThemePalette.TableValueDownForeColor;
            transferFeeValueLabel.CustomForeColor = requiredAmountValueLabel.CustomForeColor = transferRateValueLabel.CustomForeColor =
                availableValueLabel.CustomForeColor = resultTransferValueLabel.CustomForeColor = AppContext2.ThemeManager.Current2().ThemePalette.ContentColor;

            buttonPanel.BackColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_ConfirmAreaBackgroundColor;
            buttonPanel.separator.SetTopColor(AppContext2.ThemeManager.Current2().ThemePalette.Window_SeparatorConfirmTopColor);
            buttonPanel.separator.BottomColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_SeparatorConfirmBottomColor;
        }

        #endregion

        #region Localize

        /// <summary>
        /// Called once from the constructor; all texts come from Localizer keys, replacing the
        /// designer's English defaults.
        /// </summary>
        public void Localize()
        {
            cancelButton.Text = Localization.Localizer.GetString("screen.transfer.cancel");
            Text = Localization.Localizer.GetString("screen.transfer.title");
            transferButton.Text = Localization.Localizer.GetString("screen.transfer.exchange");
            AppSettings.ToolTipHelper.ToolTipService().SetHint(usersLookup, Localization.Localizer.GetString("screen.transfer.usersLookup.ToolTip"), false, false);
            AppSettings.ToolTipHelper.ToolTipService().SetHint(usersLookup2, Localization.Localizer.GetString("screen.transfer.usersLookup2.ToolTip"), false, false);
            AppSettings.ToolTipHelper.ToolTipService().SetHint(usersLookup2, Localization.Localizer.GetString("screen.transfer.usersLookup2.ToolTip"), false, false);
            AppSettings.ToolTipHelper.ToolTipService().SetHint(withdrawalNumeric, Localization.Localizer.GetString("screen.transfer.withdrawalNumeric.ToolTip"), false, false);
            fromAccountLabel.Text = Localization.Localizer.GetString("screen.transfer.From account");
            toAccountLabel.Text = Localization.Localizer.GetString("screen.transfer.To account");
            availableLabel.Text = Localization.Localizer.GetString("screen.transfer.Available");
            transferAmountLabel.Text = Localization.Localizer.GetString("screen.transfer.Amount");
            transferFeeLabel.Text = Localization.Localizer.GetString("screen.transfer.Transfer fee");
            requiredAmountLabel.Text = Localization.Localizer.GetString("screen.transfer.Required amount");
            transferRateLabel.Text = Localization.Localizer.GetString("screen.transfer.Transfer rate");
            ResultTransferLabel.Text = Localization.Localizer.GetString("screen.transfer.Result transfer");
            asset2Label.Text = Localization.Localizer.GetString("screen.withdrawal.Asset");
        }

        #endregion

        private void OnTimerTick(object sender, EventArgs e)
        {
            RefreshState();
        }

        /// <summary>
        /// Teardown order: the timer is stopped first so no tick runs RefreshState during teardown,
        /// then the worker, lookups and event subscriptions are released, and _instance is cleared.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            if (timer != null)
            {
                timer.Enabled = false;
                timer.Dispose();
                timer = null;
            }

            if (operationThread != null)
            {
                try
                {
                    // Thread.Abort can throw (on .NET Core it always throws
                    // PlatformNotSupportedException); the empty catch swallows any exception so
                    // closing continues.
                    operationThread.Abort();
                    operationThread = null;
                }
                catch
                {
                }
            }

            if (usersLookup != null)
                usersLookup.Destroy();
            if (usersLookup2 != null)
                usersLookup2.Destroy();
            if (MainForm.Instance != null)
            {
                MainForm.Instance.RepopulateRequested -= OnAccountsChanged;
            }
            // Unregisters the theme handler added in the constructor.
            AppContext2.ThemeManager.Current2().RemoveThemeChangedHandler(new AppContext2.ThemeChangedHandler(ThemeChanged));
            _instance = null;
            base.OnClosed(e);
        }

        /// <summary>
        /// Reloads without an active account, so the source lookup falls back to the demo account
        /// name.
        /// </summary>
        public void OnAccountsChanged(object sender, EventArgs e)
        {
            LoadAccounts();
        }

        /// <summary>
        /// Fills both lookups from AllowedAccounts. The source selects activeAccount by its
        /// ToString, or the demo account name when none is given, and falls back to the first item
        /// when that matches nothing. The destination takes the second item when at least two
        /// exist, so with a single account it gets no selection here.
        /// </summary>
        public void LoadAccounts(Account activeAccount = null)
        {
            var list = AllowedAccounts;
            usersLookup.shapeCheckHandler = false;
            usersLookup.AddItemsWithClear(new List<object>(list), false, null);
            if (activeAccount != null)
                usersLookup.SelectedItems = activeAccount.ToString();
            else
                usersLookup.SelectedItems = Utils.ACCOUNT_TYPE_DEMO_NAME;

            if (usersLookup.SelectedItem == null && usersLookup.Items.Count > 0)
            {
                usersLookup.SelectedIndex = 0;
            }

            usersLookup2.shapeCheckHandler = false;
            usersLookup2.AddItemsWithClear(new List<object>(list), false, null);

            // выбираем второй элемент если он есть.
            if (usersLookup2.Items.Count > 1)
            {
                usersLookup2.SelectedIndex = 1;
            }

            // Both asset combos receive the same assets in the same order, which lets
            // UpdateDataCache copy a selected index from one combo to the other.
            asset1ComboBox.Items.Clear();
            asset2ComboBox.Items.Clear();
            foreach (Asset item in AppContext2.AppContext.CurrentUser().Terminal.DCache.GetAssets())
            {
                asset1ComboBox.Items.Add(new Utils.ComboItem(item.Name, item));
                asset2ComboBox.Items.Add(new Utils.ComboItem(item.Name, item));
            }

            if (asset1ComboBox.Items.Count > 0)
            {
                asset1ComboBox.SelectedIndex = 0;
                asset1ComboBox.Text = asset1ComboBox.Text;
            }
            if (asset2ComboBox.Items.Count > 0)
            {
                asset2ComboBox.SelectedIndex = 0;
                asset2ComboBox.Text = asset2ComboBox.Text;
            }
        }

        //Вычисляет все счета которые может отображать трансфер
        public static List<Account> AllowedAccounts
        {
            // Keeps only accessible accounts that are not master accounts and have the
            // FUNCTION_PART_IN_TRANSFER permission.
            get
            {
                var accs = AccessibleAccounts;

                // Выбираем все возможные счета для страницы Перевод
                var retval = new List<Account>();
                for (var i = 0; i < accs.Count; i++)
                {
                    var isInTransfer = accs[i].DataCache.getFunctionPartInformationPermissionsCache()
                        .IsAllowed("FUNCTION_PART_IN_TRANSFER", accs[i]);
                    // The non-short-circuit & means IsAllowed is still evaluated for master
                    // accounts; the result is the same as with &&.
                    if (!accs[i].IsMasterAccount & isInTransfer)
                        retval.Add(accs[i]);
                }

                return retval;
            }
        }
        // Retrieves slave users and accounts for masters
        public static List<Account> AccessibleAccounts
        {
            // Returns an empty list when the user cannot be resolved or any call throws, because
            // the catch discards the exception and keeps the list built so far.
            get
            {
                var allaccounts = new List<Account>();
                try
                {
                    // write down a copy the current dataCache
                    var dataCache = AppContext2.AppContext.CurrentUser().Terminal.DCache;

                    // write down a copy of the current user
                    var user = AppContext2.AppContext.CurrentUser().Terminal.DCache.User ??
                               AppContext2.AppContext.CurrentUser().GetCurTerminal().User;

                    // Users with FUNCTION_USERSADMIN get the server's slave users and accounts
                    // (only when the data cache exists); everyone else gets their own accounts
                    // sorted by name.
                    if (AppContext2.AppContext.CurrentUser().Terminal
                        .isAllowed("FUNCTION_USERSADMIN", user))
                    {
                        if (dataCache != null)
                            // if the user has user permission he can see all the accounts on the server
                            allaccounts = AppContext2.AppContext.CurrentUser().Terminal.getSlaveUsersAndAccounts(true, true);
                    }
                    else
                    {
                        // if the user does not have user permission he can only see the users beneath
                        allaccounts = new List<Account>(user.Accounts);
                        allaccounts.Sort(new AppContext2.AccountNameComparer());
                    }
                }
                catch
                {
                    // ignored
                }

                return allaccounts;
            }
        }
        // Обновляет UI.
        public void RefreshState()
        {
            // The asset2 selector row is shown only when both accounts are MASTER accounts;
            // AlignPositions also uses this flag to shift the panel.
            bool labelEnabled = asset2 != null && asset1 != null && (asset2.AccountType == AccountType.MASTER && asset1.AccountType == AccountType.MASTER);

            if (asset1 == null || asset1.AccountType != AccountType.MASTER)
                asset1Label.Visible = asset1ComboBox.Visible = false;

            asset2Label.Visible = asset2ComboBox.Visible = labelEnabled;
            // The numeric maximum is the withdrawable amount rounded to the asset's Point digits,
            // and the funds check below compares the required amount against this same maximum.
            if (accountBalance1 != null)
            {
                withdrawalNumeric.SetMaximumValue(Utils.RoundNumber(accountBalance1.AvaliableWithdraw(asset1), accountBalance1.Asset.Point));
                availableValueLabel.Text = accountBalance1.formatTruncatePrice((double)accountBalance1.AvaliableWithdraw(asset1));
            }
            // Checks run in priority order: same account, then an unknown account, then
            // disconnection. Because two nulls are equal, having no accounts at all shows the
            // selectDifAccount message.
            if (asset1 == asset2)
            {
                operationTextLabel.Text = Localization.Localizer.GetString("screen.transfer.selectDifAccount");
                enabled = false;
            }
            else if (asset1 == null || asset2 == null)
            {
                operationTextLabel.Text = Localization.Localizer.GetString("screen.transfer.unavailableUnknownAccount");
                enabled = false;
            }
            else if (AppContext2.AppContext.CurrentUser().GetConnection().IsDisconnected())
            {
                operationTextLabel.Text = Localization.Localizer.GetString("screen.transfer.disconnected");
                enabled = false;
            }
            else
            {
                operationTextLabel.Text = string.Empty;
                enabled = true;
            }

            // here we are... aligning UI
            bool feeEnabled = true;
            bool operationTextEnabled;

            // Figures are recomputed only when both accounts and both balances are resolved;
            // otherwise the labels keep their previous text.
            if (asset1 != null && asset2 != null && accountBalance1 != null && accountBalance2 != null)
            {
                var asset1Name = accountBalance1.Asset.Name;
                var asset2Name = accountBalance2.Asset.Name;

                double fee = 0;
                if (asset1.CommissionPlan.TransferCommisionType != IOrderEntryView.CommissionType.OFF)
                    fee = calcFee();
                // Rate converts one unit of the source asset into the destination asset, less the
                // account's cross-rate markup; for example, a cross price of 1.10 with a markup of
                // 0.01 gives 1.09.
                double rate = AppContext2.AppContext.CurrentUser().Terminal.DCache
                    .CrossPricesCache.GetCrossPrice(accountBalance1.Asset.Name, accountBalance2.Asset.Name, Calendar.PriceType.Default);
                if (asset1.CrossratesPlan != null)
                    rate -= asset1.CrossratesPlan.GetMarkup(accountBalance1.Asset.Name,
                        accountBalance2.Asset.Name, rate);


                // Example: withdrawing 100 with a fee of 2 requires 102 from the source balance.
                double requiredAmount = (double)withdrawalValue + fee;


                feeEnabled = fee != 0;

                ShowFeeUi(feeEnabled);
                transferFeeValueLabel.Text = accountBalance1.formatTruncatePrice(fee);
                requiredAmountValueLabel.Text = accountBalance1.formatTruncatePrice(requiredAmount);

                // For different assets, the text is the rate rounded to 5 places, then the
                // destination name, the localized "per" text and the source name. For example,
                // 0.912345678 with source EUR and destination USD gives "0.91235 USD per EUR".
                if (asset1Name != asset2Name)
                    transferRateValueLabel.Text =
                        string.Format("{0} {1} {2} {3}", Math.Round(rate, 5), asset2Name, Localization.Localizer.GetString("screen.transfer.per"), asset1Name);
                else
                    transferRateValueLabel.Text = "1:1";
                // The destination amount is the entered amount times the rate; the fee is not
                // subtracted from it.
                resultTransferValueLabel.Text = accountBalance2.formatTruncatePrice((double)withdrawalValue * rate);


                // Example: with 100 available, entering 100 with a 2 fee gives 102 > 100, so the
                // button is disabled with the not-enough message.
                if ((decimal)requiredAmount > withdrawalNumeric.GetMaxValue())
                {
                    operationTextLabel.Text = Localization.Localizer.GetString("screen.transfer.not enought for money");
                    enabled = false;
                }
            }


            // Runs after enabled has its final value for this pass, so the button state matches
            // the message shown.
            UpdateControlLayout();
            // конец UI


            operationTextEnabled = true;
            // operationTextEnabled is always true here, so AlignPositions never applies the
            // 17-pixel text offset.
            AlignPositions(labelEnabled, feeEnabled, operationTextEnabled);
        }

        // Вспомогательный метод.
        private void AlignPositions(bool asset2LabelEnabled, bool feeEnabled, bool operationTextEnabled)
        {
            // Each hidden row removes a fixed band: 33 px for the asset2 row, 33 px for the fee
            // row, 17 px for the message. Example: non-master accounts and zero fee put the button
            // panel at y 175, give advancedPanel1 a height of 222 at y 68, and make the form
            // 345x324.
            var asset2LabelOffset = asset2LabelEnabled ? 0 : 33;
            var feeOffset = feeEnabled ? 0 : 33;
            var operationTextOffset = operationTextEnabled ? 0 : 17;

            buttonPanel.Location = new Point(0, 208 - feeOffset);
            advancedPanel1.Height = 255 - (feeEnabled ? 0 : feeOffset + operationTextOffset);
            advancedPanel1.Location = new Point(0, 101 - asset2LabelOffset);



            // requiredAmountLabel
            this.requiredAmountLabel.Location = new Point(requiredAmountLabel.Location.X, 107 - feeOffset);
            // These Y values override those set by ShowFeeUi earlier in the same RefreshState
            // pass, so the final row positions come from here.
            this.requiredAmountValueLabel.Location = new Point(requiredAmountValueLabel.Location.X, 107 - feeOffset);

            // transferRateLabel
            this.transferRateLabel.Location = new Point(transferRateLabel.Location.X, 140 - feeOffset);
            this.transferRateValueLabel.Location = new Point(transferRateValueLabel.Location.X, 140 - feeOffset);

            // resultTransferValueLabel
            this.ResultTransferLabel.Location = new Point(ResultTransferLabel.Location.X, 173 - feeOffset);
            this.resultTransferValueLabel.Location = new Point(resultTransferValueLabel.Location.X, 173 - feeOffset);

            // The fixed width of 345 cuts off the designer's right-hand column (x 441 and beyond),
            // so the asset2 row below is moved into view when shown.
            Size = new Size(345, 390 - asset2LabelOffset - operationTextOffset - feeOffset);

            var controlTop = 0;

            // мы отображаем текстовое поле если выбраны мастер-аккаунты
            if (asset2LabelEnabled)
            {
                // смещение нижнего лейбла вниз
                controlTop += 34;
                // Places the asset2 row at y 77, between the to-account row at y 41 and
                // advancedPanel1.
                this.asset2Label.Location = new Point(20, 43 + controlTop);
                this.asset2ComboBox.Location = new Point(130, 43 + controlTop);
                this.asset2Label.Visible = this.asset2ComboBox.Visible = true;
            }
        }

        // Обновляет значения комбоблоков и аккаунтов dataCache..
        private void UpdateDataCache()
        {
            if (dataCacheUpdating)
                return;

            dataCacheUpdating = true;
            try
            {
                // Returning here still clears dataCacheUpdating through the finally block.
                if (usersLookup.SelectedIndex == -1 || usersLookup2.SelectedIndex == -1)
                    return;

                // Accounts are looked up from the account cache by the lookups' selected text, not
                // by object reference.
                asset1 = AppContext2.AppContext.CurrentUser().Terminal.getAccountCache().GetAccount(usersLookup.SelectedItems);
                asset2 = AppContext2.AppContext.CurrentUser().Terminal.getAccountCache().GetAccount(usersLookup2.SelectedItems);

                // Clearing balances and assets makes RefreshState skip the amount figures until
                // both accounts resolve.
                if (asset1 == null || asset2 == null)
                {
                    accountBalance1 = accountBalance2 = null;
                    asset1Combo = asset2Combo = null;
                    return;
                }

                // Pairing rules: MASTER to SLAVE locks the source asset to the destination's
                // default asset; SLAVE to MASTER locks the destination asset to the source's
                // default asset; MASTER to MASTER makes the source combo follow the destination
                // combo's index; SLAVE to SLAVE changes no combo.
                if (asset1.AccountType != AccountType.SLAVE || asset2.AccountType != AccountType.SLAVE)
                {
                    if (asset1.AccountType == AccountType.MASTER && asset2.AccountType == AccountType.SLAVE)
                    {
                        asset1ComboBox.Enabled = false;
                        Ui2.ComboHelper.SelectItemInCombo(asset1ComboBox, asset2.assetBalanceDefault.Asset);
                        Ui2.ComboHelper.SelectItemInCombo(asset2ComboBox, asset2.assetBalanceDefault.Asset);
                    }
                    else if (asset1.AccountType == AccountType.SLAVE && asset2.AccountType == AccountType.MASTER)
                    {
                        asset2ComboBox.Enabled = false;
                        Ui2.ComboHelper.SelectItemInCombo(asset2ComboBox, asset1.assetBalanceDefault.Asset);
                        Ui2.ComboHelper.SelectItemInCombo(asset1ComboBox, asset1.assetBalanceDefault.Asset);
                    }
                    else if (asset1.AccountType == AccountType.MASTER && asset2.AccountType == AccountType.MASTER)
                    {
                        // If this raises SelectedIndexChanged, the nested UpdateDataCache call
                        // returns at the guard and only RefreshState runs.
                        asset1ComboBox.SelectedIndex = asset2ComboBox.SelectedIndex;
                        asset2ComboBox.Enabled = true;
                        asset1ComboBox.Enabled = false;
                    }
                }


                if (asset1 != null && asset1.AccountType == AccountType.MASTER)
                {
                    Utils.ComboItem item = asset1ComboBox.SelectedItem as Utils.ComboItem;
                    asset1Combo = item != null
                        ? item.value as Asset
                        : null;
                }
                else
                    asset1Combo = null;

                if (asset2 != null && asset2.AccountType == AccountType.MASTER)
                {
                    Utils.ComboItem item = asset2ComboBox.SelectedItem as Utils.ComboItem;
                    asset2Combo = item != null
                        ? item.value as Asset
                        : null;
                }
                else
                    asset2Combo = null;

                // A MASTER account with a chosen asset uses the balance of that asset's name; any
                // other account uses its default balance and records that balance's asset.
                if (asset1 != null && asset1.AccountType == AccountType.MASTER && asset1Combo != null)
                {
                    accountBalance1 = asset1.GetAssetBalanceByName(asset1Combo.Name);
                }
                else if (asset1 != null)
                {
                    accountBalance1 = asset1.assetBalanceDefault;
                    asset1Combo = accountBalance1.Asset;
                }
                else
                {
                    accountBalance1 = null;
                }

                if (asset2 != null && asset2.AccountType == AccountType.MASTER && asset2Combo != null)
                {
                    accountBalance2 = asset2.GetAssetBalanceByName(asset2Combo.Name);
                }
                else if (asset2 != null)
                {
                    accountBalance2 = asset2.assetBalanceDefault;
                    asset2Combo = accountBalance2.Asset;
                }
                else
                {
                    accountBalance2 = null;
                }

                // Decimal places follow the source asset's Point, for example Point 2 gives a step
                // of 0.01; with no balance the amount becomes whole numbers with step 1.
                int Digits = (accountBalance1 != null && accountBalance1.Asset != null) ? accountBalance1.Asset.Point : 0;
                withdrawalNumeric.SetDigits(Digits);
                withdrawalNumeric.SetStepPrecision(1 / (decimal)Math.Pow(10, Digits));
            }
            finally
            {
                dataCacheUpdating = false;
            }
        }

        public bool IsExecuting
        {
            get { return executing; }
            // Disables the whole form while a transfer runs and recomputes the button from the
            // numeric's current value rather than withdrawalValue.
            set
            {
                executing = value;
                base.Enabled = !executing;
                transferButton.Enabled = !executing && enabled && withdrawalNumeric.GetValue() > 0;
            }
        }

        // Высчитывает комиссию
        private double calcFee()
        {
            // The fee currency comes from the commission plan; its cross price to the account's
            // base currency scales the fixed, minimum and maximum fees, with a rate of 1 when the
            // currency is not found.
            Asset feeAsset = asset1.DataCache.GetAsset(asset1.CommissionPlan.TransferCurrencyId);
            var rate = feeAsset != null ? asset1.DataCache.CrossPricesCache.GetCrossPrice(feeAsset.Name, asset1.BaseCurrency, Calendar.PriceType.Default) : 1;
            double fee = 0;
            if (asset1.CommissionPlan.TransferCommisionType == IOrderEntryView.CommissionType.FIXED)
                fee = asset1.CommissionPlan.TransferFixedFee * rate;
            else
            {
                // Example: 1.5% of 1000 is 15; PERC_PLUS_FIACC with a fixed fee of 2 at rate 1
                // gives 17; a minimum of 20 raises it to 20; a maximum of 0 means no cap.
                fee = asset1.CommissionPlan.TransferPercentage * 0.01 * (double) withdrawalValue;
                if (asset1.CommissionPlan.TransferCommisionType == IOrderEntryView.CommissionType.PERC_PLUS_FIACC)
                    fee += asset1.CommissionPlan.TransferFixedFee * rate;
                fee = Math.Max(fee, asset1.CommissionPlan.TransferMinFee * rate);
                if (asset1.CommissionPlan.TransferMaxFee != 0)
                    fee = Math.Min(fee, asset1.CommissionPlan.TransferMaxFee * rate);
            }

            return fee;
        }

        public static void OpenTransferScreen(Account activeAccount = null)
        {
            // A disconnected session blocks only the creation of a new screen; an existing
            // instance is still reloaded and activated.
            if (AppContext2.AppContext.CurrentUser().GetConnection().IsDisconnected() && _instance == null)
            {
                OrderEntry.AdvancedMessageBox.ShowError(Localization.Localizer.GetString("screen.transfer.disconnected"), null);
                return;
            }
            if (_instance != null)
            {
                _instance.LoadAccounts(activeAccount);
                _instance.Activate();
                return;
            }
            _instance = new TransferScreen(activeAccount);

            // Shown modeless, so OpenTransferScreen returns at once and later calls reuse
            // _instance until the form closes.
            _instance.Show();
        }

        // Adjust the height of element if it is necessary
        private void ShowFeeUi(bool isVisible)
        {
            // Repositions rows only on a visibility change, stacking each row 8 px below the
            // previous one. With the designer's fee row at Top 74 and Height 25, visible gives y
            // 107, 140 and 173; hidden gives 74, 107 and 140.
            if (_isFeeShowed == isVisible) return;
            _isFeeShowed = isVisible;
            
            transferFeeLabel.Visible = transferFeeValueLabel.Visible = isVisible;

            var offset = 8;
            var y = isVisible ? transferFeeValueLabel.Bottom + offset : transferFeeValueLabel.Top;
            requiredAmountLabel.Top = requiredAmountValueLabel.Top = y;
            requiredAmountLabel.Update();
            requiredAmountValueLabel.Update();
            y += requiredAmountValueLabel.Height + offset;

            transferRateLabel.Top = transferRateValueLabel.Top = y;
            transferRateLabel.Update();
            transferRateValueLabel.Update();
            y += transferRateValueLabel.Height + offset;

            ResultTransferLabel.Top = resultTransferValueLabel.Top = y;
            ResultTransferLabel.Update();
            resultTransferValueLabel.Update();

        }

        /// <summary>
        /// Source lookup handler; the text argument is ignored because the selection is re-read
        /// from the lookup.
        /// </summary>
        private void ValidateText(string s)
        {
            UpdateDataCache();
            RefreshState(); 
        }


        /// <summary>
        /// Destination lookup handler, identical to ValidateText.
        /// </summary>
        private void ValidateText2(string s)
        {
            UpdateDataCache();
            RefreshState(); 
        }

        private void OnWithdrawValueChanged(object sender, EventArgs e)
        {
            // Rounds the entry to the control's digits and raises it to the minimum. If that
            // changes the value, it is written back and withdrawalValue is left unchanged in this
            // call. For example, with 2 digits an entry of 10.567 is written back as a 2-digit
            // value.
            var value = Utils.RoundNumber(withdrawalNumeric.GetValue(), withdrawalNumeric.GetDigits());
            var minValue = withdrawalNumeric.GetMinValue();
            if (value < minValue)
                value = minValue;

            if (withdrawalNumeric.GetValue() != value)
            {
                withdrawalNumeric.SetValue(value);
            }
            else
            {
                withdrawalValue = withdrawalNumeric.GetValue();
                // Only the button state is updated here; the fee and result labels pick up the new
                // amount on the next RefreshState, which the timer runs within a second.
                UpdateControlLayout();
            }
        }

        // Проверяем что совершать трансакцию можно
        private void UpdateControlLayout()
        {
            // Besides the enabled flag and a positive amount, the numeric must report
            // IsValueChanged before the button can be pressed.
            transferButton.Enabled = !executing &&
                                     enabled &&
                                     withdrawalValue > 0 &&
                                     withdrawalNumeric.IsValueChanged();
        }


        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void transferButton_Click(object sender, EventArgs e)
        {
            // The transfer proceeds only after the user answers Yes in the confirmation dialog for
            // the source account.
            if (ae.DialogService.ShowConfirmYesNoMessage(asset1) != DialogResult.Yes)
            {
                return;
            }

            IsExecuting = true;
            // The amount is passed negated as a boxed double, for example 250 becomes -250.0,
            // which ExecuteTransfer unboxes with (double)b.
            operationThread =
                AppContext2.ThreadPoolHelper.NewThread(new WaitCallback(ExecuteTransfer), -(double)(withdrawalNumeric.GetValue()));
        }

        public void ExecuteTransfer(object b)
        {
            // Reset before the call so that an early return reads as a failure with no log text.
            transferResult = false;
            transferLog = "";
            try
            {
                // Runs on the worker thread; the form is disabled through IsExecuting, so the
                // account and asset fields read below cannot be changed by the user meanwhile.
                double amount = (double)b;

                if (amount == 0)
                    return;
                string result = "";

                // храним копии исходных данных ..
                DataCache dataCache = asset1.DataCache;
                Orders2.AccountQueries queries = dataCache?.getAccountQueries();
                // Without a combo choice, the transfer uses the asset of the source account's
                // default balance.
                Asset ad = asset1Combo ?? asset1.assetBalanceDefault.Asset;

                if (queries != null)
                    result = queries.TransferFundsOverLimitByAsset(asset1, asset2, amount, ad);
                // анализируем является ли результат успешным,
                if (!string.IsNullOrEmpty(result))
                {
                    // Success is recognised only by the substring "accepted" in the server
                    // response; this culture-sensitive search is case-sensitive.
                    transferResult = result.IndexOf("accepted") > -1;
                    transferLog = Utils.OptimizeTag(result);
                }
            }
            catch (Exception ex)
            {
                transferResult = false;
                transferLog = ex.Message;
            }
            // Marshals completion onto the UI thread; the exception path also reaches this call
            // after recording the message.
            BeginInvoke(new Localization.ActionCallback(OnTransferCompleted));
        }

        /// <summary>
        /// Re-enables the form and shows an error only for a failure that produced log text;
        /// success shows nothing here.
        /// </summary>
        public void OnTransferCompleted()
        {
            operationThread = null;
            IsExecuting = false;

            if (!transferResult && !string.IsNullOrEmpty(transferLog))
                WithdrawalForm.ShowResponseError(transferLog, Text);
        }

        /// <summary>
        /// Shared by both asset combos, so a change on either side resolves balances again and
        /// refreshes the figures.
        /// </summary>
        private void comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {

            UpdateDataCache();
            RefreshState(); 
        }

    }
}
