/*
 * Orders instrument types by SortId from highest to lowest, and types with equal SortId by Name
 * using the string's culture-sensitive CompareTo.
 */
namespace InstrumentTypeLookup
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using com.TalnoNor.Trading.cache;

    internal class InstrumentTypeComparer : IComparer<InstrumentType>
    {
        public int Compare(InstrumentType xx, InstrumentType yy)
        {
            if (yy.SortId != xx.SortId)
            {
                return yy.SortId - xx.SortId;
            }
            else
            {
                return xx.Name.CompareTo(yy.Name);
            }
        }
    }
}
