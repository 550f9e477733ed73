/*
 * Shows one live-stream entry as a clickable card with a thumbnail, a title, an optional live or
 * upcoming start-time row and a channel row. The static constructor loads the live and upcoming
 * bitmaps once for all cards and reloads them on every theme change. Each instance copies its
 * LiveStreamInfo into the child controls, applies theme fonts and colours, forwards child mouse
 * events to itself and then stacks its rows vertically. The live label text comes from
 * _liveNowText, which LoadText assigns, so LoadText has to run before a live card is built.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace LiveStreamCards
{
    public partial class LiveStreamCard : UserControl, IThemeable
    {
        static LiveStreamCard()
        {
            // Registering before the first load means a theme switch refreshes the shared bitmaps
            // for cards created afterwards.
            Ui.ThemeHost.Current().AddThemeChangedHandler(new Ui.ThemeChangedHandler(LoadBitmaps));

            LoadBitmaps();
        }

        public LiveStreamCard(LiveStreamInfo liveStreamInfo)
        {
            _liveStreamInfo = liveStreamInfo;

            DoubleBuffered = true;

            // Child controls exist only after this call, so ThemeChanged and the label assignments
            // must follow it.
            InitializeComponent();

            // Fonts are set before the text and before LayoutContent, because LayoutContent
            // measures text in these fonts.
            ThemeChanged();

            _startTimeLabel.Text = _liveStreamInfo.IsLive ? _liveNowText : _liveStreamInfo.StartTimeText;
            _channelNameLabel.Text = _liveStreamInfo.ChannelName;
            _titleLabel.Text = _liveStreamInfo.Title;

            _pictureBox.Image = _liveStreamInfo.Thumbnail;
            if (_liveStreamInfo.ChannelImage != null)
            {
                _channelImagePictureBox.Image = (Image)ah.ImageHelper.ResizeImage(_liveStreamInfo.ChannelImage, _channelImagePictureBox.Width, _channelImagePictureBox.Height);
            }

            // Without this forwarding, clicks and hovers over a label or picture would reach only
            // that child and not the card.
            AttachChildEvents(this);

            LayoutContent();
        }

        private void AttachChildEvents(Control container)
        {
            foreach (Control control in container.Controls)
            {
                // The lambdas capture this card, so a click anywhere in the card raises the card's
                // own Click once.
                control.Click += (s, e) => this.OnClick(e);

                control.MouseEnter += (s, e) => OnMouseEnter(e);
                control.MouseLeave += (s, e) => OnMouseLeave(e);

                AttachChildEvents(control);
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);

            BackColor = Ui.ThemeHost.Current().Theme.Colors.AccountDetailsWidget_LiveStreamItem_Hovered_BackColor;
            // The main panel border gets the focused window colour, and OnMouseLeave resets both
            // colours to empty.
            _mainPanel.BorderColorSet(Ui.ThemeHost.Current().Theme.Colors.Window_BorderFocused, Color.Empty);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            BackColor = Color.Empty;
            _mainPanel.BorderColorSet(Color.Empty, Color.Empty);
        }

        /// <summary>
        /// Stacks the rows from the top. For example, an 18-pixel title at y 7 gives top 33, the
        /// start-time panel goes at 29 and ends at 45, and the channel row goes at 47.
        /// </summary>
        private void LayoutContent()
        {
            const int yDistance = 8;
            const int xDistance = 4;

            int top = 7;

            _titleLabel.Location = new Point(xDistance - 1, top);

            top = _titleLabel.Bottom + yDistance;

            // An ended stream, or one with no start time, has no start-time row, so the channel
            // row moves up under the title.
            if (_liveStreamInfo.IsEnded || !_liveStreamInfo.HasStartTime)
            {
                _startTimePanel.Visible = false;
            }
            else
            {
                _startTimePanel.Visible = true;
                _startTimePanel.Location = new Point(xDistance, top - 4);

                _activeStreamPictureBox.Image = _liveStreamInfo.IsLive ? _liveBitmap : _upcomingBitmap;

                _startTimeLabel.Left = _activeStreamPictureBox.Right + 2;
                // The extra 5 pixels add slack to the measured width so the text is not clipped.
                _startTimeLabel.Width = TextRenderer.MeasureText(_startTimeLabel.Text, _startTimeLabel.Font).Width + 5;

                top = _startTimePanel.Bottom + yDistance;
            }

            _channelInfoPanel.Location = new Point(xDistance - 1, top - 6);

            _channelNameLabel.Left = _channelImagePictureBox.Right + xDistance;
            int maxChannelNameLabelWidth = _channelInfoPanel.Width - _channelNameLabel.Left;
            // With the 50-pixel channel image docked left, the name starts at 54. It is capped at
            // 291 − 54 = 237 pixels, and WordWrap is off.
            _channelNameLabel.Width = Math.Min(maxChannelNameLabelWidth, TextRenderer.MeasureText(_channelNameLabel.Text, _channelNameLabel.Font).Width + 5);
        }

        /// <summary>
        /// Reapplies fonts and colours only and does not rerun LayoutContent, so the positions stay
        /// as first computed.
        /// </summary>
        public void ThemeChanged()
        {
            _startTimeLabel.Font = Ui.ThemeHost.Current().GetFonts().GetTextFont();
            _titleLabel.Font = Ui.ThemeHost.Current().GetFonts().GetTitleFont();
            _channelNameLabel.Font = Ui.ThemeHost.Current().GetFonts().GetTextFont();

            _startTimeLabel.CustomForeColor = Ui.ThemeHost.Current().Theme.Colors.AccountDetailsWidget_LiveStreamItem_StartTimeColor;
            _titleLabel.CustomForeColor = Ui.ThemeHost.Current().Theme.Colors.AccountDetailsWidget_LiveStreamItem_TitleColor;
            _channelNameLabel.CustomForeColor = Ui.ThemeHost.Current().Theme.Colors.AccountDetailsWidget_LiveStreamItem_ChannelNameColor;
        }

        private static void LoadBitmaps()
        {
            _liveBitmap = Ui.ThemeHost.Current().Theme.GetBitmap("a_header.account_details_widget_liveStream_active.png", false);
            _upcomingBitmap = Ui.ThemeHost.Current().Theme.GetBitmap("a_header.account_details_widget_liveStream_upcoming.png", false);
        }

        internal static void LoadText()
        {
            _liveNowText = Localization.GetText("accountDetailsWidget.LiveStream.LiveNowText");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            // The image is detached from the picture box before it is disposed, so the box never
            // holds a disposed image.
            if (disposing && _channelImagePictureBox?.Image != null)
            {
                Image channelImage = _channelImagePictureBox.Image;
                _channelImagePictureBox.Image = null;
                channelImage.Dispose();
            }

            base.Dispose(disposing);
        }

        #region AutoGenerated Code

        private void InitializeComponent()
        {
            _mainPanel = new PanelNameAttribute.BorderedPanel();
            _pictureBox = new PictureBox();
            _infoPanel = new PanelNameAttribute.BorderedPanel();
            _startTimePanel = new PanelNameAttribute.BorderedPanel();
            _startTimeLabel = new AdvancedLabel();
            _activeStreamPictureBox = new PictureBox();
            _titleLabel = new AdvancedLabel();
            _channelNameLabel = new AdvancedLabel();
            _channelInfoPanel = new PanelNameAttribute.BorderedPanel();
            _channelImagePictureBox = new ag.ImagePictureBox();
            _mainPanel.SuspendLayout();
            ((ISupportInitialize)_pictureBox).BeginInit();
            _infoPanel.SuspendLayout();
            _startTimePanel.SuspendLayout();
            ((ISupportInitialize)_activeStreamPictureBox).BeginInit();
            SuspendLayout();
            // 
            // _mainPanel
            // 
            _mainPanel.Controls.Add(_pictureBox);
            _mainPanel.Controls.Add(_infoPanel);
            _mainPanel.Dock = DockStyle.Fill;
            _mainPanel.Location = new Point(0, 0);
            _mainPanel.Name = "_mainPanel";
            _mainPanel.Padding = new Padding(16, 1, 16, 1);
            _mainPanel.Size = new Size(509, 116);
            _mainPanel.TabIndex = 0;
            // 
            // _pictureBox
            // 
            _pictureBox.Dock = DockStyle.Left;
            _pictureBox.Location = new Point(16, 8);
            _pictureBox.Name = "_pictureBox";
            _pictureBox.Size = new Size(180, 100);
            _pictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            _pictureBox.TabIndex = 0;
            _pictureBox.TabStop = false;
            _pictureBox.Padding = new Padding(0, 7, 0, 7);
            // 
            // _infoPanel
            // 
            _infoPanel.Controls.Add(_channelInfoPanel);
            _infoPanel.Controls.Add(_startTimePanel);
            _infoPanel.Controls.Add(_titleLabel);
            _infoPanel.Dock = DockStyle.Right;
            _infoPanel.Location = new Point(202, 8);
            _infoPanel.Name = "_infoPanel";
            _infoPanel.Size = new Size(291, 129);
            _infoPanel.TabIndex = 2;
            // 
            // _startTimePanel
            // 
            _startTimePanel.Controls.Add(_startTimeLabel);
            _startTimePanel.Controls.Add(_activeStreamPictureBox);
            _startTimePanel.Location = new Point(0, 26);
            _startTimePanel.Name = "_startTimePanel";
            _startTimePanel.Size = new Size(291, 16);
            _startTimePanel.Anchor = AnchorStyles.Top;
            _startTimePanel.TabIndex = 4;
            // 
            // _startTimeLabel
            // 
            _startTimeLabel.AutoSize = true;
            _startTimeLabel.CustomBackColor = Color.Empty;
            _startTimeLabel.CustomForeColor = Color.Empty;
            _startTimeLabel.CustomShadowColor = Color.Empty;
            _startTimeLabel.Location = new Point(16, -1);
            _startTimeLabel.AutoSize = false;
            _startTimeLabel.Name = "_startTimeLabel";
            _startTimeLabel.ShowToolTip = false;
            _startTimeLabel.TabIndex = 5;
            _startTimeLabel.TextAlign = ContentAlignment.MiddleCenter;
            _startTimeLabel.TextAlignment = StringAlignment.Near;
            _startTimeLabel.TextLineAlignment = StringAlignment.Near;
            // 
            // _activeStreamPictureBox
            // 
            _activeStreamPictureBox.Location = new Point(0, 0);
            _activeStreamPictureBox.Name = "_activeStreamPictureBox";
            _activeStreamPictureBox.Size = new Size(16, 16);
            _activeStreamPictureBox.TabIndex = 6;
            _activeStreamPictureBox.TabStop = false;
            _activeStreamPictureBox.Visible = true;
            // 
            // _titleLabel
            // 
            _titleLabel.AutoSize = true;
            _titleLabel.CustomBackColor = Color.Empty;
            _titleLabel.CustomForeColor = Color.Empty;
            _titleLabel.CustomShadowColor = Color.Empty;
            _titleLabel.Location = new Point(0, 7);
            _titleLabel.Name = "_titleLabel";
            _titleLabel.ShowToolTip = false;
            _titleLabel.Size = new Size(5, 18);
            _titleLabel.TabIndex = 3;
            _titleLabel.TextAlign = ContentAlignment.TopLeft;
            _titleLabel.TextAlignment = StringAlignment.Near;
            _titleLabel.TextLineAlignment = StringAlignment.Near;
            _titleLabel.MaximumSize = new Size(291, 35);
            // 
            // _channelNameLabel
            // 
            _channelNameLabel.CustomBackColor = Color.Empty;
            _channelNameLabel.CustomForeColor = Color.Empty;
            _channelNameLabel.CustomShadowColor = Color.Empty;
            _channelNameLabel.Location = new Point(28, 0);
            _channelNameLabel.Name = "_channelNameLabel";
            _channelNameLabel.ShowToolTip = false;
            _channelNameLabel.Size = new Size(100, 50);
            _channelNameLabel.TabIndex = 0;
            _channelNameLabel.TextAlign = ContentAlignment.MiddleLeft;
            _channelNameLabel.TextAlignment = StringAlignment.Near;
            _channelNameLabel.TextLineAlignment = StringAlignment.Center;
            _channelNameLabel.WordWrap = false;
            // 
            // _channelInfoPanel
            // 
            _channelInfoPanel.Controls.Add(_channelNameLabel);
            _channelInfoPanel.Controls.Add(_channelImagePictureBox);
            _channelInfoPanel.Name = "_channelInfoPanel";
            _channelInfoPanel.Size = new Size(291, 50);
            _channelInfoPanel.MaximumSize = new Size(291, 50);
            _channelInfoPanel.Location = new Point(0, 50);
            _channelInfoPanel.Anchor = AnchorStyles.Top;
            _channelInfoPanel.TabIndex = 4;
            // 
            // _channelImagePictureBox
            // 
            _channelImagePictureBox.Dock = DockStyle.Left;
            _channelImagePictureBox.Location = new Point(0, 0);
            _channelImagePictureBox.Name = "_channelImagePictureBox";
            _channelImagePictureBox.Size = new Size(50, 50);
            _channelImagePictureBox.TabIndex = 6;
            _channelImagePictureBox.TabStop = false;
            _channelImagePictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            // 
            // LiveStreamCard
            // 
            Controls.Add(_mainPanel);
            Name = "LiveStreamCard";
            Size = new Size(507, 116);
            MaximumSize = new Size(507, 116);
            _mainPanel.ResumeLayout(false);
            ((ISupportInitialize)_pictureBox).EndInit();
            _infoPanel.ResumeLayout(false);
            _infoPanel.PerformLayout();
            _startTimePanel.ResumeLayout(false);
            _startTimePanel.PerformLayout();
            ((ISupportInitialize)_activeStreamPictureBox).EndInit();
            ResumeLayout(false);
        }

        private void ChildClick(object s, EventArgs e) => OnClick(e);
        private void ChildMouseEnter(object s, EventArgs e) => OnMouseEnter(e);
        private void ChildMouseLeave(object s, EventArgs e) => OnMouseLeave(e);
        #endregion
    }
}
