using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.screen;
using com.TalnoNor.Trading.util;
using App.Trading.Ui;
using App.ConnectionSetup;
using ControlLayout;
using Actions;
using Positions;
using TalnoNor.Workspaces;

namespace com.TalnoNor.Trading.controls.element
{
    partial class DateTimePanelForStatusBar
    {
        private int _width;
    }
}
