using System;

namespace TalnoNor.Workspaces
{
    public partial class WorkspaceManager
    {

        /// <summary>
        /// The workspace's settings were applied. The workspaces keep no settings of their own, so these are the
        /// program's settings: the main window's SettingsChanged.
        /// </summary>
        public event Action SettingsChanged
        {
            add { Screens.MainForm.Instance.SettingsChanged += value; }
            remove { Screens.MainForm.Instance.SettingsChanged -= value; }
        }
    }
}
