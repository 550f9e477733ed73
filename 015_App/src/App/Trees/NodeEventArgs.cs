using System;

namespace App.Trees
{
    /// <summary>An event of one node of a tree (double click, check, collapse).</summary>
    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(FunctionNode node)
        {
            Node = node;
        }

        public FunctionNode Node { get; private set; }
    }
}
