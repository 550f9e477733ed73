/*
 * Shows a small fixed-size window with a warning icon and a localized "unexpected error" message.
 * Each ShowErrorForm call builds a new window and shows it without blocking. The constructor
 * registers a theme listener and applies the current theme once right away. OnClosed removes that
 * same listener through the stored delegate.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using AppSettings;
using Localization;

namespace NetTrader
{
    [ControlName("EmailScr")]
    public class ErrorForm : AdvancedForm, IScreen
    {
        AdvancedLabel exTextLabel;
        PictureBox exportCaptionImage;
        /// <summary>
        /// Holds the exact delegate passed to AddThemeChangedListener, so OnClosed can remove the
        /// same instance.
        /// </summary>
        ThemeChangedHandler ThemeChangedEvent;
        private System.ComponentModel.IContainer components = null;

        private ErrorForm()
        {
            InitializeComponent();
            this.exTextLabel.Text = Localizer.GetString("screen.error.unexpectedError");
            this.ResizeRedraw = true;
            this.Text = Localizer.GetString("screen.error.title");
            // No theme event fires at construction, so ThemeChanged is called directly once to
            // apply the current icon and background.
            ThemeManager.Current2().AddThemeChangedListener(ThemeChangedEvent = new ThemeChangedHandler(ThemeChanged));
            this.ThemeChanged();
        }

        public static void ShowErrorForm()
        {
            ErrorForm form = new ErrorForm();
            form.BringToFront();
            form.Show();
        }

        public void ThemeChanged()
        {
            // Reloads both the icon and the background from the active palette, so a theme switch
            // while the window is open updates them.
            exportCaptionImage.Image = (Image)ThemeManager.Current2().ThemePalette.GetBitmap("i_messagebox.32x32_icon_warning.png", false);
            this.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
        }

        protected override void OnClosed(EventArgs e)
        {
            ThemeManager.Current2().RemoveThemeChangedListener(ThemeChangedEvent);
            base.OnClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) { components.Dispose(); }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.exportCaptionImage = new PictureBox();
            this.exTextLabel = new AdvancedLabel();

            this.SuspendLayout();

            this.exportCaptionImage.Location = new System.Drawing.Point(20, 23);
            this.exportCaptionImage.Margin = new System.Windows.Forms.Padding(4);
            this.exportCaptionImage.Name = "exportCaptionImage";
            this.exportCaptionImage.Size = new System.Drawing.Size(32, 32);
            this.exportCaptionImage.SizeMode = PictureBoxSizeMode.StretchImage;
            this.exportCaptionImage.TabIndex = 15;
            this.exportCaptionImage.TabStop = false;

            // 
            // exTextLabel
            // 
            this.exTextLabel.AutoSize = true;
            this.exTextLabel.CustomBackColor = Color.Empty;
            this.exTextLabel.CustomForeColor = Color.Empty;
            this.exTextLabel.CustomShadowColor = Color.Empty;
            this.exTextLabel.Location = new System.Drawing.Point(70, 30);
            this.exTextLabel.MaximumSize = new System.Drawing.Size(330, 600);
            this.exTextLabel.Name = "exTextLabel";
            this.exTextLabel.Size = new System.Drawing.Size(330, 40);
            this.exTextLabel.TabIndex = 62;
            this.exTextLabel.Text = "labelX1";
            this.exTextLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.exTextLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.exTextLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;

            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(400, 130);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ErrorScreen";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Error";

            ((System.ComponentModel.ISupportInitialize)(this.exportCaptionImage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

            this.Controls.Add(exportCaptionImage);
            this.Controls.Add(exTextLabel);
        }
    }
}
