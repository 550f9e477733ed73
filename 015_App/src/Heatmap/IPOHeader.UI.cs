/*
 * Shows a strip for one heatmap: a logo, the display name above a one-line description that
 * scrolls sideways when too long, and caption/value pairs for last value, change, change percent
 * and market cap. The constructor builds the controls, applies colours and fonts, lays them out
 * and subscribes to the main form's GUI tick, which drives the scrolling until Dispose
 * unsubscribes. ShowHeatmapData refreshes the values on every call. It reloads the logo, name and
 * description only when the display name changes, then measures the description and re-runs
 * UpdateLayout, which also restarts the scroll.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Charts;
using Controls2;
using Core2;
using MarketData;
using Resources;
using Screens;
using Ui;

namespace Heatmap
{
    // The view settings (the heatmap's colours, fonts and labels): the heatmap's own settings, as its settings holder hands them out.
    using ChartSettings = Heatmap2.HeatmapSettings;
    class HeatmapInfoPanel : UserControl, IThemeable, ILocalizable
    {
        private readonly ChartSettings viewSettings;
        private IContainer components;
        private AdvancedPanel labelsContainerPanel;
        private AdvancedPanel mainContainerPanel;
        /// <summary>
        /// Fixed-size viewport for the description; its child label is clipped to these bounds, so
        /// moving the label left scrolls the text through it.
        /// </summary>
        private AdvancedPanel descriptionRunningLineContainer;
        private AdvancedLabel lastLabel;
        private AdvancedLabel lastValueLabel;
        private AdvancedLabel changeLabel;
        private AdvancedLabel changeValueLabel;
        private AdvancedLabel changePercentLabel;
        private AdvancedLabel changePercentValueLabel;
        private AdvancedLabel marketCapLabel;
        private AdvancedLabel marketCapValueLabel;
        private AdvancedPictureBox logoPictureBox;
        private AdvancedLabel symbolLabel;
        private AdvancedLabel descriptionRunningLabel;

        public HeatmapInfoPanel(ChartSettings settings)
        {
            viewSettings = settings;

            InitializeComponent();

            ThemeChanged();
            Localize();

            UpdateLayout();
            
            // The handler runs on every tick of the main form; Dispose removes it, otherwise the
            // form's event would keep this panel alive and its label moving.
            MainForm.Instance.GuiTick1 += MainForm_GuiTick;
        }

        void MainForm_GuiTick()
        {
            Control control = descriptionRunningLabel;
            // Scroll only when the label is wider than the viewport plus 7 px (the 2 px start
            // offset plus the 5 px added after measuring); with a 70 px viewport, a 120 px label
            // scrolls and a 76 px one stays still.
            if (control.Width > (descriptionRunningLineContainer.Width + 2 + 5))
            {
                // Once the right edge comes within the viewport width plus 2, jump back to the
                // start; with viewport 70 and label 120, Left steps -2, -3, … down to -48 (right
                // edge 72), then resets.
                if (control.Right <= (descriptionRunningLineContainer.Width + 2))
                {
                    control.Left = -2;
                }
                else
                {
                    // One pixel per tick, so the scroll speed follows the tick rate.
                    control.Left--;
                }
            }
        }

        public void ThemeChanged()
        {
            AdvancedLabel control = lastLabel;
            AdvancedLabel control2 = changeLabel;
            Color foreColor = changePercentLabel.CustomForeColor = marketCapLabel.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.HeatmapInfoWindowLabelForeColor;
            control2.CustomForeColor = foreColor;
            control.CustomForeColor = foreColor;
        }

        public void Localize()
        {
            AdvancedLabel control = lastValueLabel;
            AdvancedLabel control2 = changeValueLabel;
            System.Drawing.Font valueFont = changePercentValueLabel.Font = marketCapValueLabel.Font = AppContext2.Instance.GetFonts().GetRegularFont();
            control2.Font = valueFont;
            control.Font = valueFont;
            AdvancedLabel control3 = lastLabel;
            AdvancedLabel control4 = changeLabel;
            valueFont = (changePercentLabel.Font = (marketCapLabel.Font = AppContext2.Instance.GetFonts().GetSmallFont()));
            control4.Font = valueFont;
            control3.Font = valueFont;
            symbolLabel.Font = AppContext2.Instance.GetFonts().GetRegularFont();
            descriptionRunningLabel.Font = AppContext2.Instance.GetFonts().GetSmallFont();
            lastLabel.Text = Charting.Localization2.Translate("panel.detail.last");
            changeLabel.Text = Charting.Localization2.Translate("panel.detail.change");
            changePercentLabel.Text = Charting.Localization2.Translate("panel.detail.changePr");
            marketCapLabel.Text = Charting.Localization2.Translate("panel.Heatmap.Settings.View.MarketCap");
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateLayout();
        }

        public void RefreshLayout()
        {
            UpdateLayout();
        }

        public void ShowHeatmapData(HeatmapData heatmapData)
        {
            if (heatmapData == null)
            {
                return;
            }

            // Compared before symbolLabel is updated below; an unchanged name means only the
            // numbers are refreshed.
            bool heatmapChanged = heatmapData.getType().DisplayName != symbolLabel.Text;
            
            lastValueLabel.Text = heatmapData.getLastIndexValueFormated();
            changeValueLabel.Text = heatmapData.getChangeValueFormated();
            changePercentValueLabel.Text = heatmapData.getChangePercentFormated();
            marketCapValueLabel.Text = Utils.AbbreviateVolume((double)heatmapData.getMarketCap(), 2).Item2;

            // Same display name: logo, name and description stay, so the description keeps
            // scrolling from where it is.
            if (!heatmapChanged)
            {
                return;
            }

            UpdateLogo(heatmapData);
            symbolLabel.Text = heatmapData.getType().DisplayName;
            descriptionRunningLabel.Text = heatmapData.getDescription();
            
            // The label is sized to its text so the tick handler can compare it with the viewport;
            // the extra 5 px is the same 5 that the handler adds to its threshold.
            using (var graphics = descriptionRunningLabel.CreateGraphics())
            {
                descriptionRunningLabel.Size = graphics.MeasureString(descriptionRunningLabel.Text, descriptionRunningLabel.Font).ToSize();
                descriptionRunningLabel.Width += 5;

                // UpdateLayout also puts the label back at Left -2, so a new description starts
                // scrolling from its beginning.
                UpdateLayout();
                Refresh();
            }

        }

        public void UpdateLogo(HeatmapData heatmapData)
        {
            if (heatmapData == null)
                return;

            // A null logo keeps the previous image and shadows in place.
            var image = UiDispatcher.GetIndexLogo(heatmapData.getType(), 32);
            if (image != null)
            {
                logoPictureBox.Image = image;
                
                if (logoPictureBox.Image is Bitmap logoBitmap)
                {
                    logoPictureBox.ShadowImages = [
                        GraphicsUtils.CreateColorMatrixImage(logoBitmap, 0, 0.02f, 0, 1),
                        GraphicsUtils.CreateColorMatrixImage(logoBitmap, 1, 0.1f, 0, 2)
                    ];
                }
            }

            UpdateLayout();
            Refresh();
        }

        void UpdateLayout()
        {
            // Lays out left to right from x = 10 with 16 px (7 + 9) gaps; with the 34 px logo:
            // logo at 10, viewport at 62, name at 59 just above it, labels panel at 60 + 70 + 16 =
            // 146.
            var x = 10;
            // Without an image the logo is hidden but its width is still reserved, so the text
            // does not shift left.
            var logoPictureBoxVisible = logoPictureBox.Image != null;
            
            logoPictureBox.Location = new Point(x, (Height - logoPictureBox.Height) / 2);
            logoPictureBox.Visible = logoPictureBoxVisible;
            
            x += logoPictureBox.Width + 7 + 9;
            descriptionRunningLineContainer.Left = x + 2;
            descriptionRunningLabel.Left = -2;
            symbolLabel.Location = new Point(x - 1 , descriptionRunningLineContainer.Top - symbolLabel.Height);
            
            x += descriptionRunningLineContainer.Width + 7 + 9;
            
            labelsContainerPanel.Height = Height;
            labelsContainerPanel.Left = x ;
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribes whether or not disposing is true, so the tick stops calling into this
            // panel.
            MainForm.Instance.GuiTick1 -= MainForm_GuiTick;
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            labelsContainerPanel = new AdvancedPanel();
            mainContainerPanel = new AdvancedPanel();
            descriptionRunningLineContainer = new AdvancedPanel();
            lastLabel = new AdvancedLabel();
            lastValueLabel = new AdvancedLabel();
            changeLabel = new AdvancedLabel();
            changeValueLabel = new AdvancedLabel();
            changePercentLabel = new AdvancedLabel();
            changePercentValueLabel = new AdvancedLabel();
            marketCapLabel = new AdvancedLabel();
            marketCapValueLabel = new AdvancedLabel();
            symbolLabel = new AdvancedLabel();
            descriptionRunningLabel = new AdvancedLabel();
            logoPictureBox = new AdvancedPictureBox();
            // 
            // lastLabel
            // 
            lastLabel.Name = "lastLabel";
            lastLabel.Size = new Size(75, 20);
            lastLabel.Location = new Point(0, 23);
            // 
            // changeLabel
            // 
            changeLabel.Name = "changeLabel";
            changeLabel.Size = new Size(75, 20);
            changeLabel.Location = new Point(76, 23);
            // 
            // changePercentLabel
            // 
            changePercentLabel.Name = "changePercentLabel";
            changePercentLabel.Size = new Size(75, 20);
            changePercentLabel.Location = new Point(152, 23);
            // 
            // marketCapLabel
            // 
            marketCapLabel.Name = "marketCapLabel";
            marketCapLabel.Size = new Size(75, 20);
            marketCapLabel.Location = new Point(228, 23);
            // 
            // lastValueLabel
            // 
            lastValueLabel.Name = "lastValueLabel";
            lastValueLabel.Size = new Size(75, 16);
            lastValueLabel.Location = new Point(0, 6);
            // 
            // changeValueLabel
            // 
            changeValueLabel.Name = "changeValueLabel";
            changeValueLabel.Size = new Size(75, 16);
            changeValueLabel.Location = new Point(76, 6);
            // 
            // changePercentValueLabel
            // 
            changePercentValueLabel.Name = "changePercentValueLabel";
            changePercentValueLabel.Size = new Size(75, 16);
            changePercentValueLabel.Location = new Point(152, 6);
            // 
            // marketCapValueLabel
            // 
            marketCapValueLabel.Name = "marketCapValueLabel";
            marketCapValueLabel.Size = new Size(75, 16);
            marketCapValueLabel.Location = new Point(228, 6);
            // 
            // labelsContainerPanel
            // 
            labelsContainerPanel.Name = "labelsContainerPanel";
            labelsContainerPanel.Width = 300;
            labelsContainerPanel.Controls.Add(lastLabel);
            labelsContainerPanel.Controls.Add(lastValueLabel);
            labelsContainerPanel.Controls.Add(changeLabel);
            labelsContainerPanel.Controls.Add(changeValueLabel);
            labelsContainerPanel.Controls.Add(changePercentLabel);
            labelsContainerPanel.Controls.Add(changePercentValueLabel);
            labelsContainerPanel.Controls.Add(marketCapLabel);
            labelsContainerPanel.Controls.Add(marketCapValueLabel);
            // 
            // symbolLabel
            // 
            symbolLabel.Name = "symbolLabel";
            symbolLabel.Size = new Size(70, 20);
            symbolLabel.Location = new Point(55, 11);
            symbolLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // descriptionRunningLabel
            // 
            descriptionRunningLabel.Name = "descriptionRunningLabel";
            descriptionRunningLabel.Location = new Point(-2, 0);
            // 
            // descriptionRunningLineContainer
            // 
            descriptionRunningLineContainer.Name = "descriptionRunningLineContainer";
            descriptionRunningLineContainer.Size = new Size(70, 16);
            descriptionRunningLineContainer.Location = new Point(55, 24);
            descriptionRunningLineContainer.Controls.Add(descriptionRunningLabel);
            // 
            // logoPictureBox
            // 
            logoPictureBox.Name = "logoPictureBox";
            logoPictureBox.Size = new Size(34, 38);
            logoPictureBox.Location = new Point(16, 18);
            logoPictureBox.Padding = new Padding(1, 3, 1, 3);
            logoPictureBox.InterpolationMode = InterpolationMode.NearestNeighbor;
            logoPictureBox.SmoothingMode = SmoothingMode.Default;
            // 
            // mainContainerPanel
            // 
            mainContainerPanel.Name = "mainContainerPanel";
            mainContainerPanel.Dock = DockStyle.Fill;
            mainContainerPanel.Controls.Add(labelsContainerPanel);
            mainContainerPanel.Controls.Add(logoPictureBox);
            mainContainerPanel.Controls.Add(symbolLabel);
            mainContainerPanel.Controls.Add(descriptionRunningLineContainer);
            // 
            // HeatmapInfoPanel
            // 
            MinimumSize = new System.Drawing.Size(316, 44);
            Controls.Add(mainContainerPanel);
        }

        #endregion
    }
}
