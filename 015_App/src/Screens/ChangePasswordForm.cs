/*
 * Runs a dialog that changes the account password on the trade server. The Change button checks a
 * permission, then changePwd validates the fields on the UI thread and, when every check passes,
 * disables the button and starts SendChangeRequest on a worker thread. That worker sends a request
 * through BuildChangeRequest, may ask for a confirmation code, and turns the outcome into a
 * message text. On success ApplyNewPassword stores the new password and closes the form; otherwise
 * ShowResult moves back to the UI thread, shows the text, clears the fields and re-enables the
 * button. Closing the form aborts a worker that is still running.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using Connection;
using Controls2;
using Core2;
using OrderEntry2;
using Resources;
using SecurityUtils;
using VendorConnection = Connections.TradeSession;
// The cache's connection (DataCache2.GetConnection) under the name BuildChangeRequest gives it.
using VendorSession = Connections.TradeSession;
// The window's texts follow the language (its Localize, which the main window calls on open forms).
using ITranslatableWindow = Charting.ILocalizable;
// The window follows the terminal's theme (its ThemeChanged), as every theme listener.
using IGraphicsProvider = Drawing.IThemeListener;

namespace Screens
{
	[ScreenName("ChangePassScr")]
	public partial class ChangePasswordForm : AdvancedForm, IGraphicsProvider, ITranslatableWindow
	{
		/// <summary>
		/// Releases the designer components only on an explicit dispose, not on the finalizer path
		/// where disposing is false.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds three label and password rows at y 16, 49 and 82 and two buttons at y 147, with
		/// tab order old, new, confirm, Change, Cancel. Enter triggers Change through AcceptButton
		/// and Esc triggers Cancel through CancelButton. Localize replaces the texts set here.
		/// </summary>
		private void InitializeComponent()
		{
			oldPasswordLabel = new AdvancedLabel();
			oldPasswordTextBox = new AdvancedPasswordBox();
			newPasswordLabel = new AdvancedLabel();
			confirmPasswordLabel = new AdvancedLabel();
			newPasswordTextBox = new AdvancedPasswordBox();
			confirmPasswordTextBox = new AdvancedPasswordBox();
			okButton = new AdvancedButton();
			cancelButton = new AdvancedButton();
			((ISupportInitialize)okButton).BeginInit();
			((ISupportInitialize)cancelButton).BeginInit();
			base.SuspendLayout();
			oldPasswordLabel.CustomBackColor = Color.Empty;
			oldPasswordLabel.CustomForeColor = Color.Empty;
			oldPasswordLabel.Location = new Point(12, 16);
			oldPasswordLabel.Name = "OldPasswordLabel";
			oldPasswordLabel.Size = new Size(150, 25);
			oldPasswordLabel.TabIndex = 5;
			oldPasswordLabel.Text = "OldPassword";
			oldPasswordLabel.TextAlign = ContentAlignment.MiddleLeft;
			oldPasswordLabel.TextAlignment = StringAlignment.Near;
			oldPasswordLabel.TextLineAlignment = StringAlignment.Center;
			oldPasswordTextBox.AutoCompleteSource = AutoCompleteSource.None;
			oldPasswordTextBox.BackColor = Color.Transparent;
			oldPasswordTextBox.Location = new Point(183, 16);
			oldPasswordTextBox.MaxLength = 32767;
			oldPasswordTextBox.Multiline = false;
			oldPasswordTextBox.Name = "OldPasswordTextBox";
			oldPasswordTextBox.PasswordChar = '●';
			oldPasswordTextBox.ReadOnly = false;
			oldPasswordTextBox.ScrollBars = ScrollBars.Vertical;
			oldPasswordTextBox.SelectionLength = 0;
			oldPasswordTextBox.SelectionStart = 0;
			oldPasswordTextBox.Size = new Size(200, 25);
			oldPasswordTextBox.TabIndex = 0;
			oldPasswordTextBox.WordWrap = true;
			oldPasswordTextBox.ShowPasswordAllowed = PasswordSettings.IsShowPasswordEnabled();
			newPasswordLabel.CustomBackColor = Color.Empty;
			newPasswordLabel.CustomForeColor = Color.Empty;
			newPasswordLabel.Location = new Point(12, 49);
			newPasswordLabel.Name = "NewPasswordLabel";
			newPasswordLabel.Size = new Size(150, 25);
			newPasswordLabel.TabIndex = 6;
			newPasswordLabel.Text = "NewPassword";
			newPasswordLabel.TextAlign = ContentAlignment.MiddleLeft;
			newPasswordLabel.TextAlignment = StringAlignment.Near;
			newPasswordLabel.TextLineAlignment = StringAlignment.Center;
			confirmPasswordLabel.CustomBackColor = Color.Empty;
			confirmPasswordLabel.CustomForeColor = Color.Empty;
			confirmPasswordLabel.Location = new Point(12, 82);
			confirmPasswordLabel.Name = "ComfirmPasswordLabel";
			confirmPasswordLabel.Size = new Size(150, 25);
			confirmPasswordLabel.TabIndex = 7;
			confirmPasswordLabel.Text = "ConfirmPassword";
			confirmPasswordLabel.TextAlign = ContentAlignment.MiddleLeft;
			confirmPasswordLabel.TextAlignment = StringAlignment.Near;
			confirmPasswordLabel.TextLineAlignment = StringAlignment.Center;
			newPasswordTextBox.AutoCompleteSource = AutoCompleteSource.None;
			newPasswordTextBox.BackColor = Color.Transparent;
			newPasswordTextBox.Location = new Point(183, 49);
			newPasswordTextBox.MaxLength = 32767;
			newPasswordTextBox.Multiline = false;
			newPasswordTextBox.Name = "NewPasswordTextBox";
			newPasswordTextBox.PasswordChar = '●';
			newPasswordTextBox.ReadOnly = false;
			newPasswordTextBox.ScrollBars = ScrollBars.Vertical;
			newPasswordTextBox.SelectionLength = 0;
			newPasswordTextBox.SelectionStart = 0;
			newPasswordTextBox.Size = new Size(200, 25);
			newPasswordTextBox.TabIndex = 1;
			newPasswordTextBox.WordWrap = true;
			newPasswordTextBox.ShowPasswordAllowed = PasswordSettings.IsShowPasswordEnabled();
			confirmPasswordTextBox.AutoCompleteSource = AutoCompleteSource.None;
			confirmPasswordTextBox.BackColor = Color.Transparent;
			confirmPasswordTextBox.Location = new Point(183, 82);
			confirmPasswordTextBox.MaxLength = 32767;
			confirmPasswordTextBox.Multiline = false;
			confirmPasswordTextBox.Name = "ConfirmPasswordTextBox";
			confirmPasswordTextBox.ReadOnly = false;
			confirmPasswordTextBox.ScrollBars = ScrollBars.Vertical;
			confirmPasswordTextBox.SelectionLength = 0;
			confirmPasswordTextBox.SelectionStart = 0;
			confirmPasswordTextBox.Size = new Size(200, 25);
			confirmPasswordTextBox.TabIndex = 2;
			confirmPasswordTextBox.WordWrap = true;
			confirmPasswordTextBox.ShowPasswordAllowed = PasswordSettings.IsShowPasswordEnabled();
			okButton.AccessibleRole = AccessibleRole.PushButton;
			okButton.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
			okButton.Checked = false;
			okButton.Cursor = Cursors.Default;
			okButton.DialogResult = DialogResult.None;
			okButton.Image = null;
			okButton.ImageAlign = ContentAlignment.MiddleLeft;
			okButton.Location = new Point(14, 147);
			okButton.MinimumDropDownSize = new Size(0, 0);
			okButton.Name = "OKButton";
			okButton.Size = new Size(182, 25);
			okButton.StandartContextMenuBehaviour = true;
			okButton.TabIndex = 3;
			okButton.TabStop = true;
			okButton.Style = AdvancedButtonStyle.Blue;
			okButton.Text = "Change";
			okButton.Click += new EventHandler(OkButton_Click);
			cancelButton.AccessibleRole = AccessibleRole.PushButton;
			cancelButton.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
			cancelButton.Checked = false;
			cancelButton.Cursor = Cursors.Default;
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Image = null;
			cancelButton.ImageAlign = ContentAlignment.MiddleLeft;
			cancelButton.Location = new Point(201, 147);
			cancelButton.MinimumDropDownSize = new Size(0, 0);
			cancelButton.Name = "CancelButton2";
			cancelButton.Size = new Size(182, 25);
			cancelButton.StandartContextMenuBehaviour = true;
			cancelButton.TabIndex = 4;
			cancelButton.TabStop = true;
			cancelButton.Style = AdvancedButtonStyle.CancelButton;
			cancelButton.Text = "Cancel";
			cancelButton.Click += new EventHandler(CancelButton_Click);
			base.AcceptButton = okButton;
			this.AutoSize = false;
			base.CancelButton = cancelButton;
			base.ClientSize = new Size(401, 194);
			base.Controls.Add(newPasswordTextBox);
			base.Controls.Add(oldPasswordTextBox);
			base.Controls.Add(oldPasswordLabel);
			base.Controls.Add(confirmPasswordLabel);
			base.Controls.Add(newPasswordLabel);
			base.Controls.Add(confirmPasswordTextBox);
			base.Controls.Add(okButton);
			base.Controls.Add(cancelButton);
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "ChangePassScr";
			base.StartPosition = FormStartPosition.CenterScreen;
			((ISupportInitialize)okButton).EndInit();
			((ISupportInitialize)cancelButton).EndInit();
			base.ResumeLayout(false);
		}

		/// <summary>
		/// Takes the window background from the current theme and passes the change on to the three
		/// password boxes. Any box that is still null is skipped.
		/// </summary>
		public override void ThemeChanged()
		{
			base.ThemeChanged();
			this.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
			AdvancedTextBox obj = confirmPasswordTextBox;
			if (obj != null)
			{
				obj.ThemeChanged();
			}
			obj = newPasswordTextBox;
			if (obj != null)
			{
				obj.ThemeChanged();
			}
			obj = oldPasswordTextBox;
			if (obj != null)
			{
				obj.ThemeChanged();
			}
		}

		/// <summary>
		/// Order matters: the controls must exist before Localize sets their texts and ThemeChanged
		/// colours them. Outside code builds the form through the cache constructor, which chains
		/// here.
		/// </summary>
		protected ChangePasswordForm()
		{
			InitializeComponent();
			base.FormBorderStyle = FormBorderStyle.FixedSingle;
			isDrawCaptionSeparator = true;
			base.ShowIcon = true;
			Localize();
			ThemeChanged();
			base.BringToFront();
		}

		/// <summary>
		/// A worker started by changePwd may still be waiting on the server, so it is aborted and
		/// dropped before the form finishes closing.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			if (changePasswordThread != null)
			{
				changePasswordThread.Abort();
				changePasswordThread = null;
			}
			base.OnClosed(e);
		}

		/// <summary>
		/// The chained constructor has already set the translated title, so the suffix is added to
		/// it. Example: on a trade server that is not the main one, with route name R, the title
		/// becomes the title text followed by "(R)".
		/// </summary>
		public ChangePasswordForm(TradeHistory.DataCache2 dataCache)
			: this()
		{
			cache = dataCache;
			if (cache.GetTradeServerByID() != null && !cache.GetTradeServerByID().IsMainServer())
			{
				this.Text = this.Text + "(" + cache.RouteName + ")";
			}
		}

		public virtual void Localize()
		{
			this.Text = Charting.Localization2.Translate("screen.changepass.title");
			oldPasswordLabel.Text = Charting.Localization2.Translate("screen.changepass.old");
			newPasswordLabel.Text = Charting.Localization2.Translate("screen.changepass.new");
			confirmPasswordLabel.Text = Charting.Localization2.Translate("screen.changepass.confirm");
			okButton.Text = Charting.Localization2.Translate("screen.changepass.ok");
			cancelButton.Text = Charting.Localization2.Translate("screen.changepass.cancel");
			oldPasswordTextBox.WatermarkText = Charting.Localization2.Translate("screen.changepass.watermark_old");
			newPasswordTextBox.WatermarkText = Charting.Localization2.Translate("screen.changepass.watermark_new");
			confirmPasswordTextBox.WatermarkText = Charting.Localization2.Translate("screen.changepass.watermark_confirm");
		}

		/// <summary>
		/// Checks run in order and stop at the first failure. The old password must equal the
		/// stored one, new and confirm must match, new must not be blank after trimming, and
		/// neither new nor old may be longer than 255 characters.
		/// </summary>
		protected virtual void changePwd(object obj)
		{
			try
			{
				string text = oldPasswordTextBox.Text;
				System.Security.SecureString storedPassword = cache.GetAccountManager().GetPasswordSecure();
				// With no stored password this is null, and string.Equals then fails for any typed
				// text, so the wrong-old branch runs.
				string text2 = storedPassword == null ? null : SecureStringHelper.ToUnsecureString(storedPassword);
				if (!string.Equals(text, text2))
				{
					AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("screen.changepass.wrong_old"), this.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true, "", OrderEntry2.MessageBoxOptions.None);
					oldPasswordTextBox.Text = "";
					newPasswordTextBox.Text = "";
					confirmPasswordTextBox.Text = "";
					oldPasswordTextBox.Focus();
				}
				else if (newPasswordTextBox.Text != confirmPasswordTextBox.Text)
				{
					AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("screen.changepass.wrong_confirm"), this.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true, "", OrderEntry2.MessageBoxOptions.None);
					newPasswordTextBox.Text = "";
					confirmPasswordTextBox.Text = "";
					newPasswordTextBox.Focus();
				}
				else if (string.IsNullOrEmpty(newPasswordTextBox.Text.Trim()))
				{
					// Example: new and confirm both "   " match each other, but they trim to
					// empty, so they land here and all three fields are cleared.
					AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("screen.changepass.wrong_confirm0smb"), this.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true, "", OrderEntry2.MessageBoxOptions.None);
					oldPasswordTextBox.Text = "";
					newPasswordTextBox.Text = "";
					confirmPasswordTextBox.Text = "";
					oldPasswordTextBox.Focus();
				}
				else if (newPasswordTextBox.Text.Length > 255 || oldPasswordTextBox.Text.Length > 255)
				{
					// Example: a 300-character new password is rejected here. Only the new and
					// confirm fields are cleared; the old one is kept.
					AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("screen.changepass.passwordIdIsTooLong"), this.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true, "", OrderEntry2.MessageBoxOptions.None);
					newPasswordTextBox.Text = "";
					confirmPasswordTextBox.Text = "";
					newPasswordTextBox.Focus();
				}
				else
				{
					// The button stays disabled until ShowResult re-enables it. The thread is kept
					// in a field so that OnClosed can abort it.
					okButton.Enabled = false;
					changePasswordThread = ThreadPool2.StartThread(new WaitCallback(SendChangeRequest), null);
					changePasswordThread.Name = "threadChangePassword";
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Runs on the worker thread. Without a connected vendor stream it reports the not-changed
		/// text; otherwise it turns the request's error code and result into the text that
		/// ShowResult displays.
		/// </summary>
		private void SendChangeRequest(object obj)
		{
			string text = null;
			if (cache != null && cache.VendorStream != null && cache.VendorStream.Connected)
			{
				PasswordChangeRequest changePasswordRequest = BuildChangeRequest(cache, oldPasswordTextBox.Text, newPasswordTextBox.Text);
				ChangeResult err = changePasswordRequest.GetErr();
				text = changePasswordRequest.GetResult();
				// A result the localizer knows is treated as a key and translated; any other
				// result is shown as it came back.
				if (Localizer.HasKey(text))
				{
					text = Charting.Localization2.Translate(text);
				}
				if (err == ChangeResult.CHPWD_OK)
				{
					// The success text may hold a {0} placeholder, which is filled with what
					// GetPasswordFromPm returns.
					text = string.Format(text, cache.GetAccountManager().GetPasswordFromPm());
					ApplyNewPassword(text);
				}
				else if (err != ChangeResult.CHPWD_OK)
				{
					if (err == ChangeResult.CHPWD_WrongPM)
					{
						// For CHPWD_WrongPM the user is asked through ConfirmCodeForm. When that
						// returns true, the same request object is sent again. When it returns
						// false, the ERROR_CLOSE marker makes ShowResult close the window.
						if (ConfirmCodeForm.Confirm(changePasswordRequest))
						{
							if (cache.VendorStream != null)
							{
								cache.VendorStream.SendMessageToVendor(changePasswordRequest);
							}
							if (err == ChangeResult.CHPWD_OK)
							{
								text = string.Format(text, cache.GetAccountManager().GetPasswordFromPm());
								ApplyNewPassword(text);
							}
							else
							{
								text = Charting.Localization2.Translate(changePasswordRequest.GetResult());
								if (string.IsNullOrEmpty(changePasswordRequest.ConfirmCode))
								{
									changePasswordRequest.SetConfirmCode(null);
								}
							}
						}
						else
						{
							text = "ERROR_CLOSE";
						}
					}
					else if (changePasswordRequest.GetErrorParameter() != -1)
					{
						// Other errors fill {0} with the error parameter, or failing that with the
						// additional parameter, when that value is not -1.
						text = string.Format(text, changePasswordRequest.GetErrorParameter());
					}
					else if (changePasswordRequest.GetAdditionalParameter() != -1)
					{
						text = string.Format(text, changePasswordRequest.GetAdditionalParameter());
					}
				}
			}
			else
			{
				text = Charting.Localization2.Translate("screen.changepass.not_changed");
			}
			// Every branch ends here with the text to show.
			ShowResult(text);
		}

		/// <summary>
		/// Called from the worker thread, so it posts itself to the UI thread with BeginInvoke and
		/// returns. There, ERROR_CLOSE cancels and closes the form, a non-empty text is shown and
		/// the fields are cleared, and an empty text shows nothing.
		/// </summary>
		protected void ShowResult(object obj)
		{
			string text = obj?.ToString();
			if (base.InvokeRequired)
			{
				base.BeginInvoke(new WaitCallback(ShowResult), new object[] { obj });
				return;
			}
			if (text == "ERROR_CLOSE")
			{
				base.DialogResult = DialogResult.Cancel;
				base.Close();
			}
			else if (!string.IsNullOrEmpty(text))
			{
				AdvancedMessageBox.ShowWithFocus(text, this.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true, "", OrderEntry2.MessageBoxOptions.None);
				oldPasswordTextBox.Text = "";
				newPasswordTextBox.Text = "";
				confirmPasswordTextBox.Text = "";
				oldPasswordTextBox.Focus();
			}
			okButton.Enabled = true;
		}

		/// <summary>
		/// The request starts as CHPWD_UnknownError with the result "Error", so a request that
		/// nobody fills in still reads as a failure. The answer is read from the same object right
		/// after the send.
		/// </summary>
		public static PasswordChangeRequest BuildChangeRequest(TradeHistory.DataCache2 dataCache, string oldPassword, string newPassword)
		{
			PasswordChangeRequest changePasswordRequest = new PasswordChangeRequest();
			changePasswordRequest.SetNewPassword(newPassword);
			changePasswordRequest.SetOldPassword(oldPassword);
			changePasswordRequest.SetErr(ChangeResult.CHPWD_UnknownError);
			changePasswordRequest.SetResult("Error");
			VendorSession session = dataCache?.VendorStream;
			if (session == null)
			{
				// With no session the result is a fixed English text, and the error stays
				// CHPWD_UnknownError.
				changePasswordRequest.SetResult("Connection lost.");
				return changePasswordRequest;
			}
			session.SendMessageToVendor(changePasswordRequest);
			string result = changePasswordRequest.GetResult();
			if (!string.IsNullOrEmpty(result))
			{
				// Example: a result "X" becomes "AdditionalProperty.X" when that key exists, and
				// SendChangeRequest then translates it. An empty result falls back to azpe, then
				// to the not-changed key.
				if (Localizer.HasKey("AdditionalProperty." + result))
				{
					changePasswordRequest.SetResult("AdditionalProperty." + result);
				}
			}
			else if (!string.IsNullOrEmpty(changePasswordRequest.azpe))
			{
				changePasswordRequest.SetResult(changePasswordRequest.azpe);
			}
			else
			{
				changePasswordRequest.SetResult("screen.changepass.not_changed");
			}
			return changePasswordRequest;
		}

		/// <summary>
		/// Runs on the worker thread. It stores the new password in the account manager. When
		/// auto-reconnect is on, it also stores it in the first vendor connection whose id equals
		/// the cache's route name.
		/// </summary>
		private void ApplyNewPassword(string message)
		{
			cache.GetAccountManager().SetPasswordFromPm(SecureStringHelper.ToSecureString(newPasswordTextBox.Text));
			try
			{
				for (int i = 0; i < Charting.AppContext.Instance.GetVendorConnectionManager().Connections.Count; i++)
				{
					if (Charting.AppContext.Instance.GetVendorConnectionManager().Connections[i].GetId() == cache.RouteName
						&& com.TalnoNor.Trading.util.Utils.IsAutoReconnect)
					{
						Charting.AppContext.Instance.GetVendorConnectionManager().Connections[i]
							.SetPasswordSecure(SecureStringHelper.ToSecureString(newPasswordTextBox.Text));
						break;
					}
				}
			}
			catch
			{
			}
			base.DialogResult = DialogResult.OK;
			// Invoke waits for the UI thread, so the message box is dismissed before the close
			// call runs.
			base.Invoke(new Action(() => AdvancedMessageBox.ShowErrorDialog(message, Charting.Localization2.Translate("screen.changepass.title"))));
			base.Invoke(new Action(() => this.Close()));
		}

		/// <summary>
		/// Opens the form modeless and does not read its DialogResult.
		/// </summary>
		public static void ShowChangePassword(TradeHistory.DataCache2 dataCache)
		{
			ChangePasswordForm obj = new ChangePasswordForm(dataCache);
			obj.Show();
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			// When the first vendor connection is of type Single, changing the password needs the
			// ALLOW_CHANGE_PASSWORD function; for any other server type, changePwd runs directly.
			if (Charting.AppContext.Instance.GetVendorConnectionManager().Connections[0]
				.GetTradeServerType() != TradeServerType.Single
				|| global::Charting.UserSession.Current.IsFunctionAllowed("ALLOW_CHANGE_PASSWORD"))
			{
				changePwd(null);
			}
			else
			{
				AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("screen.changepass.notAvalible"), this.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true, "", OrderEntry2.MessageBoxOptions.None);
			}
		}

		private void CancelButton_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.Cancel;
			base.Close();
		}
	}
}
