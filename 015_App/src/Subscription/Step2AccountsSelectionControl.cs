/*
 * A wizard step that lets the user choose accounts for a strategy and enter an investment amount
 * for each one. On Load it builds one numeric row per account and renders the rows into the
 * scrollable panel. It uses the strategy's own accounts, or else the given account or the current
 * login. Every later selection change in the user selector rebuilds the rows. GetAccountAmounts
 * reads the edited values back, and the wizard may move on only while at least one row exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AppSettings;
using HotKeys;
using Localization;
using Theming;
using Ui2;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.TradingIdeas;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.terminal;
using com.TalnoNor.Trading.util;
using Ui3;

#pragma warning disable 1591

namespace Subscription
{
    using StrategyModels;
    using TradingStrategy = global::TradingIdeas.TradingIdea;

    /// <summary>
    ///    Step 2: Select accounts and sum to invest
    /// </summary>
    [ControlName("Step2AccountsSelectionControl")]
    public partial class Step2AccountsSelectionControl : UserControl, ILocalizable, IStepPage, IContentControl
    {
        public string Guid => guid;


        public Step2AccountsSelectionControl(TradingStrategy strategy, Account account = null) 
        {
            // Starts empty, so before Load runs IsNextStepAllowed is false and GetAccountAmounts
            // returns an empty list.
            amountProperties = new ArrayList();
            guid = GuidFactory.NewGuid();
            InitializeComponent();

            this.strategy = strategy;
            this.account = account;
            panelAmountSelectors.SetScrollColor(Color.Transparent);
            
            userSelector.SetDataCache(AppContext2.AppContext.CurrentUser().DataCache.DCache);
            userSelector.Settings.AllowRemove = true;

            userSelector.PopulateUsers(Utils.CurrentAccountLogin, true);

            // Dispose removes this handler again.
            userSelector.UserChanged += OnUserChanged;
        }        
        
        protected override void Dispose(bool disposing)
        {
            // Runs whether or not disposing is true, so the handler is removed on every dispose
            // path.
            userSelector.UserChanged -= OnUserChanged;

            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }


        private void OnUserChanged(object sender, EventArgs eventArgs)
        {
            // Each selection change throws away the current rows and any values typed into them,
            // rebuilding them from saved subscriptions.
            UpdateAmounts(userSelector.GetSelectedAccounts(false));
        }


        /// <summary>
        ///     Adds user list from account control to amount control
        /// </summary>
        private void OnControlLoad(object sender, EventArgs e)
        {
            var copyingAccounts = strategy.Accounts.Select(s => s.AccountLogin).ToArray();
            // For example, strategy accounts A and B give rows for A and B; with none and no
            // account passed in, the single row is for the current login.
            var usersSetAccount = copyingAccounts.Length > 0 ? copyingAccounts : new[] { account == null ? Utils.CurrentAccountLogin : account.AccountLogin };
            UpdateAmounts(usersSetAccount);
            // The selector receives only the strategy's accounts, not the fallback login used for
            // the rows.
            userSelector.SelectAccounts(copyingAccounts.ToList());
        }


        /// <summary>
        ///     Updates list of investment amounts based on list of chosen accounts. Takes the values from already saved subscriptions (is set)
        ///     and puts `2` if there is no saved amount
        /// </summary>
        /// <param name="accountNames"></param>
        private void UpdateAmounts(IEnumerable<string> accountNames)
        {
            // A new list replaces the old one, so no earlier row survives a rebuild.
            amountProperties = new ArrayList();
            foreach (var accountName in accountNames)
            {
                var account = AppContext2.AppContext.CurrentUser().DataCache.AccountManager.GetByAccountLogin(accountName);
                strategy.SubscriptionInformation.TryGetValue(account, out AccountSubscription existingInformation);

                var label = "tradingIdeas.SubscriptionScreen.Step2AccountsSelectionControl.AmountLabel";
                // Defaults to 2 unless a saved subscription has status Subscribed, in which case
                // its amount is used. A saved 5.5 that is Subscribed shows 5.5, while an
                // unsubscribed record still shows 2.
                double value = 2;
                if (existingInformation != null && existingInformation.Status == TradingStrategySubscriptionStatus.Subscribed)
                {
                    value = existingInformation.Amount;
                }

                // The row is named by the account login, which GetAccountAmounts uses to find the
                // account again. Input is limited to 0.01 through 99, in steps of 0.01 with two
                // decimals, and no negatives.
                var property = new DynProperty(accountName, value, 1, "property.appearance")
                {
                    PropertyComment = Localizer.Get(label, new[] { accountName }, null),
                    DecimalPlaces = 2,
                    Increment = 0.01,
                    Minimal = 0.01,
                    Maximal = 99,
                    AllowMinus = false,
                    Tooltip = Localizer.Get("tradingIdeas.Misc.Tooltips.SetPercent")
                };
                
                amountProperties.Add(property);
            }

            // Both callbacks are empty, so edits are only read back later through
            // GetAccountAmounts; the panel is laid out at this control's width.
            ActionDispatcher.FillPropertyPanel(panelAmountSelectors, amountProperties, () => { }, property => { }, false, true, false, -1, new AdvancedPanelSettings
            {
                Layout = LayoutMode.Default,
                Width = Width,
            }, 8, 15);
        }


        /// <summary>
        ///    Localizes labels captions etc.
        /// </summary>
        public void Localize()
        {
            var localizationKey = "tradingIdeas.SubscriptionScreen.Step2AccountsSelectionControl";

            lblTitle.Text = Localizer.Get($"{localizationKey}.Title");
            
            lblAccounts.Text = Localizer.Get($"{localizationKey}.Account");

            
            lblTooltip.Text = Localizer.Get($"{localizationKey}.Description");
        }


        /// <summary>
        ///     Returns list of investment amounts for current investment setts
        /// </summary>
        /// <returns></returns>
        public List<AccountAmount> GetAccountAmounts()
        {
            var subscriptionResult = new List<AccountAmount>();
            foreach (DynProperty property in amountProperties)
            {
                var account = AppContext2.AppContext.CurrentUser().DataCache.AccountManager.GetByAccountLogin(property.Name);
                // Rows whose login no longer resolves or whose value is not a double are skipped,
                // so the result can be shorter than the number of rows.
                if (account != null && property.Value is double)
                {
                    var subscription = new AccountAmount(account, (double) property.Value);
                    subscriptionResult.Add(subscription);
                }
            }

            return subscriptionResult;
        }

        
        /// <summary>
        ///     Next step is allowed if amounts list is specified
        /// </summary>
        public bool IsNextStepAllowed => amountProperties.Count > 0;


        /// <summary>
        /// Attaches OnControlLoad to Load, which fills the amount rows when the control first
        /// loads.
        /// </summary>
        private void InitializeComponent()
        {
            userSelector = new UserSelector();
            panelAmountSelectors = new ScrollablePanel();
            lblTooltip = new AdvancedLabel();
            lblTitle = new AdvancedLabel();
            lblAccounts = new AdvancedLabel();
            SuspendLayout();
            //
            // userSelector
            //
            userSelector.AllowAll = true;
            userSelector.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            userSelector.Location = new Point(0, 37);
            userSelector.Name = "userSelector";
            userSelector.SelectedLogins = "";
            userSelector.Size = new Size(412, 27);
            userSelector.TabIndex = 1;
            //
            // panelAmountSelectors
            //
            panelAmountSelectors.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            panelAmountSelectors.AutoScroll = true;
            panelAmountSelectors.SetCustomScroll(true);
            panelAmountSelectors.Location = new Point(0, 63);
            panelAmountSelectors.Name = "panelAmountSelectors";
            panelAmountSelectors.Size = new Size(412, 154);
            panelAmountSelectors.TabIndex = 2;
            //
            // lblTooltip
            //
            lblTooltip.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lblTooltip.CustomBackColor = Color.Empty;
            lblTooltip.CustomForeColor = Color.Empty;
            lblTooltip.CustomShadowColor = Color.Empty;
            lblTooltip.Location = new Point(0, 220);
            lblTooltip.Name = "lblTooltip";
            lblTooltip.ShowToolTip = false;
            lblTooltip.Size = new Size(412, 35);
            lblTooltip.TabIndex = 3;
            lblTooltip.Text = "Please define...";
            lblTooltip.TextAlign = ContentAlignment.MiddleLeft;
            lblTooltip.TextAlignment = StringAlignment.Near;
            lblTooltip.TextLineAlignment = StringAlignment.Near;
            //
            // lblTitle
            //
            lblTitle.CustomBackColor = Color.Empty;
            lblTitle.CustomForeColor = Color.Empty;
            lblTitle.CustomShadowColor = Color.Empty;
            lblTitle.Location = new Point(0, 0);
            lblTitle.Name = "lblTitle";
            lblTitle.ShowToolTip = false;
            lblTitle.Size = new Size(412, 13);
            lblTitle.TabIndex = 4;
            lblTitle.Text = "Investment amount";
            lblTitle.TextAlign = ContentAlignment.MiddleLeft;
            lblTitle.TextAlignment = StringAlignment.Near;
            lblTitle.TextLineAlignment = StringAlignment.Center;
            //
            // lblAccounts
            //
            lblAccounts.CustomBackColor = Color.Empty;
            lblAccounts.CustomForeColor = Color.Empty;
            lblAccounts.CustomShadowColor = Color.Empty;
            lblAccounts.Location = new Point(0, 21);
            lblAccounts.Name = "lblAccounts";
            lblAccounts.ShowToolTip = false;
            lblAccounts.Size = new Size(412, 13);
            lblAccounts.TabIndex = 4;
            lblAccounts.Text = "Accounts";
            lblAccounts.TextAlign = ContentAlignment.MiddleLeft;
            lblAccounts.TextAlignment = StringAlignment.Near;
            lblAccounts.TextLineAlignment = StringAlignment.Center;
            //
            // Step2AccountsSelectionControl
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(lblAccounts);
            Controls.Add(lblTitle);
            Controls.Add(lblTooltip);
            Controls.Add(panelAmountSelectors);
            Controls.Add(userSelector);
            Name = "Step2AccountsSelectionControl";
            Size = new Size(412, 255);
            Load += OnControlLoad;
            ResumeLayout(false);
        }
    }
}
