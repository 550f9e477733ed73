using System;
using System.Windows.Forms;
using System.Drawing;

namespace App.Login
{
	/// <summary>
	/// Branded login window that keeps the shared base behaviour and only overrides the background
	/// offset, logo placement and window icon.
	/// </summary>
	public class BrandedLoginForm : BrandedFormBase
	{
		protected override Point BackgroundImageOffsetPosition
		{
			get
			{
				return new Point(-283, -70);
			}
		}

		#region Constructor
		public BrandedLoginForm(AppContext appContext, ConnectionList connList) : base(appContext, connList)
		{
		}
		#endregion Constructor

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			// In this case, we want to use the original background because we have the icons bundled.  It's a bit hacked, but it's the only way to keep things working
			BackgroundImageName = "g_login.login_background_velnoNix.png";
			// The logo box may not exist, so every use is guarded against null.
			if(BrandingPictureBox != null)
			{
				BrandingPictureBox.Image = AppContext2.GetInstance().Resources.GetBitmap("g_login.login_branding_evo_code.png", false);
			}
			Icon = AppContext2.GetInstance().Resources.GetIcon("j_velnonix.velnonix_icon.ico");
		}
		protected override void UpdateControlsLocation()
		{
			// Runs after the base layout so these fixed logo bounds are not overwritten.
			base.UpdateControlsLocation();
			if(BrandingPictureBox != null)
			{
				int locY = 45;
				int locX = 101;
				BrandingPictureBox.Size = new Size(109, 42);
				BrandingPictureBox.Location = new Point(locX, locY);
			}
		}
	}
}
