/*
 * Shows small semi-transparent popup forms that list label/value rows or a single message, and
 * keeps every open popup in one static list shared by all instances. ShowPopup and ShowMessage
 * build a form, fill it through Populate or SetMessage, place it with PositionScreen, add it to
 * OpenScreens and subscribe OnScreenClosed so it leaves the list when closed. Adding past
 * MaxVisibleScreens closes or drops the oldest entry. Mouse handlers on the form and its child
 * controls let the user drag it by any surface and close it by double-click, and Escape or Enter
 * also close it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using TradeCommon.Runtime;
using BrokerModels;
using AppPaths;
using Forms2;
using App.Grid;
using ControlLayout;
using TalnoNor.Workspaces;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading;
using MessageType = App.ConnectionSetup.MessageFormType;
using EventAndPropHelper = OrderTypes.LogEntry;
using BrushLibrary = ChartStyles.BrushCache;
using LabelUtil = Localization.Localizer;
using ContentPanel = Controls2.ContentPanel;

namespace App.ConnectionSetup
{
    /// <summary>
    /// Class for confirmation screen.
    /// </summary>
    public class ConfirmationScreen : AdvancedForm
    {
        /// <summary>
        /// Holds the same array object passed to Populate, so the cleaned label and value strings
        /// written back into it also change the caller's rows.
        /// </summary>
        private string[][] screenData;

        /// <summary>
        /// Disposed in Dispose only when it is not null.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// Parent of both controlsTable and messageLabel, docked to the top of mainPanel and
        /// auto-sized to whichever of them it still holds.
        /// </summary>
        private AdvancedControls.AdvancedPanel panel1;
        /// <summary>
        /// Two-column grid built by Populate: labels go in column 0 and values in column 1, and
        /// ThemeChanged recolors only the column 1 labels.
        /// </summary>
        private TableLayoutPanel controlsTable;
        /// <summary>
        /// Outer auto-sized container whose height PositionScreen reads to set the form's height.
        /// </summary>
        private ContentPanel mainPanel;
        /// <summary>
        /// Hidden until SetMessage fills and shows it.
        /// </summary>
        private AdvancedLabel messageLabel;

        /// <summary>
        /// Variable for storing how many screens to show at a time
        /// </summary>
        public static int MaxVisibleScreens = 20;
        /// <summary>
        /// List of screens of this type
        /// </summary>
        public static List<ConfirmationScreen> OpenScreens = new List<ConfirmationScreen>();



        /// <summary>
        /// Constructor
        /// </summary>
        public ConfirmationScreen() : base(false)

        {
            // Must run first, because the event wiring and ThemeChanged below use the controls it
            // creates.
            InitializeComponent();

            isDrawCaptionSeparator = true;
            DrawThemeFooter = false;

            MaximizeBox = false;
            MinimizeBox = true;

            // Child controls receive their own mouse events instead of the form, so each one gets
            // the drag, activate and close handlers; pressing on any of them drags the whole
            // popup.
            panel1.MouseDown += new MouseEventHandler(OnControlMouseDown);
            panel1.MouseMove += new MouseEventHandler(OnControlMouseMove);
            panel1.MouseDoubleClick += OnControlMouseDoubleClick;

            controlsTable.MouseDown += new MouseEventHandler(OnControlMouseDown);
            controlsTable.MouseMove += new MouseEventHandler(OnControlMouseMove);
            controlsTable.MouseDoubleClick += OnControlMouseDoubleClick;

            mainPanel.MouseDown += new MouseEventHandler(OnControlMouseDown);
            mainPanel.MouseMove += new MouseEventHandler(OnControlMouseMove);
            mainPanel.MouseDoubleClick += OnControlMouseDoubleClick;

            // messageLabel gets no double-click handler, so double-clicking the message text does
            // not close the form through OnControlMouseDoubleClick.
            messageLabel.MouseDown += new MouseEventHandler(OnControlMouseDown);
            messageLabel.MouseMove += new MouseEventHandler(OnControlMouseMove);

            // Applies theme colors once the controls exist.
            ThemeChanged();
        }

        /// <summary>
        /// Main method for constructing and showing the screen
        /// </summary>
        /// <param name="title"></param>
        /// <param name="time"></param>
        /// <param name="data"></param>
        /// <param name="sesSettings"></param>
        /// <param name="dataCache"></param>
        /// <param name="reportIns"></param>
        public static void ShowPopup(string title, object time, string[][] data,
                                                            SessionSettings sesSettings,
                                                            TradeHistory.DataCache2 dataCache,
                                                            IInstrument reportIns,
                                                            bool isTradeEvent = false)

        {
            // When called off the UI thread, the same call is posted through BeginInvoke and this
            // call returns at once, so the popup does not exist yet when the caller resumes.
            if ((UiHelper.MainInvokeControl != null) && UiHelper.MainInvokeControl.InvokeRequired)
            {
                UiHelper.MainInvokeControl.BeginInvoke(
                    new ShowPopupHandler(ShowPopup),
                    title, time, data, sesSettings, dataCache, reportIns, isTradeEvent);
                return;
            }

            ConfirmationScreen scr;

            // A trade event builds the ShowNextTimePanel subclass; every other call builds a plain
            // ConfirmationScreen.
            if (isTradeEvent)
                scr = new ShowNextTimePanel();
            else
                scr = new ConfirmationScreen();

            // Populate runs before PositionScreen because positioning reads mainPanel.Height,
            // which is only final after Populate lays out the rows.
            scr.Populate(title, time, data, sesSettings, dataCache, reportIns);

            // The new screen is not in OpenScreens yet, so the cascade is measured from the
            // screens that were already open.
            PositionScreen(scr);

            // Only one entry is removed per add. With the limit at 20, adding the 21st closes
            // index 0 when it is visible (its FormClosed handler then removes it from the list),
            // or simply removes it when it is hidden.
            OpenScreens.Add(scr);
            if (OpenScreens.Count > MaxVisibleScreens)
            {
                if (OpenScreens[0].Visible == true)
                    OpenScreens[0].Close();
                else
                    OpenScreens.RemoveAt(0);
            }

            scr.FormClosed += new FormClosedEventHandler(OnScreenClosed);
            scr.Show();

            // Here Owner is assigned after Show; ShowMessage assigns it before Show.
            scr.Owner = WorkspaceManager.Instance.ActiveWorkspace.HostForm;
        }


        /// <summary>
        /// Finds a good place for the screen and sets the location
        /// </summary>
        /// <param name="scr"></param>
        internal static void PositionScreen(ConfirmationScreen scr)

        {
            // The default spot is one third across and one third down the monitor that holds the
            // main form, e.g. (640, 360) on a 1920x1080 monitor at the origin.
            Screen asc = Screen.FromHandle(MainForm.Instance.Handle);
            int x = asc.Bounds.X + (asc.Bounds.Width / 3);
            int y = asc.Bounds.Y + (asc.Bounds.Height / 3);

            if (OpenScreens.Count > 0)
            {
                int minTopX = asc.WorkingArea.X;//working area doesn't consider toolbar
                // Walks from the newest screen to the oldest, skips any whose left edge is left of
                // the working area, and cascades 20 px right and down from the first one whose
                // right edge fits on the monitor.
                for (int i = (OpenScreens.Count - 1); i >= 0; i--)
                {
                    if (OpenScreens[i].Location.X < minTopX)
                    {
                        continue;
                    }
                    if (asc.Bounds.Right >= (OpenScreens[i].Location.X + OpenScreens[i].Width))
                    {
                        x = OpenScreens[i].Location.X + 20;
                        y = OpenScreens[i].Location.Y + 20;
                        break;
                    }
                }
            }
            // Clamps the position so a 350 by 270 px area stays on the monitor; with a right edge
            // of 1920, x = 1600 becomes 1570.
            if ((x + 350) > asc.Bounds.Right)
            {
                x = asc.Bounds.Right - 350;
            }
            if (y + 270 > asc.Bounds.Bottom)
            {
                y = asc.Bounds.Bottom - 270;
            }

            // Keeps the form's width and sets its height to mainPanel's height plus 27.
            scr.SetBounds(x, y, scr.Width, (scr.mainPanel.Height + 27));
        }


        /// <summary>
        /// Method for constructing and showing the confirmationscreen
        /// </summary>
        /// <param name="title"></param>
        /// <param name="text"></param>
        /// <param name="messageTypeScreen"></param>
        /// <param name="isTradeEvent">this parameter tells ConfirmationScreen that it's being called from the DealTicket</param>
        /// <returns></returns>
        public static ConfirmationScreen ShowMessage(string title, string text, MessageType messageTypeScreen = MessageType.Information, bool isTradeEvent = false)

        {
            // Unlike ShowPopup this does not switch to the UI thread, so it must be called on the
            // thread that owns the forms.
            ConfirmationScreen scr;

            if (isTradeEvent)
                scr = new ShowNextTimePanel();
            else
                scr = new ConfirmationScreen();

            // Fills the message before PositionScreen so the layout is final when the height is
            // read.
            scr.SetMessage(title, text, messageTypeScreen);

            PositionScreen(scr);

            OpenScreens.Add(scr);
            if (OpenScreens.Count > MaxVisibleScreens)
            {
                if (OpenScreens[0].Visible == true)
                    OpenScreens[0].Close();
                else
                    OpenScreens.RemoveAt(0);
            }

            scr.FormClosed += new FormClosedEventHandler(OnScreenClosed);

            scr.Owner = WorkspaceManager.Instance.ActiveWorkspace.HostForm;
            // ShowWithoutActivation is true, so BringToFront only raises the popup without taking
            // focus from the current window.
            scr.Show();
            scr.BringToFront();

            return scr;
        }


        /// <param name="title"></param>
        /// <param name="time"></param>
        /// <param name="data"></param>
        /// <param name="sesSettings"></param>
        /// <param name="dataCache"></param>
        /// <param name="reportIns"></param>
        public void Populate(string title, object time, string[][] data,
                                            SessionSettings sesSettings,
                                            TradeHistory.DataCache2 dataCache,
                                            IInstrument reportIns)

        {
            // Runs on the raw rows and the instrument before any row is read for display.
            EventAndPropHelper.PopulateAppPropertiesRoomToCompare(data, sesSettings, reportIns);

            // One slot pair per input row. Rows that are skipped keep null here, and the copy-back
            // below writes those nulls into the caller's rows.
            string[,] strngData = new string[data.Length, 2];

            screenData = data;

            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Text = global::Charting.Localization2.Translate(title);

            // Layout is suspended while rows are rebuilt, and earlier rows and row styles are
            // cleared, so repeated calls do not pile up rows.
            controlsTable.SuspendLayout();
            controlsTable.Controls.Clear();
            controlsTable.RowCount = 0;
            controlsTable.RowStyles.Clear();
            controlsTable.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);

            // With exactly one row only its second element is shown, as one auto-sized label, and
            // the first element is not displayed. This branch is outside the try block, so a row
            // shorter than two elements throws to the caller. An empty array goes to the else
            // branch and adds nothing.
            if (data.Length == 1)
            {
                const int isinString = 0;

                controlsTable.ColumnCount = 0;
                controlsTable.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                controlsTable.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize, 1000f));
                controlsTable.MaximumSize = new Size(controlsTable.Width, 700);

                AdvancedLabel lbl = new AdvancedLabel();
                string dataString = data[isinString][1];
                lbl.Text = dataString;
                lbl.TextAlign = ContentAlignment.MiddleLeft;
                lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                lbl.Padding = new Padding(0, 0, 0, 0);
                lbl.Margin = new Padding(3, 0, 3, 0);
                lbl.AutoSize = true;
                controlsTable.Controls.Add(lbl);
                // Cell rows come from the count of row styles added so far, so each shown row
                // lands on the style added for it.
                controlsTable.SetCellPosition(lbl, new TableLayoutPanelCellPosition(0, controlsTable.RowStyles.Count - 1));
                lbl.MouseDown += new MouseEventHandler(OnControlMouseDown);
                lbl.MouseMove += new MouseEventHandler(OnControlMouseMove);
                lbl.MouseDoubleClick += OnControlMouseDoubleClick;
                lbl.Height = lbl.Font.Height + 5;
                lbl.AutoEllipsis = true;
            }
            else

            {
                try
                {
                    IInstrument engine = EventAndPropHelper.FindInstrument(data);

                    for (int countOne = 0; countOne < data.Length; countOne++)
                    {
                        // A row is skipped when its key translates to "#hidden#" in English under
                        // the AdditionalProperty prefix, or when LabelUtil reports it hidden.
                        if (global::Charting.Localization2.TranslateIn("AdditionalProperty." + data[countOne][0], "en") == "#hidden#")
                            continue;

                        if (LabelUtil.IsHidden(data[countOne][0]))
                            continue;

                        // The row style is added before FormatRow's result is checked, so a row
                        // that formats to an empty list still leaves an empty table row.
                        if (countOne != (data.Length - 1))
                            controlsTable.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                        else
                            controlsTable.RowStyles.Add(new RowStyle(SizeType.AutoSize, this.Font.Height));

                        // The first returned item becomes the left label and the second the right
                        // label; a one-item result gives an empty value.
                        IList<string> dataFilter = EventAndPropHelper.FormatRow(data[countOne], engine);

                        if (dataFilter.Count == 0)
                            continue;
                        // General label on left
                        AdvancedLabel lbl = new AdvancedLabel();
                        string data1 = dataFilter.Count > 0 ? dataFilter[0] : string.Empty;
                        // The stored key drops trailing colons while the label keeps them, e.g.
                        // "Price:" is shown as "Price:" but stored as "Price".
                        strngData[countOne, 0] = data1.TrimEnd(':');
                        lbl.Text = data1;
                        lbl.TextAlign = ContentAlignment.TopLeft;
                        lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                        lbl.Padding = new Padding(0, 13, 0, 0);
                        lbl.Margin = new Padding(3, 0, 3, 0);
                        lbl.AutoSize = true;
                        lbl.CustomForeColor = ThemeManager.GetInstance().ActiveTheme.Colors.ConfirmationScreen_LabelForegroundColor;
                        controlsTable.Controls.Add(lbl);
                        controlsTable.SetCellPosition(lbl, new TableLayoutPanelCellPosition(0, controlsTable.RowStyles.Count - 1));
                        lbl.MouseDown += new MouseEventHandler(OnControlMouseDown);
                        lbl.MouseMove += new MouseEventHandler(OnControlMouseMove);
                        lbl.MouseDoubleClick += OnControlMouseDoubleClick;
                        lbl.Height = lbl.Font.Height + 5;
                        lbl.AutoEllipsis = false;
                        lbl.AntiAlias = false;
                        lbl.WordWrap = true;
                        //label on right
                        lbl = new AdvancedLabel();
                        lbl.AutoSize = true;
                        string data2 = dataFilter.Count > 1 ? dataFilter[1] : string.Empty;
                        // The value is stored and shown without leading whitespace; the
                        // null-conditional keeps a null item from throwing.
                        strngData[countOne, 1] = lbl.Text = data2?.TrimStart();
                        lbl.UseCorrectAutoSize = true;
                        lbl.TextAlign = ContentAlignment.TopLeft;
                        lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                        lbl.MinimumSize = new Size(60, lbl.Font.Height + 5);
                        lbl.Padding = new Padding(0, 13, 0, 0);
                        lbl.Margin = new Padding(3, 0, 3, 0);
                        controlsTable.Controls.Add(lbl);
                        controlsTable.SetCellPosition(lbl, new TableLayoutPanelCellPosition(1, controlsTable.RowStyles.Count - 1));
                        lbl.MouseDown += new MouseEventHandler(OnControlMouseDown);
                        lbl.MouseMove += new MouseEventHandler(OnControlMouseMove);
                        lbl.MouseDoubleClick += OnControlMouseDoubleClick;
                        // Caps the value label at 200 by 400 px so long values wrap instead of
                        // widening the fixed-width table.
                        lbl.MaximumSize = new Size(200, 400);
                        lbl.CustomForeColor = ThemeManager.GetInstance().ActiveTheme.Colors.ConfirmationScreen_ContentForegroundColor;
                        lbl.CustomShadowColor = ThemeManager.GetInstance().ActiveTheme.Colors.ContentShadowColor;
                    }

                    // Overwrites each caller row's first two cells with the cleaned strings. An
                    // exception earlier in the try skips this copy, keeps the rows built so far,
                    // and is only logged.
                    for (int countTwo = 0; countTwo < screenData.Length; countTwo++)
                    {
                        screenData[countTwo][0] = strngData[countTwo, 0];
                        screenData[countTwo][1] = strngData[countTwo, 1];
                    }
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex, "ConfirmationScreen::Populate");
                }
            }

            // Layout resumes and runs before ThemeChanged so the new labels have their final sizes
            // and are recolored with the rest.
            controlsTable.ResumeLayout();

            PerformLayout();

            ThemeChanged();
        }

        /// <summary>
        /// Method to show the screen
        /// </summary>
        /// <param name="title"></param>
        /// <param name="text"></param>
        /// <param name="messageTypeScreen"></param>
        public void SetMessage(string title, string text, MessageType messageTypeScreen)

        {
            title = global::Charting.Localization2.Translate(title);

            this.Text = title;

            FormBorderStyle = FormBorderStyle.FixedSingle;

            // The table is hidden and also removed from panel1, so the auto-sized panel is sized
            // by the message label alone; a later Populate on the same instance fills a table that
            // is no longer shown.
            controlsTable.Visible = false;
            messageLabel.Text = text;

            messageLabel.Visible = true;
            messageLabel.CustomForeColor = ThemeManager.GetInstance().ActiveTheme.Colors.ConfirmationScreen_ContentForegroundColor;
            panel1.Controls.Remove(controlsTable);

            // Keeps the message form at least 349 px wide so the fixed 300 px message label fits.
            mainPanel.MinimumSize = new Size(346, 0);
            this.MinimumSize = new Size(349, 0);

            PerformLayout();
        }

        /// <summary>
        /// Overridden method to apply theme
        /// </summary>
        public override void ThemeChanged()

        {

            // The base theme runs first, and the brush and pen set below replace whatever it set
            // for the caption.
            base.ThemeChanged();

            ThemeColors _tec = ThemeManager.GetInstance().ActiveTheme.Colors;

            // Brushes and pens come from the shared cache keyed by color, so they are looked up
            // each time instead of being created here.
            CustomForgroundBrush = BrushLibrary.GetBrush(_tec.ConfirmationScreen_HeaderForegroundColor);
            captionSeparatorPen = BrushLibrary.GetPen(_tec.ConfirmationScreen_HeaderForegroundColor);

            Color shared = _tec.ConfirmationScreen_BackgroundColor;

            messageLabel.BackColor = shared;
            controlsTable.BackColor = shared;
            panel1.BackColor = shared;

            // One background color is applied to the form and all its panels so no band of another
            // color shows between them.
            controlsTable.BackColor = panel1.BackColor = this.BackColor = messageLabel.CustomBackColor = shared;

            mainPanel.BackColor = shared;
            messageLabel.CustomForeColor = _tec.ConfirmationScreen_ContentForegroundColor;

            // Only column 1 labels are recolored here; column 0 labels keep the label color set
            // when Populate created them.
            foreach (Control ctrl in controlsTable.Controls)
            {
                if (ctrl is AdvancedLabel && controlsTable.GetColumn(ctrl) == 1)
                {
                    ((AdvancedLabel)ctrl).CustomForeColor = _tec.ConfirmationScreen_ContentForegroundColor;
                    ((AdvancedLabel)ctrl).CustomShadowColor = _tec.ContentShadowColor;
                    ((AdvancedLabel)ctrl).CustomBackColor = shared;
                }
            }
        }

        /// <summary>
        /// event to handle mouse down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnControlMouseDown(object sender, MouseEventArgs e)

        {
            // Because the popup opens without activation, a press on it activates it explicitly.
            BringToFront();
            // Capture is released so the WM_NCLBUTTONDOWN sent on the next move is handled by
            // Windows' own window-move loop.
            Activate();
            ((Control)sender).Capture = false;
        }

        /// <summary>
        /// event to dragging the screen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnControlMouseMove(object sender, MouseEventArgs e)

        {
            // While the left button is held, the form is sent a non-client button-down with
            // hit-test 2 (HTCAPTION), so Windows drags the window as if its title bar were
            // pressed.
            if (e.Button == MouseButtons.Left)
            {
                NativeMethods.SendMessage(this.Handle, 0xA1/*WM_NCLBUTTONDOWN*/, 2, 0);
            }
        }

        /// <summary>
        /// event handler to close the screen if mouse double clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnControlMouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Closing raises FormClosed, which removes the popup from OpenScreens.
            Close();
        }

        /// <summary>
        /// Drags the screen while the left mouse button is pressed
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Same drag as OnControlMouseMove, for presses on the form's own surface outside the
            // child controls.
            if (e.Button == MouseButtons.Left)
            {
                NativeMethods.SendMessage(this.Handle, 0xA1/*WM_NCLBUTTONDOWN*/, 2, 0);
            }

            base.OnMouseMove(e);
        }


        /// <summary>
        /// method to close and remove the screen from the list of screens
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnScreenClosed(object sender, FormClosedEventArgs e)
        {
            // Only ConfirmationScreen senders, including ShowNextTimePanel, are handled; any other
            // sender is ignored.
            if ((sender is ConfirmationScreen) == false)
                return;

            // The handler is unsubscribed with a new delegate, which works because delegates to
            // the same static method compare equal.
            if (OpenScreens.Contains(sender as ConfirmationScreen))
                OpenScreens.Remove(sender as ConfirmationScreen);

            (sender as ConfirmationScreen).FormClosed -= new FormClosedEventHandler(OnScreenClosed);
        }

        /// <summary>
        /// method to bring all the screens to work area
        /// </summary>
        public static void RefreshOwners()

        {
            // Visible popups get the current workspace's host form as owner and are raised; hidden
            // ones keep their old owner.
            for (int i = 0; i < OpenScreens.Count; i++)
            {
                if (OpenScreens[i].Visible == true)
                {
                    OpenScreens[i].Owner = WorkspaceManager.Instance.ActiveWorkspace.HostForm;
                    OpenScreens[i].BringToFront();
                }
            }
        }

        protected override bool ShowWithoutActivation
        {
            get
            {
                // Popups open without taking keyboard focus from the window in use.
                return true;
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Opacity is set after the base OnShown, leaving the popup 80 percent opaque.
            this.Opacity = 0.8;
        }

        /// <summary>
        /// method to handle screen close keypress
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // KeyPreview is true, so the form sees Escape or Enter even when a child control has
            // focus.
            if ((e.KeyCode == Keys.Escape) || (e.KeyCode == Keys.Return))
                Close();
        }

        /// <summary>
        /// overridden dispose function
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the control tree mainPanel, then panel1, then controlsTable and messageLabel.
        /// Populate clears the six fixed row styles set here but leaves the 40/60 percent column
        /// styles in place.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainPanel = new ContentPanel();
            this.panel1 = new AdvancedControls.AdvancedPanel();
            this.controlsTable = new TableLayoutPanel();
            this.messageLabel = new AdvancedLabel();
            this.mainPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.AutoSize = true;
            this.mainPanel.BackColor = Color.FromArgb(249, 255, 255);
            this.mainPanel.CustomBorderColor = Color.Empty;
            this.mainPanel.Controls.Add(this.panel1);
            this.mainPanel.Location = new Point(1, 30);
            this.mainPanel.MinimumSize = new Size(349, 0);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Padding = new Padding(9, 0, 0, 0);
            this.mainPanel.Size = new Size(349, 80);
            this.mainPanel.TabIndex = 26;
            // 
            // panel1
            // 
            this.panel1.AutoSize = true;
            this.panel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.panel1.BackColor = Color.White;
            this.panel1.BackgroundImageLayout = ImageLayout.Stretch;
            this.panel1.Controls.Add(this.controlsTable);
            this.panel1.Controls.Add(this.messageLabel);
            this.panel1.Dock = DockStyle.Top;
            this.panel1.Location = new Point(20, 2);
            this.panel1.Margin = new Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(306, 32);
            this.panel1.TabIndex = 21;
            // 
            // controlsTable
            // 
            this.controlsTable.AutoSize = true;
            this.controlsTable.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.controlsTable.BackColor = Color.Transparent;
            this.controlsTable.ColumnCount = 2;
            this.controlsTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40F));
            this.controlsTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 60F));
            this.controlsTable.Location = new Point(1, 5);
            this.controlsTable.MaximumSize = new Size(315, 1000);
            this.controlsTable.MinimumSize = new Size(315, 0);
            this.controlsTable.Padding = new Padding(0, 20, 0, 0);
            this.controlsTable.Name = "controlsTable";
            this.controlsTable.RowCount = 1;
            this.controlsTable.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.controlsTable.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.controlsTable.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.controlsTable.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.controlsTable.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.controlsTable.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.controlsTable.Size = new Size(305, 20);
            this.controlsTable.TabIndex = 0;
            // 
            // messageLabel
            // 
            this.messageLabel.AutoSize = true;
            this.messageLabel.BackColor = Color.Transparent;
            this.messageLabel.CustomBackColor = Color.Empty;
            this.messageLabel.CustomForeColor = Color.Empty;
            this.messageLabel.ForeColor = Color.FromArgb(64, 64, 64);
            this.messageLabel.Location = new Point(7, 2);
            this.messageLabel.Margin = new Padding(0);
            this.messageLabel.MaximumSize = new Size(300, 0);
            this.messageLabel.MinimumSize = new Size(300, 30);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.RightToLeft = RightToLeft.No;
            this.messageLabel.Size = new Size(300, 30);
            this.messageLabel.TabIndex = 1;
            this.messageLabel.Text = "sdfs sdfs";
            this.messageLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.messageLabel.TextAlignment = StringAlignment.Center;
            this.messageLabel.TextLineAlignment = StringAlignment.Center;
            this.messageLabel.Visible = false;
            // 
            // ConfirmationScreen
            // 
            this.ClientSize = new Size(335, 542);
            this.Controls.Add(this.mainPanel);
            this.DoubleBuffered = true;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MaximumSize = new Size(351, 1200);
            this.MinimumSize = new Size(351, 100);
            this.Name = "ConfirmationScreen";
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Deal Ticket";
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
