/*
 * Shows a borderless tooltip-style popup with a header, wrapped main text, an optional link and an
 * optional "show next time" check box, laid out from top to bottom. The constructor wires the
 * caller's link and check box handlers to private events, hooks theme updates and then calls
 * ShowContent, which sets the texts, stacks the visible controls and sizes the form to fit them.
 * Clicking the form, its labels or the link either closes the form together with its owner or, in
 * error mode without forced removal, asks an InfoPopupForm owner to reposition. Disposal unhooks
 * the theme handler added in the constructor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using App.Runtime;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace AdvancedControls {
    internal class OpaqueToolTipForm : Form {
        private bool isErrorMode;
        private bool isForceRemove;
        private event RefreshHandler LinkClicked;
        private event VisibilityChangedHandler ShowNextTimeChanged;
        private AdvancedLabel labelHeader;
        private AdvancedLabel labelMainText;
        private BrandingLinkLabel labelLink;
        private AdvancedCheckBox chShowNextTime;
        /// <summary>
        /// The popup appears without taking focus from the window the user is working in.
        /// </summary>
        protected override bool ShowWithoutActivation => true;
        protected override CreateParams CreateParams {
            get {
                CreateParams createParams = base.CreateParams;
                // Adds an extended window style bit to the base parameters, so it applies whenever
                // the handle is created or recreated.
                createParams.ExStyle |= 8;
                return createParams;
            }
        }
        public OpaqueToolTipForm(string HeaderText, string MainText, string LinkText, RefreshHandler LinkClicked, VisibilityChangedHandler ShowNextTimeChanged, bool errorMode, bool forceRemove) {
            InitializeComponent();
            MouseDown += OnFormMouseDown;
            this.LinkClicked += LinkClicked;
            this.ShowNextTimeChanged += ShowNextTimeChanged;
            Font = ThemeManager.Instance.ThemeState.DefaultFont;
            ThemeManager.Instance.AddThemeHandler(ApplyTheme);
            ShowContent(HeaderText, MainText, LinkText, LinkClicked, ShowNextTimeChanged, errorMode, forceRemove);
            UpdateShowNextTimeText();
        }
        public void UpdateShowNextTimeText() {
            chShowNextTime.Text = ThemeManager.Instance.LookupText("AdvancedToolTipInfo.chShowNextTime.Text");
        }
        /// <summary>
        /// The form height is built from the bottom of the lowest visible control plus a 5 px
        /// margin; for example, main text at Y 26 and 16 high gives 47, a link then sits at Y 47
        /// and gives 68, and the check box adds 16 + 5 for 89. The parameter names hide the events,
        /// so only ShowNextTimeChanged's presence matters here; the handlers themselves are
        /// attached in the constructor.
        /// </summary>
        public void ShowContent(string HeaderText, string MainText, string LinkText, RefreshHandler LinkClicked, VisibilityChangedHandler ShowNextTimeChanged, bool errorMode, bool forceRemove) {
            labelHeader.Text = HeaderText;
            labelMainText.Text = MainText;
            if (string.IsNullOrEmpty(LinkText)) {
                Height = labelMainText.Height + 5 + labelMainText.Location.Y;
            }
            else {
                labelLink.Visible = true;
                labelLink.Text = LinkText;
                labelLink.Location = new Point(8, labelMainText.Height + 5 + labelMainText.Location.Y);
                Height = labelLink.Height + 5 + labelLink.Location.Y;
            }
            if (ShowNextTimeChanged != null) {
                chShowNextTime.Visible = true;
                // The comparison is always true inside this branch, so the box always starts
                // checked.
                chShowNextTime.Checked = ShowNextTimeChanged != null;
                chShowNextTime.CheckedChanged += OnShowNextTimeCheckedChanged;
                if (string.IsNullOrEmpty(LinkText)) {
                    chShowNextTime.Location = new Point(chShowNextTime.Location.X, labelMainText.Location.Y + labelMainText.Height + 5);
                }
                else {
                    chShowNextTime.Location = new Point(chShowNextTime.Location.X, labelLink.Location.Y + labelLink.Height + 5);
                }
                Height += chShowNextTime.Height + 5;
            }
            // The modes are stored before any click can happen, because OnFormMouseDown reads
            // them.
            isErrorMode = errorMode;
            isForceRemove = forceRemove;
            ApplyTheme();
            Refresh();
        }
        protected override void Dispose(bool disposing) {
            // Without removing the handler, the theme manager would keep calling ApplyTheme on a
            // disposed form.
            ThemeManager.Instance.RemoveThemeHandler(ApplyTheme);
            base.Dispose(disposing);
        }
        private void ApplyTheme() {
            BackColor = ThemeManager.Instance.ActiveTheme.Colors.Window_BackgroundColor;
            labelHeader.CustomForeColor = ThemeManager.Instance.ActiveTheme.Colors.AdvancedToolTipInfo_Label_HeaderTextColor;
            labelHeader.CustomShadowColor = ThemeManager.Instance.ActiveTheme.Colors.AdvancedToolTipInfo_Header_TextShadowColor;
            labelMainText.CustomForeColor = ThemeManager.Instance.ActiveTheme.Colors.AdvancedToolTipInfo_Label_MainTextColor;
            labelLink.ResetActiveLinkColor();
            labelLink.LinkColor = ThemeManager.Instance.ActiveTheme.Colors.LinkColor;
        }
        private void InitializeComponent() {
            labelHeader = new AdvancedLabel();
            labelMainText = new AdvancedLabel();
            labelLink = new BrandingLinkLabel();
            chShowNextTime = new AdvancedCheckBox();
            SuspendLayout();
            labelHeader.AutoSize = false;
            labelHeader.Location = new Point(8, 3);
            labelHeader.Name = "labelHeader";
            labelHeader.Size = new Size(122, 16);
            labelHeader.TabIndex = 1;
            labelHeader.MouseDown += OnFormMouseDown;
            labelLink.AutoSize = false;
            labelLink.Location = new Point(8, 0);
            labelLink.Name = "labelLink";
            labelLink.Size = new Size(122, 16);
            labelLink.TabIndex = 1;
            labelLink.Visible = false;
            labelLink.LinkClicked += OnLinkLabelClicked;
            labelMainText.AutoSize = true;
            labelMainText.MaximumSize = new Size(122, 400);
            labelMainText.MinimumSize = new Size(122, 16);
            labelMainText.Location = new Point(8, 26);
            labelMainText.Name = "labelMainText";
            labelMainText.WordWrap = true;
            labelMainText.Size = new Size(122, 16);
            labelMainText.TabIndex = 1;
            labelMainText.MouseDown += OnFormMouseDown;
            chShowNextTime.AutoSize = false;
            chShowNextTime.Location = new Point(8, 26);
            chShowNextTime.Name = "chShowNextTime";
            chShowNextTime.Text = "Show next time";
            chShowNextTime.Size = new Size(122, 16);
            chShowNextTime.TabIndex = 2;
            chShowNextTime.Visible = false;
            AutoScaleMode = AutoScaleMode.None;
            Text = "OpaqueForm";
            Controls.Add(labelMainText);
            Controls.Add(labelHeader);
            Controls.Add(labelLink);
            Controls.Add(chShowNextTime);
            ClientSize = new Size(142, 40);
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.None;
            Name = "OpaqueForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            ResumeLayout(false);
        }
        public void RecreateWindowHandle() {
            RecreateHandle();
        }
        protected override void OnPaintBackground(PaintEventArgs e) {
            base.OnPaintBackground(e);
            // Draws a top edge line at y 0 and a bottom edge line at Height - 1 on top of the
            // normal background.
            e.Graphics.DrawLine(ThemeManager.Instance.ActiveTheme.Brushes.ToolTipInfoTopLinePen, 0, 0, Width, 0);
            e.Graphics.DrawLine(ThemeManager.Instance.ActiveTheme.Brushes.ToolTipInfoBottomLinePen, 0, Height - 1, Width, Height - 1);
        }
        private void OnLinkLabelClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            if (LinkClicked != null) {
                LinkClicked();
            }
            // After the caller's handler runs, the click is treated like a mouse down on the form,
            // so the same close or reposition rule applies.
            OnFormMouseDown(this, new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0));
        }
        private void OnFormMouseDown(object sender, MouseEventArgs e) {
            // Outside error mode, or when removal is forced, a click closes the owner first and
            // then this form; an error popup stays and only repositions.
            if (!isErrorMode || isForceRemove) {
                Owner.Close();
                Close();
            }
            else if (Owner is InfoPopupForm) {
                ((InfoPopupForm)Owner).RepositionNow();
            }
        }
        private void OnShowNextTimeCheckedChanged(object sender, EventArgs e) {
            if (ShowNextTimeChanged != null) {
                ShowNextTimeChanged(chShowNextTime.Checked);
            }
        }
    }
}
