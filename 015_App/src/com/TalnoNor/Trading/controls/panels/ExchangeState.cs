/*
 * A serializable selection of exchanges: All starts as true, and SelectedExchanges starts as an
 * empty list of BoolValue entries.
 */
using System;
using System.Collections.Generic;

using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.dataprocessing;

namespace com.TalnoNor.Trading.controls.panels
{
    [Serializable]
    class ExchangeState
    {
        public bool All { get; set; }
        public List<util.Utils.BoolValue> SelectedExchanges = new List<util.Utils.BoolValue>();
        public ExchangeState()
        {
            this.All = true;
        }
    }

}
