using App.Trees;

namespace App.ConnectionSetup
{
    /// <summary>
    /// The connection manager's tree of connections ("qtConnections"): the program's node tree
    /// (QuickTree2: renaming in place, multiple selection, dragging a node between its siblings, check
    /// boxes on checkable nodes) and the one question the screen asks that the tree has no member
    /// for: whether a node is the first row, above which no row can take the selection.
    /// </summary>
    internal partial class ActionTreeView : QuickTree2
    {
        /// <summary>Connections are renamed in place: F2 and the screen's double click open the editor.</summary>
        public ActionTreeView()
        {
            RenameNodeFlag = true;
        }

        /// <summary>The first row is the first top-level node; a node of no row is not first.</summary>
        public bool IsFirstNode(FunctionNode node)
        {
            return node != null && Nodes.Count > 0 && Nodes[0] == node;
        }
    }
}
