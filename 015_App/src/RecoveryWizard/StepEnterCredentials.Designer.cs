using System;
using System.ComponentModel;
using System.Windows.Forms;

using com.TalnoNor.Trading.controls.AdvancedStyle;
using Controls2;
using BufferedPanel = App.Trading.Ui.BufferedPanel;

namespace RecoveryWizard
{
    partial class StepEnterCredentials
    {
        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
			this.mainPanel = new BufferedPanel();
			this.emailTextBox = new AdvancedTextBox();
			this.emailLabel = new AdvancedLabel();
			this.loginTextBox = new AdvancedTextBox();
			this.loginLabel = new AdvancedLabel();
			this.mainPanel.SuspendLayout();
			this.SuspendLayout();

			this.mainPanel.Controls.Add(this.emailTextBox);
			this.mainPanel.Controls.Add(this.emailLabel);
			this.mainPanel.Controls.Add(this.loginTextBox);
			this.mainPanel.Controls.Add(this.loginLabel);
			this.mainPanel.Dock = DockStyle.Fill;
			this.mainPanel.Name = "mainPanel";
			//
			// loginLabel
			//
			this.loginLabel.Dock = DockStyle.Top;
			this.loginLabel.EnableMouseTransparency = false;
			this.loginLabel.Name = "loginLabel";
			this.loginLabel.ShowToolTip = false;
			this.loginLabel.Text = "Login";
			this.loginLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.loginLabel.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
			//
			// emailLabel
			//
			this.emailLabel.Dock = DockStyle.Top;
			this.emailLabel.EnableMouseTransparency = false;
			this.emailLabel.Name = "emailLabel";
			this.emailLabel.ShowToolTip = false;
			this.emailLabel.Text = "Email";
			this.emailLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.emailLabel.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;

			this.loginTextBox.AutoCompleteMode = AutoCompleteMode.None;
			this.loginTextBox.AutoCompleteSource = AutoCompleteSource.None;
			this.loginTextBox.BackColor = System.Drawing.Color.Transparent;
			this.loginTextBox.CharacterCasing = CharacterCasing.Normal;
			this.loginTextBox.Dock = DockStyle.Top;
			this.loginTextBox.Font = new System.Drawing.Font("Trebuchet MS", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
			this.loginTextBox.ForceHideScrollbar = false;
			this.loginTextBox.MaxLength = 32767;
			this.loginTextBox.Multiline = false;
			this.loginTextBox.Name = "loginTextBox";
			this.loginTextBox.PasswordChar = '\0';
			this.loginTextBox.ReadOnly = false;
			this.loginTextBox.RemoveSpacesWhenPasting = false;
			this.loginTextBox.ScrollBars = ScrollBars.Vertical;
			this.loginTextBox.SelectionLength = 0;
			this.loginTextBox.SelectionStart = 0;
			this.loginTextBox.TabIndex = 0;
			this.loginTextBox.TextChanged += new EventHandler(this.MainTextBox_TextChanged);
			this.loginTextBox.WatermarkText = "";
			this.loginTextBox.WordWrap = true;

			this.emailTextBox.AutoCompleteMode = AutoCompleteMode.None;
			this.emailTextBox.AutoCompleteSource = AutoCompleteSource.None;
			this.emailTextBox.BackColor = System.Drawing.Color.Transparent;
			this.emailTextBox.CharacterCasing = CharacterCasing.Normal;
			this.emailTextBox.Dock = DockStyle.Top;
			this.emailTextBox.Font = new System.Drawing.Font("Trebuchet MS", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
			this.emailTextBox.ForceHideScrollbar = false;
			this.emailTextBox.MaxLength = 32767;
			this.emailTextBox.Multiline = false;
			this.emailTextBox.Name = "emailTextBox";
			this.emailTextBox.PasswordChar = '\0';
			this.emailTextBox.ReadOnly = false;
			this.emailTextBox.RemoveSpacesWhenPasting = false;
			this.emailTextBox.ScrollBars = ScrollBars.Vertical;
			this.emailTextBox.SelectionLength = 0;
			this.emailTextBox.SelectionStart = 0;
			this.emailTextBox.TabIndex = 1;
			this.emailTextBox.TextChanged += new EventHandler(this.MainTextBox_TextChanged);
			this.emailTextBox.WatermarkText = "";
			this.emailTextBox.WordWrap = true;

			this.Controls.Add(this.mainPanel);
			this.Name = "StepEnterCredentials";
			this.mainPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

        private BufferedPanel mainPanel;

        private AdvancedTextBox loginTextBox;
        private AdvancedLabel loginLabel;

        private AdvancedLabel emailLabel;
        private AdvancedTextBox emailTextBox;
    }
}
