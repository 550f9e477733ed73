using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using App.Grid;
using GridCellEditors;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;

namespace DebugVisualization
{
    using QuickTable = QuickTableControls.QuickTable;
    partial class ScriptDataEditForm
    {
        private QuickTable GridData;
    }
}
