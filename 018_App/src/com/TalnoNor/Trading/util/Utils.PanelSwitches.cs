using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;

namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// Trading switches the panels share (stop-limit orders, read-only mode), line dash styles by
    /// their index in the settings, and small helpers of the panels.
    /// </summary>
    public partial class Utils
    {
        #region stop orders sent as stop-limit

        /// <summary>
        /// Stop orders are sent as stop-limit orders, the limit StopLimitOffset ticks beyond the stop.
        /// </summary>
        public static bool UseStopLimitOrders;

        public static int StopLimitOffset = 3;

        #endregion

        #region read-only mode: the terminal shows but does not trade


        #endregion

        #region dash styles by their index (0 solid, 1 dash, 2 dot, 3 dash-dot, 4 dash-dot-dot)

        public static Pen ApplyLineStyle(Pen pen, int style)
        {
            pen.DashStyle = style >= (int)DashStyle.Solid && style <= (int)DashStyle.DashDotDot ? (DashStyle)style : DashStyle.Solid;
            return pen;
        }

        #endregion

        /// <summary>
        /// What the server limits for a panel kind: how many panels, or how many rows a panel holds.
        /// </summary>
        public enum ThrottlingControlType
        {
            COUNT,
            ROWS
        }

        #region panels' helpers

        /// <summary>
        /// Text centred both ways.
        /// </summary>
        public static readonly StringFormat CenteredFormat = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };

        /// <summary>
        /// The pause between the bars a backtest replays (0: as fast as it can).
        /// </summary>
        public static int BacktestingDelay;

        /// <summary>
        /// The back tester's speed when none is chosen: 10, the fastest of its scale (no pause between the bars).
        /// </summary>
        public const int DefaultBacktesterSpeed = 10;

        /// <summary>
        /// How a backtest's replay steps through its quotes (Off: paced by BacktestingDelay only).
        /// </summary>
        public static QuoteStepping QuoteStepMode;

        /// <summary>
        /// The back-tester shows no message boxes: a message is kept for the caller instead (runs
        /// without a user, such as a batch of tests).
        /// </summary>
        public static bool IsSilentMode;

        /// <summary>An optimization (many passes of a strategy) is running in the back-tester.</summary>
        public static bool IsOptimizing;

        /// <summary>
        /// Moves the start of a history range to the given number of days before its end.
        /// </summary>
        public static void ShiftStartTime(ref DateTime startTime, DateTime stopTime, int daysCount)
        {
            startTime = stopTime.AddDays(-daysCount);
        }

        public static double ValidOrDefault(double value, double defaultValue)
        {
            return double.IsNaN(value) || double.IsInfinity(value) ? defaultValue : value;
        }

        /// <summary>
        /// Decimals to show a value with: at least min, more for small values (up to max), so that
        /// two significant digits remain.
        /// </summary>
        public static int GetDecimals(double value, int min, int max)
        {
            double abs = Math.Abs(value);
            int decimals = min;
            while (decimals < max && abs > 0 && abs < Math.Pow(10, 1 - decimals))
            {
                decimals++;
            }
            return decimals;
        }

        #endregion
    }
}
