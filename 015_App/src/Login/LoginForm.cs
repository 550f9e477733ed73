/*
 * A login window that, on each theme change, sets its own background image name, branding picture
 * and window icon from the current style's resources. After the base layout runs, it pins the
 * branding picture to a fixed size and place. Both overrides call the base first and then apply
 * their own settings over it.
 */
namespace Login
{
    public class LoginForm : LoginFormBase
    {
        protected override System.Drawing.Point BackgroundImageOffsetPosition { get { return new System.Drawing.Point(-283, -70); } }
        public LoginForm(Session.AppContext appContext, Connections.ConnectionList connList) : base(appContext, connList)
        {
        }
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            BackgroundImageName = @"g_login.login_background_evoCode.png";
            // The branding picture box can be null, so the image is set only when it exists.
            if (BrandingPictureBox != null)
                BrandingPictureBox.Image = Session.AppStyle.GetCurrent().Resources.GetBitmap(@"g_login.login_branding_evo_code.png", false);
            Icon = Session.AppStyle.GetCurrent().Resources.GetIcon(@"j_evocode.evocode_icon.ico");
        }
        protected override void UpdateControlsLocation()
        {
            // The base layout runs first, so the fixed branding size and position below take
            // precedence over it.
            base.UpdateControlsLocation();
            if (BrandingPictureBox != null)
            {
                const int top = 45;
                const int left = 101;
                BrandingPictureBox.Size = new System.Drawing.Size(109, 42);
                BrandingPictureBox.Location = new System.Drawing.Point(left, top);
            }
        }
    }
}
