using Account = com.TalnoNor.Trading.cache.Account;

namespace App.Panels
{
    partial class InstrumentDetailsPanel2
    {
        /// <summary>The account the details are shown for (GetAccount: the linked one, else the current one, else the user's first).</summary>
        private Account CurrentAccount => GetAccount();
    }
}
