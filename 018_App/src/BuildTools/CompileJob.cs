/*
 * Carries one compilation request: its options, the source file names and the path of the DLL to
 * produce.
 */
namespace BuildTools
{
	internal class CompileJob
	{
		public CompileOptions Options;
		public string[] FileNames;
		public string GeneratedDll;

		public CompileJob(CompileOptions item, string[] fileNames,string generatedDLL)
		{
			Options = item;
			FileNames = fileNames;
			GeneratedDll = generatedDLL;
		}
	}
}
