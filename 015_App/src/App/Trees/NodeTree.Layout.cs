namespace App.Trees
{
    public abstract partial class NodeTree<TNode>
    {
        /// <summary>Where the nodes' buttons sit (the tree's layout reads it: Right by default).</summary>
        public ButtonAlignment ButtonAlignment
        {
            get { return buttonAlignment; }
            set
            {
                buttonAlignment = value;
                Invalidate();
            }
        }
    }
}
