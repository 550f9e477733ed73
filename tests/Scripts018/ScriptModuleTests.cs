using System;
using System.IO;
using App.Scripting;
using Optimization;
using Xunit;

namespace Tests.Scripts018
{
    /// <summary>
    /// The script compiler job as the program runs it (RREB.exe /compile, Optimization.ModuleBuilder): a script file is
    /// opened as a module of a script solution and built by ScriptModule.Compile with the program's own compiler,
    /// against TradeApi.dll and TradeLogic.dll in RREB's bin folder.
    /// </summary>
    public class ScriptModuleTests
    {
        private static string Root => Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", ".."));

        private static bool Build(string source, string output, bool debug = false)
        {
            string programBin = Path.Combine(Root, "019_RREB", "bin", "Debug");
            var solution = new Solution(new ImportsResolver(programBin), new ModuleNameResolver(Path.GetFileNameWithoutExtension(source)), false);
            var module = solution.AddModule(source, false) as ScriptModule2;
            Assert.NotNull(module);
            module.OutputDirectory = output;
            module.isEnabled = debug;
            return solution.BuildAsync(module).GetAwaiter().GetResult();
        }

        [Fact]
        public void ScriptModuleCompilesAScriptAndRejectsABrokenOne()
        {
            string work = Path.Combine(Path.GetTempPath(), "scripts018-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            string good = Path.Combine(work, "ATRBands.cs");
            File.Copy(Path.Combine(Root, "001_ATRBands", "src", "ATRBands.cs"), good);
            string broken = Path.Combine(work, "Broken.cs");
            File.WriteAllText(broken, "using System;\nclass Broken { void F() { int x = ; } }\n");

            Assert.True(Build(good, work));
            Assert.True(File.Exists(Path.Combine(work, "ATRBands.dll")));
            Assert.False(Build(broken, work));
            Assert.False(File.Exists(Path.Combine(work, "Broken.dll")));
        }

        /// <summary>
        /// A script whose file name holds a dot builds into a library named after the whole file name, which the
        /// module then loads and points at, so two such scripts sharing the first part do not overwrite each other's
        /// library.
        /// </summary>
        [Fact]
        public void ScriptWithADottedNameBuildsALibraryOfItsWholeName()
        {
            string work = Path.Combine(Path.GetTempPath(), "scripts018-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            string dotted = Path.Combine(work, "ATRBands.Copy.cs");
            File.Copy(Path.Combine(Root, "001_ATRBands", "src", "ATRBands.cs"), dotted);

            string programBin = Path.Combine(Root, "019_RREB", "bin", "Debug");
            var solution = new Solution(new ImportsResolver(programBin), new ModuleNameResolver("ATRBands.Copy"), false);
            var module = solution.AddModule(dotted, false) as ScriptModule2;
            module.OutputDirectory = work;

            Assert.True(solution.BuildAsync(module).GetAwaiter().GetResult());
            Assert.True(File.Exists(Path.Combine(work, "ATRBands.Copy.dll")));
            Assert.False(File.Exists(Path.Combine(work, "ATRBands.dll")));
            Assert.NotNull(module.TestModule);
            Assert.False(module.NeedCompilation);
        }

        /// <summary>
        /// Opening a script that the solution already holds (a second editor, a second run of the same strategy)
        /// gives the module the solution holds, not a new one left outside it.
        /// </summary>
        [Fact]
        public void OpeningAnOpenScriptAgainGivesTheModuleTheSolutionHolds()
        {
            string work = Path.Combine(Path.GetTempPath(), "scripts018-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            string source = Path.Combine(work, "ATRBands.cs");
            File.Copy(Path.Combine(Root, "001_ATRBands", "src", "ATRBands.cs"), source);
            string programBin = Path.Combine(Root, "019_RREB", "bin", "Debug");
            var solution = new Solution(new ImportsResolver(programBin), new ModuleNameResolver("ATRBands"), false);

            ProjectModule first = solution.AddModule(source, false);
            ProjectModule second = solution.AddModule(source, false);

            Assert.NotNull(first);
            Assert.Same(first, second);
            Assert.Same(solution.GetModule(source), second);
        }

        /// <summary>
        /// The script editor's debug build: the module's source is copied with the debugger's calls put in
        /// (DebugCallInjector: OnDebug before statements, the method dumps and local variables) and that copy is built;
        /// the plain build has none of them.
        /// </summary>
        [Fact]
        public void DebugBuildPutsTheDebuggersCallsIntoTheScript()
        {
            string work = Path.Combine(Path.GetTempPath(), "scripts018-" + Guid.NewGuid().ToString("N"));
            string plain = Path.Combine(work, "plain");
            string debug = Path.Combine(work, "debug");
            Directory.CreateDirectory(plain);
            Directory.CreateDirectory(debug);
            File.Copy(Path.Combine(Root, "022_Volume", "src", "VOLUME.cs"), Path.Combine(plain, "VOLUME.cs"));
            File.Copy(Path.Combine(Root, "022_Volume", "src", "VOLUME.cs"), Path.Combine(debug, "VOLUME.cs"));

            Assert.True(Build(Path.Combine(plain, "VOLUME.cs"), plain + Path.DirectorySeparatorChar));
            Assert.True(Build(Path.Combine(debug, "VOLUME.cs"), debug + Path.DirectorySeparatorChar, true));

            string plainLibrary = System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(Path.Combine(plain, "VOLUME.dll")));
            string debugLibrary = System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(Path.Combine(debug, "VOLUME.dll")));
            foreach (string call in new[] { "OnDebugStatic", "PushMethodDumpStatic", "RegisterLocalVariableStatic" })
            {
                Assert.DoesNotContain(call, plainLibrary);
                Assert.Contains(call, debugLibrary);
            }
            Assert.False(File.Exists(Path.Combine(debug, "VOLUME_debug.cs")));
        }

        /// <summary>
        /// The program's compiler (BuildTools.ExternalCompiler, csc beside the program) reports a broken script's
        /// error with its code and position, as the script editor lists it.
        /// </summary>
        [Fact]
        public void CompilerReportsTheErrorAndItsPosition()
        {
            string work = Path.Combine(Path.GetTempPath(), "scripts018-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            string broken = Path.Combine(work, "Broken.cs");
            File.WriteAllText(broken, "using System;\nclass Broken { void F() { int x = ; } }\n");

            var result = new BuildTools.ExternalCompiler().CompileAssemblyAsync(new BuildTools.CompileOptions(broken, work, broken)).GetAwaiter().GetResult();

            Assert.False(result.Item1);
            BuildTools.CompilerError error = Assert.Single(result.Item2, e => !e.IsWarning);
            Assert.Equal("error CS1525", error.Code);
            Assert.Equal(2, error.Line);
            Assert.Equal(35, error.Column);
        }
    }
}
