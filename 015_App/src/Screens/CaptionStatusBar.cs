using System.Windows.Forms;

namespace Screens
{
    /// <summary>
    /// The bar along the main window's lower edge that holds the workspace tab strip, the status bar
    /// and the status label (MainForm.BuildTabStrip fills it; its lowest pixels resize the window).
    /// </summary>
    public class CaptionStatusBar : Panel
    {
        public CaptionStatusBar()
        {
            Dock = DockStyle.Bottom;
            Height = 33;
            DoubleBuffered = true;
        }
    }
}
