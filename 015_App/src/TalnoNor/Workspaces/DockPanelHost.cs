using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace TalnoNor.Workspaces
{
    /// <summary>
    /// The dock panel of a workspace's form: its layout is saved into and restored from the
    /// workspace file (Workspace.BuildXmlDocument / ApplyXmlSettings), and a side can be given the
    /// share a dropped panel had.
    /// </summary>
    public class DockPanelHost : DockPanel
    {
        /// <summary>
        /// The dock panel gets a theme with a colour palette (its default theme has none, and a panel
        /// cannot be shown on it then).
        /// </summary>
        public DockPanelHost()
        {
            Theme = new WorkspaceDockTheme(Theme);
        }

        private bool sendingStripBack;

        /// <summary>
        /// The auto-hide strip spans the whole dock panel and shows only its edge tabs through its
        /// region; it stays behind the dock windows, so where a window system does not cut a child
        /// window to its region (Mono's X11), it does not cover the docked panels.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (sendingStripBack)
            {
                return;
            }
            sendingStripBack = true;
            try
            {
                foreach (Control control in Controls)
                {
                    if (control is AutoHideStripBase)
                    {
                        control.SendToBack();
                        break;
                    }
                }
            }
            finally
            {
                sendingStripBack = false;
            }
        }

        /// <summary>
        /// Restores the layout; each saved content is resolved through the workspace, and the ids of
        /// those placed are handed to attached afterwards.
        /// </summary>
        public void diq(Stream stream, DeserializeDockContent resolve, Action<List<string>> attached)
        {
            List<string> placed = new List<string>();
            LoadFromXml(stream, persistString =>
            {
                IDockContent content = resolve(persistString);
                if (content != null)
                {
                    placed.Add(persistString);
                }
                return content;
            });
            attached?.Invoke(placed);
        }

        /// <summary>
        /// A side takes the share of the panel that is docked to it next (a share of 0 keeps it).
        /// </summary>
        public void dfw(DockStyle side, double portion)
        {
            if (portion <= 0)
            {
                return;
            }
            switch (side)
            {
                case DockStyle.Left:
                    DockLeftPortion = portion;
                    break;
                case DockStyle.Right:
                    DockRightPortion = portion;
                    break;
                case DockStyle.Top:
                    DockTopPortion = portion;
                    break;
                case DockStyle.Bottom:
                    DockBottomPortion = portion;
                    break;
            }
        }
    }
}
