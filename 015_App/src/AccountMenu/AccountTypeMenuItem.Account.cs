using com.TalnoNor.Trading.cache;

namespace AccountMenu
{
    partial class AccountTypeMenuItem
    {
        /// <summary>The account the row shows (the account widget selects it when the row is clicked).</summary>
        public Account Account
        {
            get { return itemAccount; }
        }
    }
}
