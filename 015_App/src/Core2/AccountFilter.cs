using System.Collections.Generic;
using com.TalnoNor.Trading.cache;

namespace Core2
{
    /// <summary>
    /// The trade-allowance question of the orders menu's group cancel (OrdersPanel.PreparePopup): may these accounts trade this
    /// instrument - asked as a market order (10031, as the panels' other rights checks ask) of the default product type,
    /// with the clicked order's side and route kept beside it.
    /// </summary>
    public class AccountFilter : TradeHistory.AccountFilter
    {
        public int Side { get; }

        public string Route { get; }

        public AccountFilter(List<Account> accounts, IInstrument instrument, int side, string route)
            : base(accounts, instrument, 10031, ProductType.General)
        {
            Side = side;
            Route = route;
        }
    }
}
