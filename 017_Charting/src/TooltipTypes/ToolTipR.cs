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

        /// <summary>
        /// The tooltip opens by the screen area on the side the alignment names; alignments without
        /// a side (Default, Auto, Best, Mouse, ...) let the tooltip pick one.
        /// </summary>
        public void SetPlacementString(Control control, string text, TooltipAlignment alignment, Rectangle screenArea, bool showImmediate, bool forceShow)
        {
            TooltipPlacement placement;
            switch (alignment)
            {
                case TooltipAlignment.Top:
                case TooltipAlignment.TopCenter:
                    placement = TooltipPlacement.Top;
                    break;
                case TooltipAlignment.Bottom:
                case TooltipAlignment.BottomCenter:
                    placement = TooltipPlacement.Bottom;
                    break;
                case TooltipAlignment.Right:
                    placement = TooltipPlacement.Right;
                    break;
                default:
                    placement = TooltipPlacement.Auto;
                    break;
            }
            SetTooltip(control, text, placement, screenArea, showImmediate, forceShow);
        }

        #region The same under the names the panels and screens use

        /// <summary>
        /// The tip of the control as the main window's status box shows it: the tip window has one
        /// (the default) background; with copyToClipboard the text is also put on the clipboard.
        /// </summary>
        public void ShowTooltip(Control control, string text, bool defaultBackgroundStyle, bool copyToClipboard)
        {
            if (copyToClipboard && !string.IsNullOrEmpty(text))
                Clipboard.SetText(text);
            SetToolTip(control, text, false, false);
        }

        /// <summary>The tooltip opens on the given side of the screen area (Rectangle.Empty: of the control).</summary>
        public void SetTooltip(Control control, string text, TooltipPlacement placement, Rectangle screenArea, bool showImmediate = false, bool forceShow = false)
        {
            if (string.IsNullOrEmpty(text))
            {
                SetToolTip(control, null, showImmediate, forceShow);
                return;
            }
            ToolTipForm.Instance.ShowTipDirected(control, text, placement, screenArea, showImmediate, forceShow);
        }

        /// <summary>
        /// The text shows as the control's tooltip only while the control's own text does not fit in it: checked
        /// each time the mouse enters the control.
        /// </summary>
        public void ShowTooltipWhenOverflow(Control control, string text, bool showImmediate, bool forceShow)
        {
            if (control == null)
                return;
            overflowTips[control] = text;
            if (!overflowHooked.Contains(control))
            {
                overflowHooked.Add(control);
                control.MouseEnter += (sender, e) =>
                {
                    string tip;
                    if (!overflowTips.TryGetValue(control, out tip))
                        return;
                    bool overflows = TextRenderer.MeasureText(control.Text ?? string.Empty, control.Font).Width > control.ClientSize.Width;
                    SetToolTip(control, overflows ? tip : null, showImmediate, forceShow);
                };
                control.Disposed += (sender, e) =>
                {
                    overflowTips.Remove(control);
                    overflowHooked.Remove(control);
                };
            }
        }

        private readonly System.Collections.Generic.Dictionary<Control, string> overflowTips = new System.Collections.Generic.Dictionary<Control, string>();
        private readonly System.Collections.Generic.HashSet<Control> overflowHooked = new System.Collections.Generic.HashSet<Control>();

        public void RemoveTooltip(Control control)
        {
            ToolTipForm.Instance.RemoveTip(control);
        }

        public void HideTooltip(Control control)
        {
            ToolTipForm.Instance.HideTip();
        }

        /// <summary>Drops a tooltip waiting to appear (and the one shown).</summary>
        public void ClearPending()
        {
            ToolTipForm.Instance.HideTip();
        }

        public void AddTooltip(Control control, string text)
        {
            SetToolTip(control, text, false, false);
        }

        /// <summary>The text the control's tooltip shows (empty: none).</summary>
        public string GetToolTip(Control control)
        {
            return ToolTipForm.Instance.GetTipText(control);
        }

        #endregion
    }
}
