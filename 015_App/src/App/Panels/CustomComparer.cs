namespace App.Panels
{
    /// <summary>The match for the imported custom scripts' folder: a project file by the script file's own name.</summary>
    public class CustomComparer : ProjectComparer
    {
    }
}
