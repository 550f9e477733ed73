using System;
using System.Drawing;
using Charting3;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using TradeHistory;

namespace Charting
{
    /// <summary>
    /// The helpers the chart's files call on com.TalnoNor.Trading.util.Utils: clock readings
    /// under other names, the display time of a bar, the clamping of a requested history range,
    /// value comparisons and the log.
    /// </summary>
    public static class UtilsNames
    {
        extension(Utils)
        {
            #region pens

            /// <summary>
            /// The pen of a seasonality line: its colour and width, the width kept between 1 and the
            /// renderer's line thickness (the third argument; the plainest reading of it).
            /// </summary>
            public static Pen GetThicknessForSeasonality(Color color, int width, int thickness)
            {
                int w = Math.Max(1, thickness > 0 ? Math.Min(width, thickness) : width);
                return new Pen(color, w);
            }

            #endregion

            #region time

            public static long ticksPerSecond => TimeSpan.TicksPerSecond;

            /// <summary>
            /// A bar's time (UTC ticks) in the chart's time zone.
            /// </summary>
            /// <summary>
            /// A time (UTC ticks) in the user's time zone; without daylight saving the zone's base
            /// offset is applied (the volume dots' tooltip).
            /// </summary>
            public static DateTime minLocal(long utcTicks, DataCache2 dataCache, TimeZoneInfo timeZone, bool daylightSaving)
            {
                DateTime utc = new DateTime(Math.Max(0L, utcTicks), DateTimeKind.Utc);
                if (timeZone == null)
                    return utc;
                if (!daylightSaving)
                    return new DateTime(utc.Ticks + timeZone.BaseUtcOffset.Ticks, DateTimeKind.Unspecified);
                return TimeZoneInfo.ConvertTimeFromUtc(utc, timeZone);
            }

            public static DateTime ToDisplayTime(long utcTicks, DataCache2 dataCache, string timeZoneName, TimeZoneInfo timeZone)
            {
                DateTime utc = new DateTime(Math.Max(0L, utcTicks), DateTimeKind.Utc);
                if (timeZone == null)
                    return utc;
                try
                {
                    return TimeZoneInfo.ConvertTimeFromUtc(utc, timeZone);
                }
                catch (ArgumentException)
                {
                    return utc;
                }
            }

            /// <summary>
            /// The range of bars a series maps: a custom range keeps both ends (swapped when given
            /// backwards); otherwise the range is open towards the present.
            /// </summary>
            public static void CorrectChartDataPeriod(ref long fromTicks, ref long toTicks, InstrumentDescription description, ChartHost cashItem, object options, bool alignToSession, bool customRange)
            {
                if (customRange)
                {
                    if (fromTicks > toTicks)
                    {
                        long t = fromTicks;
                        fromTicks = toTicks;
                        toTicks = t;
                    }
                    return;
                }
                toTicks = DateTime.MaxValue.Ticks;
            }

            /// <summary>
            /// Moves date back by count trading days (Saturdays and Sundays are skipped).
            /// </summary>
            public static void SubtractTradingDays(ref DateTime date, DateTime from, int count)
            {
                int left = count;
                while (left > 0)
                {
                    date = date.AddDays(-1);
                    if (date.DayOfWeek != DayOfWeek.Saturday && date.DayOfWeek != DayOfWeek.Sunday)
                        left--;
                }
            }

            #endregion

            #region program switches under the chart's names

            /// <summary>Alerts are hidden or not allowed for this user.</summary>
            public static bool AlertsDisabled => !AlertManagement.AlertManager.Instance.IsEnabled;

            #endregion

            #region switches nothing sets

            /// <summary>
            /// Switches of the chart that no setting of the program turns on.
            /// </summary>
            public static bool ForceAllSessions => false;
            public static bool IgnoreTimeFrameInfo => false;
            /// <summary>Session highlights take the theme's colour instead of their own (off: the colour is a setting).</summary>
            public static bool UseUiColor => false;
            /// <summary>A chart template is being applied (the template menu applies one without such a phase): false.</summary>
            public static bool IsTemplateLoading => false;
#endregion
#region values
            /// <summary>A new pen of the colour and width, with the dash style of the given index (ApplyLineStyle).</summary>
            public static Pen CreatePen(Color color, int width, int style) { return Utils.ApplyLineStyle(new Pen(color, width), style); }
            /// <summary>Gives the pen the width and returns it.</summary>
            public static Pen ConfigurePen(Pen pen, int width) { pen.Width = width; return pen; }
            /// <summary>Whether the grid's highlight lines are drawn after their width changed: a width above 0 draws them.</summary>
            public static bool UpdateFormat(bool highlighted, int width) { return width > 0; }
            /// <summary>A new pen of the colour, width and dash style.</summary>
            public static Pen CreatePen(Color color, int width, System.Drawing.Drawing2D.DashStyle dashStyle) { return new Pen(color, width) { DashStyle = dashStyle }; }

            /// <summary>
            /// A value that is not a number or infinite gives the fallback.
            /// </summary>
            public static double trimDouble(double value, double fallback) { return double.IsNaN(value) || double.IsInfinity(value) ? fallback : value; }

            /// <summary>
            /// Whether value compares to reference as the symbol says (text symbols never match a
            /// number). The last argument (a lot size) is not used in the comparison.
            /// </summary>
            public static bool IsValueIsDesiredByComparingSymbols(double value, double reference, ComparingSymbols symbol, double lotSize)
            {
                switch (symbol)
                {
                    case ComparingSymbols.Less: return value < reference;
                    case ComparingSymbols.LessOrEqual: return value <= reference;
                    case ComparingSymbols.More: return value > reference;
                    case ComparingSymbols.MoreOrEqual: return value >= reference;
                    case ComparingSymbols.Equal: return value == reference;
                    case ComparingSymbols.NotEqual: return value != reference;
                    default: return false;
                }
            }


            #endregion

            #region defaults the chart passes to its quantity helpers

#endregion
#region log
            /// <summary>Writes the exception to the given stream (the drawing code passes Console.Error).</summary>
            public static void ShowDebug(string format, params object[] args) { Utils.DebugPrint(args == null || args.Length == 0 ? format : string.Format(format, args)); }

            #endregion

            #region trading modes (the flags the chart's trading lines test)

            /// <summary>The simplified retail mode (fewer buttons on the SL/TP lines): 018 has no such mode, so false.</summary>
            public static bool IsRetail() => false;
            /// <summary>A click on the chart picks a price for the order entry (no such mode in 018): false.</summary>
            public static bool isPriceSelectionMode() => false;
            /// <summary>Stop orders are placed as stop-limit orders (no such setting in 018): false.</summary>
            public static bool IsMwstActive() => false;
            /// <summary>Whether the position's prices come from the trading flow (all of 018's positions do).</summary>
            public static bool IsFlowSource(OrderTypes.Position2 position) => position != null;
            public static bool IsOneOf(int value, params int[] values) => values != null && Array.IndexOf(values, value) >= 0;

            #endregion
        }
    }
}
