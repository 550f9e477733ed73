using System.Collections.Generic;

namespace Scripting
{
    /// <summary>
    /// The command-line compile (RREB.exe /compile "/out:DIR" FILE...) under the name the start calls it by. Its
    /// body is the program's Optimization.ModuleBuilder.CompileModules (same arguments): each file is opened as a
    /// module of a script solution and built by ScriptModule.Compile with the program's own compiler
    /// (BuildTools.ExternalCompiler) against the assemblies beside the program, into the output folder, or beside
    /// the file when none is given; failures and the count of compiled files go to the console.
    /// </summary>
    internal static class ScriptCompiler
    {
        internal static void Compile(List<string> files, string outDir)
        {
            // The program now runs as the console compiler (the builder then opens files without its UI checks).
            com.TalnoNor.Trading.util.Utils.isRunFromConsole = true;
            Optimization.ModuleBuilder.CompileModules(files, outDir);
        }
    }
}
