/*
 * Runs a withdrawal dialog. The user picks a non-master account and, for multi-asset accounts, an
 * asset. They then type either the amount to withdraw or the amount that should remain, and the
 * form works out the other value, the fee and the total required. The two numeric handlers share
 * the state in cacheAssetBalance, cachedCommission, finalSum and cachedValue, and use the
 * recursion flag so that writing one numeric does not recompute the other. Selection changes run
 * through RefreshLists, AccountChanged, UpdateExecButton, withdrawlAmountChanges and then
 * StartUpdateTimer, which decides whether Execute is enabled. Execute builds a
 * ReserveWithdrawOperation, sends it on a background thread and marshals the reply back to the UI
 * thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using AccountLookup;
using Connection;
using Controls2;
using Core2;
using DateSelector;
using Instruments2;
using OrderEntry2;
using Resources;
using AdvancedToolTip = Controls2.ToolTipHelper;
using AccountUpdateEventHandler = TradeHistory.AccountsEventHandler;
using com.TalnoNor.Trading.cache.Comissions;
using AccountFilter = Trading.Orders2.OrderFilter;

namespace Screens
{
    /// <summary>
    /// Both constructors are private, so an instance can only come from ShowWindow, which keeps the
    /// single open form in the static instance field.
    /// </summary>
    [ScreenName("WithdrawalOperationScr")]
    public class WithdrawalOperationForm : AdvancedForm, ILocalizable, IThemeable
    {
        /// <summary>
        /// Balance whose asset RefreshLists preselects in the asset combo; when it is null the
        /// first asset is selected.
        /// </summary>
        private AssetBalance defaultAssetBalance;
        /// <summary>
        /// The open form, or null. OnClosed clears it so that the next ShowWindow builds a new
        /// form.
        /// </summary>
        private static WithdrawalOperationForm instance;
        private Account account;
        /// <summary>
        /// Asset that the withdrawal applies to. It is null for accounts that are not multi-asset,
        /// unless the asset is fixed through the SelectedAsset localization key.
        /// </summary>
        private Asset selectedAsset;
        /// <summary>
        /// Balance that every limit, fee and label is computed from. It is null when no account is
        /// selected, and then UpdateExecButton does nothing.
        /// </summary>
        private AssetBalance cacheAssetBalance;
        /// <summary>
        /// Commission plan read by both fee calculators. Only usersLookup_SelectedAccounts sets it,
        /// so it follows the account picked in the lookup.
        /// </summary>
        private CommissionPlan cachedCommission;
        /// <summary>
        /// Amount plus fee. StartUpdateTimer compares it with the withdrawal-available balance to
        /// enable Execute and show the error text.
        /// </summary>
        private decimal finalSum;
        /// <summary>
        /// Set while one numeric handler writes the other numeric, so that the triggered
        /// ValueChanged handler returns without recomputing.
        /// </summary>
        private bool recursion;
        /// <summary>
        /// Last value read from withdrawalNumeric. The amount getter returns it, and
        /// withdrawlAmountChanges refreshes it before its recursion check so that it stays in step
        /// even during recursion.
        /// </summary>
        private decimal cachedValue;
        /// <summary>
        /// Time of the last accepted Execute click, used to throttle repeated clicks.
        /// </summary>
        private DateTime lastExecuteTime;
        /// <summary>
        /// Thread running ExecuteOperation for the latest request; a new click aborts it before
        /// starting another.
        /// </summary>
        private Thread backgroundCommandThread;
        private IContainer components = null;

        private AdvancedLabel accountLabel;
        private AdvancedControls.NumericControl withdrawalNumeric;
        private AdvancedControls.NumericControl avaliableNumeric;
        private AdvancedLabel marginTitleLabel;
        private AdvancedLabel amountLabel;
        private AdvancedLabel avaliableLabel;
        private AdvancedLabel marginLabel;
        private AdvancedButton executeButton;
        private AdvancedButton cancelButton;
        private AccountLookup2 usersLookup;
        private AdvancedComboBox asset1ComboBox;
        private AdvancedLabel asset1Label;
        private Controls2.ColoredPanel buttonsPanel;
        private Controls2.ColoredPanel middlePanel;
        private Controls2.ColoredPanel withdrawalFeePanel;
        private AdvancedLabel feeTitleLabel;
        private AdvancedLabel requiredAmountTitleLabel;
        private AdvancedLabel feeLabel;
        private AdvancedLabel requiredAmountLabel;
        private AdvancedLabel errorTextLabel;

        private WithdrawalOperationForm()
        {
            // Seeding this with the current server time means that clicks within the throttle
            // window right after the form opens are ignored.
            lastExecuteTime = Utils.ServerTime;

            this.InitializeComponent();

            asset1ComboBox.AutoComplete = true;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            withdrawalNumeric.ControlStyleChangeable = true;
            avaliableNumeric.ControlStyleChangeable = true;
            isDrawCaptionSeparator = true;
            executeButton.Focus();
            Localize();
            ThemeChanged();
            HelpTopic = @"WithdrawalOperation.helpIndex";

            usersLookup.MaximumSize = System.Drawing.Size.Empty;
            usersLookup.Width = 185;
        }
        
        /// <summary>
        /// Selects the account and asset first, then subscribes to account updates and to MainForm
        /// repopulation, so that both the account list and the limits stay current. Dispose removes
        /// both subscriptions.
        /// </summary>
        private WithdrawalOperationForm(AppContext app, Account activeAccount = null, AssetBalance selectedAsset = null)
            : this()
        {
            SetAccount(activeAccount, selectedAsset);
            usersLookup.UseAllItem = false;
            usersLookup.AllowMultySelect = false;
            usersLookup.ForceShow = true;

            global::Charting.UserSession.Current.SubscribeAccountUpdated(new AccountUpdateEventHandler(AccountsListUpdated));
            MainForm.Instance.Repopulated += new EventHandler(RefreshLists);
        }

        /// <summary>
        /// Устанавливает аккаунт, который будет выбран по умолчанию
        /// </summary>
        /// <param name="account"></param>
        /// <param name="assetBalance"></param>
        public void SetAccount(Account account, AssetBalance assetBalance)
        {
            // Stored before RefreshLists runs, because RefreshLists reads it to choose the asset
            // index.
            defaultAssetBalance = assetBalance;
            // The account is passed as the sender, and RefreshLists selects it when it is an
            // Account. A null account falls through to Utils.selectedAccountId or to the first
            // item.
            RefreshLists(account, null);
        }

        /// <summary>
        /// Rebuilds the asset combo and the account lookup, restores the selections and finishes
        /// with AccountChanged so that the balance and numerics match the new selection.
        /// MainForm.Repopulated also calls it, with a non-Account sender.
        /// </summary>
        public void RefreshLists(object sender, EventArgs e)
        {
            asset1ComboBox.Items.Clear();

            List<Asset> assets = new List<Asset>(global::Charting.UserSession.Current.DCache.GetAssets());
            foreach (Asset asset in assets)
            {
                asset1ComboBox.Items.Add(new Utils.ComboItem(asset.Name, asset));
            }

            if (asset1ComboBox.Items.Count > 0)
            {
                // List.IndexOf returns -1 when the default balance's asset is not in the list,
                // which leaves the combo with no selection.
                asset1ComboBox.SelectedIndex = defaultAssetBalance != null ? assets.IndexOf(defaultAssetBalance.Asset) : 0;
            }

            List<Account> acs = TransferForm.VisibleAccounts;
            List<Account> acl = new List<Account>();
            for(int i=0; i < acs.Count; i++)
            {
                // Master accounts are left out, so they can never be chosen for withdrawal here.
                if(!acs[i].IsMasterAccount)
                    acl.Add(acs[i]);
            }

            usersLookup.AddItems(acl, false, null,true);
            if (usersLookup.Items.Count > 0)
            {
                if (sender is Account)
                {
                    usersLookup.SelectedItem = sender as Account;
                }
                else if (Utils.selectedAccountId != null)
                {
                    Account account = global::Charting.UserSession.Current.ClientInformation.GetAccountById(Utils.selectedAccountId);
                    if (account != null)
                       usersLookup.SelectedItems = (account.ToList());
                }
                

                // If neither the sender nor the globally selected account matched an item, falls
                // back to the first account.
                if (usersLookup.SelectedIndex == -1)
                    usersLookup.SelectedIndex = 0;

            }

            AccountChanged();
        }

        /// <summary>
        /// If user changes theme - recalculate colors for requests
        /// </summary>
        public override void ThemeChanged()
        {

            base.ThemeChanged();
            // Theme colours are reapplied here because ThemeChanged also runs from the constructor
            // before any theme switch. The error label takes the table's down colour.
            marginLabel.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
            BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            buttonsPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_ConfirmAreaBackgroundColor;
            buttonsPanel.Borders.TopColor = AppContext2.Instance.ThemeColors.Colors.Window_SeparatorConfirmTopColor;
            buttonsPanel.Borders.BottomColor = AppContext2.Instance.ThemeColors.Colors.Window_SeparatorConfirmBottomColor;

            errorTextLabel.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.TableValueDownForeColor;

            avaliableNumeric.ThemeChanged();
            withdrawalNumeric.ThemeChanged();
            // usersLookup is null after Dispose, so the null-conditional call skips it.
            usersLookup?.ThemeChanged();

        }

        /// <summary>
        /// Refresh form content after change language
        /// </summary>
        public void Localize()
        {
            accountLabel.Text = Charting.Localization2.Translate("screen.withdrawal.account");
            marginTitleLabel.Text = Charting.Localization2.Translate("screen.withdrawal.Availible funds:");
            amountLabel.Text = Charting.Localization2.Translate("screen.withdrawal.Withdraws");
            avaliableLabel.Text = Charting.Localization2.Translate("screen.withdrawal.Remains");
            executeButton.Text = Charting.Localization2.Translate("screen.withdrawal.Withdraw");
            cancelButton.Text = Charting.Localization2.Translate("screen.withdrawal.Cancel");
            Text = Charting.Localization2.Translate("screen.withdrawal.ReservedWithdrawal");
            asset1Label.Text = Charting.Localization2.Translate("screen.withdrawal.Asset");
            feeTitleLabel.Text = Charting.Localization2.Translate("screen.withdrawal.Fee");
            requiredAmountTitleLabel.Text = Charting.Localization2.Translate("screen.withdrawal.RequiredAmount");
            
            usersLookup?.Localize();

            // Tooltips are set here rather than in the designer so that they are re-translated on
            // every language change.
            Forms2.ToolTipService.Instance().SetToolTip(usersLookup, Charting.Localization2.Translate("screen.withdrawal.usersLookup.ToolTip"), false, false);
            Forms2.ToolTipService.Instance().SetToolTip(avaliableNumeric, Charting.Localization2.Translate("screen.withdrawal.avaliableNumeric.ToolTip"), false, false);
            Forms2.ToolTipService.Instance().SetToolTip(withdrawalNumeric, Charting.Localization2.Translate("screen.withdrawal.withdrawalNumeric.ToolTip"), false, false);


        }


        public static void ShowWindow(Account activeAccount = null, AssetBalance selectedAsset = null)
        {
            // A new form is refused in disconnected mode, but an already open form is still
            // retargeted and activated.
            if (AppContext.Instance.ClientInformation.IsClientInDisconnectedMode() && instance == null)
            {
                AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("screen.transfer.disconnected"), null);
                return;
            }

            if (instance != null)
            {
                // An open form is reused: SetAccount reselects the account and asset and resets
                // the amount through AccountChanged.
                instance.SetAccount(activeAccount, selectedAsset);
                instance.Activate();
            }
            else
            {
                instance = new WithdrawalOperationForm(AppContext.Instance, activeAccount, selectedAsset);
                instance.isDrawCaptionSeparator = true;
                instance.Show();
            }

        }
        protected override void OnClosed(EventArgs e)
        {
            instance = null;
            base.OnClosed(e);
        }


        /// <summary>
        /// Action on choosing another client or asset
        /// </summary>
        /// <param name="accounts"></param>
        private void usersLookup_SelectedAccounts(List<Account> accounts)
        {
            // Reads the lookup's own SelectedItems rather than the accounts argument, and takes
            // the first one.
            account = Account.GetFirstAccount(usersLookup.SelectedItems);
            // Caches the commission plan used by both fee calculators.
            cachedCommission = account.CommissionPlan;
            AccountChanged();
        }

        /// <summary>
        /// Works out which asset and balance the form acts on, shows or hides the asset row, sets
        /// the decimal places and step of both numerics, and then resets the amount through
        /// UpdateExecButton(true).
        /// </summary>
        private void AccountChanged()
        {
            // The asset section applies only to multicurrency accounts (AccountType.MultiAsset; SingleCCY is the one-currency kind).
            bool assetSectionVisible = account != null && account.AccountType == AccountType.MultiAsset;
            // When this key is hidden, its English translation is used as an asset name, and a
            // matching asset is fixed as the withdrawal asset with the combo hidden.
            var assetStr = assetSectionVisible && Localizer.IsHidden("screen.withdrawal.SelectedAsset") ? Charting.Localization2.TranslateIn("screen.withdrawal.SelectedAsset", "en") : null;
            Asset assetToWithdraw = null;
            if (!string.IsNullOrEmpty(assetStr))
            {
                foreach (Asset asset in global::Charting.UserSession.Current.DCache.GetAssets())
                {
                    if (asset.Name == assetStr)
                    {
                        assetToWithdraw = asset;
                        break;
                    }
                }
            }
            // The combo is shown only for a multi-asset account whose asset was not fixed through
            // the localization key.
            var isAssetComboBoxVisible = assetSectionVisible && assetToWithdraw == null;

            if (isAssetComboBoxVisible)
            {
                var selectedItem = asset1ComboBox.SelectedItem as Utils.ComboItem;
                selectedAsset = selectedItem != null ? selectedItem.value as Asset : null;
            }
            else
            {
                selectedAsset = assetToWithdraw;
            }

            RefreshVisualElements(isAssetComboBoxVisible);


            if (assetSectionVisible && selectedAsset != null)
            {
                cacheAssetBalance = account.GetAssetBalanceByName(selectedAsset.Name);
            }
            else if (account != null)
            {
                // Accounts that are not multi-asset, or have no asset chosen, fall back to the
                // account's default balance.
                cacheAssetBalance = account.assetBalanceDefault;
            }
            else
            {
                cacheAssetBalance = null;
            }

            if (cacheAssetBalance != null)
            {
                // Remaining equals withdrawal-available minus the current amount. For example,
                // with 500 available and an amount of 120 the remaining field becomes 380, clamped
                // to the numeric's range.
                avaliabeValue = (decimal)cacheAssetBalance.GetWithdrawalAvailable() - amount;
                avaliableNumeric.SetDecimalPlaces(cacheAssetBalance.Asset.Point);
                withdrawalNumeric.SetDecimalPlaces(cacheAssetBalance.Asset.Point);
                avaliableNumeric.SetIncrement((decimal)cacheAssetBalance.Asset.MinChange);
                withdrawalNumeric.SetIncrement((decimal)cacheAssetBalance.Asset.MinChange);
                // Ties the withdrawal numeric's multiplier reference value to the asset's minimum
                // price change.
                withdrawalNumeric.XMultiplierReferenceValue = (decimal)cacheAssetBalance.Asset.MinChange;
            }
            else
            {
                avaliabeValue = Decimal.Zero;
                // Without a balance both numerics fall back to two decimals and a 0.01 step.
                avaliableNumeric.SetDecimalPlaces(2);
                withdrawalNumeric.SetDecimalPlaces(2);
                avaliableNumeric.SetIncrement(0.01m);
                withdrawalNumeric.SetIncrement(0.01m);
            }

            // Passing true zeroes the amount, so every account or asset change starts a fresh
            // entry.
            UpdateExecButton(true);

        }

        /// <summary>
        /// Функция обрабатывает изменения счетов в платформе
        /// </summary>
        void AccountsListUpdated(TradeHistory.DataCache2 sender, object[] accounts)
        {
            // Returns if the numeric is gone or not yet created, because BeginInvoke needs a
            // window handle.
            if (withdrawalNumeric == null || !withdrawalNumeric.Created) return;

            if (withdrawalNumeric.InvokeRequired)
            {
                // Account updates can arrive off the UI thread, so the handler re-posts itself to
                // the UI thread with the same arguments.
                withdrawalNumeric.BeginInvoke(new AccountUpdateEventHandler(AccountsListUpdated), new object[] { sender, accounts });
                return;
            }
            
            for (int i = 0; i < accounts.Length; i++)
            {
                if ((Account)accounts[i] == account)
                {
                    // Only the selected account matters. Passing false refreshes the limits and
                    // the available label without clearing what the user typed.
                    UpdateExecButton(false);
                }
            }
        }
        /// <summary>
        /// Despite their names, assetPanelHeight and feePanelHeight hold how much to shrink the
        /// designer layout. Each is 0 when its section is visible. For example, if the asset row is
        /// hidden with a 25-pixel combo and the fee panel is hidden with its 58-pixel height, the
        /// values are 33 and 73. The buttons then move to 266-73-33 = 160 and the form height
        /// becomes 333-73-0-33 = 227.
        /// </summary>
        private void RefreshVisualElements(bool isAssetVisible)
        {
            // The fee panel is shown only when the account's commission plan has a non-zero
            // withdrawal commission type.
            bool feeTypeIsNotNone = account != null && account.CommissionPlan.WithdrawalCommisionType != 0;
            int assetPanelHeight = isAssetVisible ? 0 : asset1ComboBox.Height + 8;
            int feePanelHeight = feeTypeIsNotNone ? 0 : withdrawalFeePanel.Size.Height + 15;
            int errorTextPanelHeight = 0;

            errorTextLabel.Visible = !string.IsNullOrEmpty(errorTextLabel.Text);
            withdrawalFeePanel.Visible = feeTypeIsNotNone;
            asset1ComboBox.Visible = isAssetVisible;
            asset1Label.Visible = isAssetVisible;
            // The constants 184, 266, 51, 82 and 333 are the designer positions and sizes in
            // InitializeComponent; the offsets are always subtracted from those base values.
            withdrawalFeePanel.Location = new Point(withdrawalFeePanel.Location.X, 184 - assetPanelHeight);
            buttonsPanel.Location = new Point(0, 266 - feePanelHeight - assetPanelHeight);
            buttonsPanel.Height = 51 - errorTextPanelHeight;
            middlePanel.Location = new Point(middlePanel.Location.X, 82 - assetPanelHeight);
            Height = 333 - feePanelHeight - errorTextPanelHeight - assetPanelHeight;
        }

        /// <summary>
        /// Clamps the value into [min, max]. For example, 150 with bounds 0 and 100 gives 100, and
        /// -5 gives 0.
        /// </summary>
        private decimal NormalizeValueForNumeric(decimal value, decimal min, decimal max)
        {
            return Math.Min(Math.Max(value, min), max);
        }

        /// <summary>
        /// The setter writes the clamped value into withdrawalNumeric and ignores any exception
        /// from the control. The getter returns cachedValue, which withdrawlAmountChanges copies
        /// from the control.
        /// </summary>
        private decimal amount
        {
            get
            {
                return cachedValue;
            }
            set
            {
                try
                {
                    withdrawalNumeric.Value = NormalizeValueForNumeric(value, withdrawalNumeric.Minimum, withdrawalNumeric.Maximum);
                }
                catch (Exception)
                {

                }
            }
        }
        /// <summary>
        /// Maps to avaliableNumeric: the getter reads the control directly, and the setter clamps
        /// to its range and ignores exceptions.
        /// </summary>
        private decimal avaliabeValue
        {
            get
            {
                return avaliableNumeric.Value;
            }
            set
            {
                try
                {
                    avaliableNumeric.Value = NormalizeValueForNumeric(value, avaliableNumeric.Minimum, avaliableNumeric.Maximum);
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Despite its name, this starts no timer. It recomputes Execute's enabled state and the
        /// error text from the current amount, finalSum and balance.
        /// </summary>
        private void StartUpdateTimer()
        {
            var cachedAvailable = cacheAssetBalance != null ? (decimal)cacheAssetBalance.GetWithdrawalAvailable() : Decimal.Zero;
            if (cacheAssetBalance != null)
            {
                // Execute needs the reserve-withdrawal function right, a non-zero amount, both
                // numerics valid, and available funds covering amount plus fee. For example, with
                // 100 available, an amount of 98 and a fee of 3, finalSum is 101, so the button is
                // disabled and the error is shown.
                executeButton.Enabled = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_RESERVER_WITHDRAWAL") &&
                    amount != Decimal.Zero && withdrawalNumeric.CorrectValue && avaliableNumeric.CorrectValue && cachedAvailable >= finalSum;
            }
            else
            {
                executeButton.Enabled = false;
            }

            // The error appears whenever finalSum exceeds available funds, even when the button is
            // already disabled for another reason.
            if (cachedAvailable < finalSum)
                errorTextLabel.Text = Charting.Localization2.Translate("screen.withdrawal.errorLabel");
            else
                errorTextLabel.Text = string.Empty;
            errorTextLabel.Visible = !string.IsNullOrEmpty(errorTextLabel.Text);
        }

        /// <summary>
        /// Sets both numerics' maximum and the available label from the balance, then refreshes the
        /// button state. When resetSelectedWithdraw is true it also zeroes the amount. Any
        /// exception is swallowed.
        /// </summary>
        private void UpdateExecButton(bool resetSelectedWithdraw)
        {
            try
            {
                if (cacheAssetBalance == null) return;

                // Both fields share one upper bound: the withdrawal-available balance cut to the
                // asset's Point decimals by Utils.Truncate.
                avaliableNumeric.Maximum = withdrawalNumeric.Maximum = (decimal)(Utils.Truncate(cacheAssetBalance.GetWithdrawalAvailable(), cacheAssetBalance.Asset.Point));

                marginLabel.Text = cacheAssetBalance.formatTruncatePrice(cacheAssetBalance.GetWithdrawalAvailable());

                StartUpdateTimer();

                if (resetSelectedWithdraw)
                {
                    amount = Decimal.Zero;
                    // Called directly, so the fee, required amount and remaining are recomputed
                    // even when the amount was already zero.
                    withdrawlAmountChanges(null, null);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// User changes the amount that remains after the withdrawal
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void avaliableNumeric_ValueChanged(object sender, EventArgs e)
        {
            // Computes the withdrawal amount backwards from the remaining value the user entered,
            // so that amount + fee + remaining = available.
            if (recursion || account == null)
                return;

            bool oldRecursion = recursion;
            try
            {
                decimal value = Utils.RoundUp(avaliableNumeric.Value, avaliableNumeric.DecimalPlaces);
                if (value < avaliableNumeric.Minimum)
                    value = avaliableNumeric.Minimum;

                // After rounding, a changed value is written back and the method returns. The
                // write re-raises ValueChanged, and the second pass works with the rounded value.
                if (avaliableNumeric.Value != value)
                {
                    avaliableNumeric.Value = value;
                    return;
                }

                // Set before writing amount, so that withdrawlAmountChanges only caches the new
                // value and does not compute the fee the other way round.
                recursion = true;
                double fee = CalculateFeeWithdrawalWithRevd();
                feeLabel.Text = cacheAssetBalance.formatTruncatePrice(fee);
                // For example, with 1000 available, 898 remaining and a fee of 2, the amount
                // becomes 100 and finalSum becomes 102.
                amount = (decimal)cacheAssetBalance.GetWithdrawalAvailable() - avaliabeValue - (decimal)fee;
                finalSum = amount + (decimal)fee;
                requiredAmountLabel.Text = cacheAssetBalance.formatTruncatePrice((double)finalSum);
                StartUpdateTimer();
            }
            catch (Exception exc)
            {
                Utils.LogException(exc);
            }
            // Restores the flag's earlier value rather than clearing it, so an outer caller that
            // set recursion keeps it set.
            recursion = oldRecursion;
        }

        /// <summary>
        /// Расчёт комиссии при "чистом" выводе
        /// </summary>
        /// <returns></returns>
        private double CalculateFeeCleanWithdrawal()
        {
            // Computes the fee from the amount being withdrawn, using cachedCommission. Fixed and
            // minimum/maximum fees are converted into the account currency with the bid
            // cross-rate, and the rate falls back to 1 when the asset or cross-rate is missing.
            if (cachedCommission.WithdrawalCommisionType == WithdrawalCommisionType.None)
                return 0;

            Asset accountCommissionAsset = account.DataCache?.FindAsset(cachedCommission.WithdrawalCurrencyId);
            //Cross-rate for commission
            double currencyRate = accountCommissionAsset == null ? 1 : account.DataCache?.CrossRates.GetCrossPrice(accountCommissionAsset.Name, account.Currency, PriceSource2.Bid, RateMode.Default, null, null) ?? 1;
            
            double result = 0;
            if (cachedCommission.WithdrawalCommisionType == WithdrawalCommisionType.Fix)
            {
                result = cachedCommission.WithdrawalFixedFee * (double)currencyRate;
            
            }
            else
            {
                // For example, a 2% fee on an amount of 100 gives 2. PercentAndFix adds the fixed
                // fee, say 1, which gives 3. The result is then raised to the minimum fee and,
                // only when the maximum is non-zero, capped at it.
                var percentRes = cachedCommission.WithdrawalPercentage * 0.01 * (double)(double)amount;
                
                if (cachedCommission.WithdrawalCommisionType == WithdrawalCommisionType.PercentAndFix)
                    percentRes += cachedCommission.WithdrawalFixedFee * (double)currencyRate;
                
                result = Math.Max(percentRes, cachedCommission.WithdrawalMinFee * (double)currencyRate);
                if (cachedCommission.WithdrawalMaxFee != 0)
                    result = Math.Min(result, cachedCommission.WithdrawalMaxFee * (double)currencyRate);
            }
            return result;
        }

        /// <summary>
        /// Расчет комиссии от введённого значения суммы вывода с ревдом
        /// </summary>
        /// <returns></returns>
        private double CalculateFeeWithdrawalWithRevd()
        {
            if (cachedCommission.WithdrawalCommisionType == WithdrawalCommisionType.None)
                return 0;
            Asset accountCommissionAsset = account.DataCache?.FindAsset(cachedCommission.WithdrawalCurrencyId);
            //Cross-rate for commission
            double currencyRate = accountCommissionAsset == null ? 1 : account.DataCache?.CrossRates.GetCrossPrice(accountCommissionAsset.Name, account.Currency, PriceSource2.Bid, RateMode.Default, null, null) ?? 1;
            
            double result = 0;
            if (cachedCommission.WithdrawalCommisionType == WithdrawalCommisionType.Fix)
            {
                result = cachedCommission.WithdrawalFixedFee * (double)currencyRate;
            }
            else
            {
                var perWithdrawal= 0.0;
                if (cachedCommission.WithdrawalCommisionType == WithdrawalCommisionType.Percent)
                {
                    // For example, with 1000 available, 898 remaining and 2%, D is 102 and the fee
                    // is 102*0.02/1.02 = 2, which leaves an amount of 100; a 2% fee on 100 is
                    // again 2.
                    perWithdrawal = (cacheAssetBalance.GetWithdrawalAvailable()  - (double)avaliabeValue) * cachedCommission.WithdrawalPercentage * 0.01 / (1 + cachedCommission.WithdrawalPercentage * 0.01);
                }
                else
                {
                    // Any type other than None, Fix or Percent, such as PercentAndFix, takes the
                    // fixed part F out first: fee = (D-F)*p/(1+p) + F. For example, with D = 105,
                    // F = 3 and 2%, the fee is 2 + 3 = 5 and the amount is 100.
                    perWithdrawal = (cacheAssetBalance.GetWithdrawalAvailable() - (double)avaliabeValue - cachedCommission.WithdrawalFixedFee * (double)currencyRate) * cachedCommission.WithdrawalPercentage
                    * 0.01 / (1 + cachedCommission.WithdrawalPercentage * 0.01) + cachedCommission.WithdrawalFixedFee * (double)currencyRate;
                }
                result = Math.Max(cachedCommission.WithdrawalMinFee * (double)currencyRate, perWithdrawal);
                if (cachedCommission.WithdrawalMaxFee != 0)
                    result = Math.Min(result, cachedCommission.WithdrawalMaxFee * (double)currencyRate);

            }
            return result;
        }

        private void withdrawlAmountChanges(object sender, EventArgs e)
        {
            // Cached before the recursion check, so that the amount getter tracks the control even
            // when the other handler drives this write.
            cachedValue = withdrawalNumeric.Value;

            if (recursion || account == null)
                return;
            try
            {
                // The rounding and write-back follow the same pattern as in
                // avaliableNumeric_ValueChanged: a changed value is written back and the handler
                // runs again with it.
                decimal value = Utils.RoundUp(withdrawalNumeric.Value, withdrawalNumeric.DecimalPlaces);
                if (value < withdrawalNumeric.Minimum)
                    value = withdrawalNumeric.Minimum;

                if (withdrawalNumeric.Value != value)
                {
                    withdrawalNumeric.Value = value;
                    return;
                }

                recursion = true;
                double fee = CalculateFeeCleanWithdrawal();
                feeLabel.Text = cacheAssetBalance.formatTruncatePrice(fee);
                finalSum = amount + (decimal)fee;
                requiredAmountLabel.Text = cacheAssetBalance.formatTruncatePrice((double)finalSum);
                // The remaining field becomes available minus the amount and fee. This write fires
                // avaliableNumeric_ValueChanged, which returns at once because recursion is set.
                avaliabeValue = (decimal)cacheAssetBalance.GetWithdrawalAvailable() - amount - (decimal)fee;
                StartUpdateTimer();

            }
            catch (Exception exc)
            {
                Utils.LogException(exc);
            }
            // Clears the flag on exit, including after a caught exception.
            recursion = false;
        }

        #region Buttons
        private void CloseForm()
        {
            // Unsubscribes before closing; Dispose repeats the unsubscription and also detaches
            // from MainForm.Repopulated.
            global::Charting.UserSession.Current.UnsubscribeAccountUpdated(new AccountUpdateEventHandler(AccountsListUpdated));
            Close();
        }

        private decimal GetCropedAmount()
        {
            // Sum which user wants to withdrawal
            return amount;
        }

        /// <summary>
        /// True once the amount is zero. TimerShit uses it as the condition for ending its wait,
        /// for example after a successful Execute has reset the input.
        /// </summary>
        private bool IsFinalSumRounded()
        {
            return GetCropedAmount() == Decimal.Zero;
        }

        private void executeButton_Click(object sender, EventArgs e)
        {
            // A refused foreign-account confirmation returns before the button is disabled or the
            // throttle time is touched.
            if (!AccountFilter.ConfirmForeignAccount(account))
                return;

            // The button is disabled before the throttle check, so a throttled click also leaves
            // it disabled until StartUpdateTimer recomputes its state.
            executeButton.Enabled = false;


            // Prevent a lot functions running
            if ((Utils.ServerTime.Ticks - lastExecuteTime.Ticks) < 2 * Utils.FIVE_SECONDS)
                return;

            // The throttle time advances only for clicks that pass the check.
            lastExecuteTime = Utils.ServerTime;

            try
            {
                // Sum which user wants to withdrawal
                decimal _sum = GetCropedAmount();
                if (_sum == Decimal.Zero)
                    return;

                // The sum is captured above before the input is reset. Resetting the numeric fires
                // withdrawlAmountChanges, which updates cachedValue and the fee labels.
                withdrawalNumeric.Value = withdrawalNumeric.Minimum;
                var dCache = account.DataCache;
                // The request is built only when the account's data cache, its client information
                // and its operation type are all present; otherwise the click only resets the
                // input.
                if (dCache!= null && dCache.ClientInformation != null && dCache.ClientInformation.OperationType != null)
                {
                    ReserveWithdrawOperation withdroperation = new ReserveWithdrawOperation();
                    withdroperation.OperationTypeId = 3;
                    withdroperation.AccountID = account.AccountId;
                    // The transfer amount is sent as a negative number: a sum of 100 becomes -100.
                    withdroperation.TransferAmount = decimal.Zero - _sum;
                    // Notes are always composed in English, whatever the UI language, from the
                    // formatted sum and the account.
                    withdroperation.Notes = Charting.Localization2.TranslateIn("screen.withdrawal.Withdrawal", "en") + " " + (selectedAsset != null ? selectedAsset.formatTruncatePrice((double)_sum) : account.formatTruncatePrice((double)_sum))
                      + " " + Charting.Localization2.TranslateIn("screen.withdrawal.from", "en") + " " + account;
                    // An asset id is attached only for multi-asset accounts that have a selected
                    // asset.
                    if (selectedAsset != null && account.AccountType == AccountType.MultiAsset)
                        withdroperation.AssetID = selectedAsset.Id;
                    try
                    {
                        if (backgroundCommandThread != null)
                        {
                            backgroundCommandThread.Abort();
                            backgroundCommandThread = null;
                        }
                    }
                    catch
                    {
                    }


                    // The request runs off the UI thread so that the form stays responsive while
                    // the server answers.
                    backgroundCommandThread = ThreadPool2.StartThread(new WaitCallback(ExecuteOperation), withdroperation);
                }
            }
            catch (Exception exc)
            {
                Utils.LogException(exc);

            }
        }

        /// <summary>
        /// Runs on the background thread. It sends the request through the session's data cache,
        /// not the account's, and then passes the operation to OnOperationResponse.
        /// </summary>
        public void ExecuteOperation(object obj)
        {
            try
            {
                ReserveWithdrawOperation operation = obj as ReserveWithdrawOperation;
                if (operation == null) return;


                if (global::Charting.UserSession.Current.DCache != null)
                {
                    global::Charting.UserSession.Current.DCache.SendReserveWithdrattRequest(operation);
                }

                OnOperationResponse(operation);
            }
            catch (Exception exc)
            {
                Utils.LogException(exc);
            }
        }
        /// <summary>
        /// Handles a Hashtable reply. Any other object is ignored, and the rest runs on the UI
        /// thread through BeginInvoke on executeButton.
        /// </summary>
        public void OnOperationResponse(object obj)
        {
            try
            {
                Hashtable hashTable = obj as Hashtable;
                if (hashTable == null) return;

                if (executeButton.InvokeRequired)
                {
                    executeButton.BeginInvoke(new WaitCallback(OnOperationResponse), new object[] { obj });
                    return;
                }

                string responce = "";
                if (hashTable.ContainsKey("responce"))
                {
                    responce = (string)hashTable["responce"];
                }

                // A missing or empty "responce" entry counts as success; otherwise success
                // requires "accepted" somewhere in the text.
                bool result = true;
                if (!string.IsNullOrEmpty(responce))
                    result = responce.IndexOf("accepted") > -1;


                if (result == false)
                {
                    // On failure the button state is recomputed before the message box opens, and
                    // the limits are refreshed afterwards without clearing the input.
                    StartUpdateTimer();
                    WithdrawalOperationForm.ShowResponseMessage(responce, Text);
                    UpdateExecButton(false);
                }
                else
                {
                    // On success a background wait is queued to recompute the button later.
                    // UpdateExecButton runs with recursion set, so that any value changes from the
                    // new maximum do not recompute fees.
                    ThreadPool2.QueueUserWorkItem(new WaitCallback(TimerShit), null);
                    recursion = true;
                    UpdateExecButton(false);
                    recursion = false;
                }
            }
            catch (Exception exc)
            {
                Utils.LogException(exc);
            }
        }

        /// <summary>
        /// Maps a server reply to a message. Known fragments are checked in order and the first
        /// match wins; any other non-empty reply is shown through Utils.FormatServerMessage, or raw
        /// when that returns empty. An empty reply gets the generic UnableToBlock text. It is
        /// static, so it can be used without a form.
        /// </summary>
        static public void ShowResponseMessage(string responce, string text)
        {
            if (responce != "")
            {
                if (responce.Contains("wrong_sum"))
                {
                    AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("screen.withdrawal.error.WrongSum"), text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
                    return;
                }
                if (responce.Contains("operation.not_enough_blocked"))
                {
                    AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("screen.withdrawal.error.not_enough_blocked"), text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
                    return;
                }
                if (responce.Contains("operation.not_enough_balance"))
                {
                    AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("screen.withdrawal.error.not_enough_balance"), text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
                    return;
                }
                if (responce.Contains("operation.not_enough_margin"))
                {
                    AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("screen.withdrawal.error.not_enough_margin"), text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
                    return;
                }

                if (responce.Contains("Account Operation with type Withdraw is not allowed for your user, please contact your broker"))
                {
                    AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("screen.withdrawal.error.not_allowed"), text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
                    return;
                }
                var errorString = Utils.FormatServerMessage(responce);
                if (!string.IsNullOrEmpty(errorString))
                {
                    AdvancedMessageBox.ShowWithFocus(errorString, text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
                }
                else
                {
                    AdvancedMessageBox.ShowWithFocus(responce, text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
                }
                return;
            }
            AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("screen.withdrawal.error.UnableToBlock"), text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
        }

        /// <summary>
        /// Runs on a pool thread. It waits through ThreadPool2.WhileSleepIsLastWithCondition with
        /// IsFinalSumRounded as the interrupt condition, then posts StartUpdateTimer to the UI
        /// thread if the button still exists. Exceptions are swallowed.
        /// </summary>
        private void TimerShit(object obj)
        {
            try
            {

                ThreadPool2.WhileSleepIsLastWithCondition(15, 1000, new CheckInterupt(IsFinalSumRounded));
                if (executeButton.Created)
                    executeButton.BeginInvoke(new RefreshHandler(StartUpdateTimer));

            }
            catch (Exception)
            {

            }



        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            CloseForm();
        }
        #endregion

        /// <summary>
        /// Removes both event subscriptions even when disposing is false. It then nulls
        /// usersLookup, which is why ThemeChanged and Localize call it with the null-conditional
        /// operator.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            global::Charting.UserSession.Current.UnsubscribeAccountUpdated(new AccountUpdateEventHandler(AccountsListUpdated));
            if (MainForm.Instance != null)
                MainForm.Instance.Repopulated -= new EventHandler(RefreshLists);
            usersLookup = null;

            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Every asset change goes through AccountChanged, which resets the amount for the new
        /// balance.
        /// </summary>
        private void asset1ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            AccountChanged();
        }

        /// <summary>
        /// Builds the controls and the designer layout: an account row at y = 16, an asset row at y
        /// = 49, a middle panel at y = 82, a fee panel at y = 184, buttons docked at the bottom at
        /// y = 266, and a form height of 333. RefreshVisualElements shrinks these positions when
        /// the asset or fee sections are hidden, and it also wires the handlers for both numerics,
        /// the combo, the lookup and the two buttons.
        /// </summary>
        private void InitializeComponent()
        {
            amountLabel = new AdvancedLabel();
            avaliableLabel = new AdvancedLabel();
            marginTitleLabel = new AdvancedLabel();
            marginLabel = new AdvancedLabel();
            accountLabel = new AdvancedLabel();
            cancelButton = new AdvancedButton();
            executeButton = new AdvancedButton();
            withdrawalNumeric = new AdvancedControls.NumericControl();
            avaliableNumeric = new AdvancedControls.NumericControl();
            asset1ComboBox = new AdvancedComboBox();
            asset1Label = new AdvancedLabel();
            buttonsPanel = new Controls2.ColoredPanel();
            middlePanel = new Controls2.ColoredPanel();
            usersLookup = new AccountLookup2();
            withdrawalFeePanel = new Controls2.ColoredPanel();
            feeTitleLabel = new AdvancedLabel();
            requiredAmountTitleLabel = new AdvancedLabel();
            feeLabel = new AdvancedLabel();
            requiredAmountLabel = new AdvancedLabel();
            errorTextLabel = new AdvancedLabel();
            ((ISupportInitialize)cancelButton).BeginInit();
            ((ISupportInitialize)executeButton).BeginInit();
            ((ISupportInitialize)withdrawalNumeric).BeginInit();
            ((ISupportInitialize)avaliableNumeric).BeginInit();
            buttonsPanel.SuspendLayout();
            SuspendLayout();
            // 
            // amountLabel
            // 
            amountLabel.BackColor = Color.Transparent;
            amountLabel.CustomBackColor = Color.Empty;
            amountLabel.CustomForeColor = Color.Empty;
            amountLabel.CustomShadowColor = Color.Empty;
            amountLabel.Location = new Point(12, 33);
            amountLabel.Name = "amountLabel";
            amountLabel.ShowToolTip = false;
            amountLabel.Size = new Size(109, 25);
            amountLabel.TabIndex = 7;
            amountLabel.Text = "Withdraws";
            amountLabel.TextAlign = ContentAlignment.MiddleLeft;
            amountLabel.TextAlignment = StringAlignment.Near;
            amountLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // avaliableLabel
            // 
            avaliableLabel.BackColor = Color.Transparent;
            avaliableLabel.CustomBackColor = Color.Empty;
            avaliableLabel.CustomForeColor = Color.Empty;
            avaliableLabel.CustomShadowColor = Color.Empty;
            avaliableLabel.Location = new Point(12, 66);
            avaliableLabel.Name = "avaliableLabel";
            avaliableLabel.ShowToolTip = false;
            avaliableLabel.Size = new Size(109, 25);
            avaliableLabel.TabIndex = 8;
            avaliableLabel.Text = "Remains";
            avaliableLabel.TextAlign = ContentAlignment.MiddleLeft;
            avaliableLabel.TextAlignment = StringAlignment.Near;
            avaliableLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // marginTitleLabel
            // 
            marginTitleLabel.BackColor = Color.Transparent;
            marginTitleLabel.CustomBackColor = Color.Empty;
            marginTitleLabel.CustomForeColor = Color.Empty;
            marginTitleLabel.CustomShadowColor = Color.Empty;
            marginTitleLabel.Location = new Point(12, 0);
            marginTitleLabel.Name = "marginTitleLabel";
            marginTitleLabel.ShowToolTip = false;
            marginTitleLabel.Size = new Size(109, 25);
            marginTitleLabel.TabIndex = 6;
            marginTitleLabel.Text = "Avaliable funds";
            marginTitleLabel.TextAlign = ContentAlignment.MiddleLeft;
            marginTitleLabel.TextAlignment = StringAlignment.Near;
            marginTitleLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // marginLabel
            // 
            marginLabel.BackColor = Color.Transparent;
            marginLabel.CustomBackColor = Color.Empty;
            marginLabel.CustomForeColor = Color.Empty;
            marginLabel.CustomShadowColor = Color.Empty;
            marginLabel.Location = new Point(126, 0);
            marginLabel.Name = "marginLabel";
            marginLabel.ShowToolTip = false;
            marginLabel.Size = new Size(185, 25);
            marginLabel.TabIndex = 10;
            marginLabel.Text = "0.07 USD";
            marginLabel.TextAlign = ContentAlignment.MiddleLeft;
            marginLabel.TextAlignment = StringAlignment.Near;
            marginLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // accountLabel
            // 
            accountLabel.AutoSize = false;
            accountLabel.BackColor = Color.Transparent;
            accountLabel.CustomBackColor = Color.Empty;
            accountLabel.CustomForeColor = Color.Empty;
            accountLabel.CustomShadowColor = Color.Empty;
            accountLabel.Location = new Point(12, 16);
            accountLabel.Name = "accountLabel";
            accountLabel.ShowToolTip = false;
            accountLabel.Size = new Size(109, 25);
            accountLabel.TabIndex = 0;
            accountLabel.Text = "Account";
            accountLabel.TextAlign = ContentAlignment.MiddleLeft;
            accountLabel.TextAlignment = StringAlignment.Near;
            accountLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // cancelButton
            // 
            cancelButton.AccessibleRole = AccessibleRole.PushButton;
            cancelButton.Checked = false;
            cancelButton.Cursor = Cursors.Default;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Image = null;
            cancelButton.ImageAlign = ContentAlignment.MiddleLeft;
            cancelButton.LinkArea = new LinkArea(0, 0);
            cancelButton.Location = new Point(162, 12);
            cancelButton.MinimumDropDownSize = new Size(0, 0);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(144, 25);
            cancelButton.TabIndex = 13;
            cancelButton.Style = AdvancedButtonStyle.Standard;
            cancelButton.Text = "Cancel";
            cancelButton.Tooltip = null;
            cancelButton.TooltipSubButton = null;
            cancelButton.Click += new EventHandler(cancelButton_Click);
            // 
            // executeButton
            // 
            executeButton.AccessibleRole = AccessibleRole.PushButton;
            executeButton.Checked = false;
            executeButton.Cursor = Cursors.Default;
            executeButton.DialogResult = DialogResult.None;
            executeButton.Image = null;
            executeButton.ImageAlign = ContentAlignment.MiddleLeft;
            executeButton.LinkArea = new LinkArea(0, 0);
            executeButton.Location = new Point(14, 12);
            executeButton.MinimumDropDownSize = new Size(0, 0);
            executeButton.Name = "executeButton";
            executeButton.Size = new Size(144, 25);
            executeButton.TabIndex = 12;
            executeButton.Style = AdvancedButtonStyle.Blue;
            executeButton.Text = "Execute";
            executeButton.Tooltip = null;
            executeButton.TooltipSubButton = null;
            executeButton.Click += new EventHandler(executeButton_Click);
            // 
            // withdrawalNumeric
            // 
            withdrawalNumeric.Increment = new decimal(new int[] { 1, 0, 0, 0 });
            withdrawalNumeric.ThousandsSeparator = true;
            withdrawalNumeric.CtrlIncrement = new decimal(new int[] { 1, 0, 0, 0 }); // (the multiplier step: NumericControl.SetMultiplier sets LargeIncrement)
            withdrawalNumeric.CustomBackColor = Color.Empty;
            withdrawalNumeric.Location = new Point(121, 33);
            withdrawalNumeric.Name = "withdrawalNumeric";
            withdrawalNumeric.Size = new Size(185, 25);
            withdrawalNumeric.TabIndex = 2;
            withdrawalNumeric.ValueChanged += new EventHandler(withdrawlAmountChanges);
            // 
            // avaliableNumeric
            // 
            avaliableNumeric.Increment = new decimal(new int[] { 1, 0, 0, 0 });
            avaliableNumeric.ThousandsSeparator = true;
            avaliableNumeric.CtrlIncrement = new decimal(new int[] { 1, 0, 0, 0 }); // (the multiplier step: NumericControl.SetMultiplier sets LargeIncrement)
            avaliableNumeric.CustomBackColor = Color.Empty;
            avaliableNumeric.Location = new Point(121, 66);
            avaliableNumeric.Name = "avaliableNumeric";
            avaliableNumeric.Size = new Size(185, 25);
            avaliableNumeric.TabIndex = 3;
            avaliableNumeric.ValueChanged += new EventHandler(avaliableNumeric_ValueChanged);
            // 
            // asset1ComboBox
            // 
            asset1ComboBox.DropDownStyle = ComboBoxStyle.DropDown;
            asset1ComboBox.DroppedDown = false;
            asset1ComboBox.Location = new Point(121, 49);
            asset1ComboBox.MaxDisplayedItems = 10;
            asset1ComboBox.MaxDropDownWidth = 400;
            asset1ComboBox.MinDropDownWidth = 20;
            asset1ComboBox.Name = "asset1ComboBox";
            asset1ComboBox.SelectedIndex = -1;
            asset1ComboBox.SelectedItem = null;
            asset1ComboBox.Size = new Size(185, 25);
            asset1ComboBox.TabIndex = 62;
            asset1ComboBox.UseVisualStyleBackColor = true;
            asset1ComboBox.SelectedIndexChanged += new EventHandler(asset1ComboBox_SelectedIndexChanged);
            // 
            // asset1Label
            // 
            asset1Label.BackColor = Color.Transparent;
            asset1Label.CustomBackColor = Color.Empty;
            asset1Label.CustomForeColor = Color.Empty;
            asset1Label.CustomShadowColor = Color.Empty;
            asset1Label.Location = new Point(12, 49);
            asset1Label.Name = "asset1Label";
            asset1Label.ShowToolTip = false;
            asset1Label.Size = new Size(109, 25);
            asset1Label.TabIndex = 61;
            asset1Label.Text = "Asset:";
            asset1Label.TextAlign = ContentAlignment.MiddleLeft;
            asset1Label.TextAlignment = StringAlignment.Near;
            asset1Label.TextLineAlignment = StringAlignment.Center;
            // 
            // buttonsPanel
            // 
            buttonsPanel.BackColor = Color.Empty;
            buttonsPanel.Controls.Add(errorTextLabel);
            buttonsPanel.Controls.Add(cancelButton);
            buttonsPanel.Controls.Add(executeButton);
            buttonsPanel.Dock = DockStyle.Bottom;
            buttonsPanel.Location = new Point(0, 266);
            buttonsPanel.Name = "buttonsPanel";
            buttonsPanel.Size = new Size(370, 51);
            buttonsPanel.TabIndex = 64;
            // 
            // usersLookup
            // 
            usersLookup.DropDownStyle = ComboBoxStyle.DropDownList;
            usersLookup.DroppedDown = false;
            usersLookup.Location = new Point(121, 16);
            usersLookup.MaxDisplayedItems = 10;
            usersLookup.MaxDropDownWidth = 400;
            usersLookup.MinDropDownWidth = 20;
            usersLookup.MinimumSize = new Size(47, 21);
            usersLookup.Name = "usersLookup";
            usersLookup.SelectedIndex = -1;
            usersLookup.SelectedItem = null;
            usersLookup.Size = new Size(200, 25);
            usersLookup.TabIndex = 57;
            usersLookup.SelectedItemsChanged += new Action<List<Account>>(usersLookup_SelectedAccounts);
            // 
            // withdrawalFeePanel
            // 
            withdrawalFeePanel.Controls.Add(feeTitleLabel);
            withdrawalFeePanel.Controls.Add(feeLabel);
            withdrawalFeePanel.Controls.Add(requiredAmountTitleLabel);
            withdrawalFeePanel.Controls.Add(requiredAmountLabel);
            withdrawalFeePanel.Location = new Point(0, 184);
            withdrawalFeePanel.Name = "withdrawalFeePanel";
            withdrawalFeePanel.Size = new Size(370, 58);
            // 
            // middlePanel
            // 
            middlePanel.Controls.Add(marginLabel);
            middlePanel.Controls.Add(marginTitleLabel);
            middlePanel.Controls.Add(withdrawalNumeric);
            middlePanel.Controls.Add(amountLabel);
            middlePanel.Controls.Add(avaliableNumeric);
            middlePanel.Controls.Add(avaliableLabel);
            middlePanel.Location = new Point(0, 82);
            middlePanel.Name = "middlePanel";
            middlePanel.Size = new Size(370, 97);
            middlePanel.BackColor = Color.Empty;
            // 
            // feeTitleLabel
            // 
            feeTitleLabel.BackColor = Color.Transparent;
            feeTitleLabel.CustomBackColor = Color.Empty;
            feeTitleLabel.CustomForeColor = Color.Empty;
            feeTitleLabel.CustomShadowColor = Color.Empty;
            feeTitleLabel.Location = new Point(12, 0);
            feeTitleLabel.Name = "feeTitleLabel";
            feeTitleLabel.ShowToolTip = false;
            feeTitleLabel.Size = new Size(109, 25);
            feeTitleLabel.TabIndex = 7;
            feeTitleLabel.TextAlign = ContentAlignment.MiddleLeft;
            feeTitleLabel.TextAlignment = StringAlignment.Near;
            feeTitleLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // feeLabel
            // 
            feeLabel.BackColor = Color.Transparent;
            feeLabel.CustomBackColor = Color.Empty;
            feeLabel.CustomForeColor = Color.Empty;
            feeLabel.CustomShadowColor = Color.Empty;
            feeLabel.Location = new Point(126, 0);
            feeLabel.Name = "feeLabel";
            feeLabel.ShowToolTip = false;
            feeLabel.Size = new Size(200, 25);
            feeLabel.TabIndex = 7;
            feeLabel.Text = "0";
            feeLabel.TextAlign = ContentAlignment.MiddleLeft;
            feeLabel.TextAlignment = StringAlignment.Near;
            feeLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // requiredAmountTitleLabel
            // 
            requiredAmountTitleLabel.BackColor = Color.Transparent;
            requiredAmountTitleLabel.CustomBackColor = Color.Empty;
            requiredAmountTitleLabel.CustomForeColor = Color.Empty;
            requiredAmountTitleLabel.CustomShadowColor = Color.Empty;
            requiredAmountTitleLabel.Location = new Point(12, 33);
            requiredAmountTitleLabel.Name = "requiredAmountTitleLabel";
            requiredAmountTitleLabel.ShowToolTip = false;
            requiredAmountTitleLabel.Size = new Size(109, 25);
            requiredAmountTitleLabel.TabIndex = 7;
            requiredAmountTitleLabel.TextAlign = ContentAlignment.MiddleLeft;
            requiredAmountTitleLabel.TextAlignment = StringAlignment.Near;
            requiredAmountTitleLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // requiredAmountLabel
            // 
            requiredAmountLabel.BackColor = Color.Transparent;
            requiredAmountLabel.CustomBackColor = Color.Empty;
            requiredAmountLabel.CustomForeColor = Color.Empty;
            requiredAmountLabel.CustomShadowColor = Color.Empty;
            requiredAmountLabel.Location = new Point(126, 33);
            requiredAmountLabel.Name = "requiredAmountLabel";
            requiredAmountLabel.ShowToolTip = false;
            requiredAmountLabel.Size = new Size(200, 25);
            requiredAmountLabel.TabIndex = 7;
            requiredAmountLabel.Text = "0";
            requiredAmountLabel.TextAlign = ContentAlignment.MiddleLeft;
            requiredAmountLabel.TextAlignment = StringAlignment.Near;
            requiredAmountLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // errorTextLabel
            // 
            errorTextLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            errorTextLabel.BackColor = Color.Transparent;
            errorTextLabel.CustomBackColor = Color.Empty;
            errorTextLabel.CustomForeColor = Color.Empty;
            errorTextLabel.CustomShadowColor = Color.Empty;
            errorTextLabel.Location = new Point(75, 51);
            errorTextLabel.Name = "errorTextLabel";
            errorTextLabel.Size = new Size(298, 25);
            errorTextLabel.TabIndex = 24;
            errorTextLabel.Text = "";
            errorTextLabel.TextAlign = ContentAlignment.MiddleLeft;
            errorTextLabel.TextAlignment = StringAlignment.Near;
            errorTextLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // WithdrawalOperationForm
            // 
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.White;
            ClientSize = new Size(324, 266);
            Location = new Point(0, 74);
            Size = new Size(324, 333);
            TabIndex = 63;
            Controls.Add(accountLabel);
            Controls.Add(usersLookup);
            Controls.Add(asset1Label);
            Controls.Add(asset1ComboBox);
            Controls.Add(middlePanel);
            Controls.Add(withdrawalFeePanel);
            Controls.Add(buttonsPanel);
            MaximizeBox = false;
            Name = "WithdrawalOperationScr";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "WithdrawalOperationScr";
            ((ISupportInitialize)cancelButton).EndInit();
            ((ISupportInitialize)executeButton).EndInit();
            ((ISupportInitialize)withdrawalNumeric).EndInit();
            ((ISupportInitialize)avaliableNumeric).EndInit();
            buttonsPanel.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
