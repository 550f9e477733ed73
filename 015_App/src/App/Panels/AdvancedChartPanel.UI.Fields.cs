using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using com.TalnoNor.Trading.controls;
using LorbeVik.Cache.Instruments;
using Charting;
using ChartContainers;
using Controls2;
using Instruments2;
using Interfaces;
using OrderEntry;
using OrderEntry2;
using Resources;
using App.Shared;

namespace App.Panels
{
    partial class AdvancedChartPanel2
    {
        private ChartQuantityBarControl _quantityBar;
    }
}
