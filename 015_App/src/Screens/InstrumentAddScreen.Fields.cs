using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;

namespace Screens
{
    partial class InstrumentAddScreen
    {
        private RefreshHandler onSelectCallback;
        private RefreshHandler onHideCallback;
        private AccountLookup.AdvancedSymbolLookup symbolsLookup;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel instrumentsLabel;
        private static InstrumentAddScreen instance;
        private System.ComponentModel.IContainer components;
    }
}
