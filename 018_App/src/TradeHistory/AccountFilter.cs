using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using OrderTypes;
using System.Collections.Generic;
using LorbeVik.Cache.Instruments;

namespace TradeHistory
{
    /// <summary>
    /// A question to the trade allowance: may these accounts place an order of this type and
    /// product on this instrument (TradeAllowance.Evaluate, which asks CheckNewOrder).
    /// </summary>
    public partial class AccountFilter
    {
        public List<Account> Accounts { get; }

        public IInstrument Instrument { get; }

        public int OrderType { get; }

        public ProductType ProductType { get; }

        public AccountFilter(List<Account> accounts, IInstrument instrument, int orderType, ProductType productType)
        {
            Accounts = accounts;
            Instrument = instrument;
            OrderType = orderType;
            ProductType = productType;
        }
    }
}
