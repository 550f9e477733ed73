/*
 * Orders instruments for sorting. When both are futures or options, they compare by source name,
 * then expiry date, then strike price, and any remaining tie, or any other pair, falls to display
 * name. All string comparisons are ordinal, so they are case-sensitive and independent of culture.
 */
using System;
using System.Collections;
using OrderTypes;

namespace InstrumentBuilding
{
    internal class InstrumentComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            // Arguments that are not IInstrument make the cast throw.
            return this.CompareTyped((IInstrument)x, (IInstrument)y);
        }

        public int CompareTyped(IInstrument x, IInstrument y)
        {
            return InstrumentComparer.CompareInstruments(x, y);
        }

        public static int CompareInstruments(IInstrument x, IInstrument y)
        {
            // A future or option paired with any other type skips straight to the display name
            // comparison.
            if (x.isFutureOrOption() && y.isFutureOrOption())
            {
                int num = string.CompareOrdinal(x.SourceName, y.SourceName);
                if (num != 0)
                {
                    return num;
                }
                int num2 = DateTime.Compare(x.ExpDate, y.ExpDate);
                if (num2 != 0)
                {
                    return num2;
                }
                int num3 = x.StrikePrice.CompareTo(y.StrikePrice);
                if (num3 != 0)
                {
                    return num3;
                }
            }
            return string.CompareOrdinal(x.DisplayName, y.DisplayName);
        }
    }
}
