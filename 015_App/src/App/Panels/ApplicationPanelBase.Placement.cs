using System.Drawing;

namespace App.Panels
{
    public abstract partial class ApplicationPanelBase
    {

        /// <summary>
        /// Places a new panel on the screen of the panel it is opened from: a panel that does not lie
        /// on that screen is centred on it.
        /// </summary>
        public void PlaceOnScreen(Rectangle screenBounds)
        {
            if (screenBounds.IsEmpty || screenBounds.Contains(Bounds))
                return;
            Location = new Point(screenBounds.X + (screenBounds.Width - Width) / 2, screenBounds.Y + (screenBounds.Height - Height) / 2);
        }
    }
}
