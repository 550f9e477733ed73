using System.Drawing;
using System.Windows.Forms;
using AdvancedControls;

namespace TooltipTypes
{
    /// <summary>
    /// Shows the chart's tooltips in the program's tooltip window (AdvancedControls.ToolTipForm):
    /// a text for a control, placed at an area of the screen; an empty text removes the control's
    /// tooltip.
    /// </summary>
    public class ToolTipR
    {
        private static readonly ToolTipR instance = new ToolTipR();

        public static ToolTipR getInstance() { return instance; }
        public static ToolTipR GetInstance() { return instance; }
        public static ToolTipR Current() { return instance; }
        public static ToolTipR Instance() { return instance; }

        public void SetToolTip(Control control, string text, Image image, Rectangle screenArea, bool showImmediate, bool forceShow)
        {
            Show(control, null, text, screenArea, showImmediate, forceShow);
        }

        public void SetToolTip(Control control, string text, bool showImmediate, bool forceShow)
        {
            if (string.IsNullOrEmpty(text))
            {
                ToolTipForm.Instance.RemoveTip(control);
                ToolTipForm.Instance.HideTip();
                return;
            }
            ToolTipForm.Instance.ShowTip(control, text, showImmediate, forceShow);
        }

        /// <summary>
        /// The title, if any, goes on the first line.
        /// </summary>
        public void Show(Control control, string title, string text, Rectangle screenArea, bool showImmediate, bool forceShow)
        {
            if (string.IsNullOrEmpty(text) && string.IsNullOrEmpty(title))
            {
                SetToolTip(control, null, showImmediate, forceShow);
                return;
            }
            string caption = string.IsNullOrEmpty(title) ? text : string.IsNullOrEmpty(text) ? title : title + "\n" + text;
            ToolTipForm.Instance.ShowTipDirected(control, caption, TooltipPlacement.Auto, screenArea, showImmediate, forceShow);
        }

        public void ShowTooltip(Control control, string title, string text, Rectangle screenArea, bool showImmediate, bool forceShow)
        {
            Show(control, title, text, screenArea, showImmediate, forceShow);
        }

        public void SetPlacementString(Control control, string text, bool showImmediate, bool forceShow)
        {
            SetToolTip(control, text, showImmediate, forceShow);
        }
    }
}
