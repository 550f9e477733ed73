namespace TalnoNor.Workspaces
{
    /// <summary>
    /// The terminal-wide settings the workspace manager hands its panels (WorkspaceManager.GlobalSettings): whether the
    /// terminal runs read-only (Utils.IsReadOnlyMode - the panels then show no confirmation boxes that would act).
    /// Instance is the settings themselves, as the panels reach them through it.
    /// </summary>
    public class WorkspaceGlobalSettings
    {
        internal static readonly WorkspaceGlobalSettings Shared = new WorkspaceGlobalSettings();

        public WorkspaceGlobalSettings Instance
        {
            get { return this; }
        }

        public bool IsReadOnlyMode
        {
            get { return com.TalnoNor.Trading.util.Utils.IsReadOnlyMode; }
        }
    }
}
