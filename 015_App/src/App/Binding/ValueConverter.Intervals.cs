using System.Collections.Generic;
using Charting4;

namespace App.Binding
{
    /// <summary>
    /// The settings form's quote interval fields (type 77): the periods of the program's period list offered by their
    /// short display names (the "chart.AllowedPeriods.*" names: 1M, 5M, 1H ...), and a chosen name turned back into
    /// its period.
    /// </summary>
    internal static partial class ValueConverter
    {
        public static object[] GetIntervalNames()
        {
            List<object> names = new List<object>();
            foreach (int period in ChartPeriods.DefaultPeriods.GetPeriods())
            {
                names.Add(GetIntervalName(period));
            }
            return names.ToArray();
        }

        public static string GetIntervalName(int period)
        {
            return ChartPeriods.DefaultPeriods.GetPeriodDisplayName(period);
        }

        /// <summary>The period whose interval name this is; a name of no period is kept as it is.</summary>
        public static object ToQuoteTimeFrame(string name)
        {
            foreach (int period in ChartPeriods.DefaultPeriods.GetPeriods())
            {
                if (GetIntervalName(period) == name)
                {
                    return period;
                }
            }
            return name;
        }
    }
}
