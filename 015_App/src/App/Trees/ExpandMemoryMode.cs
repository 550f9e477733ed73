namespace App.Trees
{
    /// <summary>Which expanded states of its nodes a tree remembers.</summary>
    public enum ExpandMemoryMode
    {
        None,
        All,
        ExpandedOnly,
        CollapsedOnly
    }
}
