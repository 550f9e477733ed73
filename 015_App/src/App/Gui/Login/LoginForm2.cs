/*
 * A login screen variant that, on each theme change, replaces the base screen's background
 * resource name, branding image and window icon with its own theme palette resources, and after
 * the base layout places the branding control at a fixed size and position.
 */
using System.Drawing;
using Dispatch;

namespace App.Gui.Login
{
    public class LoginForm2 : LoginScreen
    {
        protected override Point BackgroundImageOffsetPosition => new Point(-283, -70);


        public LoginForm2(AppContext ba, ConnectionList connList, DataCache2 dataCache) : base(ba, connList, dataCache)
        {

        }
        public override void ThemeChanged()
        {
            // Base runs first so the assignments below override whatever it set.
            base.ThemeChanged();

            hgn = "g_login.login_background_velnoNix.png";

            if (hgv != null)
            {
                hgv.Image = (Image)ThemeManager.Current2().ThemePalette.GetBitmap("g_login.login_branding_velnonix.png", false);
            }

            Icon = ThemeManager.Current2().ThemePalette.GetIcon("j_velnonix.velnonix_icon.ico");

        }



        protected override void UpdateControlsLocation()
        {
            // Base layout runs first; the branding control's bounds set here then replace its
            // result.
            base.UpdateControlsLocation();

            if (hgv != null)
            {
                int width = 109;
                int height = 42;

                int offset = 45;

                int hPos = 101;

                // Fixed pixel values: 109x42 at (101, 45), whatever the window size.
                hgv.Size = new Size(width, height);
                hgv.Location = new Point(hPos, offset);

            }

        }
    }
}
