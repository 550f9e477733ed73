/*
 * Shows a modal dialog that collects a verification code or password from the user and hands it
 * back to the caller. ShowVerification moves the call onto the UI thread. ShowVerificationDialog
 * then builds the form from the request's mode, text and activation flag, gives it the first open
 * LoginForm as owner, and returns a VerificationResponse holding the typed text, or null when the
 * dialog is not confirmed. ShowChangePasswordDialog reuses the same form with default arguments
 * and writes the entered text into the change-password message. Confirming needs non-empty text,
 * either with the OK button or the Enter key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using AppCore;
using ControlLayout;
using LoginForms;
using LoginVerification;

namespace App.ConnectionSetup
{
	public class AdditionalVerificationScreen : AdvancedForm
	{
		private IContainer components;
		private AdvancedTextBox passwordTextBox;
		private AdvancedButton okButton;
		private AdvancedButton cancelButton;
		protected AdvancedLabel oldPasswordLabel;

		/// <summary>
		/// An activation screen takes its title, label and watermark from activation keys.
		/// Otherwise the title and watermark follow the mode, and the label is left for the caller
		/// to fill in. Masking is chosen last, by GetPasswordChar.
		/// </summary>
		public AdditionalVerificationScreen(bool isNeedActivationScreen = false, VerificationMode mode = VerificationMode.LOGIN, string verificationText = null)
		{
			InitializeComponent();
			BackColor = ThemeManager.GetCurrent().ThemeBrushes.Colors.Window_BackgroundColor;
			okButton.Text = AppPaths.Localizer.GetText("screen.additionalVerification.ok");
			cancelButton.Text = AppPaths.Localizer.GetText("screen.additionalVerification.cancel");
			if (isNeedActivationScreen)
			{
				Text = AppPaths.Localizer.GetText("screen.additionalVerification.Need activation");
				oldPasswordLabel.Text = AppPaths.Localizer.GetText("screen.additionalVerification.Need activation.comment");
				passwordTextBox.WatermarkText = AppPaths.Localizer.GetText("screen.additionalVerification.Need activation.watermark");
			}
			else
			{
				Text = GetTitleText(mode);
				passwordTextBox.WatermarkText = GetWatermarkText(mode, verificationText);
			}
			passwordTextBox.TabIndex = 1;
			passwordTextBox.PasswordChar = GetPasswordChar(mode, isNeedActivationScreen);
		}

		/// <summary>
		/// Returns true only when an authentication type is present and equals 3; a missing type
		/// never forces masking.
		/// </summary>
		private static bool IsMaskedInputRequired()
		{
			int? num = LoginSettings.AuthenticationOptions.GetAuthenticationType();
			if (num.HasValue)
			{
				return num.Value == 3;
			}
			return false;
		}

		/// <summary>
		/// Non-empty caller text wins; otherwise the localized comment gets the connection name
		/// substituted, which may be an empty string.
		/// </summary>
		private static string GetCommentText(string connectionName, VerificationMode mode, string verificationText)
		{
			if (!string.IsNullOrEmpty(verificationText))
			{
				return verificationText;
			}
			return AppPaths.Localizer.GetText("screen.additionalVerification.comment", new string[1] { connectionName }, null);
		}

		private string GetWatermarkText(VerificationMode mode, string verificationText)
		{
			if (!string.IsNullOrEmpty(verificationText))
			{
				return verificationText;
			}
			return AppPaths.Localizer.GetText("screen.additionalVerification.watermark");
		}

		/// <summary>
		/// The order of checks matters. Forced masking overrides everything, REST_API then shows
		/// plain text, and password-change modes or any non-activation screen are masked. For
		/// example, LOGIN without activation gives '*', while LOGIN with activation gives '\0'.
		/// </summary>
		private char GetPasswordChar(VerificationMode mode, bool isNeedActivationScreen)
		{
			if (IsMaskedInputRequired())
			{
				return '*';
			}
			if (mode == VerificationMode.REST_API)
			{
				return '\0';
			}
			if (mode == VerificationMode.PASSWORD_CHANGE_OLD || mode == VerificationMode.PASSWORD_CHANGE_NEW || mode == VerificationMode.PASSWORD_CHANGE_CONFIRM || !isNeedActivationScreen)
			{
				return '*';
			}
			return '\0';
		}

		/// <summary>
		/// Masked authentication and LOGIN share the generic title; other modes append the enum
		/// name, e.g. "screen.additionalVerification.title.REST_API".
		/// </summary>
		private string GetTitleText(VerificationMode mode)
		{
			if (IsMaskedInputRequired())
			{
				return AppPaths.Localizer.GetText("screen.additionalVerification.title");
			}
			if (mode != VerificationMode.LOGIN)
			{
				return AppPaths.Localizer.GetText("screen.additionalVerification.title." + mode);
			}
			return AppPaths.Localizer.GetText("screen.additionalVerification.title");
		}

		private void OkButtonClick(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.OK;
		}

		public static VerificationResponse ShowVerification(VerificationRequest inputParams)
		{
			AppCore.ApplicationContext.TerminalContext();
			// MainInvokeControl is preferred, with LastInvokeControl as fallback. From a
			// background thread, Invoke blocks until the dialog closes on the UI thread and then
			// returns its response.
			Control control = ((UiHelper.MainInvokeControl != null) ? UiHelper.MainInvokeControl : UiHelper.LastInvokeControl);
			if (control.InvokeRequired)
			{
				return (VerificationResponse)control.Invoke(new Func<VerificationRequest, VerificationResponse>(ShowVerificationDialog), inputParams);
			}
			return ShowVerificationDialog(inputParams);
		}

		private static VerificationResponse ShowVerificationDialog(VerificationRequest inputParams)
		{
			// The label names only the first configured connection, or an empty string when there
			// are none.
			string text = ((AppCore.ApplicationContext.TerminalContext().GetConnectionSettings().Connections.Count > 0) ? AppCore.ApplicationContext.TerminalContext().GetConnectionSettings().Connections[0].GetConnectionName() : "");
			VerificationMode mode = inputParams.Mode;
			string verificationText = inputParams.VerificationText;
			bool isNeedActivationScreen = inputParams.IsNeedActivationScreen;
			using (AdditionalVerificationScreen additionalVerificationScreen = new AdditionalVerificationScreen(isNeedActivationScreen, mode, verificationText))
			{
				// The owner is set before ShowDialog so the dialog stays above the login form.
				SetOwner(additionalVerificationScreen);
				if (!isNeedActivationScreen)
				{
					additionalVerificationScreen.oldPasswordLabel.Text = GetCommentText(text, mode, verificationText);
				}
				DialogResult dialogResult = additionalVerificationScreen.ShowDialog();
				VerificationResponse obj;
				// Cancel or closing the window yields null, which callers receive instead of a
				// code.
				if (dialogResult != DialogResult.OK)
				{
					obj = null;
				}
				else
				{
					obj = new VerificationResponse();
					obj.Code = additionalVerificationScreen.passwordTextBox.Text;
				}
				return obj;
			}
		}

		/// <summary>
		/// Only the first open LoginForm becomes owner; with none open, the dialog has no owner and
		/// is not made topmost.
		/// </summary>
		private static void SetOwner(AdditionalVerificationScreen scr)
		{
			List<LoginForm> list = System.Windows.Forms.Application.OpenForms.OfType<LoginForm>().ToList();
			if (list.Count != 0)
			{
				scr.Owner = list[0];
				scr.TopMost = true;
			}
		}

		/// <summary>
		/// A null message returns false without showing anything. The default constructor means
		/// LOGIN mode, which gives masked input.
		/// </summary>
		public static bool ShowChangePasswordDialog(BrokerResponses.ChangePasswordMessage changePasswordMsg)
		{
			if (changePasswordMsg == null)
			{
				return false;
			}
			using (AdditionalVerificationScreen additionalVerificationScreen = new AdditionalVerificationScreen())
			{
				SetOwner(additionalVerificationScreen);
				additionalVerificationScreen.oldPasswordLabel.Text = AppPaths.Localizer.GetText("screen.additionalVerification.title");
				if (additionalVerificationScreen.ShowDialog() == DialogResult.OK)
				{
					changePasswordMsg.SetNewPassword(additionalVerificationScreen.passwordTextBox.Text);
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Keeps OK disabled while the box is empty, matching its initial disabled state.
		/// </summary>
		private void PasswordTextBoxTextChanged(object sender, EventArgs e)
		{
			okButton.Enabled = !string.IsNullOrEmpty(passwordTextBox.Text);
		}

		/// <summary>
		/// Enter confirms under the same non-empty rule as the OK button.
		/// </summary>
		private void PasswordTextBoxKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return && !string.IsNullOrEmpty(passwordTextBox.Text))
			{
				base.DialogResult = DialogResult.OK;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Only cancelButton carries DialogResult.Cancel and closes the form by itself; OK goes
		/// through OkButtonClick. The constructor later overrides the back colour, title and button
		/// texts set here.
		/// </summary>
		private void InitializeComponent()
		{
			okButton = new AdvancedButton();
			cancelButton = new AdvancedButton();
			passwordTextBox = new AdvancedTextBox();
			oldPasswordLabel = new AdvancedLabel();
			okButton.BeginInit();
			cancelButton.BeginInit();
			SuspendLayout();
			okButton.AccessibleRole = AccessibleRole.PushButton;
			okButton.Checked = false;
			okButton.Cursor = Cursors.Hand;
			okButton.DialogResult = DialogResult.None;
			okButton.Enabled = false;
			okButton.Image = null;
			okButton.ImageAlign = ContentAlignment.MiddleLeft;
			okButton.Location = new Point(117, 81);
			okButton.Name = "okButton";
			okButton.Size = new Size(118, 25);
			okButton.StandartContextMenuBehaviour = false;
			okButton.TabIndex = 1;
			okButton.TabStop = true;
			okButton.Style = AdvancedButtonStyle.Standard;
			okButton.Text = "OK";
			okButton.Click += OkButtonClick;
			cancelButton.AccessibleRole = AccessibleRole.PushButton;
			cancelButton.Checked = false;
			cancelButton.Cursor = Cursors.Hand;
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Image = null;
			cancelButton.ImageAlign = ContentAlignment.MiddleLeft;
			cancelButton.Location = new Point(241, 81);
			cancelButton.Name = "cancelButton";
			cancelButton.Size = new Size(118, 25);
			cancelButton.StandartContextMenuBehaviour = false;
			cancelButton.TabIndex = 25;
			cancelButton.TabStop = true;
			cancelButton.Style = AdvancedButtonStyle.Blue;
			cancelButton.Text = "Cancel";
			passwordTextBox.AutoCompleteSource = AutoCompleteSource.None;
			passwordTextBox.BackColor = Color.Transparent;
			passwordTextBox.Location = new Point(15, 39);
			passwordTextBox.MaxLength = 32767;
			passwordTextBox.Multiline = false;
			passwordTextBox.Name = "passwordTextBox";
			passwordTextBox.PasswordChar = '\0';
			passwordTextBox.ReadOnly = false;
			passwordTextBox.ScrollBars = ScrollBars.Vertical;
			passwordTextBox.SelectionLength = 0;
			passwordTextBox.SelectionStart = 0;
			passwordTextBox.Size = new Size(344, 20);
			passwordTextBox.TabIndex = 1;
			passwordTextBox.WordWrap = true;
			passwordTextBox.TextChanged += PasswordTextBoxTextChanged;
			passwordTextBox.KeyDown += PasswordTextBoxKeyDown;
			oldPasswordLabel.BackColor = Color.Transparent;
			oldPasswordLabel.CustomBackColor = Color.Empty;
			oldPasswordLabel.CustomForeColor = Color.Empty;
			oldPasswordLabel.Location = new Point(13, 2);
			oldPasswordLabel.Name = "OldPasswordLabel";
			oldPasswordLabel.Size = new Size(340, 31);
			oldPasswordLabel.TabIndex = 1;
			oldPasswordLabel.Text = "Connection required additional verification:";
			oldPasswordLabel.TextAlign = ContentAlignment.BottomLeft;
			oldPasswordLabel.TextAlignment = StringAlignment.Near;
			oldPasswordLabel.TextLineAlignment = StringAlignment.Far;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			BackColor = Color.White;
			base.ClientSize = new Size(383, 140);
			base.Controls.Add(oldPasswordLabel);
			base.Controls.Add(passwordTextBox);
			base.Controls.Add(cancelButton);
			base.Controls.Add(okButton);
			base.MaximizeBox = false;
			base.Name = "AdditionalVerificationScreen";
			base.StartPosition = FormStartPosition.CenterScreen;
			base.FormBorderStyle = FormBorderStyle.FixedSingle;
			Text = "AdditionalVerificationScreen";
			okButton.EndInit();
			cancelButton.EndInit();
			ResumeLayout(false);
		}
	}
}
