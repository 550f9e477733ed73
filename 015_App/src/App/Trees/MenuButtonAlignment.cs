namespace App.Trees
{
    /// <summary>Where a QuickTree draws a node's menu button: by the node (Node).</summary>
    public enum MenuButtonAlignment
    {
        Node
    }
}
