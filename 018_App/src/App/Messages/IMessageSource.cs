namespace App.Messages
{
    /// <summary>
    /// A vendor stream whose decoded messages can be listened to.
    /// </summary>
    public interface IMessageSource
    {
    }
}
