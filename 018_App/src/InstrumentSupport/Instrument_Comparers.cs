/*
 * Orders instruments for sorting. When both are futures or options, they are ordered by source
 * name, then expiry date, then strike price, with display name breaking ties. Any other pair is
 * ordered by display name alone. The generic and non-generic comparers share
 * CompareInstrumentKeys; the non-generic one casts its arguments and throws on non-instruments.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using OrderEditing;

namespace InstrumentSupport
{
    internal class InstrumentSortComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            return this.CompareInstruments((IInstrument)x, (IInstrument)y);
        }

        public int CompareInstruments(IInstrument x, IInstrument y)
        {
            return CompareInstrumentKeys(x, y);
        }

        public static int CompareInstrumentKeys(IInstrument x, IInstrument y)
        {
            // A mixed pair, such as a future against a stock, skips straight to display names.
            if (x.isFutureOrOption() && y.isFutureOrOption())
            {
                // Сравнение идет по таким параметрам:
                // symbol + expDate + strikePrice
                int s = string.CompareOrdinal(x.SourceName, y.SourceName);
                if (s != 0) return s;

                s = DateTime.Compare(x.ExpDate, y.ExpDate);
                if (s != 0) return s;

                // For example, with the same symbol and expiry, strike 80 sorts before 90.
                s = x.StrikePrice.CompareTo(y.StrikePrice);
                if (s != 0) return s;
            }

            return string.CompareOrdinal(x.DisplayName, y.DisplayName);
        }
    }

    internal class GenericInstrumentSortComparer : IComparer<IInstrument>
    {
        public int Compare(IInstrument x, IInstrument y)
        {
            return InstrumentSortComparer.CompareInstrumentKeys(x, y);
        }
    }
}
