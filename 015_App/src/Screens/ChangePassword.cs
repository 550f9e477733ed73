/*
 * Two password-change windows built on ChangePasswordForm, each overriding changePwd to check the
 * text boxes and then send a change request over the vendor link. ChangePasswordDialog checks the
 * old password against the "password" entry in its property list and sends a
 * DialogPasswordChangeRequest on the calling thread. If the vendor asks for confirmation, it gets
 * a code through the confirmation prompt and sends the same request a second time. Its static
 * helpers open it modally on the UI thread for the current connection's first trading account.
 * ChangePasswordScreen checks lengths, disables Save and sends a TradingPasswordChangeRequest from
 * a pool thread, marshalling each touch of the UI through Invoke.
 */
using System;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.element;
using TradingAccount = Connections.VendorConnection;
using VendorConnection = Connections.TradeSession;
// The dialogs ask for the confirmation code through the change window's prompt.
using ConfirmationPrompt = Screens.ConfirmCodeForm;
using OrderEntry2;
using Resources;

namespace Screens
{
	public partial class ChangePasswordDialog : ChangePasswordForm
	{
		public ChangePasswordDialog(TradingAccount conn)
		{
			Text += " ( " + conn.GetLogin() + " )";
			pTable = conn.Properties;
			orderStream = conn.VendorConnectionObject;
			isAccount = true;
		}

		public ChangePasswordDialog(ArrayList pTable, VendorConnection orderStream)
		{
			this.pTable = pTable;
			this.orderStream = orderStream;
			isAccount = false;
		}

		public static bool ShowDialogOnUiThread()
		{
			// Only the access matters here; the discarded instance is read again in
			// ShowChangePasswordDialog.
			_ = Charting.AppContext.Instance;
			// UiThreadControl is preferred, and OwnerForm is the fallback when it is null.
			Control uiControl = Bindings2.ComboBoxHelper.UiThreadControl != null ? Bindings2.ComboBoxHelper.UiThreadControl : Bindings2.ComboBoxHelper.OwnerForm;

			if (uiControl.InvokeRequired)
			{
				// Invoke blocks until the modal dialog closes and returns its bool boxed as
				// object, hence the cast.
				return (bool)uiControl.Invoke(new Func<bool>(ShowChangePasswordDialog));
			}
			else
			{
				return ShowChangePasswordDialog();
			}
		}

		public static bool ShowChangePasswordDialog()
		{
			TradingAccount current = Charting.AppContext.Instance.GetCurrentConnection()?.TradingAccounts[0];
			if (current == null)
			{
				return false;
			}
			// This constructor leaves isAccount false and adds no login suffix to the title.
			using (ChangePasswordDialog current2 = new ChangePasswordDialog(current.Properties, current.VendorConnectionObject))
			{
				current2.TopMost = true;
				// OK comes back only when changePwd set DialogResult after a Success reply.
				if (current2.ShowDialog() != DialogResult.OK)
				{
					return false;
				}
				// The connection keeps the changed password: its next logon and the dialog's next check use it.
				current.Password = current2.tbxNewPw1.Text;
				return true;
			}
		}

		protected override void changePwd(object obj)
		{
			DialogPasswordChangeRequest request = new DialogPasswordChangeRequest();
			request.Properties = pTable;
			string passwordOnPropFile = string.Empty;
			// With no "password" entry the stored value stays empty, so the check passes only when
			// the old-password box is empty too.
			Charting.DynProperty passwordItem = Charting.DynProperty.FindProperty(pTable, "password");
			if (passwordItem != null)
			{
				passwordOnPropFile = (string)passwordItem.Value;
			}
			if (tbxOldpw.Text != passwordOnPropFile)
			{
				AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("screen.changepass.wrong_old"), Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true, "", OrderEntry2.MessageBoxOptions.None);
				return;
			}
			if (tbxNewPw1.Text != tbxNewPw2.Text)
			{
				AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("screen.changepass.wrong_confirm"), Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true, "", OrderEntry2.MessageBoxOptions.None);
				return;
			}
			// A password of only spaces is rejected here, but a password with padding passes and
			// is sent untrimmed.
			if (string.IsNullOrEmpty(tbxNewPw1.Text.Trim()))
			{
				AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("screen.changepass.wrong_confirm0smb"), Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true, "", OrderEntry2.MessageBoxOptions.None);
				return;
			}
			request.SetNewPassword(tbxNewPw1.Text);
			request.SetOldPassword(tbxOldpw.Text);
			request.IsAccount = isAccount;
			// With no stream the request is never sent; the not-changed message is shown and the
			// dialog stays open.
			if (orderStream != null)
			{
				orderStream.SendMessageToVendor(request);
				// The outcome is read from the request right after sending, so the send must fill
				// it in before it returns.
				ChangeResult result = request.GetErr();
				if (result == ChangeResult.Success)
				{
					AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate(request.GetResult()), Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true, "", OrderEntry2.MessageBoxOptions.None);
					DialogResult = DialogResult.OK;
					return;
				}
				if (result == ChangeResult.ConfirmationRequired)
				{
					// When the confirmation is declined, the whole dialog is cancelled rather than
					// left open for another try.
					if (ConfirmationPrompt.Confirm(request))
					{
						// The same request object is sent again, now carrying whatever the prompt
						// stored in it.
						orderStream.SendMessageToVendor(request);
						result = request.GetErr();
						if (result == ChangeResult.Success)
						{
							AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate(request.GetResult()), Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true, "", OrderEntry2.MessageBoxOptions.None);
							DialogResult = DialogResult.OK;
							return;
						}
						string resultMsg = Charting.Localization2.Translate(request.GetResult());
						// An error parameter of -1 means none, and it wins over the additional
						// parameter. Either number fills the {0} placeholder of the translated
						// text.
						if (request.GetErrorParameter() != -1)
						{
							resultMsg = string.Format(resultMsg, request.GetErrorParameter());
						}
						else if (request.GetAdditionalParameter() != -1)
						{
							resultMsg = string.Format(resultMsg, request.GetAdditionalParameter());
						}
						AdvancedMessageBox.ShowWithFocus(resultMsg, Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true, "", OrderEntry2.MessageBoxOptions.None);
						if (result == ChangeResult.Locked)
						{
							Close();
						}
						// The new-password boxes are cleared after a failed confirmed attempt, but
						// the old password is kept.
						tbxNewPw1.Text = "";
						tbxNewPw2.Text = "";
						if (!string.IsNullOrEmpty(request.ConfirmCode))
						{
							request.SetConfirmCode(null);
							return;
						}
					}
					else
					{
						DialogResult = DialogResult.Cancel;
						Close();
						return;
					}
				}
				else
				{
					// For a first-round failure, the formatted text is written back into the
					// request before it is shown.
					if (request.GetErrorParameter() != -1)
					{
						request.SetResult(string.Format(Charting.Localization2.Translate(request.GetResult()), request.GetErrorParameter()));
					}
					else if (request.GetAdditionalParameter() != -1)
					{
						request.SetResult(string.Format(Charting.Localization2.Translate(request.GetResult()), request.GetAdditionalParameter()));
					}
					AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate(request.GetResult()), Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true, "", OrderEntry2.MessageBoxOptions.None);
					return;
				}
			}
			else
			{
				AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("screen.changepass.not_changed"), Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true, "", OrderEntry2.MessageBoxOptions.None);
			}
		}
	}

	public partial class ChangePasswordScreen : ChangePasswordForm
	{
		/// <summary>
		/// The data cache goes to the base form, which holds the connection used later by the
		/// worker.
		/// </summary>
		public ChangePasswordScreen(TradeHistory.DataCache2 dataCache)
			: base(dataCache)
		{
		}

		protected override void changePwd(object obj)
		{
			try
			{
				// A mismatch clears both new-password boxes and puts focus back on the first for
				// retyping.
				if (tbxNewPw1.Text != tbxNewPw2.Text)
				{
					AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("screen.changepass.wrong_confirm"), Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true, "", OrderEntry2.MessageBoxOptions.None);
					tbxNewPw1.Text = "";
					tbxNewPw2.Text = "";
					tbxNewPw1.Focus();
					return;
				}
				// A blank new password clears all three boxes and restarts from the old password.
				if (string.IsNullOrEmpty(tbxNewPw1.Text.Trim()))
				{
					AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("screen.changepass.wrong_confirm0smb"), Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true, "", OrderEntry2.MessageBoxOptions.None);
					tbxOldpw.Text = "";
					tbxNewPw1.Text = "";
					tbxNewPw2.Text = "";
					tbxOldpw.Focus();
					return;
				}
				// Both passwords are capped at 255 characters. The confirmation box equals the new
				// one at this point, so it needs no check.
				if (tbxNewPw1.Text.Length > 255 || tbxOldpw.Text.Length > 255)
				{
					AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("screen.changepass.passwordIdIsTooLong"), Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true, "", OrderEntry2.MessageBoxOptions.None);
					tbxNewPw1.Text = "";
					tbxNewPw2.Text = "";
					tbxNewPw1.Focus();
					return;
				}
				// Save stays disabled so that a second click cannot start another worker while
				// this one runs.
				btnSave.Enabled = false;
				threadChangePassword = Core2.ThreadPool2.StartThread(new WaitCallback(waitingRunnableChangePassword), null);
				threadChangePassword.Name = "threadChangePassword";
			}
			catch
			{
			}
		}

		/// <summary>
		/// This runs off the UI thread, so the password boxes, the success dialog, the dialog result and Close are
		/// marshalled through Invoke (the result closes the modal screen, whose OnClosed stops this
		/// thread).
		/// </summary>
		private void waitingRunnableChangePassword(object obj)
		{
			TradingPasswordChangeRequest request = new TradingPasswordChangeRequest();
			// The boxes belong to the UI thread, so their text is read through Invoke.
			request.SetOldPassword((string)Invoke(new Func<string>(() => tbxOldpw.Text)));
			request.SetNewPassword((string)Invoke(new Func<string>(() => tbxNewPw1.Text)));
			if (connection?.VendorConnectionObject != null)
			{
				connection?.VendorConnectionObject?.SendMessageToVendor(request);
			}
			else
			{
				// This text also serves as the translation key at the next step.
				request.SetError("Connection lost.");
			}
			// A non-null error means failure, and the screen stays open showing the translated
			// text.
			if (request.GetError() != null)
			{
				string text = request.GetError();
				text = Charting.Localization2.Translate(text);
				ShowResult(text);
				return;
			}
			Invoke((Action)delegate
			{
				AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("screen.changepass.changed"), Charting.Localization2.Translate("screen.changepass.title"));
			});
			Invoke((Action)delegate
			{
				// Setting OK and closing in one UI call ends the modal loop with a success result.
				DialogResult = DialogResult.OK;
				Close();
			});
		}

		public override void Localize()
		{
			// The base runs first so that its own translations cannot overwrite this
			// trading-specific title.
			base.Localize();
			Text = Charting.Localization2.Translate("screen.changepasstrading.title");
		}
	}
}
