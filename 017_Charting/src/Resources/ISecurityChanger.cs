namespace Resources
{
    /// <summary>A control whose symbol can be changed from outside (the order entry); named only in its class list.</summary>
    public interface ISecurityChanger
    {
    }
}
