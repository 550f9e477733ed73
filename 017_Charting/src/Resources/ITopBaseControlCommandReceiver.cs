namespace Resources
{
    /// <summary>A control that takes the commands of the panel header above it (the order entry); named only in its class list.</summary>
    public interface ITopBaseControlCommandReceiver
    {
    }
}
