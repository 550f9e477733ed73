namespace Resources
{
    /// <summary>
    /// The mark of a control whose texts follow a language of their own (the connection status
    /// box of the main window). Nothing is called through it.
    /// </summary>
    public interface ICustomLanguageText
    {
    }
}
