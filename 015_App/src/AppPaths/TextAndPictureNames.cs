namespace AppPaths
{
    /// <summary>
    /// The program's texts and pictures (Localization.Localizer) under the names the panels reach them by:
    /// Images.LoadBitmap (the grid's symbol pictures), Lang.Translate (the price limits warning), Messages.GetText
    /// (the script debugger's null value).
    /// </summary>
    public class Images : global::Localization.Localizer
    {
        protected Images()
        {
        }
    }

    public class Lang : global::Localization.Localizer
    {
        protected Lang()
        {
        }
    }

    public class Messages : global::Localization.Localizer
    {
        protected Messages()
        {
        }
    }

    /// <summary>The brushes of the theme colours (ChartStyles.BrushCache: one solid brush kept per colour).</summary>
    public static class BrushCache
    {
    }
}
