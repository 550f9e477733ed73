using com.TalnoNor.Trading.cache;

namespace Trading.Orders2
{
    internal partial class OrderFilter
    {
        /// <summary>
        /// The transfer form's name of the same confirmation (Screens/TransferForm: checked on Execute for the account the
        /// money leaves): true when the transfer may go ahead. The owner argument is taken and not read, as above.
        /// </summary>
        public static bool CheckAccount(Account acc, object owner)
        {
            return ConfirmForeignAccount(acc);
        }
    }
}
