namespace App.Panels
{
    /// <summary>
    /// What a node of the script lookup's tree holds: a script with the class it declares (its description lines
    /// for the info pop-up), or a project folder. For a sub-component, Script holds the parent node instead.
    /// </summary>
    public class ScriptTreeItem
    {
        public ScriptTreeItem(object script, object className)
        {
            Script = script;
            ClassName = className;
        }

        public ScriptTreeItem(bool isProject)
        {
            IsProject = isProject;
        }

        public object Script { get; set; }

        public object ClassName { get; set; }

        public bool IsProject { get; set; }

        public bool IsSubComponent { get; set; }

        /// <summary>The header and value lines the info image shows (a string[]), or an empty string when the
        /// description is hidden.</summary>
        public object Description { get; set; }
    }
}
