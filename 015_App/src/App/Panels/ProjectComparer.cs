namespace App.Panels
{
    /// <summary>How the script lookup matches a project file to a name when it opens a script's source (the lookup hands one along).</summary>
    public class ProjectComparer
    {
    }
}
