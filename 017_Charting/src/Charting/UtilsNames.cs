using System;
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
            #region time

            public static long ticksPerSecond => TimeSpan.TicksPerSecond;
            public static DateTime UtcNowCached() { return Utils.GetUtcNow(); }
            public static DateTime getCurrentTime() { return Utils.GetCurrentTime(); }
            public static DateTime CurrentTime() { return Utils.GetCurrentTime(); }

            /// <summary>
            /// A bar's time (UTC ticks) in the chart's time zone.
            /// </summary>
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

            #endregion

            #region values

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

            /// <summary>
            /// The product type the chart's quantities are counted in (AccountMetrics,
            /// PointerDrawer): the general one.
            /// </summary>
            public static ProductType DefaultRounding => ProductType.General;
            public static ProductType DefaultAmountFormatter => ProductType.General;
            public static ProductType DefaultVolumeStep => ProductType.General;
            public static ProductType DefaultPrecision => ProductType.General;
            public static ProductType DefaultQuantityMode => ProductType.General;
            public static ProductType EmptyArgs => ProductType.General;
            public static ProductType NumberFormat => ProductType.General;
            public static ProductType SimpleChart => ProductType.General;
            public static ProductType __n8ec8bb1b7a871e549e80d81c => ProductType.General;

            /// <summary>
            /// A volume as text under the names of Utils.FormatVolume.
            /// </summary>
            public static string RoundTick(double volume, string text, bool? abbreviate) { return Utils.FormatVolume(volume, text, abbreviate); }
            public static string formatAmountDouble(double volume, string text, bool? abbreviate) { return Utils.FormatVolume(volume, text, abbreviate); }

            #endregion

            #region log

            public static void ShowDebug(Exception e) { Utils.ExceptionLog(e); }
            public static void WriteErrLog(Exception e) { Utils.ExceptionLog(e); }
            public static void GenerateException(Exception e) { Utils.ExceptionLog(e); }

            #endregion
        }
    }
}
