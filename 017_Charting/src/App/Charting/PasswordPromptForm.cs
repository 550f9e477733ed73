/*
 * Shows a small modal dialog that asks for an indicator's password, and decides whether a
 * protected indicator may be used. CheckPassword first checks the license. Only when the indicator
 * has a non-empty password and its status is NOT_PASSWORD does it show the dialog and compare the
 * typed text with the stored password. A counter of wrong entries, shared across the whole
 * process, stops further prompts once it reaches MaxPasswordAttempts.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using System;
using com.TalnoNor.Trading.util;
// The program's localizer (texts and icons by key).
using AppResources = Localization.Localizer;

namespace App.Charting
{
    public class PasswordPromptForm : AdvancedForm
    {
        private AdvancedLabel label1;
        private AdvancedTextBox textBox1;
        private AdvancedButton okButton;
        private AdvancedButton cancelButton;
        private GroupBox groupBox1;
        private System.ComponentModel.Container components = null;

        public const int MaxPasswordAttempts = 10;
        /// <summary>
        /// Shared by every form and every indicator. Each wrong entry adds one, and at 10
        /// CheckPassword refuses without showing the dialog. Nothing in this class sets it back.
        /// </summary>
        static int PasswordTryCount = 0;

        public PasswordPromptForm()
        {
            InitializeComponent();
            this.Icon = AppResources.GetIcon("resources.Panels.changePassword.ico");
            this.Text = AppResources.GetText("screen.scriptPassword.title");
            this.label1.Text = AppResources.GetText("screen.scriptPassword.password");
            this.okButton.Text = AppResources.GetText("screen.scriptPassword.ok");
            this.cancelButton.Text = AppResources.GetText("screen.scriptPassword.cancel");
        }

        protected override void Dispose(bool disposing)
        {
        if(disposing)
        {
          if (components != null)
          {
            components.Dispose();
          }
        }

            base.Dispose( disposing );
        }

        #region Generated netity

        #region Windows Form Designer generated code

        /// <summary>
        /// OK and Cancel carry DialogResult values, so clicking either one closes ShowDialog with
        /// that result, which CheckPassword reads. The placeholder texts set here are replaced with
        /// localized texts in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.textBox1 = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox();
            this.okButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.cancelButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(6, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(104, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "<password>";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(80, 12);
            this.textBox1.Name = "textBox1";
            this.textBox1.PasswordChar = '●';
            this.textBox1.Size = new System.Drawing.Size(129, 20);
            this.textBox1.TabIndex = 1;
            // 
            // okButton
            // 
            this.okButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(236)))), ((int)(((byte)(233)))), ((int)(((byte)(216)))));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(29, 62);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(98, 25);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "button1";
            // 
            // cancelButton
            // 
            this.cancelButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(236)))), ((int)(((byte)(233)))), ((int)(((byte)(216)))));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(131, 62);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(98, 25);
            this.cancelButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.White;
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "button2";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.textBox1);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(8, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(254, 45);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            // 
            // EnterPasswordScr
            // 
            this.ClientSize = new System.Drawing.Size(239, 119);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "EnterPasswordScr";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "EnterStrategyPassword";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        public string Password => this.textBox1.Text;

        #endregion

        public static bool CheckPassword(Indicator indicator)
        {
            return CheckPassword(indicator, true);
        }

        public static bool CheckPassword(Indicator indicator, bool showMessages)
        {
            if (indicator == null) return false;

            // The indicator must be a ProtectedIndicator, because these casts throw otherwise. An
            // unlicensed indicator is refused before any password check.
            if (!ProtectedIndicator.IsLicensed((ProtectedIndicator)indicator, Utils.GetLicenseContext()))
            {
                if (showMessages)
                {
                    AdvancedMessageBox.Show(AppResources.GetText("screen.scriptPassword.trialexp", new string[] { indicator.Name }, null), AppResources.GetText("screen.scriptPassword.cantprocess"));
                }
                return false;
            }

            // An empty stored password, or any status other than NOT_PASSWORD, skips the prompt
            // and falls through to true.
            if (((ProtectedIndicator)indicator).GetPassword() != "" && ((ProtectedIndicator)indicator).PasswordStatus == PaswordStatus.NOT_PASSWORD)
            {
                if (PasswordTryCount >= MaxPasswordAttempts)
                {
                    AdvancedMessageBox.Show(AppResources.GetText("screen.scriptPassword.passoverflow"), AppResources.GetText("screen.scriptPassword.cantprocess"));
                    return false;
                }

                using (var pwdForm = new PasswordPromptForm())
                {
                    // Cancelling or closing the dialog returns false and does not count as an
                    // attempt. A matching password leaves the using block and returns true, and
                    // PasswordStatus is not changed here.
                    if (pwdForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        if (pwdForm.Password != ((ProtectedIndicator)indicator).GetPassword())
                        {
                            if (showMessages)
                            {
                                AdvancedMessageBox.Show(String.Format(AppResources.GetText("screen.scriptPassword.invlpass"), indicator.Name), AppResources.GetText("screen.scriptPassword.cantprocess"));
                            }
                            PasswordTryCount++;
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
