namespace App.Trees
{
    /// <summary>What a tree drew for a node besides its text: the node's hover action buttons.</summary>
    public class NodeGraphics
    {
        public NodeActionButtons actionButtons;
    }
}
