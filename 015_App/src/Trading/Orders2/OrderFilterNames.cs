using OrderTypes;
using TradeHistory;

namespace Trading.Orders2
{
    /// <summary>
    /// The account filter's names over the session's order book: the login the session is signed in with, the book
    /// (its "pending orders cache"), an open order or position by id, a closed position by id, and an item's id.
    /// </summary>
    internal static class OrderFilterNames
    {
        extension(DataCache2 cache)
        {
            public string getUserSessionLogin()
            {
                return cache.GetCurrentUser()?.Login ?? cache.UserName;
            }
        }

        extension(IOrderBook book)
        {
            public PositionBase getBaseOrderPosition(string id)
            {
                return (PositionBase)book.FindOrder(id) ?? book.FindPositionById(id);
            }

            public Position2 getClosedPosition(string id)
            {
                return book.ClosedPositions?.Find(p => p.GetId() == id);
            }
        }
    }
}
