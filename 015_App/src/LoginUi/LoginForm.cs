/*
 * Login window built on nw that sets its own theme images and branding layout. After the base
 * handles a theme change, it reloads the background name, branding bitmap and icon from the shared
 * ColorProvider. After the base lays out controls, it places the branding control hfs.
 */
using System;
using nc;
using nf;
using System.Drawing;
using System.Windows.Forms;

namespace LoginUi
{
    public class LoginForm : nw
    {
        protected override Point BackgroundImageOffsetPosition
        {
            get
            {
                return new Point(-283, -70);
            }
        }

        public LoginForm(AppContext ba, ConnectionList connList) : base(ba, connList)
        {
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();

            hfl = "g_login.login_background_evoCode.png";

            // hfs may be null, so the branding bitmap is only loaded when it exists.
            if (hfs != null)
            {
                hfs.Image = ColorProvider.GetInstance().Images.GetBitmap("g_login.login_branding_evo_code.png", false);
            }
            Icon = ColorProvider.GetInstance().Images.GetIcon("j_evocode.evocode_icon.ico");
        }

        protected override void UpdateControlsLocation()
        {
            base.UpdateControlsLocation();

            if (hfs != null)
            {
                int topBranding = 45;
                int leftBranding = 101;

                // Setting these after the base layout means this fixed 109x42 box at (101, 45)
                // overrides any placement the base gave hfs.
                hfs.Size = new Size(109, 42);
                hfs.Location = new Point(leftBranding, topBranding);
            }
        }
    }
}
