namespace RssManagement {
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using com.TalnoNor.Trading.controls.AdvancedStyle;
    using ck;
    using AppContext2;
    using AppSettings;
    using Localization;
    using Theming;
    using NetTrader;
    using Panels;
    
    /// <summary>
    /// Workspace form.
    /// </summary>
    [ControlName("WorkSpaceForm")]
    public partial class WorkspaceForm : Form, IThemeAware, IContentControl {
        #region Properties
        
        /// <summary>
        /// Unique identifier of workspace
        /// </summary>
        public string Guid { get; private set; }
        
        public bool IsPinned {
            get { return isPinned; }
            set { isPinned = value; }
        }
        
        /// <summary>
        /// Is workspace form floating outside of the main form.
        /// </summary>
        public bool IsFloating {
            get { return isFloating; }
            set {
                isFloating = value;
                IsDimmed = false;
                
                if (isFloating == true) {
                    // Floating
                    FormBorderStyle = FormBorderStyle.Sizable;
                    ShowInTaskbar = true;
                    Owner = null;
                    
                    // Calculate bounds
                    var owner = MainForm.Instance;
                    Rectangle ownerBounds = owner.WindowState != FormWindowState.Minimized
                        ? owner.Bounds
                        : Screen.PrimaryScreen.WorkingArea;
                    ownerBounds.Inflate(-150, -200);
                    viewWorkspace.Window.Bounds = ownerBounds;
                    
                    wrkNameLabel.Text = viewWorkspace.Name;
                } else {
                    // Docked
                    if (WindowState != FormWindowState.Normal) {
                        WindowState = FormWindowState.Normal;
                    }
                    FormBorderStyle = FormBorderStyle.None;
                    ShowInTaskbar = false;
                    Owner = MainForm.Instance;
                }
                
                // Controls visibility
                wrkOperationsPanel.Visible = value;
                
                // Form switches
                MainForm.Instance.LayoutChildBounds();
            }
        }
        
        /// <summary>
        /// Is workspace forms currently locked.
        /// </summary>
        public bool IsLocked {
            get { return isLocked; }
            set {
                isLocked = value;
                
                wrkLockBI.Text = isLocked ? Localizer.GetString("workspace.Unlock") : Localizer.GetString("workspace.Lock"); 

                if (isLocked) {
                    wrkLockBI.Tooltip = Localizer.GetString("workspace.Unlock.tooltip");
                    wrkLockBI.Image = Localizer.GetImage("resources.main.wrkLock.png");
                } else {
                    wrkLockBI.Tooltip = Localizer.GetString("workspace.Lock.tooltip");
                    wrkLockBI.Tooltip = Localizer.GetString("workspace.Lock.tooltip");
                    wrkLockBI.Image = Localizer.GetImage("resources.main.wrkUnlock.png");
                }
            }
        }
        
        /// <summary>
        /// Forces the form to redraw.
        /// </summary>
        public bool NeedsRedraw {
            get { return needsRedraw; }
            set {
                needsRedraw = value;
                Update();
            }
        }
        
        /// <summary>
        /// Is workspace currently dragged.
        /// </summary>
        public bool IsDimmed {
            get { return isDimmed; }
            set {
                if (isDimmed != value) {
                    isDimmed = value;
                    if (isDimmed == true) {
                        // if it was Dragged
                        dragStartBounds = Bounds;
                        Opacity = 0.5;
                    } else {
                        // Dropped
                        Opacity = 1;
                    }
                }
            }
        }
        
        #endregion
        #region Constructor
        
        public WorkspaceForm(Workspace wrk, WorkspaceRegistry manager)
                : this() {
            
            viewWorkspace = wrk;
            workspaceManager = manager;
            
            if (viewWorkspace.IsLocked) {
                wrkLockBI.Tooltip = Localizer.GetString("workspace.Unlock.tooltip");
                wrkLockBI.Image = Localizer.GetImage("resources.main.wrkLock.png");
                wrkLockBI.Text = Localizer.GetString("workspace.Unlock");
            } else {
                wrkLockBI.Tooltip = Localizer.GetString("workspace.Lock.tooltip");
                wrkLockBI.Image = Localizer.GetImage("resources.main.wrkUnlock.png");
                wrkLockBI.Text = Localizer.GetString("workspace.Lock");
            }

            
            wrkAttachBI.Text = Localizer.GetString("workspace.Attach");
        }
        
        
        public WorkspaceForm()
                 {
            
            dragStartBounds = Rectangle.Empty;
            Guid = IdGenerator.NewGuid();
            
            
            // Init
            InitializeComponent();
            KeyPreview = true;
            wrkDockManager.ActiveDocumentChanged
                += OnActiveDocumentChanged;
            
            // Theme
            ApplyTheme();
            
            // Control setting
            panelEx2.TabIndex = 100;
            
            // Form setting
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            wrkOperationsPanel.SendToBack();
            
            // Image for left top buttons
            wrkAttachBI.Image = Localizer.GetImage("resources.main.wrkAttach.png");            

            // tooltips
            wrkAttachBI.Tooltip = Localizer.GetString("workspace.Attach.tooltip");
            wrkNameLabel.Tooltip = Localizer.GetString("workspace.Rename");
            wrkLockBI.Tooltip = "";
            wrkCloneBI.Text = Localizer.GetString("workspace.Clone");
            wrkCloneBI.Tooltip = Localizer.GetString("workspace.Clone.tooltip");
            wrkCloneBI.Image = Localizer.GetImage("resources.Ribbon.tools.instrumentsPortfolio.png");
            
            // Dock manager appearance manager :)
            wrkDockManager.DocumentStyle = DockMode.DockingWindow;
            wrkDockManager.DockLeftPortion = 0.33;
            wrkDockManager.DockRightPortion = 0.33;
            wrkDockManager.DockTopPortion = 0.2;
            
            
            AllowDrop = true;
            ThemeChanged();
        }
        #endregion
        #region Methods
        
        private void OnActiveDocumentChanged(object sender,
                                     EventArgs e) {
            // Refresh the previous and the new active panel
            if (viewWorkspace == null) {
                return;
            }
            
            if (viewWorkspace.ActivePanel != null && viewWorkspace.ActivePanel.ContentHost != null) {
                viewWorkspace.ActivePanel.ContentHost.View.Refresh();
                viewWorkspace.ActivePanel.Refresh();
            }
            viewWorkspace.ActivePanel = wrkDockManager.ActiveDocument as ApplicationPanel;
            if (viewWorkspace.ActivePanel != null && viewWorkspace.ActivePanel.ContentHost != null) {
                viewWorkspace.ActivePanel.ContentHost.View.Refresh();
                viewWorkspace.ActivePanel.Refresh();
            }
        }
        
        protected override void OnHelpRequested(HelpEventArgs hevent) {
            if (String.IsNullOrEmpty(com.TalnoNor.Trading.util.Utils.HelpUrl)) {
                base.OnHelpRequested(hevent);
            }
        }
        
        // Because OnHelpRequested is protected...
        public void ShowHelp(HelpEventArgs hevent) {
            OnHelpRequested(hevent);
        }
        
        private void HandleKeyDown(object sender, KeyEventArgs e) {
        }

        private void HandleKeyPress(object sender, KeyPressEventArgs e) {
        }

        private void HandleKeyUp(object sender, KeyEventArgs e) {
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
            base.OnClosing(e);
            if (preventClose) {
                e.Cancel = true;
            } else if (ClosedByUser == false) {
                e.Cancel = true;
                WorkspaceRegistry.Current2.SetWorkspaceVisible(viewWorkspace, false);
            }
        }
        
        protected override void OnClosed(EventArgs e) {
            base.OnClosed(e);
            
            if (wrkDockManager != null) {
                wrkDockManager.ActiveDocumentChanged
                    -= OnActiveDocumentChanged;
            }
        }
        
        protected override void OnActivated(EventArgs e) {
            base.OnActivated(e);
            if (isFloating && workspaceManager.ActiveWorkspace != viewWorkspace && MainForm.Instance.IsInitialized) {
                workspaceManager.ActiveWorkspace = viewWorkspace;
            }
            if (WorkspaceRegistry.Current2.FullscreenPanel != null) {
                WorkspaceRegistry.Current2.FullscreenPanel.IsFullscreen = false;
            }
            WorkspaceRegistry.Current2.SetActiveForm(this);
            AdvancedForm.IAmActiveForm(this);
        }
        
        protected override void WndProc(ref Message m) {
            if (!IsFloating && m.Msg == 0x0021 && workspaceManager.ActiveWorkspace != viewWorkspace && workspaceManager.ActiveWorkspace != null && workspaceManager.ActiveWorkspace.IsDetached == true) {
                workspaceManager.ActiveWorkspace = viewWorkspace;
            }
            
            if (m.Msg == 274) {
                if (m.WParam.ToInt32() == 61488) {
                    return;
                }
            }
            base.WndProc(ref m);
        }
        
        private void HandleDetach(object sender, EventArgs e) {
            workspaceManager.AttachWorkspace(viewWorkspace);
        }
        
        public void ToggleLock(object sender,
                                     EventArgs e) {
            if (viewWorkspace == null) {
                return;
            }
            viewWorkspace.IsLocked = !viewWorkspace.IsLocked;
            wrkLockBI.Text = viewWorkspace.IsLocked ? Localizer.GetString("workspace.Unlock") : Localizer.GetString("workspace.Lock"); 

            if (viewWorkspace.IsLocked) {
                wrkLockBI.Tooltip = Localizer.GetString("workspace.Unlock.tooltip");
                wrkLockBI.Image =
                    Localizer.GetImage("resources.main.wrkLock.png");

            } else {
                wrkLockBI.Tooltip = Localizer.GetString("workspace.Lock.tooltip");
                wrkLockBI.Image =
                    Localizer.GetImage("resources.main.wrkUnlock.png");
            }
        }
        
        public void HandleClone(object sender,
                                                     EventArgs e) {
            if (viewWorkspace == null) {
                return;
            }
        }
        
        public void HandleAttach(object sender,
                                           EventArgs e) {
            if (viewWorkspace != null && viewWorkspace.IsDetached) {
                workspaceManager.AttachWorkspace(viewWorkspace);
            }
        }
        
        protected override void OnKeyDown(KeyEventArgs e) {
            base.OnKeyDown(e);
            MainForm.ProcessHotkey(viewWorkspace, e, null);
        }
        
        protected override void OnKeyUp(KeyEventArgs e) {
            base.OnKeyUp(e);
            MainForm.ClearHotkeyFlag(e);
        }
        
        public void HandleRename(object sender,
                                    EventArgs e) {
            String result = Dialogs.ShowInputDialog(
                    viewWorkspace.Name,
                    false,
                    Localizer.GetString("workspace.Rename"),
                    Localizer.GetString("workspace.Rename"),
                    null,
                    null,
                    null);
            
            if (!String.IsNullOrEmpty(result)) {
                viewWorkspace.Name = result;
                wrkNameLabel.Text = result;
            }
        }
        
        protected override void OnResize(EventArgs e) {
            base.OnResize(e);
            if (WindowState == FormWindowState.Normal && viewWorkspace != null && viewWorkspace.RememberBounds == true) {
                savedWidth = Width;
                savedHeight = Height;
            }
        }
        
        protected override void OnMove(EventArgs e) {
            base.OnMove(e);
            if (WindowState == FormWindowState.Normal && viewWorkspace != null && viewWorkspace.RememberBounds == true) {
                savedLeft = Left;
                savedTop = Top;
            }
        }

        protected override void OnMouseCaptureChanged(EventArgs e) {
            base.OnMouseCaptureChanged(e);
            if (isDimmed && !isCaptured) {
                HandleAttach(null, null);
            }
        }
        
        private void ApplyTheme() {
            Image background = ThemeManager.Current2().ThemePalette.GetBitmap("e_app_background.gridBg_51x51.png", false);
            wrkDockManager.BackgroundImage = background;
            BackColor = ThemeManager.Current2().ThemePalette.App_WorkspaceForm_BackgroundColor;
            
            wrkDockManager.Theme.Document.TabStrip.SelectedColors.ForeColor = Color.FromArgb(85,85,85);
            wrkDockManager.Theme.Document.TabStrip.NormalColors.ForeColor = Color.FromArgb(80,183,195);

            wrkDockManager.Theme.ToolWindow.BackColor.Color2 =
                ThemeManager.Current2().ThemePalette.App_BackgroundColor;

            wrkDockManager.Theme.ToolWindow.BackColor.Color1 =
                ThemeManager.Current2().ThemePalette.App_BackgroundColor;
            
        }
        
        /// <summary>
        /// Resets theme change
        /// </summary>
        public void ThemeChanged() {
            ApplyTheme();
        }
        
        #endregion
        protected override void Dispose(bool disposing) {
            workspaceManager = null;
            viewWorkspace = null;
            
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        #region Windows Form Designer generated code
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkspaceForm));
            DockTheme _dockTheme1 = new DockTheme();
            ToolWindowColors _toolWindowColors1 = new ToolWindowColors();
            GradientColors _gradientColors1 = new GradientColors();
            ColorScheme _colorScheme1 = new ColorScheme();
            DocumentColors _documentColors1 = new DocumentColors();
            TabStripColors _tabStripColors1 = new TabStripColors();
            ColorScheme _colorScheme2 = new ColorScheme();
            GradientColors _gradientColors2 = new GradientColors();
            ColorScheme _colorScheme3 = new ColorScheme();
            PaneColors _paneColors1 = new PaneColors();
            ColorScheme _colorScheme4 = new ColorScheme();
            ColorScheme _colorScheme5 = new ColorScheme();
            GradientColors _gradientColors3 = new GradientColors();
            ColorScheme _colorScheme6 = new ColorScheme();
            ColorScheme _colorScheme7 = new ColorScheme();
            wrkOperationsPanel = new AppSettings.AdvancedPanel();
            panelEx2 = new AppSettings.AdvancedPanel();
            wrkNameTextBox = new AdvancedTextBox();
            wrkAttachBI = new AdvancedButton();
            wrkLockBI = new AdvancedButton();
            wrkNameLabel = new AdvancedButton();
            wrkCloneBI = new AdvancedButton();
            wrkDockManager = new DockManager();
            wrkOperationsPanel.SuspendLayout();
            panelEx2.SuspendLayout();
            SuspendLayout();
            // 
            // wrkOperationsPanel
            // 
            wrkOperationsPanel.Controls.Add(panelEx2);
            wrkOperationsPanel.Dock = DockStyle.Top;
            wrkOperationsPanel.Location = new Point(0, 0);
            wrkOperationsPanel.Name = "wrkOperationsPanel";
            wrkOperationsPanel.Padding = new Padding(0, 1, 0, 0);
            wrkOperationsPanel.Size = new Size(609, 25);
            wrkOperationsPanel.TabIndex = 53;
            wrkOperationsPanel.Visible = false;            
            // 
            // panelEx2
            // 
            panelEx2.AutoSize = true;
            panelEx2.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panelEx2.Controls.Add(wrkNameTextBox);
            panelEx2.Controls.Add(wrkAttachBI);
            panelEx2.Controls.Add(wrkLockBI);
            panelEx2.Controls.Add(wrkNameLabel);
            panelEx2.Controls.Add(wrkCloneBI);
            panelEx2.Dock = DockStyle.Right;
            panelEx2.Location = new Point(341, 1);
            panelEx2.MaximumSize = new Size(1000, 23);
            panelEx2.Name = "panelEx2";
            panelEx2.Padding = new Padding(3, 0, 10, 1);
            panelEx2.Size = new Size(268, 23);
            panelEx2.TabIndex = 49;            
            // 
            // wrkNameTextBox
            // 
            wrkNameTextBox.BackColor = Color.FromArgb(120, 120, 120);
            wrkNameTextBox.ForeColor = Color.FromArgb(240, 240, 240);
            wrkNameTextBox.Location = new Point(119, 3);
            wrkNameTextBox.Name = "wrkNameTextBox";
            wrkNameTextBox.Size = new Size(76, 18);
            wrkNameTextBox.TabIndex = 4;
            wrkNameTextBox.Text = "new1";
            wrkNameTextBox.Visible = false;            
            // 
            // wrkAttachBI
            // 
            wrkAttachBI.AccessibleRole = AccessibleRole.PushButton;
            wrkAttachBI.AutoSize = true;
            wrkAttachBI.Dock = DockStyle.Left;
            wrkAttachBI.Image = (Image)resources.GetObject("wrkDetachBI.Image");
            wrkAttachBI.ImageFixedSize = new Size(16, 16);
            wrkAttachBI.Location = new Point(202, 0);
            wrkAttachBI.MinimumSize = new Size(0, 22);
            wrkAttachBI.Name = "wrkDetachBI";
            wrkAttachBI.Size = new Size(56, 22);
            wrkAttachBI.SubItemsExpandWidth = 14;
            wrkAttachBI.TabIndex = 1;
            wrkAttachBI.Text = "Attach";
            wrkAttachBI.Click += new EventHandler(HandleAttach);            
            // 
            // wrkLockBI
            // 
            wrkLockBI.AccessibleRole = AccessibleRole.PushButton;
            wrkLockBI.AutoSize = true;
            wrkLockBI.Dock = DockStyle.Left;
            wrkLockBI.Image = (Image)resources.GetObject("wrkLockBI.Image");
            wrkLockBI.ImageFixedSize = new Size(16, 16);
            wrkLockBI.Location = new Point(140, 0);
            wrkLockBI.MinimumSize = new Size(0, 22);
            wrkLockBI.Name = "wrkLockBI";
            wrkLockBI.Size = new Size(62, 22);
            wrkLockBI.SubItemsExpandWidth = 14;
            wrkLockBI.TabIndex = 0;
            wrkLockBI.Text = "Lock";
            wrkLockBI.Click += new EventHandler(ToggleLock);            
            // 
            // wrkNameLabel
            // 
            wrkNameLabel.AccessibleRole = AccessibleRole.PushButton;
            wrkNameLabel.AutoSize = true;
            wrkNameLabel.Dock = DockStyle.Left;
            wrkNameLabel.ImageFixedSize = new Size(16, 16);
            wrkNameLabel.Location = new Point(65, 0);
            wrkNameLabel.MinimumSize = new Size(75, 22);
            wrkNameLabel.Name = "wrkNameLabel";
            wrkNameLabel.Size = new Size(75, 22);
            wrkNameLabel.SubItemsExpandWidth = 14;
            wrkNameLabel.TabIndex = 6;
            wrkNameLabel.Text = "ActiveTrader";
            wrkNameLabel.Click += new EventHandler(HandleRename);            
            // 
            // wrkCloneBI
            // 
            wrkCloneBI.AccessibleRole = AccessibleRole.PushButton;
            wrkCloneBI.AutoSize = true;
            wrkCloneBI.Dock = DockStyle.Left;
            wrkCloneBI.Image = (Image)resources.GetObject("wrkCloneBI.Image");
            wrkCloneBI.ImageFixedSize = new Size(16, 16);
            wrkCloneBI.Location = new Point(3, 0);
            wrkCloneBI.MinimumSize = new Size(0, 22);
            wrkCloneBI.Name = "wrkCloneBI";
            wrkCloneBI.Size = new Size(62, 22);
            wrkCloneBI.SubItemsExpandWidth = 14;
            wrkCloneBI.TabIndex = 0;
            wrkCloneBI.Text = "Clone";
            wrkCloneBI.Tooltip = "Clone workspace";
            wrkCloneBI.Click += new EventHandler(HandleClone);            
            //
            // wrkDockManager
            // 
            wrkDockManager.Dock = DockStyle.Fill;
            wrkDockManager.Placement = DockPlacement.Document;
            wrkDockManager.DocumentStyle = DockMode.DockingMdi;
            wrkDockManager.BackgroundImageLayout = ImageLayout.Center;
            wrkDockManager.Location = new Point(0, 25);
            wrkDockManager.Name = "dockManager";
            wrkDockManager.Size = new Size(609, 407);
            _gradientColors1.Color1 = SystemColors.ControlLight;
            _gradientColors1.Color2 = SystemColors.ControlLight;
            _toolWindowColors1.BackColor = _gradientColors1;
            _colorScheme1.Color1 = SystemColors.Control;
            _colorScheme1.Color2 = SystemColors.Control;
            _colorScheme1.ForeColor = SystemColors.ControlDarkDark;
            _toolWindowColors1.BorderColor = _colorScheme1;
            _dockTheme1.ToolWindow = _toolWindowColors1;
            _colorScheme2.Color1 = SystemColors.ControlLightLight;
            _colorScheme2.Color2 = SystemColors.ControlLightLight;
            _colorScheme2.ForeColor = SystemColors.ControlText;
            _tabStripColors1.NormalColors = _colorScheme2;
            _gradientColors2.Color1 = SystemColors.Control;
            _gradientColors2.Color2 = SystemColors.Control;
            _tabStripColors1.PushedColors = _gradientColors2;
            _colorScheme3.Color1 = SystemColors.ControlLight;
            _colorScheme3.Color2 = SystemColors.ControlLight;
            _colorScheme3.ForeColor = SystemColors.ControlText;
            _tabStripColors1.SelectedColors = _colorScheme3;
            _documentColors1.TabStrip = _tabStripColors1;
            _colorScheme4.Color1 = SystemColors.ActiveCaption;
            _colorScheme4.GradientMode = LinearGradientMode.Vertical;
            _colorScheme4.Color2 = SystemColors.GradientActiveCaption;
            _colorScheme4.ForeColor = SystemColors.ActiveCaptionText;
            _paneColors1.ActiveCaptionColors = _colorScheme4;
            _colorScheme5.Color1 = SystemColors.Control;
            _colorScheme5.Color2 = SystemColors.Control;
            _colorScheme5.ForeColor = SystemColors.ControlText;
            _paneColors1.NormalColors = _colorScheme5;
            _gradientColors3.Color1 = SystemColors.ControlLight;
            _gradientColors3.Color2 = SystemColors.ControlLight;
            _paneColors1.PushedColors = _gradientColors3;
            _colorScheme6.Color1 = SystemColors.InactiveCaption;
            _colorScheme6.GradientMode = LinearGradientMode.Vertical;
            _colorScheme6.Color2 = SystemColors.GradientInactiveCaption;
            _colorScheme6.ForeColor = SystemColors.InactiveCaptionText;
            _paneColors1.HotTrackColors = _colorScheme6;
            _colorScheme7.Color1 = Color.Transparent;
            _colorScheme7.Color2 = Color.Transparent;
            _colorScheme7.ForeColor = SystemColors.ControlDarkDark;
            _paneColors1.SelectedColors = _colorScheme7;
            _documentColors1.Pane = _paneColors1;
            _dockTheme1.Document = _documentColors1;
            this.wrkDockManager.Theme = _dockTheme1;
            wrkDockManager.TabIndex = 54;
            
            // 
            // Workspace
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            ClientSize = new Size(609, 432);
            Controls.Add(wrkDockManager);
            Controls.Add(wrkOperationsPanel);
            StartPosition = FormStartPosition.Manual;
            Name = "WorkSpaceForm";
            Text = "WorkSpaceForm";
            wrkOperationsPanel.ResumeLayout(false);
            wrkOperationsPanel.PerformLayout();
            panelEx2.ResumeLayout(false);
            panelEx2.PerformLayout();
            ResumeLayout(false);
            
        }
        #endregion
    }
}
