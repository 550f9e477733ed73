using Bindings2;
using AccountLookup;
using System;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.common;
using System.Drawing;
using System.Collections.Generic;
using com.TalnoNor.Trading.messages;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.dictionary;
using TradeControls.Channel;
using TradeControls.Controls.OrderEntry;
using Instruments2;
using Core2;
using Resources;
using com.TalnoNor.Trading.controls.AdvancedStyle;

using AccountGroup = OrderTypes.AccountGroup;

namespace OrderEntry
{
    partial class MamOrderEntryPanel
    {
        private AccountGroup selectedMamGroup;
        private MamGroupLookup mamGroupLookup;
        // The quantity box's decimal places, kept once the parameters table is applied, for the MAM lot-range message.
        private int lotsInputMode;
        // The size strip below the SL/TP rows (created and placed on the entry at its first use).
        private PositionSizeControl sizeControlInstance;
        private PositionSizeControl sizeControl
        {
            get
            {
                if (sizeControlInstance == null)
                {
                    sizeControlInstance = new PositionSizeControl();
                    Controls.Add(sizeControlInstance);
                }
                return sizeControlInstance;
            }
        }
    }
}
