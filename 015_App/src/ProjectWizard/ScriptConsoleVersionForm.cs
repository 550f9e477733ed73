/*
 * Builds a folder that can run a strategy outside the main application. The folder holds the
 * strategy's serialized settings, its compiled project, the connection settings, a run.bat, and
 * the runtime and reference files copied from the install folder. OpenForOwner keeps one form open
 * at a time through a static instance, and OnClosed releases it. Create first checks the path with
 * ValidatePath, then remembers the parent folder and calls CreateConsoleVersion. Any exception
 * during export shows a failure message and leaves the form open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using AccountPerformance;
using OrderEntry2;
using Runtime.Shared;
using ApplicationHost = Charting.UserSession;

namespace ProjectWizard
{
    internal partial class ScriptConsoleVersionForm : AdvancedForm, Resources.IThemeable, Charting.ILocalizable
    {
        /// <summary>
        /// The default output path is a subfolder named after the strategy, placed under either the
        /// desktop or the last used folder.
        /// </summary>
        private ScriptConsoleVersionForm(IAccountPerformItems strategy)
        {
            this.InitializeComponent();
            this.strategy = strategy;

            this.browseButton.ImageAlign = ContentAlignment.MiddleCenter;
            if (string.IsNullOrEmpty(this.lastOutputFolder))
            {
                this.fileNameTextBox.Text = Path.Combine(Resources.ProjectPaths.GetDesktopFolder(),
                    strategy.Name);
            }
            else
            {
                this.fileNameTextBox.Text = Path.Combine(this.lastOutputFolder,
                    strategy.Name);
            }
            this.Localize();
            this.ThemeChanged();
        }

        /// <summary>
        /// These are name fragments of the runtime files that run.bat needs. They are compared by
        /// substring against full paths in the install folder.
        /// </summary>
        private static readonly List<string> consoleFiles;
        static ScriptConsoleVersionForm()
        {
            ScriptConsoleVersionForm.consoleFiles = new List<string>
            {
                "Chart.dll", "Commons.dll", "Magic.dll", "VeldeVo.dll",
                "ScriptRuntime.dll", "CSConsole.exe", "AsyncBridge.Net35.dll",
                "System.Threading.dll", "Matrix.dll", "agsXMPP.dll", "SQLite.Interop.dll",
                "System.Data.SQLite.dll", "PlatformAPI.dll", "Ionic.Zip.dll"
            };
        }

        /// <summary>
        /// Returns null when the path is usable, or else a localized error message. Invalid path
        /// characters are checked first. Only when none are found is the file-name part checked for
        /// invalid file-name characters, and after that the path must be rooted. For example,
        /// "out\MyStrat" passes both character checks but is not rooted, so it gets the InvalidPath
        /// message. Exceptions from the Path methods also map to InvalidPath.
        /// </summary>
        public static string ValidatePath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return "Path is empty";
            }

            try
            {
                var index = path.IndexOfAny(Path.GetInvalidPathChars());
                var fileName = Path.GetFileName(path);
                if (index == -1)
                {
                    index = fileName.IndexOfAny(Path.GetInvalidFileNameChars());
                }
                else
                {
                    return Localization.Localizer.GetString("ScriptConsoleVersion.InvalidPath", new[] { path }, null);
                }

                if (index != -1)
                {
                    return Localization.Localizer.GetString("ScriptConsoleVersion.InvalidPathName", new[] { fileName }, null);
                }

                if (!Path.IsPathRooted(path))
                {
                    return Localization.Localizer.GetString("ScriptConsoleVersion.InvalidPath", new[] { path }, null);
                }
            }
            catch 
            {
                return Localization.Localizer.GetString("ScriptConsoleVersion.InvalidPath", new[] { path }, null);
            }

            return null;
        }

        /// <summary>
        /// The chosen folder replaces the whole text, and no strategy-name subfolder is appended
        /// here, unlike in the constructor.
        /// </summary>
        private void BrowseButton_Click(object sender, EventArgs e)
        {
            var dialog = new FolderBrowserDialog();
            dialog.ShowNewFolderButton = true;
            dialog.SelectedPath = Resources.ProjectPaths.GetDesktopFolder();
            dialog.RootFolder = Environment.SpecialFolder.Desktop;
            dialog.SelectedPath = Resources.ProjectPaths.GetDesktopFolder();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                this.fileNameTextBox.Text = dialog.SelectedPath;
            }
            dialog.Dispose();
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();

            this.browseButton.Image = AppContext2.Instance.ThemeColors.GetBitmap("j_evocode.16x16_icon_browse.png", false);
        }

        public void Localize()
        {
            this.cancelButton.Text = Charting.Localization2.Translate("ScriptConsoleVersion.Cancel");
            this.okButton.Text = Charting.Localization2.Translate("ScriptConsoleVersion.Create");
            this.outputPathLabel.Text = Charting.Localization2.Translate("ScriptConsoleVersion.OutputPath");
            this.Text = Charting.Localization2.Translate("ScriptConsoleVersion.Header");
        }
        /// <summary>
        /// If a form already exists, the strategy argument is ignored and the existing form is only
        /// brought to the front. If no form exists and the strategy is null, nothing is shown.
        /// </summary>
        public static void OpenForOwner(Form owner, IAccountPerformItems strategy)
        {
            if (instance == null && strategy != null)
            {
                instance = new ScriptConsoleVersionForm(strategy);
                instance.StartPosition = FormStartPosition.CenterScreen;
                instance.Show(owner);
            }
            if (instance != null)
            {
                instance.BringToFront();
            }
        }

        #region private methods

        private void OkButton_Click(object sender, EventArgs e)
        {
            var error = ValidatePath(this.fileNameTextBox.Text);
            if (string.IsNullOrEmpty(error))
            {
                // Remembers the folder that contains the output folder. For example,
                // "D:\out\MyStrat" stores "D:\out". A root such as "D:\" has no parent, so the
                // text itself is stored.
                this.lastOutputFolder = Directory.GetParent(this.fileNameTextBox.Text)?.FullName ?? this.fileNameTextBox.Text;

                CreateConsoleVersion();
            }
            else
            {
                AdvancedMessageBox.ShowWithFocus(error,
                Charting.Localization2.Translate("ScriptConsoleVersion.Error"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.Error,
                true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
            }
        }

        private void CreateConsoleVersion()
        {
            try
            {
                StringBuilder sb;

                // The settings are serialized before any file is touched. A serializer failure
                // therefore reaches the catch without having created the folder.
                SettingsSerializer.Serialize(out sb, strategy.Properties,
                    true, true, false, false);

                if (!Directory.Exists(this.fileNameTextBox.Text))
                {
                    Directory.CreateDirectory(this.fileNameTextBox.Text);
                }

                // Checked again because CreateDirectory can return without the folder existing in
                // this form.
                if (!Directory.Exists(this.fileNameTextBox.Text))
                {
                    AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("ScriptConsoleVersion.Directory path is wrong"),
                        Charting.Localization2.Translate("ScriptConsoleVersion.Error"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.Error,
                        true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
                    return;
                }

                // Guarantees exactly one trailing backslash so that file names can be appended
                // directly. For example, "D:\out\MyStrat\\" becomes "D:\out\MyStrat\".
                var folder = this.fileNameTextBox.Text.TrimEnd('\\') + @"\";
                // Any one of these three files marks an earlier export, and the user must agree
                // before anything is overwritten. Answering No stops before the first write.
                if (File.Exists(folder + @"TradeLogic.dll") || File.Exists(folder + @"CSConsole.exe") || File.Exists(folder + @"run.bat"))
                {
                    if (AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("ScriptConsoleVersion.Directory alredy contains files. Do you want rewrite them?"),
                        Charting.Localization2.Translate("ScriptConsoleVersion.Rewrite"), MessageBoxButtons.YesNo, AdvancedMessageBoxIcon.Question,
                        true, null, null, true, "", OrderEntry2.MessageBoxOptions.None) == DialogResult.No)
                    {
                        return;
                    }
                }

                File.WriteAllText(folder + strategy.Name + ".set", sb.ToString(), Encoding.UTF8);

                var projectPath = strategy.GetScriptPath();
                // When a back-testing project is stored for the script, its compiled project path
                // is used in place of the script path.
                var backtesting = global::Charting.UserSession.Current.GetQuotesDao().LoadProjectBacktesting(strategy.GetScriptPath(), ProjectType.Source);

                if (backtesting != null)
                {
                    projectPath = backtesting.GetProjectPath();
                }

                File.Copy(projectPath, folder + System.IO.Path.GetFileName(projectPath), true);

                ApplicationHost.WriteConnectionSettings(folder + "connection.set");

                // run.bat passes four quoted arguments to CSConsole.exe, all relative to the
                // folder: the connection file, the project name without its extension, the
                // settings file, and the script file name.
                var command = string.Format("CSConsole.exe /console \"{0}\" \"{1}\" \"{2}\" \"{3}\"",
                    "connection.set", Path.GetFileNameWithoutExtension(projectPath),
                    strategy.Name + ".set", Path.GetFileName(strategy.GetScriptPath()));
                File.WriteAllText(folder + @"run.bat", command);

                var files = Directory.GetFiles(Utils.GetTalnoNorPath());
                foreach (var file in files)
                {
                    foreach (var consoleFile in ScriptConsoleVersionForm.consoleFiles)
                    {
                        // The inner break copies each install file at most once, even when it
                        // matches several names.
                        if (file.Contains(consoleFile))
                        {
                            File.Copy(file, folder + Path.GetFileName(file), true);
                            break;
                        }
                    }
                }

                foreach (var name in com.TalnoNor.Trading.VendorServices.GetExternalLibsNames(global::Charting.UserSession.Current.GetTradingSchema()))
                {
                    // Single throws unless exactly one install file has this exact name, compared
                    // by ordinal. The catch below then reports a failed save.
                    var libraryFile = files.Single((f) => { return String.CompareOrdinal(Path.GetFileName(f), name) == 0; });
                    File.Copy(libraryFile, folder + Path.GetFileName(libraryFile), true);
                }

                // The project is loaded from its bytes only to read its references. Each reference
                // is matched by substring against the install files, and the first match is
                // copied.
                AssemblyName[] references = Assembly.Load(File.ReadAllBytes(projectPath)).GetReferencedAssemblies();
                foreach (AssemblyName reference in references)
                {
                    foreach (string file in files)
                    {
                        if (file.Contains(reference.Name))
                        {
                            File.Copy(file, folder + Path.GetFileName(file), true);
                            break;
                        }
                    }
                }

                // Copies the install folder's Indicators directory, one level deep, into a
                // matching subfolder.
                Directory.CreateDirectory(folder + @"Indicators");
                var msIndicator = Directory.GetFiles(Utils.GetTalnoNorPath() +"Indicators");
                foreach (var indicatorFile in msIndicator)
                {
                    File.Copy(indicatorFile, folder + @"Indicators\" + Path.GetFileName(indicatorFile), true);
                }

                App.MutualClosing.MessageHelper.ShowInformationMessageBox(folder + @"run.bat",
                    Text, Charting.Localization2.Translate(
                        "ScriptConsoleVersion.Console version successfully created.") + Environment.NewLine
                        + Charting.Localization2.Translate("ScriptConsoleVersion.Copy folder to remote computer and execute 'run.bat'."));

                // The form closes only on success. On failure the catch shows the error and keeps
                // the form open so the user can retry.
                this.Close();
            }
            catch
            {
                AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("ScriptConsoleVersion.Saving console version failed"),
                    Charting.Localization2.Translate("ScriptConsoleVersion.Error"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.Error,
                    true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
            }
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Clearing the static instance lets the next OpenForOwner call create a new form.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            instance = null;
        }

        #endregion
    }
}
