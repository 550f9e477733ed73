namespace App.Trees
{
    /// <summary>The way a node tree scrolls by itself while a node is dragged near its edge.</summary>
    public enum ScrollDirection
    {
        None,
        Up,
        Down
    }
}
