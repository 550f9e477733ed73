using System.Windows.Forms;

namespace AccountSelection
{
    /// <summary>A panel that takes the hotkeys before the main window does (KeyGestureParser.KeyPanels).</summary>
    public interface IKeyPanel
    {
        /// <summary>Takes a key pressed while the panel is active; sets e.Handled when it used it.</summary>
        void Panel_KeyUp(object sender, KeyEventArgs e);
    }
}
