using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

using LanguageConfig;
using Runtime.Shared;

namespace App.Scripting
{
    public class SourceDocument : ScriptModule
    {
        public SourceDocument(Solution sol) : base(sol) { }
        // create a new file-module
        internal SourceDocument(Solution sol, string name, ProgramLanguage lang) : base(sol)
        {
            Initialize(sol, name, lang);
        }
        /// <summary>
        /// Constructs the module from module information
        /// </summary>
        /// <param name="information">The module information</param>
        /// <param name="sol">The parent solution</param>
        public SourceDocument(IModuleInfo information, Solution sol) : base(information, sol)
        {
            InitializeFromInfo(information, true);
        }

        /// <summary>
        /// Gets whether the module is mqh
        /// </summary>
        bool IsIncludeFile => string.Compare(Path.GetExtension(label), ".mqh", true) == 0;

        /// <summary>
        /// Loads a source file
        /// </summary>
        /// <param name="fileName"></param>
        internal override bool Load(string fileName, bool isTestingMode = false)
        {
            label = fileName;

            try
            {
                byte[] bytes = File.ReadAllBytes(fileName);
                // The encoding is detected from the bytes, with the module's own encoding as
                // fallback.
                string text = ScriptModule2.DetectEncoding(bytes, GetEncoding()).GetString(bytes);
                // A leading byte order mark is removed; any other left in the decoded text is
                // replaced by a space rather than removed, which keeps character offsets the same.
                if (text.Length > 0 && text[0] == '\uFEFF') text = text.Substring(1);
                text = text.Replace('\uFEFF'.ToString(), " ");

                // split off metadata
                if (text.StartsWith("<metadata>"))
                {
                    string metadata;
                    SourceCode = ScriptModule2.SplitMetadata(text, out metadata);
                }
                else
                {
                    SourceCode = text;
                }

                if (solution != null)
                {
                    solution.BaseInformation.Init(fileName);
                    var ext = Path.GetExtension(fileName);

                    // set module type
                    LanguageInfo = LanguageRegistry.Instance.FindByExtension(ext);
                    projectType = solution.BaseInformation.ModuleType;

                    // special treatment for macros
                    if (projectType == ProjectType.Macros)
                    {
                        projectType = ProjectType.Strategy;
                        isMacro = true;
                    }
                    InitializeFromInfo(solution.BaseInformation);
                    ExeFilePath = GetExeFileName();
                }
            }
            catch (System.Exception) { return false; }


            // everything is saved
            IsChanged = false;

            // check if project name has changed
            string languageName = LanguageInfo.Name;
            if (LanguageInfo.UseProjectName && projectName != languageName)
            {
                var modulePath = ResolveModulePath(languageName);
                AddReference(modulePath);
            }

            return true;
        }

        public override bool Save(string fileName)
        {
            // Refreshes SourceCode before writing.
            RefreshSource();
            try
            {
                // Keeps the encoding of the file that is already at the old label, if it can be
                // detected, so saving does not change the file's encoding.
                Encoding encoding = GetEncoding();
                if (File.Exists(label))
                {
                    try { encoding = ScriptModule2.DetectEncoding(File.ReadAllBytes(label), encoding); }
                    catch { }
                }

                // Label changes before writing, so a failed write still leaves the module pointing
                // at the new name.
                label = fileName;
                // The text is encoded and decoded with the target encoding before being written.
                byte[] bytes = encoding.GetBytes(SourceCode);
                string text = encoding.GetString(bytes);

                using (var writer = new StreamWriter(fileName, false, encoding))
                {
                    writer.Write(text);
                }

                IsChanged = false;
                return true;
            }
            catch (System.Exception) { return false; }
        }

        /// <inheritdoc cref="ScriptModule.InsertDebugCommand"/>
        protected override bool InsertDebugCommand => false;

        /// <inheritdoc />
        internal override async Task<bool> Compile()
        {
            // Nothing is compiled for this module; Compile always reports success.
            return await Task.FromResult(true);
        }
    }
}
