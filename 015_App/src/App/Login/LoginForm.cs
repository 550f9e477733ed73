/*
 * Login window that puts fixed artwork onto the themed base form: each theme change reloads the
 * background, branding image and icon, and each layout pass pins the branding control.
 */
using System.Drawing;
using System.Windows.Forms;

namespace App.Login
{
	public class LoginForm : ThemedFormBase
	{
		protected override Point BackgroundImageOffsetPosition => new Point(-283, -70);
		public LoginForm(AppHost ba, ConnectionList connList)
			: base(ba, connList)
		{
		}

		public override void ThemeChanged()
		{
			// Runs first so the assignments below come after any the base makes.
			base.ThemeChanged();
			BackgroundImageResource = "g_login.login_background_evoCode.png";
			if (BrandingControl != null)
			{
				((PictureBox)BrandingControl).Image = AppServices.GetInstance().Resources.GetBitmap("g_login.login_branding_evo_code.png", false);
			}
			Icon = AppServices.GetInstance().Resources.GetIcon("j_evocode.evocode_icon.ico");
		}

		protected override void UpdateControlsLocation()
		{
			// Base layout runs first; the branding control is then forced to 109x42 at (101, 45),
			// replacing any base placement.
			base.UpdateControlsLocation();
			if (BrandingControl != null)
			{
				int top = 45;
				int left = 101;
				((Control)BrandingControl).Size = new Size(109, 42);
				((Control)BrandingControl).Location = new Point(left, top);
			}
		}
	}
}
