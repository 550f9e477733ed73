namespace App.Panels
{
    /// <summary>The directions a docked panel may be resized in.</summary>
    [System.Flags]
    public enum ResizeDirections
    {
        None = 0,
        Vertical = 1,
        Horizontal = 2,
        Both = Vertical | Horizontal
    }
}
