/*
 * A picture box that lets mouse input fall through. It answers every non-client hit test as
 * transparent, so clicks reach the window underneath.
 */
using System;
using System.Windows.Forms;

namespace App.ConnectionSetup
{
    public class ClickThroughPictureBox : PictureBox
    {
        private const int WmNcHitTest = 0x84;
        private const int HtTransparent = -1;


        protected override void WndProc(ref Message m)
        {
            // Let mouse hits pass through to the control underneath.
            if (m.Msg == WmNcHitTest)
            {
                // Returning without calling the base handler keeps this answer, so the picture
                // never becomes the target of the mouse hit.
                m.Result = (IntPtr)HtTransparent;
                return;
            }

            base.WndProc(ref m);
        }
    }
}
