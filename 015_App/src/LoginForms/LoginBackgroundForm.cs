/*
 * Gives this login screen its own background image, branding logo and window icon whenever the
 * theme changes, and fixes the logo's size and position after the base layout runs. Both overrides
 * call the base first, so the values set here replace anything the base assigned to the same
 * members.
 */
using System.Drawing;
using System.Windows.Forms;
using LoginFormBase = App.MutualClosing.LoginScreen;

namespace LoginForms
{
    public class LoginBackgroundForm : LoginFormBase
    {

        #region Constructor

        public LoginBackgroundForm(Charting.AppContext ba, Connections.ConnectionList connList)
                : base(ba, connList)
        {
        }

        #endregion


        #region Public Methods

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            backgroundImageName = "g_login.login_background_velnoNix.png";
            // The logo control may be absent; only the logo update is skipped, and the icon is
            // still set.
            if (logoPictureBox != null)
            {
                logoPictureBox.Image = AppContext2.Instance.ThemeColors.GetBitmap("g_login.login_branding_velnonix.png", false);
            }
            Icon = AppContext2.Instance.ThemeColors.GetIcon("j_velnonix.velnonix_icon.ico");
        }



        #endregion


        #region Protected Methods

        protected override Point BackgroundImageOffsetPosition
        {
            get
            {
                // The offset is a constant and does not change with the form's size.
                return new System.Drawing.Point(-283, -70);
            }
        }
        protected override void UpdateControlsLocation()
        {
            base.UpdateControlsLocation();

            if (logoPictureBox != null)
            {
                // These values are fixed pixels, applied after the base layout so they take
                // precedence over it.
                int topOffset = 45;
                int leftOffset = 101;

                logoPictureBox.Size = new Size(109, 42);
                logoPictureBox.Location = new Point(leftOffset, topOffset);
            }
        }


        #endregion


    }
}
