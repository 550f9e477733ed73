/*
 * Orders instruments for generic sorted collections by passing both to InstrumentComparer's shared
 * static comparison.
 */
using System.Collections.Generic;
using OrderTypes;

namespace InstrumentBuilding
{
    internal class GenericInstrumentComparer : IComparer<IInstrument>
    {
        public int Compare(IInstrument x, IInstrument y)
        {
            return InstrumentComparer.CompareInstruments(x, y);
        }
    }
}
