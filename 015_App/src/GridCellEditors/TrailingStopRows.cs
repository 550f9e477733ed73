using Accounts;
using OrderTypes;

namespace GridCellEditors
{
    /// <summary>
    /// The trailing-stop painter's names for the rows it tests (the program's rows for the instrument and order
    /// rows a drag carries: the watchlist row and the orders table row) and for their order's type and trail.
    /// </summary>
    public static class TrailingStopRows
    {
        extension(WatchlistItem row)
        {
            /// <summary>The row's working order: a watchlist row carries none in this build, so it draws no icon.</summary>
            public ProtectiveOrder Order => null;
        }

        /// <summary>The order a cached order stands for: the order itself.</summary>
        public static ProtectiveOrder GetOrder(this ProtectiveOrder order)
        {
            return order;
        }

    }
}
