namespace App.Trees
{
    /// <summary>The click that opens a tree item (hashed name, as the lookups use it).</summary>
    public enum kw
    {
        DoubleClick,
        SingleClick
    }
}
