/*
 * Shows a fixed-size warning window with a localized message and title. Each theme change applies
 * the theme's warning icon and window background color.
 */
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Screens
{
    [Controls2.ScreenNameAttribute("EmailScr")]
    public partial class UnexpectedErrorScreen : AdvancedForm, Resources.IThemeable
    {
        private UnexpectedErrorScreen()
        {
            InitializeComponent();
            messageLabel.Text = Charting.Localization2.Translate("screen.error.unexpectedError");
            ResizeRedraw = true;
            Text = Charting.Localization2.Translate("screen.error.title");
            ThemeChanged();
        }

        public static void ShowScreen()
        {
            // Each call builds a new window that is kept in no field, so repeated errors open
            // separate windows.
            UnexpectedErrorScreen screen = new UnexpectedErrorScreen();
            screen.BringToFront();
            screen.Show();
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // The icon and background are reloaded from the current theme each time the theme
            // changes.
            captionPictureBox.Image = AppContext2.Instance.ThemeColors.GetBitmap("i_messagebox.32x32_icon_warning.png", false);
            BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }


            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.captionPictureBox = new AdvancedPictureBox();
            this.messageLabel = new AdvancedLabel();
            this.SuspendLayout();
            // 
            // captionPictureBox
            // 
            this.captionPictureBox.Location = new System.Drawing.Point(20, 23);
            this.captionPictureBox.Margin = new System.Windows.Forms.Padding(4);
            this.captionPictureBox.Name = "exportCaptionImage";
            this.captionPictureBox.Size = new System.Drawing.Size(32, 32);
            this.captionPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.captionPictureBox.TabIndex = 15;
            this.captionPictureBox.TabStop = false;
            // 
            // messageLabel
            // 
            this.messageLabel.AutoSize = true;
            this.messageLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.messageLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.messageLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.messageLabel.Location = new System.Drawing.Point(70, 30);
            this.messageLabel.MaximumSize = new System.Drawing.Size(330, 600);
            this.messageLabel.Name = "exTextLabel";
            this.messageLabel.Size = new System.Drawing.Size(330, 40);
            this.messageLabel.TabIndex = 62;
            this.messageLabel.Text = "labelX1";
            this.messageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.messageLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.messageLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // ErrorScreen
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(400, 130);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ErrorScreen";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Error";
            ((System.ComponentModel.ISupportInitialize)(this.captionPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
            this.Controls.Add(this.captionPictureBox);
            this.Controls.Add(this.messageLabel);
        }
        #endregion
    }
}
