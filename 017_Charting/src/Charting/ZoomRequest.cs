using System.Drawing;

namespace Charting
{
    /// <summary>
    /// The details of a zoom command (ChartProperty.Zoom / ACA_ZOOM_IN_OUT): in, out, or zoom by a
    /// dragged rectangle, and the mouse point to keep fixed (Point.Empty: none).
    /// </summary>
    public class ZoomRequest
    {
        public ZoomRequest(AlertFlags type)
        {
            Type = type;
            MouseLocation = Point.Empty;
        }

        public ZoomRequest(AlertFlags type, Point mouseLocation)
        {
            Type = type;
            MouseLocation = mouseLocation;
        }

        public AlertFlags Type { get; }
        public Point MouseLocation { get; }
    }

    /// <summary>The details of a scroll command (ChartProperty.ScrollChart): the drag direction and the mouse point.</summary>
    public class ChartActionArgs
    {
        public ChartActionArgs(ChartDragDirection direction, Point location = default(Point))
        {
            Direction = direction;
            Location = location;
        }

        public ChartDragDirection Direction { get; }
        public Point Location { get; }
    }

    /// <summary>
    /// The trading permissions the chart's trading menu asks (cancel, modify, close, execute at
    /// market), answered by 018's TradeHistory.TradeAllowance.
    /// </summary>
    public static class TradingRules
    {

        public static TradeHistory.TradeAccessResult CanModifyPosition(OrderTypes.Position2 position)
            => position == null ? TradeHistory.TradeAccessResult.Create() : TradeHistory.TradeAllowance.CheckPositionModify(position);

        public static TradeHistory.TradeAccessResult CanClosePosition(OrderTypes.Position2 position, bool ignoreLockTrading, bool ignorePositionAdmin, bool ignoreLockTradingByPassword)
            => position == null ? TradeHistory.TradeAccessResult.Create() : TradeHistory.TradeAllowance.CheckPositionClose(position, ignoreLockTrading, ignorePositionAdmin, ignoreLockTradingByPassword);

        /// <summary>Whether orders (or positions) may be cancelled/closed in bulk: general trading is allowed.</summary>
        public static TradeHistory.TradeAccessResult CanCancelAll(bool isPosition, bool isUseLockTrading)
            => TradeHistory.TradeAllowance.CheckGeneralTrading(isPosition, isUseLockTrading);
    }
}
