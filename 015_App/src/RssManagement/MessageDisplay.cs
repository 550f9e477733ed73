/*
 * A dialog for composing an email with an optional snapshot image and handing it to a mail
 * service. The argument constructor pre-fills the fields; with no image it hides the picture and
 * shrinks the form. Send disables the controls and merges the address and copy lists into one
 * recipient array. It saves the image to temp files and queues the message with OnSendCompleted as
 * its callback. The callback returns to the UI thread, re-enables the controls, shows the outcome
 * through ShowSendResult and closes the form only on success.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using OrderEntry2;
using Resources;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using MailService = Charting.SmtpMailer;
using MailRequest = Charting.EmailMessage;
using MailResultCallback = Charting.MailSenderCallback;

namespace RssManagement {
    
    
    [Controls2.ScreenName("EmailScr")]
    public class MessageDisplay : AdvancedForm, IScreen
    {
        
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private Panel headerPanel;
        
        private AdvancedLabel subjectLabel;
        
        private AdvancedLabel copyToLabel;
        
        private AdvancedLabel addressLabel;

        private AdvancedButton sendButton;
        
        private AdvancedButton cancelButton;

        private AdvancedPictureBox pictureBox;

        private AdvancedTextBox bodyBox;

        private Panel picturePanel;

        private Panel inputPanel;
        
        private AdvancedTextBox addressBox;

        private AdvancedTextBox copyToBox;

        private AdvancedTextBox subjectBox;

        private AdvancedCheckBox asFileCheckBox;

        public static ArrayList recentAddresses = new ArrayList();

        public static ArrayList recentCopies = new ArrayList();

        public static ArrayList recentSubjects = new ArrayList();

        public MessageDisplay()
        {
            InitializeComponent();

            FormBorderStyle = FormBorderStyle.FixedSingle;

            // Must follow InitializeComponent, since it sets control texts and then places
            // inputPanel from the labels' resulting right edges.
            LocalizeTexts();
            ThemeChanged();
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // The picture box is docked inside picturePanel with 1 pixel of padding, so the
            // panel's border color shows as a frame around the image.
            BackColor = pictureBox.BackColor =
                AppContext2.Instance.
                ThemeColors.Colors.Window_BackgroundColor;
            picturePanel.BackColor =
                AppContext2.Instance.
                ThemeColors.Colors.OldPanelBorderColor;
            addressBox.ThemeChanged();
            copyToBox.ThemeChanged();
            subjectBox.ThemeChanged();
            bodyBox.ThemeChanged();
        }

        private void LocalizeTexts() 
        {
            Text = Charting.Localization2.Translate("screen.email.title");
            addressLabel.Text = Charting.Localization2.Translate("screen.email.address");
            copyToLabel.Text = Charting.Localization2.Translate("screen.email.copy");
            subjectLabel.Text = Charting.Localization2.Translate("screen.email.subject");
            addressBox.WatermarkText = Charting.Localization2.Translate("screen.email.email.watermark");
            copyToBox.WatermarkText = Charting.Localization2.Translate("screen.email.copy.watermark");
            subjectBox.WatermarkText = Charting.Localization2.Translate("screen.email.subject.watermark");
            sendButton.Text = Charting.Localization2.Translate("screen.email.send");
            cancelButton.Text = Charting.Localization2.Translate("screen.email.cancel");
            asFileCheckBox.Text = Charting.Localization2.Translate("screen.email.AsFile");

            // Starts the input boxes 5 pixels left of the widest label's right edge. With the
            // designer sizes, labels at x=9 and widths 57, 43 and 54 give rights of 66, 52 and 63,
            // so Left becomes 61.
            inputPanel.Left = Math.Max(Math.Max(addressLabel.Right, copyToLabel.Right), subjectLabel.Right) - 5;
        }

        /// <summary>
        /// True enables and false disables the header panel (all three input boxes), both buttons
        /// and the body; the attach checkbox is left as it is.
        /// </summary>
        private void SetControlsEnabled(bool block) 
        {
            headerPanel.Enabled = block;
            sendButton.Enabled = block;
            cancelButton.Enabled = block;
            bodyBox.Enabled = block;
        }

        public MessageDisplay(string mailTo, string subject, string text, Bitmap bitMap)
            : this()
        {
            Icon = Localizer.GetIcon("resources.Panels.misc.exportEmailSnapshot.ico");

            // Trim requires all three strings to be non-null.
            mailTo = mailTo.Trim();
            subject = subject.Trim();
            text = text.Trim();

            if (bitMap != null)
                pictureBox.Image = bitMap; else 
            {
                pictureBox.Visible = false;
                // Without an image the buttons move up by the picture area, so a top of 540
                // becomes 335, and the form loses the same 205 pixels of height.
                sendButton.Top = cancelButton.Top = sendButton.Top - 205;

                Height -= 205;
            }
            addressBox.Text = mailTo;
            subjectBox.Text = subject;
            bodyBox.Text = text;
        }

        private void OnBoxKeyDown(object sender, KeyEventArgs e) 
        {
            // Enter in the address, copy or subject box sends exactly as clicking Send does.
            if (e.KeyCode == Keys.Return)
                OnSendClick(null, null);
        }

        private void OnAddressTextChanged(object sender, EventArgs e)
        {
            AdvancedTextBox current = sender as AdvancedTextBox;
            // An empty box counts as valid, so clearing it removes the error marking.
            if (MailService.IsValidEmail(current.Text) || 
                string.IsNullOrEmpty(current.Text)) {

                current.ResetState();
            } else {

                current.SetTextBoxState(AdvancedTextBoxState.Error, "", false);
            }
        }

        private void OnSendCompleted(Hashtable table)
        {
            // The mail service may call back on another thread; BeginInvoke re-enters this method
            // on the UI thread asynchronously.
            if (InvokeRequired) {

                MailResultCallback callback = OnSendCompleted;
                BeginInvoke(callback, new object[1] { table });
                return;
            }

            SetControlsEnabled(true);
            Text = Charting.Localization2.Translate("screen.email.title");
            // On failure the form stays open with its controls re-enabled, so the user can correct
            // the fields and send again.
            if (ShowSendResult(table, Charting.Localization2.Translate("screen.email.success"),
                Charting.Localization2.Translate("screen.email.info")))
                Close();
        }

        public static bool ShowSendResult(Hashtable table, string okMessage, string headerText)
        {
            // Success is only a "result" equal to "OK". On failure "errorDescr" wins, then
            // "result", then a translated generic error; a missing "result" gives null and falls
            // through to that generic error. On success "errorDescr" is still shown if present,
            // otherwise okMessage.
            string msg = (string) table["result"];
            bool  ok   = (msg == "OK");
            if (!ok) {

                if (table.Contains("errorDescr"))
                    msg = (string) table["errorDescr"]; else 
                    if (table.Contains("result"))
                        msg = (string) table["result"]; else 
                        msg = Charting.Localization2.Translate("screen.email.error");
            } else if (table.Contains("errorDescr"))
                msg = (string) table["errorDescr"]; else 
                msg = okMessage;

            // The Information icon is used for both outcomes; only the returned flag tells them
            // apart.
            AdvancedMessageBox.ShowWithFocus(msg, headerText,
                MessageBoxButtons.OK, AdvancedMessageBoxIcon.Information, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);

            return ok;
        }

        private void OnSendClick(object sender, EventArgs e)
        {
            SetControlsEnabled(false);
            Text = Charting.Localization2.Translate("screen.email.sending");

            // Split keeps empty entries, so "a@x;b@y" with an empty copy box yields three
            // recipients: "a@x", "b@y" and "".
            string[] arrayEmailCopy = addressBox.Text.Split(';');
            string[] arrayEmailCopyTo = copyToBox.Text.Split(';');
            string[] arrayEmails = new string[arrayEmailCopy.Length + arrayEmailCopyTo.Length];
            int i = 0;
            for (; i < arrayEmailCopy.Length; i++) {
                arrayEmails[i] = arrayEmailCopy[i];
            }
            // i continues from the end of the address entries while j walks the copy entries,
            // until the combined array is full.
            for (int j = 0; i < arrayEmails.Length; j++) {
                arrayEmails[i] = arrayEmailCopyTo[j];
                i++;
            }

            MailRequest eventArguments = new MailRequest();
            eventArguments.Addresses = arrayEmails;
            eventArguments.Subject = subjectBox.Text;
            eventArguments.Body = bodyBox.Text;
            eventArguments.AttachImages = asFileCheckBox.Checked;
            // The image is written to temp files and their paths travel with the message; the
            // checkbox state goes along as AttachImages.
            eventArguments.ImagePaths = MailService.Instance.SaveImagesToTemp(new Image[] { pictureBox.Image });
            eventArguments.Callback = OnSendCompleted;
            // Controls stay disabled and the title shows the sending text until OnSendCompleted
            // runs.
            MailService.Instance.QueueMessage(eventArguments);
        }

        private void OnCancelClick(object sender, EventArgs e) 
        {
            Close();
        }


        protected override void Dispose(bool disposing) {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only the address and copy boxes get the validation handler; all three header boxes get
        /// the Enter handler.
        /// </summary>
        private void InitializeComponent()
        {
            headerPanel = new Panel();
            inputPanel = new Panel();
            addressBox = new AdvancedTextBox();
            subjectBox = new AdvancedTextBox();
            copyToBox = new AdvancedTextBox();
            subjectLabel = new AdvancedLabel();
            copyToLabel = new AdvancedLabel();
            addressLabel = new AdvancedLabel();
            asFileCheckBox = new AdvancedCheckBox();
            sendButton = new AdvancedButton();
            cancelButton = new AdvancedButton();
            pictureBox = new AdvancedPictureBox();
            bodyBox = new AdvancedTextBox();
            picturePanel = new Panel();
            headerPanel.SuspendLayout();
            inputPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (sendButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (cancelButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (pictureBox)).BeginInit();
            picturePanel.SuspendLayout();
            SuspendLayout();
            // 
            // headerPanel
            // 
            headerPanel.Controls.Add(inputPanel);
            headerPanel.Controls.Add(subjectLabel);
            headerPanel.Controls.Add(copyToLabel);
            headerPanel.Controls.Add(addressLabel);
            headerPanel.Dock = DockStyle.Top;
            headerPanel.Location = new Point(0, 0);
            headerPanel.Name = "panel1";
            headerPanel.Size = new Size(430, 90);
            headerPanel.TabIndex = 1;
            // 
            // inputPanel
            // 
            inputPanel.Controls.Add(addressBox);
            inputPanel.Controls.Add(subjectBox);
            inputPanel.Controls.Add(copyToBox);
            inputPanel.Location = new Point(82, 0);
            inputPanel.Name = "panel2";
            inputPanel.Size = new Size(319, 90);
            inputPanel.TabIndex = 12;
            // 
            // addressBox
            // 
            addressBox.AutoCompleteSource = AutoCompleteSource.None;
            addressBox.BackColor = Color.Transparent;
            addressBox.ForeColor = Color.FromArgb(240, 240, 240);
            addressBox.Location = new Point(0, 15);
            addressBox.MaxLength = 32767;
            addressBox.Multiline = false;
            addressBox.Name = "addressCombobox";
            addressBox.PasswordChar = '\0';
            addressBox.ReadOnly = false;
            addressBox.ScrollBars = ScrollBars.Vertical;
            addressBox.SelectionLength = 0;
            addressBox.SelectionStart = 0;
            addressBox.Size = new Size(200, 20);
            addressBox.TabIndex = 9;
            addressBox.WordWrap = true;
            addressBox.KeyDown += OnBoxKeyDown;
            addressBox.TextChanged += OnAddressTextChanged;
            // 
            // subjectBox
            // 
            subjectBox.AutoCompleteSource = AutoCompleteSource.None;
            subjectBox.BackColor = Color.Transparent;
            subjectBox.ForeColor = Color.FromArgb(240, 240, 240);
            subjectBox.Location = new Point(0, 65);
            subjectBox.MaxLength = 32767;
            subjectBox.Multiline = false;
            subjectBox.Name = "subjectCombobox";
            subjectBox.PasswordChar = '\0';
            subjectBox.ReadOnly = false;
            subjectBox.ScrollBars = ScrollBars.Vertical;
            subjectBox.SelectionLength = 0;
            subjectBox.SelectionStart = 0;
            subjectBox.Size = new Size(200, 20);
            subjectBox.TabIndex = 11;
            subjectBox.WordWrap = true;
            subjectBox.KeyDown += OnBoxKeyDown;
            // 
            // copyToBox
            // 
            copyToBox.AutoCompleteSource = AutoCompleteSource.None;
            copyToBox.BackColor = Color.Transparent;
            copyToBox.ForeColor = Color.FromArgb(240, 240, 240);
            copyToBox.Location = new Point(0, 40);
            copyToBox.MaxLength = 32767;
            copyToBox.Multiline = false;
            copyToBox.Name = "copyToCombobox";
            copyToBox.PasswordChar = '\0';
            copyToBox.ReadOnly = false;
            copyToBox.ScrollBars = ScrollBars.Vertical;
            copyToBox.SelectionLength = 0;
            copyToBox.SelectionStart = 0;
            copyToBox.Size = new Size(200, 20);
            copyToBox.TabIndex = 10;
            copyToBox.WordWrap = true;
            copyToBox.KeyDown += OnBoxKeyDown;
            copyToBox.TextChanged += OnAddressTextChanged;
            // 
            // subjectLabel
            // 
            subjectLabel.AutoSize = true;
            subjectLabel.CustomBackColor = Color.Empty;
            subjectLabel.CustomForeColor = Color.Empty;
            subjectLabel.Location = new Point(9, 68);
            subjectLabel.Name = "subjectLabel";
            subjectLabel.Size = new Size(54, 15);
            subjectLabel.TabIndex = 2;
            subjectLabel.Text = "subject:";
            subjectLabel.TextAlign = ContentAlignment.MiddleLeft;
            subjectLabel.TextAlignment = StringAlignment.Near;
            subjectLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // copyToLabel
            // 
            copyToLabel.AutoSize = true;
            copyToLabel.CustomBackColor = Color.Empty;
            copyToLabel.CustomForeColor = Color.Empty;
            copyToLabel.Location = new Point(9, 43);
            copyToLabel.Name = "copyToLabel";
            copyToLabel.Size = new Size(43, 15);
            copyToLabel.TabIndex = 1;
            copyToLabel.Text = "copy:";
            copyToLabel.TextAlign = ContentAlignment.MiddleLeft;
            copyToLabel.TextAlignment = StringAlignment.Near;
            copyToLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // addressLabel
            // 
            addressLabel.AutoSize = true;
            addressLabel.CustomBackColor = Color.Empty;
            addressLabel.CustomForeColor = Color.Empty;
            addressLabel.Location = new Point(9, 18);
            addressLabel.Name = "addressLabel";
            addressLabel.Size = new Size(57, 15);
            addressLabel.TabIndex = 0;
            addressLabel.Text = "address:";
            addressLabel.TextAlign = ContentAlignment.MiddleLeft;
            addressLabel.TextAlignment = StringAlignment.Near;
            addressLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // asFileCheckBox
            // 
            asFileCheckBox.Checked = true;
            asFileCheckBox.CheckState = CheckState.Checked;
            asFileCheckBox.Location = new Point(8, 508);
            asFileCheckBox.Name = "asFileCheckBox";
            asFileCheckBox.Size = new Size(282, 17);
            asFileCheckBox.TabIndex = 20;
            asFileCheckBox.Text = "Send picture as attached file";
            // 
            // sendButton
            // 
            sendButton.AccessibleRole = AccessibleRole.PushButton;
            sendButton.Checked = false;
            sendButton.Cursor = Cursors.Default;
            sendButton.DialogResult = DialogResult.None;
            sendButton.Image = null;
            sendButton.ImageAlign = ContentAlignment.MiddleLeft;
            sendButton.Location = new Point(212, 540);
            sendButton.MinimumDropDownSize = new Size(0, 0);
            sendButton.Name = "sendButton";
            sendButton.Size = new Size(98, 25);
            sendButton.StandartContextMenuBehaviour = true;
            sendButton.TabIndex = 6;
            sendButton.TabStop = true;
            sendButton.Style = AdvancedButtonStyle.ToolBar;
            sendButton.Text = "button1";
            sendButton.Tooltip = null;
            sendButton.Click += OnSendClick;
            // 
            // cancelButton
            // 
            cancelButton.AccessibleRole = AccessibleRole.PushButton;
            cancelButton.Checked = false;
            cancelButton.Cursor = Cursors.Default;
            cancelButton.DialogResult = DialogResult.None;
            cancelButton.Image = null;
            cancelButton.ImageAlign = ContentAlignment.MiddleLeft;
            cancelButton.Location = new Point(316, 540);
            cancelButton.MinimumDropDownSize = new Size(0, 0);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(98, 25);
            cancelButton.StandartContextMenuBehaviour = true;
            cancelButton.TabIndex = 7;
            cancelButton.TabStop = true;
            cancelButton.Style = AdvancedButtonStyle.Standard;
            cancelButton.Text = "button2";
            cancelButton.Tooltip = null;
            cancelButton.Click += OnCancelClick;
            // 
            // pictureBox
            // 
            pictureBox.Dock = DockStyle.Fill;
            pictureBox.Location = new Point(1, 1);
            pictureBox.Name = "pictureBox1";
            pictureBox.Size = new Size(402, 198);
            pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox.TabIndex = 15;
            pictureBox.TabStop = false;
            // 
            // bodyBox
            // 
            bodyBox.AutoCompleteSource = AutoCompleteSource.None;
            bodyBox.BackColor = Color.Transparent;
            bodyBox.Location = new Point(12, 96);
            bodyBox.MaxLength = 32767;
            bodyBox.Multiline = true;
            bodyBox.Name = "richTextBox1";
            bodyBox.PasswordChar = '\0';
            bodyBox.ReadOnly = false;
            bodyBox.ScrollBars = ScrollBars.Vertical;
            bodyBox.SelectionLength = 0;
            bodyBox.SelectionStart = 0;
            bodyBox.Size = new Size(404, 200);
            bodyBox.TabIndex = 14;
            bodyBox.WordWrap = true;
            // 
            // picturePanel
            // 
            picturePanel.Controls.Add(pictureBox);
            picturePanel.Location = new Point(12, 302);
            picturePanel.Name = "panel3";
            picturePanel.Padding = new Padding(1);
            picturePanel.Size = new Size(404, 200);
            picturePanel.TabIndex = 16;
            // 
            // EmailScr
            // 
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(430, 597);
            Controls.Add(picturePanel);
            Controls.Add(asFileCheckBox);
            Controls.Add(cancelButton);
            Controls.Add(sendButton);
            Controls.Add(bodyBox);
            Controls.Add(headerPanel);
            MaximizeBox = false;
            Name = "EmailScr";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "EmailForm";
            headerPanel.ResumeLayout(false);
            headerPanel.PerformLayout();
            inputPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize) (sendButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (cancelButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (pictureBox)).EndInit();
            picturePanel.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
