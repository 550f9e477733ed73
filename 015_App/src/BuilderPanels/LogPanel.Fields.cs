using System;
using System.Collections.Generic;
using System.Windows.Forms;
using App.Panels;
using Controls2;
using QuickTableControls;
using Resources;
using ScriptOutput;
using com.TalnoNor.Trading.util;

namespace BuilderPanels
{
    partial class LogPanel
    {
        private bool showToolPanelAlerts;
    }
}
