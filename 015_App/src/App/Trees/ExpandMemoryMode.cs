namespace App.Trees
{
    /// <summary>Which expanded states of its nodes a tree remembers.</summary>
    public enum ExpandMemoryMode
    {
        None,
        All,
        ExpandedOnly,
        CollapsedOnly,

        // QuickTree's names: it stores a node's collapse flag (true = collapsed).
        Dont = None,
        Always = All,
        OnlyTrueValues = CollapsedOnly,
        OnlyFalseValues = ExpandedOnly,

        // The script lookup's name: the tree keeps its nodes' expanded state (= All).
        Remember = All
    }
}
