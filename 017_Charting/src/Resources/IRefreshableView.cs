namespace Resources
{
    /// <summary>A view that redraws its data on request.</summary>
    public interface IRefreshableView
    {
    }
}
