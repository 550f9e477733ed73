using System.Drawing;
using System.Windows.Forms;

namespace App.Panels
{
    /// <summary>
    /// The panel base's names the auto-trading panel uses for itself and the sub-panels it hosts: the rows' menu,
    /// the toolbar switch, whether the panel is saved with the workspace, whether its dialogs
    /// take it as owner, the size it opens with, the DPI scaling, the caption bar's style and the panel's mode.
    /// </summary>
    public abstract partial class ApplicationPanelBase
    {
        /// <summary>The caption bar's height style.</summary>
        public enum PanelHeaderStyle
        {
            Normal,
            Compact
        }

        private ContextMenuStrip itemsMenu;
        private bool autoScaled;

        /// <summary>The menu of the panel's rows (the panel adds its items and shows it under a row's button); made on first use.</summary>
        public ContextMenuStrip ItemsMenu
        {
            get { return itemsMenu ?? (itemsMenu = new ContextMenuStrip()); }
        }

        /// <summary>The panel is saved with the workspace (a sub-panel hosted inside another panel is set false; held).</summary>
        public bool RegisterInWorkspace { get; set; } = true;

        /// <summary>Dialogs opened from the panel take it as their owner (held).</summary>
        public bool UseAsDialogOwner { get; set; } = true;

        /// <summary>The size the panel opens with.</summary>
        public void SetDefaultSize(int width, int height)
        {
            Size = new Size(width, height);
        }

        /// <summary>Scales the panel's layout to the screen's DPI once (the container's own auto scaling).</summary>
        public void ApplyAutoScale()
        {
            if (autoScaled)
                return;
            autoScaled = true;
            PerformAutoScale();
        }

        /// <summary>The caption bar's style (held: the panel's caption is drawn as set).</summary>
        public PanelHeaderStyle HeaderStyle { get; set; }

        /// <summary>The mode the panel opens in (the program's panel mode; Mode0 normally).</summary>
        public global::Charting.PanelMode Mode { get; set; }
    }
}
