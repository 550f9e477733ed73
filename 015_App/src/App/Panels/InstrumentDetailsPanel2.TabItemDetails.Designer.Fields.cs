using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using LorbeVik.Abstractions.Instruments;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Settlement;
using LorbeVik.Trading.Brokers.Algorithmic;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.common;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.amConditions;
using com.TalnoNor.Trading.controls.cache;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.controls.panels;
using com.TalnoNor.Trading.glcore;
using com.TalnoNor.Trading.resource;
using com.TalnoNor.Trading.util;

namespace App.Panels
{
    partial class InstrumentDetailsPanel2
    {
        private OrderEntry2.MamManagerControl managerControl;
    }
}
