using com.TalnoNor.Trading.cache;
using OrderRequestMessage = App.Messages.OrderRequestMessage;
using OrderResult = Connections.OrderResult;

namespace Screens
{
    /// <summary>
    /// The main window's trading entry points that it registers at start with the trading actions, the account
    /// check and the login requester: an order placed through its account's connection, a position closed as the
    /// positions panel closes it, an account available while nobody else holds it, and the login prompt.
    /// </summary>
    public class TradeCallbacks
    {
        public static readonly TradeCallbacks Instance = new TradeCallbacks();

        private TradeCallbacks()
        {
        }

        /// <summary>Sends the order through its account's connection; without an account or connection: not sent (null).</summary>
        public OrderResult PlaceOrder(OrderRequestMessage request)
        {
            TradeHistory.DataCache2 cache = request?.Account?.DataCache;
            if (cache == null)
            {
                return null;
            }
            return cache.ConnectionManager.PlaceOrder(request);
        }

        /// <summary>Closes the whole position, as the positions panel's close does.</summary>
        public void ClosePosition(OrderTypes.Position2 position)
        {
            Positions.PositionsPanel.ClosePosition(position);
        }

        /// <summary>An account can be traded when it is there and no other user has locked it.</summary>
        public bool IsAccountAvailable(Account account)
        {
            return account != null && !account.LockedBySomebody;
        }

        /// <summary>Shows the login screen; true when the user logged in.</summary>
        public bool RequestLogin()
        {
            return MainFormBase.TryLogin(null);
        }
    }
}
