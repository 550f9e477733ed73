using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using AccountPerformance;
using OrderEntry2;
using Runtime.Shared;
using ApplicationHost = Charting.UserSession;

namespace ProjectWizard
{
    partial class ScriptConsoleVersionForm
    {
        private ScriptConsoleVersionForm instance;
    }
}
