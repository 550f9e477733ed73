using System;

namespace App.Panels
{
    /// <summary>An image of a tree node was clicked: the node.</summary>
    public class NodeImageClickArgs : EventArgs
    {
        public NodeImageClickArgs(App.Trees.FunctionNode node)
        {
            Node = node;
        }

        public App.Trees.FunctionNode Node { get; }
    }
}
