using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using App.Panels;
using OrderEntry2;
using Controls2;
using Resources;
using Instruments2;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.cache;
using LorbeVik.Cache.Instruments;

namespace Screens
{
    partial class ClosePositionsForm
    {
        private IContainer components;
        private CloseAllPositionsPanel closePanel;
    }
}
