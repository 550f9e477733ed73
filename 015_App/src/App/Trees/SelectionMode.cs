namespace App.Trees
{
    /// <summary>
    /// How a node tree selects: one node, several (Ctrl/Shift clicks), or - in the instrument lookup - a futures root
    /// together with all its contracts.
    /// </summary>
    public enum SelectionMode
    {
        Single,
        Multiple,
        SelectionFromFutRootToAllContracts,
        SelectionMulty = Multiple,
        /// <summary>A click selects the node's whole row, one node at a time (= Single).</summary>
        FullRow = Single
    }
}
