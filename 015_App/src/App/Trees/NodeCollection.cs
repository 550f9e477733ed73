using System;
using System.Collections.Generic;

namespace App.Trees
{
    /// <summary>The nodes of a tree level; the tree redraws when the root level is cleared (Cleared).</summary>
    public class NodeCollection<TNode> : List<TNode>
    {
        public event Action Cleared;

        public new void Clear()
        {
            base.Clear();
            Cleared?.Invoke();
        }
    }
}
