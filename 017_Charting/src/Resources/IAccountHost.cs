namespace Resources
{
    /// <summary>A control that works for one account.</summary>
    public interface IAccountHost
    {
    }
}
