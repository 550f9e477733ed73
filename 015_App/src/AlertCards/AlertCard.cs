/*
 * A rounded card control that shows one InstrumentAlert: symbol, description, comment, translated
 * status and logo, with start/stop, edit and remove buttons that are surfaced as events.
 * FillByInstrumentAlertAsync moves itself onto the UI thread, copies the alert's fields into the
 * labels, refreshes the status, and then loads the logo in the background. Hover is tracked on the
 * card and on every nested child that exists at construction, so a rounded border is painted while
 * the pointer is over any part of the card. A click on the card or on a child raises
 * EditButtonClicked. The suppressClick flag, shared by the button handlers and the click handlers,
 * skips the mouse click that follows a button press.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Drawing.Drawing2D;
using System.Drawing;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.Alerts;
using Core2;
using Controls2;
using Resources;
using EnumHelper;

namespace AlertCards
{
	[ScreenName("AlertCard")]
    public partial class AlertCard : System.Windows.Forms.UserControl, ITerminalControlMenu, IThemeable, IFlatControl
    {
        #region event RemoveButtonClicked

        /// <summary>Event handler for RemoveButtonClicked.</summary>
        public event EventHandler RemoveButtonClicked;
        #endregion

        #region event StartStopButtonClicked

        /// <summary>Event handler for StartStopButtonClicked.</summary>
        public event EventHandler StartStopButtonClicked;
        #endregion

        #region event EditButtonClicked

        /// <summary>Event handler for EditButtonClicked.</summary>
        public event EventHandler EditButtonClicked;
        #endregion

        /// <summary>
        /// Null until FillByInstrumentAlertAsync runs. UpdateStatusText and UpdateStatusColor
        /// return early while it is null.
        /// </summary>
        private InstrumentAlert alert;
        /// <summary>
        /// Corner radius used by UpdateRegion and OnPaint. The setter does not rebuild the Region,
        /// so a new value takes effect on the next size change.
        /// </summary>
        private int radius;
        private bool isHovered;
        /// <summary>
        /// Set by each button handler so that the MouseClick arriving after a button's Click does
        /// not also raise EditButtonClicked. The click handlers clear it again.
        /// </summary>
        private bool suppressClick;

        public InstrumentAlert Alert
        {
            get
			{
                return alert;
			}
            set
			{
                alert = value;
			}
        }

        public int Radius
        {
            get
			{
                return radius;
			}
            set
			{
                radius = value;
			}
        }

        public bool IsDropShadow
        {
            get
			{
                return true;
			}
        }

        /// <summary>
        /// The setter invalidates the control, so OnPaint adds or removes the hover border on the
        /// next paint.
        /// </summary>
        public bool IsHovered
        {
            get
			{
                return isHovered;
			}
            set
			{
                isHovered = value;
				Invalidate();
			}
        }

        private System.Windows.Forms.Panel buttonsPanel;
        private System.Windows.Forms.Panel topPanel;
        private System.Windows.Forms.Panel bottomPanel;
        private System.Windows.Forms.Panel symbolInfoPanel;
        private System.Windows.Forms.Panel mainPanel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel commentLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel symbolLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel descriptionLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel statusLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedPictureBox logoPictureBox;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton startStopButton;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton editButton;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton closeButton;

        public AlertCard()
		{
            // Must be set before InitializeComponent, because setting Size there fires
            // OnSizeChanged, and UpdateRegion then builds the Region from Radius.
            radius = 19;

			InitializeComponent();
			// Runs after InitializeComponent because it touches the labels. Alert is still null,
			// so the status text and color are left unchanged here.
			Localize();
			ThemeChanged();

            // Only controls that exist now are hooked. Children added later get no hover or click
            // handling.
            SubscribeChildEvents(Controls);
        }

        public async Task FillByInstrumentAlertAsync(InstrumentAlert alert)
        {
            var wbc = this;
            // When called off the UI thread, the work is posted with BeginInvoke. The
            // TaskCompletionSource lets the caller await the UI-thread run and receive any
            // exception it throws.
            if (InvokeRequired)
            {
                var tcs = new TaskCompletionSource<bool>();
                BeginInvoke(new MethodInvoker(async delegate
                {
                    try
                    {
                        await wbc.FillByInstrumentAlertAsync(alert);
                        tcs.SetResult(true);
                    }
					catch (Exception exp)
                    {
                        tcs.SetException(exp);
                    }
                }));
                await tcs.Task;
                return;
            }

            // Failures are logged and not rethrown, so the returned task completes normally even
            // if filling fails.
            try
            {
                wbc.Alert = alert;
                // A null Instrument leaves both labels with null text.
                wbc.symbolLabel.Text = alert.Instrument?.DisplayName;
                wbc.descriptionLabel.Text = alert.Instrument?.Description;
                wbc.commentLabel.Text = alert.GetComment();
                // Checked is true only for AlertState.Active. Every other state shows unchecked.
                wbc.startStopButton.Checked = (wbc.Alert.State == AlertState.Active);

                wbc.UpdateStatusText();
                wbc.UpdateStatusColor();
                // The logo is loaded last, so the text is already visible while the image is
                // fetched.
                await wbc.LoadInstrumentImageAsync();
            }
            catch (Exception exc)
            {
                Utils.LogException(exc, "AlertCard::FillByInstrumentAlertAsync");
            }
        }

        public void ThemeChanged()
		{
            // Fonts come from the shared font list and are reapplied on every theme change.
            var ft = global::AppHost.AppContext2.GetInstance().FontList;
            symbolLabel.Font = ft.GetLabelFont();
            descriptionLabel.Font = ft.GetSmallFont();
            commentLabel.Font = ft.GetLabelFont();
            statusLabel.Font = ft.GetLabelFont();

            var theme = AppContext2.Instance.ThemeColors;
            var cols = theme.Colors;

            symbolLabel.CustomForeColor  = cols.ModelCard_ModelNameForegroudColor;
            descriptionLabel.CustomForeColor  = cols.ProductCardDescriptionForegroundColor;
            commentLabel.CustomForeColor  = cols.ModelCard_ModelDescriptionForegroundColor;
            // Overrides the fixed BackColor that InitializeComponent sets.
            BackColor   = cols.ProductCardBackgroundDefaultColor;

            var startDefaultBitmap = theme.GetBitmap("common_icons.alert_card.16x16_icon_start_default.png", false);
            var startHoveredBitmap = theme.GetBitmap("common_icons.alert_card.16x16_icon_start_hover.png", false);
            var stopDefaultBitmap = theme.GetBitmap("common_icons.alert_card.16x16_icon_stop_default.png", false);
            var stopHoveredBitmap = theme.GetBitmap("common_icons.alert_card.16x16_icon_stop_hover.png", false);
            // The first three bitmaps are the start images and the last three are the stop images.
            startStopButton.ApplyImages(
                startDefaultBitmap, startHoveredBitmap, startDefaultBitmap,
                stopDefaultBitmap, stopDefaultBitmap, stopHoveredBitmap,
                false);

            var editDefaultBitmap = theme.GetBitmap("common_icons.alert_card.16x16_icon_edit_default.png", false);
            var editHoveredBitmap = theme.GetBitmap("common_icons.alert_card.16x16_icon_edit_hover.png", false);
            editButton.ApplyImages(
                editDefaultBitmap, editHoveredBitmap, editDefaultBitmap,
                editDefaultBitmap, editDefaultBitmap, null,
                false);

            var removeDefaultBitmap = theme.GetBitmap("common_icons.alert_card.16x16_icon_remove_default.png", false);
            var removeHoveredBitmap = theme.GetBitmap("common_icons.alert_card.16x16_icon_remove_hover.png", false);
            closeButton.ApplyImages(
                removeDefaultBitmap, removeHoveredBitmap, removeDefaultBitmap,
                removeDefaultBitmap, removeDefaultBitmap, null,
                false);

            // Recolors the status for the new theme. This does nothing until an alert is assigned.
            UpdateStatusColor();
        }

        public void Localize()
		{
            // Only the status text is localized. The other labels show alert data.
            UpdateStatusText();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // The rounded clip Region is rebuilt on every resize to match the new ClientRectangle.
            UpdateRegion();
        }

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

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Nothing extra is drawn when the pointer is not over the card.
            if (!IsHovered)
                return;

            // The border rectangle is inset by one pixel and uses a radius five smaller than the
            // clip. For the default 303x64 card with radius 19, this gives (1, 1, 301, 62) with
            // radius 14.
            using (var graphicsPath = AppHost.AppContext2.CreateRoundedPath(new Rectangle(1, 1, Width - 2, Height - 2), Radius - 5, AppHost.TextAnchor.All, false))
            {
                using (var pen = new Pen(
                    AppContext2.Instance.ThemeColors.Colors.ProductCardBorderHoverColor, 1))
                {
                    // Inset keeps the one-pixel stroke inside the path, so the clip Region does
                    // not cut it off.
                    pen.Alignment = PenAlignment.Inset;
                    e.Graphics.DrawPath(pen, graphicsPath);
                }
            }
        }

        /// <summary>
        /// A click on the card's own background acts as an edit request unless a button press just
        /// set suppressClick.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (suppressClick)
            {
                suppressClick = false;
                return;
            }

            base.OnMouseClick(e);

            OnEditButtonClick(this, EventArgs.Empty);
            suppressClick = false;
        }

        private void UpdateStatusColor()
		{
            if (Alert == null)
                return;

            var scheme = AppContext2.Instance.ThemeColors.Colors;
            // Active maps to the positive color and NotActive to the negative color. Any other
            // state gets Color.Empty.
            statusLabel.CustomForeColor =
                Alert.State == AlertState.Active ? 
                    scheme.AccountPerformance_AdvancedCroshHairDataPositiveColor : 
                Alert.State == AlertState.NotActive ? 
                    scheme.AccountPerformance_AdvancedCroshHairDataNegativeColor : 
                        Color.Empty;
        }

        private void UpdateStatusText()
        {
            if (Alert == null)
                return;

            // Shows the translated description of the AlertState value.
            statusLabel.Text = Charting.Localization2.Translate(global::Core.Enums.EnumDescriptionExtensions.GetDescription<AlertState>(Alert.State));
        }

        private void UpdateRegion()
        {
            using (var graphicsPath = AppHost.AppContext2.CreateRoundedPath(ClientRectangle, Radius, AppHost.TextAnchor.All, false))
            {
                // Clips the control and its painting to the rounded shape, which gives the card
                // its corners.
                Region = new Region(graphicsPath);
            }

            Invalidate();
        }

        private void OnCloseButtonClick(object sender, EventArgs e)
        {
            suppressClick = true;
            RemoveButtonClicked?.Invoke(this, e);
        }

        private void OnEditButtonClick(object sender, EventArgs e)
        {
            suppressClick = true;
            EditButtonClicked?.Invoke(this, e);
        }

        private void OnStartStopButtonClick(object sender, EventArgs e)
        {
            suppressClick = true;

            // Checked is toggled locally before the event is raised. The status text and color
            // that follow are read from Alert.State, so they reflect whatever the handlers
            // changed.
            startStopButton.Checked = !startStopButton.Checked;

            StartStopButtonClicked?.Invoke(this, e);

            UpdateStatusText();
            UpdateStatusColor();
        }

        internal async Task LoadInstrumentImageAsync()
		{
            try
            {
                // The logo is fetched on the thread pool at the picture box's 24x24 size.
                // Alert.Instrument is read on that worker thread.
                var bmp = await Task.Run(() => App.Rendering.InstrumentImageCache.GetInstrumentLogoOfSize(Alert.Instrument, logoPictureBox.Size));

                // After the await the continuation may run off the UI thread, so the image is
                // assigned through Invoke when needed.
                if (logoPictureBox.InvokeRequired)
                {
                    logoPictureBox.Invoke(new Action(() => { logoPictureBox.Image = bmp; }));
                }
                else
                {
                    logoPictureBox.Image = bmp;
                }
            }
            catch { }
        }

        private void SubscribeChildEvents(Control.ControlCollection controls)
        {
            // Recurses into nested panels, so labels, picture box and buttons at any depth all
            // report hover and clicks.
            foreach (Control control in controls)
            {
                control.MouseEnter += OnChildMouseEnter;
                control.MouseLeave += OnChildMouseLeave;
                control.MouseClick += OnChildMouseClick;

                if (control.HasChildren)
                    SubscribeChildEvents(control.Controls);
            }
        }

        private void OnChildMouseEnter(object sender, EventArgs e)
        {
            IsHovered = true;
        }

        private void OnChildMouseLeave(object sender, EventArgs e)
        {
            // Moving between two children fires a leave and then an enter, so the border is
            // briefly cleared and redrawn.
            IsHovered = false;
        }

        private void OnChildMouseClick(object sender, MouseEventArgs e)
        {
            // A click on a child raises edit only when it did not follow a button press. The flag
            // is cleared either way.
            if (!suppressClick)
                OnEditButtonClick(this, EventArgs.Empty);
            suppressClick = false;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.buttonsPanel = new System.Windows.Forms.Panel();
            this.topPanel = new System.Windows.Forms.Panel();
            this.bottomPanel = new System.Windows.Forms.Panel();
            this.symbolInfoPanel = new System.Windows.Forms.Panel();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.commentLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.symbolLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.descriptionLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.statusLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.logoPictureBox = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedPictureBox();
            this.startStopButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.editButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.closeButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.mainPanel.SuspendLayout();
            this.buttonsPanel.SuspendLayout();
            this.topPanel.SuspendLayout();
            this.bottomPanel.SuspendLayout();
            this.symbolInfoPanel.SuspendLayout();
            this.SuspendLayout();

            // 
            // _logoPictureBox
            // 
            this.logoPictureBox.Name = "_logoPictureBox";
            this.logoPictureBox.Size = new System.Drawing.Size(24, 24);
            this.logoPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            this.logoPictureBox.Location = new System.Drawing.Point(0, 0);
            // 
            // _commentLabel
            // 
            this.commentLabel.Name = "_commentLabel";
            this.commentLabel.ShowToolTip = true;
            this.commentLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.commentLabel.Dock = DockStyle.Fill;
            // 
            // _symbolLabel
            // 
            this.symbolLabel.Name = "_symbolLabel";
            this.symbolLabel.ShowToolTip = true;
            this.symbolLabel.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.symbolLabel.Location = new System.Drawing.Point(25, 0);
            this.symbolLabel.Height = 15;
            this.symbolLabel.Width = 140;
            // 
            // _descriptionLabel
            // 
            this.descriptionLabel.Name = "_descriptionLabel";
            this.descriptionLabel.ShowToolTip = true;
            this.descriptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.descriptionLabel.Location = new System.Drawing.Point(25, 14);
            this.descriptionLabel.Height = 14;
            this.descriptionLabel.Width = 140;
            // 
            // _statusLabel
            // 
            this.statusLabel.Name = "_statusLabel";
            this.statusLabel.TextAlign = ContentAlignment.TopCenter;
            this.statusLabel.Dock = DockStyle.Right;
            this.statusLabel.AutoSize = true;
            // 
            // _symbolInfoPanel
            // 
            this.symbolInfoPanel.Name = "_symbolInfoPanel";
            this.symbolInfoPanel.Dock = DockStyle.Fill;
            this.symbolInfoPanel.Controls.Add(this.logoPictureBox);
            this.symbolInfoPanel.Controls.Add(this.symbolLabel);
            this.symbolInfoPanel.Controls.Add(this.descriptionLabel);
            // 
            // _topPanel
            // 
            this.topPanel.Name = "_topPanel";
            this.topPanel.Dock = DockStyle.Fill;
            this.topPanel.Controls.Add(this.symbolInfoPanel);
            this.topPanel.Controls.Add(this.statusLabel);
            this.topPanel.Controls.Add(this.buttonsPanel);
            // 
            // _bottomPanel
            // 
            this.bottomPanel.Name = "_bottomPanel";
            this.bottomPanel.Dock = DockStyle.Bottom;
            this.bottomPanel.Height = 16;
            this.bottomPanel.Padding = new Padding(24, 0, 0, 0);
            this.bottomPanel.Controls.Add(this.commentLabel);
            // 
            // _mainPanel
            // 
            this.mainPanel.Name = "_mainPanel";
            this.mainPanel.Dock = DockStyle.Fill;
            this.mainPanel.Controls.Add(this.topPanel);
            this.mainPanel.Controls.Add(this.bottomPanel);
            // 
            // _buttonsPanel
            // 
            this.buttonsPanel.Name = "_buttonsPanel";
            this.buttonsPanel.TabIndex = 0;
            this.buttonsPanel.Dock = DockStyle.Right;
            this.buttonsPanel.Width = 56;
            this.buttonsPanel.Controls.Add(this.startStopButton);
            this.buttonsPanel.Controls.Add(this.editButton);
            this.buttonsPanel.Controls.Add(this.closeButton);
            // 
            // _startStopButton
            // 
            this.startStopButton.Style = AdvancedButtonStyle.ToolBar;
            this.startStopButton.Name = "_startStopButton";
            this.startStopButton.Size = new System.Drawing.Size(16, 16);
            this.startStopButton.TabIndex = 1;
            this.startStopButton.TooltipDirection = AdvancedControls.TooltipPlacement.Down;
            this.startStopButton.Click += this.OnStartStopButtonClick;
            this.startStopButton.Location = new System.Drawing.Point(0, 0);
            // 
            // _editButton
            // 
            this.editButton.Style = AdvancedButtonStyle.ToolBar;
            this.editButton.Name = "_editButton";
            this.editButton.Size = new System.Drawing.Size(16, 16);
            this.editButton.TabIndex = 1;
            this.editButton.TooltipDirection = AdvancedControls.TooltipPlacement.Down;
            this.editButton.Click += this.OnEditButtonClick;
            this.editButton.Location = new System.Drawing.Point(20, 0);
            // 
            // _closeButton
            // 
            this.closeButton.Style = AdvancedButtonStyle.ToolBar;
            this.closeButton.Name = "_closeButton";
            this.closeButton.Size = new System.Drawing.Size(16, 16);
            this.closeButton.TabIndex = 1;
            this.closeButton.TooltipDirection = AdvancedControls.TooltipPlacement.Down;
            this.closeButton.Click += this.OnCloseButtonClick;
            this.closeButton.Location = new System.Drawing.Point(40, 0);
            // 
            // AlertCard
            // 
            this.Controls.Add(this.mainPanel);
            this.Padding = new System.Windows.Forms.Padding(12, 12, 12, 10);
            this.Size = new System.Drawing.Size(303, 64);
            this.Name = "AlertCard";
            this.BackColor = System.Drawing.ColorTranslator.FromHtml("#3F4B64");
            this.mainPanel.ResumeLayout(false);
            this.topPanel.ResumeLayout(false);
            this.bottomPanel.ResumeLayout(false);
            this.symbolInfoPanel.ResumeLayout(false);
            this.buttonsPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        protected override void Dispose(bool disposing)
        {
            // Only the component container is disposed here. The child controls are disposed by
            // the base UserControl.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
