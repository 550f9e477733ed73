/*
 * Matches files of any extension whose base name equals the project name.
 */
namespace AccountPerformance
{
	internal class ProjectNameMatcher : IProjectLoader
	{
		public bool OpenProject(string filename, string projectName)
		{
			return System.IO.Path.GetFileNameWithoutExtension(filename) == projectName;
		}
	}
}
