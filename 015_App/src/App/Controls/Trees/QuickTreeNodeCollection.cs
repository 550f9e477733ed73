namespace App.Controls.Trees
{
    /// <summary>The root nodes of an editable tree: the trees' node collection (App.Trees.NodeCollection) under this tree's name.</summary>
    public class QuickTreeNodeCollection<TNode> : App.Trees.NodeCollection<TNode>
    {
    }
}
