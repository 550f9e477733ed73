using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using AppSettings;
using Theming;

namespace App.Controls.Trees
{
    partial class EditableTree
    {
        private QuickTreeNodeCollection<ConnectionNode> m_nodes;
        private AdvancedTextBox m_edit_tbox;
    }
}
