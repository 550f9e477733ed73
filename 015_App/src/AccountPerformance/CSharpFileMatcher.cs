/*
 * Accepts only .cs files whose base name, with or without a leading @, equals the project name.
 */
namespace AccountPerformance
{
	internal class CSharpFileMatcher : IProjectLoader
	{
		

		public bool OpenProject(string filename, string projectName)
		{
			if (System.IO.Path.GetExtension(filename) != ".cs")
			{
				return false;
			}
			filename = System.IO.Path.GetFileNameWithoutExtension(filename);
			return filename == projectName || filename == "@" + projectName;
		}
	}
}
