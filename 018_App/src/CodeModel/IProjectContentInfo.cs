namespace CodeModel
{
    /// <summary>
    /// The content (the classes of a project and of its references) a type of the code model belongs to.
    /// </summary>
    public interface IProjectContentInfo
    {
    }
}
