using System.Drawing;

namespace ProjectWizard
{
    /// <summary>
    /// The theme's GetBitmap in the form the wizard's forms call it, with a BitmapKind.
    /// </summary>
    internal static class ThemeBitmaps
    {
        public static Bitmap GetBitmap(this com.TalnoNor.Trading.Theme theme, string path, BitmapKind kind)
        {
            return theme.GetBitmap(path, false);
        }
    }
}
