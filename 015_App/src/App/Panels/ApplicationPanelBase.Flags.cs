using System.Windows.Forms;

namespace App.Panels
{
    public abstract partial class ApplicationPanelBase
    {
        // How the panel shows and behaves in the workspace: the panels set these on themselves in their
        // constructors (and on the panels they embed, e.g. the option trader's positions and orders), for the
        // dock host, the panel header and the workspace saver to read.

        /// <summary>The panel takes part in symbol and account linking (its header shows the link button).</summary>
        public virtual bool SupportsLinking { get; set; } = true;
        public virtual bool AllowLinking { get; set; } = true;
        /// <summary>Whether the panel follows the linked symbol (None: it takes none).</summary>
        public virtual SymbolLinkMode LinkingMode { get; set; } = SymbolLinkMode.LinkedControl;
        /// <summary>The panel follows the linked account (account linking is on for it).</summary>
        public virtual bool IsAccountLinked { get; set; }
        /// <summary>The panel lives inside another panel, not on its own in the workspace.</summary>
        public virtual bool IsEmbedded { get; set; }
        public virtual bool IsChildPanel { get; set; }
        /// <summary>The panel that hosts this one when it is embedded.</summary>
        public virtual ApplicationPanelBase ParentPanel { get; set; }
        /// <summary>An embedded panel fills its host.</summary>
        public virtual bool FillParent { get; set; }
        /// <summary>The panel is still being set up (settings applied, first populate): handlers skip their work.</summary>
        public virtual bool IsInitializing { get; set; }
        /// <summary>The panel was restored from saved settings (false: it starts from its defaults).</summary>
        public virtual bool HasSavedSettings { get; set; }
        /// <summary>The panel keeps settings of its own instead of the shared ones of its type.</summary>
        public virtual bool UsesOwnSettings { get; set; }
        /// <summary>The panel is saved with the workspace.</summary>
        public virtual bool IsSaveable { get; set; } = true;

        /// <summary>The header shows the panel's name / the current instrument.</summary>
        public virtual bool ShowPanelName { get; set; } = true;
        public virtual bool ShowInstrumentInHeader { get; set; } = true;
        public virtual bool HideCaption { get; set; }
        public virtual bool ShowBorder { get; set; } = true;
        public virtual bool ShowStatusBar { get; set; }
        public virtual bool ShowSymbolSelector { get; set; } = true;
        public virtual bool ShowAccountSelector { get; set; } = true;

        /// <summary>What the dock host lets the user do with the panel.</summary>
        public virtual bool IsDockable { get; set; } = true;
        public virtual bool AllowDock { get; set; } = true;
        public virtual bool AllowFloat { get; set; } = true;
        public virtual bool AllowClose { get; set; } = true;
        public virtual bool AllowMaximize { get; set; } = true;
        public virtual bool CanMaximize { get; set; } = true;
        public virtual bool AllowMinimize { get; set; } = true;
        public virtual bool IsSizeFixed { get; set; }
        public virtual bool CanAutoHide { get; set; } = true;
        public virtual bool IsUndockable { get; set; } = true;
        /// <summary>The panel's content may be scrolled / the panel moved (the script IDE's fixed panels switch them off).</summary>
        public virtual bool ScrollAllowed { get; set; } = true;
        public virtual bool MoveAllowed { get; set; } = true;
        public virtual bool UseScroller { get; set; } = true;
        public virtual bool SymbolLinkEnabled { get; set; } = true;
        public virtual bool AccountLinkEnabled { get; set; } = true;
        public virtual bool ShowThemeUnderline { get; set; } = true;
        public virtual bool ConfigButtonVisible { get; set; } = true;

        /// <summary>The header's "save as default" and "more" buttons show.</summary>
        public virtual bool SaveAsDefaultVisible { get; set; } = true;
        public virtual bool MoreButtonVisible { get; set; } = true;
        /// <summary>A pinned panel stays where it is maximized.</summary>
        public virtual bool PinAtMaximizePosition { get; set; }

        // Panel state flags the panels set in their constructors under hashed names only (the side panels,
        // the instrument details, order entry and most-traded panels); no readable flag of the base is known to be one of them.
        protected bool zby, zbx, zcg, zch, zcu, zdk, zdp, zdq, zff, zfg, zfh, zfi, zfj, zhr, ziu, agkr, _celval, _HasForm;

        /// <summary>Switches panels set on themselves in their constructors that nothing of the base reads
        /// (the script IDE's editors and function lookup set them off).</summary>
        public bool IsInSelectionMode { get; set; }
        public bool Total_Text { get; set; }
        public bool RefreshOnSelect { get; set; }
        /// <summary>(The builder's result panels set these off.)</summary>
        public bool CanDelete { get; set; }
        public bool CanError { get; set; }
        public bool AllowPresortFiltering { get; set; }
        public bool ShowSortGlyphes { get; set; }
        /// <summary>The panel is the light (trailing-stop) rendering of its kind: its ToString names it so.</summary>
        public bool IsTsLight { get; set; }

        /// <summary>The control that gets the focus when the panel is activated.</summary>
        public virtual Control DefaultFocusControl { get; set; }

        // State the panel factory keeps on the panels it opens.
        /// <summary>The panel works on simulated data (a panel opened from it inherits this).</summary>
        public bool isSimulation;
        /// <summary>The panel was opened from the desktop (cleared once another panel is opened from it).</summary>
        public bool launchedFromDesktop;
        /// <summary>Raised while the factory adds and sets up the panel.</summary>
        public bool isLimitedToAccount_security;
    }
}
