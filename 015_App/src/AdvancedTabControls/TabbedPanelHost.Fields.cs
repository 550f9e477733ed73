using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Localization;
using AppSettings;

namespace AdvancedTabControls
{
    partial class TabbedPanelHost
    {
        private AdvancedTabStrip tabStrip;
        private AdvancedPanel tabFrame;
        private Panel contentPanel;
    }
}
