using System.Collections;
using System.Collections.Generic;
using System;
using com.TalnoNor.Trading.cache;

namespace BuilderPanels
{
    partial class FilteredTradeSource
    {
        private Indicators.IScriptRuntime perfItem;
    }
}
