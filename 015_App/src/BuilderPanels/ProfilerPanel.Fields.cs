using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using App.Panels;
using Builder;
using Controls2;
using Profiling;
using QuickTableControls;
using Resources;
using Runtime.Script;
using ScriptContainers;
using ScriptParams;
using com.TalnoNor.Trading.util;
using TableRow = QuickTableControls.TableRow;

namespace BuilderPanels
{
    partial class ProfilerPanel
    {
        private bool showToolPanelAlerts;
        private bool showTachometer;
    }
}
