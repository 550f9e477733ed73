using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using ApplicationHost = Charting.UserSession;
using TcTr = com.TalnoNor.Trading;
using TrCCI = LorbeVik.Cache.Instruments;

namespace BuilderPanels
{
    partial class BuilderBackTesterPanel
    {
        private bool isFillingSymbols;
        private bool chartUpdatePending;
        private IPerformItems performItems;
        private Charting.ProgressElement progressElement;
        private TcTr.controls.AdvancedStyle.AdvancedComboBox symbolComboBox;
    }
}
