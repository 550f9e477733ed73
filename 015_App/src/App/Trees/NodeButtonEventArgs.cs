using System;

namespace App.Trees
{
    /// <summary>A click on the button of a tree node: the node it belongs to.</summary>
    public class NodeButtonEventArgs : EventArgs
    {
        public NodeButtonEventArgs(object node)
        {
            Node = node;
        }

        public object Node { get; private set; }

        /// <summary>The node as an instrument tree's node (the lookups' hashed name).</summary>
        public InstrumentTreeNode ful
        {
            get { return Node as InstrumentTreeNode; }
        }
    }
}
