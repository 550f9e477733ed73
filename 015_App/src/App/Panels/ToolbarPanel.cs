using System.Windows.Forms;

namespace App.Panels
{
    /// <summary>The top strip of the Trading Central info control that holds its date combo box (a plain container).</summary>
    public class ToolbarPanel : Panel
    {
    }
}
