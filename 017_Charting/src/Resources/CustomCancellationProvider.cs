namespace Resources
{
    /// <summary>A control that can cancel the request it started (the order entry); named only in its class list.</summary>
    public interface CustomCancellationProvider
    {
    }
}
