namespace App.Trees
{
    /// <summary>The click that opens a tree item (as the lookups use it).</summary>
    public enum ItemOpenClick
    {
        DoubleClick,
        SingleClick
    }
}
