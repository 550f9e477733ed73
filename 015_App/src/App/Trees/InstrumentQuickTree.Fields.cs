using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls;
using Controls2;
using App.Shared;

namespace App.Trees
{
    partial class InstrumentQuickTree
    {
        private NodeCollection<InstrumentTreeNode> roots;
        private bool isInstrumentDefaultsMode;
    }
}
