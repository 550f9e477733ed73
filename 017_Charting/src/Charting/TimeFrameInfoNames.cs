using Charting3;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cash;

namespace Charting
{
    /// <summary>
    /// The chart's files read the time frame of a series (Charting3.TimeFrameInfo) under other
    /// names: its period in seconds, its chart type, the kind of study it builds (clusters,
    /// market profile, Renko, ticks) and the kind of data its bars are made of.
    /// </summary>
    public static class TimeFrameInfoNames
    {
        extension(TimeFrameInfo t)
        {
            #region period

            public int GetPeriodSeconds() { return t.Period * 60; }

            #region price type and data

            /// <summary>The kind of chart (as ChartHost.GetChartType: 0 ticks, 1 bars) and the history type it is built from (4 trades).</summary>
            public int GetChartType() { return t.Period == 0 ? 0 : 1; }

            /// <summary>
            /// What the series shows: clusters or a market profile (the study the time frame's
            /// mode carries), Renko bricks, ticks (period 0) or plain time bars.
            /// </summary>
            public SelectionKind GetKind()
            {
                if (t.Mode is ClusterAnalysis)
                    return SelectionKind.Cluster;
                if (t.Mode is ProfileAnalysis)
                    return SelectionKind.Profile;
                if (t.ChartDataType == ChartDataType.Renco)
                    return SelectionKind.Renko;
                if (t.Period == 0)
                    return SelectionKind.TimeTick;
                return SelectionKind.Standard;
            }

            /// <summary>
            /// The study the series' bars are built for (the kind of the mode's trade analysis): clusters, a market
            /// profile, or Standard for every other chart (time, tick, Renko, Kagi, line break, point and figure bars).
            /// </summary>
            public SelectionKind GetAnalysisKind()
            {
                SelectionKind kind = t.GetKind();
                return kind == SelectionKind.Cluster || kind == SelectionKind.Profile ? kind : SelectionKind.Standard;
            }

            /// <summary>
            /// The kind of series the window's bars are built from: Bar for plain time bars (a
            /// standard series), else the study or tick kind GetKind gives.
            /// </summary>
            public SelectionKind GetActualBaseSeriesTypeInWindow()
            {
                SelectionKind kind = t.GetKind();
                return kind == SelectionKind.Standard ? SelectionKind.Bar : kind;
            }

            /// <summary>
            /// What the bars are made of: ticks (period 0), range bars (the range study or the
            /// period 2011 that stands for it), bars of a custom period (a multiple of 2011),
            /// intraday bars (under a day) or bars of a day or more.
            /// </summary>
            public SeriesDataKind GetSeriesDataKind()
            {
                if (t.Period == 0)
                    return SeriesDataKind.Tick;
                if (t.Mode is RangeSettings || t.Period == 2011)
                    return SeriesDataKind.Range;
                if (t.Period % 2011 == 0)
                    return SeriesDataKind.UnfixedInterval;
                return t.Period < 1440 ? SeriesDataKind.Intraday : SeriesDataKind.Interval;
            }

            #endregion

            #endregion

        }

        extension(TimeFrameInfo)
        {
            /// <summary>
            /// No time frame is set: neither the filter nor the fallback handed with it (the volume
            /// profile passes null as the fallback).
            /// </summary>
            public static bool NotSetFilter(TimeFrameInfo filter, TimeFrameInfo fallback) { return filter == null && fallback == null; }

            /// <summary>
            /// The length in seconds of count units of a time period (the volume profile compares
            /// its period with the chart's bars by it); ticks have none.
            /// </summary>
            public static int GetFilterSeconds(TimePeriods unit, int count)
            {
                switch (unit)
                {
                    case TimePeriods.Second: return count;
                    case TimePeriods.Minute: return count * 60;
                    case TimePeriods.Hour: return count * 3600;
                    case TimePeriods.Day: return count * 86400;
                    case TimePeriods.Week: return count * 604800;
                    case TimePeriods.Month: return count * 2592000;
                    case TimePeriods.Year: return count * 31536000;
                    default: return 0;
                }
            }
        }

    
        /// <summary>
        /// The volume profile's names of the data kinds: minute bars and day bars are both plain
        /// time bars (ChartDataType.Default; the period tells them apart).
        /// </summary>
        extension(ChartDataType)
        {
        }

        /// <summary>
        /// A time frame without a time unit (ticks: the first of the units), as the volume
        /// profile tests GetIntervalType against it.
        /// </summary>
        extension(TimePeriods)
        {
        }
    }
}
