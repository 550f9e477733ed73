using System;
using System.Drawing;
using System.Windows.Forms;
using AppPaths;
using Forms2;
using Theming;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace App.ConnectionSetup
{
    partial class ShowNextTimePanel
    {
        private AdvancedCheckBox showNextTimeCheckBox;
    }
}
