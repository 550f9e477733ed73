namespace App.Panels
{
    /// <summary>
    /// A script project of the module store under the script lookup's names: the version text of its description document.
    /// </summary>
    public static class ScriptProjectNames
    {
        extension(ProjectModel.ProjectEntry project)
        {

            public string GetVersion() => ReadText(project, "version");
        }

        private static string ReadText(ProjectModel.ProjectEntry project, string name)
        {
            if (project.Description == null)
                return string.Empty;
            return ProjectModel.ProjectRegistry.GetXmlValue(project.Description, name, false) as string ?? string.Empty;
        }
    }
}
