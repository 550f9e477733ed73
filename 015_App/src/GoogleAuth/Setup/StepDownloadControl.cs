/*
 * Shows a logo image above a localized instruction label; the label sits in a 50-pixel bottom
 * strip with side padding, and the centered logo fills the rest. The logo is loaded once in the
 * constructor at 45 by 50, and ThemeChanged does nothing, so theme switches leave it as loaded.
 */
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Bindings2;
using Controls2;
using Core2;
using Resources;
using System.ComponentModel;
using System.Windows.Forms;

namespace GoogleAuth.Setup
{
    public class StepDownloadControl : System.Windows.Forms.UserControl, IThemeable, ILocalizable
    {
        public StepDownloadControl()
        {
            InitializeComponent();
            logoPictureBox.Image = ComboBoxHelper.LoadSvgImage("google_auth.step_download_logo.svg", new System.Drawing.Size(45, 50), null);
            Localize();
            ThemeChanged();
        }

        public void Localize()
        {
            downloadInstructionLabel.Font = AppContext2.Instance.GetFonts().GetHeaderFont();
            // The label text comes only from this translation, since InitializeComponent sets
            // none.
            downloadInstructionLabel.Text = Charting.Localization2.Translate("GoogleAuth.ConfigureVerificationScreen.Step.Download.Text");
        }

        public void ThemeChanged()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Инициализирует компоненты элемента управления.
        /// </summary>
        private void InitializeComponent()
        {
            logoPictureBox = new AdvancedPictureBox();
            downloadInstructionLabel = new AdvancedLabel();
            labelContainer = new AdvancedPanel();
            // 
            // labelContainer
            // 
            labelContainer.Dock = DockStyle.Bottom;
            labelContainer.Name = "labelContainer";
            labelContainer.Height = 50;
            labelContainer.Padding = new Padding(14, 0, 14, 16);
            labelContainer.Controls.Add(downloadInstructionLabel);
            // 
            // pictureBox
            // 
            logoPictureBox.Dock = DockStyle.Fill;
            logoPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            logoPictureBox.Name = "pictureBox";
            // 
            // stepDownloadInstructionLabel
            //
            downloadInstructionLabel.Dock = DockStyle.Fill;
            downloadInstructionLabel.Name = "stepDownloadInstructionLabel";
            // 
            // StepDownloadControl
            // 
            this.components = new System.ComponentModel.Container();
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Name = "StepDownloadControl";
            this.Controls.Add(logoPictureBox);
            this.Controls.Add(labelContainer);
        }
        
        /// <summary>
        /// Контейнер для всех компонентов.
        /// </summary>
        private System.ComponentModel.Container components;

        private AdvancedPictureBox logoPictureBox;
        private AdvancedLabel downloadInstructionLabel;
        private AdvancedPanel labelContainer;
    }
}
