namespace Resources
{
    /// <summary>
    /// A screen (form) of the program that the client API looks into for its tables; nothing is
    /// called through it.
    /// </summary>
    public interface IScreen
    {
    }
}
