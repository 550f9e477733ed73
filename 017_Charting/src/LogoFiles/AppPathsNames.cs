using System.IO;

namespace LogoFiles
{
    /// <summary>
    /// The instrument logos' folder among the program's folders (bq.AppPaths): "logos" in the
    /// program's application-data folder, made when it is missing.
    /// </summary>
    public static class AppPathsNames
    {
        public const string LogosFolderName = "logos";

        extension(Charting.AppConfig)
        {
            public static string GetLogosFolderPath()
            {
                return Path.Combine(Charting.AppConfig.AppDataAppFolder, LogosFolderName);
            }

            public static void EnsureDirectoryExists(string path)
            {
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
            }
        }
    }
}
