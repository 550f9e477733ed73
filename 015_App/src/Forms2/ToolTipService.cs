using System.Drawing;
using System.Windows.Forms;
using AdvancedControls;

namespace Forms2
{
    /// <summary>
    /// The program's tooltips (the tooltip window TooltipTypes.ToolTipR shows them in) under the
    /// names the screens and panels use: a text registered for a control (SetToolTip, Add,
    /// AddToolTip, SetHint, registerControl ...), one shown at once (ShowToolTip), placed by a
    /// side and a screen area, or removed.
    /// </summary>
    public class ToolTipService : TooltipTypes.ToolTipR
    {
        private static readonly ToolTipService service = new ToolTipService();

        public static new ToolTipService Instance()
        {
            return service;
        }

        /// <summary>A graphics of the tooltip window, for measuring text in its fonts.</summary>
        public Graphics CreateGraphics()
        {
            return ToolTipForm.Instance.CreateGraphics();
        }

        /// <summary>Shows the control's current tooltip text again (after the text changed).</summary>
        public void UpdateToolTip(Control control)
        {
            string text = ToolTipForm.Instance.GetTipText(control);
            if (!string.IsNullOrEmpty(text))
                ToolTipForm.Instance.ShowTip(control, text);
        }

        /// <summary>Shows a text for the control on a side of a screen area.</summary>
        public void ShowToolTip(Control control, string text, TooltipPlacement direction, Rectangle screenArea, bool showImmediate, bool forceShow)
        {
            if (string.IsNullOrEmpty(text))
            {
                RemoveToolTip(control);
                return;
            }
            ToolTipForm.Instance.ShowTipDirected(control, text, direction, screenArea, showImmediate, forceShow);
        }

        public void RemoveToolTip(Control control)
        {
            SetToolTip(control, null, false, false);
        }
    }
}
