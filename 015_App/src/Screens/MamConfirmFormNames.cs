using com.TalnoNor.Trading.cache;
using TradeHistory;

namespace Screens
{
    /// <summary>
    /// The MAM confirmation's name for the account behind a group operation's login (GroupOperation.account is the
    /// login): the account store's account of that login (as GroupOperation.hedgeAccGroupCache finds it), null when no
    /// store or no such account.
    /// </summary>
    internal static class MamConfirmFormNames
    {
        public static Account GetAccount(this string login)
        {
            return TradeApplication.Instance.TradeManager.AccountsStore?.GetByAccountLogin(login);
        }
    }
}
