using com.TalnoNor.Trading.cache;

namespace App.Panels
{
    /// <summary>
    /// The linkable-account service the account details panel registers its account with while
    /// account linking is on: the session's account linking (Charting.AccountLinking), whose primary
    /// account the linked panels and a new order follow.
    /// </summary>
    public static class LinkableAccountService
    {
        public static void SubscribeToLinkableAccountService(this Accounts2.IAccountRepository accounts, Account account)
        {
            global::Charting.UserSession.Current?.GetAccountSelection().SetPrimaryAccount(account);
        }
    }
}
