using System.Drawing;
using System.Windows.Forms;

namespace App.Binding
{
    /// <summary>
    /// The row layout of the property editors BuildPropertyControls lays out one under another.
    /// </summary>
    partial class PropertiesForm
    {
        /// <summary>
        /// Puts a row's control at the running height y, from the left offset (-1 keeps the
        /// control's own left), and moves y below it by the control's height and the distance
        /// between rows. A hidden property's control takes no room: y stays. The caller adds the
        /// control to the panel and may move it sideways afterwards.
        /// </summary>
        private static void AddControlToPanel(Control control, ref int y, bool visible, ControlLayout.LabelLayoutSettings settings, int highDistanceBetweenControls, int leftOffset)
        {
            control.Top = y;
            if (leftOffset != -1)
            {
                control.Left = leftOffset;
            }
            if (visible)
            {
                y += control.Height + highDistanceBetweenControls;
            }
        }

        /// <summary>
        /// Removes and disposes the editors of an earlier build before the panel is filled again.
        /// </summary>
        private static void KillContent(Control.ControlCollection controls)
        {
            for (int i = controls.Count - 1; i >= 0; i--)
            {
                Control control = controls[i];
                controls.RemoveAt(i);
                control.Dispose();
            }
        }

        /// <summary>
        /// The area of a field's label or editor that shows the field's explanation (its hint) as
        /// a tooltip when the mouse rests on it.
        /// </summary>
        private static Control CreateHintControl(Rectangle bounds, string hint)
        {
            Panel hintArea = new Panel();
            hintArea.Bounds = bounds;
            hintArea.BackColor = Color.Transparent;
            Forms2.ToolTipService.Instance().SetToolTip(hintArea, hint, false, false);
            return hintArea;
        }
    }
}
