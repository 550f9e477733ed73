/*
 * Shows a modal dialog for changing a password and sends the change as a request object over a
 * vendor connection. ChangePasswordDialog checks the typed old password against the stored
 * "password" property, sends on the calling thread and handles a verification step.
 * ChangePasswordForm2 checks only the new-password fields and a length limit, then sends from a
 * pool thread and marshals the results back to the UI. In both classes the outcome is read back
 * from the request object right after the send.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;

using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using System.Threading;
using Dispatch;
using Localization;
using Ui2;

namespace NetTrader
{
    public class ChangePasswordDialog : ChangePasswordForm
	{
        public static bool ShowChangePasswordDialog()
        {
            AppContext2.AppContext.CurrentUser();
            // Logo is preferred over ActiveForm as the control whose thread hosts the dialog, so a
            // call from a worker thread is marshalled onto that UI thread through Invoke.
            Control ctrl = ComboHelper.Logo != null ? (Control)ComboHelper.Logo : (Control)ComboHelper.ActiveForm;
            if (ctrl.InvokeRequired)
                return (bool)ctrl.Invoke(new Func<bool>(ShowChangePasswordDialogCore));
            return ShowChangePasswordDialogCore();
        }

        public static bool ShowChangePasswordDialogCore()
        {
            // Only the first connection of the current trading session is used; with no session
            // the null-conditional yields null and the method returns false without showing
            // anything.
            Connection2 gw = AppContext2.AppContext.CurrentUser().GetTradingSession()?.GetConnections()[0];
            if (gw == null) return false;
            // The using block disposes the form once ShowDialog returns, and the method reports
            // true only when changePwd set DialogResult to OK.
            using (ChangePasswordDialog form = new ChangePasswordDialog(gw.Properties, (VendorConnection)gw.GetVendorConnection()))
            {
                return form.ShowDialog() == DialogResult.OK;
            }
        }

        protected override void changePwd(object obj)
        {
            PasswordChangeRequest change = new PasswordChangeRequest();
            change.setProperties(orderConnectionProperties);

            // If the connection properties have no "password" entry, oldPwd stays empty, so the
            // check below then passes only when the old-password box is left blank.
            string oldPwd = string.Empty;
            DynProperty dp = DynProperty.FindProperty(orderConnectionProperties, "password");
            if (dp != null)
            {
                oldPwd = (string)dp.Value;
            }


            // Checks run in order: old password against the stored value, new against
            // confirmation, then new not blank after trimming. The first failure shows its message
            // and stops, leaving the fields as typed.
            if (txtPwdBef.Text != oldPwd)
            {
                OrderEntry.AdvancedMessageBox.ShowWithOptions(Localizer.GetString("screen.changepass.wrong_old"),
                this.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true);
                return;
            }

            if (txtPwdNew1.Text != txtPwdNew2.Text)
            {
                OrderEntry.AdvancedMessageBox.ShowWithOptions(Localizer.GetString("screen.changepass.wrong_confirm"),
                this.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true);
                return;
            }
            if (String.IsNullOrEmpty(txtPwdNew1.Text.Trim()))
            {

                OrderEntry.AdvancedMessageBox.ShowWithOptions(Localizer.GetString("screen.changepass.wrong_confirm0smb"),
                this.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true);
                return;

            }
            // The typed new password goes into setPreviousPassword and the typed old one into
            // setCurrentPassword.
            change.setPreviousPassword(txtPwdNew1.Text);
            change.setCurrentPassword(txtPwdBef.Text);
            change.setTokenLogin(isTokenBased);

            if (orderStream != null)
            {
                orderStream.SendMessageToVendor(change);
                // A null reply is treated as a failure here, while a non-null reply is either a
                // status word or a localization key.
                string result = change.getMessage();
                if (result == null)
                {
                    OrderEntry.AdvancedMessageBox.ShowWithOptions(Localizer.GetString("screen.changepass.not_changed"), this.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true);
                }
                else
                {
                    switch (result)
                    {
                        case "accepted":
                            OrderEntry.AdvancedMessageBox.ShowWithOptions(Localizer.GetString("screen.changepass.changed"),
                                this.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true);
                            // Setting DialogResult on a modal form closes it, which ends
                            // ShowDialog in ShowChangePasswordDialogCore with OK.
                            DialogResult = DialogResult.OK;
                            break;
                        case "needVerification":
                            // The same request object is handed to the verifier and, if that
                            // returns true, sent again, so whatever the verifier adds to it
                            // travels with the second send.
                            if (PasswordVerifier.ShowDialog(change))
                            {
                                orderStream.SendMessageToVendor(change);
                                result = change.getMessage();
                                if (result != null)
                                {
                                    switch (result)
                                    {
                                        case "accepted":
                                            OrderEntry.AdvancedMessageBox.ShowWithOptions(Localizer.GetString("screen.changepass.changed"),
                                            this.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true);
                                            DialogResult = DialogResult.OK;
                                            break;

                                        default:
                                            // The reply text is itself used as a localization key;
                                            // any reply containing "wrongVerification" uses a
                                            // fixed message instead and also closes the form.
                                            string msg = Localizer.GetString(result);
                                            if (result.Contains("wrongVerification"))
                                            {
                                                msg = Localizer.GetString("screen.changepass.wrongVerification");
                                            }
                                            OrderEntry.AdvancedMessageBox.ShowWithOptions(msg, this.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true);
                                            if (result.Contains("wrongVerification"))
                                            {
                                                Close();
                                            }
                                            // The new-password boxes are cleared, and an OTP left
                                            // on the request is reset to null so a later attempt
                                            // does not carry it.
                                            txtPwdNew1.Text = "";
                                            txtPwdNew2.Text = "";
                                            if (!string.IsNullOrEmpty(change.getOtp()))
                                            {
                                                change.setOtp(null);
                                            }
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                // Declining verification cancels the whole dialog rather than
                                // returning to the input fields.
                                DialogResult = DialogResult.Cancel;
                                this.Close();
                            }
                            break;

                        default:
                            // Any reply other than "accepted" or "needVerification" is shown as
                            // the localized text of its own key, and the form stays open.
                            OrderEntry.AdvancedMessageBox.ShowWithOptions(Localizer.GetString(result), this.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true);
                            break;
                    }
                }
            }
            else
            {
                OrderEntry.AdvancedMessageBox.ShowWithOptions(Localizer.GetString("screen.changepass.not_changed"),
                this.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true);
            }
        }

        /// <summary>
        /// This constructor marks the dialog as token based and appends the connection name to the
        /// title.
        /// </summary>
        public ChangePasswordDialog(Connection2 conn)
        {
            isTokenBased = true;
            this.Text = this.Text + " ( " + conn._name + " )";
            this.orderConnectionProperties = conn.Properties;
            this.orderStream = conn.GetVendorConnection();
            isTokenBased = true;
        }

        /// <summary>
        /// The final assignment leaves isTokenBased false for dialogs built from a property list
        /// and stream.
        /// </summary>
        public ChangePasswordDialog(ArrayList pTable, VendorConnection orderStream)
        {
            isTokenBased = true;
            orderConnectionProperties = pTable;
            this.orderStream = orderStream;
            isTokenBased = false;
        }
    }

    public class ChangePasswordForm2 : ChangePasswordForm
    {

        public ChangePasswordForm2(DataCache dataCache) : base(dataCache)
        {
        }

        /// <summary>
        /// Validation here clears the affected fields and moves focus before returning. Unlike
        /// ChangePasswordDialog, the old password is not compared with any stored value.
        /// </summary>
        protected override void changePwd(object obj)
        {
            try
            {
                if (txtPwdNew1.Text != txtPwdNew2.Text)
                {
                    OrderEntry.AdvancedMessageBox.ShowWithOptions(Localizer.GetString("screen.changepass.wrong_confirm"),
                    this.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true);
                    txtPwdNew1.Text = "";
                    txtPwdNew2.Text = "";
                    txtPwdNew1.Focus();
                    return;
                }

                if (String.IsNullOrEmpty(txtPwdNew1.Text.Trim()))
                {
                    OrderEntry.AdvancedMessageBox.ShowWithOptions(Localizer.GetString("screen.changepass.wrong_confirm0smb"),
                    this.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true);
                    txtPwdBef.Text = "";
                    txtPwdNew1.Text = "";
                    txtPwdNew2.Text = "";
                    txtPwdBef.Focus();
                    return;
                }

                // Example: a 256-character new or old password is refused, while 255 characters
                // pass.
                if (txtPwdNew1.Text.Length > 255 || txtPwdBef.Text.Length > 255)
                {
                    OrderEntry.AdvancedMessageBox.ShowWithOptions(Localizer.GetString("screen.changepass.passwordIdIsTooLong"),
                    this.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true);
                    txtPwdNew1.Text = "";
                    txtPwdNew2.Text = "";
                    txtPwdNew1.Focus();
                    return;
                }

                // The send button is disabled before the worker starts, so a second click cannot
                // start another request while one is pending.
                this.btnSend.Enabled = false;

                // The send runs on a pool thread, keeping the UI thread free while
                // SendMessageToVendor waits.
                threadChangePassword = ThreadPoolHelper.StartThread(new WaitCallback(changePasswordProcedure), null);
                threadChangePassword.Name = "threadChangePassword";
            }
            catch (Exception)
            {

            }
        }


        private void changePasswordProcedure(object state)
        {
            TradingPasswordChangeRequest scp = new TradingPasswordChangeRequest();

            // Text boxes are read through Invoke because this method runs off the UI thread.
            scp.setCurrentPassword((string)Invoke(new Func<string>(() => txtPwdBef.Text)));
            scp.setPreviousPassword((string)Invoke(new Func<string>(() => txtPwdNew1.Text)));

            if (myTrader?.GetVendorConnection() != null)
            {
                myTrader?.GetVendorConnection()?.SendMessageToVendor(scp);
            }
            else
            {
                // With no vendor connection the request is given an error message, so it takes the
                // failure path below like any other rejection.
                scp.setMessage("Connection lost.");
            }

            // Here a null message means success, the reverse of ChangePasswordDialog, where a null
            // reply means not changed.
            if (scp.getMessage() != null)
            {
                string result = scp.getMessage();
                result = Localizer.Translate(result);
                ShowResult(result);
            }
            else
            {
                DialogResult = DialogResult.OK;
                // The success box and Close are both invoked on the UI thread, in that order, so
                // the message appears before the form goes away.
                Invoke(new Action(() => OrderEntry.AdvancedMessageBox.ShowWithOptions(Localizer.GetString("screen.changepass.changed"), Localizer.GetString("screen.changepass.title"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, this, null, true)));
                Invoke(new Action(() => this.Close()));
            }
        }

        public override void Localize()
        {
            base.Localize();
            // The base texts are applied first, then the title is replaced with the
            // trading-password title.
            this.Text = Localizer.GetString("screen.changepasstrading.title");
        }

        private void closeForm()
        {
            this.Close();
        }
    }
}
