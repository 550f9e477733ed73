namespace App.Runtime
{
    /// <summary>
    /// Horizontal placement of an image within its owner's bounds.
    /// </summary>
    public enum ImageAlignment
    {
        Left,
        Center,
        Right,

        // Shadow directions of ThemeManager.DrawShadowedText: Default takes the theme's direction,
        // Bottom (SouthEast) puts the shadow below the text, any other above it.
        None,
        Default,
        Bottom,
        SouthEast = Bottom
    }
}
