using System;
using System.Text;
using com.TalnoNor.Trading.util;
using Resources;
using Runtime.Shared;
using ScriptCompilerServices.NET;

namespace Optimization
{
    /// <summary>
    /// The build settings of the command-line compile (ModuleBuilder.CompileModules, RREB.exe /compile): the
    /// scripts' imports, the assemblies they are built against, come from the given folder ("[%PROGRAM%]", the
    /// program's folder); paths use the program's folder markers as the builder's settings do; messages go to the
    /// console. No profiling; the framework (.NET 4) and the encoding the builder's settings take by default.
    /// </summary>
    public class ImportsResolver : Trading.Platform.BuildSettings
    {
        private readonly string importsFolder;

        public ImportsResolver(string importsFolder)
        {
            this.importsFolder = importsFolder;
        }

        public string GetAbstractPath(string path)
        {
            return Utils.CollapsePath(path);
        }

        public string GetRealPath(string path)
        {
            return Utils.ResolvePath(path);
        }

        /// <summary>Modules build into the imports folder unless the compile gives them an output folder.</summary>
        public string GetOutputDirectory(ProjectType projectType)
        {
            return GetRealPath(importsFolder);
        }

        public void Log(string s)
        {
            Console.WriteLine(s);
        }

        public string PATH_PROGRAM_FOLDER
        {
            get { return importsFolder; }
        }

        public string PATH_APPLICATION_DATA_SCRIPTS
        {
            get { return "[%APP_DATA%]\\Scripts"; }
        }

        public string PATH_MY_SCRIPTS
        {
            get { return ProjectPaths.MyScriptsFolder; }
        }

        public string PCMMethod
        {
            get { return "ZIP"; }
        }

        public FrameworkVersion FrameworkVersion
        {
            get { return FrameworkVersion.v40; }
        }

        public object GetCSharpClass()
        {
            return new Runtime.Script.CSharpScript();
        }

        public Scripting2.IScriptHost GetPlatformClass()
        {
            return new Indicators.VendorScriptProxy();
        }

        /// <summary>UTF-8, else the system's code page, as the builder's settings choose by default.</summary>
        public EncodingInfo DefaultEncoding
        {
            get
            {
                EncodingInfo fallback = null;
                foreach (EncodingInfo info in Encoding.GetEncodings())
                {
                    if (info.Name == Encoding.UTF8.BodyName)
                        return info;
                    if (info.Name == Encoding.Default.BodyName)
                        fallback = info;
                }
                return fallback;
            }
        }

        public bool ProfileEnabled { get; set; }
    }
}
