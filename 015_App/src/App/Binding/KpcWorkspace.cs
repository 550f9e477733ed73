namespace App.Binding
{
    /// <summary>
    /// The settings the settings form edits when the program keeps its settings per workspace (Utils.IsKpcEnabled).
    /// The workspaces of this program have no settings group of their own, so it is the program's settings.
    /// </summary>
    internal static class KpcWorkspace
    {
        public static ProgramSettingsGroup Settings
        {
            get { return ProgramSettingsGroup.Main; }
        }
    }
}
