using System;
using System.IO;
using System.Windows.Forms;
using Runtime.Shared;

namespace App.Panels
{
    /// <summary>
    /// The script lookup's import: the user picks a compiled script module (.pcm or .dll) and it is copied into the
    /// user's scripts folder the lookup lists - the macros folder while the lookup shows macros, else the strategies
    /// folder, whose watcher loads it into the module store. fileName is the module's name (its file name without the
    /// extension, as the store finds modules). False when nothing was picked or the copy failed.
    /// </summary>
    public static class ImportWizard
    {
        public static bool ShowImport(bool macros, ref string fileName)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Filter = "Script modules (*.pcm;*.dll)|*.pcm;*.dll";
                dialog.CheckFileExists = true;
                dialog.Multiselect = false;
                if (dialog.ShowDialog() != DialogResult.OK || string.IsNullOrEmpty(dialog.FileName))
                    return false;
                string folder = global::Charting.AppConfig.GetProjectFolder(macros ? ProjectType.Macros : ProjectType.Strategy);
                try
                {
                    Directory.CreateDirectory(folder);
                    string target = Path.Combine(folder, Path.GetFileName(dialog.FileName));
                    if (!string.Equals(Path.GetFullPath(target), Path.GetFullPath(dialog.FileName), StringComparison.OrdinalIgnoreCase))
                        File.Copy(dialog.FileName, target, true);
                }
                catch (Exception e)
                {
                    com.TalnoNor.Trading.util.Utils.LogException(e);
                    return false;
                }
                fileName = Path.GetFileNameWithoutExtension(dialog.FileName);
                return true;
            }
        }
    }
}
