/*
 * Represents one C# script project: it creates the source from a resource template, loads and
 * saves it with detected encodings, and compiles it to a DLL through ExternalCompiler. After
 * building, it loads the script object from that DLL with ScriptHost. Compile refreshes and saves
 * the source, then calls ParseAndCompileAsync. That method builds the plain assembly, loads it and
 * renames the output to the current name. When debugging or profiling applies, it builds a second,
 * instrumented copy and loads that instead. The result is raised as a CompilerResult event. In
 * parallel, a background thread fills projectContent with assembly metadata from the references
 * for code completion, sharing one static registry across all modules.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using App.Security;
using BuildTools;
using Charting;
using CodeCompletion;
using CodeFormatting;
using LanguageConfig;
using ScriptHosting;
using Trading.Parser;
using Visuals;

namespace App.Scripting
{
    using Runtime = global::Runtime;
    using ICSharpScript = global::Runtime.Script.ICSharpScript;

    public class ScriptModule : ScriptModule2
    {
        #region Internal members
        /// <summary>
        /// Created in Initialize; ParseAndCompileAsync calls it for both the plain and the
        /// instrumented build.
        /// </summary>
        private ExternalCompiler compiler;
        /// <summary>
        /// Replaced by each successful LoadScript and cleared at the start of every compile and by
        /// DropCompilationResult.
        /// </summary>
        private ICSharpScript script;
        private ProjectContent projectContent;
        /// <summary>
        /// Shared by all modules and created lazily in LoadReferenceContents under registrySync
        /// with a second null check, so only one instance is made.
        /// </summary>
        private static ProjectContentRegistry contentRegistry;
        private static readonly object registrySync = new object();
        #endregion

        /// <summary>
        /// The compiled output is always a library, named as the compiler names it after the whole
        /// base file name, so Foo.Bar.cs gives Foo.Bar.dll.
        /// </summary>
        protected override string GetExeFileName()
        {
            return Path.Combine(Path.GetDirectoryName(base.GetExeFileName()), BaseFileName + ".dll");
        }

        public override object TestModule
        {
            // Exposes the loaded script object. The setter casts, so assigning any other non-null
            // type throws InvalidCastException.
            get { return script; }
            set { script = (ICSharpScript)value; }
        }

        readonly object syncRoot = new object();

        public ScriptModule(Solution sol)
            : base(sol)
        { }

        internal ScriptModule(Solution sol, string name, Runtime.Shared.ProgramLanguage lang) 
            : base(sol)
        {
            // Must run before the background thread starts, because the references it reads depend
            // on the solution settings set up here.
            Initialize(sol, name, lang);

            projectContent = new ProjectContent();

            // A background thread does not keep the process alive. Until it finishes, References
            // may hold no assemblies, or only some of them.
            new Thread(LoadReferenceContents) { IsBackground = true, Priority = ThreadPriority.BelowNormal, Name = "CreateDefaultPC" }.Start();
        }

        protected void Initialize(Solution sol, string name, Runtime.Shared.ProgramLanguage lang)
        {
            compiler = new ExternalCompiler();
            // The output directory comes from the solution's scripts path and is resolved before
            // ExeFilePath is computed from it.
            outputDirectory = sol.Settings.GetRealPath(sol.Settings.PATH_APPLICATION_DATA_SCRIPTS);
            ExeFilePath = GetExeFileName();
            // LanguageInfo supplies the file extension used when the new-project constructor
            // builds the source path.
            LanguageInfo = LanguageRegistry.Instance.FindByLanguage(lang);
            IsChanged = false;
            projectName = name;
        }

        public ScriptModule(IModuleInfo information, Solution sol)
            : this( sol, information.Name, information.ModuleLanguage )
        {
            projectName = information.Name;
            comments = information.Comments;
            version = information.Version;
            author = information.Author;
            company = information.Company;
            copyrights = information.Copyright;
            dateOfCreation = information.DateOfCreation;
            expirationDate = information.ExpirationDate;
            password = information.Password;
            panelType = information.PanelType;
            customColumnType = information.CustomColumnType;
            customSortType = information.CustomSortType;
            Runtime.Shared.ProjectType type = information.ModuleType;


            // Macros are stored as Strategy projects, and the isMacro flag keeps the distinction.
            if (type == Runtime.Shared.ProjectType.Macros)
            {
                type = Runtime.Shared.ProjectType.Strategy;
                isMacro = true;
            }

            projectType = type;

            char[] invalidChars = Path.GetInvalidFileNameChars();

            // Each invalid file-name character is replaced everywhere by "#" plus its code. For
            // example, "A/B" becomes "A#47B". The search repeats until none remain, and it ends
            // because '#' and digits are valid.
            int invalidCharIndex = projectName.IndexOfAny(invalidChars);
            
            while (invalidCharIndex >= 0)
            {
                char invalidChar = projectName[invalidCharIndex];

                this.projectName = projectName.Replace( invalidChar.ToString(), "#" + ((int)invalidChar).ToString() );

                invalidCharIndex = projectName.IndexOfAny(invalidChars);
            }

            // For example, FileName "Scripts\" and project "MyInd" give "Scripts\MyInd" followed
            // by the language's first file extension.
            label = information.FileName.TrimEnd('\\') + "\\" + projectName + LanguageInfo.FileExtensions[0];

            string dirPath = Path.GetDirectoryName(label);

            if (!Directory.Exists(dirPath))
            {
                    Directory.CreateDirectory(dirPath);
            }
            SourceCode = "";

            // The resource name joins the language and the original module type with no separator,
            // for example "CSharpIndicator.txt" after the namespace. A macro therefore still finds
            // its own template.
            var result = string.Format("{0}.{1}{2}.txt", AppConfig.TemplatesNamespace, information.ModuleLanguage, information.ModuleType);

            string resStr = "";
            using (StreamReader reader = LanguageRegistry.OpenResource(result) )
            {
                // If the resource is missing, the template is empty and the new source is an empty
                // string.
                if (reader != null)
                    resStr = reader.ReadToEnd();
            }

                resStr = resStr.Replace( "$$SHORT_NAME$$", projectName );
                resStr = resStr.Replace( "$$NAME$$", projectName );
                resStr = resStr.Replace( "$$AUTHOR$$", author );
                resStr = resStr.Replace( "$$COMMENTS$$", comments );
                resStr = resStr.Replace( "$$COMPANY$$", company );
                resStr = resStr.Replace( "$$COPYRIGHTS$$", copyrights );
                // Dates are written as C# constructor expressions. An expiration of
                // DateTime.MinValue becomes the literal "DateTime.MinValue".
                resStr = resStr.Replace( "$$DATECREATION$$", "new DateTime(" + dateOfCreation.Year + ", " + dateOfCreation.Month + ", " + dateOfCreation.Day + ")" );
                resStr = resStr.Replace( "$$EXPIRATION$$", expirationDate == DateTime.MinValue ? "DateTime.MinValue" : "new DateTime(" + expirationDate.Year + ", " + expirationDate.Month + ", " + expirationDate.Day + ")" );
                resStr = resStr.Replace( "$$VERSION$$", version );
                // The password reaches the source only in encrypted hex form.
                resStr = resStr.Replace( "$$PASSWORD$$", CryptoHelper.EncryptToHex(password) );
                resStr = resStr.Replace( "$$PANELTYPE$$", PanelType.ToString() );
                resStr = resStr.Replace("$$CUSTOMCOLUMNTYPE$$", CustomColumnType.ToString());
                resStr = resStr.Replace("$$CUSTOMSORTTYPE$$", CustomSortType.ToString());
                resStr = resStr.Replace("$$ALLCOLUMNSINFO$$", information.AllItemsDescription != null ? information.AllItemsDescription : "");

                SourceCode = resStr;

            // The new project is written to disk as soon as it is created.
            Save();
        }

        public static ScriptModule2 Open3(string fileName, Solution parent)
        {
            // The module is named after the file without its extension and always treated as C#. A
            // failed Load gives null.
            string moduleName = Path.GetFileNameWithoutExtension(fileName);

                ScriptModule module = new ScriptModule(parent, moduleName, Runtime.Shared.ProgramLanguage.CSharp);

                if ( module.Load(fileName) )
                    return module;


            return null;
        }

        public override void DropCompilationResult()
        {
            script = null;
        }

        /// <summary>
        /// Uses the solution's configured encoding when there is one. A missing setting or any
        /// exception falls back to Encoding.Default.
        /// </summary>
        private Encoding GetDefaultEncoding()
        {
            try
            {
                if (solution != null && solution.Settings.DefaultEncoding != null)
                {
                    return solution.Settings.DefaultEncoding.GetEncoding();
                }
            }
            catch { }

            return Encoding.Default;
        }

        internal override bool Load(string fileName, bool isTestingMode = false)
        {
            // The label is set before reading, so it holds the new path even when loading fails.
            this.label = fileName;

            try
            {
                var bytes = File.ReadAllBytes(fileName);
                // The configured encoding is passed as the fallback when detecting the file's
                // encoding.
                Encoding encoding = DetectEncoding(bytes, GetDefaultEncoding());

                // A byte order mark is not part of the text: kept, every save (with its own mark) would
                // put one more in front of the source.
                SourceCode = encoding.GetString(bytes).TrimStart('\uFEFF');
                IsChanged = false;

                if (solution != null)
                {
                    // The project type is taken from the solution's base information for this
                    // file, with Macros mapped to Strategy as on creation.
                    solution.BaseInformation.Init(fileName);
                    projectType = solution.BaseInformation.ModuleType;

                    if (projectType == Runtime.Shared.ProjectType.Macros)
                    {
                        projectType = Runtime.Shared.ProjectType.Strategy;
                        isMacro = true;
                    }
                }

                return true;
            }
            catch (Exception)
            {
                // Any read or decoding error is reported only as false.
                return false;
            }
        }

        public override bool Save(string fileName)
        {
            // Pulls the current editor text into SourceCode before it is written.
            RefreshSource();

            this.label = fileName;

            try
            {
                // The encoding is chosen from the text itself, with the configured encoding as
                // fallback.
                Encoding encoding = DetectEncoding(this.SourceCode, GetDefaultEncoding());

                // If Write throws, this writer is still closed. The exception is caught below and
                // reported as false.
                using (StreamWriter fs = new StreamWriter(fileName, false, encoding))
                {
                    fs.Write(SourceCode);
                }

                // Cleared only after a successful write, so a failed save keeps the module marked
                // as changed.
                IsChanged = false;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        
        public void ReloadScript()
        {
              try
              {
                  // Any loading exception is swallowed, and script keeps whatever LoadScript left
                  // in it.
                  LoadScript(ExeFilePath);
              }
              catch (Exception)
              {
                    
              }
        }

        protected void LoadScript(string dllFileName)
        {
            // Only the first script constructor found is used. When none is found, script is not
            // assigned here and keeps its earlier value.
            var constructors = ScriptHost.FindScriptConstructors(dllFileName, false, false);
            
            Exception exception = null;

            if (constructors.Count > 0)
            {
                ConstructorInfo constructor = constructors[0];

                //create objects
                script = ScriptHost.CreateScript(constructor, out exception);
            }

            if (script == null)
            {
                solution.Settings.Log("Unable to load script(s) from " + dllFileName);

                if (exception != null && solution != null)
                {
                    // Walks down to the innermost exception, which usually carries the real cause,
                    // for the logged message.
                    for (; exception.InnerException != null; exception = exception.InnerException)
                        ;
                    
                    Solution.RaiseMessageLogged(
                        string.Format("Exeption '{0}' was thrown during script's loading. Stack trace is:\n{1}", exception.Message, exception.StackTrace)
                        );
                }
            }
            
            //store some information
            if (script != null)
            {
                // Credentials and project type are copied from the loaded script, replacing the
                // values set at creation.
                author = script.Credentials.Author;
                company = script.Credentials.Company;
                copyrights = script.Credentials.Copyrights;
                version = script.Credentials.Version;
                projectType = script.ProjectType;
            }
            
            if ( !OutputPathChanged )
                outputDirectory = GetOutputDirectoryPath();

            if (LanguageProfile != null && LanguageProfile.IsTestingMode)
                LoadReferenceContents();
        }

        public bool UpdateProjectType(TypeDeclaration types)
        {
            if (types == null)
                return false;

            List<TypeReference> types2 = types.BaseTypes;

            if (types2 == null || types2.Count == 0)
                return false;

            Runtime.Shared.ProjectType oldType = projectType;

            // Only the first base type is checked. For example, "class Foo : NETIndicator" sets
            // Indicator, and any other base name leaves the type unchanged.
            if (types2[0].Type == "NETIndicator")
                projectType = Runtime.Shared.ProjectType.Indicator;

            if (types2[0].Type == "NETStrategy")
                projectType = Runtime.Shared.ProjectType.Strategy;

            if (types2[0].Type == "NETColumn")
                projectType = Runtime.Shared.ProjectType.CustomColumn;

            // True only when the type actually changed.
            return oldType != projectType;
        }

        internal override bool TryAttachDLL()
        {
            // ChangeExtension replaces anything after the last dot in Name, so a name such as
            // "My.Ind" looks for "My.dll".
            string path = Path.ChangeExtension(Path.Combine(GetOutputDirectoryPath(), Name), ".dll");

            if (File.Exists(path))
            {
                LoadScript(path);

                ExeFilePath = GetExeFileName();

                return true;
            }

            return false;
        }
        #region Construct CompilerParameters

        private List<string> GetReferencesPath()
        {
            // Core assembly names are turned into full paths under the program folder, writing
            // each element of the list in place.
            List<string> temp = AppConfig.CoreAssemblyFiles;

            if (solution != null)
            {
                for (int i = 0; i < temp.Count; i++)
                    temp[i] = solution.Settings.GetRealPath(Solution.Settings.PATH_PROGRAM_FOLDER + "\\" + temp[i]);
            }

            if (LanguageProfile == null || !LanguageProfile.IsTestingMode)
                return temp;

            try
            {
                System.Reflection.Assembly entryAssembly = Assembly.GetExecutingAssembly();

                if (entryAssembly != null && !string.IsNullOrEmpty(entryAssembly.Location))
                {
                    // In testing mode, every top-level DLL beside the executing assembly is added
                    // as a reference, except listed component names.
                    string[] binLibraries = Directory.GetFiles(Path.GetDirectoryName(entryAssembly.Location), "*.dll", SearchOption.TopDirectoryOnly);
                    List<string> exclusionList = AppConfig.ComponentNames;

                    foreach (var bin in binLibraries)
                    {
                        var name = Path.GetFileNameWithoutExtension(bin);
                        if (!exclusionList.Contains(name))
                        {
                            try
                            {
                                // GetAssemblyName throws for files that are not managed
                                // assemblies, and such files are skipped.
                                AssemblyName.GetAssemblyName(bin);
                                temp.Add(bin);
                            }
                            catch { }
                        }
                    }
                }
            }
            catch { }

            return temp;
        }

        private string GetHistorySensivityAssembly()
        {
            // Returns null without settings; otherwise returns the configured output directory for
            // the NinjaIndicator project type.
            if (solution == null || solution.Settings == null)
                return null;

            return solution.Settings.GetOutputDirectory(Runtime.Shared.ProjectType.NinjaIndicator);
        }

        protected async Task<Tuple<bool, List<CompilerError>>> ParseAndCompileAsync(string fileName)
        {
            // Cleared first, so a failed build leaves no stale script loaded.
            script = null;

            var batch = new CompileOptions(fileName, this.OutputDirectory, this.label);
            // Unsafe code and optimization both follow isEnabled, with opposite values.
            batch.AllowUnsafeCode = this.isEnabled;
            batch.Optimize = this.IsWritable;
            batch.TargetFramework = this.Solution.Settings.FrameworkVersion;

            List<string> references = GetReferencesPath();

            for ( int i = 0; i < references.Count; i++ )
            {
                // References that do not exist on disk are left out rather than making the compile
                // fail.
                if ( File.Exists(references[i]) )
                    batch.Outputs.Add(references[i]);
            }

            List<CompilerError> errors;

            // A SourceDocument with isEnabled set skips the plain build and goes straight to the
            // instrumented one with an empty error list.
            if (this is SourceDocument && this.isEnabled)
            {
                errors = new List<CompilerError>();
            }
            else
            {
                Tuple<bool, List<CompilerError>> compiled = await compiler.CompileAssemblyAsync(batch);
                errors = compiled.Item2;

                // A failed plain build returns its errors without loading anything.
                if (!compiled.Item1)
                    return new Tuple<bool, List<CompilerError>>(false, errors);

                // GetExeFileName is called again after loading. If the name has changed, the built
                // .dll and its .pdb are renamed to match. If the .dll cannot be moved, the built one is kept.
                string prevDLLFileName = GetExeFileName();
            
                LoadScript(prevDLLFileName);

                ExeFilePath = GetExeFileName();

                // When the name computed after loading differs, the DLL and any .pdb are moved to
                // it, replacing files already there.
                if (prevDLLFileName != ExeFilePath)
                {
                    try
                    {
                        if (File.Exists(ExeFilePath))
                            File.Delete(ExeFilePath);
                    
                        File.Move(prevDLLFileName, ExeFilePath);

                        string prevFileName = Path.ChangeExtension(prevDLLFileName, ".pdb");
                        string newFileName = Path.ChangeExtension(ExeFilePath, ".pdb");

                        if (File.Exists(prevFileName))
                        {
                            if (File.Exists(newFileName))
                                File.Delete(newFileName);

                            File.Move(prevFileName, newFileName);
                        }
                    }
                    catch (Exception)
                    {
                        if (File.Exists(prevDLLFileName))
                            ExeFilePath = prevDLLFileName;
                    }
                }
            }

            // The instrumented build runs when isEnabled is set, or when profiling is on and debug
            // commands are requested. For example, isEnabled false with profiling off returns here
            // with success.
            if (!isEnabled && (!solution.Settings.ProfileEnabled || !InsertDebugCommand))
                return new Tuple<bool, List<CompilerError>>(true, errors);

            string debugFileName = CreateDebugCommandsInSourceCode(fileName, InsertDebugCommand);

            batch.FileName = debugFileName;
            batch.OutputDirectory = OutputDirectory;

            // The same options are reused, pointing at the instrumented source and the current
            // output directory.
            var status = await compiler.CompileAssemblyAsync(batch);

            if (status.Item1)
            {
                ExeFilePath = GetExeFileName();
                // On success the instrumented assembly replaces the script loaded from the plain
                // build.
                LoadScript(ExeFilePath);
            }
            else
            {
                string debugMessage = "Error in OnDebug processing";

                if (status.Item2 != null && status.Item2.Count > 0)
                {
                    debugMessage += "(" + status.Item2[0].DisplayText + ")";
                }

                // The first instrumented-build message is added under the module's path, while the
                // returned flag reports the failure.
                errors.Add(new CompilerError(this.label, debugMessage, 0, 0));
            }

            // Only a separate temporary debug file is deleted. When writing it failed, the
            // original file name came back and is left alone.
            if (debugFileName != fileName)
            {
                try { File.Delete(debugFileName); }
                catch (Exception) { }
            }

            return new Tuple<bool, List<CompilerError>>(status.Item1, errors);
        }

        private string CreateDebugCommandsInSourceCode(string fileName, bool insertDebugCommands)
        {
            // The file's encoding is detected again so that the debug copy is written with the
            // same one.
            Encoding encoding = DetectEncoding(File.ReadAllBytes(fileName), Encoding.Default);

            IParser cs = ParserFactory.CreateParser(fileName, encoding);
            string debugFileName;
            Formatter f;
            try
            {
            // Parse errors are not caught here; the finally block only disposes the parser before
            // the exception reaches the caller.
            cs.Parse();
            System.Collections.IList l = cs.CompilationUnit.Children;

            // Profiling instruments statements; otherwise debug calls are injected into the parsed
            // tree.
            if (this.solution.Settings.ProfileEnabled)
            {
                ProfilerInstrumenter visitor = new ProfilerInstrumenter(insertDebugCommands);
                visitor.Execute(cs.CompilationUnit, l);
                visitor.InstrumentStatements(l);
            }
            else
            {
                DebugCallInjector visitor = new DebugCallInjector(insertDebugCommands);
                visitor.Execute(cs.CompilationUnit, l);
                visitor.ApplyDebugInstrumentation(l);
            }

            // The output directory is joined by plain concatenation, so it must end with a
            // separator. For example, "Foo.cs" becomes "Foo_debug.cs".
            debugFileName = OutputDirectory + Path.GetFileNameWithoutExtension(fileName) + "_debug" + Path.GetExtension(fileName);

            f = new Formatter();
            f.Execute(cs.CompilationUnit, null);
            }
            finally
            {
                cs.Dispose();
            }

            try
            {
                string text = f.FormattedSource;

                using (StreamWriter fs = new StreamWriter(debugFileName, false, encoding))
                {
                    fs.Write(text);
                }
            }
            catch (Exception)
            {
                // A write failure returns the original name, so the caller compiles the
                // uninstrumented source a second time.
                return fileName;
            }

            return debugFileName;
        }
        #endregion

        public bool IsWritable
        {
            // Always the inverse of isEnabled; assignments are ignored.
            get { return !isEnabled; }
            set { }
        }

        protected virtual bool InsertDebugCommand
        {
            get
            {
                // Debug commands are requested by default; derived modules may turn them off.
                return true;
            }
        }

        internal override async Task<bool> Compile()
        {
            // The source is refreshed and saved first, because the compiler reads the file at
            // label, not the text in memory.
            RaiseChanged();
            RefreshSource();
            Save();

            Tuple<bool, List<CompilerError>> res = await ParseAndCompileAsync(label);

            // An empty error list raises a default CompilerResult; otherwise the errors are
            // attached. The returned flag comes separately from the build result.
            if (res.Item2.Count == 0)
                RaiseModuleEvent(new CompilerResult());
            else
                RaiseModuleEvent(new CompilerResult(res.Item2));

            return res.Item1;
        }

        public ProjectContent References
        {
            get { return projectContent; }
        }

        private void LoadReferenceContents()
        {
            try
            {
                // Double-checked creation: the lock is taken only while the shared registry does
                // not yet exist.
                if (contentRegistry == null)
                {
                    lock (registrySync)
                    {
                        if (contentRegistry == null)
                            contentRegistry = new ProjectContentRegistry();
                    }
                }

                // Rebuilt from scratch each time: mscorlib first, then every reference file that
                // exists.
                projectContent.ReferencedContents.Clear();
                projectContent.AddReferencedContent(contentRegistry.Mscorlib);

                foreach (string path in GetReferencesPath())
                {
                    if (File.Exists(path))
                    {
                        try
                        {
                            // An assembly that fails to load is skipped without stopping the
                            // others.
                            AssemblyContent content = AssemblyReader.LoadAssembly(path, contentRegistry);
                            projectContent.AddReferencedContent(content);
                        }
                        catch (Exception) { }
                    }
                }
            }
            catch (Exception) { }
        }
    }
}
