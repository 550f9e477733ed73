/*
 * Builds a fixed-size card for one livestream: a stretched thumbnail fills the top, and an
 * 86-pixel strip at the bottom holds the owner's oval image, the title, the owner name and a
 * start-time row with a live or upcoming icon. The two icon bitmaps and the "now live" text are
 * static and shared by every card. The static constructor loads the bitmaps and registers a
 * theme-changed callback that reloads them. The constructor builds the controls, applies theme
 * fonts and colors, fills them from the LiveStreamInfo, and then wires every child so that
 * hovering or clicking anywhere on the card acts on the card itself.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Bindings2;
using Controls2;
using Core2;
using Resources;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using IThemeColorChangable = Resources.IThemeable;

namespace LiveStreams
{
    /// <summary>
    /// A panel representing a livestream info card
    /// </summary> 
    public class LiveStreamCard : UserControl, IThemeColorChangable
    {
        /// <summary>
        /// Shared by every card and replaced after each theme change by
        /// InitializeLiveRelatedBitmaps.
        /// </summary>
        private static Bitmap _streamLiveBitmap;
        private static Bitmap _streamWillBeLiveBitmap;
        /// <summary>
        /// Stays null until LoadLiveNowText runs, so it should be called before cards for live
        /// streams are created.
        /// </summary>
        private static string _nowLiveText;

        private readonly LiveStreamInfo _liveStreamInfo;
        private System.ComponentModel.IContainer components = null;

        private AdvancedPanel _mainPanel;
        private AdvancedPanel _infoPanel;
        private AdvancedPanel _textInfoPanel;
        private AdvancedPanel _channelImageContainerPanel;
        private PictureBox _pictureBox;
        private AdvancedLabel _titleLabel;
        private AdvancedPanel _startTimePanel;
        private PictureBox _activeStreamPictureBox;
        private AdvancedLabel _startTimeLabel;
        private AdvancedPanel _channelInfoPanel;
        private TradingIdeas2.LiveStreamOvalPictureBox _channelImagePictureBox;
        private AdvancedLabel _channelNameLabel;

        /// <summary>
        /// Called once from the static constructor and again on each theme change, so cards created
        /// afterwards get the icons for the current theme.
        /// </summary>
        private static void InitializeLiveRelatedBitmaps()
        {
            _streamLiveBitmap = AppContext2.Instance.ThemeColors.GetBitmap("livestreams.liveStream_active.png", false);
            _streamWillBeLiveBitmap = AppContext2.Instance.ThemeColors.GetBitmap("livestreams.liveStream_upcoming.png", false);
        }
        internal static void LoadLiveNowText()
        {
            _nowLiveText = Charting.Localization2.Translate("accountDetailsWidget.LiveStream.LiveNowText");
        }
        static LiveStreamCard()
        {
            ThemeManager.Instance.AddThemeChangedHandler(new App.Runtime.RefreshCallback(InitializeLiveRelatedBitmaps));
            InitializeLiveRelatedBitmaps();
        }

        /// <summary>
        /// InitializeComponent must run before ThemeChanged and the text assignments, because those
        /// set properties on the controls it creates.
        /// </summary>
        public LiveStreamCard(LiveStreamInfo liveStreamInfo)
        {
            _liveStreamInfo = liveStreamInfo;
            DoubleBuffered = true;
            InitializeComponent();

            ThemeChanged();
            // For example, IsLive true shows the shared "now live" text, and IsLive false shows
            // TimePeriodStr.
            _startTimeLabel.Text = _liveStreamInfo.IsLive ? _nowLiveText : _liveStreamInfo.TimePeriodStr;
            _titleLabel.Text = liveStreamInfo.Title;
            _channelNameLabel.Text = liveStreamInfo.OwnerName;
            _pictureBox.Image = liveStreamInfo.Thumbnail;
            // The owner image is scaled to the oval box's 50x50 size, and Dispose later releases
            // whatever image that box holds.
            if (liveStreamInfo.OwnerThumbnail != null)
            {
                _channelImagePictureBox.Image = ImageScaler.ResizeImage(liveStreamInfo.OwnerThumbnail,
                    _channelImagePictureBox.Width, _channelImagePictureBox.Height);
            }
            WireChildControlClickEventForwarding(this);
            UpdateStartTimePanelVisibilityAndColors();
        }
        /// <summary>
        /// Recurses depth-first so every nested panel, label and picture box forwards Click,
        /// MouseEnter and MouseLeave to the card's handlers; each call adds new handlers, so
        /// calling it twice would fire them twice.
        /// </summary>
        private void WireChildControlClickEventForwarding(Control container)
        {
            foreach (Control control in container.Controls)
            {
                control.Click += (s, e) => OnClick(e);
                control.MouseEnter += (s, e) => OnMouseEnter(e);
                control.MouseLeave += (s, e) => OnMouseLeave(e);
                WireChildControlClickEventForwarding(control);
            }
        }
        /// <summary>
        /// Invalidate(true) also repaints the children, so the focused border is redrawn over the
        /// whole card.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            _mainPanel.SetBorderColors(AppContext2.Instance.ThemeColors.Colors.Window_BorderFocused, Color.Empty);
            Invalidate(true);
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            _mainPanel.SetBorderColors(Color.Empty, Color.Empty);
            Invalidate(true);
        }
        private void UpdateStartTimePanelVisibilityAndColors()
        {
            // Hidden when the stream has ended or is disabled; for example, HasEnd false, Enabled
            // true and IsLive true shows the row with the live icon.
            if (_liveStreamInfo.HasEnd || !_liveStreamInfo.Enabled)
            {
                _startTimePanel.Visible = false;
            }
            else
            {
                _startTimePanel.Visible = true;
                _activeStreamPictureBox.Image = _liveStreamInfo.IsLive ? _streamLiveBitmap : _streamWillBeLiveBitmap;
            }
        }
        /// <summary>
        /// Reads fonts and colors from AppContext2 each time it runs, so calling it again restyles
        /// the three labels and the background.
        /// </summary>
        public void ThemeChanged()
        {
            var tradingFontsManager = AppContext2.Instance.GetFonts();
            _startTimeLabel.Font = tradingFontsManager.StreamStartTimeFont();
            _titleLabel.Font = tradingFontsManager.StreamTitleFont();
            _channelNameLabel.Font = tradingFontsManager.StreamStartTimeFont();
            var themeColors = AppContext2.Instance.ThemeColors.Colors;
            _startTimeLabel.CustomForeColor = themeColors.LiveStream_StartTimeForegroundColor;
            _titleLabel.CustomForeColor = themeColors.LiveStream_TitleForegroundColor;
            _channelNameLabel.CustomForeColor = themeColors.LiveStream_ChannelNameForegroundColor;
            BackColor = themeColors.AlertsManagerPanel_BackColor;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The image is detached before it is disposed so the picture box never holds a
            // disposed image; the thumbnail in _pictureBox is not disposed here.
            if (disposing && _channelImagePictureBox?.Image != null)
            {
                System.Drawing.Image channelImage = _channelImagePictureBox.Image;
                _channelImagePictureBox.Image = null;
                channelImage.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The card is 319x269, which is also its maximum size; the main panel has 8-pixel padding,
        /// and the bottom strip has a 50-pixel-wide image column docked left with the text panel
        /// filling the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this._mainPanel = new AdvancedPanel();
            this._pictureBox = new System.Windows.Forms.PictureBox();
            this._infoPanel = new AdvancedPanel();
            this._textInfoPanel = new AdvancedPanel();
            this._channelImageContainerPanel = new AdvancedPanel();
            this._startTimePanel = new AdvancedPanel();
            this._startTimeLabel = new AdvancedLabel();
            this._activeStreamPictureBox = new System.Windows.Forms.PictureBox();
            this._titleLabel = new AdvancedLabel();
            this._channelNameLabel = new AdvancedLabel();
            this._channelInfoPanel = new AdvancedPanel();
            this._channelImagePictureBox = new TradingIdeas2.LiveStreamOvalPictureBox();
            this._mainPanel.SuspendLayout();
            this._channelImageContainerPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._pictureBox)).BeginInit();
            this._infoPanel.SuspendLayout();
            this._textInfoPanel.SuspendLayout();
            this._startTimePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._activeStreamPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // _mainPanel
            // 
            this._mainPanel.Controls.Add(this._pictureBox);
            this._mainPanel.Controls.Add(this._infoPanel);
            this._mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._mainPanel.Location = new System.Drawing.Point(0, 0);
            this._mainPanel.Name = "_mainPanel";
            this._mainPanel.TabIndex = 0;
            this._mainPanel.Padding = new System.Windows.Forms.Padding(8);
            // 
            // _pictureBox
            // 
            this._pictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._pictureBox.Name = "_pictureBox";
            this._pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this._pictureBox.TabIndex = 0;
            this._pictureBox.TabStop = false;
            // 
            // _infoPanel
            // 
            this._infoPanel.Controls.Add(this._textInfoPanel);
            this._infoPanel.Controls.Add(this._channelImageContainerPanel);
            this._infoPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._infoPanel.Name = "_infoPanel";
            this._infoPanel.TabIndex = 2;
            this._infoPanel.Height = 86;
            this._infoPanel.Padding = new System.Windows.Forms.Padding(0, 16, 0, 0);
            // 
            // _textInfoPanel
            // 
            this._textInfoPanel.Controls.Add(this._channelInfoPanel);
            this._textInfoPanel.Controls.Add(this._startTimePanel);
            this._textInfoPanel.Controls.Add(this._titleLabel);
            this._textInfoPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._textInfoPanel.Name = "_textInfoPanel";
            // 
            // _channelImageContainerPanel
            // 
            this._channelImageContainerPanel.Controls.Add(this._channelImagePictureBox);
            this._channelImageContainerPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this._channelImageContainerPanel.Name = "_channelImageContainerPanel";
            this._channelImageContainerPanel.Width = 50;
            // 
            // _startTimePanel
            // 
            this._startTimePanel.Controls.Add(this._startTimeLabel);
            this._startTimePanel.Controls.Add(this._activeStreamPictureBox);
            this._startTimePanel.Name = "_startTimePanel";
            this._startTimePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this._startTimePanel.Height = 16;
            this._startTimePanel.TabIndex = 4;
            // 
            // _startTimeLabel
            // 
            this._startTimeLabel.Name = "_startTimeLabel";
            this._startTimeLabel.ShowToolTip = false;
            this._startTimeLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._startTimeLabel.TabIndex = 5;
            this._startTimeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._startTimeLabel.WordWrap = false;
            // 
            // _activeStreamPictureBox
            // 
            this._activeStreamPictureBox.Name = "_activeStreamPictureBox";
            this._activeStreamPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this._activeStreamPictureBox.Dock = System.Windows.Forms.DockStyle.Left;
            this._activeStreamPictureBox.TabIndex = 6;
            this._activeStreamPictureBox.TabStop = false;
            this._activeStreamPictureBox.Padding = new System.Windows.Forms.Padding(2, 2, 0, 0);
            // 
            // _titleLabel
            // 
            this._titleLabel.Name = "_titleLabel";
            this._titleLabel.ShowToolTip = false;
            this._titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._titleLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this._titleLabel.MaximumSize = new System.Drawing.Size(250, 34);
            this._titleLabel.AutoSize = true;
            // 
            // _channelNameLabel
            // 
            this._channelNameLabel.Name = "_channelNameLabel";
            this._channelNameLabel.ShowToolTip = false;
            this._channelNameLabel.TabIndex = 0;
            this._channelNameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._channelNameLabel.Dock = System.Windows.Forms.DockStyle.Top;
            // 
            // _channelInfoPanel
            // 
            this._channelInfoPanel.Controls.Add(this._channelNameLabel);
            this._channelInfoPanel.Controls.Add(this._startTimePanel);
            this._channelInfoPanel.Controls.Add(this._titleLabel);
            this._channelInfoPanel.Name = "_channelInfoPanel";
            this._channelInfoPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            // 
            // _channelImagePictureBox
            // 
            this._channelImagePictureBox.Name = "_channelImagePictureBox";
            this._channelImagePictureBox.Size = new System.Drawing.Size(50, 50);
            this._channelImagePictureBox.TabIndex = 6;
            this._channelImagePictureBox.TabStop = false;
            this._channelImagePictureBox.Location = new System.Drawing.Point(0, 0);
            // 
            // LiveStreamCard
            // 
            this.Controls.Add(this._mainPanel);
            this.Name = "LiveStreamCard";
            this.Size = new System.Drawing.Size(319, 269);
            this.MaximumSize = new System.Drawing.Size(319, 269);
            this._mainPanel.ResumeLayout(false);
            this._channelImageContainerPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._pictureBox)).EndInit();
            this._textInfoPanel.ResumeLayout(false);
            this._infoPanel.ResumeLayout(false);
            this._infoPanel.PerformLayout();
            this._startTimePanel.ResumeLayout(false);
            this._startTimePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._activeStreamPictureBox)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
