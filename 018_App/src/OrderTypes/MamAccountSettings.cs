/*
 * Holds one managed account's settings inside a group allocation: the linked trading account, its
 * asset balance for the chosen instrument, management fees, and allocation figures. Setting the
 * account by login, by object or through a constructor goes through SetAccount or LoadAccountFees.
 * These resolve the account against the current user's accounts, refresh the balance and copy fee
 * terms from the user's fee bindings. Changing Instrument or Scale recomputes the balance, and
 * those setters and Equity raise Changed. OrderQuantity pairs a quantity with a disclosed
 * quantity.
 */
using System;

namespace OrderTypes
{
    public partial class MamAccountSettings
    {
        /// <summary>
        /// Setting goes through SetAccount, so a value not among the current user's accounts leaves
        /// the link null.
        /// </summary>
        public  com.TalnoNor.Trading.cache.Account LinkedAccount
        {
            get
            {
                return this.linkedAccount;
            }
            set
            {
                this.SetAccount(value);
            }
        }

        /// <summary>
        /// Looks up the account by AccountLogin among the current user's accounts and links the
        /// instance found there, not the one passed in, then reloads balance and fees.
        /// </summary>
        public  void SetAccount(com.TalnoNor.Trading.cache.Account mamAccount)
        {
            System.Collections.Generic.Dictionary<string, com.TalnoNor.Trading.cache.Account> accounts = TradeHistory.TradeApplication.Instance.TradeManager.GetAccountsOfCurrentUser();
            this.linkedAccount = ((mamAccount != null && accounts.ContainsKey(mamAccount.AccountLogin)) ? accounts[mamAccount.AccountLogin] : null);
            this.LoadAccountFees(this.linkedAccount, null, false);
        }

        /// <summary>
        /// Re-resolves the present link. This drops it if the account no longer belongs to the
        /// current user and picks up a new instance for the same login.
        /// </summary>
        public  void RefreshAccount()
        {
            this.SetAccount(this.linkedAccount);
        }

        /// <summary>
        /// Without a data cache or current user nothing changes, not even the link. Explicit
        /// allocations and their activate flag replace the user's stored bindings. The first
        /// binding whose AccountName equals the account id sets all four fee fields, zeroed with
        /// type NONE when fees are inactive. An exception for one binding is caught and the next
        /// one tried.
        /// </summary>
        public  void LoadAccountFees(com.TalnoNor.Trading.cache.Account a, App.Alerts.MamFeeAllocation[] mamSubAccountParam = null, bool activateMamFeesParam = false)
        {
            App.Alerts.MamFeeAllocation[] array = null;
            bool flag = false;
            if (TradeHistory.TradeApplication.Instance.TradeManager.DCache != null && TradeHistory.TradeApplication.Instance.TradeManager.DCache.LoginInfo.CurrentUser != null)
            {
                if (mamSubAccountParam != null)
                {
                    array = mamSubAccountParam;
                    flag = activateMamFeesParam;
                }
                else
                {
                    array = TradeHistory.TradeApplication.Instance.TradeManager.DCache.GetUserPinBindings(TradeHistory.TradeApplication.Instance.TradeManager.DCache.LoginInfo.CurrentUser.Id, out flag);
                }
                this.linkedAccount = a;
                if (this.linkedAccount != null)
                {
                    this.accountLogin = this.linkedAccount.AccountLogin;
                    // This call passes true for the flag regardless of Scale, unlike the
                    // Instrument and Scale setters.
                    this.Balance = this.linkedAccount.GetAssetBalanceCorrect(this.Instrument, true);
                    foreach (App.Alerts.MamFeeAllocation mamSubAccount in array)
                    {
                        try
                        {
                            if (mamSubAccount.AccountName == this.linkedAccount.AccountId)
                            {
                                this.ManagementFeeType = (flag ? mamSubAccount.FeeType : com.TalnoNor.Trading.message.EMamManagementFeeType.NONE);
                                this.ManagementFee = (flag ? mamSubAccount.FeeRate : 0.0);
                                this.ManagementFeeMinimum = (flag ? mamSubAccount.FeeMinimum : 0.0);
                                this.FeeAssetName = (flag ? TradeHistory.TradeApplication.Instance.TradeManager.DCache.FindAsset(mamSubAccount.Priority).Name : "");
                                return;
                            }
                        }
                        catch
                        {
                        }
                    }
                    return;
                }
                // With no linked account the balance is cleared, while fee fields keep their
                // earlier values.
                this.Balance = null;
            }
        }

        public  double Equity
        {
            get
            {
                return this.equity;
            }
            set
            {
                // Changed is raised only when the value really differs; the Instrument and Scale
                // setters raise it on every assignment.
                if (this.equity != value)
                {
                    this.equity = value;
                    if (this.changed != null)
                    {
                        this.changed(this, EventArgs.Empty);
                    }
                }
            }
        }

        public  double MarketValue
        {
            get
            {
                if (this.LinkedAccount != null)
                {
                    // Without an asset balance, the account's cross-priced current balance is
                    // used; otherwise the Net account value for that balance is multiplied by its
                    // cross price.
                    return (this.Balance == null) ? this.LinkedAccount.CurrentBalanceCrossPrice : (com.TalnoNor.Trading.util.Utils.GetAccountValue(HotKeyAction.Net, this.LinkedAccount, this.Balance, null) * this.Balance.getCrossPrice());
                }
                return 0.0;
            }
        }

        public  IInstrument Instrument
        {
            get
            {
                return this.instrument;
            }
            set
            {
                this.instrument = value;
                if (this.linkedAccount != null)
                {
                    // The flag is true only at the default scale of 10000.
                    this.Balance = this.linkedAccount.GetAssetBalanceCorrect(this.Instrument, this.scale == 10000);
                }
                else
                {
                    this.Balance = null;
                }
                if (this.changed != null)
                {
                    this.changed(this, EventArgs.Empty);
                }
            }
        }

        public  int Scale
        {
            get
            {
                return this.scale;
            }
            set
            {
                this.scale = value;
                if (this.linkedAccount != null)
                {
                    this.Balance = this.linkedAccount.GetAssetBalanceCorrect(this.Instrument, this.scale == 10000);
                }
                else
                {
                    this.Balance = null;
                }
                if (this.changed != null)
                {
                    this.changed(this, EventArgs.Empty);
                }
            }
        }

        public  string AccountLogin
        {
            get
            {
                return this.accountLogin;
            }
            set
            {
                this.accountLogin = value;
                // Assigning LinkedAccount runs SetAccount, which overwrites accountLogin with the
                // resolved account's login. A locked account is then unlinked again, leaving that
                // login in place and Balance null.
                this.LinkedAccount = TradeHistory.TradeApplication.Instance.TradeManager.AccountsStore.FindAccountByFullName(this.accountLogin);
                if (this.LinkedAccount != null && this.LinkedAccount.LockedBySomebody)
                {
                    this.LinkedAccount = null;
                }
            }
        }

        public  double Ratio
        {
            get
            {
                return this.ratio;
            }
            set
            {
                this.ratio = value;
            }
        }

        public  MamAccountSettings(string account)
        {
            this.AccountLogin = account;
        }

        /// <summary>
        /// When there is no data cache or current user, this leaves the object unlinked.
        /// </summary>
        public  MamAccountSettings(com.TalnoNor.Trading.cache.Account correctAccount)
        {
            this.LoadAccountFees(correctAccount, null, false);
        }

        /// <summary>
        /// The copy reloads fees and balance from the linked account instead of copying them, and
        /// neither Description nor Changed subscribers carry over. Initializers run in order, so
        /// Scale and then Instrument each recompute Balance.
        /// </summary>
        public  MamAccountSettings Clone()
        {
            return new MamAccountSettings(this.LinkedAccount)
            {
                IsActive = this.IsActive,
                Equity = this.Equity,
                Leverage = this.Leverage,
                Scale = this.scale,
                MarginRequirement = this.MarginRequirement,
                Allocation = this.Allocation,
                CurrentBalance = this.CurrentBalance,
                TargetBalance = this.TargetBalance,
                Limit = this.Limit,
                IsSelected = this.IsSelected,
                Instrument = this.Instrument,
                Ratio = this.Ratio
            };
        }

        /// <summary>
        /// Returns the login field, which is empty until a login or an account is set.
        /// </summary>
        public override string ToString()
        {
            return this.accountLogin;
        }

        /// <summary>
        /// Subscription is lock-free: the combined delegate is swapped in with CompareExchange and
        /// retried if another thread changed it first.
        /// </summary>
        public event EventHandler Changed
        {
            add
            {
                EventHandler eventHandler = this.changed;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.changed, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler eventHandler = this.changed;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.changed, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        public  string FeeAssetName;

        public  com.TalnoNor.Trading.message.EMamManagementFeeType ManagementFeeType;

        public  double ManagementFee;

        public  double ManagementFeeMinimum;

        private com.TalnoNor.Trading.cache.Account linkedAccount;

        public  com.TalnoNor.Trading.cache.AssetBalance Balance;

        private double equity;

        public  double Leverage;

        public  double MarginRequirement;

        public  double Allocation;

        public  double CurrentBalance;

        public  double TargetBalance;

        public  double Limit;

        public  bool IsSelected;

        private IInstrument instrument;

        private EventHandler changed;

        public  string Description;

        public  bool IsActive = true;

        // The names the group allocation and the order ticket read these under.
        public  com.TalnoNor.Trading.cache.AssetBalance AssetBalance => this.Balance;

        public  double Percent
        {
            get { return this.Allocation; }
            set { this.Allocation = value; }
        }

        public  com.TalnoNor.Trading.cache.Account Account => this.LinkedAccount;

        public  bool IsEnabled => this.IsActive;

        /// <summary>
        /// The linked account is locked by another user.
        /// </summary>
        public  bool IsBlocked => this.LinkedAccount != null && this.LinkedAccount.LockedBySomebody;

        /// <summary>
        /// The scale at which balances are requested with the flag set; see the Instrument and
        /// Scale setters.
        /// </summary>
        private int scale = 10000;

        private string accountLogin = "";

        private double ratio = 1.0;
    }

    public class OrderQuantity
    {
        public  OrderQuantity(double quantity, double disclosedQty)
        {
            this.Quantity = quantity;
            this.DisclosedQuantity = disclosedQty;
        }

        /// <summary>
        /// With one argument the whole quantity is disclosed.
        /// </summary>
        public  OrderQuantity(double quantity) : this(quantity, quantity)
        {
        }

        public  OrderQuantity() : this(0.0, 0.0)
        {
        }

        public  double Quantity;

        public  double DisclosedQuantity;

        public  double Amount => this.Quantity;

        public  double Weight => this.DisclosedQuantity;
    }
}
