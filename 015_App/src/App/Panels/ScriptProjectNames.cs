namespace App.Panels
{
    /// <summary>
    /// A script project of the module store under the script lookup's names: its name and file (the script's file path),
    /// the name shown in the tree and described (the visible name), the short name (the file name without extension),
    /// the key the module store keeps it under (its lower-case path), its class (the project name), its group
    /// (category), whether it ships with the terminal (system), and the version text of its description document.
    /// </summary>
    public static class ScriptProjectNames
    {
        extension(ProjectModel.ProjectEntry project)
        {

            public string Category => project.GroupName;

            public string GetDescription() => project.VisibleName;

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
