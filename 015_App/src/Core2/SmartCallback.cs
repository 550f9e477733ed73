namespace Core2
{
    /// <summary>A callback the theme calls after it changes (registered with ThemeManager.AddThemeChangedHandler).</summary>
    public delegate void SmartCallback();
}
