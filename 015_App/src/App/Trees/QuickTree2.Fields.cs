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
        /// <summary>F2 renames the selected node; forwardRenameKey: the key goes on to the tree as well.</summary>
        public bool RenameNodeFlag { get; set; }
        private bool forwardRenameKey;
        private AdvancedTextBox editingTextBox;
    }
}
