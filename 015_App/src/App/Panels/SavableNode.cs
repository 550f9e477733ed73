using System.Collections.Generic;

namespace App.Panels
{
    /// <summary>
    /// The saved expand state of a node of the script lookup's tree: the node's text, whether it was expanded, and
    /// its children's states, so the tree can be restored after it is rebuilt.
    /// </summary>
    public class SavableNode
    {
        public SavableNode(string node, bool expanded)
        {
            Node = node;
            Expanded = expanded;
            Children = new List<SavableNode>();
        }

        public string Node { get; }

        public bool Expanded { get; }

        public List<SavableNode> Children { get; }

        public void AddChildNode(SavableNode child)
        {
            Children.Add(child);
        }
    }
}
