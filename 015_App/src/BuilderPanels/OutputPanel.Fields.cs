using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using App.Panels;
using QuickTableControls;
using AccountSelection;
using com.TalnoNor.Trading.util;
using Builder;
using BuilderCore;
using Controls2;
using Execution;
using Resources;
using Scripting;

namespace BuilderPanels
{
    partial class OutputPanel
    {
        private OutputTable outputTable;
        private ToolStripMenuItem clearMenuItem;
        private ToolStripMenuItem copyMenuItem;
    }
}
