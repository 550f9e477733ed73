namespace App.Trees
{
    /// <summary>How wide a node tree's rows are: as wide as their content (Auto) or as the tree (Stretch).</summary>
    public enum NodeAlignment
    {
        Auto,
        Stretch
    }
}
