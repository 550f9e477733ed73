namespace App.Trees
{
    /// <summary>Where a tree node's button sits: at the right edge of the row (Right) or after the text (AfterText).</summary>
    public enum ButtonAlignment
    {
        Right,
        AfterText,
        Left
    }
}
