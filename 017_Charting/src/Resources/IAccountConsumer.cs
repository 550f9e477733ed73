namespace Resources
{
    /// <summary>A control that works on the account it is given (the order entry); named only in its class list.</summary>
    public interface IAccountConsumer
    {
    }
}
