using System;
using System.ComponentModel;
using System.Windows.Forms;

using com.TalnoNor.Trading.controls.AdvancedStyle;
using Controls2;
using BufferedPanel = App.Trading.Ui.BufferedPanel;
using Core2;
using ClientSettings = TradeHistory.ClientSettings;

namespace RecoveryWizard
{
    partial class StepEnterNewPassword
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
			this.newPasswordLabel = new AdvancedLabel();
			this.confirmNewPasswordLabel = new AdvancedLabel();
			this.newPasswordPasswordBox = new AdvancedPasswordBox();
			this.confirmNewPasswordPasswordBox = new AdvancedPasswordBox();
			this.mainPanel = new BufferedPanel();
			//
			// newPasswordLabel
			//
			this.newPasswordLabel.Dock = DockStyle.Top;
			this.newPasswordLabel.Name = "newPasswordLabel";
			this.newPasswordLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.newPasswordLabel.Text = "New password";
			//
			// confirmNewPasswordLabel
			//
			this.confirmNewPasswordLabel.Dock = DockStyle.Top;
			this.confirmNewPasswordLabel.Name = "confirmNewPasswordLabel";
			this.confirmNewPasswordLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.confirmNewPasswordLabel.Text = "Confirm new password";
			//
			// newPasswordPasswordBox
			//
			this.newPasswordPasswordBox.Dock = DockStyle.Top;
			this.newPasswordPasswordBox.Name = "newPasswordPasswordBox";
			this.newPasswordPasswordBox.TabIndex = 1;
			this.newPasswordPasswordBox.PasswordChanged += new EventHandler(this.AnyPasswordBox_PasswordChanged);
			this.newPasswordPasswordBox.ShowPasswordAllowed = Screens.PasswordSettings.IsShowPasswordEnabled();
			//
			// confirmNewPasswordPasswordBox
			//
			this.confirmNewPasswordPasswordBox.Dock = DockStyle.Top;
			this.confirmNewPasswordPasswordBox.Name = "confirmNewPasswordPasswordBox";
			this.confirmNewPasswordPasswordBox.TabIndex = 2;
			this.confirmNewPasswordPasswordBox.PasswordChanged += new EventHandler(this.AnyPasswordBox_PasswordChanged);
			this.confirmNewPasswordPasswordBox.ShowPasswordAllowed = Screens.PasswordSettings.IsShowPasswordEnabled();
			//
			// mainPanel
			//
			this.mainPanel.Dock = DockStyle.Fill;
			this.mainPanel.Name = "mainPanel";

			this.mainPanel.Controls.Add(this.confirmNewPasswordPasswordBox);
			this.mainPanel.Controls.Add(this.confirmNewPasswordLabel);
			this.mainPanel.Controls.Add(this.newPasswordPasswordBox);
			this.mainPanel.Controls.Add(this.newPasswordLabel);
			//
			// This
			//
			this.Dock = DockStyle.Fill;
			this.Name = "StepEnterNewPassword";

			this.Controls.Add(this.mainPanel);
		}

		private AdvancedLabel newPasswordLabel;
		private AdvancedLabel confirmNewPasswordLabel;
		private AdvancedPasswordBox newPasswordPasswordBox;
		private AdvancedPasswordBox confirmNewPasswordPasswordBox;

		private BufferedPanel mainPanel;
	}
}
