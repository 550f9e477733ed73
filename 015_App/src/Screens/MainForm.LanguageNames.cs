namespace Screens
{
    public partial class MainForm
    {
        /// <summary>
        /// The open panels' captions in the current language: each panel takes its caption key again, so the text it
        /// shows in its small mode is read anew.
        /// </summary>
        private static class PanelTitles
        {
            public static void Refresh()
            {
                TalnoNor.Workspaces.WorkspaceManager manager = TalnoNor.Workspaces.WorkspaceManager.Instance;
                if (manager == null)
                {
                    return;
                }
                foreach (App.Panels.ApplicationPanelBase panel in manager.GetPanels<App.Panels.ApplicationPanelBase>())
                {
                    if (!string.IsNullOrEmpty(panel.CaptionKey))
                    {
                        panel.CaptionKey = panel.CaptionKey;
                    }
                }
            }
        }

        /// <summary>The session keeps account groups, so the user's custom groups are asked for as well.</summary>
        private bool HasCustomGroupCache()
        {
            return global::Charting.UserSession.Current.AccountGroups != null;
        }
    }
}
