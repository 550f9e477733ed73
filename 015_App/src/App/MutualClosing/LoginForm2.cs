/*
 * Gives the login screen its own background, branding logo and window icon on each theme change,
 * and pins the logo to a fixed box after the base layout runs.
 */
using System.Drawing;

namespace App.MutualClosing {
    public class LoginForm2 : LoginScreen {
        protected override Point BackgroundImageOffsetPosition => new Point(-283, -70);

        public LoginForm2(global::Charting.AppContext ba, global::Connections.ConnectionList connList) : base(ba, connList) { }

        public override void ThemeChanged() {
            base.ThemeChanged();
            // Assigned after the base call, so this name replaces any background name the base
            // sets.
            backgroundImageName = "g_login.login_background_evoCode.png";
            // logoPictureBox may be null, so the branding logo is only applied when that control exists.
            if (logoPictureBox != null) logoPictureBox.Image = AppContext2.Instance.ThemeColors.GetBitmap("g_login.login_branding_evo_code.png", false);
            Icon = AppContext2.Instance.ThemeColors.GetIcon("j_evocode.evocode_icon.ico");
        }

        protected override void UpdateControlsLocation() {
            base.UpdateControlsLocation();
            if (logoPictureBox != null) {
                int top = 45;
                int left = 101;
                // Set after base.UpdateControlsLocation, so this fixed 109x42 box at (101, 45)
                // replaces any base placement of the logo.
                logoPictureBox.Size = new Size(109, 42);
                logoPictureBox.Location = new Point(left, top);
            }
        }
    }
}
