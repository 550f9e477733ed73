/*
 * New-password step of the recovery wizard: two password boxes under their labels. The two texts
 * are exposed separately and not compared here. A change in either box raises
 * AnyPasswordBoxChanged. Whether each box may reveal its text is read from PasswordSettings when
 * InitializeComponent runs.
 */
using System;
using System.Windows.Forms;

using com.TalnoNor.Trading;
using Core2;
using Resources;
using ThemeFonts = Drawing.AppFonts;

namespace RecoveryWizard
{
    public partial class StepEnterNewPassword : UserControl, ILocalized, IThemeable
    {
		#region Public. Properties

		public string NewPasswordText
		{
			get
			{
				return this.newPasswordPasswordBox.Text;
			}
		}

		public string ConfirmPasswordText
		{
			get
			{
				return this.confirmNewPasswordPasswordBox.Text;
			}
		}

		public event Action AnyPasswordBoxChanged;

		#endregion




		#region Public. Methods

		public StepEnterNewPassword()
		{
			InitializeComponent();
			this.ThemeChanged();
			this.Localize();
		}

		public void ThemeChanged()
		{
			ThemeColors colors = AppContext2.Instance.ThemeColors.Colors;
			this.BackColor = colors.Window_BackgroundColor;
			this.newPasswordLabel.CustomForeColor = colors.LabelForeColor;
			this.newPasswordLabel.CustomShadowColor = colors.LabelShadowColor;
			this.confirmNewPasswordLabel.CustomForeColor = colors.LabelForeColor;
			this.confirmNewPasswordLabel.CustomShadowColor = colors.LabelShadowColor;
			ThemeFonts fonts = AppContext2.Instance.GetFonts();
			this.newPasswordLabel.Font = this.confirmNewPasswordLabel.Font = fonts.RegularBoldText();
		}

		/// <summary>
		/// Replaces the English designer captions with translated ones. The constructor calls this
		/// after InitializeComponent so that the labels already exist.
		/// </summary>
		public void Localize()
		{
			this.newPasswordLabel.Text = Charting.Localization2.Translate("screen.RecoveryPassForm.New password");
			this.confirmNewPasswordLabel.Text = Charting.Localization2.Translate("screen.changepass.confirm");
		}

		#endregion




		#region Private. Methods

		private void AnyPasswordBox_PasswordChanged(object sender, EventArgs e)
		{
			// Both boxes share this handler, and the null-conditional call makes it a no-op when
			// nothing is subscribed.
			this.AnyPasswordBoxChanged?.Invoke();
		}

		#endregion

	}
}
