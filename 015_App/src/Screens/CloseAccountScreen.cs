/*
 * Shows the state of an account-closing request in a fixed-size WinForms dialog and lets the user
 * send or cancel that request. The constructor takes the request object from the data cache and
 * subscribes OnStatusChanged to its property changes. It then builds the controls in code and
 * loads the message texts and theme bitmaps before the first ChangeLayout, which reads them.
 * Button clicks only call the request object. The picture, message and visible action button
 * change when the request reports a property change, which OnStatusChanged routes to the UI
 * thread. The listener is removed when the form closes.
 */
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Controls2;
using Core2;
using Resources;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;

namespace Screens
{
    [ScreenName("CloseAccountScreen")]
    public class CloseAccountScreen : AdvancedForm, ILocalizable
    {
        //constructors
        public CloseAccountScreen(TradeHistory.DataCache2 dataCache)
        {
            this.viewModel = dataCache.GetCloseAccountRequest();
            this.viewModel.AddPropertyChangeListener(new Action(OnStatusChanged));

            isDrawCaptionSeparator = true;
            // ConstructLayout must run before Localize and ChangeLayout, which set texts and
            // images on the controls it creates.
            ConstructLayout();
            base.FormBorderStyle = FormBorderStyle.FixedSingle;

            Localize();
            // Localize and ThemeChanged fill the message and bitmap fields that ChangeLayout
            // copies into the controls, so both run before it.
            ThemeChanged();
            ChangeLayout();
        }

        /// <summary>
        /// Builds the cancel-request button's style from the standard style with its foreground
        /// replaced. The default and disabled states take the cancel-button colors, and hover and
        /// checked take the standard colors. The theme colors are read when ConstructLayout calls
        /// this.
        /// </summary>
        private AdvancedControls.ButtonStyleMap GetButtonStyleSet()
        {
            var themeColors = AppContext2.Instance.ThemeColors.Colors;
            var buttonStyleSet = AdvancedControls.ButtonStyleMap.CreateFromBase(AdvancedButtonStyle.Standard);
            buttonStyleSet.SetForeground(themeColors.Button_CancelButton_ForegroundDefaultColor, themeColors.Button_Standard_ForegroundHoverColor,
                themeColors.Button_Standard_ForegroundCheckedDefaultColor, themeColors.Button_CancelButton_ForegroundDisabledColor);

            return buttonStyleSet;
        }

        #region Methods
        private void OnStatusChanged()
        {
            // When the change is raised on another thread, Invoke runs ChangeLayout on the form's
            // thread and blocks the caller until it finishes.
            if (base.InvokeRequired)
            {
                base.Invoke(new Action(ChangeLayout));
                return;
            }
            ChangeLayout();
        }

        public void Localize()
        {
            this.Text = Charting.Localization2.Translate("screen.CloseAccount.caption");
            // These three messages are stored rather than shown, because ChangeLayout picks one of
            // them by status.
            this.requestMessage = Charting.Localization2.Translate("screen.CloseAccount.requestMessage");
            this.cancelRequestMessage = Charting.Localization2.Translate("screen.CloseAccount.cancelRequestMessage");
            this.approveMessage = Charting.Localization2.Translate("screen.CloseAccount.approveMessage");
            this.closeButton.Text = Charting.Localization2.Translate("screen.CloseAccount.closeButton");
            this.sendRequestButton.Text = Charting.Localization2.Translate("screen.CloseAccount.requestButton");
            this.cancelRequestButton.Text = Charting.Localization2.Translate("screen.CloseAccount.cancelRequestButton");
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // These bitmaps are only stored; the picture box shows a new one when ChangeLayout
            // next assigns it.
            this.infoImage = AppContext2.Instance.ThemeColors.GetBitmap("screens.close_account.info.png", false);
            this.approvedImage = AppContext2.Instance.ThemeColors.GetBitmap("screens.close_account.approved.png", false);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // The delegate passed here is a new instance, but delegate equality compares target
            // and method, so it equals the one added in the constructor.
            this.viewModel.RemovePropertyListener(new Action(OnStatusChanged));
        }

        private void ChangeLayout()
        {
            // Maps the status to the picture, the message and which action button is visible,
            // while the close button stays visible in every case. Status values not listed leave
            // the previous layout in place. Example: after a send, a change to STATUS_REQ_CREATED
            // hides the send button and shows the cancel button in the same spot with the cancel
            // message.
            switch (viewModel.STATUS)
            {
                case CloseAccountRequest.CloseAccountStatus.STATUS_NOT_STARTED:
                case CloseAccountRequest.CloseAccountStatus.STATUS_REQ_CANCELED:
                    this.informationPictureBox.Image = this.infoImage;
                    this.textLabel.Text = this.requestMessage;
                    this.sendRequestButton.Visible = true;
                    this.cancelRequestButton.Visible = false;
                    break;
                case CloseAccountRequest.CloseAccountStatus.STATUS_REQ_CREATED:
                    this.informationPictureBox.Image = this.infoImage;
                    this.textLabel.Text = this.cancelRequestMessage;
                    this.sendRequestButton.Visible = false;
                    this.cancelRequestButton.Visible = true;
                    break;
                case CloseAccountRequest.CloseAccountStatus.STATUS_CONFIRMED:
                    this.informationPictureBox.Image = this.approvedImage;
                    this.textLabel.Text = this.approveMessage;
                    this.sendRequestButton.Visible = false;
                    this.cancelRequestButton.Visible = false;
                    break;
                default:
                    break;
            }
        }

        private void OnSendReqButtonClick(object sender, EventArgs e)
        {
            // The layout is not changed here; it follows when the request object reports the new
            // status.
            viewModel.SendCloseAccountRequest();
        }
        private void OnCancelReqButtonClick(object sender, EventArgs e)
        {
            viewModel.SendCancelCloseAccountRequest();
        }

        private void OnCloseButtonClick(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Prop Declarations
        private IContainer components = null;
        private Panel containerPanel;
        private Panel informationPanel;
        private Panel informationPictureBoxPanel;
        private Panel informationLabelPanel;
        private AdvancedPictureBox informationPictureBox;
        private AdvancedLabel textLabel;
        private Panel bottomPanel;
        private AdvancedButton sendRequestButton;
        private AdvancedButton closeButton;
        private AdvancedButton cancelRequestButton;

        private CloseAccountRequest viewModel;
        private Bitmap infoImage;
        private Bitmap approvedImage;
        private string requestMessage;
        private string cancelRequestMessage;
        private string approveMessage;
        #endregion

        #region UI Designer
        private void ConstructLayout()
        {
            this.containerPanel = new System.Windows.Forms.Panel();
            this.informationPanel = new System.Windows.Forms.Panel();
            this.informationPictureBoxPanel = new System.Windows.Forms.Panel();
            this.informationLabelPanel = new System.Windows.Forms.Panel();
            this.informationPictureBox = new AdvancedPictureBox();
            this.textLabel = new AdvancedLabel();
            this.bottomPanel = new System.Windows.Forms.Panel();
            this.sendRequestButton = new AdvancedButton();
            this.closeButton = new AdvancedButton();
            this.cancelRequestButton = new AdvancedButton();
            // Layout is suspended on every container while children and dock styles are set, and
            // the ResumeLayout(true) calls at the end run the deferred layout.
            this.bottomPanel.SuspendLayout();
            this.informationPictureBoxPanel.SuspendLayout();
            this.informationLabelPanel.SuspendLayout();
            this.informationPanel.SuspendLayout();
            this.containerPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // containerPanel
            // 
            this.containerPanel.Controls.Add(this.informationPanel);
            // Controls added later sit further back in z-order and WinForms docks back controls
            // first, so bottomPanel takes its 57-pixel strip before informationPanel fills the
            // rest.
            this.containerPanel.Controls.Add(this.bottomPanel);
            this.containerPanel.Name = "containerPanel";
            this.containerPanel.Dock = DockStyle.Fill;
            // 
            // informationPanel
            // 
            this.informationPanel.Controls.Add(this.informationLabelPanel);
            // The same rule lets the Left-docked picture panel take 62 pixels first, so the label
            // gets the remaining 400 − 62 = 338 pixels of width.
            this.informationPanel.Controls.Add(this.informationPictureBoxPanel);
            this.informationPanel.Name = "informationPanel";
            this.informationPanel.Dock = DockStyle.Fill;
            // 
            // informationLabelPanel
            // 
            this.informationLabelPanel.Controls.Add(this.textLabel);
            this.informationLabelPanel.Name = "informationLabelPanel";
            this.informationLabelPanel.Dock = DockStyle.Fill;            
            // 
            // informationPictureBoxPanel
            // 
            this.informationPictureBoxPanel.Controls.Add(this.informationPictureBox);
            this.informationPictureBoxPanel.Dock = DockStyle.Left;
            this.informationPictureBoxPanel.Name = "informationPictureBoxPanel";
            this.informationPictureBoxPanel.Width = 62;
            // 
            // informationPictureBox
            // 
            this.informationPictureBox.Name = "informationPictureBox";
            this.informationPictureBox.Dock = DockStyle.Fill;
            // CenterImage draws the bitmap at its own size in the middle of the picture area,
            // without scaling.
            this.informationPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.informationPictureBox.TabStop = false;
            // 
            // textLabel
            // 
            this.textLabel.Name = "textLabel";
            this.textLabel.Dock = DockStyle.Fill;
            this.textLabel.ShowToolTip = false;
            this.textLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.textLabel.TextAlignment = StringAlignment.Near;
            this.textLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // bottomPanel
            // 
            this.bottomPanel.Controls.Add(this.cancelRequestButton);
            this.bottomPanel.Controls.Add(this.closeButton);
            this.bottomPanel.Controls.Add(this.sendRequestButton);
            this.bottomPanel.Name = "bottomPanel";
            this.bottomPanel.Dock = DockStyle.Bottom;
            this.bottomPanel.Height = 57;
            // 
            // sendRequestButton
            // 
            this.sendRequestButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            // The send and cancel buttons share the point (180, 16), and ChangeLayout shows at
            // most one of them. The close button's right edge is at 284 + 98 = 382, leaving 18
            // pixels to the 400-pixel client width. The 25-pixel height at y 16 leaves 16 pixels
            // below it in the 57-pixel panel.
            this.sendRequestButton.Location = new System.Drawing.Point(180, 16);
            this.sendRequestButton.Name = "sendReqButton";
            this.sendRequestButton.Size = new System.Drawing.Size(98, 25);
            this.sendRequestButton.TabIndex = 0;
            this.sendRequestButton.Style = AdvancedButtonStyle.Blue;
            this.sendRequestButton.Click += new System.EventHandler(this.OnSendReqButtonClick);
            // 
            // closeButton
            // 
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Location = new System.Drawing.Point(284, 16);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(98, 25);
            this.closeButton.TabIndex = 1;
            this.closeButton.Style = AdvancedButtonStyle.CancelButton;
            this.closeButton.Click += new System.EventHandler(this.OnCloseButtonClick);
            // 
            // cancelRequestButton
            // 
            this.cancelRequestButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cancelRequestButton.Location = new System.Drawing.Point(180, 16);
            this.cancelRequestButton.Name = "cancelReqButton";
            this.cancelRequestButton.Size = new System.Drawing.Size(98, 25);
            this.cancelRequestButton.TabIndex = 30;
            // Unlike the other two buttons, this one gets a composed style map instead of a named
            // style.
            this.cancelRequestButton.ApplyStyles(this.GetButtonStyleSet());
            // Starts hidden; ChangeLayout shows it only for STATUS_REQ_CREATED.
            this.cancelRequestButton.Visible = false;
            this.cancelRequestButton.Click += new System.EventHandler(this.OnCancelReqButtonClick);
            // 
            // CloseAccountScreen
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.containerPanel);
            this.DoubleBuffered = true;
            // KeyPreview lets the form receive key events before the focused control does.
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ClientSize = new System.Drawing.Size(400, 210);
            this.Text = "CloseAccountScreen";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.informationPictureBoxPanel.ResumeLayout(true);
            this.informationLabelPanel.ResumeLayout(true);
            this.informationPanel.ResumeLayout(true);
            this.containerPanel.ResumeLayout(true);
            this.bottomPanel.ResumeLayout(true);
            this.ResumeLayout(true);
        }
        #endregion
    }
}
