using System.Linq;

namespace BuilderPanels
{
    /// <summary>
    /// The order that closes a (hedged) position, as the builder's orders panel removes its row when the position is
    /// closed: the working order of the position's book that refers to the position (its PositionId2 is the
    /// position's id) and is not one of its SL/TP orders; null when there is none.
    /// </summary>
    internal static class Position2Names
    {
        extension(OrderTypes.Position2 position)
        {
            public OrderTypes.ProtectiveOrder GetCloseOrder()
            {
                var book = position.DataCache?.OpenOrdersCache;
                if (book == null || string.IsNullOrEmpty(position.PositionId))
                    return null;
                return book.Orders.FirstOrDefault(o => o != null && o.PositionId2 == position.PositionId && !o.IsStopOrTakeOrder());
            }
        }
    }
}
