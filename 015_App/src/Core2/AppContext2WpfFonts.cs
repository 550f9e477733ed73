namespace Core2
{
    /// <summary>
    /// The theme's fonts under the name the WPF windows call (the on-boarding window's text font family).
    /// </summary>
    public static class AppContext2WpfFonts
    {
        /// <summary>The theme's font set as the WPF windows read it (the context's Drawing.AppFonts).</summary>
        public static WpfFontSet FontsManager(this global::AppContext2 context)
        {
            return new WpfFontSet(context.GetFonts());
        }
    }

    /// <summary>The theme's font family for WPF text: Trebuchet MS, or Tahoma when the theme uses Tahoma.</summary>
    public class WpfFontSet
    {
        private readonly Drawing.AppFonts fonts;

        public WpfFontSet(Drawing.AppFonts fonts)
        {
            this.fonts = fonts;
        }

        public System.Windows.Media.FontFamily MainFontFamily
        {
            get { return fonts.MediaFontFamily; }
        }
    }
}
