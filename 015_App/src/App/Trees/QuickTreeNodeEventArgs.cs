using System;

namespace App.Trees
{
    /// <summary>An event of one node of the quick tree (double click, check, collapse): the instrument tree's node.</summary>
    public class QuickTreeNodeEventArgs : EventArgs
    {
        public QuickTreeNodeEventArgs(InstrumentTreeNode node)
        {
            Node = node;
        }

        public InstrumentTreeNode Node { get; private set; }
    }
}
