/*
 * Sizes and places two controls side by side from the container's left edge, keeping their Y
 * positions and heights. GetControlWidth gives each control half of the container width less 10
 * when both exist and are equally visible, otherwise the full width less 10, and LayoutPair clamps
 * that to minWidth..maxWidth. For a 310-pixel container with both shown, each gets 150 and the
 * second starts at 155; at 150 pixels the half width 70 rises to 98.
 */
using com.TalnoNor.Trading.controls;
using System.Drawing;
using System.Windows.Forms;

namespace App.Grid
{
    public static class ControlPairLayout
    {
        static int GetControlWidth(int ContainerWidth, Control Lookup1, Control Lookup2)
        {
            if (Lookup1 != null && Lookup2 != null)
            {
                // Both hidden also halves the width, so two hidden controls get the size they
                // would have when shown together.
                if ((!Lookup1.Visible && !Lookup2.Visible) || (Lookup1.Visible && Lookup2.Visible))
                {
                    return (ContainerWidth - 10) / 2;
                }
            }
            return ContainerWidth - 10;
        }

        public static void LayoutPair(int ContainerWidth, Control Lookup1, Control Lookup2, int maxWidth = 200, int minWidth = 98)
        {
            int width = GetControlWidth(ContainerWidth, Lookup1, Lookup2);
            
            if(width < minWidth)
            {
                width = minWidth;
            } else if(width > maxWidth)
            {
                width = maxWidth;
            }

            int left = 0;
            if (Lookup1 != null)
            {
                Lookup1.Location = new Point(left, Lookup1.Location.Y);
                Lookup1.Size = new Size(width, Lookup1.Height);
                // The second control starts after the first control's width plus the 5 pixel gap,
                // unless the first one is hidden and the second one is visible.
                if (Lookup1.Visible || Lookup2 == null || !Lookup2.Visible)
                    left += width + 5;
            }
            if (Lookup2 != null)
            {
                Lookup2.Location = new Point(left, Lookup2.Location.Y);
                Lookup2.Size = new Size(width, Lookup2.Height);
            }
        }
    }
}
