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
        private Indicators.IScriptRuntime performItems;
        private Charting.BackTestProgressPanel progressElement;
        private TcTr.controls.AdvancedStyle.AdvancedComboBox symbolComboBox;

        /// <summary>
        /// The chart-panel switches the back tester turns off in its constructor (trade buttons, order panel, linking,
        /// symbol lookup, templates, symbol change). The program's chart panel has none of these controls, so they are
        /// the back tester's own settings and nothing reads them.
        /// </summary>
        internal bool ShowTradeButtons { get; set; }
        internal bool ShowOrderPanel { get; set; }
        internal bool ShowLinking { get; set; }
        internal bool ShowSymbolLookup { get; set; }
        internal bool AllowTemplates { get; set; }
        internal bool AllowSymbolChange { get; set; }

        /// <summary>Set while the chart must not be reloaded when the panel is populated (nothing sets it yet).</summary>
        private bool suppressReload;
    }
}
