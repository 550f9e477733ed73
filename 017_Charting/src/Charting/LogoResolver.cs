using System.Drawing;

namespace Charting
{
    /// <summary>
    /// Tells the watermark when its logo must be loaded again: when the instrument's logo address,
    /// its description, the watermark's alpha or the window's size changed since the last
    /// drawing. The logo is a square as high as the watermark's symbol text would be (a quarter of
    /// the window's height, at most 141 px, and not wider than the window).
    /// </summary>
    public class LogoResolver
    {
        private string address;
        private string description;
        private int alpha = -1;
        private Size windowSize;

        /// <summary>The size the logo is loaded at.</summary>
        public Size LogoSize { get; private set; }

        /// <summary>Takes the current state; true when it differs from the last one (the logo is then loaded again).</summary>
        public bool Update(string logoAddress, string instrumentDescription, int watermarkAlpha, Rectangle window)
        {
            if (logoAddress == address && instrumentDescription == description && watermarkAlpha == alpha && window.Size == windowSize)
                return false;

            address = logoAddress;
            description = instrumentDescription;
            alpha = watermarkAlpha;
            windowSize = window.Size;
            int side = System.Math.Min(System.Math.Min(141, window.Height / 4), window.Width);
            LogoSize = side > 0 ? new Size(side, side) : Size.Empty;
            return true;
        }
    }
}
