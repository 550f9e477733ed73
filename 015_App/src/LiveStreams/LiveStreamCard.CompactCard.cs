/*
 * Builds a fixed-size card showing a live stream's thumbnail, title, start time or live marker,
 * and channel image and name, plus a compact subclass that rearranges the same child controls. The
 * base constructor creates the children in InitComponents, applies theme fonts and colors, fills
 * in the LiveStreamInfo data, forwards mouse events from every descendant so the whole card acts
 * as one hover and click target, and then positions labels in UpdateControls. Pointer enter and
 * leave set IsHovered, which repaints background and border. The live icon is static, shared by
 * all cards and reloaded on theme changes. The compact card overrides layout and hover with empty
 * methods and sets fixed bounds itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AppSettings;
using Localization;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace LiveStreams
{
    public class LiveStreamCard : UserControl, IHoveredStateElement
    {
        /// <summary>
        /// Set by LoadIcons when the type initializes and again on each theme change; a card picks
        /// up a new image only when its ThemeChanged runs.
        /// </summary>
        private static Image activeIcon;
        private bool isHovered;

        /// <summary>
        /// The setter calls UpdateHoveredState on every assignment, even when the value does not
        /// change.
        /// </summary>
        protected bool IsHovered 
        { 
            get => isHovered;
            set
            {
                isHovered = value;
                UpdateHoveredState();
            }
        }

        #region Static

        /// <summary>
        /// The callback is registered and the icon loaded once, before any instance constructor
        /// runs, so activeIcon is already set when the first card's ThemeChanged reads it.
        /// </summary>
        static LiveStreamCard()
        {
            ThemeManager.Current2()
                .AddThemeChangedCallback(new ThemeChangedHandler(LoadIcons));
            LoadIcons();
        }

        #endregion

        #region Instance

        public LiveStreamCard(LiveStreamInfo liveStreamInfo)
        {
            DoubleBuffered = true;
            // Must run first, because ThemeChanged and the data assignments below dereference the
            // child fields it creates.
            InitComponents();
            ThemeChanged();

            // A live stream shows the icon and localized "live now" text instead of the start
            // time; the icon's Visible flag also decides startTimeLabel's left offset in
            // UpdateControls.
            if (liveStreamInfo.IsLive)
            {
                activeStreamPictureBox.Visible = true;
                startTimeLabel.Text = Localizer.GetString("accountDetailsWidget.LiveStream.LiveNowText");
            }
            else
            {
                startTimeLabel.Text = liveStreamInfo.StartTimeFormatted;
            }

            channelNameLabel.Text = liveStreamInfo.ChannelName;
            titleLabel.Text = liveStreamInfo.Title;

            // Images are requested with LoadAsync only when a URL is given; a null or empty URL
            // leaves that picture box without an image.
            if (!string.IsNullOrEmpty(liveStreamInfo.ImageUrl))
            {
                thumbnailPictureBox.LoadAsync(liveStreamInfo.ImageUrl);
            }

            if (!string.IsNullOrEmpty(liveStreamInfo.ChannelImageUrl))
            {
                channelImagePictureBox.LoadAsync(liveStreamInfo.ChannelImageUrl);
            }

            // Runs after all children exist, so every descendant gets the forwarding handlers.
            AttachHoveredEvents(this);

            // This is a virtual call from the constructor: for LiveStreamCompactCard it reaches
            // the empty override before the subclass constructor body runs.
            UpdateControls();
        }

        /// <summary>
        /// Recursive: every descendant forwards Click, MouseEnter and MouseLeave to the card's own
        /// handlers. The card then counts as hovered while the pointer is over any child. The
        /// lambdas are not detached afterwards.
        /// </summary>
        private void AttachHoveredEvents(Control container)
        {
            foreach (Control ctrl in container.Controls)
            {
                // The child's sender is dropped; subscribers to the card's Click see the card as
                // the source.
                ctrl.Click += (s, e) => this.OnClick(e);
                ctrl.MouseEnter += (s, e) => OnMouseEnter(e);
                ctrl.MouseLeave += (s, e) => OnMouseLeave(e);
                AttachHoveredEvents(ctrl);
            }
        }

        /// <summary>
        /// The base call raises the MouseEnter event for subscribers; the hover visuals are then
        /// updated.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            IsHovered = true;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            IsHovered = false;
        }
        
        /// <summary>
        /// Stacks the title, the start-time row and the channel row at x = 4 with 8 px gaps. For
        /// example, the title at y 0 with height 18 puts startTimePanel at y 26; that panel's
        /// height of 16 ends at 42, so channelInfoPanel goes to y 50.
        /// </summary>
        protected virtual void UpdateControls()
        {
            int gapSize = 8;
            int rightMargin = 4;

            titleLabel.Location = new Point(rightMargin, 0);
            startTimePanel.Location = new Point(rightMargin, titleLabel.Bottom + gapSize);
            // With the live icon visible (16 px wide at x 0), the label starts at 16 + 4 = 20;
            // otherwise it starts at 0.
            startTimeLabel.Left = activeStreamPictureBox.Visible ? activeStreamPictureBox.Right + rightMargin : 0;
            // AutoSize is off for this label, so the width is set from the measured text plus 5
            // px.
            startTimeLabel.Width = TextRenderer.MeasureText(startTimeLabel.Text, startTimeLabel.Font).Width + 5;

            channelInfoPanel.Location = new Point(rightMargin, startTimePanel.Bottom + gapSize);
            // The channel image is docked left and 48 px wide, so the name starts at 48 + 4 = 52.
            channelNameLabel.Left = channelImagePictureBox.Right + rightMargin;
            channelNameLabel.Width = TextRenderer.MeasureText(channelNameLabel.Text, channelNameLabel.Font).Width + 5;
        }
        
        /// <summary>
        /// Hovered cards use the palette's hover back color and the focused window border color.
        /// Otherwise Color.Empty clears both the custom background and the border.
        /// </summary>
        protected virtual void UpdateHoveredState()
        {
            if (IsHovered)
            {
                BackColor = ThemeManager.Current2().ThemePalette.AccountDetailsWidget_LiveStreamItem_Hovered_BackColor;
                mainPanel.SetFlatBorder(ThemeManager.Current2().ThemePalette.Window_BorderFocused, Color.Empty);
            }
            else
            {
                BackColor = Color.Empty;
                mainPanel.SetFlatBorder(Color.Empty, Color.Empty);
            }
        }
        
        /// <summary>
        /// Refreshes the live icon and the three labels' fonts and colors from the current palette.
        /// Hover colors are not set here; they are read again on the next hover change.
        /// </summary>
        public void ThemeChanged()
        {
            activeStreamPictureBox.Image = activeIcon;
            activeStreamPictureBox.Image = activeIcon;
            startTimeLabel.Font = ThemeManager.Current2().ThemePalette.Font_12px_bold;
            titleLabel.Font = ThemeManager.Current2().ThemePalette.Font_14px_bold;
            channelNameLabel.Font = ThemeManager.Current2().ThemePalette.Font_12px_bold;
            startTimeLabel.CustomForeColor = ThemeManager.Current2().ThemePalette.AccountDetailsWidget_LiveStreamItem_StartTimeColor;
            titleLabel.CustomForeColor = ThemeManager.Current2().ThemePalette.AccountDetailsWidget_LiveStreamItem_TitleColor;
            channelNameLabel.CustomForeColor = ThemeManager.Current2().ThemePalette.AccountDetailsWidget_LiveStreamItem_ChannelNameColor;
        }

        /// <summary>
        /// Replaces the shared icon from the current palette; existing cards keep the old image
        /// until their ThemeChanged runs.
        /// </summary>
        private static void LoadIcons()
        {
            activeIcon = ThemeManager.Current2().ThemePalette.GetBitmap("a_header.account_details_widget_liveStream_active.png", false);
        }
        #endregion

        /// <summary>
        /// Releases the unmanaged resources used by the Control and its child controls and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
            
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitComponents()
        {
            this.mainPanel = new AdvancedPanel();
            this.thumbnailPictureBox = new PictureBox();
            this.infoPanel = new AdvancedPanel();
            this.channelInfoPanel = new AdvancedPanel();
            this.startTimePanel = new AdvancedPanel();
            this.startTimeLabel = new AdvancedLabel();
            this.activeStreamPictureBox = new PictureBox();
            this.titleLabel = new AdvancedLabel();
            this.channelNameLabel = new AdvancedLabel();
            this.channelImagePictureBox = new App.TradingIdeas.ImageBox();
            // Layout is suspended and picture boxes are put into BeginInit while properties are
            // set; each is paired with ResumeLayout or EndInit at the end of the method.
            this.mainPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.thumbnailPictureBox)).BeginInit();
            this.infoPanel.SuspendLayout();
            this.startTimePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.activeStreamPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // _mainPanel
            // 
            this.mainPanel.Controls.Add(this.infoPanel);
            this.mainPanel.Controls.Add(this.thumbnailPictureBox);
            // mainPanel fills the card, and its 16/8 padding insets the docked children. The
            // left-docked thumbnail sits at (16, 8), and the right-docked infoPanel at x = 509 -
            // 16 - 291 = 202.
            this.mainPanel.Dock = DockStyle.Fill;
            this.mainPanel.Location = new Point(0, 0);
            this.mainPanel.Name = "_mainPanel";
            this.mainPanel.Padding = new Padding(16, 8, 16, 8);
            this.mainPanel.Size = new Size(509, 132);
            this.mainPanel.TabIndex = 0;
            // 
            // _pictureBox
            // 
            this.thumbnailPictureBox.Dock = DockStyle.Left;
            this.thumbnailPictureBox.Location = new Point(16, 8);
            this.thumbnailPictureBox.Name = "_pictureBox";
            this.thumbnailPictureBox.Size = new Size(180, 101);
            // Zoom fits the thumbnail into 180x101 while keeping its aspect ratio.
            this.thumbnailPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            this.thumbnailPictureBox.TabIndex = 0;
            this.thumbnailPictureBox.TabStop = false;
            // 
            // _infoPanel
            // 
            this.infoPanel.Controls.Add(this.channelInfoPanel);
            this.infoPanel.Controls.Add(this.startTimePanel);
            this.infoPanel.Controls.Add(this.titleLabel);
            this.infoPanel.Dock = DockStyle.Right;
            this.infoPanel.Location = new Point(202, 8);
            this.infoPanel.Name = "_infoPanel";
            this.infoPanel.Size = new Size(291, 132);
            this.infoPanel.TabIndex = 2;
            // 
            // _startTimePanel
            // 
            this.startTimePanel.Controls.Add(this.startTimeLabel);
            this.startTimePanel.Controls.Add(this.activeStreamPictureBox);
            this.startTimePanel.Location = new Point(0, 26);
            this.startTimePanel.Name = "_startTimePanel";
            this.startTimePanel.Size = new Size(291, 16);
            this.startTimePanel.Anchor = AnchorStyles.Top;
            this.startTimePanel.TabIndex = 4;
            //
            // _startTimeLabel
            // 
            this.startTimeLabel.AutoSize = true;
            this.startTimeLabel.CustomBackColor = Color.Empty;
            this.startTimeLabel.CustomForeColor = Color.Empty;
            this.startTimeLabel.CustomShadowColor = Color.Empty;
            this.startTimeLabel.Location = new Point(16, -1);
            this.startTimeLabel.AutoSize = false;
            this.startTimeLabel.Name = "_startTimeLabel";
            this.startTimeLabel.PreferSystemRenderingHint = true;
            this.startTimeLabel.ShowToolTip = false;
            this.startTimeLabel.TabIndex = 5;
            this.startTimeLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.startTimeLabel.TextAlignment = StringAlignment.Near;
            this.startTimeLabel.TextLineAlignment = StringAlignment.Near;
            // 
            // _activeStreamPictureBox
            // 
            this.activeStreamPictureBox.Location = new Point(0, 0);
            this.activeStreamPictureBox.Name = "_activeStreamPictureBox";
            this.activeStreamPictureBox.Size = new Size(16, 16);
            this.activeStreamPictureBox.TabIndex = 6;
            this.activeStreamPictureBox.TabStop = false;
            // Hidden by default; the constructor shows it only for live streams.
            this.activeStreamPictureBox.Visible = false;
            //
            // _titleLabel
            // 
            this.titleLabel.AutoSize = true;
            this.titleLabel.CustomBackColor = Color.Empty;
            this.titleLabel.CustomForeColor = Color.Empty;
            this.titleLabel.CustomShadowColor = Color.Empty;
            this.titleLabel.Location = new Point(0, 0);
            this.titleLabel.Name = "_titleLabel";
            this.titleLabel.PreferSystemRenderingHint = true;
            this.titleLabel.ShowToolTip = false;
            this.titleLabel.Size = new Size(5, 18);
            this.titleLabel.TabIndex = 3;
            // Caps the auto-sized title at the info panel's 291 px width and 35 px height.
            this.titleLabel.MaximumSize = new Size(291, 35);
            this.titleLabel.TextAlign = ContentAlignment.TopLeft;
            this.titleLabel.TextAlignment = StringAlignment.Near;
            this.titleLabel.TextLineAlignment = StringAlignment.Near;
            // 
            // _channelNameLabel
            // 
            this.channelNameLabel.CustomBackColor = Color.Empty;
            this.channelNameLabel.CustomForeColor = Color.Empty;
            this.channelNameLabel.CustomShadowColor = Color.Empty;
            this.channelNameLabel.Location = new Point(28, 0);
            this.channelNameLabel.Name = "_channelNameLabel";
            this.channelNameLabel.PreferSystemRenderingHint = true;
            this.channelNameLabel.ShowToolTip = false;
            this.channelNameLabel.Size = new Size(100, 48);
            this.channelNameLabel.TabIndex = 0;
            this.channelNameLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.channelNameLabel.TextAlignment = StringAlignment.Near;
            this.channelNameLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // _channelInfoPanel
            // 
            this.channelInfoPanel.Controls.Add(this.channelNameLabel);
            this.channelInfoPanel.Controls.Add(this.channelImagePictureBox);
            this.channelInfoPanel.Name = "_channelInfoPanel";
            this.channelInfoPanel.Size = new Size(291, 48);
            this.channelInfoPanel.MaximumSize = new Size(291, 48);
            this.channelInfoPanel.Location = new Point(0, 50);
            this.channelInfoPanel.Anchor = AnchorStyles.Top;
            this.channelInfoPanel.TabIndex = 4;
            // 
            // _channelImagePictureBox
            // 
            this.channelImagePictureBox.Dock = DockStyle.Left;
            this.channelImagePictureBox.Location = new Point(0, 0);
            this.channelImagePictureBox.Name = "_channelImagePictureBox";
            this.channelImagePictureBox.Size = new Size(48, 48);
            this.channelImagePictureBox.TabIndex = 6;
            this.channelImagePictureBox.TabStop = false;
            // Stretches the channel image to fill the 48x48 square beside the name.
            this.channelImagePictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            // 
            // LiveStreamCard
            // 
            this.Controls.Add(this.mainPanel);
            this.Name = "LiveStreamCard";
            this.Size = new Size(507, 132);
            // Because MaximumSize equals Size, the card cannot grow beyond 507x132.
            this.MaximumSize = new Size(507, 132);
            this.mainPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.thumbnailPictureBox)).EndInit();
            this.infoPanel.ResumeLayout(false);
            this.infoPanel.PerformLayout();
            this.startTimePanel.ResumeLayout(false);
            this.startTimePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.activeStreamPictureBox)).EndInit();
            this.ResumeLayout(false);
        }

        private void MainPanel_Click(object s, EventArgs e)
        {
            this.OnClick(e);
        }

        private void MainPanel_MouseEnter(object s, EventArgs e)
        {
            this.OnMouseEnter(e);
        }

        private void MainPanel_MouseLeave(object s, EventArgs e)
        {
            this.OnMouseLeave(e);
        }

        private System.ComponentModel.IContainer components = null;
        protected AdvancedPanel mainPanel;
        protected AdvancedPanel infoPanel;
        protected PictureBox thumbnailPictureBox;
        protected AdvancedLabel titleLabel;
        protected AdvancedPanel startTimePanel;
        protected PictureBox activeStreamPictureBox;
        protected AdvancedLabel startTimeLabel;
        protected AdvancedPanel channelInfoPanel;
        protected App.TradingIdeas.ImageBox channelImagePictureBox;
        protected AdvancedLabel channelNameLabel;
    }

    /// <summary>
    /// Compact variant: runs the full base construction, then replaces the geometry with fixed
    /// bounds.
    /// </summary>
    public class LiveStreamCompactCard : LiveStreamCard
    {
        
        /// <summary>
        /// By the time this body runs, the base has already filled in the data and wired hover.
        /// infoPanel switches from right-docked to fill, beside the 180 px left-docked thumbnail.
        /// </summary>
        public LiveStreamCompactCard(LiveStreamInfo liveStreamInfo) : base(liveStreamInfo)
        {
            mainPanel.Padding = Padding.Empty;
            mainPanel.Dock = DockStyle.Fill;
            infoPanel.Dock = DockStyle.Fill;
            thumbnailPictureBox.Dock = DockStyle.Left;
            thumbnailPictureBox.Width = 180;
            titleLabel.AutoSize = false;
            titleLabel.Bounds = new Rectangle(8, 0, 287, 16);
            startTimePanel.Anchor = AnchorStyles.None;
            startTimePanel.Dock = DockStyle.Top;
            startTimePanel.Dock = DockStyle.None;
            // The start-time row sits at y 26 and the channel row at y 52, which is 30 px high.
            startTimePanel.Bounds = new Rectangle(10, 26, 287, 16);
            activeStreamPictureBox.Location = new Point(0, 2);
            // x 20 leaves room for the 16 px live icon at x 0, with 4 px to spare.
            startTimeLabel.Bounds = new Rectangle(20, 0, 267, 16);
            channelInfoPanel.Anchor = AnchorStyles.None;
            channelInfoPanel.Dock = DockStyle.Top;
            channelInfoPanel.Dock = DockStyle.None;
            channelInfoPanel.Bounds = new Rectangle(8, 52, 287, 30);
            channelImagePictureBox.Dock = DockStyle.None;
            // The image is shrunk to 24x24 only if one is already present; otherwise only the
            // 24x24 bounds below apply.
            if (channelImagePictureBox.Image != null)
            {
                channelImagePictureBox.Image = Ui2.ImageHelper.Resize(channelImagePictureBox.Image, 24, 24);
            }
            
            channelImagePictureBox.Bounds = new Rectangle(0, 3, 24, 24);
            // x 28 is the 24 px channel image plus a 4 px gap, and 259 = 287 - 28 keeps the label
            // within the row.
            channelNameLabel.Bounds = new Rectangle(28, 0, 259, 30);
        }
        
        /// <summary>
        /// Left empty so the base layout, based on measured text, never moves the fixed bounds set
        /// in the constructor.
        /// </summary>
        protected override void UpdateControls()
        {
        }
        
        /// <summary>
        /// Left empty, so IsHovered still changes but the compact card's colors and border stay the
        /// same.
        /// </summary>
        protected override void UpdateHoveredState()
        {
        }
    }
}
