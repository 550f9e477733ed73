/*
 * Moves an amount between two of the current user's accounts in a modeless window, with an
 * optional asset choice on multi-asset accounts. RefreshAccounts fills both account lookups and
 * both asset lists. Each selection change runs UpdateSelection, which turns the chosen pair into
 * accounts, assets and balances kept in fields. UpdateControlState then reads those fields and
 * transferAmount to recompute fee, rate, required and resulting amounts, the status message, the
 * execute button and the layout, and a one-second timer repeats it. Execute hands the negated
 * amount to a pool thread that calls the transfer manager and posts OnTransferCompleted back to
 * the UI thread; ShowTransferScreen reuses one instance held in a static field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using AccountLookup;
using Bindings2;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using DateSelector;
using ICSharpCode.NRefactory;
using Instruments2;
using OrderEntry2;
using Resources;
using Transfers;
using AccountIDComp = Trading.Orders.AccountIdComparer;
using AccountFilter = Trading.Orders2.OrderFilter;
using com.TalnoNor.Trading.cache.Comissions;

namespace Screens
{
    /// <summary>
    /// Transfer Screen.
    /// </summary>
    [ScreenName("TransferScreen")]
    public class TransferForm : AdvancedForm, ILocalizable, IThemeable
    {
        /// <summary>
        /// Set by UpdateSelection from the first selected account of each lookup.
        /// UpdateControlState compares them by reference, so picking the same account on both sides
        /// blocks the transfer.
        /// </summary>
        private com.TalnoNor.Trading.cache.Account fromAccount;
        private com.TalnoNor.Trading.cache.Account toAccount;
        /// <summary>
        /// Set from the asset combos only for MultiAsset accounts. Other accounts take the asset of
        /// their default balance, and UpdateSelection sets both to null when either account is
        /// missing.
        /// </summary>
        private com.TalnoNor.Trading.cache.Asset fromAsset;
        private com.TalnoNor.Trading.cache.Asset toAsset;
        /// <summary>
        /// Balances that UpdateSelection resolves from the account and asset. fromBalance supplies
        /// the available amount, the decimal places and the format for fee and required amount;
        /// toBalance formats the resulting amount.
        /// </summary>
        private AssetBalance fromBalance;
        private AssetBalance toBalance;
        /// <summary>
        /// Last in-range value accepted by OnAmountChanged. The fee, required and result figures
        /// and the execute button read this value, not the live control.
        /// </summary>
        private decimal transferAmount;
        /// <summary>
        /// Starts true because the designer lays out the fee rows as visible, and SetFeeRowsVisible
        /// acts only when the requested state differs from this flag.
        /// </summary>
        private bool feeRowsVisible;
        private System.Windows.Forms.Timer refreshTimer;
        /// <summary>
        /// Guard against re-entry: UpdateSelection changes asset combo selections, which can fire
        /// OnAssetChanged and call UpdateSelection again.
        /// </summary>
        private bool selectionUpdating;
        /// <summary>
        /// Result of the checks in UpdateControlState; the execute button also needs the form not
        /// busy and a positive amount.
        /// </summary>
        private bool operationAllowed;
        private bool isBusy;
        /// <summary>
        /// The window ShowTransferScreen hands back instead of opening a second one; OnClosed
        /// clears it.
        /// </summary>
        private static TransferForm activeInstance;
        /// <summary>
        /// Worker started by OnExecuteClick. OnTransferCompleted clears it, and OnClosed aborts it
        /// if it is still set.
        /// </summary>
        private Thread transferThread;
        /// <summary>
        /// Written by ExecuteTransfer on the worker thread and read by OnTransferCompleted after
        /// BeginInvoke brings control back to the UI thread.
        /// </summary>
        private bool transferAccepted;
        private string transferMessage;

        private IContainer components = null;
        private AdvancedLabel AmountLabel;
        private AdvancedLabel AvailableLabel;
        private AdvancedLabel AvailableValueLabel;
        private AccountLookup2 fromAccountBox;
        private AdvancedLabel FromAccountLabel;
        private AdvancedControls.NumericControl amountNumeric;
        private AdvancedLabel ToAccountLabel;
        private AccountLookup2 toAccountBox;
        private AdvancedButton CancelButton2;
        private AdvancedButton ExecuteButton;
        private AdvancedLabel ResultAmountValueLabel;
        private AdvancedLabel ResultAmountLabel;
        private AdvancedLabel OperationTextLabel;
        private AdvancedLabel TransferRateLabel;
        private AdvancedLabel RequiredAmountLabel;
        private AdvancedLabel TransferFeeLabel;
        private AdvancedLabel TransferRateValueLabel;
        private AdvancedLabel RequiredAmountValueLabel;
        private AdvancedLabel TransferFeeValueLabel;
        private Controls2.ColoredPanel transferPanel;
        private Controls2.ColoredPanel ButtonPanel;
        private AdvancedComboBox fromAssetBox;
        private AdvancedLabel fromAssetLabel;
        private AdvancedLabel toAssetLabel;
        private AdvancedComboBox toAssetBox;

        public TransferForm(com.TalnoNor.Trading.cache.Account activeAccount)
        {
            this.feeRowsVisible = true;
            this.operationAllowed = true;
            this.transferAccepted = true;
            // Flags are set first so the designer-built rows and the first UpdateControlState
            // start from a known state.
            InitializeComponent();
            fromAssetBox.AutoComplete = true;
            toAssetBox.AutoComplete = true;
            this.amountNumeric.SetUseAvailableBalance(true);
            this.amountNumeric.AllowMinus = false;
            isDrawCaptionSeparator = true;
            // Loading the lookups selects accounts, which may raise SelectedItemsChanged and run
            // UpdateSelection. UpdateControlState right after then reflects whatever selection
            // resulted.
            RefreshAccounts(activeAccount);
            UpdateControlState();
            // A Windows Forms timer ticks on the UI thread, so each tick can touch controls
            // directly; 1000 ms means balances and connection state are refreshed about once a
            // second.
            this.refreshTimer = new System.Windows.Forms.Timer();
            this.refreshTimer.Tick += this.OnRefreshTimerTick;
            this.refreshTimer.Interval = 1000;
            this.refreshTimer.Enabled = true;

            this.Localize();
            this.ThemeChanged();

            // OnClosed removes this handler. Without that, MainForm would keep the closed form
            // alive and keep calling RefreshAccounts on it.
            MainForm.Instance.Repopulated += this.OnAccountsChanged;

            this.HelpTopic = "TransferScreen.helpIndex";
            // MaximumSize is cleared first so the later 200×25 Size cannot be clamped by a limit
            // set earlier.
            this.fromAccountBox.MaximumSize = Size.Empty;
            this.fromAccountBox.Size = new Size(200, 25);

            this.toAccountBox.MaximumSize = Size.Empty;
            this.toAccountBox.Size = new Size(200, 25);
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            this.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            this.OperationTextLabel.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.TableValueDownForeColor;
            // One chained assignment gives all five value labels the theme's content color, so
            // they stay uniform.
            this.TransferFeeValueLabel.CustomForeColor = this.RequiredAmountValueLabel.CustomForeColor
                                                        = this.TransferRateValueLabel.CustomForeColor
                                                                  = this.AvailableValueLabel.CustomForeColor
                                                                            = this.ResultAmountValueLabel.CustomForeColor
                                                                                      = AppContext2.Instance.ThemeColors.Colors.ContentColor;

            this.ButtonPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_ConfirmAreaBackgroundColor;
            this.ButtonPanel.Borders.TopColor = AppContext2.Instance.ThemeColors.Colors.Window_SeparatorConfirmTopColor;
            this.ButtonPanel.Borders.BottomColor = AppContext2.Instance.ThemeColors.Colors.Window_SeparatorConfirmBottomColor;

            // Child controls are told to re-theme after the form's own colors are set; the lookups
            // are called with ?. in case they are absent.
            this.amountNumeric.ThemeChanged();
            this.fromAccountBox?.ThemeChanged();
            this.toAccountBox?.ThemeChanged();
        }

        /// <summary>
        /// Every text is looked up by key on each call, so calling this again after a language
        /// change refreshes all labels set here. The two lookups localize their own contents last.
        /// </summary>
        public void Localize()
        {
            this.CancelButton2.Text = Charting.Localization2.Translate("screen.transfer.cancel");
            this.Text = Charting.Localization2.Translate("screen.transfer.title");

            this.ExecuteButton.Text = Charting.Localization2.Translate("screen.transfer.exchange");
            TooltipTypes.ToolTipR.Instance().ShowTooltipWhenOverflow(this.fromAccountBox,
                                                                 Charting.Localization2.Translate("screen.transfer.usersLookup.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().ShowTooltipWhenOverflow(this.toAccountBox,
                                                                 Charting.Localization2.Translate("screen.transfer.usersLookup2.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().ShowTooltipWhenOverflow(this.toAccountBox,
                                                                 Charting.Localization2.Translate("screen.transfer.usersLookup2.ToolTip"), false, false);

            TooltipTypes.ToolTipR.Instance().ShowTooltipWhenOverflow(this.amountNumeric,
                                                                 Charting.Localization2.Translate("screen.transfer.withdrawalNumeric.ToolTip"), false, false);

            this.FromAccountLabel.Text = Charting.Localization2.Translate("screen.transfer.From account");
            this.ToAccountLabel.Text = Charting.Localization2.Translate("screen.transfer.To account");
            this.AvailableLabel.Text = Charting.Localization2.Translate("screen.transfer.Available");
            this.AmountLabel.Text = Charting.Localization2.Translate("screen.transfer.Amount");
            this.TransferFeeLabel.Text = Charting.Localization2.Translate("screen.transfer.Transfer fee");
            this.RequiredAmountLabel.Text = Charting.Localization2.Translate("screen.transfer.Required amount");
            this.TransferRateLabel.Text = Charting.Localization2.Translate("screen.transfer.Transfer rate");
            this.ResultAmountLabel.Text = Charting.Localization2.Translate("screen.transfer.Result transfer");
            // The to-asset label takes its text from a withdrawal key, while fromAssetLabel keeps
            // the designer text.
            this.toAssetLabel.Text = Charting.Localization2.Translate("screen.withdrawal.Asset");

            this.fromAccountBox?.Localize();
            this.toAccountBox?.Localize();
        }

        private void OnRefreshTimerTick(object sender, EventArgs e)
        {
            this.UpdateControlState();
        }

        protected override void OnClosed(EventArgs e)
        {
            // The timer is disabled before disposal so no tick fires on a closing form.
            if (this.refreshTimer != null)
            {
                this.refreshTimer.Enabled = false;
                this.refreshTimer.Dispose();
                this.refreshTimer = null;
            }

            // Thread abort is wrapped in an empty catch, so any exception while stopping the
            // worker is ignored and closing continues.
            if (transferThread != null)
            {
                try
                {
                    transferThread.Abort();
                    transferThread = null;
                }
                catch
                {
                }
            }

            if (MainForm.Instance != null)
            {
                MainForm.Instance.Repopulated -= this.OnAccountsChanged;
            }

            // Clearing the static instance makes the next ShowTransferScreen build a new window.
            activeInstance = null;
            base.OnClosed(e);
        }

        /// <summary>
        /// Passing null makes RefreshAccounts fall back to the user's default accounts instead of
        /// keeping a specific one.
        /// </summary>
        public void OnAccountsChanged(object sender, EventArgs e)
        {
            this.RefreshAccounts(null);
        }

        /// <summary>
        /// Both lookups get the same list. The from side selects the given account, else the user's
        /// default accounts, else the first item; the to side selects index 1 when there are at
        /// least two. With accounts [A, B, C] and default A, the result is A to B; with
        /// activeAccount B, both sides show B and UpdateControlState asks for different accounts.
        /// </summary>
        public void RefreshAccounts(com.TalnoNor.Trading.cache.Account activeAccount = null)
        {
            List<com.TalnoNor.Trading.cache.Account> accountsList = TransferableAccounts;

            this.fromAccountBox.UseAllItem = false;
            this.fromAccountBox.ForceShow = true;
            this.fromAccountBox.AddItems(accountsList, false, null, true);
            if (activeAccount != null)
            {
                this.fromAccountBox.SelectedItems = activeAccount.ToList();
            }
            else
            {
                // A null default-account list becomes an empty list, so SelectedItems is never
                // given null and the index-0 fallback below can apply.
                this.fromAccountBox.SelectedItems = global::Charting.UserSession.Current.GetCurrentUser().GetDefaultAccounts(Utils.ContractAccountType)?.ToList() ?? new List<com.TalnoNor.Trading.cache.Account>();
            }

            if (this.fromAccountBox.SelectedItem == null
                && this.fromAccountBox.Items.Count > 0)
            {
                this.fromAccountBox.SelectedIndex = 0;
            }

            this.toAccountBox.UseAllItem = false;
            this.toAccountBox.ForceShow = true;
            this.toAccountBox.AddItems(accountsList, false, null, true);

            if (this.toAccountBox.Items.Count > 1)
            {
                this.toAccountBox.SelectedIndex = 1;
            }

            // Both asset combos are rebuilt from the same cache list in the same order, so the
            // same index means the same asset in each. UpdateSelection relies on this when it
            // copies the to-side index to the from side.
            this.fromAssetBox.Items.Clear();
            this.toAssetBox.Items.Clear();

            foreach (com.TalnoNor.Trading.cache.Asset asset in global::Charting.UserSession.Current.DCache.GetAssets())
            {
                this.fromAssetBox.Items.Add(new Utils.ComboItem(asset.Name, asset));
                this.toAssetBox.Items.Add(new Utils.ComboItem(asset.Name, asset));
            }

            // Setting index 0 can raise SelectedIndexChanged, which runs OnAssetChanged and
            // recomputes the selection.
            if (this.fromAssetBox.Items.Count > 0)
            {
                this.fromAssetBox.SelectedIndex = 0;
            }

            if (this.toAssetBox.Items.Count > 0)
            {
                this.toAssetBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Keeps each visible account that is not a master account and whose data cache rules allow
        /// taking part in transfers. An account with no DataCache counts as not allowed through the
        /// ?? false fallback.
        /// </summary>
        public static List<com.TalnoNor.Trading.cache.Account> TransferableAccounts
        {
            get
            {
                List<com.TalnoNor.Trading.cache.Account> accountsList = VisibleAccounts;
                List<com.TalnoNor.Trading.cache.Account> accounts = new List<com.TalnoNor.Trading.cache.Account>();
                for (int k = 0; k < accountsList.Count; k++)
                {
                    var isAllowed = accountsList[k].DataCache?.Rules.IsAllowed("FUNCTION_PART_IN_TRANSFER", accountsList[k]) ?? false;
                    if (!accountsList[k].IsMasterAccount & isAllowed)
                    {
                        accounts.Add(accountsList[k]);
                    }
                }

                return accounts;
            }
        }

        /// <summary>
        /// Users allowed user administration get the available-accounts list of the current user.
        /// Others get a copy of their own accounts sorted by account ID. Any exception inside the
        /// try is swallowed, and the list built so far (empty by default) is returned.
        /// </summary>
        public static List<com.TalnoNor.Trading.cache.Account> VisibleAccounts
        {
            get
            {
                List<com.TalnoNor.Trading.cache.Account> accountsList = new List<com.TalnoNor.Trading.cache.Account>();
                try
                {
                    TradeHistory.DataCache2 DCache = global::Charting.UserSession.Current.DCache;
                    User user = DCache.GetCurrentUser().AsUser();
                    if (global::Charting.UserSession.Current.IsAllowedForUser("FUNCTION_USERSADMIN", user))
                    {
                        if (DCache != null)
                        {
                            accountsList = global::Charting.UserSession.Current.GetCurrentUser().GetAvailableAccounts(true, true, false);
                        }
                    }
                    else
                    {
                        // The copy is sorted so the user's own account collection keeps its order.
                        accountsList = new List<com.TalnoNor.Trading.cache.Account>(user.Accounts);
                        accountsList.Sort(new AccountIDComp());
                    }
                }
                catch { }

                return accountsList;
            }
        }

        /// <summary>
        /// Order matters here. Asset row visibility comes first, then the available balance, then
        /// the blocking checks that set operationAllowed, then the money figures that may block
        /// again, and last the button and layout that depend on all of them.
        /// </summary>
        public void UpdateControlState()
        {
            // The to-asset row appears only when both accounts are MultiAsset; UpdateLayout gets
            // the same flag to reserve its space.
            bool bothMultiAsset = this.toAccount != null && this.fromAccount != null && this.toAccount.AccountType == AccountType.MultiAsset && this.fromAccount.AccountType == AccountType.MultiAsset;

            if (this.fromAccount == null || this.fromAccount.AccountType != AccountType.MultiAsset)
            {
                this.fromAssetLabel.Visible = this.fromAssetBox.Visible = false;
            }

            this.toAssetLabel.Visible = this.toAssetBox.Visible = bothMultiAsset;

            // The control's available balance is truncated to the asset's Point decimals, and the
            // later check that required amount is at most available compares against this value.
            if (this.fromBalance != null)
            {
                this.amountNumeric.SetAvailableBalance((decimal)Utils.Truncate(this.fromBalance.GetWithdrawalAvailable(), this.fromBalance.Asset.Point));
                this.AvailableValueLabel.Text = this.fromBalance.formatTruncatePrice(this.fromBalance.GetWithdrawalAvailable());
            }

            // The same-account test comes first and compares references. If both sides are null it
            // matches as well, so empty lookups show the different-account message rather than the
            // unknown-account one.
            if (this.fromAccount == this.toAccount)
            {
                this.OperationTextLabel.Text = Charting.Localization2.Translate("screen.transfer.selectDifAccount");
                this.operationAllowed = false;
            }
            else if (this.fromAccount == null || this.toAccount == null)
            {
                this.OperationTextLabel.Text = Charting.Localization2.Translate("screen.transfer.unavailableUnknownAccount");
                this.operationAllowed = false;
            }
            else if (!global::Charting.UserSession.Current.IsConnected /* the session's cache is not logged in */)
            {
                this.OperationTextLabel.Text = Charting.Localization2.Translate("screen.transfer.disconnected");
                this.operationAllowed = false;
            }
            else
            {
                this.OperationTextLabel.Text = string.Empty;
                this.operationAllowed = true;
            }

            // The message label is shown only when a blocking text was set; the success branch
            // sets an empty string.
            this.OperationTextLabel.Visible = !this.OperationTextLabel.Text.IsNullOrWhiteSpace();

            bool feeVisible = false;

            // Figures are recomputed only when both accounts and both balances are known.
            // Otherwise the labels keep their previous texts.
            if (this.fromAccount != null && this.toAccount != null && this.fromBalance != null && this.toBalance != null)
            {
                string fromAssetName = this.fromBalance.Asset.Name;
                string toAssetName = this.toBalance.Asset.Name;
                double fee = 0;

                // Plans with no transfer commission type leave the fee at 0, which also hides the
                // fee rows below.
                if (this.fromAccount.CommissionPlan.TransferCommisionType != TransferCommisionType.TransferCommisionType_None)
                {
                    //Перевод комиссии в валюте перевода в валюту счета-отправителя
                    fee = this.CalculateTransferFee();
                }

                // Middle cross price from the source asset to the target asset, reduced by the
                // plan's markup when the account has a cross-rates plan. For example, 1.10 minus a
                // markup of 0.01 gives 1.09.
                double rate = global::Charting.UserSession.Current.DCache.CrossRates.GetCrossPrice(this.fromBalance.Asset.Name, this.toBalance.Asset.Name, PriceSource2.Middle, RateMode.Default, null, null);

                if (this.fromAccount.CrossratesPlan != null)
                    rate -= this.fromAccount.CrossratesPlan.GetMarkup(this.fromBalance.Asset.Name, this.toBalance.Asset.Name, rate);

                // Required amount is the entered amount plus the fee, both in the source asset:
                // 100 plus a fee of 2.5 gives 102.5.
                double requiredAmount = (double)transferAmount + fee;
                feeVisible = !(fee == 0);
                this.SetFeeRowsVisible(feeVisible);
                this.TransferFeeValueLabel.Text = this.fromBalance.formatTruncatePrice(fee);
                this.RequiredAmountValueLabel.Text = this.fromBalance.formatTruncatePrice(requiredAmount);

                // Different assets show the rate rounded to 5 decimals as "rate target per
                // source". For example, 1.234567 displays as 1.23457 followed by the target name,
                // the translated word and the source name.
                if (fromAssetName != toAssetName)
                {
                    this.TransferRateValueLabel.Text = Math.Round(rate, 5).ToString() + " " + toAssetName + " " + Charting.Localization2.Translate("screen.transfer.per") + " " + fromAssetName;
                }
                else
                {
                    this.TransferRateValueLabel.Text = "1:1";
                }

                // Resulting amount is the entered amount times the adjusted rate, formatted by the
                // target balance.
                this.ResultAmountValueLabel.Text = this.toBalance.formatTruncatePrice((double)transferAmount * rate);

                // This check can block even after the connection checks passed, and it replaces
                // their empty message with the insufficient-funds text.
                if ((decimal)requiredAmount > this.amountNumeric.GetAvailableBalance())
                {
                    this.OperationTextLabel.Text = Charting.Localization2.Translate("screen.transfer.not enought for money");
                    this.OperationTextLabel.Visible = true;
                    operationAllowed = false;
                }
            }

            this.UpdateExecuteButton();
            bool hasOperationText = !string.IsNullOrEmpty(this.OperationTextLabel.Text);
            this.UpdateLayout(bothMultiAsset, feeVisible, hasOperationText);
        }

        /// <summary>
        /// When a message is shown, the button panel grows by 8 px plus the label's height; the
        /// label is docked to the panel bottom. The to-asset row is then placed 8 px below the
        /// to-account lookup, the transfer panel 13 px below that, and the form is sized to a fixed
        /// width of 345 and a height of panel bottom plus 46.
        /// </summary>
        private void UpdateLayout(bool asset2LabelEnabled, bool feeEnabled, bool operationTextEnabled)
        {
            if (operationTextEnabled)
            {
                this.ButtonPanel.Height = this.CancelButton2.Height + 8 + this.OperationTextLabel.Height;
            }
            else
            {
                this.ButtonPanel.Height = this.CancelButton2.Height;
            }

            this.LayoutValueRows(feeEnabled);

            // With the designer's to-account lookup at y 48 and height 25, top starts at 73, so
            // without an asset row the transfer panel lands at y 86.
            int top = this.toAccountBox.Bottom;
            if (asset2LabelEnabled)
            {
                top += 8;
                this.toAssetLabel.Location = new Point(12, top + 6);
                this.toAssetBox.Location = new Point(127, top);
                this.toAssetLabel.Visible = this.toAssetBox.Visible = true;
                top = this.toAssetBox.Bottom;
            }
            top += 13; //Отступ до секции operation types
            this.transferPanel.Location = new Point(0, top);
            this.Size = new Size(345, this.transferPanel.Bottom + 30 + 16);
        }

        /// <summary>
        /// Stacks the value rows 32 px apart, starting 13 px below the amount box. With the amount
        /// box bottom at 53, rows sit at 66, 98, 130 and 162, and the button panel at 190. Without
        /// the fee row each of these moves up 32. This runs after SetFeeRowsVisible in each
        /// UpdateControlState, so these positions are the ones that stay.
        /// </summary>
        private void LayoutValueRows(bool feeEnabled)
        {
            int rowHeight = 32;
            int top = this.amountNumeric.Bottom + 13;
            if (feeEnabled)
            {
                this.TransferFeeLabel.Location = new Point(this.TransferFeeLabel.Location.X, top);
                this.TransferFeeValueLabel.Location = new Point(this.TransferFeeValueLabel.Location.X, top);
                top += rowHeight;
            }

            this.RequiredAmountLabel.Location = new Point(this.RequiredAmountLabel.Location.X, top);
            this.RequiredAmountValueLabel.Location = new Point(this.RequiredAmountValueLabel.Location.X, top);

            top += rowHeight;

            this.TransferRateLabel.Location = new Point(this.TransferRateLabel.Location.X, top);
            this.TransferRateValueLabel.Location = new Point(this.TransferRateValueLabel.Location.X, top);

            top += rowHeight;

            this.ResultAmountLabel.Location = new Point(this.ResultAmountLabel.Location.X, top);
            this.ResultAmountValueLabel.Location = new Point(this.ResultAmountValueLabel.Location.X, top);

            // The gap before the button panel is 4 px smaller than a normal row step.
            top += rowHeight - 4;

            this.ButtonPanel.Location = new Point(0, top);
            top += this.ButtonPanel.Height;

            // The transfer panel ends right at the button panel's bottom, so UpdateLayout can size
            // the form from the panel's Bottom.
            this.transferPanel.Height = top;
        }

        /// <summary>
        /// Returns without changes while either lookup has no selection. Otherwise it sets the
        /// accounts, links the asset combos by account type, reads the chosen assets, resolves both
        /// balances and sets the amount control's precision. Asset selections made here can fire
        /// OnAssetChanged. Its nested call returns at once because of the guard, and the caller's
        /// own UpdateControlState afterwards sees the final fields.
        /// </summary>
        private void UpdateSelection()
        {
            if (this.selectionUpdating)
                return;

            this.selectionUpdating = true;

            try
            {
                if (this.fromAccountBox.SelectedIndex == -1 || this.toAccountBox.SelectedIndex == -1)
                    return;

                this.fromAccount = com.TalnoNor.Trading.cache.Account.GetFirstAccount(this.fromAccountBox.SelectedItems);
                this.toAccount = com.TalnoNor.Trading.cache.Account.GetFirstAccount(this.toAccountBox.SelectedItems);

                if (this.fromAccount == null || this.toAccount == null)
                {
                    this.fromBalance = null;
                    this.toBalance = null;
                    this.fromAsset = null;
                    this.toAsset = null;
                    return;
                }

                // The asset links apply only when at least one side is not SingleCCY. Pairs of
                // account types other than the three listed leave the combos untouched.
                if (this.fromAccount.AccountType != AccountType.SingleCCY || this.toAccount.AccountType != AccountType.SingleCCY)
                {
                    // Moving from a MultiAsset account to a SingleCCY account locks the source
                    // asset to the target's default asset, because the target can hold only that
                    // asset.
                    if (this.fromAccount.AccountType == AccountType.MultiAsset && this.toAccount.AccountType == AccountType.SingleCCY)
                    {
                        this.fromAssetBox.Enabled = false;
                        ComboBoxHelper.SelectValue(this.fromAssetBox, this.toAccount.assetBalanceDefault.Asset);
                        ComboBoxHelper.SelectValue(this.toAssetBox, this.toAccount.assetBalanceDefault.Asset);
                    }
                    else if (this.fromAccount.AccountType == AccountType.SingleCCY && this.toAccount.AccountType == AccountType.MultiAsset)
                    {
                        this.toAssetBox.Enabled = false;
                        ComboBoxHelper.SelectValue(this.toAssetBox, this.fromAccount.assetBalanceDefault.Asset);
                        ComboBoxHelper.SelectValue(this.fromAssetBox, this.fromAccount.assetBalanceDefault.Asset);
                    }
                    else if (this.fromAccount.AccountType == AccountType.MultiAsset && this.toAccount.AccountType == AccountType.MultiAsset)
                    {
                        this.fromAssetBox.SelectedIndex = this.toAssetBox.SelectedIndex;
                        this.toAssetBox.Enabled = true;
                        this.fromAssetBox.Enabled = false;
                    }
                }

                if (this.fromAccount != null && this.fromAccount.AccountType == AccountType.MultiAsset)
                {
                    Utils.ComboItem item = this.fromAssetBox.SelectedItem as Utils.ComboItem;
                    this.fromAsset = item != null ? item.value as com.TalnoNor.Trading.cache.Asset : null;
                }
                else
                {
                    this.fromAsset = null;
                }

                if (this.toAccount != null &&
                    this.toAccount.AccountType == AccountType.MultiAsset)
                {
                    Utils.ComboItem item = this.toAssetBox.SelectedItem as Utils.ComboItem;
                    this.toAsset = item != null ? item.value as com.TalnoNor.Trading.cache.Asset : null;
                }
                else
                {
                    this.toAsset = null;
                }

                // A MultiAsset account uses the balance for the chosen asset name. Any other
                // account, or a MultiAsset account with no asset chosen, falls back to the default
                // balance and its asset.
                if (this.fromAccount != null
                    && this.fromAccount.AccountType == AccountType.MultiAsset
                    && this.fromAsset != null)
                {
                    this.fromBalance = this.fromAccount.GetAssetBalanceByName(this.fromAsset.Name);
                }
                else if (this.fromAccount != null)
                {
                    this.fromBalance = (this.fromAccount).assetBalanceDefault;
                    this.fromAsset = (this.fromBalance).Asset;
                }
                else
                {
                    this.fromBalance = null;
                }

                if (this.toAccount != null
                    && this.toAccount.AccountType == AccountType.MultiAsset
                    && this.toAsset != null)
                {
                    this.toBalance = this.toAccount.GetAssetBalanceByName(this.toAsset.Name);
                }
                else if (this.toAccount != null)
                {
                    this.toBalance = (this.toAccount).assetBalanceDefault;
                    this.toAsset = (this.toBalance).Asset;
                }
                else
                {
                    this.toBalance = null;
                }

                // The amount box takes the source asset's Point as decimal places and one unit of
                // the last digit as its step: Point 2 gives 2 places and a step of 0.01, and no
                // asset gives 0 places and a step of 1.
                int decimalPlaces = (this.fromBalance != null && this.fromBalance.Asset != null) ? this.fromBalance.Asset.Point : 0;
                this.amountNumeric.SetDecimalPlaces(decimalPlaces);
                this.amountNumeric.SetIncrement(decimal.One / (decimal)Math.Pow(10.0, decimalPlaces));
            }
            finally
            {
                this.selectionUpdating = false;
            }
        }

        /// <summary>
        /// Признак выполнения перевода во время выполнения которого нельзя закрыть окно, чтобы не создавать проблем с зависанием.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            // Setting busy disables the whole form so it cannot be used or closed mid-transfer.
            // Clearing it re-derives the execute button from operationAllowed and the control's
            // current value.
            set
            {
                isBusy = value;
                this.Enabled = !isBusy;
                this.ExecuteButton.Enabled = !isBusy && operationAllowed && this.amountNumeric.GetValue() > decimal.Zero;
            }
        }

        /// <summary>
        /// The plan's fee amounts are in the plan's transfer currency; rate converts them to the
        /// account currency and is 1.0 when that asset or the cache is missing. For a percentage of
        /// 0.5 on 1000, the percentage part is 5; a fixed 2 at rate 1 makes 7; a minimum of 10
        /// raises it to 10; a maximum of 8 caps it at 8. A maximum of 0 means no cap.
        /// </summary>
        private double CalculateTransferFee()
        {
            com.TalnoNor.Trading.cache.Asset asset = this.fromAccount.DataCache?.FindAsset(this.fromAccount.CommissionPlan.TransferCurrencyId);

            double rate = asset != null
                            ? this.fromAccount.DataCache?.CrossRates.GetCrossPrice(asset.Name, this.fromAccount.Currency, PriceSource2.Middle, RateMode.Default, null, null) ?? 1.0
                            : 1.0;

            double fee = 0;

            // Fixed plans ignore the amount. Every other type, including percentage-only, goes
            // through the percentage branch with its minimum and maximum.
            if (this.fromAccount.CommissionPlan.TransferCommisionType == TransferCommisionType.TransferCommisionType_Fixed)
            {
                fee = this.fromAccount.CommissionPlan.TransferFixedFee * rate;
            }
            else
            {
                double percentageFee = this.fromAccount.CommissionPlan.TransferPercentage * 0.01 * (double)transferAmount;
                if (this.fromAccount.CommissionPlan.TransferCommisionType == TransferCommisionType.TransferCommisionType_PercentageAndFixed)
                {
                    percentageFee += this.fromAccount.CommissionPlan.TransferFixedFee * rate;
                }

                fee = Math.Max(percentageFee, this.fromAccount.CommissionPlan.TransferMinFee * rate);

                if (this.fromAccount.CommissionPlan.TransferMaxFee != 0.0)
                {
                    fee = Math.Min(fee, this.fromAccount.CommissionPlan.TransferMaxFee * rate);
                }
            }

            return fee;
        }

        /// <summary>
        /// When disconnected with no open window, it shows an error and opens nothing. An open
        /// window is refreshed and brought forward even while disconnected. Otherwise a new
        /// modeless window is created and kept in activeInstance.
        /// </summary>
        public static void ShowTransferScreen(com.TalnoNor.Trading.cache.Account activeAccount = null)
        {
            if (!global::Charting.UserSession.Current.IsConnected /* the session's cache is not logged in */ && activeInstance == null)
            {
                AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("screen.transfer.disconnected"), null);
                return;
            }

            if (activeInstance != null)
            {
                activeInstance.RefreshAccounts(activeAccount);
                activeInstance.Activate();
                return;
            }

            activeInstance = new TransferForm(activeAccount);
            activeInstance.Show();
        }

        /// <summary>
        /// Acts only on a change of state. It stacks the required, rate and result rows 8 px apart
        /// below the fee row, or from the fee row's top when the fee is hidden. Update repaints
        /// each label at once, and LayoutValueRows later sets the final positions.
        /// </summary>
        private void SetFeeRowsVisible(bool isVisible)
        {
            if (this.feeRowsVisible == isVisible)
            {
                return;
            }

            this.feeRowsVisible = isVisible;

            this.TransferFeeLabel.Visible = this.TransferFeeValueLabel.Visible = isVisible;

            int spacing = 8;

            int top = isVisible ? this.TransferFeeValueLabel.Bottom + spacing : this.TransferFeeValueLabel.Top;
            this.RequiredAmountLabel.Top = this.RequiredAmountValueLabel.Top = top;
            this.RequiredAmountLabel.Update();
            this.RequiredAmountValueLabel.Update();

            top += this.RequiredAmountValueLabel.Height + spacing;
            this.TransferRateLabel.Top = this.TransferRateValueLabel.Top = top;
            this.TransferRateLabel.Update();
            this.TransferRateValueLabel.Update();

            top += this.TransferRateValueLabel.Height + spacing;
            this.ResultAmountLabel.Top = this.ResultAmountValueLabel.Top = top;
            this.ResultAmountLabel.Update();
            this.ResultAmountValueLabel.Update();
        }

        /// <summary>
        /// Both lookups share one path: resolve the pair again, then recompute every figure and the
        /// layout.
        /// </summary>
        private void OnFromAccountsChanged(List<com.TalnoNor.Trading.cache.Account> accounts)
        {
            UpdateSelection();
            UpdateControlState();
        }

        private void OnToAccountsChanged(List<com.TalnoNor.Trading.cache.Account> accounts)
        {
            UpdateSelection();
            UpdateControlState();
        }

        /// <summary>
        /// Clamps the entered value to the control's minimum and Maximum. An out-of-range value is
        /// written back, and the stored amount is updated only on a pass where the value is already
        /// in range, for example when SetValue raises the event again. Fee and result labels are
        /// not recomputed here; the next timer tick picks up the new transferAmount.
        /// </summary>
        private void OnAmountChanged(object sender, EventArgs e)
        {
            decimal amount = Math.Min(this.amountNumeric.GetValue(), this.amountNumeric.Maximum);

            if (amount < this.amountNumeric.GetMinimum())
            {
                amount = this.amountNumeric.GetMinimum();
            }

            if (this.amountNumeric.GetValue() != amount)
            {
                this.amountNumeric.SetValue(amount);
            }
            else
            {
                transferAmount = this.amountNumeric.GetValue();
                this.UpdateExecuteButton();
            }
        }

        private void UpdateExecuteButton()
        {
            // CorrectValue from the control is also required, so an invalid entry disables the
            // button even when the stored amount is positive.
            this.ExecuteButton.Enabled = !isBusy && operationAllowed && transferAmount > decimal.Zero && this.amountNumeric.CorrectValue;
        }

        private void OnCancelClick(object sender, EventArgs e)
        {
            // Closing runs OnClosed, which stops the timer and any transfer worker.
            Close();
        }

        /// <summary>
        /// The account confirmation can cancel before anything changes. The form is marked busy
        /// before the worker starts, so a second click cannot start another transfer. The control's
        /// value is passed negated as a double, so entering 250 sends -250.
        /// </summary>
        private void OnExecuteClick(object sender, EventArgs e)
        {
            if (!AccountFilter.ConfirmForeignAccount(this.fromAccount))
                return;

            this.IsBusy = true;

            transferThread = ThreadPool2.StartThread(new WaitCallback(ExecuteTransfer), -(double)this.amountNumeric.GetValue());
        }

        /// <summary>
        /// Runs on the worker thread. The outcome is reset first so results from an earlier run do
        /// not carry over.
        /// </summary>
        public void ExecuteTransfer(object b)
        {
            transferAccepted = false;
            transferMessage = "";
            try
            {
                double amount = (double)b;
                if (amount == 0)
                    return;

                string response = "";

                // With no data cache there is no transfer manager, the response stays empty, and
                // the outcome is a silent failure.
                var dataCache = this.fromAccount.DataCache;

                ITransferManager transferManager = dataCache?.GetTransferManager();
                // An account whose asset was not chosen transfers its default balance's asset.
                com.TalnoNor.Trading.cache.Asset asset = this.fromAsset ?? this.fromAccount.assetBalanceDefault.Asset;

                if (transferManager != null)
                {
                    response = transferManager.PerformTransfer(this.fromAccount, this.toAccount, amount, asset);
                }

                if (!string.IsNullOrEmpty(response))
                {
                    // Accepted only when the server reply contains "accepted" as a case-sensitive
                    // substring; any other reply is formatted and treated as a rejection.
                    transferAccepted = response.IndexOf("accepted") > -1;
                    transferMessage = Utils.FormatServerMessage(response);
                }
            }
            catch (Exception ex)
            {
                transferAccepted = false;
                transferMessage = ex.Message;
            }
            // Completion is posted to the UI thread because IsBusy and the message box touch
            // controls.
            this.BeginInvoke(new RefreshHandler(OnTransferCompleted));
        }

        public void OnTransferCompleted()
        {
            // The thread is cleared first so a later close does not try to abort a finished
            // worker; clearing IsBusy then re-enables the form and the button.
            transferThread = null;
            IsBusy = false;
            // A message box appears only for a rejection or a failure that carries a message.
            // Accepted transfers and silent failures show nothing.
            if (!transferAccepted && !string.IsNullOrEmpty(transferMessage))
            {
                WithdrawalOperationForm.ShowResponseMessage(transferMessage, this.Text);
            }
        }

        /// <summary>
        /// Either asset combo changing goes through the same path as an account change.
        /// </summary>
        private void OnAssetChanged(object sender, EventArgs e)
        {
            this.UpdateSelection();
            this.UpdateControlState();
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the container only on an explicit Dispose, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires their events: lookups to SelectedItemsChanged, asset
        /// combos to SelectedIndexChanged, amount to ValueChangedHandler and buttons to Click. The
        /// asset controls start at x 441 and 540, beyond the form width that UpdateLayout later
        /// sets. The asset combos' DropDownStyle is assigned twice, and the later DropDown value is
        /// the one that stays. The ClientSize given here is replaced by UpdateLayout.
        /// </summary>
        private void InitializeComponent()
        {
            this.AmountLabel = new AdvancedLabel();
            this.FromAccountLabel = new AdvancedLabel();
            this.AvailableLabel = new AdvancedLabel();
            this.AvailableValueLabel = new AdvancedLabel();
            this.CancelButton2 = new AdvancedButton();
            this.ExecuteButton = new AdvancedButton();
            this.ToAccountLabel = new AdvancedLabel();
            this.ResultAmountLabel = new AdvancedLabel();
            this.ResultAmountValueLabel = new AdvancedLabel();
            this.OperationTextLabel = new AdvancedLabel();
            this.TransferRateLabel = new AdvancedLabel();
            this.RequiredAmountLabel = new AdvancedLabel();
            this.TransferFeeLabel = new AdvancedLabel();
            this.TransferRateValueLabel = new AdvancedLabel();
            this.RequiredAmountValueLabel = new AdvancedLabel();
            this.TransferFeeValueLabel = new AdvancedLabel();
            this.amountNumeric = new AdvancedControls.NumericControl();
            this.transferPanel = new Controls2.ColoredPanel();
            this.ButtonPanel = new Controls2.ColoredPanel();
            this.fromAssetBox = new AdvancedComboBox();
            this.fromAssetLabel = new AdvancedLabel();
            this.toAssetLabel = new AdvancedLabel();
            this.toAssetBox = new AdvancedComboBox();
            this.fromAccountBox = new AccountLookup2();
            this.toAccountBox = new AccountLookup2();
            ((ISupportInitialize)this.CancelButton2).BeginInit();
            ((ISupportInitialize)this.ExecuteButton).BeginInit();
            ((ISupportInitialize)this.amountNumeric).BeginInit();
            this.transferPanel.SuspendLayout();
            this.ButtonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // AmountLabel
            // 
            this.AmountLabel.BackColor = Color.Transparent;
            this.AmountLabel.CustomBackColor = Color.Empty;
            this.AmountLabel.CustomForeColor = Color.Empty;
            this.AmountLabel.CustomShadowColor = Color.Empty;
            this.AmountLabel.Location = new Point(12, 34);
            this.AmountLabel.Name = "transferAmountLabel";
            this.AmountLabel.ShowToolTip = false;
            this.AmountLabel.Size = new Size(114, 15);
            this.AmountLabel.TabIndex = 7;
            this.AmountLabel.Text = "Amount:";
            this.AmountLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.AmountLabel.TextAlignment = StringAlignment.Near;
            this.AmountLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // FromAccountLabel
            // 
            this.FromAccountLabel.BackColor = Color.Transparent;
            this.FromAccountLabel.CustomBackColor = Color.Empty;
            this.FromAccountLabel.CustomForeColor = Color.Empty;
            this.FromAccountLabel.CustomShadowColor = Color.Empty;
            this.FromAccountLabel.Location = new Point(12, 21);
            this.FromAccountLabel.Name = "fromAccountLabel";
            this.FromAccountLabel.ShowToolTip = false;
            this.FromAccountLabel.Size = new Size(114, 15);
            this.FromAccountLabel.TabIndex = 0;
            this.FromAccountLabel.Text = "From account:";
            this.FromAccountLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.FromAccountLabel.TextAlignment = StringAlignment.Near;
            this.FromAccountLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // AvailableLabel
            // 
            this.AvailableLabel.BackColor = Color.Transparent;
            this.AvailableLabel.CustomBackColor = Color.Empty;
            this.AvailableLabel.CustomForeColor = Color.Empty;
            this.AvailableLabel.CustomShadowColor = Color.Empty;
            this.AvailableLabel.Location = new Point(12, 0);
            this.AvailableLabel.Name = "availableLabel";
            this.AvailableLabel.ShowToolTip = false;
            this.AvailableLabel.Size = new Size(114, 15);
            this.AvailableLabel.TabIndex = 6;
            this.AvailableLabel.Text = "Avaliable:";
            this.AvailableLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.AvailableLabel.TextAlignment = StringAlignment.Near;
            this.AvailableLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // AvailableValueLabel
            // 
            this.AvailableValueLabel.BackColor = Color.Transparent;
            this.AvailableValueLabel.CustomBackColor = Color.Empty;
            this.AvailableValueLabel.CustomForeColor = Color.Empty;
            this.AvailableValueLabel.CustomShadowColor = Color.Empty;
            this.AvailableValueLabel.Location = new Point(127, 0);
            this.AvailableValueLabel.Name = "availableValueLabel";
            this.AvailableValueLabel.ShowToolTip = false;
            this.AvailableValueLabel.Size = new Size(200, 15);
            this.AvailableValueLabel.TabIndex = 10;
            this.AvailableValueLabel.Text = "label7";
            this.AvailableValueLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.AvailableValueLabel.TextAlignment = StringAlignment.Near;
            this.AvailableValueLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // CancelButton2
            // 
            this.CancelButton2.AccessibleRole = AccessibleRole.PushButton;
            this.CancelButton2.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            this.CancelButton2.Checked = false;
            this.CancelButton2.Cursor = Cursors.Default;
            this.CancelButton2.DialogResult = DialogResult.Cancel;
            this.CancelButton2.Image = null;
            this.CancelButton2.ImageAlign = ContentAlignment.MiddleLeft;
            this.CancelButton2.LinkArea = new LinkArea(0, 0);
            this.CancelButton2.Location = new Point(173, 0);
            this.CancelButton2.MinimumDropDownSize = new Size(0, 0);
            this.CancelButton2.Name = "cancelButton";
            this.CancelButton2.Size = new Size(154, 25);
            this.CancelButton2.TabIndex = 22;
            this.CancelButton2.Style = AdvancedButtonStyle.Standard;
            this.CancelButton2.Text = "Cancel";
            this.CancelButton2.Tooltip = null;
            this.CancelButton2.TooltipSubButton = null;
            this.CancelButton2.Click += new EventHandler(this.OnCancelClick);
            // 
            // ExecuteButton
            // 
            this.ExecuteButton.AccessibleRole = AccessibleRole.PushButton;
            this.ExecuteButton.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            this.ExecuteButton.Checked = false;
            this.ExecuteButton.Cursor = Cursors.Default;
            this.ExecuteButton.DialogResult = DialogResult.None;
            this.ExecuteButton.Image = null;
            this.ExecuteButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.ExecuteButton.LinkArea = new LinkArea(0, 0);
            this.ExecuteButton.Location = new Point(14, 0);
            this.ExecuteButton.MinimumDropDownSize = new Size(0, 0);
            this.ExecuteButton.Name = "executeButton";
            this.ExecuteButton.Size = new Size(155, 25);
            this.ExecuteButton.TabIndex = 21;
            this.ExecuteButton.Style = AdvancedButtonStyle.Blue;
            this.ExecuteButton.Text = "Execute";
            this.ExecuteButton.Tooltip = null;
            this.ExecuteButton.TooltipSubButton = null;
            this.ExecuteButton.Click += new EventHandler(this.OnExecuteClick);
            // 
            // ToAccountLabel
            // 
            this.ToAccountLabel.BackColor = Color.Transparent;
            this.ToAccountLabel.CustomBackColor = Color.Empty;
            this.ToAccountLabel.CustomForeColor = Color.Empty;
            this.ToAccountLabel.CustomShadowColor = Color.Empty;
            this.ToAccountLabel.Location = new Point(12, 54);
            this.ToAccountLabel.Name = "toAccountLabel";
            this.ToAccountLabel.ShowToolTip = false;
            this.ToAccountLabel.Size = new Size(114, 15);
            this.ToAccountLabel.TabIndex = 16;
            this.ToAccountLabel.Text = "To account:";
            this.ToAccountLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.ToAccountLabel.TextAlignment = StringAlignment.Near;
            this.ToAccountLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // ResultAmountLabel
            // 
            this.ResultAmountLabel.BackColor = Color.Transparent;
            this.ResultAmountLabel.CustomBackColor = Color.Empty;
            this.ResultAmountLabel.CustomForeColor = Color.Empty;
            this.ResultAmountLabel.CustomShadowColor = Color.Empty;
            this.ResultAmountLabel.Location = new Point(12, 173);
            this.ResultAmountLabel.Name = "ResultTransferLabel";
            this.ResultAmountLabel.ShowToolTip = false;
            this.ResultAmountLabel.Size = new Size(114, 15);
            this.ResultAmountLabel.TabIndex = 19;
            this.ResultAmountLabel.Text = "Result amount:";
            this.ResultAmountLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.ResultAmountLabel.TextAlignment = StringAlignment.Near;
            this.ResultAmountLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // ResultAmountValueLabel
            // 
            this.ResultAmountValueLabel.BackColor = Color.Transparent;
            this.ResultAmountValueLabel.CustomBackColor = Color.Empty;
            this.ResultAmountValueLabel.CustomForeColor = Color.Empty;
            this.ResultAmountValueLabel.CustomShadowColor = Color.Empty;
            this.ResultAmountValueLabel.Location = new Point(127, 173);
            this.ResultAmountValueLabel.Name = "resultTransferValueLabel";
            this.ResultAmountValueLabel.ShowToolTip = false;
            this.ResultAmountValueLabel.Size = new Size(200, 15);
            this.ResultAmountValueLabel.TabIndex = 20;
            this.ResultAmountValueLabel.Text = "849465 usd";
            this.ResultAmountValueLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.ResultAmountValueLabel.TextAlignment = StringAlignment.Near;
            this.ResultAmountValueLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // OperationTextLabel
            // 
            this.OperationTextLabel.Dock = DockStyle.Bottom;
            this.OperationTextLabel.BackColor = Color.Transparent;
            this.OperationTextLabel.CustomBackColor = Color.Empty;
            this.OperationTextLabel.CustomForeColor = Color.Empty;
            this.OperationTextLabel.CustomShadowColor = Color.Empty;
            this.OperationTextLabel.Location = new Point(12, 30);
            this.OperationTextLabel.Name = "operationTextLabel";
            this.OperationTextLabel.ShowToolTip = false;
            this.OperationTextLabel.Size = new Size(300, 15);
            this.OperationTextLabel.TabIndex = 24;
            this.OperationTextLabel.Text = "Operation unavailable - same account.";
            this.OperationTextLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.OperationTextLabel.TextAlignment = StringAlignment.Center;
            this.OperationTextLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // TransferRateLabel
            // 
            this.TransferRateLabel.BackColor = Color.Transparent;
            this.TransferRateLabel.CustomBackColor = Color.Empty;
            this.TransferRateLabel.CustomForeColor = Color.Empty;
            this.TransferRateLabel.CustomShadowColor = Color.Empty;
            this.TransferRateLabel.Location = new Point(12, 140);
            this.TransferRateLabel.Name = "transferRateLabel";
            this.TransferRateLabel.ShowToolTip = false;
            this.TransferRateLabel.Size = new Size(114, 15);
            this.TransferRateLabel.TabIndex = 19;
            this.TransferRateLabel.Text = "Transfer rate:";
            this.TransferRateLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.TransferRateLabel.TextAlignment = StringAlignment.Near;
            this.TransferRateLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // RequiredAmountLabel
            // 
            this.RequiredAmountLabel.BackColor = Color.Transparent;
            this.RequiredAmountLabel.CustomBackColor = Color.Empty;
            this.RequiredAmountLabel.CustomForeColor = Color.Empty;
            this.RequiredAmountLabel.CustomShadowColor = Color.Empty;
            this.RequiredAmountLabel.Location = new Point(12, 55);
            this.RequiredAmountLabel.Name = "requiredAmountLabel";
            this.RequiredAmountLabel.ShowToolTip = false;
            this.RequiredAmountLabel.Size = new Size(114, 15);
            this.RequiredAmountLabel.Text = "Required amount:";
            this.RequiredAmountLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.RequiredAmountLabel.TextAlignment = StringAlignment.Near;
            this.RequiredAmountLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // TransferFeeLabel
            // 
            this.TransferFeeLabel.BackColor = Color.Transparent;
            this.TransferFeeLabel.CustomBackColor = Color.Empty;
            this.TransferFeeLabel.CustomForeColor = Color.Empty;
            this.TransferFeeLabel.CustomShadowColor = Color.Empty;
            this.TransferFeeLabel.Location = new Point(12, 55);
            this.TransferFeeLabel.Name = "transferFeeLabel";
            this.TransferFeeLabel.ShowToolTip = false;
            this.TransferFeeLabel.Size = new Size(114, 15);
            this.TransferFeeLabel.TabIndex = 19;
            this.TransferFeeLabel.Text = "Transfer Fee:";
            this.TransferFeeLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.TransferFeeLabel.TextAlignment = StringAlignment.Near;
            this.TransferFeeLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // TransferRateValueLabel
            // 
            this.TransferRateValueLabel.BackColor = Color.Transparent;
            this.TransferRateValueLabel.CustomBackColor = Color.Empty;
            this.TransferRateValueLabel.CustomForeColor = Color.Empty;
            this.TransferRateValueLabel.CustomShadowColor = Color.Empty;
            this.TransferRateValueLabel.Location = new Point(127, 140);
            this.TransferRateValueLabel.Name = "transferRateValueLabel";
            this.TransferRateValueLabel.ShowToolTip = false;
            this.TransferRateValueLabel.Size = new Size(200, 15);
            this.TransferRateValueLabel.TabIndex = 20;
            this.TransferRateValueLabel.Text = "849465 usd";
            this.TransferRateValueLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.TransferRateValueLabel.TextAlignment = StringAlignment.Near;
            this.TransferRateValueLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // RequiredAmountValueLabel
            // 
            this.RequiredAmountValueLabel.BackColor = Color.Transparent;
            this.RequiredAmountValueLabel.CustomBackColor = Color.Empty;
            this.RequiredAmountValueLabel.CustomForeColor = Color.Empty;
            this.RequiredAmountValueLabel.CustomShadowColor = Color.Empty;
            this.RequiredAmountValueLabel.Location = new Point(127, 55);
            this.RequiredAmountValueLabel.Name = "requiredAmountValueLabel";
            this.RequiredAmountValueLabel.ShowToolTip = false;
            this.RequiredAmountValueLabel.Size = new Size(200, 15);
            this.RequiredAmountValueLabel.TabIndex = 20;
            this.RequiredAmountValueLabel.Text = "849465 usd";
            this.RequiredAmountValueLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.RequiredAmountValueLabel.TextAlignment = StringAlignment.Near;
            this.RequiredAmountValueLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // TransferFeeValueLabel
            // 
            this.TransferFeeValueLabel.BackColor = Color.Transparent;
            this.TransferFeeValueLabel.CustomBackColor = Color.Empty;
            this.TransferFeeValueLabel.CustomForeColor = Color.Empty;
            this.TransferFeeValueLabel.CustomShadowColor = Color.Empty;
            this.TransferFeeValueLabel.Location = new Point(127, 55);
            this.TransferFeeValueLabel.Name = "transferFeeValueLabel";
            this.TransferFeeValueLabel.ShowToolTip = false;
            this.TransferFeeValueLabel.Size = new Size(200, 15);
            this.TransferFeeValueLabel.TabIndex = 20;
            this.TransferFeeValueLabel.Text = "849465 usd";
            this.TransferFeeValueLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.TransferFeeValueLabel.TextAlignment = StringAlignment.Near;
            this.TransferFeeValueLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // amountNumeric
            // 
            this.amountNumeric.SetIncrement(new decimal(new int[] { 1, 0, 0, 0 }));
            this.amountNumeric.SetSelectAllOnFocus(true);
            this.amountNumeric.CtrlIncrement = new decimal(new int[] { 1, 0, 0, 0 });
            this.amountNumeric.SetCustomBackColor(Color.Empty);
            this.amountNumeric.Location = new Point(127, 28);
            this.amountNumeric.Name = "withdrawalNumeric";
            this.amountNumeric.Size = new Size(200, 25);
            this.amountNumeric.TabIndex = 2;
            this.amountNumeric.ValueChangedHandler += new EventHandler(this.OnAmountChanged);
            // 
            // transferPanel
            // 
            this.transferPanel.Controls.Add(this.ButtonPanel);
            this.transferPanel.Controls.Add(this.AvailableValueLabel);
            this.transferPanel.Controls.Add(this.AvailableLabel);
            this.transferPanel.Controls.Add(this.TransferFeeValueLabel);
            this.transferPanel.Controls.Add(this.amountNumeric);
            this.transferPanel.Controls.Add(this.RequiredAmountValueLabel);
            this.transferPanel.Controls.Add(this.AmountLabel);
            this.transferPanel.Controls.Add(this.TransferRateValueLabel);
            this.transferPanel.Controls.Add(this.ResultAmountValueLabel);
            this.transferPanel.Controls.Add(this.TransferFeeLabel);
            this.transferPanel.Controls.Add(this.RequiredAmountLabel);
            this.transferPanel.Controls.Add(this.TransferRateLabel);
            this.transferPanel.Controls.Add(this.ResultAmountLabel);
            this.transferPanel.Location = new Point(0, 108);
            this.transferPanel.Name = "advancedPanel1";
            this.transferPanel.Size = new Size(386, 255);
            // 
            // ButtonPanel
            // 
            this.ButtonPanel.BackColor = Color.Transparent;
            this.ButtonPanel.Controls.Add(this.OperationTextLabel);
            this.ButtonPanel.Controls.Add(this.ExecuteButton);
            this.ButtonPanel.Controls.Add(this.CancelButton2);
            this.ButtonPanel.Location = new Point(0, 213);
            this.ButtonPanel.Name = "buttonPanel";
            this.ButtonPanel.Size = new Size(386, 25);
            this.ButtonPanel.TabIndex = 29;
            // 
            // fromAssetBox
            // 
            this.fromAssetBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.fromAssetBox.DroppedDown = false;
            this.fromAssetBox.Location = new Point(540, 51);
            this.fromAssetBox.MaxDisplayedItems = 10;
            this.fromAssetBox.MaxDropDownWidth = 400;
            this.fromAssetBox.MinDropDownWidth = 20;
            this.fromAssetBox.Name = "asset1ComboBox";
            this.fromAssetBox.SelectedIndex = -1;
            this.fromAssetBox.SelectedItem = null;
            this.fromAssetBox.Size = new Size(98, 21);
            this.fromAssetBox.TabIndex = 30;
            this.fromAssetBox.UseVisualStyleBackColor = true;
            this.fromAssetBox.DropDownStyle = ComboBoxStyle.DropDown;
            this.fromAssetBox.SelectedIndexChanged += new EventHandler(this.OnAssetChanged);
            // 
            // fromAssetLabel
            // 
            this.fromAssetLabel.BackColor = Color.Transparent;
            this.fromAssetLabel.CustomBackColor = Color.Empty;
            this.fromAssetLabel.CustomForeColor = Color.Empty;
            this.fromAssetLabel.CustomShadowColor = Color.Empty;
            this.fromAssetLabel.Location = new Point(441, 51);
            this.fromAssetLabel.Name = "asset1Label";
            this.fromAssetLabel.ShowToolTip = false;
            this.fromAssetLabel.Size = new Size(114, 15);
            this.fromAssetLabel.TabIndex = 0;
            this.fromAssetLabel.Text = "Asset:";
            this.fromAssetLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.fromAssetLabel.TextAlignment = StringAlignment.Near;
            this.fromAssetLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // toAssetLabel
            // 
            this.toAssetLabel.BackColor = Color.Transparent;
            this.toAssetLabel.CustomBackColor = Color.Empty;
            this.toAssetLabel.CustomForeColor = Color.Empty;
            this.toAssetLabel.CustomShadowColor = Color.Empty;
            this.toAssetLabel.Location = new Point(441, 85);
            this.toAssetLabel.Name = "asset2Label";
            this.toAssetLabel.ShowToolTip = false;
            this.toAssetLabel.Size = new Size(114, 15);
            this.toAssetLabel.TabIndex = 0;
            this.toAssetLabel.Text = "Asset:";
            this.toAssetLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.toAssetLabel.TextAlignment = StringAlignment.Near;
            this.toAssetLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // toAssetBox
            // 
            this.toAssetBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.toAssetBox.DroppedDown = false;
            this.toAssetBox.Location = new Point(540, 85);
            this.toAssetBox.MaxDisplayedItems = 10;
            this.toAssetBox.MaxDropDownWidth = 400;
            this.toAssetBox.MinDropDownWidth = 20;
            this.toAssetBox.Name = "asset2ComboBox";
            this.toAssetBox.SelectedIndex = -1;
            this.toAssetBox.SelectedItem = null;
            this.toAssetBox.Size = new Size(98, 21);
            this.toAssetBox.TabIndex = 30;
            this.toAssetBox.UseVisualStyleBackColor = true;
            this.toAssetBox.DropDownStyle = ComboBoxStyle.DropDown;
            this.toAssetBox.SelectedIndexChanged += new EventHandler(this.OnAssetChanged);
            // 
            // fromAccountBox
            // 
            this.fromAccountBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.fromAccountBox.DroppedDown = false;
            this.fromAccountBox.Location = new Point(127, 15);
            this.fromAccountBox.MaxDisplayedItems = 10;
            this.fromAccountBox.MaxDropDownWidth = 400;
            this.fromAccountBox.MinDropDownWidth = 20;
            this.fromAccountBox.MinimumSize = new Size(47, 21);
            this.fromAccountBox.Name = "usersLookup";
            this.fromAccountBox.SelectedIndex = -1;
            this.fromAccountBox.SelectedItem = null;
            this.fromAccountBox.Size = new Size(200, 25);
            this.fromAccountBox.TabIndex = 14;
            this.fromAccountBox.SelectedItemsChanged += new Action<List<com.TalnoNor.Trading.cache.Account>>(this.OnFromAccountsChanged);
            // 
            // toAccountBox
            // 
            this.toAccountBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.toAccountBox.DroppedDown = false;
            this.toAccountBox.Location = new Point(127, 48);
            this.toAccountBox.MaxDisplayedItems = 10;
            this.toAccountBox.MaxDropDownWidth = 400;
            this.toAccountBox.MinDropDownWidth = 20;
            this.toAccountBox.MinimumSize = new Size(47, 21);
            this.toAccountBox.Name = "usersLookup2";
            this.toAccountBox.SelectedIndex = -1;
            this.toAccountBox.SelectedItem = null;
            this.toAccountBox.Size = new Size(200, 25);
            this.toAccountBox.TabIndex = 15;
            this.toAccountBox.SelectedItemsChanged += new Action<List<com.TalnoNor.Trading.cache.Account>>(this.OnToAccountsChanged);
            // 
            // TransferForm
            // 
            this.BackColor = Color.White;
            this.ClientSize = new Size(763, 200);
            this.Controls.Add(this.toAssetBox);
            this.Controls.Add(this.fromAssetBox);
            this.Controls.Add(this.ToAccountLabel);
            this.Controls.Add(this.transferPanel);
            this.Controls.Add(this.fromAccountBox);
            this.Controls.Add(this.toAssetLabel);
            this.Controls.Add(this.fromAssetLabel);
            this.Controls.Add(this.FromAccountLabel);
            this.Controls.Add(this.toAccountBox);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "TransferScreen";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "TransferScreen";
            ((ISupportInitialize)this.CancelButton2).EndInit();
            ((ISupportInitialize)this.ExecuteButton).EndInit();
            ((ISupportInitialize)this.amountNumeric).EndInit();
            this.transferPanel.ResumeLayout(false);
            this.transferPanel.PerformLayout();
            this.ButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
