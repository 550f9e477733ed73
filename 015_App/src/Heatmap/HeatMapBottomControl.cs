/*
 * Shows a bottom-docked strip with a colour-gradation legend on the left and a right-aligned
 * "selected of total" count label. RefreshDisplay and every change to the count text or the
 * control's width re-run the layout: the label is measured, moved flush to the right edge, and
 * hidden if it would overlap the legend. Settings decide which parts are shown. Localize must run
 * before SetDisplayedCount, because that is the only place the count format string gets assigned.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using AppPaths;
using __n993ea30945ee1e3107714767;
using __nab77d8ebc33987a95c06b1b8;
using __ncf88a5bc985c1d716010ee63;

using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace HeatMap
{
    [global::Forms2.ControlAlias("HeatMapBottomControl")]
    internal class HeatMapBottomControl : Control, IAreaSelector, IAreaLayer, IComponentIdentity
    {
        private readonly string instanceGuid;
        private readonly HeatMapIntervalBar intervalBar;
        private readonly AdvancedLabel countLabel;
        private readonly HeatMapDisplaySettings settings;
        /// <summary>
        /// Stays null until Localize runs; a call to SetDisplayedCount before then makes
        /// String.Format throw ArgumentNullException.
        /// </summary>
        private string countFormat;
        private IContainer components;

        public string Guid => instanceGuid;

        public HeatMapBottomControl(ColorPalette partialIntervalManager, HeatMapDisplaySettings settings)
        {
            instanceGuid = IdFactory.NewId();
            Name = nameof(HeatMapBottomControl);

            this.settings = settings;

            InitializeComponent();

            Dock = DockStyle.Bottom;
            // Height 38 holds the interval bar placed at Y 14 with height 16, so the bar ends at
            // 30.
            Height = 38;

            intervalBar = new HeatMapIntervalBar(partialIntervalManager, settings);
            intervalBar.Location = new Point(8, 14);
            intervalBar.Size = new Size(328, 16);
            countLabel = new AdvancedLabel();
            countLabel.Name = "_lblDisplayedCount";
            Controls.Add(intervalBar);
            Controls.Add(countLabel);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Setting Dock and Height in the constructor already raises a resize before countLabel
            // exists, which is why correctRightStatPosition returns early on a null label.
            correctRightStatPosition();
        }

        public void ResetIntervals()
        {
            intervalBar.DrawDynamicElements();
        }

        public void ThemeChanged()
        {
            intervalBar.ThemeChanged();
        }

        public void RefreshDisplay()
        {
            intervalBar.RecalculateBuckets();
            checkVisibility();
            countLabel.CustomForeColor = settings.NumberOfDisplayedSymbolsColor;
        }

        private void checkVisibility()
        {
            var numberOfDisplayedSymbolsVisible = settings.NumberOfDisplayedSymbolsVisible;
            var colorGradationScaleVisible = settings.GradationScaleVisible;

            // The whole strip disappears only when both the count and the gradation scale are
            // switched off.
            Visible = numberOfDisplayedSymbolsVisible || colorGradationScaleVisible;
            intervalBar.Visible = colorGradationScaleVisible;

            if (numberOfDisplayedSymbolsVisible)
            {
                if (colorGradationScaleVisible)
                {
                    // The label is shown only if its left edge lies past the legend's right edge;
                    // for example, bar X 8 plus width 328 gives 336, so a label at X 300 stays
                    // hidden.
                    var legend_right = intervalBar.Location.X + intervalBar.Width;
                    countLabel.Visible = countLabel.Location.X > legend_right;
                }
                else
                {
                    // Without a legend, the label only has to start inside the control, so a
                    // control too narrow for the text hides it.
                    countLabel.Visible = countLabel.Location.X > 0;
                }
            }
            else
            {
                countLabel.Visible = false;
            }
        }

        public void SetDisplayedCount(int selected, int total)
        {
            var s =  String.Format(countFormat, selected, total);
            // Skips measuring and re-laying out when the formatted text is unchanged.
            if (s != countLabel.Text)
            {
                countLabel.Text = s;
                correctRightStatPosition();
            }
        }

        public void Localize()
        {
            intervalBar.Localize();
            countFormat = Localization.GetString("panel.Heatmap.BottomPanel.Text");
        }

        private void correctRightStatPosition()
        {
            if (countLabel == null)
                return;
            using (var graphics = CreateGraphics())
            {
                // Adds 4 px of slack to the measured width; a text of 60.7 px becomes 64, and in a
                // 400 px wide control the label lands at X 336.
                var width = (int)graphics.MeasureString(countLabel.Text, countLabel.Font).Width + 4;
                countLabel.Location = new Point(Width - width, 10);
                countLabel.Width = width;
            }
            // Visibility depends on the new X position, so it must be rechecked after every move.
            checkVisibility();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
