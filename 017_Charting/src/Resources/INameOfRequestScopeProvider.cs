namespace Resources
{
    /// <summary>A control that names the scope of the requests it sends (the order entry); named only in its class list.</summary>
    public interface INameOfRequestScopeProvider
    {
    }
}
