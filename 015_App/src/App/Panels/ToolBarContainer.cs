using System.Windows.Forms;

namespace App.Panels
{
    /// <summary>The strip at the top of the chart panel that holds its tool strip (a plain container docked at the top).</summary>
    public class ToolBarContainer : Panel
    {
    }
}
