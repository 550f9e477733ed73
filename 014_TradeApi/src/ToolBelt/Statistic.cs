using System;
using System.Linq;
using System.Collections.Generic;
using com.TalnoNor.Trading.util;

namespace TradeApi.ToolBelt
{
    /// <summary>
    /// Provides access to statistics.
    /// </summary>
    public sealed class Statistic
    {
        private readonly BaseScript _script;

        internal Statistic(BaseScript script)
        {
            _script = script;
        }

        /// <summary>
        /// Information: How many Market Orders were submitted during strategy run.
        /// </summary>
        public int SendedOrders
        {
            get
            {
                // Every property casts the script to CSharpScript, so a Statistic built over any
                // other BaseScript throws InvalidCastException.
                return ((Runtime.Script.CSharpScript)_script).ScriptCache.DataFeed.OrdersSent;
            }
        }

        /// <summary>
        /// Start time of the statistics
        /// </summary>
        public DateTime StartTimeUtc
        {
            get
            {
                // The stored start time is converted to UTC, so a local value such as 14:00 at
                // UTC+2 is returned as 12:00.
                return ((Runtime.Script.CSharpScript)_script).ScriptCache.DataFeed.SessionStart.ToUniversalTime();
            }
        }

        /// <summary>
        /// Statistics working time
        /// </summary>
        public TimeSpan WorkTime
        {
            get
            {
                // Reads the runtime tick count tracked by the statistics manager.
                return ((Runtime.Script.CSharpScript)_script).ScriptCache.DataFeed.GetWorkingTime();
            }
        }

        /// <summary>
        /// Information: Initial or Actual balance, depending on chosen view
        /// </summary>
        public double Balance
        {
            get
            {
                return ((Runtime.Script.CSharpScript)_script).ScriptCache.DataFeed.account.Balance;
            }
        }

        /// <summary>
        /// Information: How many Market Orders were accepted by Exchange during strategy run.
        /// </summary>
        public int AcceptedOrders
        {
            get
            {
                return ((Runtime.Script.CSharpScript)_script).ScriptCache.DataFeed.OrdersPlaced;
            }
        }

        /// <summary>
        /// Information: How many Market Orders were rejected during strategy run.
        /// </summary>
        public int RejectedOrders
        {
            get
            {
                return ((Runtime.Script.CSharpScript)_script).ScriptCache.DataFeed.OrdersFailed;
            }
        }

        /// <summary>
        /// Information: How many Market Orders were filled (put one time only) during strategy run.
        /// </summary>
        public int FilledOrders
        {
            get
            {
                // Each normal trade is counted as two fills, an entry and an exit, and each active
                // position adds one more. For example, 5 trades and 2 open positions give 5 * 2 +
                // 2 = 12.
                return ((Runtime.Script.CSharpScript)_script).ScriptCache.DataFeed.Report.NumberOfTrades[StatisticRowType.Total] * 2 + GetPositions().Count;
            }
        }

        /// <summary>
        /// Information: How many Market Orders were cancelled during strategy run.
        /// </summary>
        public int CancelledOrders
        {
            get
            {
                return ((Runtime.Script.CSharpScript)_script).ScriptCache.DataFeed.CanceledOrdersCount;
            }
        }

        /// <summary>
        /// Information: How many Long Positions can be counted during strategy run.
        /// </summary>
        public int LongPos
        {
            get
            {
                // Counts only active positions on the buy side, taken from the statistics source.
                return GetPositions().Count(l => l.Operation == (int)Trading.PositionSide.Buy);
            }
        }

        /// <summary>
        /// Information: How many Short Positions can be counted during strategy run.
        /// </summary>
        public int ShortPos
        {
            get
            {
                // Counts only active positions on the sell side.
                return GetPositions().Count(l => l.Operation == (int)Trading.PositionSide.Sell);
            }
        }

        /// <summary>
        /// Information: Result (Profit, Loss or equal) of strategy's current open Positions (not including Commissions).
        /// </summary>
        public double OpenGrossPnL
        {
            get
            {
                return ((Runtime.Script.CSharpScript)_script).ScriptCache.DataFeed.GetOpenProfit();
            }
        }

        /// <summary>
        /// Information: Result (Profit, Loss or equal) of strategy during it's operation time, including closed and current open Positions (not including Commissions).
        /// </summary>
        public double TotalGrossPnL
        {
            get
            {
                var gross = ((Runtime.Script.CSharpScript)_script).ScriptCache.DataFeed.Report.GrossProfit;
                // When the report has no gross profit yet, 0 is returned instead of a null
                // dereference.
                return gross != null ? gross.Total : 0.0;
            }
        }

        /// <summary>
        /// The active positions are read through the account's data cache and filtered by the
        /// strategy: its own positions.
        /// </summary>
        private List<OrderTypes.Position2> GetPositions()
        {
            var strategy = ((Runtime.Script.CSharpScript)_script).ScriptCache.DataFeed;
            return strategy.account.DataCache.OpenOrdersCache.ActivePositions.Where(p => strategy.IsOwnOrder(p.PositionId)).ToList();
        }
    }
}
