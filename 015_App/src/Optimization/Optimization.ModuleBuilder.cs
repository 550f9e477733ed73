using System;
using System.Collections.Generic;
using System.IO;

namespace Optimization
{
	// The console compile goes through the program's script solution: the module factory is the solution (the same
	// (settings, module information, bool) constructor; CreateModule is its AddModule, which opens a file as a
	// module), the code module is its source module.
	using ModuleFactory = App.Scripting.Solution;
	using CodeModule = App.Scripting.ScriptModule2;
	using ScriptModule = App.Scripting.ScriptModule;

	public static partial class ModuleBuilder
	{
		/// <summary>
		/// Compiles each file on its own; one file failing or throwing is reported to the console
		/// and the rest still build.
		/// </summary>
		public static void CompileModules(List<string> files, string outputDirectory = null)
		{
			string imports = "[%PROGRAM%]";
			int sucessCounter = 0;
			for (int counter = 0; counter < files.Count; counter++)
			{
				string filepath = files[counter];
				try
				{
					ModuleFactory factory = new ModuleFactory(new ImportsResolver(imports), new ModuleNameResolver(Path.GetFileNameWithoutExtension(filepath)), false);
					CodeModule module = factory.AddModule(filepath, false) as CodeModule;
					if (module == null)
					{
						Console.WriteLine("build failed, cannot create module from file: '" + filepath + "'");
						continue;
					}
					((ScriptModule)module).OutputDirectory = string.IsNullOrEmpty(outputDirectory) ? Path.GetDirectoryName(filepath) : outputDirectory;
					// The compiler's messages of the file, each with its place.
					module.ModuleStatusChanged += (sender, result) =>
					{
						if (result.errors != null)
							foreach (BuildTools.CompilerError error in result.errors)
								Console.WriteLine("     " + filepath + "(" + error.Line + "," + error.Column + "): " + error.DisplayText);
					};
					// Blocks on the async build through Result, so files compile one at a time in
					// list order.
					if (!factory.BuildAsync(module).Result)
					{
						Console.WriteLine("build failed: '" + filepath + "'");
					}
					else
					{
						sucessCounter++;
					}
				}
				catch (Exception e)
				{
					Console.WriteLine("     exception during build '" + filepath + "'\n     exceptiom message is:\n     " + e.Message);
				}
			}
			// The summary is printed only when at least one file succeeded; a run where all fail
			// prints only the per-file errors.
			if (sucessCounter > 0)
			{
				Console.WriteLine(sucessCounter.ToString() + " files compiled sucessfully to " + (string.IsNullOrEmpty(outputDirectory) ? "initial directories" : outputDirectory));
			}
		}
	}
}
