using TreeNode = App.Trees.FunctionNode;

namespace App.Trees
{
    public partial class QuickTree2
    {

        private bool showCheckBoxes;

        /// <summary>
        /// The tree's check-box mode. Setting it makes every node already in the tree checkable
        /// (or not) and repaints; the callers mark the nodes they add later themselves
        /// (CanCheck), as the account lookup does with its footer flag.
        /// </summary>
        public bool ShowCheckBoxes
        {
            get { return showCheckBoxes; }
            set
            {
                showCheckBoxes = value;
                for (int i = 0; i < Nodes.Count; i++)
                {
                    MarkCheckable(Nodes[i], value);
                }
                ScheduleRefresh();
            }
        }

        private static void MarkCheckable(TreeNode node, bool value)
        {
            node.Checkable = value;
            for (int i = 0; i < node.Children.Count; i++)
            {
                MarkCheckable(node.Children[i], value);
            }
        }
    }
}
