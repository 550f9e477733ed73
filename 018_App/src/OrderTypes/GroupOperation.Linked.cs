using com.TalnoNor.Trading.cache;
using TradeHistory;

namespace OrderTypes
{
    public partial class GroupOperation
    {

        public void AddDescriptionLimit(LorbeVik.Cache.Instruments.InstrumentDescription symbol, double amount, double disclosedQty, double koef, object unused)
        {
            SetAmounts(symbol, amount, disclosedQty, koef);
        }

        /// <summary>
        /// The linked (hedge) account of the member account this operation goes to, null when it has none: the
        /// group order's confirmation is shown only for accounts without one.
        /// </summary>
        public Account hedgeAccGroupCache => TradeApplication.Instance.TradeManager.AccountsStore?.GetByAccountLogin(account)?.LinkedAccount;
    }
}
