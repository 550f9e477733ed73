/*
 * Lays out the heatmap's bottom strip: a fixed-width info panel on the left and a gradation scale
 * on the right in one 48-pixel row. When their minimum widths no longer fit, it switches to a
 * 96-pixel stack with the scale above the panel. ArrangeLayout runs on every resize and whenever
 * the scale reports a new minimum size, and it uses the direction of the last resize to decide
 * which child is sized first. Data may arrive from any thread and is marshalled to the UI thread
 * before the info panel sees it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Charting;
using Common;
using Controls2;
using Heatmap;
using HeatmapModel;
using Resources;
using Scaling;
// The containers of the bottom strip: plain panels (only their name, docking, size and children are used).
using ContainerPanel = System.Windows.Forms.Panel;

namespace GradationScale
{
    // The view settings (the heatmap's colours, fonts and labels): the heatmap's own settings, as its settings holder hands them out.
    using ChartSettings = Heatmap2.HeatmapSettings;

    [ScreenName("HeatMapBottomControl")]
    internal class HeatmapBottomControl : Control, IThemeable, ILocalizable, CellBase
    {
        private readonly string guid;

        /// <summary>
        /// Kept so RefreshScale can read GradationScaleVisible; the same object is also handed to
        /// both child controls.
        /// </summary>
        private readonly ChartSettings settings;

        private readonly GradationScaleControl gradationScale;

        private readonly HeatmapInfoPanel infoPanel;

        private readonly ContainerPanel mainContainer;

        private readonly ContainerPanel infoWindowContainer;

        private readonly ContainerPanel gradationScaleContainer;

        /// <summary>
        /// Width at the previous resize, compared with the new width to set isGrowing.
        /// </summary>
        private int lastWidth;

        /// <summary>
        /// True when the last resize made the control wider; ArrangeLayout uses it to choose which
        /// child takes space first.
        /// </summary>
        private bool isGrowing;

        private IContainer components;

        public string Guid => this.guid;

        public HeatmapBottomControl(ColorScale partialIntervalManager, ChartSettings settings)
        {
            this.guid = GuidFactory.NewGuid();
            this.Name = "HeatMapBottomControl";
            this.settings = settings;
            this.InitializeComponent();
            // Setting the height here already raises OnResize, before infoPanel and gradationScale
            // exist, which is why ArrangeLayout returns early when they are null.
            this.Height = 48;
            this.mainContainer = new ContainerPanel()
            {
                Name = "_mainContainer",
                Dock = DockStyle.Fill
            };
            this.infoPanel = new HeatmapInfoPanel(settings);
            this.infoPanel.Width = 446;
            // Equal minimum and maximum sizes hold the info panel at 446 by 48 pixels, whatever
            // width ArrangeLayout later assigns.
            this.infoPanel.MaximumSize = this.infoPanel.MinimumSize = new Size(446, 48);
            this.gradationScale = new GradationScaleControl(partialIntervalManager, settings)
            {
                Height = 25,
                MaximumSize = new Size(535, 25)
            };
            // A new scale minimum can change the choice between the one-row and two-row layouts,
            // so the arrangement is re-run.
            this.gradationScale.ScaleMinimumSizeChanged += (() => this.ArrangeLayout());
            this.gradationScale.Location = new Point(0, 16);
            this.infoWindowContainer = new ContainerPanel()
            {
                Name = "_infoWidowContainer",
                Dock = DockStyle.Left,
                AutoSize = true
            };
            this.infoWindowContainer.Controls.Add(this.infoPanel);
            this.gradationScaleContainer = new ContainerPanel()
            {
                Name = "_gradationScaleContainer",
                Dock = DockStyle.Right,
                AutoSize = true
            };
            this.gradationScaleContainer.Controls.Add(this.gradationScale);
            this.gradationScaleContainer.Padding = new Padding(0, 0, 0, 6);
            this.mainContainer.Controls.Add(this.infoWindowContainer);
            this.mainContainer.Controls.Add(this.gradationScaleContainer);
            this.Controls.Add(this.mainContainer);
        }

        protected override void OnResize(EventArgs e)
        {
            this.isGrowing = this.Width > this.lastWidth;
            this.lastWidth = this.Width;
            this.ArrangeLayout();
            base.OnResize(e);
        }

        private void ArrangeLayout()
        {
            if (this.infoPanel == null || this.gradationScale == null)
                return;
            // Eight pixels of the width are left free, and the rest is shared by the two children.
            var num = this.Width - 8;
            // Example: at a width of 900 the space is 892. With a scale minimum of 500, the sum
            // 446 + 500 = 946 is too wide, so the scale goes on top and the info panel below.
            if (this.infoPanel.MinimumSize.Width + this.gradationScale.MinimumSize.Width > num)
            {
                this.gradationScaleContainer.Dock = DockStyle.Top;
                this.gradationScale.Width = num;
                this.gradationScale.Height = 48;
                this.infoWindowContainer.Dock = DockStyle.Bottom;
                this.infoPanel.Width = num;
                // Setting Height raises OnResize and so another ArrangeLayout; assigning it only
                // on a change keeps that from repeating.
                if (this.Height == 96)
                    return;
                this.Height = 96;
            }
            else
            {
                this.gradationScaleContainer.Dock = DockStyle.Right;
                this.infoWindowContainer.Dock = DockStyle.Left;
                // When growing, the info panel is offered the free space first and the scale takes
                // the rest; when shrinking, the scale gives up width first. Example with 992
                // pixels and a 400-wide scale: the panel is asked for 592 but stays at 446. The
                // scale is then set to 546, which its 535 maximum limits.
                if (this.isGrowing)
                {
                    this.infoPanel.Width = num - this.gradationScale.Width;
                    this.gradationScale.Width = num - this.infoPanel.Width;
                }
                else
                {
                    this.gradationScale.Width = num - this.infoPanel.Width;
                    this.infoPanel.Width = num - this.gradationScale.Width;
                }
                if (this.Height != 48)
                    this.Height = 48;
            }
        }
        
        public void RefreshScale()
        {
            this.infoPanel.RefreshLayout();
            this.gradationScale.RefreshStyle();
            this.gradationScale.Visible = this.settings.GradationScaleVisible;
        }
        
        public void SetHeatmapData(HeatmapData heatmapData)
        {
            if (this.InvokeRequired)
            {
                // BeginInvoke queues the call on the UI thread and returns at once, so a caller on
                // another thread does not wait for the panel to update.
                this.BeginInvoke(new Action<HeatmapData>(this.SetHeatmapData), heatmapData);
            }
            else
            {
                this.infoPanel.ShowHeatmapData(heatmapData);
            }
        }
        
        public void UpdateHeatmapData(HeatmapData heatmapData)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<HeatmapData>(this.UpdateHeatmapData), heatmapData);
            }
            else
            {
                this.infoPanel.UpdateLogo(heatmapData);
            }
        }
        
        public void Localize()
        {
            this.gradationScale.Localize();
            this.infoPanel.Localize();
        }
        
        public void ThemeChanged()
        {
            this.gradationScale.ThemeChanged();
            this.infoPanel?.ThemeChanged();
            this.infoPanel?.RefreshLayout();
        }

        protected override void Dispose(bool disposing)
        {
            // Only the component container made in InitializeComponent is disposed here; child
            // controls are disposed by base.Dispose.
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
        }
    }
}
