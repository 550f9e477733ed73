/*
 * Provides two axis-label formatters. One prints values with the default ToString and ignores the
 * level; the other forwards the level and value to caller-supplied delegates, one for legends and
 * one for values.
 */
using System;

namespace Charting
{
    /// <summary>
    /// Formats level for axis value.
    /// </summary>
    public class DefaultValueFormatter : ILevelFormatter
    {
        public virtual string FormatLegend(int level, double value)
        {
            // Uses the current culture's default number format and ignores the level.
            return value.ToString();
        }

        public virtual string FormatValue(int level, double value)
        {
            return value.ToString();
        }
    }

    /// <summary>
    /// Formats values with the supplied delegates.
    /// </summary>
    public class DelegateValueFormatter : ILevelFormatter
    {
        Func<int, double, string> legendFormatter;
        Func<int, double, string> valueFormatter;

        /// <summary>
        /// One delegate serves both legends and values.
        /// </summary>
        public DelegateValueFormatter(Func<int, double, string> legendFormatter)
        {
            this.legendFormatter = legendFormatter;
            this.valueFormatter = legendFormatter;
        }

        public DelegateValueFormatter(Func<int, double, string> legendFormatter,
                                      Func<int, double, string> valueFormatter)
        {
            this.legendFormatter = legendFormatter;
            this.valueFormatter = valueFormatter;
        }

        public virtual string FormatLegend(int level, double value)
        {
            return legendFormatter(level, value);
        }

        public virtual string FormatValue(int level, double value)
        {
            return valueFormatter(level, value);
        }
    }
}
