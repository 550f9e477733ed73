using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using LorbeVik.Cache.Instruments;
using AccountEvents;
using Instruments2;
using MarketDepth;
using QuickTableControls;
using Resources;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Comissions;
using com.TalnoNor.Trading.controls.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace App.Panels
{
    partial class InstrumentDetailsPanel2
    {
        private Controls2.HeaderPanel headerPanel;
    }
}
