/*
 * Login and email step of the recovery wizard. HasCredentials only checks that both boxes are
 * non-empty, while ValidateCredentials checks the email alone. Every edit in either box, wired in
 * InitializeComponent, raises CredentialsChanged. The constructor applies theme and text after
 * InitializeComponent because both touch the controls it creates.
 */
using System;
using System.Net.Mail;
using System.Windows.Forms;

using com.TalnoNor.Trading;
using Core2;
using Resources;
using ThemeFonts = Drawing.AppFonts;

namespace RecoveryWizard
{
    public partial class StepEnterCredentials : UserControl, ILocalized, IThemeable
    {
		#region Public. Properties

		public bool HasCredentials
		{
			get
			{
				return
					!string.IsNullOrEmpty(this.loginTextBox.Text) &&
					!string.IsNullOrEmpty(this.emailTextBox.Text);
			}
		}

		/// <summary>
		/// Returns an empty string when the email parses and a translated error otherwise, so
		/// callers test the result for emptiness. The login is not checked here.
		/// </summary>
		public string ValidateCredentials()
		{
			if (IsValidEmail(this.emailTextBox.Text))
				return string.Empty;
			return Charting.Localization2.Translate("screen.RecoveryPassForm.Step.EnterCredentials.Error.Invalid");
		}

		public string LoginText
		{
			get
			{
				return this.loginTextBox.Text;
			}
		}

		public string EmailText
		{
			get
			{
				return this.emailTextBox.Text;
			}
		}

		public event Action CredentialsChanged;

		#endregion




		#region Public. Methods

		public StepEnterCredentials()
		{
			InitializeComponent();
			this.ThemeChanged();
			this.Localize();
		}

		public void ThemeChanged()
		{
			ThemeColors colors = AppContext2.Instance.ThemeColors.Colors;
			this.BackColor = colors.Window_BackgroundColor;
			this.loginLabel.CustomForeColor = colors.LabelForeColor;
			this.loginLabel.CustomShadowColor = colors.LabelShadowColor;
			this.emailLabel.CustomForeColor = colors.LabelForeColor;
			this.emailLabel.CustomShadowColor = colors.LabelShadowColor;
			ThemeFonts fonts = AppContext2.Instance.GetFonts();
			this.loginLabel.Font = this.emailLabel.Font = fonts.RegularBoldText();
		}

        public void Localize()
		{
			this.loginLabel.Text = Charting.Localization2.Translate("screen.RecoveryPassForm.Login");
			this.emailLabel.Text = Charting.Localization2.Translate("screen.RecoveryPassForm.Email");
        }

		#endregion




		#region Private. Methods

		private void MainTextBox_TextChanged(object sender, EventArgs e)
		{
			// Raised without a null check, so a handler must be attached before either box is
			// edited.
			this.CredentialsChanged();
		}

		/// <summary>
		/// MailAddress throws for null, empty or malformed input, such as a string with no @, and
		/// any exception becomes false.
		/// </summary>
		private bool IsValidEmail(string email)
		{
			try
			{
				MailAddress mailAddress = new MailAddress(email);
				return true;
			}
			catch
			{
				return false;
			}
		}

		#endregion

	}
}
