using System;
using System.Drawing;

namespace ChartServices
{
    /// <summary>
    /// Получение снимка экрана.
    /// </summary>
    internal static class ScreenshotProvider
    {
        /// <summary>
        /// Делегат показа снимка экрана.
        /// </summary>
        private static Func<Action<Image, string>, Rectangle, Size, string, Image> showScreen;

        /// <summary>
        /// Установить делегат показа снимка экрана.
        /// </summary>
        public static void SetScreenHandler(Func<Action<Image, string>, Rectangle, Size, string, Image> showScreenDelegate)
        {
            showScreen = showScreenDelegate;
        }

        /// <summary>
        /// The main window's name for SetScreenHandler: it registers its screen capture.
        /// </summary>
        public static void Register(Func<Action<Image, string>, Rectangle, Size, string, Image> showScreenDelegate)
        {
            SetScreenHandler(showScreenDelegate);
        }

        /// <summary>
        /// Показать снимок экрана.
        /// </summary>
        public static Image ShowScreen(Action<Image, string> handler, Rectangle area, Size maxSize, string text = null)
        {
            // Without a handler nothing is shown and null is returned.
            if (showScreen == null) return null;
            return showScreen(handler, area, maxSize, text);
        }
    }
}
