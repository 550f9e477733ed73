using com.TalnoNor.Trading.cache;
using TradeHistory;

namespace OrderTypes
{
    public partial class GroupOperation
    {
        /// <summary>The MAM confirmation's names: the amounts per instrument (= balances) and setting one (= SetAmounts; the
        /// last argument, which the confirmation passes as null, is not used).</summary>
        public System.Collections.Generic.Dictionary<LorbeVik.Cache.Instruments.InstrumentDescription, OrderQuantity> descLimits => balances;

        public void AddDescriptionLimit(LorbeVik.Cache.Instruments.InstrumentDescription symbol, double amount, double disclosedQty, double koef, object unused)
        {
            SetAmounts(symbol, amount, disclosedQty, koef);
        }

        /// <summary>
        /// The linked (hedge) account of the member account this operation goes to, null when it has none: the
        /// group order's confirmation is shown only for accounts without one.
        /// </summary>
        public Account hedgeAccGroupCache => TradeApplication.Instance.TradeManager.AccountsStore?.GetAccountByLogin(account)?.LinkedAccount;
    }
}
