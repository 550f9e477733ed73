/*
 * Compiles one script file into a DLL by running the .NET command-line compiler as a child process
 * and turning its console output into CompilerError entries. CompileAssemblyAsync names the target
 * DLL and hands a CompileJob to Compile. Compile creates the output folder, builds the argument
 * string, runs it through DoExecute (which finds the compiler executable with GetCompilerPath) and
 * passes the output lines to the parser chosen by the source file's extension. Every result is a
 * tuple of a success flag and the error list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using ScriptCompilerServices.NET;

namespace BuildTools
{
    internal class ExternalCompiler
    {

        /// <summary>
        /// Folder creation, launch and parse failures are each added as one entry filed under the
        /// options' FileName and returned with a false flag.
        /// </summary>
        private async Task<Tuple<bool, List<CompilerError>>> Compile(CompileJob compilerParams)
        {
            var files = compilerParams.FileNames;
            var target = compilerParams.GeneratedDll;
            var errors = new List<CompilerError>();

            var folder = Path.GetDirectoryName(target);

            try
            {
                Directory.CreateDirectory(folder);
            }
            catch (Exception ex)
            {
                errors.Add(new CompilerError(compilerParams.Options.FileName, ex.Message));
                return Tuple.Create(false, errors);
            }


            var sb = "";
            var ext = Path.GetExtension(compilerParams.Options.FileName);

            string options = "";

            {

                var opt_optimize = compilerParams.Options.Optimize ? "/optimize " : "";


                var opt_ref = "";
                // Each reference path is quoted and followed by a comma, and the trailing comma is
                // then removed, so ["a.dll","b.dll"] becomes /reference:"a.dll","b.dll" plus a
                // space. The count check keeps Remove from running on an empty string.
                if (compilerParams.Options.Outputs.Count > 0)
                {
                    for (int i = 0; i < compilerParams.Options.Outputs.Count; i++)
                    {
                        opt_ref += "\"" + compilerParams.Options.Outputs[i] + "\",";
                    }
                    opt_ref = opt_ref.Remove(opt_ref.Length - 1, 1);
                    opt_ref = "/reference:" + opt_ref + " ";
                }

                string inputs = "";
                // Each source path is quoted and gets a leading space, which separates it from the
                // /out value.
                for (int i = 0; i < files.Length; i++)
                {
                    inputs += " \"" + files[i] + "\"";
                }

                // With one reference and Optimize set, this gives /target:library
                // /reference:"a.dll" /optimize  /utf8output /platform:x86 /out:"C:\o\x.dll"
                // "C:\s\x.cs"; index {3} always inserts an empty string.
                sb = string.Format("{0}/target:library {5}{3}{4} /utf8output /platform:x86 /out:\"{1}\"{2}",
                                    options, target, inputs, "", opt_optimize, opt_ref);
            }


            //执行编译
            var (ret, output) = await DoExecute(compilerParams.Options, sb);
            string outputStr = output;
            // A failed launch reports its cause as a single error entry.
            if (!ret)
            {
                errors.Add(new CompilerError(compilerParams.Options.FileName, outputStr));
                return Tuple.Create(false, errors);
            }

            //分析编译错误
            var parser = GetErrorParser(ext);

            try
            {
                // StringSplitOptions.None keeps empty lines, so the parser receives every line the
                // compiler printed.
                var outputs = outputStr.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

                // The parser appends to the same list that holds any earlier entries, and its
                // return value decides success.
                var hasErrors = parser.ParseErrors(compilerParams.Options.FileName, outputs, ref errors);

                if (!hasErrors)
                {
                    // Output without parsed errors is not enough: the DLL must also exist. On
                    // success the list is still returned and may hold entries the parser added.
                    if (!File.Exists(target))
                    {
                        errors.Add(new CompilerError(compilerParams.Options.FileName, "Target library isn't created"));
                        return Tuple.Create(false, errors);
                    }
                    else
                        return Tuple.Create(true, errors);
                }
                return Tuple.Create(false, errors);
            }
            catch (Exception ex)
            {
                errors.Add(new CompilerError(compilerParams.Options.FileName, ex.Message));
                return Tuple.Create(false, errors);
            }
        }

        /// <summary>
        /// The result is used as a folder-name prefix. For "unknown", the search finds only folders
        /// whose names begin with that text.
        /// </summary>
        static string GetFrameworkShortString(FrameworkVersion framework)
        {
            switch (framework)
            {
                case FrameworkVersion.v11:
                    return "v1.1";
                case FrameworkVersion.v20:
                    return "v2.0";
                case FrameworkVersion.v30:
                    return "v3.0";
                case FrameworkVersion.v35:
                    return "v3.5";
                case FrameworkVersion.v40:
                    return "v4.0";
                default:
                    return "unknown";
            }
        }
        /// <summary>
        /// 优先目录的exe
        /// 其次版本指定的exe
        /// 最后runtime的exe
        /// </summary>
        /// <param name="ext"></param>
        /// <returns></returns>
        private string GetCompilerPath(string ext, FrameworkVersion framework)
        {
            // This is the assembly that contains this code. An empty Location leaves
            // roslynEntryDir null, which skips the roslyn folder.
            var entryAssembly = Assembly.GetExecutingAssembly();
            string roslynEntryDir = null;
            if (entryAssembly != null && !string.IsNullOrEmpty(entryAssembly.Location))
            {
                roslynEntryDir = Path.Combine(Path.GetDirectoryName(entryAssembly.Location), "roslyn");
            }

            var runtime = RuntimeEnvironment.GetRuntimeDirectory();
            var path = runtime;
            try
            {
                // With a runtime folder such as ...\Framework\v4.0.30319\, trimming the backslash
                // makes the parent the Framework folder, and a prefix of v3.5 then picks a sibling
                // v3.5 folder. If several folders match, the first one returned is used. Any
                // failure keeps the runtime folder.
                var currentVersionFolder = Directory.GetParent(path.TrimEnd('\\'));
                var frameworkString = GetFrameworkShortString(framework);
                var versionFolders = currentVersionFolder.GetDirectories(frameworkString + "*", SearchOption.TopDirectoryOnly);
                if (versionFolders.Length > 0)
                    path = versionFolders[0].FullName;
            }
            catch (Exception)
            {
                path = runtime;
            }

            var cscExe = "";

            // For any other extension the name stays empty, so each check tests a directory path
            // and the runtime folder itself is returned.
            switch (ext)
            {
                case ".cs":
                    cscExe = "csc.exe";
                    break;
                case ".vb":
                    cscExe = "vbc.exe";
                    break;
            }

            var fileNamePath = roslynEntryDir == null ? null : Path.Combine(roslynEntryDir, cscExe);
            // The lookup order is the roslyn folder, then the version folder, then the runtime
            // folder. File.Exists returns false for null, and the final path is returned without
            // being checked.
            if (!File.Exists(fileNamePath))
            {
                fileNamePath = Path.Combine(path, cscExe);
            }

            if (!File.Exists(fileNamePath))
            {
                fileNamePath = Path.Combine(runtime, cscExe);
            }

            return fileNamePath;


        }

        private async Task<Tuple<bool, string>> DoExecute(CompileOptions item, string command)
        {
            try
            {
                // The blocking process work runs on a task. An exception from Process.Start faults
                // that task, and await rethrows it into the catch below.
                return await Task<Tuple<bool, string>>.Factory.StartNew(() =>
                {
                    var ext = Path.GetExtension(item.FileName);
                    string output = null;

                    using (var process = new Process())
                    {
                        process.StartInfo.FileName = GetCompilerPath(ext, item.TargetFramework);
                        process.StartInfo.Arguments = command;
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.RedirectStandardOutput = true;
                        process.StartInfo.RedirectStandardError = true;
                        process.StartInfo.CreateNoWindow = true;
                        process.Start();

                        // Standard output and standard error are read fully before waiting, so a
                        // full pipe cannot stall the compiler; standard error is appended to output.
                        var errorTask = process.StandardError.ReadToEndAsync();
                        output = process.StandardOutput.ReadToEnd();

                        process.WaitForExit();
                        // A true flag means only that the process ran to exit; the exit code is
                        // not read. Standard error text comes after standard output.
                        output += errorTask.Result;

                        return Tuple.Create(true, output);
                    }
                });
            }
            catch (Exception ex)
            {
                return Tuple.Create(false, ex.Message);
            }
        }


        /// <summary>
        /// An extension other than .cs or .vb throws here, and Compile does not catch it.
        /// </summary>
        private OutputParser GetErrorParser(string ext)
        {
            switch (ext)
            {
                case ".cs":
                    return new CompilerOutputParser();
                case ".vb":
                    return new SourceErrorParser();
                default:
                    throw new ArgumentException("Error Parser is not found for this language!");
            }
        }

        internal async Task<Tuple<bool, List<CompilerError>>> CompileAssemblyAsync(CompileOptions item)
        {
            // The DLL is named after OriginalFileName, while the file compiled is FileName:
            // "Script.cs" in C:\out gives C:\out\Script.dll.
            var filename = Path.GetFileNameWithoutExtension(item.OriginalFileName);
            var compileOutputFileFullPath = Path.Combine(item.OutputDirectory, filename + ".dll");

            return await Compile(new CompileJob(item, new string[] { item.FileName }, compileOutputFileFullPath));
        }
    }
}
