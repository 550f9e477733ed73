using System.Collections;
using System.Collections.Generic;
using System;
using com.TalnoNor.Trading.cache;

namespace BuilderPanels
{
    partial class FilteredTradeSource
    {
        private IPerformItems perfItem;

        /// <summary>The performance items the source shows (PerfItem), as the auto-trading source that derives from it reads them.</summary>
        protected IPerformItems fPerfItem
        {
            get { return perfItem; }
        }
    }
}
