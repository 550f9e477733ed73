using System.Drawing;

namespace App.Runtime
{
    /// <summary>Стек картинок для рисования в двух потоках</summary>
    public class BitmapPair
    {
        /// <summary>
        /// The copy is a separate bitmap, so two threads can draw without sharing one GDI+ image.
        /// </summary>
        private readonly Bitmap primary, copy;

        public BitmapPair(string key) : this(ThemeManager.Instance.ActiveTheme.GetBitmap(key, false)) { }
        public BitmapPair(Bitmap bitmap)
        {
            primary = bitmap;
            // A missing bitmap leaves both null, and GetBitmap then returns null.
            if (primary != null)
                copy = new Bitmap(primary);
        }

        /// <summary>Возвращает объект нужного потока для работы с картинками</summary>
        /// <param name="thread">Намеченный поток</param>
        /// <returns>Объект потока с методами работы с картинками</returns>
        public Bitmap GetBitmap(ScaleMode thread)
        {
            // UI gets the original; Control gets the copy; any other mode gets null.
            switch (thread)
            {
                case ScaleMode.UI:
                    return primary;
                case ScaleMode.Control:
                    return copy;
                default:
                    return null;
            }
        }
    }
}
