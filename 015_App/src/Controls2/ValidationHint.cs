using System.Drawing;
using System.Windows.Forms;

namespace Controls2
{
    /// <summary>
    /// The hint an input shows while its text is not valid (a lookup whose typed text matches no entry):
    /// a title and the error text in the program's tooltip window at the control, until it is hidden.
    /// The tooltip window draws every hint kind alike.
    /// </summary>
    public static class ValidationHint
    {
        public static void ShowHint(Control control, string title, string text, HintKind kind, bool showImmediate)
        {
            Rectangle screenArea = control.Parent != null ? control.Parent.RectangleToScreen(control.Bounds) : control.RectangleToScreen(control.ClientRectangle);
            TooltipTypes.ToolTipR.Instance().Show(control, title, text, screenArea, showImmediate, true);
        }

        public static void HideHint(Control control)
        {
            TooltipTypes.ToolTipR.Instance().RemoveTooltip(control);
            TooltipTypes.ToolTipR.Instance().HideTooltip(control);
        }
    }
}
