namespace App.Panels
{
    public abstract partial class ApplicationPanelBase
    {

        /// <summary>The panel's limited size (SetSizeLimited's width / height), as the dialog that hosts a panel takes it.</summary>
        public int ytw => limitedWidth;

        public int ytx => limitedHeight;

        /// <summary>The dialog the panel is shown in (set by the hosting dialog; held).</summary>
        public System.Windows.Forms.Form zap;

        /// <summary>Key presses in the panel go on to the hotkeys (= isHotkeyTarget, which OnKeyDown / OnKeyUp read; the time and
        /// sales panel sets it from its sendKeyDownToHotkey argument under this hashed name).</summary>
        protected bool zjc { get { return isHotkeyTarget; } set { isHotkeyTarget = value; } }

        /// <summary>The panel's settings-screen properties under the name the gainers / losers panel adds its table items to (= legacyItems).</summary>
        protected System.Collections.ArrayList tableProperties
        {
            get { return legacyItems; }
        }

        /// <summary>destroy() has run (or runs): the flag destroy() sets, under the names the panels'
        /// own destroy() overrides check before they unsubscribe a second time.</summary>
        protected bool IsDestroyed
        {
            get { return destroyed; }
        }

        /// <summary>The panel's symbol lookup (the one typed letters go to) under its hashed name.</summary>
        protected AccountLookup.AdvancedSymbolLookup zbn
        {
            get { return lookupControl; }
            set { lookupControl = value; }
        }

        /// <summary>The panel menu's "copy panel" command is offered (the flag that command's availability reads).</summary>
        public bool AllowCopy
        {
            get { return isAutoHeight; }
            set { isAutoHeight = value; }
        }

        /// <summary>The header shows the settings button (the Settings flag of HeaderButtons).</summary>
        public bool ShowSettingsButton
        {
            get { return (headerButtons & HeaderButtonFlags.Settings) != 0; }
            set { headerButtons = value ? headerButtons | HeaderButtonFlags.Settings : headerButtons & ~HeaderButtonFlags.Settings; }
        }

        /// <summary>The header shows the symbol link button (the Linking flag of HeaderButtons; the omnibus blotter's embedded panels have none).</summary>
        public bool ShowLinkButton
        {
            get { return (headerButtons & HeaderButtonFlags.Linking) != 0; }
            set { headerButtons = value ? headerButtons | HeaderButtonFlags.Linking : headerButtons & ~HeaderButtonFlags.Linking; }
        }

        /// <summary>The header shows its menu button (an embedded chart cell's header has none).</summary>
        public bool m_showHdrMenu
        {
            get { return isMenuButtonVisible; }
            set { isMenuButtonVisible = value; }
        }

        /// <summary>The panel is closing (set once a close starts, even if it is then cancelled).</summary>
        protected bool IsClosing
        {
            get { return isClosing; }
        }

        protected System.Windows.Forms.Control ContentPanel
        {
            get { return this; }
        }

        /// <summary>A layout was asked for while the panel was hidden: done when it is shown next (ahtp sets it, OnVisibleChanged clears it).</summary>
        private bool layoutPendingWhenShown;

        /// <summary>The panel is shown (visible with its window created): a layout asked for now can run at once.</summary>
        protected internal bool axny
        {
            get { return Visible && IsHandleCreated; }
        }

        /// <summary>Lays the panel's content out again now (the basket list changed what it shows).</summary>
        protected internal void ahto()
        {
            layoutPendingWhenShown = false;
            PerformLayout();
            Invalidate(true);
        }

        /// <summary>Marks the panel for a layout when it is shown next (it is hidden now).</summary>
        protected internal void ahtp()
        {
            layoutPendingWhenShown = true;
        }

        /// <summary>
        /// The workspace's layout changed (the panel showed or hid a strip of its own): = the dock manager's
        /// LayoutChanged, so the workspace is marked modified and saved with it.
        /// </summary>
        protected bool LayoutChanged
        {
            get { return TalnoNor.Workspaces.WorkspaceManager.Instance.LayoutChanged; }
            set { TalnoNor.Workspaces.WorkspaceManager.Instance.LayoutChanged = value; }
        }

        /// <summary>The display state (= statusKind) under the name the grid panel sets on its embedded chart cells.</summary>
        public FormActivation.PanelState m_panelMode
        {
            get { return statusKind; }
            set { statusKind = value; }
        }

        /// <summary>The header's workspace-manager button; held (null: the grid's embedded cells show none).</summary>
        public System.Windows.Forms.Control m_managerButton;
    }
}
