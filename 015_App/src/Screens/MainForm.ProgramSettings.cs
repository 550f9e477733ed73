namespace Screens
{
    public partial class MainForm
    {
        /// <summary>The program's general settings (the main window's properties) as the settings form edits them.</summary>
        public static App.Binding.ProgramSettingsGroup Settings
        {
            get { return App.Binding.ProgramSettingsGroup.Main; }
        }
    }
}
