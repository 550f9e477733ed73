/*
 * Shows a small modal dialog that asks the user whether the one-time password should come by SMS
 * or by email. ShowOtpTypeSelector picks a UI-thread owner and, if the caller is on another
 * thread, runs ShowOnCurrentThread through Invoke so the dialog always opens on that owner's
 * thread. Each radio button carries its enum value in Tag, and a shared CheckedChanged handler
 * copies the checked value into SelectedOtpType. OK returns that value; any other dialog result
 * returns the value -1 cast to the enum.
 */
using System;
using System.Windows.Forms;
using Bindings2;
using Controls2;
using Resources;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using OtpSourceType = com.TalnoNor.Trading.util.VerificationMode;

namespace WebCaScreens
{
    /// <summary>
    /// Simple screen for choosing OTP source provider type. To be used in Web Commercial Accounts functionality
    /// </summary>
    [ScreenName("WebCaOtpTypeSelectorScreen")]
    internal class OtpTypeSelectorForm : AdvancedForm, ILocalizable
    {
        /// <summary>
        /// Starts as Sms to match the radio button that is checked by default.
        /// </summary>
        private OtpSourceType selectedOtpType;
        private System.ComponentModel.IContainer components = null;

        public OtpSourceType SelectedOtpType
        {
            get { return selectedOtpType; }
            private set { selectedOtpType = value; }
        }

        internal OtpTypeSelectorForm()
        {
            // Needed because InitializeComponent checks the SMS button before attaching
            // CheckedChanged, so the handler does not set this value on its own.
            SelectedOtpType = OtpSourceType.Sms;

            InitializeComponent();
            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// Prefers UiThreadControl and falls back to MainControl; Invoke blocks the calling thread
        /// until the dialog closes and returns the result boxed, which is why it is cast back.
        /// </summary>
        internal static OtpSourceType ShowOtpTypeSelector()
        {
            Control owner = ComboBoxHelper.UiThreadControl ?? ComboBoxHelper.MainControl;

            if (owner.InvokeRequired)
            {
                return (OtpSourceType)owner.Invoke(
                    new Func<OtpSourceType>(ShowOnCurrentThread));
            }

            return ShowOnCurrentThread();
        }

        internal static OtpSourceType ShowOnCurrentThread()
        {
            using (OtpTypeSelectorForm form = new OtpTypeSelectorForm())
            {
                form.TopMost = true;
                // Cancel yields (OtpSourceType)(-1), so callers must test for that value instead
                // of assuming Sms or Email.
                return form.ShowDialog() == DialogResult.OK ? form.SelectedOtpType : (OtpSourceType)(-1);
            }
        }

        /// <summary>
        /// Events from the button being unchecked are ignored, so only the newly checked button
        /// writes its Tag; a Tag that is not an OtpSourceType would make the cast throw.
        /// </summary>
        private void OnOtpTypeRadioButtonCheckedChanged(object sender, System.EventArgs e)
        {
            var radioButton = sender as AdvancedRadioButton;
            if (radioButton != null && radioButton.Checked)
            {
                SelectedOtpType = (OtpSourceType)radioButton.Tag;
            }
        }

        /// <summary>
        /// Replaces the designer's default texts, and runs after ThemeChanged in the constructor.
        /// </summary>
        public void Localize()
        {
            Text = Charting.Localization2.Translate("screen.WebCA.OtpTypeSelectorScreen.Text");
            otpTypeLabel.Text = Charting.Localization2.Translate("screen.WebCA.OtpTypeSelectorScreen.Source.Text");
            okButton.Text = Charting.Localization2.Translate("screen.WebCA.OkButton.Text");
            cancelButton.Text = Charting.Localization2.Translate("screen.WebCA.ExtendCaRequestScreen.CancelButton.Text");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The client area is 272x110, and the 55-pixel button strip is docked at the bottom; OK
        /// and Cancel close ShowDialog through their DialogResult values.
        /// </summary>
        private void InitializeComponent()
        {
            this.radioButtonsPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.buttonsPanel = new System.Windows.Forms.Panel();
            this.okButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.cancelButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.otpTypeLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.otpTypeSmsRadioButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedRadioButton();
            this.otpTypeEmailRadioButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedRadioButton();
            this.radioButtonsPanel.SuspendLayout();
            this.buttonsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // radioButtonsPanel
            // 
            this.radioButtonsPanel.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
            this.radioButtonsPanel.Controls.Add(this.otpTypeLabel);
            this.radioButtonsPanel.Controls.Add(this.otpTypeSmsRadioButton);
            this.radioButtonsPanel.Controls.Add(this.otpTypeEmailRadioButton);
            this.radioButtonsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radioButtonsPanel.Name = "radioButtonsPanel";
            this.radioButtonsPanel.TabIndex = 0;
            // 
            // buttonsPanel
            //
            this.buttonsPanel.Controls.Add(this.okButton);
            this.buttonsPanel.Controls.Add(this.cancelButton);
            this.buttonsPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonsPanel.Name = "buttonsPanel";
            this.buttonsPanel.Height = 55;
            this.buttonsPanel.TabIndex = 1;
            //
            // okButton
            //
            this.okButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(118, 25);
            this.okButton.Location = new System.Drawing.Point(14, 16);
            this.okButton.TabIndex = 2;
            this.okButton.TabStop = true;
            this.okButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Blue;
            this.okButton.Text = "OK";
            // 
            // cancelButton
            // 
            this.cancelButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(118, 25);
            this.cancelButton.Location = new System.Drawing.Point(136, 16);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.TabStop = true;
            this.cancelButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.CancelButton;
            this.cancelButton.Text = "Cancel";
            // 
            // otpTypeLabel
            // 
            this.otpTypeLabel.Name = "otpTypeLabel";
            this.otpTypeLabel.AutoSize = true;
            this.otpTypeLabel.Padding = new System.Windows.Forms.Padding(6, 0, 0, 0);
            this.otpTypeLabel.TabIndex = 4;
            this.otpTypeLabel.Text = "OTP by:";
            this.otpTypeLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.otpTypeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // otpTypeSmsRadioButton
            // 
            this.otpTypeSmsRadioButton.AutoSize = true;
            this.otpTypeSmsRadioButton.Dock = System.Windows.Forms.DockStyle.Left;
            this.otpTypeSmsRadioButton.Font = new System.Drawing.Font("Trebuchet MS", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.otpTypeSmsRadioButton.Name = "otpTypeSmsRadioButton";
            this.otpTypeSmsRadioButton.Checked = true;
            this.otpTypeSmsRadioButton.Size = new System.Drawing.Size(0, 25);
            this.otpTypeSmsRadioButton.TabIndex = 5;
            this.otpTypeSmsRadioButton.TabStop = true;
            this.otpTypeSmsRadioButton.Text = "Sms";
            this.otpTypeSmsRadioButton.UseVisualStyleBackColor = true;
            this.otpTypeSmsRadioButton.Tag = OtpSourceType.Sms;
            this.otpTypeSmsRadioButton.TooltipDirection = AdvancedControls.TooltipPlacement.Up;
            this.otpTypeSmsRadioButton.CheckedChanged += OnOtpTypeRadioButtonCheckedChanged;
            // 
            // otpTypeEmailRadioButton
            // 
            this.otpTypeEmailRadioButton.AutoSize = true;
            this.otpTypeEmailRadioButton.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.otpTypeEmailRadioButton.Dock = System.Windows.Forms.DockStyle.Left;
            this.otpTypeEmailRadioButton.Font = new System.Drawing.Font("Trebuchet MS", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.otpTypeEmailRadioButton.Name = "otpTypeEmailRadioButton";
            this.otpTypeEmailRadioButton.Size = new System.Drawing.Size(0, 25);
            this.otpTypeEmailRadioButton.TabIndex = 6;
            this.otpTypeEmailRadioButton.TabStop = true;
            this.otpTypeEmailRadioButton.Text = "Email";
            this.otpTypeEmailRadioButton.UseVisualStyleBackColor = true;
            this.otpTypeEmailRadioButton.Tag = OtpSourceType.Email;
            this.otpTypeEmailRadioButton.TooltipDirection = AdvancedControls.TooltipPlacement.Up;
            this.otpTypeEmailRadioButton.CheckedChanged += OnOtpTypeRadioButtonCheckedChanged;
            // 
            // OtpTypeSelectorForm
            // 
            this.ClientSize = new System.Drawing.Size(272, 110);
            this.Controls.Add(this.buttonsPanel);
            this.Controls.Add(this.radioButtonsPanel);
            this.MaximizeBox = false;
            this.Name = "WebCaOtpTypeSelectorScreen";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Text = "Select OTP source";
            this.radioButtonsPanel.ResumeLayout();
            this.buttonsPanel.ResumeLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.FlowLayoutPanel radioButtonsPanel;
        private System.Windows.Forms.Panel buttonsPanel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton okButton;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton cancelButton;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel otpTypeLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedRadioButton otpTypeSmsRadioButton;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedRadioButton otpTypeEmailRadioButton;
    }
}
