namespace Resources
{
    /// <summary>A control that can be asked to redraw itself.</summary>
    public interface IRefreshable
    {
    }
}
