namespace App.Alerts
{
    /// <summary>
    /// How the alerts table asks the theme for its action icons (start / stop / edit): at the image's own
    /// width, that is the plain (unscaled) images the theme keeps for the drawing thread.
    /// </summary>
    internal static class AlertIconKinds
    {
        public const App.Runtime.ScaleMode PreserveImgWidth = App.Runtime.ScaleMode.Normal;
    }
}
