/*
 * Borderless window that shows a translated title, a caption and a themed progress bar while an
 * update runs. Create is the only way to build it, because the constructor is private, and it
 * opens centered on screen. Progress events go to OnProgressChanged, which moves the bar, and
 * ThemeChanged reapplies the colors, background brush and fonts.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Resources;
using Core2;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Controls2;

namespace Screens
{
    [ScreenNameAttribute("UpdaterScreenNew")]
    public partial class UpdaterForm : AdvancedForm, IUpdaterView
    {
        private UpdaterForm()
        {
            InitializeComponent();
            AllowCloseButton = false;
            this.FormBorderStyle = FormBorderStyle.None;
            AllowBorder = false;
            ForbidHeaderMenuDisplaying = true;
            // Runs after InitializeComponent because it sets fonts on the labels created there.
            ThemeChanged();
        }

        public void OnProgressChanged(object sender, RssManagement.ProgressEventArgs progress)
        {
            // The bar's Maximum is 100, so progress values are treated as percentages.
            progressBar.SetProgress(progress.Value);
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            backgroundBrush = AppContext2.Instance.ThemeColors.Brushes.WindowBackgroundBrush;

            progressTitleLabel.Font = AppContext2.Instance.GetFonts().GetRegularFont();
            titleLabel.Font = AppContext2.Instance.GetFonts().GetTitleFont();
        }

        internal static UpdaterForm Create()
        {
            return new UpdaterForm { StartPosition = FormStartPosition.CenterScreen };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.ClientSize = new Size(460, 172);
            titleLabel = new AdvancedLabel();
            progressTitleLabel = new AdvancedLabel();
            progressBar = new ThemedProgressBar();
            titleLabel.Location = new Point(16, 20); titleLabel.Size = new Size(161, 21); titleLabel.Text = Charting.Localization2.Translate("screen.UpdaterScreenNew.Title");
            progressTitleLabel.Location = new Point(16, 71); progressTitleLabel.Size = new Size(270, 18); progressTitleLabel.Text = Charting.Localization2.Translate("screen.UpdaterScreenNew.ProgressBarTitle");
            progressBar.Maximum = 100;
            base.Controls.Add(titleLabel); base.Controls.Add(progressTitleLabel); base.Controls.Add(progressBar);
        }
    }
}
