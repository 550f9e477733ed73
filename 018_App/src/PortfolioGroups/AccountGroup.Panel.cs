using com.TalnoNor.Trading.PortfolioManagement.Groups;

namespace PortfolioGroups
{
    /// <summary>The portfolio groups panel's names: a group switched active (rebalanced automatically) or not, and a group
    /// closed before the manager drops it (its accounts released).</summary>
    public partial class AccountGroup
    {
        public void setAutoRebalance(bool active)
        {
            IsActive = active;
            NotifyChanged();
        }

        /// <summary>The group's account entries (its PmAccounts), as the accounts table lists them.</summary>
        public System.Collections.Generic.List<PmAccount> GetPmAccounts() => new System.Collections.Generic.List<PmAccount>(Accounts.Values);
    }
}
