using System.Collections.Generic;
using System.Linq;

namespace Screens
{
    /// <summary>The positions selected in the open positions view (Positions.PositionsView).</summary>
    public class SessionSelection
    {
        internal static readonly SessionSelection Current = new SessionSelection();

        public List<OrderTypes.Position2> GetSelectedItems()
        {
            return GetSelectedItems(false);
        }

        /// <summary>All the selected positions, or (true) those with a stop loss or take profit order.</summary>
        public List<OrderTypes.Position2> GetSelectedItems(bool withProtectiveOrders)
        {
            Positions.PositionsPanel view = Positions.PositionsView.GetCurrent();
            List<OrderTypes.Position2> positions = view?.GetSelectedPositions() ?? new List<OrderTypes.Position2>();
            if (!withProtectiveOrders)
            {
                return positions;
            }
            return positions.Where(p => p != null && (p.GetStopLoss() != null || p.GetTakeProfit() != null)).ToList();
        }
    }
}
