using Bindings2;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ComboItem = com.TalnoNor.Trading.util.Utils.ComboItem;
using Utils = com.TalnoNor.Trading.util.Utils;

namespace OrderEntry
{
    partial class AdvancedOrderEntry
    {
        private bool isTifUpdating;
        private bool isInstrumentChanged;
    }
}
