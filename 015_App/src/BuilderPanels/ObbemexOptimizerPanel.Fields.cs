using System;
using System.Windows.Forms;
using System.Xml;
using App.Panels;
using Builder;
using Controls2;
using QuickTableControls;
using Resources;
using com.TalnoNor.Trading.util;

namespace BuilderPanels
{
    partial class ObbemexOptimizerPanel
    {
        private bool showToolPanelAlerts;
    }
}
