using System;
using System.Collections.Generic;

namespace App.Trees
{
    /// <summary>
    /// A node dragged in a tree: the node, the node under the mouse, and on a drop the lists it leaves and enters and
    /// its new place. A handler sets Cancel to refuse the drag or the drop.
    /// </summary>
    public class NodeEventArgs2 : EventArgs
    {
        public FunctionNode DraggedNode { get; set; }

        public FunctionNode TargetNode { get; set; }

        public List<FunctionNode> OldParent { get; set; }

        public List<FunctionNode> NewParent { get; set; }

        public int NewIndex { get; set; }

        public bool Cancel { get; set; }
    }
}
