#nullable disable

using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace App.Login
{
	/// <summary>
	/// Login Window derived from the base login form and branded for EvoCode.
	/// </summary>
	public class LoginForm : LoginFormBase
	{
		protected override Point BackgroundImageOffsetPosition { get { return new Point(-283, -70); } }

		// Constructor
		public LoginForm(ThemeContext themeContext, ConnectionList connList)
			:
			base(themeContext, connList) { }

		// Theme Change
		public override void ThemeChanged()
		{
			// Base theme handling runs before the branding is applied, so this form's background,
			// picture and icon replace the base ones.
			base.ThemeChanged();

			BackgroundImageName = "g_login.login_background_evoCode.png";

			// The branding picture box may be absent, so it is only set when present.
			if (BrandingPictureBox != null)
				BrandingPictureBox.Image = AppHost.GetInstance().Resources.GetBitmap("g_login.login_branding_evo_code.png", false);

			this.Icon = AppHost.GetInstance().Resources.GetIcon("j_evocode.evocode_icon.ico");
		}

		protected override void UpdateControlsLocation()
		{
			// Base positioning runs first so the fixed branding size and location below take
			// precedence over whatever the base layout set.
			base.UpdateControlsLocation();
			if (BrandingPictureBox != null)
			{
				int marginTop = 45;   // Lowers the branding picture to fit into the image.
				int marginLeft = 101;    // Shifts the picture to the right.
				BrandingPictureBox.Size = new Size(109, 42);
				BrandingPictureBox.Location = new Point(marginLeft, marginTop);
			}
		}
	}
}
