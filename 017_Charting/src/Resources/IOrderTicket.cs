namespace Resources
{
    /// <summary>A control that places orders (the order entry); named only in its class list.</summary>
    public interface IOrderTicket
    {
    }
}
