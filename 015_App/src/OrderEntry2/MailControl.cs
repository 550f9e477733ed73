/*
 * A mail panel gathers recipients, subject and body from its text boxes and queues them as one
 * message with a completion callback. The panel's inputs stay disabled from the click until that
 * callback runs again on the UI thread, re-enables them and shows the send result. SetAddressList
 * fills the address box from a user list, skipping users whose email is empty or "-". The same
 * file also holds ValueBar, a control that paints a horizontal bar scaled by a ratio, either
 * growing from the left edge or spreading out from the centre, with a value text and a caption.
 */
using com.TalnoNor.Trading.controls.AdvancedStyle;
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Core2;

namespace OrderEntry2
{
    /// <summary>
    /// Mail dispatch panel
    /// </summary>
    public partial class MailControl : UserControl, IPasswordEntry, Resources.IThemeable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MailControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Send button click  event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendButtonClick(object sender, EventArgs e)
        {
            // Passing false disables all three panels, so a second click cannot queue another
            // message before OnSuccessResultHandler re-enables them.
            SetBlockSendingEmail(false);
            Text = Charting.Localization2.Translate("screen.email.sending");
            // Split on an empty box gives one empty entry, which is passed on as is; for example,
            // "a@x;b@y" with an empty copy box yields three addresses.
            string[] mailTo = addressTextBox.Text.Split(';');
            string[] mailCopy = copyToTextBox.Text.Split(';');
            string[] to = new string[mailTo.Length + mailCopy.Length];

            Int32 i;
            for (i = 0; i < mailTo.Length; i++)
            {
                to[i] = mailTo[i];
            }
            // i carries on from the first loop, so copy addresses fill the slots after the main
            // ones; j only indexes mailCopy.
            for (Int32 j = 0; i < to.Length; j++)
            {
                to[i] = mailCopy[j];
                i++;
            }

            global::Charting.EmailMessage ms = new global::Charting.EmailMessage();
            ms.Addresses = to;
            ms.Subject = subjectTextBox.Text;
            ms.Body = richTextBox.Text;
            // The queued message calls back through this delegate when sending completes, and this
            // method never waits for it.
            ms.Callback = new global::Charting.MailSenderCallback(OnSuccessResultHandler);
            global::Charting.SmtpMailer.Instance.QueueMessage(ms);
        }

        /// <summary>
        /// Cancel button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButtonClick(object sender, EventArgs e)
        {
            copyToTextBox.Text = "";
            subjectTextBox.Text = "";
            richTextBox.Text = "";
        }

        /// <summary>
        /// send email complete handler
        /// </summary>
        /// <param name="table"></param>
        private void OnSuccessResultHandler(System.Collections.Hashtable table)
        {
            // The callback may run on a mailer thread, so it reposts itself onto the UI thread
            // with BeginInvoke and returns; the UI work then happens in the else branch.
            if (InvokeRequired)
                BeginInvoke(new global::Charting.MailSenderCallback(OnSuccessResultHandler), new object[] { table });
            else
            {
                SetBlockSendingEmail(true);
                RssManagement.MessageDisplay.ShowSendResult(table,
                Charting.Localization2.Translate("screen.email.success"),
                Charting.Localization2.Translate("screen.email.info"));
            }
        }

        /// <summary>
        /// Sets emails list from current table
        /// </summary>
        /// <param name="userList">user list class</param>
        public void SetAddressList(System.Collections.Generic.List<com.TalnoNor.Trading.cache.User> userList)
        {
            if (userList == null)
                return;

            // Entries with no usable email are removed from the caller's own list. Stepping i back
            // after RemoveAt rechecks the item that moved into that slot, so for [a, "-", "", b]
            // both middle entries go and only a and b remain.
            for (int i = 0; i < userList.Count; ++i)
            {
                string email = userList[i].Email;
                if ((string.IsNullOrEmpty(email) || email == "-"))
                    userList.RemoveAt(i--);
            }

            // If the box has no window handle yet, nothing is written and the list is ignored.
            if (addressTextBox.Created)
            {
                addressTextBox.Text = string.Empty;
                // The box is cleared at once, but the joined list is posted to the UI thread and
                // appears later. Distinct drops repeated addresses, giving "a@x;b@y".
                addressTextBox.BeginInvoke(new Action(() =>
                {
                    addressTextBox.Text = string.Join(";", userList.Select(u => u.Email).Distinct().ToArray());
                }));
            }
        }

        /// <summary>
        /// Localize control
        /// </summary>
        public void Localize()
        {
            addressLabel.Text = Charting.Localization2.Translate("screen.email.address");
            copyToLabel.Text = Charting.Localization2.Translate("screen.email.copy");
            subjectLabel.Text = Charting.Localization2.Translate("screen.email.subject");
            addressTextBox.WatermarkText = Charting.Localization2.Translate("screen.email.email.watermark");
            copyToTextBox.WatermarkText = Charting.Localization2.Translate("screen.email.copy.watermark");
            subjectTextBox.WatermarkText = Charting.Localization2.Translate("screen.email.subject.watermark");
            sendButton.Text = Charting.Localization2.Translate("screen.email.send");
            cancelButton.Text = Charting.Localization2.Translate("screen.email.cancel");
        }

        /// <summary>
        /// Call on theme changed
        /// </summary>
        public void ThemeChanged()
        {
            // Only the four text boxes are re-themed here; the labels and buttons are not touched.
            addressTextBox.ThemeChanged();
            copyToTextBox.ThemeChanged();
            subjectTextBox.ThemeChanged();
            richTextBox.ThemeChanged();
        }

        /// <summary>
        /// Block or unblock ui while send request email
        /// </summary>
        /// <param name="block">false to block, true to unblock</param>
        private void SetBlockSendingEmail(bool block)
        {
            // A single assignment chain gives all three panels the same Enabled state, where true
            // enables them.
            inputPanel.Enabled = contentPanel.Enabled = buttonsPanel.Enabled = block;
        }
        /// <summary>
        /// Dispose call
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on an explicit dispose and only when it
            // exists.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out child controls
        /// </summary>
        private void InitializeComponent()
        {
            inputPanel = new Panel();
            subjectTextBox = new AdvancedTextBox();
            copyToTextBox = new AdvancedTextBox();
            addressTextBox = new AdvancedTextBox();
            subjectLabel = new AdvancedLabel();
            copyToLabel = new AdvancedLabel();
            addressLabel = new AdvancedLabel();
            contentPanel = new Panel();
            richTextBox = new AdvancedTextBox();
            buttonsPanel = new Panel();
            sendButton = new AdvancedButton();
            cancelButton = new AdvancedButton();
            inputPanel.SuspendLayout();
            contentPanel.SuspendLayout();
            buttonsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)sendButton).BeginInit();
            ((System.ComponentModel.ISupportInitialize)cancelButton).BeginInit();
            SuspendLayout();

            inputPanel.BackColor = Color.Transparent;
            inputPanel.Controls.Add(subjectTextBox);
            inputPanel.Controls.Add(copyToTextBox);
            inputPanel.Controls.Add(addressTextBox);
            inputPanel.Controls.Add(subjectLabel);
            inputPanel.Controls.Add(copyToLabel);
            inputPanel.Controls.Add(addressLabel);
            inputPanel.Dock = DockStyle.Top;
            inputPanel.Location = new Point(5, 5);
            inputPanel.Name = "inputPanel";
            inputPanel.Size = new Size(317, 88);
            inputPanel.TabIndex = 0;

            subjectTextBox.AutoCompleteMode = AutoCompleteMode.None;
            subjectTextBox.AutoCompleteSource = AutoCompleteSource.None;
            subjectTextBox.BackColor = Color.Transparent;
            subjectTextBox.Font = new Font("Tahoma", 11.25F, FontStyle.Regular, GraphicsUnit.Pixel);
            subjectTextBox.ForceHideScrollbar = false;
            subjectTextBox.Location = new Point(90, 60);
            subjectTextBox.MaxLength = 32767;
            subjectTextBox.Multiline = false;
            subjectTextBox.Name = "subjectTextBox";
            subjectTextBox.PasswordChar = '\0';
            subjectTextBox.ReadOnly = false;
            subjectTextBox.ScrollBars = ScrollBars.Vertical;
            subjectTextBox.SelectionLength = 0;
            subjectTextBox.SelectionStart = 0;
            subjectTextBox.Size = new Size(220, 20);
            subjectTextBox.TabIndex = 5;
            subjectTextBox.WatermarkText = "";
            subjectTextBox.WordWrap = true;

            copyToTextBox.AutoCompleteMode = AutoCompleteMode.None;
            copyToTextBox.AutoCompleteSource = AutoCompleteSource.None;
            copyToTextBox.BackColor = Color.Transparent;
            copyToTextBox.Font = new Font("Tahoma", 11.25F, FontStyle.Regular, GraphicsUnit.Pixel);
            copyToTextBox.ForceHideScrollbar = false;
            copyToTextBox.Location = new Point(90, 35);
            copyToTextBox.MaxLength = 32767;
            copyToTextBox.Multiline = false;
            copyToTextBox.Name = "copyToTextBox";
            copyToTextBox.PasswordChar = '\0';
            copyToTextBox.ReadOnly = false;
            copyToTextBox.ScrollBars = ScrollBars.Vertical;
            copyToTextBox.SelectionLength = 0;
            copyToTextBox.SelectionStart = 0;
            copyToTextBox.Size = new Size(220, 20);
            copyToTextBox.TabIndex = 4;
            copyToTextBox.WatermarkText = "";
            copyToTextBox.WordWrap = true;

            addressTextBox.AutoCompleteMode = AutoCompleteMode.None;
            addressTextBox.AutoCompleteSource = AutoCompleteSource.None;
            addressTextBox.BackColor = Color.Transparent;
            addressTextBox.Font = new Font("Tahoma", 11.25F, FontStyle.Regular, GraphicsUnit.Pixel);
            addressTextBox.ForceHideScrollbar = false;
            addressTextBox.Location = new Point(90, 10);
            addressTextBox.MaxLength = 32767;
            addressTextBox.Multiline = false;
            addressTextBox.Name = "addressTextBox";
            addressTextBox.PasswordChar = '\0';
            addressTextBox.ReadOnly = false;
            addressTextBox.ScrollBars = ScrollBars.Vertical;
            addressTextBox.SelectionLength = 0;
            addressTextBox.SelectionStart = 0;
            addressTextBox.Size = new Size(220, 20);
            addressTextBox.TabIndex = 3;
            addressTextBox.WatermarkText = "";
            addressTextBox.WordWrap = true;

            subjectLabel.AutoSize = true;
            subjectLabel.CustomBackColor = Color.Empty;
            subjectLabel.CustomForeColor = Color.Empty;
            subjectLabel.CustomShadowColor = Color.Empty;
            subjectLabel.Location = new Point(10, 60);
            subjectLabel.Name = "subjectLabel";
            subjectLabel.ShowToolTip = false;
            subjectLabel.Size = new Size(47, 13);
            subjectLabel.TabIndex = 2;
            subjectLabel.Text = "Subject:";
            subjectLabel.TextAlign = ContentAlignment.MiddleLeft;
            subjectLabel.TextAlignment = StringAlignment.Near;
            subjectLabel.TextLineAlignment = StringAlignment.Center;

            copyToLabel.AutoSize = true;
            copyToLabel.CustomBackColor = Color.Empty;
            copyToLabel.CustomForeColor = Color.Empty;
            copyToLabel.CustomShadowColor = Color.Empty;
            copyToLabel.Location = new Point(10, 35);
            copyToLabel.Name = "copyToLabel";
            copyToLabel.ShowToolTip = false;
            copyToLabel.Size = new Size(47, 13);
            copyToLabel.TabIndex = 1;
            copyToLabel.Text = "Copy to:";
            copyToLabel.TextAlign = ContentAlignment.MiddleLeft;
            copyToLabel.TextAlignment = StringAlignment.Near;
            copyToLabel.TextLineAlignment = StringAlignment.Center;

            addressLabel.AutoSize = true;
            addressLabel.CustomBackColor = Color.Empty;
            addressLabel.CustomForeColor = Color.Empty;
            addressLabel.CustomShadowColor = Color.Empty;
            addressLabel.Location = new Point(10, 10);
            addressLabel.Name = "addressLabel";
            addressLabel.ShowToolTip = false;
            addressLabel.Size = new Size(49, 13);
            addressLabel.TabIndex = 0;
            addressLabel.Text = "Address:";
            addressLabel.TextAlign = ContentAlignment.MiddleLeft;
            addressLabel.TextAlignment = StringAlignment.Near;
            addressLabel.TextLineAlignment = StringAlignment.Center;

            contentPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            contentPanel.Controls.Add(richTextBox);
            contentPanel.Location = new Point(5, 93);
            contentPanel.Margin = new Padding(3, 3, 3, 5);
            contentPanel.Name = "contentPanel";
            contentPanel.Padding = new Padding(0, 0, 0, 5);
            contentPanel.Size = new Size(317, 304);
            contentPanel.TabIndex = 1;

            richTextBox.AutoCompleteMode = AutoCompleteMode.None;
            richTextBox.AutoCompleteSource = AutoCompleteSource.None;
            richTextBox.BackColor = Color.Transparent;
            richTextBox.Dock = DockStyle.Fill;
            richTextBox.Font = new Font("Tahoma", 11.25F, FontStyle.Regular, GraphicsUnit.Pixel);
            richTextBox.ForceHideScrollbar = false;
            richTextBox.Location = new Point(0, 0);
            richTextBox.MaxLength = 32767;
            richTextBox.Multiline = true;
            richTextBox.Name = "richTextBox";
            richTextBox.PasswordChar = '\0';
            richTextBox.ReadOnly = false;
            richTextBox.ScrollBars = ScrollBars.Vertical;
            richTextBox.SelectionLength = 0;
            richTextBox.SelectionStart = 0;
            richTextBox.Size = new Size(317, 299);
            richTextBox.TabIndex = 0;
            richTextBox.WatermarkText = "";
            richTextBox.WordWrap = true;

            buttonsPanel.Controls.Add(sendButton);
            buttonsPanel.Controls.Add(cancelButton);
            buttonsPanel.Dock = DockStyle.Bottom;
            buttonsPanel.Location = new Point(5, 400);
            buttonsPanel.Margin = new Padding(3, 5, 3, 3);
            buttonsPanel.Name = "buttonsPanel";
            buttonsPanel.Size = new Size(317, 25);
            buttonsPanel.TabIndex = 2;

            sendButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            sendButton.AutoSize = true;
            sendButton.Checked = false;
            sendButton.DialogResult = DialogResult.None;
            sendButton.Group = null;
            sendButton.Image = null;
            sendButton.ImageAlign = ContentAlignment.MiddleLeft;
            sendButton.ImageCheked = null;
            sendButton.LinkArea = new LinkArea(0, 0);
            sendButton.Location = new Point(115, 0);
            sendButton.MaximumSize = new Size(98, 25);
            sendButton.MinimumDropDownSize = new Size(0, 0);
            sendButton.MinimumSize = new Size(98, 25);
            sendButton.Name = "sendButton";
            sendButton.Size = new Size(98, 25);
            sendButton.TabIndex = 1;
            sendButton.Style = AdvancedButtonStyle.Standard;
            sendButton.Text = "Send";
            sendButton.Tooltip = null;
            sendButton.TooltipSubButton = null;
            sendButton.Click += new EventHandler(SendButtonClick);

            cancelButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            cancelButton.AutoSize = true;
            cancelButton.Checked = false;
            cancelButton.DialogResult = DialogResult.None;
            cancelButton.Group = null;
            cancelButton.Image = null;
            cancelButton.ImageAlign = ContentAlignment.MiddleLeft;
            cancelButton.ImageCheked = null;
            cancelButton.LinkArea = new LinkArea(0, 0);
            cancelButton.Location = new Point(219, 0);
            cancelButton.MaximumSize = new Size(98, 25);
            cancelButton.MinimumDropDownSize = new Size(0, 0);
            cancelButton.MinimumSize = new Size(98, 25);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(98, 25);
            cancelButton.TabIndex = 0;
            cancelButton.Style = AdvancedButtonStyle.CancelButton;
            cancelButton.Text = "Cancel";
            cancelButton.Tooltip = null;
            cancelButton.TooltipSubButton = null;
            cancelButton.Click += new EventHandler(CancelButtonClick);

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(buttonsPanel);
            Controls.Add(contentPanel);
            Controls.Add(inputPanel);
            Name = "MailControl";
            Padding = new Padding(5);
            Size = new Size(327, 430);
            inputPanel.ResumeLayout(false);
            inputPanel.PerformLayout();
            contentPanel.ResumeLayout(false);
            buttonsPanel.ResumeLayout(false);
            buttonsPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)sendButton).EndInit();
            ((System.ComponentModel.ISupportInitialize)cancelButton).EndInit();
            ResumeLayout(false);
        }
    }

    public partial class ValueBar : Control, Resources.IThemeable
    {
        public double Ratio
        {
            get
            {
                double x;
                // An explicitly set ratio overrides the computed one. Otherwise a positive value
                // is divided by the maximum and any other value by the minimum; for min -50 and
                // current -10 this gives 0.2. With current 0 and min 0 the result is 0/0, which is
                // NaN.
                if (ratioValue != null)
                {
                    x = ratioValue.Value;
                }
                else if (currentValue > 0)
                {
                    x = currentValue / maxValue;
                }
                else
                {
                    x = currentValue / minValue;
                }
                // The cap to 1 tests only the explicit value; a null value compares false, so a
                // computed ratio is returned unchanged.
                if (ratioValue > 1)
                {
                    x = 1;
                }
                return x;
            }
            set
            {
                ratioValue = value;
            }
        }

        public string DisplayText
        {
            get
            {
                // Custom text wins; otherwise the current value is formatted with two decimals in
                // the current culture.
                if (string.IsNullOrEmpty(customText))
                    return currentValue.ToString("n2");
                return customText;
            }
            set
            {
                customText = value;
            }
        }

        public ValueBar(double MinValue, double MaxValue, double CurrentValue)
        {
            // zeroText is the culture's formatting of zero, which OnPaint uses as a prefix.
            zeroText = 0.ToString("n2");
            maxValue = MaxValue;
            minValue = MinValue;
            currentValue = CurrentValue;
            DoubleBuffered = true;
            // Brushes, pen and font are created here because OnPaint needs them from the first
            // paint.
            ThemeChanged();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Every exception while painting is caught and ignored, so a failed paint keeps
            // whatever was drawn before it.
            try
            {
                base.OnPaint(e);
                e.Graphics.FillRectangle(backBrush, new Rectangle(0, 0, Width, Height));

                Rectangle barRect;
                var text = DisplayText;
                // Mode 0 grows the bar from the left edge. With Width 200, a ratio of 0.25 gives
                // 50 px, and 0.01 gives 2 px, which is raised to the 4 px minimum; NaN or 0 gives
                // an empty bar.
                if ((int)mode == 0)
                {
                    Int32 val;
                    if (Double.IsNaN(Ratio) || (Ratio == 0))
                    {
                        val = 0;
                    }
                    else if (Ratio == 0.1)
                    {
                        val = 4;
                    }
                    else
                    {
                        val = Math.Max(4, (Int32)(Width * Ratio));
                    }
                    barRect = new Rectangle(0, 0, val, Height);
                    // When the value rounds to zero, zeroText is put in front of the text unless
                    // it already starts with it; custom text "abc" becomes "0.00abc".
                    if (Math.Round(currentValue, 2) == 0 && !DisplayText.StartsWith(zeroText))
                    {
                        text = zeroText + DisplayText;
                    }
                }
                else
                {
                    Int32 val;
                    if (Double.IsNaN(Ratio) || (Ratio == 0))
                    {
                        val = 0;
                    }
                    else
                    {
                        // The centred mode scales half the width. With Width 200 and a ratio of
                        // 0.5 the bar is 50 px wide and runs from x=100 for a positive value or
                        // from x=50 for any other value.
                        val = Math.Max(4, Math.Abs((Int32)(Width / 2 * Ratio)));
                    }
                    if (currentValue > 0)
                    {
                        barRect = new Rectangle(Width / 2, 0, val, Height);
                    }
                    else
                    {
                        barRect = new Rectangle(Width / 2 - val, 0, val, Height);
                    }
                }
                var textSize = e.Graphics.MeasureString(text, textFont);
                var captionSize = e.Graphics.MeasureString(caption, textFont);

                e.Graphics.FillRectangle(barBrush, barRect);
                e.Graphics.DrawRectangle(borderPen, 0, 0, Width - 1, Height - 1);
                // The value text is drawn right-aligned only if it fits beside the caption, while
                // the caption needs only to fit on its own, 5 px from the left.
                if (textSize.Width + captionSize.Width < Width)
                {
                    e.Graphics.DrawString(text, textFont, textBrush, new Rectangle(0, 0, Width - 5, Height), RenderResources.FarCenterFormat);
                }
                if (captionSize.Width < Width)
                {
                    e.Graphics.DrawString(caption, textFont, textBrush, new Rectangle(5, 0, Width - 5, Height), RenderResources.NearCenterFormat);
                }
            }
            catch
            {
            }
        }

        public void ThemeChanged()
        {
            // The old back brush, border pen and text brush are disposed before being replaced.
            // The bar brush is created once and keeps its colour across theme changes.
            backBrush?.Dispose();
            borderPen?.Dispose();
            textBrush?.Dispose();
            backBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.DiagramBackColor);
            borderPen = new Pen(Color.Black);

            if (barBrush == null)
            {
                barBrush = new SolidBrush(((Color)Color.FromArgb(119, 51, 192)));
            }
            textFont = AppContext2.Instance.GetFonts().GetDefaultFont();
            textBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.DiagramFontColor);
        }

        protected override void Dispose(bool disposing)
        {
            // The pen and all three brushes, including the bar brush, are released here; textFont
            // is not disposed.
            if (disposing)
            {
                backBrush?.Dispose();
                borderPen?.Dispose();
                textBrush?.Dispose();
                barBrush?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
