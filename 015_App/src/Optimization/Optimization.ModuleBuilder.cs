using System;
using System.Collections.Generic;
using System.IO;

namespace Optimization
{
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
					CodeModule module = factory.CreateModule(filepath, false) as CodeModule;
					if (module == null)
					{
						Console.WriteLine("build failed, cannot create module from file: '" + filepath + "'");
						continue;
					}
					((ScriptModule)module).OutputDirectory = string.IsNullOrEmpty(outputDirectory) ? Path.GetDirectoryName(filepath) : outputDirectory;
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
