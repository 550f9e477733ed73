using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Controls2;
using App.Shared;
using TreeNode = App.Trees.FunctionNode;

namespace App.Trees
{
    partial class QuickTree2
    {
        private string guid;
        private AdvancedTextBox editingTextBox;
    }
}
