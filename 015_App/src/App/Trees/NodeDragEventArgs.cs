using System.Collections.Generic;
using System.ComponentModel;

namespace App.Trees
{
    /// <summary>
    /// A node dragged within or between instrument trees: the node dropped, the node it is dropped
    /// into and the position there, the lists it leaves and joins; a handler sets Cancel to refuse it.
    /// </summary>
    public class NodeDragEventArgs : CancelEventArgs
    {
        public InstrumentTreeNode DroppedNodes { get; set; }
        public InstrumentTreeNode DropedIntoNode { get; set; }
        public int DropedIntoPosition { get; set; }
        public List<InstrumentTreeNode> FromList { get; set; }
        public List<InstrumentTreeNode> ToList { get; set; }
    }
}
