namespace Resources
{
    /// <summary>The program's folders (Charting.AppConfig) as the panels ask for them.</summary>
    public class ProjectPaths : global::Charting.AppConfig
    {
        protected ProjectPaths()
        {
        }

        /// <summary>The folder of the user's settings (the panels' saved defaults among them).</summary>
        public static string GetSettingsDirectory()
        {
            return AppDataAppFolder;
        }
    }
}
