namespace Screens
{
    /// <summary>The form of a message's text: plain text.</summary>
    public enum MessageFormat
    {
        Text
    }
}
