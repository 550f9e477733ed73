using System;
using System.Collections.Generic;
using System.IO;
using BuildTools;
using Charting;

namespace Scripting
{
    /// <summary>
    /// The command-line compile (RREB.exe /compile "/out:DIR" FILE...): each script file is
    /// compiled with the program's own compiler (BuildTools.ExternalCompiler, as the script editor
    /// uses it) against the assemblies scripts build on (AppConfig.CoreAssemblyFiles beside the
    /// program), into FILE.dll in the output folder, or beside the file when none is given. The
    /// compiler's errors are written to the console.
    /// </summary>
    internal static class ScriptCompiler
    {
        internal static void Compile(List<string> files, string outDir)
        {
            var compiler = new ExternalCompiler();
            string programFolder = Path.GetDirectoryName(typeof(ScriptCompiler).Assembly.Location);
            foreach (string file in files)
            {
                string source = Path.GetFullPath(file);
                var options = new CompileOptions(source, outDir ?? Path.GetDirectoryName(source), source);
                foreach (string reference in AppConfig.CoreAssemblyFiles)
                {
                    string path = Path.Combine(programFolder, reference);
                    if (File.Exists(path))
                        options.Outputs.Add(path);
                }
                Tuple<bool, List<CompilerError>> result = compiler.CompileAssemblyAsync(options).Result;
                foreach (CompilerError error in result.Item2)
                    System.Console.WriteLine(error.DisplayText);
                System.Console.WriteLine(file + (result.Item1 ? ": compiled" : ": not compiled"));
            }
        }
    }
}
