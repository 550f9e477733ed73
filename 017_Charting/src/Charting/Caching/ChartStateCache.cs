/*
 * Holds two double-keyed dictionaries of doubles and an int index as public fields, with no logic.
 */
using System.Collections.Generic;

namespace Charting.Caching
{
    internal class ChartStateCache
    {
        public Dictionary<double, double> priceLevels = new Dictionary<double, double>();
        public Dictionary<double, double> volumeLevels = new Dictionary<double, double>();
        public int lastIndex;
    }
}
