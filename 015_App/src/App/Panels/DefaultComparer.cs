namespace App.Panels
{
    /// <summary>The plain match: a project file by its project's name.</summary>
    public class DefaultComparer : ProjectComparer
    {
    }
}
