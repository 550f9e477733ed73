namespace App.Trees
{
    public partial class FunctionNode
    {
        /// <summary>The images drawn at the node's right with their click action (the script lookup's info icon); held with the node.</summary>
        public NodeImageSet InfoImages { get; set; }

        /// <summary>The node's weight when the tree sorts (the script lookup gives a folder the count of scripts below it).</summary>
        public int Weight { get; set; }
    }
}
