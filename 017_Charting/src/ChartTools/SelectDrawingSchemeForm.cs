using System.IO;
using System.Xml;

namespace ChartTools
{
    /// <summary>
    /// The scheme files of the drawings: where they lie, and how a drawing's settings element is
    /// written to one and read back (the program's scheme document helpers in AppConfig). Only
    /// these file helpers of the scheme selection are called; the selection dialog itself is not
    /// part of the program.
    /// </summary>
    public static class SelectDrawingSchemeForm
    {
        private const string SchemesFolderName = "Drawing schemes";

        /// <summary>
        /// The schemes folder, beside the chart templates in the user's documents; made when missing.
        /// </summary>
        public static string GetSchemesPath()
        {
            string path = Path.Combine(Path.GetDirectoryName(Charting.AppConfig.ChartTemplatesFolder), SchemesFolderName);
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            return path;
        }
    }
}
