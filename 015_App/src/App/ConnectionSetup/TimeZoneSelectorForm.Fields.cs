using System;
using System.ComponentModel;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace App.ConnectionSetup
{
    partial class TimeZoneSelectorForm
    {
        private QuickTableControls.QuickTable timeZoneGrid;
    }
}
