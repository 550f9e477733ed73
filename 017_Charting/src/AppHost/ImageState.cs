namespace AppHost
{
    /// <summary>
    /// The state an image is drawn for.
    /// </summary>
    public enum ImageState
    {
        Normal = 0,
        Hover = 1,
        Pressed = 2,
        Disabled = 3,
    }
}
