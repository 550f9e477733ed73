namespace Core2
{
    /// <summary>A callback the theme calls after it changes (registered with AppContext2.RegisterPalette).</summary>
    public delegate void SmartCallback();
}
