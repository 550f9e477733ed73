/*
 * Customizes the base login form's look: it supplies a background image offset, and on theme
 * change sets the background filename, branding image and window icon, then pins the branding box
 * after the base layout.
 */
using System.Drawing;
using System.Windows.Forms;

using Connections;
using Shell;

namespace LoginScreens
{
    public class LoginForm : BaseLoginForm
    {
        protected override Point BackgroundImageOffsetPosition
        {
            get { return new Point(-283, -70); }
        }

        public LoginForm(ShellContext app, ConnList connList)
            : base(app, connList)
        {
        }
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // Set after the base call, so this filename is what the field holds once ThemeChanged
            // returns.
            backgroundImageFilename = "g_login.login_background_evoCode.png";

            // With no branding box, only the background and icon change.
            if (pbxBranding != null)
                pbxBranding.Image =  PxGraphics.Instance().ImageCache.GetBitmap("g_login.login_branding_evo_code.png", false);  
            
            Icon = PxGraphics.Instance().ImageCache.GetIcon("j_evocode.evocode_icon.ico");
        }

        protected override void UpdateControlsLocation()
        {
            // Base layout runs first; the fixed branding size and position below then override
            // whatever it placed.
            base.UpdateControlsLocation();

            if (pbxBranding != null)
            {
                int posY = 45;
                int posX = 101;

                pbxBranding.Size = new Size(109, 42);
                pbxBranding.Location = new Point(posX, posY);
            }
        }


    }


}
