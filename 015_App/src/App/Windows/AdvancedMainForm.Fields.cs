using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AccountLookup;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using HitTestArea = Interop.NativeMethods.MouseAction;

namespace App.Windows
{
    /// <summary>
    /// The state of the custom frame: the system menu, the controls that act as the caption, the
    /// resize or move in progress and the window states it switches between.
    /// </summary>
    public partial class AdvancedMainForm
    {
        protected IntPtr hMenu;
        private List<Control> constAccentColorControlList;
        protected int restoreLocationX;

        private HitTestArea captionAction;
        private HitTestArea oldAction;
        private FormWindowState oldWindowState;
        private FormWindowState oldWindowState_;

        /// <summary>
        /// The maximize/restore button of the caption; the derived window sets it to its own.
        /// </summary>
        protected AdvancedButton buttonMaximizeRestore;

        private Control prmsFooter;
        private Control prmsHeader;
        private ToolStripContainer prmsContainer;
        private AdvancedToolStrip prmsToolbar;
        private Point prmsPoint;
    }
}
