/*
 * Applies this theme's assets to the base login form: after the base theme handling runs, it sets
 * the background resource name in hgw, loads a branding bitmap into hhd when hhd exists, and sets
 * the window icon. After the base layout runs, it gives hhd a fixed size and position.
 */
using System.Drawing;
using System.Windows.Forms;
using Connections;
using Ui;

namespace Login
{
    public class LoginForm : LoginFormBase
    {
        protected override Point BackgroundImageOffsetPosition => new Point(-283, -70);

        public LoginForm(Ui.AppContext appContext, ConnectionList connList) : base(appContext, connList)
        {
        }

        public override void ThemeChanged()
        {
            // Runs first, so the values set below are applied after the base handling.
            base.ThemeChanged();
            hgw = "g_login.login_background_velnoNix.png";
            if (hhd != null)
            {
                hhd.Image = ThemeHost.__n1726a305706235c2965a0b20().__ne595f8a2dd064084d9685de7.GetBitmap("g_login.login_branding_velnonix.png", false);
            }
            Icon = ThemeHost.__n1726a305706235c2965a0b20().__ne595f8a2dd064084d9685de7.GetIcon("j_velnonix.velnonix_icon.ico");
        }

        protected override void UpdateControlsLocation()
        {
            base.UpdateControlsLocation();
            if (hhd != null)
            {
                // Applied after the base layout, so these fixed values (left 101, top 45, 109 by
                // 42) are the ones hhd keeps.
                int top = 45;
                int left = 101;
                hhd.Size = new Size(109, 42);
                hhd.Location = new Point(left, top);
            }
        }
    }
}
