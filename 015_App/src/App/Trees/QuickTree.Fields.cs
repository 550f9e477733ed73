using System.Collections.Generic;

namespace App.Trees
{
    partial class QuickTree<TNode>
    {
        /// <summary>The tree's top-level nodes; their children hang below them.</summary>
        protected NodeCollection<TNode> hierarchiedNodesList = new NodeCollection<TNode>();

        /// <summary>What the pressed mouse button is doing: nothing, a scroll bar's area or thumb, or dragging a node.</summary>
        protected enum MouseAction
        {
            Nothing,
            HScrollArea,
            HScrollThumb,
            VScrollThumb,
            ItemWoScrollbarDragging
        }
    }
}
