namespace App.Runtime
{
    /// <summary>
    /// Horizontal placement of an image within its owner's bounds.
    /// </summary>
    public enum ImageAlignment
    {
        Left,
        Center,
        Right
    }
}
