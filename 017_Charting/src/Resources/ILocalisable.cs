namespace Resources
{
    /// <summary>
    /// The mark of a screen whose texts come from the language files; nothing is called through it.
    /// </summary>
    public interface ILocalisable
    {
    }
}
