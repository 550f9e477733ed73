/*
 * Shows one floating window of clickable tiles, one per external link, laid out two per row on a
 * black panel. ShowForm creates the window the first time and only focuses it on later calls, and
 * OnClosed clears the static instance so the next call builds a new one. Each tile gets a default
 * image, a hover image and a translated caption chosen by its link type, and the mouse enter and
 * leave handlers swap between the two images stored for that tile. Clicking a tile hands the link
 * kept in its Tag to the action dispatcher under the EXTERNAL_LINK name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using CommonLib.ExternalLinks;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Forms2;
using Theming;
using I18n = Localization.Localizer;
using LinkButton = AdvancedControls.PictureBoxWithText;

namespace AccountPerformance
{
    public partial class ExternalTradingToolsForm : AdvancedForm
    {
        /// <summary>
        /// Fixed tile size in pixels; init uses it both to step the tile positions and to size the
        /// window to one or two columns.
        /// </summary>
        private const int CELL_W = 120;
        private const int CELL_H = 80;

        #region Singleton

        /// <summary>
        /// Shared by ShowForm and OnClosed; null means no window is open.
        /// </summary>
        private static ExternalTradingToolsForm Instance = null;

        public static void ShowForm(Form owner, List<ExternalLinkBase> list)
        {
            if (Instance == null)
            {
                Instance = new ExternalTradingToolsForm(list);
                // Placed after construction, because the size passed in is the one init computed
                // from the number of links.
                Instance.Location = ThemeManager.GetLocation(owner.Bounds, Instance.Size);
                Instance.Show(owner);
            }
            else
            {
                //just set focus to the screen if it is already open
                Instance.Focus();
            }
        }

        /// <summary>
        /// The dictionaries must exist before init, since every created tile is added to both, and
        /// InitComponent must run before init, which places tiles inside contentPanel and reads its
        /// padding. The caption set here replaces the one InitComponent assigns.
        /// </summary>
        private ExternalTradingToolsForm(List<ExternalLinkBase> list)
        {
            linkItems = new List<LinkButton>();
            imageOriginal = new Dictionary<LinkButton, Image>();
            imageHover = new Dictionary<LinkButton, Image>();

            InitComponent();

            FormBorderStyle = FormBorderStyle.FixedSingle;
            StartPosition = FormStartPosition.Manual;
            Text = Charting.Localization2.Translate("ribbon.help.externalTradingTools");
            BackColor = Color.Black;

            init(list);
        }

        protected override void OnClosed(EventArgs e)
        {
            foreach (LinkButton control in linkItems)
            {
                control.Click -= LinkControl_Click;
                control.MouseEnter -= LinkControl_MouseEnter;
                control.MouseLeave -= LinkControl_MouseLeave;
                contentPanel.Controls.Remove(control);
                control.Dispose();
            }
            linkItems.Clear();
            imageOriginal.Clear();
            imageHover.Clear();
            // Without this reset ShowForm would keep focusing a closed form instead of creating a
            // new one.
            Instance = null;
            base.OnClosed(e);
        }

        #endregion

        /// <summary>
        /// Each tile takes the next cell to the right; after every second tile the row advances,
        /// but only when more tiles follow, so y ends at the top of the last row. With three links
        /// the tiles land at (x0, y0), (x0+120, y0) and (x0, y0+80), and the window becomes two
        /// cells wide and y0+160 plus the bottom paddings high. An empty list still gives a window
        /// one cell wide and one cell high.
        /// </summary>
        private void init(List<ExternalLinkBase> list)
        {
            // links are laid out in two columns
            int count = 0;
            int x = Padding.Left + contentPanel.Padding.Left;
            int y = Padding.Top + contentPanel.Padding.Top;

            foreach (var link in list)
            {
                count++;
                var control = createNewLinkControl(link);
                control.Location = new Point(x, y);
                control.Size = new Size(CELL_W, CELL_H);
                x += CELL_W;
                if (count % 2 == 0 && count < list.Count)
                {
                    y += CELL_H;
                    x = Padding.Left + contentPanel.Padding.Left;
                }
                contentPanel.Controls.Add(control);
            }

            // Both left and both right paddings are counted, plus one column when there are zero
            // or one tiles and two columns otherwise.
            Width = Padding.Left + contentPanel.Padding.Left + Padding.Right + contentPanel.Padding.Right +
                    (count > 1 ? 2 * CELL_W : CELL_W);
            Height = y + CELL_H + Padding.Bottom + contentPanel.Padding.Bottom;
        }

        LinkButton createNewLinkControl(ExternalLinkBase link)
        {
            var control = new LinkButton() { Tag = link };
            (var linkImageOriginal, var linkImageHover, var controlText) = determineControlAssets(link.LinkType);
            control.Text = controlText;
            control.Font = ThemeManager.GetInstance().GetRegularFonts().GetHugePlus();
            control.SetImageTextAlign(TextImageRelation.ImageAboveText);
            control.SetImageAlign(StringAlignment.Far);
            control.Image = linkImageOriginal;
            control.ForeColor = Color.White;
            control.MouseEnter += LinkControl_MouseEnter;
            control.MouseLeave += LinkControl_MouseLeave;
            control.Click += LinkControl_Click;
            // Both maps are keyed by the new tile; the mouse handlers read them through the
            // indexer, which throws for a tile that was not registered here.
            imageOriginal.Add(control, linkImageOriginal);
            imageHover.Add(control, linkImageHover);
            return control;
        }

        (Image, Image, string) determineControlAssets(ExternalLinkType externalLinkType)
        {
            Image linkImageOriginal = null;
            Image linkImageHover = null;
            string controlText = null;
            switch (externalLinkType)
            {
                case ExternalLinkType.TradingCentral:
                    linkImageOriginal = ThemeManager.GetInstance().ActiveTheme.GetBitmap("external_trading_tools.trading_central_logo_default.png", false);
                    linkImageHover = ThemeManager.GetInstance().ActiveTheme.GetBitmap("external_trading_tools.trading_central_logo_hover.png", false);
                    controlText = Charting.Localization2.Translate("panel.tradingCentral");
                    break;
                case ExternalLinkType.Autochartist:
                    linkImageOriginal = ThemeManager.GetInstance().ActiveTheme.GetBitmap("external_trading_tools.autochartist_logo_default.png", false);
                    linkImageHover = ThemeManager.GetInstance().ActiveTheme.GetBitmap("external_trading_tools.autochartist_logo_hover.png", false);
                    controlText = Charting.Localization2.Translate("panel.autochartist");
                    break;
            }
            return (linkImageOriginal, linkImageHover, controlText);
        }

        private void LinkControl_Click(object sender, EventArgs e)
        {
            if (sender is LinkButton control)
            {
                // Tag was set to the link in createNewLinkControl; a sender without a link there
                // is ignored.
                if (control.Tag is ExternalLinkBase link)
                {
                    AccountLookup.ActionRegistry.ActionDispatcher.Execute("EXTERNAL_LINK", link);
                }
            }
        }

        private void LinkControl_MouseEnter(object sender, EventArgs e)
        {
            if (sender is LinkButton control)
            {
                control.Image = imageHover[control];
                control.ForeColor = ThemeManager.GetInstance().ActiveTheme.Colors.ExternalTradingToolsScreen_LinkItem_ForeColor;
            }
        }

        private void LinkControl_MouseLeave(object sender, EventArgs e)
        {
            if (sender is LinkButton control)
            {
                control.Image = imageOriginal[control];
                // White is the fore color every tile starts with, so leaving a tile restores its
                // initial look.
                control.ForeColor = Color.White;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Controls

        private IContainer components;

        private List<LinkButton> linkItems;

        private Dictionary<LinkButton, Image> imageOriginal;

        private Dictionary<LinkButton, Image> imageHover;

        private Panel contentPanel;

        void InitComponent()
        {
            this.contentPanel = new System.Windows.Forms.Panel();
            // Layout is suspended while the panel and form are configured, then resumed without
            // forcing an immediate layout pass.
            this.SuspendLayout();

            this.contentPanel.Dock = DockStyle.Fill;
            this.contentPanel.Location = new Point(0, 0);
            this.contentPanel.Name = "contentPanel";
            // These paddings feed init: 30 is added on each side of the width, 15 above the first
            // row and 65 below the last row.
            this.contentPanel.Padding = new Padding(30, 15, 30, 65);
            this.contentPanel.Size = new Size(800, 450);
            this.contentPanel.TabIndex = 0;

            this.AutoScaleDimensions = new SizeF(7F, 18F);
            this.AutoScaleMode = AutoScaleMode.Font;
            // Placeholder size; init overwrites Width and Height from the number of tiles.
            this.ClientSize = new Size(800, 450);
            this.Controls.Add(contentPanel);
            this.Name = "ExternalTradingToolsScreen";
            this.Text = @"ExternalTradingToolsScreen";

            this.ResumeLayout(false);
        }

        #endregion


    }
}
