/*
 * Supplies a script compiler with a fixed environment for building C# strategies.
 * ScriptPathProvider answers its queries for paths, the output directory, the default encoding and
 * handler objects, and StrategyModuleInfo describes a module as a C# strategy with constant
 * metadata. Both are private nested classes of ScriptPaths, so only code inside this static class
 * can create them. Most path queries return the input unchanged or a bracketed placeholder token.
 * Real paths come from Utils.GetPath, and the output directory comes from the project path
 * resources.
 */
using ScriptCompilerServices.NET;
using System;
using System.Linq;
using System.Text;
using TradeLogic;

namespace Optimization
{
    using IProjectInfo = App.Scripting.IModuleInfo;
    public static class ScriptPaths
    {

        /// <summary>
        /// Keeps the caller's script folder and an encoding looked up once at construction; the
        /// other members return constants or new objects on each call.
        /// </summary>
        private class ScriptPathProvider : CompilationState
        {
            private string PathMyScripts;
            private System.Text.EncodingInfo DefEncoding;
            private bool profileEnabled;

            public ScriptPathProvider(string pathMyScripts)
            {
                PathMyScripts = pathMyScripts;
                // Searches the system's registered encodings for the one named windows-1251; if
                // none matches, FirstOrDefault leaves DefEncoding null and DefaultEncoding then
                // returns null.
                var encodings = System.Text.Encoding.GetEncodings();
                DefEncoding = encodings
                    .Where(x => x.Name == "windows-1251").FirstOrDefault();
            }
            /// <summary>
            /// Returns the path unchanged; only GetRealPath maps a path through Utils.GetPath.
            /// </summary>
            public string GetAbstractPath(string path)
            {
                return path;
            }

            public string GetRealPath(string path)
            {
                return com.TalnoNor.Trading.util.Utils.GetPath(path);
            }

            /// <summary>
            /// The project type is ignored, so every project type gets the same compiled DLL
            /// directory.
            /// </summary>
            public string GetOutputDirectory(Runtime.Shared.ProjectType ProjectType)
            {
                return Resources.ProjectPaths.CompiledDLLDirectory();
            }

            /// <summary>
            /// Messages passed here are discarded.
            /// </summary>
            public void log(string s)
            {
            }

            /// <summary>
            /// Returns a bracketed token rather than a resolved folder;
            /// PATH_APPLICATION_DATA_SCRIPTS adds a Scripts subfolder to its own token.
            /// </summary>
            public string PATH_PROGRAM_FOLDER
            {
                get
                {
                    return "[%PROGRAM%]";
                }
            }
            public string PATH_APPLICATION_DATA_SCRIPTS
            {
                get
                {
                    return "[%APP_DATA%]\\Scripts";
                }
            }
            public string PATH_MY_SCRIPTS
            {
                get
                {
                    return PathMyScripts;
                }
            }
            public string PCMMethod
            {
                get
                {
                    return "";
                }
            }
            public FrameworkVersion FrameworkVersion
            {
                get
                {
                    return FrameworkVersion.v40;
                }
            }

            /// <summary>
            /// Each call creates a new instance, so callers never share one object.
            /// </summary>
            public object GetCSharpClass()
            {
                return new Runtime.Script.CSharpScript();
            }
            public TradeInterfaces.ICompileStateHandlerLib GetPlatformClass()
            {
                return new LibCompileStateHandler();
            }
            public System.Text.EncodingInfo DefaultEncoding
            {
                get
                {
                    return DefEncoding;
                }
            }
            public bool ProfileEnabled
            {
                get
                {
                    return profileEnabled;
                }
                set
                {
                    profileEnabled = value;
                }
            }
        }

        /// <summary>
        /// Reports a fixed C# strategy module in which only Name, set at construction, and
        /// FileName, set by Init, differ between instances.
        /// </summary>
        private class StrategyModuleInfo : IScriptFileInfo, IProjectInfo
        {
            public StrategyModuleInfo(string name)
            {
                this.Name = name;
            }

            public string Name { get; }

            public string FileName { get; private set; }

            public Runtime.Shared.ProgramLanguage ModuleLanguage => Runtime.Shared.ProgramLanguage.CSharp;
            public Runtime.Shared.ProjectType ModuleType => Runtime.Shared.ProjectType.Strategy;

            public string ModuleTypeName => nameof(Runtime.Shared.ProjectType.Strategy);

            public string Comments => "";

            public string Version => "";

            public string Author => "";

            public string Company => "";

            public string Copyright => "";

            /// <summary>
            /// Evaluated on every read, so two reads can return different times.
            /// </summary>
            public DateTime DateOfCreation => com.TalnoNor.Trading.util.Utils.GetCurrentDateTime();

            public DateTime ExpirationDate => new DateTime(3000, 1, 1);

            public string Password => "";
            /// <summary>
            /// The setter ignores its value, so the language always reads as C#.
            /// </summary>
            public Runtime.Shared.ProgramLanguage ExanLanguage
            {
                get => Runtime.Shared.ProgramLanguage.CSharp;
                set { }
            }
            /// <summary>
            /// Stores the file name and returns true for any input, including null.
            /// </summary>
            public bool Init(string fileName)
            {
                FileName = fileName;
                return true;
            }
            public Runtime.Script.PanelType PanelType =>
                Runtime.Script.PanelType.Custom;

            public Runtime.Script.CustomColumnType CustomColumnType =>
                Runtime.Script.CustomColumnType.OneForAll;

            public Runtime.Script.CustomSortType CustomSortType =>
                Runtime.Script.CustomSortType.AllDataAtATime;

            public string AllItemsDescription => null;
        }
    }
}
