using System.ComponentModel;
using System.Windows.Forms;

using com.TalnoNor.Trading.controls.AdvancedStyle;
using Controls2;
using BufferedPanel = App.Trading.Ui.BufferedPanel;

namespace RecoveryWizard
{
    partial class StepEnterVerificationCode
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
			this.components = new Container();
			this.verificationCodeLabel = new AdvancedLabel();
			this.hintLabel = new AdvancedLabel();
			this.verificationCodeTextBox = new AdvancedTextBox();
			this.mainPanel = new BufferedPanel();
			//
			// verificationCodeLabel
			//
			this.verificationCodeLabel.Dock = DockStyle.Top;
			this.verificationCodeLabel.Name = "verificationCodeLabel";
			this.verificationCodeLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.verificationCodeLabel.Text = "Verification code";
			//
			// hintLabel
			//
			this.hintLabel.Dock = DockStyle.Fill;
			this.hintLabel.Name = "hintLabel";
			this.hintLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.hintLabel.Visible = false;
			//
			// verificationCodeTextBox
			//
			this.verificationCodeTextBox.Dock = DockStyle.Top;
			this.verificationCodeTextBox.Name = "verificationCodeTextBox";
			this.verificationCodeTextBox.TabIndex = 1;
			//
			// mainPanel
			//
			this.mainPanel.Dock = DockStyle.Fill;
			this.mainPanel.Name = "mainPanel";

			this.mainPanel.Controls.Add(this.verificationCodeTextBox);
			this.mainPanel.Controls.Add(this.verificationCodeLabel);
			this.mainPanel.Controls.Add(this.hintLabel);
			//
			// This
			//
			this.Dock = DockStyle.Fill;
			this.Name = "StepEnterVerificationCode";

			this.Controls.Add(this.mainPanel);
		}

		private AdvancedLabel verificationCodeLabel;
		private AdvancedLabel hintLabel;
		private AdvancedTextBox verificationCodeTextBox;
		private BufferedPanel mainPanel;
	}
}
