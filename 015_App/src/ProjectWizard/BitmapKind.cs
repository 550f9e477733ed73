namespace ProjectWizard
{
    /// <summary>
    /// Which file of a theme bitmap the wizard's forms ask for: Default is the active theme's file, or the default
    /// theme's when the active theme has none (Theme.GetBitmap with onlySpecificTheme false).
    /// </summary>
    public enum BitmapKind
    {
        Default
    }
}
