using System.Windows.Forms;

namespace App.Panels
{
    /// <summary>The bar above a panel's content: it holds the control that shows the panel's link.</summary>
    public interface IPanelHeaderBar
    {
        Control LinkControl { get; }

        /// <summary>The bar's own controls (a panel adds its extra header controls, e.g. a symbol box, to them).</summary>
        Control.ControlCollection CustomControls { get; }
    }
}
