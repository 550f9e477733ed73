using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using App.Panels;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using InstrumentLimits;
using Instruments2;
using Interfaces;
using Resources;
using TableItems;
using App.Shared;

namespace OrderEntry
{
    partial class AdvancedOrderEntry
    {
        private DateTime noQuoteTimestamp;
        private bool orderTypesDirty;
        // The visible parameters last entered for each order type, kept while another type is chosen.
        private System.Collections.Generic.Dictionary<int, System.Collections.ArrayList> storedOrderTypeProperties = new System.Collections.Generic.Dictionary<int, System.Collections.ArrayList>();
    }
}
