/*
 * Runs a password-recovery dialog with two modes. One mode requests a recovery code by login and
 * email. The other, chosen with the code checkbox, sends the received key with a new password.
 * Text edits and the checkbox feed UpdateSendButtonState. SendButton_Click checks the fields,
 * packs the connection and a parameter list into a Hashtable, and starts RunRecoveryRequest on a
 * worker thread. That method sends the request through AccountServices.RecoveryService and passes
 * the result to recoveryPassProcess, which moves to the UI thread, reports the outcome and then
 * switches mode or closes the dialog. The static currentForm is the only link from the worker to
 * the open dialog.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using System.Net.Mail;
using System.Collections.Generic;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using App.Trading.Ui;
using UiServices = App.Runtime;

namespace PasswordRecovery
{
    public partial class RecoveryPassForm : AdvancedForm
    {
        private IContainer components;
        private AdvancedButton sendButton;
        private AdvancedTextBox loginTextBox;
        private AdvancedTextBox emailTextBox;
        private AdvancedLabel loginLabel;
        private AdvancedLabel emailLabel;
        private AdvancedLabel processLabel;
        private Panel panelEmail;
        private Panel panelCode;
        private AdvancedLabel labKey;
        private AdvancedTextBox textKey;
        private AdvancedLabel labNewPass;
        private AdvancedTextBox textNewPass;
        private AdvancedTextBox textConfirm;
        private AdvancedLabel labConfirmPass;

        /// <summary>
        /// The dialog that results are delivered to. It is static because RunRecoveryRequest is
        /// static and gets no form reference. It is set by the constructor and cleared in
        /// RecoveryPassForm_FormClosing, so a result that arrives after closing is dropped.
        /// </summary>
        private static RecoveryPassForm currentForm = null;
        public static string ResultText;
        /// <summary>
        /// The worker started by the last send. It is kept so that a new send, or closing the form,
        /// can abort a request that is still running.
        /// </summary>
        private Thread threadHelper;

        /// <summary>
        /// A write-only switch covering login, email and send, but not the code panel. It is turned
        /// off while a request runs and turned back on in recoveryPassProcess.
        /// </summary>
        private bool IsEnableControls
        {
            set
            {
                emailTextBox.Enabled = sendButton.Enabled = loginTextBox.Enabled = value;
            }
        }

        public RecoveryPassForm()
        {
            InitializeComponent();
            isDrawCaptionSeparator = true;
            ApplyLocalizedTexts();
            ThemeChanged();
            
            // The form registers itself as the result target. Constructing a second dialog sends
            // later results to the newer one.
            currentForm = this;
            TopMost = true;
            loginTextBox.TextChanged += new EventHandler(OnInputTextChanged);
            emailTextBox.TextChanged += new EventHandler(OnInputTextChanged);
            textKey.TextChanged += new EventHandler(OnInputTextChanged);
            textNewPass.TextChanged += new EventHandler(OnInputTextChanged);
            textConfirm.TextChanged += new EventHandler(OnInputTextChanged);
            // The button starts disabled because no field is filled yet. Every text box below
            // calls OnInputTextChanged, which works out the button state again.
            sendButton.Enabled = false;
        }

        public RecoveryPassForm(Connections.VendorConnection connection) : this()
        {
            conn = connection;
            // Setting Text raises TextChanged, so UpdateSendButtonState runs here. The email box
            // is still empty, so the button stays disabled.
            loginTextBox.Text = conn.GetLogin();
        }

        public void ApplyLocalizedTexts()
        {
            this.Text = Charting.Localization2.Translate("screen.RecoveryPassForm.Title");
            loginLabel.Text = Charting.Localization2.Translate("screen.RecoveryPassForm.Login");
            emailLabel.Text = Charting.Localization2.Translate("screen.RecoveryPassForm.Email");
            sendButton.Text = Charting.Localization2.Translate("screen.RecoveryPassForm.Send");
            processLabel.Text = Charting.Localization2.Translate("screen.RecoveryPassForm.Processing");
            chckUseCode.Text = Charting.Localization2.Translate("screen.RecoveryPassForm.HaveCode");
            labNewPass.Text = Charting.Localization2.Translate("screen.RecoveryPassForm.New password");
            labKey.Text = Charting.Localization2.Translate("screen.RecoveryPassForm.Key");
            labConfirmPass.Text = Charting.Localization2.Translate("screen.RecoveryPassForm.Confirm");
        }

        /// <summary>
        /// Every colour is read from the current skin each time, so calling this again after a
        /// theme switch repaints the labels with the new palette.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            BackColor = UiServices.ThemeManager.GetCurrentSkin().ActiveTheme.Colors.Window_BackgroundColor;
            loginLabel.CustomForeColor = UiServices.ThemeManager.GetCurrentSkin().ActiveTheme.Colors.LabelForeColor;
            loginLabel.CustomShadowColor = UiServices.ThemeManager.GetCurrentSkin().ActiveTheme.Colors.LabelShadowColor;
            emailLabel.CustomForeColor = UiServices.ThemeManager.GetCurrentSkin().ActiveTheme.Colors.LabelForeColor;
            emailLabel.CustomShadowColor = UiServices.ThemeManager.GetCurrentSkin().ActiveTheme.Colors.LabelShadowColor;
            labKey.CustomForeColor = UiServices.ThemeManager.GetCurrentSkin().ActiveTheme.Colors.LabelForeColor;
            labKey.CustomShadowColor = UiServices.ThemeManager.GetCurrentSkin().ActiveTheme.Colors.LabelShadowColor;
            labNewPass.CustomForeColor = UiServices.ThemeManager.GetCurrentSkin().ActiveTheme.Colors.LabelForeColor;
            labNewPass.CustomShadowColor = UiServices.ThemeManager.GetCurrentSkin().ActiveTheme.Colors.LabelShadowColor;
            labConfirmPass.CustomForeColor = UiServices.ThemeManager.GetCurrentSkin().ActiveTheme.Colors.LabelForeColor;
            labConfirmPass.CustomShadowColor = UiServices.ThemeManager.GetCurrentSkin().ActiveTheme.Colors.LabelShadowColor;
        }

        /// <summary>
        /// Runs on the worker started by SendButton_Click. state must be the Hashtable built there,
        /// holding "Connection" and the "Params" list. The service builds a message, derives the
        /// call parameters and a flag from the same table, and produces the result message. The
        /// result is forwarded only if a dialog is still registered.
        /// </summary>
        public static void RunRecoveryRequest(object state)
        {
            Hashtable values = state as Hashtable;
            AccountServices.RecoveryService helper = new AccountServices.RecoveryService();
            AccountMessages.RecoveryResult resultMessage = helper.buildMessage(values);
            var output = helper.getInvokeParams(values);
            List<string> invokeParams = output.Item1;
            bool uUseSid = output.Item2;
            
            resultMessage = helper.getOutputMessage(resultMessage, invokeParams, uUseSid);

            if (currentForm != null)
            {
                recoveryPassProcess(resultMessage);
            }
        }

        private static void recoveryPassProcess(AccountMessages.RecoveryResult resultMessage)
        {
            // Any control created on the form's thread can be used to test for and marshal back to
            // the UI thread. Here processLine is used, and the method re-enters itself through
            // BeginInvoke. The form is read once, and a result that finds the dialog closed, here or
            // when the queued call runs, is dropped.
            RecoveryPassForm form = currentForm;
            if (form == null)
                return;
            if (form.processLine.InvokeRequired)
            {
                form.processLine.BeginInvoke(new Action<AccountMessages.RecoveryResult>(recoveryPassProcess), resultMessage);
                return;
            }
            // The controls are re-enabled after every outcome, including the send button, whatever
            // the fields now hold. The code-mode failure branch below disables the email box
            // again.
            currentForm.IsEnableControls = true;
            BrokerResponses.RecoveryResultCode code = resultMessage.GetCode();
            string message = Charting.Localization2.Translate(resultMessage.GetMessage());
            if (code == BrokerResponses.RecoveryResultCode.Success)
            {
                if (resultMessage is AccountMessages.RecoveryCodeSent)
                {
                    // The translated text of a code-sent result is a format string whose {0} is
                    // filled with the login. For example, "Code sent to {0}" with login "jdoe"
                    // becomes "Code sent to jdoe".
                    message = string.Format(message, resultMessage.GetLogin());
                }
                else
                {
                    message = Charting.Localization2.Translate("screen.RecoveryPassForm.Your request for password recovering has sent successfully. Please check your email!");
                }
                OrderEntry2.AdvancedMessageBox.ShowWithFocus(message, currentForm.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.Information, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
                // The message box is modal and the dialog may be closed while it is showing.
                // currentForm is therefore checked again before the form is touched.
                if (currentForm == null)
                {
                    return;
                }
                if (resultMessage is AccountMessages.RecoveryCodeSent)
                {
                    // A sent code completes the dialog. Setting DialogResult closes a form shown
                    // with ShowDialog.
                    currentForm.DialogResult = DialogResult.OK;
                    return;
                }
                if (resultMessage is AccountMessages.ResultMessageWithCode)
                {
                    // Checking the box raises UseCode_CheckedChanged, which enables the key and
                    // password panel so the user can enter the code they received.
                    currentForm.chckUseCode.Checked = true;
                    return;
                }
            }
            else
            {
                AccountMessages.RecoveryCodeSent systemError = resultMessage as AccountMessages.RecoveryCodeSent;
                if (systemError != null)
                {
                    // A zero error code leaves the translated message as it is. A non-zero code,
                    // for example 5, fills {0} with "5".
                    if (systemError.GetErrorCode() != 0)
                    {
                        message = string.Format(message, systemError.GetErrorCode());
                    }
                    OrderEntry2.AdvancedMessageBox.ShowWithFocus(message, currentForm.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.Warning, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
                    // Both password boxes are cleared after a failed attempt, so the user must
                    // type the new password twice again before resending.
                    currentForm.textNewPass.Text = currentForm.textConfirm.Text = "";
                    if (currentForm.chckUseCode.Checked)
                    {
                        // In code mode the email box stays disabled, which undoes the
                        // IsEnableControls reset made above.
                        currentForm.emailTextBox.Enabled = false;
                        return;
                    }
                }
                else
                {
                    OrderEntry2.AdvancedMessageBox.ShowWithFocus(message, currentForm.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.Warning, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
                    return;
                }
            }
        }

        /// <summary>
        /// Replaces each "{i}" with values[i], in index order, and puts "?" in front. For example,
        /// ("a={0}&amp;b={1}", "x", "y") gives "?a=x&amp;b=y". Because replacement is sequential, a
        /// value that itself contains "{1}" is replaced by the later pass. With no values, the
        /// result is just "?" plus the template.
        /// </summary>
        public static string FormatTemplate(string sheme, params string[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                sheme = sheme.Replace("{" + i + "}", values[i]);
            }
            return "?" + sheme;
        }
        #region general

        /// <summary>
        /// MailAddress is used only as a parser, and a FormatException means the address is
        /// invalid. Any other exception is not caught. The only caller checks for an empty string
        /// first, because the constructor throws ArgumentException, not FormatException, on empty
        /// input.
        /// </summary>
        private bool isValidEmail(string email)
        {
            try
            {
                MailAddress m = new MailAddress(email);
                
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Code mode needs key, new password and confirmation to be non-empty. Email mode needs a
        /// login and a syntactically valid email. Whether the two passwords match is checked only
        /// on click.
        /// </summary>
        private void UpdateSendButtonState()
        {
            if (chckUseCode.Checked)
            {
                if (!String.IsNullOrEmpty(textKey.Text) && !String.IsNullOrEmpty(textNewPass.Text) &&
                    !String.IsNullOrEmpty(textConfirm.Text))
                {
                    sendButton.Enabled = true;
                }
                else
                {
                    sendButton.Enabled = false;
                }
            }
            else
            {
                if (!String.IsNullOrEmpty(loginTextBox.Text) && !String.IsNullOrEmpty(emailTextBox.Text) && isValidEmail(emailTextBox.Text))
                {
                    sendButton.Enabled = true;
                }
                else
                {
                    sendButton.Enabled = false;
                }
            }
        }

        private void SendButton_Click(object sender, EventArgs e)
        {
            // A login is required in both modes, because it is always the first element of the
            // parameter list.
            if (string.IsNullOrEmpty(loginTextBox.Text))
            {
                OrderEntry2.AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("screen.RecoveryPassForm.Login field is obligatory"), Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.Warning, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
                return;
            }
            
            if (!chckUseCode.Checked)
            {
                if (!String.IsNullOrEmpty(loginTextBox.Text) && !String.IsNullOrEmpty(emailTextBox.Text))
                {
                    // An earlier request still running is aborted, so only one worker at a time
                    // delivers a result. Any exception from the abort is ignored.
                    if (threadHelper != null)
                    {
                        try
                        {
                            threadHelper.Abort();
                            threadHelper = null;
                        }
                        catch { }
                    }
                    Hashtable h = new Hashtable();
                    h["Connection"] = conn;
                    // The email-mode list holds login then email. The code-mode list below holds
                    // login, key and new password, and is passed unchanged under "Params".
                    List<string> p = new List<string>();
                    p.Add(loginTextBox.Text);
                    p.Add(emailTextBox.Text);
                    h["Params"] = p;
                    // Controls are disabled before the worker starts, so the user cannot start a
                    // second request while one is running.
                    IsEnableControls = false;
                
                    threadHelper = Core2.ThreadPool2.StartThread(new WaitCallback(RunRecoveryRequest), h);
                }
                else
                {
                    OrderEntry2.AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("screen.RecoveryPassForm.Login field and Email field are obligatory"), Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.Warning, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
                }
            }
            else
            {
                if (!String.IsNullOrEmpty(textKey.Text) && !String.IsNullOrEmpty(textNewPass.Text) &&
                    !String.IsNullOrEmpty(textConfirm.Text))
                {
                    // The passwords are compared with ordinal string equality. On a mismatch both
                    // boxes are cleared and no request is sent.
                    if (textNewPass.Text != textConfirm.Text)
                    {
                        OrderEntry2.AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("screen.RecoveryPassForm.New password and Confirm are not concured!"), Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.Warning, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
                        textNewPass.Text = textConfirm.Text = "";
                        return;
                    }
                    if (threadHelper != null)
                    {
                        try
                        {
                            threadHelper.Abort();
                            threadHelper = null;
                        }
                        catch { }
                    }
                    
                    Hashtable h = new Hashtable();
                    h["Connection"] = conn;
                    List<string> p = new List<string>(3);
                    p.Add(loginTextBox.Text);
                    p.Add(textKey.Text);
                    p.Add(textNewPass.Text);
                    h["Params"] = p;
                    IsEnableControls = false;

                    threadHelper = Core2.ThreadPool2.StartThread(new WaitCallback(RunRecoveryRequest), h);    
                }
                else
                {
                    OrderEntry2.AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("screen.RecoveryPassForm.Key field, New password field and Confirm field are obligatory"), Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.Warning, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
                }
            }
        }

        /// <summary>
        /// currentForm is cleared first, so a worker that finishes during or after closing finds no
        /// target and drops its result. The running worker is then aborted.
        /// </summary>
        private void RecoveryPassForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            currentForm = null;
            if (threadHelper != null)
            {
                try
                {
                    threadHelper.Abort();
                    threadHelper = null;
                }
                catch { }
            }
        }

        /// <summary>
        /// Switching modes toggles the email box against the code panel and relabels the button
        /// between "Send" and "Change". It then works out the enabled state again, because each
        /// mode needs different fields.
        /// </summary>
        private void UseCode_CheckedChanged(object sender, EventArgs e)
        {
            emailTextBox.Enabled = !chckUseCode.Checked;
            panelCode.Enabled = chckUseCode.Checked;
            sendButton.Text = chckUseCode.Checked ? Charting.Localization2.Translate("screen.RecoveryPassForm.Change") : Charting.Localization2.Translate("screen.RecoveryPassForm.Send");
            UpdateSendButtonState();
        }

        /// <summary>
        /// Shared handler for all five input boxes, so any edit in either mode updates the send
        /// button.
        /// </summary>
        private void OnInputTextChanged(object sender, EventArgs e)
        {
            UpdateSendButtonState();
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Disposes the designer components container, when one exists, before the base form
        /// releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region

        /// <summary>
        /// Builds two stacked panels. The login and email panel sits at the top, and the key and
        /// password panel sits below it. The code panel starts disabled to match the unchecked box.
        /// Tab indexes restart inside each panel. The new-password and confirm boxes are masked.
        /// The progress line and processing label start hidden. The checkbox, send button and
        /// form-closing handlers are wired here, so these events reach the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            panelEmail = new Panel();
            chckUseCode = new AdvancedCheckBox();
            loginLabel = new AdvancedLabel();
            loginTextBox = new AdvancedTextBox();
            emailTextBox = new AdvancedTextBox();
            emailLabel = new AdvancedLabel();
            panelCode = new Panel();
            labKey = new AdvancedLabel();
            textKey = new AdvancedTextBox();
            labNewPass = new AdvancedLabel();
            textNewPass = new AdvancedTextBox();
            textConfirm = new AdvancedTextBox();
            labConfirmPass = new AdvancedLabel();
            processLabel = new AdvancedLabel();
            sendButton = new AdvancedButton();
            processLine = new Forms2.MarqueeProgressBar();
            panelSeparator = new Forms2.GroupHeaderLabel();
            panelEmail.SuspendLayout();
            panelSeparator.SuspendLayout();
            panelCode.SuspendLayout();
            SuspendLayout();
            panelEmail.Controls.Add(chckUseCode);
            panelEmail.Controls.Add(loginLabel);
            panelEmail.Controls.Add(loginTextBox);
            panelEmail.Controls.Add(emailTextBox);
            panelEmail.Controls.Add(emailLabel);
            panelEmail.Location = new System.Drawing.Point(0, 0);
            panelEmail.Name = "panelEmail";
            panelEmail.Size = new System.Drawing.Size(240, 143);
            panelEmail.TabIndex = 101;
            panelSeparator.Location = new System.Drawing.Point(0, 135);
            panelSeparator.Name = "panelSeparator";
            panelSeparator.Size = new System.Drawing.Size(244, 2);
            panelSeparator.TabIndex = 101;
            chckUseCode.Location = new System.Drawing.Point(20, 107);
            chckUseCode.Name = "chReceiveCode";
            chckUseCode.AutoSize = true;
            chckUseCode.TabIndex = 85;
            chckUseCode.Text = "Received code";
            chckUseCode.MaximumSize = new System.Drawing.Size(200, 19);
            chckUseCode.CheckedChanged += new EventHandler(this.UseCode_CheckedChanged);
            loginLabel.AntiAlias = false;
            loginLabel.AutoSize = true;
            loginLabel.Location = new System.Drawing.Point(20, 10);
            loginLabel.Name = "loginLabel";
            loginLabel.PaddingBottom = 1;
            loginLabel.PaddingLeft = 3;
            loginLabel.PaddingRight = 1;
            loginLabel.Size = new System.Drawing.Size(38, 16);
            loginLabel.TabIndex = 83;
            loginLabel.Text = "Login:";
            loginLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            loginLabel.WordWrap = true;
            loginTextBox.BackColor = System.Drawing.Color.FromArgb(120, 120, 120);
            loginTextBox.ForeColor = System.Drawing.Color.FromArgb(240, 240, 240);
            loginTextBox.Location = new System.Drawing.Point(20, 30);
            loginTextBox.Name = "loginTextBox";
            loginTextBox.Size = new System.Drawing.Size(200, 25);
            loginTextBox.TabIndex = 0;
            emailTextBox.BackColor = System.Drawing.Color.FromArgb(120, 120, 120);
            emailTextBox.ForeColor = System.Drawing.Color.FromArgb(240, 240, 240);
            emailTextBox.Location = new System.Drawing.Point(20, 78);
            emailTextBox.Name = "emailTextBox";
            emailTextBox.Size = new System.Drawing.Size(200, 25);
            emailTextBox.TabIndex = 1;
            emailLabel.AntiAlias = false;
            emailLabel.AutoSize = true;
            emailLabel.Location = new System.Drawing.Point(20, 59);
            emailLabel.Name = "emailLabel";
            emailLabel.PaddingBottom = 1;
            emailLabel.PaddingLeft = 3;
            emailLabel.PaddingRight = 1;
            emailLabel.Size = new System.Drawing.Size(38, 16);
            emailLabel.TabIndex = 84;
            emailLabel.Text = "Email:";
            emailLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            emailLabel.WordWrap = true;
            panelCode.Controls.Add(labKey);
            panelCode.Controls.Add(textKey);
            panelCode.Controls.Add(labNewPass);
            panelCode.Controls.Add(textNewPass);
            panelCode.Controls.Add(textConfirm);
            panelCode.Controls.Add(labConfirmPass);
            panelCode.Location = new System.Drawing.Point(0, 144);
            panelCode.Name = "panelCode";
            panelCode.Enabled = false;
            panelCode.Size = new System.Drawing.Size(240, 150);
            panelCode.TabIndex = 102;
            labKey.AntiAlias = false;
            labKey.AutoSize = true;
            labKey.Location = new System.Drawing.Point(20, 6);
            labKey.Name = "labKey";
            labKey.PaddingBottom = 1;
            labKey.PaddingLeft = 3;
            labKey.PaddingRight = 1;
            labKey.Size = new System.Drawing.Size(29, 16);
            labKey.TabIndex = 86;
            labKey.Text = "Key:";
            labKey.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            labKey.WordWrap = true;
            textKey.BackColor = System.Drawing.Color.FromArgb(120, 120, 120);
            textKey.ForeColor = System.Drawing.Color.FromArgb(240, 240, 240);
            textKey.Location = new System.Drawing.Point(20, 24);
            textKey.Name = "textKey";
            textKey.Size = new System.Drawing.Size(200, 25);
            textKey.TabIndex = 0;
            labNewPass.AntiAlias = false;
            labNewPass.AutoSize = true;
            labNewPass.Location = new System.Drawing.Point(20, 55);
            labNewPass.Name = "labNewPass";
            labNewPass.PaddingBottom = 1;
            labNewPass.PaddingLeft = 3;
            labNewPass.PaddingRight = 1;
            labNewPass.Size = new System.Drawing.Size(84, 16);
            labNewPass.TabIndex = 83;
            labNewPass.Text = "New password:";
            labNewPass.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            labNewPass.WordWrap = true;
            textNewPass.BackColor = System.Drawing.Color.FromArgb(120, 120, 120);
            textNewPass.ForeColor = System.Drawing.Color.FromArgb(240, 240, 240);
            textNewPass.Location = new System.Drawing.Point(20, 73);
            textNewPass.Name = "textNewPass";
            textNewPass.PasswordChar = '●';
            textNewPass.Size = new System.Drawing.Size(200, 25);
            textNewPass.TabIndex = 1;
            textConfirm.BackColor = System.Drawing.Color.FromArgb(120, 120, 120);
            textConfirm.ForeColor = System.Drawing.Color.FromArgb(240, 240, 240);
            textConfirm.Location = new System.Drawing.Point(20, 122);
            textConfirm.Name = "textConfirm";
            textConfirm.PasswordChar = '●';
            textConfirm.Size = new System.Drawing.Size(200, 25);
            textConfirm.TabIndex = 2;
            labConfirmPass.AntiAlias = false;
            labConfirmPass.Location = new System.Drawing.Point(20, 104);
            labConfirmPass.Name = "labConfirmPass";
            labConfirmPass.PaddingBottom = 1;
            labConfirmPass.PaddingLeft = 3;
            labConfirmPass.PaddingRight = 1;
            labConfirmPass.Size = new System.Drawing.Size(85, 16);
            labConfirmPass.TabIndex = 84;
            labConfirmPass.Text = "Confirm:";
            labConfirmPass.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            labConfirmPass.WordWrap = true;
            processLabel.AntiAlias = false;
            processLabel.BackColor = System.Drawing.Color.Transparent;
            processLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            processLabel.Location = new System.Drawing.Point(125, 286);
            processLabel.Name = "processLabel";
            processLabel.PaddingBottom = 1;
            processLabel.PaddingLeft = 3;
            processLabel.PaddingRight = 1;
            processLabel.Size = new System.Drawing.Size(90, 16);
            processLabel.TabIndex = 84;
            processLabel.Text = "Processing...";
            processLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            processLabel.Visible = false;
            processLabel.WordWrap = true;
            this.sendButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.sendButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.sendButton.Location = new System.Drawing.Point(19, 308);
            this.sendButton.Name = "sendButton";
            this.sendButton.Size = new System.Drawing.Size(201, 26);
            this.sendButton.TabIndex = 2;
            this.sendButton.Text = "Send";
            this.sendButton.Style = AdvancedButtonStyle.Standard;
            this.sendButton.Click += new System.EventHandler(this.SendButton_Click);
            processLine.Location = new System.Drawing.Point(20, 288);
            processLine.Name = "processLine";
            processLine.MinimumSize = new System.Drawing.Size(100, 13);
            processLine.MaximumSize = new System.Drawing.Size(100, 13);
            processLine.Size = new System.Drawing.Size(100, 13);
            processLine.AutoSize = false;
            processLine.TabIndex = 100;
            processLine.TabStop = false;
            processLine.Visible = false;
            processLine.Style = ProgressBarStyle.Marquee;
            processLine.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ClientSize = new System.Drawing.Size(244, 377);
            this.Controls.Add(processLine);
            this.Controls.Add(panelSeparator);
            this.Controls.Add(panelCode);
            this.Controls.Add(panelEmail);
            this.Controls.Add(processLabel);
            this.Controls.Add(sendButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RecoveryPassForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "RecoveryPassForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RecoveryPassForm_FormClosing);
            panelEmail.ResumeLayout(false);
            panelEmail.PerformLayout();
            panelSeparator.ResumeLayout(false);
            panelSeparator.PerformLayout();
            panelCode.ResumeLayout(false);
            panelCode.PerformLayout();
            ResumeLayout(false);
        }
        #endregion


    }
}
