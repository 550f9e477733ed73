using System;
using App.Trees;

namespace App.ConnectionSetup
{
    /// <summary>
    /// A node dragged onto an action tree of the toolbar customizer: the dragged node (target), the index it
    /// would be inserted at, and whether the handler took care of the drop itself (the tree then does not move
    /// the node, or refuses it while it is dragged over).
    /// </summary>
    public class ActionNodeDropEventArgs : EventArgs
    {
        public FunctionNode target;
        public int dragNodeIndex;
        public bool messageResult;
    }
}
