using System;

namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// Values the data cache takes from the server's properties.
    /// </summary>
    public partial class Utils
    {
        /// <summary>
        /// The user's login at the introducing broker (server property IB_LOGIN), trimmed; empty
        /// when the server sends none.
        /// </summary>
        public static string IbLogin = "";

        /// <summary>
        /// A user who trades for other clients (broker role), as a multi-account manager does.
        /// </summary>
        public static bool IsTradingUser(com.TalnoNor.Trading.cache.User user)
        {
            return user != null && user.IsRoleBroker();
        }

        /// <summary>
        /// The UTC time of a wire time (milliseconds since 1970-01-01 UTC).
        /// </summary>
        public static DateTime ConvertToDateTime(long wireMilliseconds)
        {
            return new DateTime(Utils.tomilliseconds(wireMilliseconds), DateTimeKind.Utc);
        }

        /// <summary>
        /// Whether the other order is bound to the order (placed for it, e.g. its stop loss or take
        /// profit); with addAlreadyBounded also the order the first one is itself bound to.
        /// </summary>
        public static bool AreOrdersBound(OrderTypes.ProtectiveOrder order, OrderTypes.ProtectiveOrder other, bool addAlreadyBounded)
        {
            if (order == null || other == null || order == other)
            {
                return false;
            }
            return other.BoundOrderId == order.PositionId || (addAlreadyBounded && order.BoundOrderId == other.PositionId);
        }
    }
}
