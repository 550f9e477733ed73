/*
 * Holds the settings for compiling one file: the working and original file names, the output
 * directory, a list of outputs, code generation flags and the target framework.
 */
using Runtime.Shared;
using System.Collections.Generic;

namespace BuildTools
{
	internal class CompileOptions
	{
		private string fileName;
		internal string FileName
		{
			get { return fileName; }
			set { fileName = value; }
		}

		/// <summary>
		/// Read-only after construction, unlike FileName, which callers may replace.
		/// </summary>
		private string originalFileName;
		internal string OriginalFileName => originalFileName;

		private string outputDirectory;
		internal string OutputDirectory
		{
			get { return outputDirectory; }
			set { outputDirectory = value; }
		}

		private List<string> outputs;
		internal List<string> Outputs => outputs;

		private bool allowUnsafeCode;
		internal bool AllowUnsafeCode
		{
			get { return allowUnsafeCode; }
			set { allowUnsafeCode = value; }
		}

		private bool optimize;
		internal bool Optimize
		{
			get { return optimize; }
			set { optimize = value; }
		}

		private bool includeDebugInfo;
		internal bool IncludeDebugInfo
		{
			get { return includeDebugInfo; }
			set { includeDebugInfo = value; }
		}

		private bool treatWarningsAsErrors;
		internal bool TreatWarningsAsErrors
		{
			get { return treatWarningsAsErrors; }
			set { treatWarningsAsErrors = value; }
		}

		private ScriptCompilerServices.NET.FrameworkVersion targetFramework;
		internal ScriptCompilerServices.NET.FrameworkVersion TargetFramework
		{
			get { return targetFramework; }
			set { targetFramework = value; }
		}

		/// <summary>
		/// The output directory is the second argument and the original file name the third.
		/// Outputs starts as an empty list for callers to fill.
		/// </summary>
		internal CompileOptions(string fileName, string outputDir, string originalFileName)
		{
			this.fileName = fileName;
			this.originalFileName = originalFileName;
			outputDirectory = outputDir;
			outputs = new List<string>();
		}
	}
}
