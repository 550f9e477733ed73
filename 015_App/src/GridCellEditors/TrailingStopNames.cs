using OrderTypes;

namespace GridCellEditors
{
    /// <summary>The order type ids the trailing-stop painter compares with.</summary>
    public static class OrderKind
    {
        /// <summary>The trailing stop order type (10034, as the trade checks name it).</summary>
        public const int TrailingStop = 10034;
    }

    /// <summary>
    /// The trailing-stop painter's names for a position's stop order (its stop-loss order) and that
    /// order's trail offset (TrailingOffset).
    /// </summary>
    public static class TrailingStopNames
    {
        extension(Position2 position)
        {
        }
    }
}
