using System.Collections.Generic;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using OrderTypes;

namespace TradeHistory
{
    /// <summary>
    /// The positions menu's checks: edit, close through the order entry, reverse (close and open the other side for
    /// the same amount), and trailing stop.
    /// </summary>
    public partial class TradeAllowance
    {
        /// <summary>The positions may be modified: allowed when at least one of them may (as CheckOrdersModify).</summary>
        public static TradeAccessResultSet CanModify(Position2[] positions)
        {
            var reasons = new List<TradeAccessResult>();
            bool result = false;
            foreach (Position2 position in positions ?? new Position2[0])
            {
                var resp = CheckPositionModify(position);
                reasons.Add(resp);
                if (resp.IsAllowed)
                    result = true;
            }
            return new TradeAccessResultSet { IsBlocked = result, Reasons = reasons };
        }

        /// <summary>The position may be closed through the order entry (= CheckPositionClose).</summary>
        public static TradeAccessResult CanCloseByOe(Position2 position, CheckContext context, bool ignoreLockTrading)
        {
            return CheckPositionClose(position, ignoreLockTrading);
        }

        /// <summary>
        /// The position may be reversed: it may be closed, and an order of the other side (at market, or a limit
        /// order) may be placed for its instrument in its account and product type.
        /// </summary>
        public static TradeAccessResult CanReverse(Position2 position, bool ignoreLockTrading, bool atMarket)
        {
            var close = CheckPositionClose(position, ignoreLockTrading);
            if (!close.IsAllowed || position == null)
                return close;
            return CheckNewOrder(new List<Account> { position.Account }, position.Instrument, atMarket ? 10031 : 10030, position.ProductCategory, -1, ignoreLockTrading);
        }

        /// <summary>The positions may be reversed (all: the "reverse all" items): allowed when at least one may.</summary>
        public static TradeAccessResultSet CanReversePositions(Position2[] positions, bool all)
        {
            var reasons = new List<TradeAccessResult>();
            bool result = false;
            foreach (Position2 position in positions ?? new Position2[0])
            {
                var resp = CanReverse(position, false, true);
                reasons.Add(resp);
                if (resp.IsAllowed)
                    result = true;
            }
            return new TradeAccessResultSet { IsBlocked = result, Reasons = reasons };
        }

        /// <summary>
        /// A trailing stop may be run on the position: it may be modified and the account's rules allow trailing
        /// stops (FUNCTION_TRAILING_STOP). customSl: the variant that opens with the user's stop loss, the same check.
        /// </summary>
        public static TradeAccessResult CanRunTrailingStop(Position2 position, bool customSl)
        {
            var modify = CheckPositionModify(position);
            if (!modify.IsAllowed || position == null)
                return modify;
            if (!TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_TRAILING_STOP", position.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleTrStop);
            return TradeAccessResult.CreateAllowed();
        }
    }
}
