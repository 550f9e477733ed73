namespace Resources
{
    /// <summary>A control items can be dragged from and dropped on (the portfolio list); a marker, no member is asked of it.</summary>
    public interface IItemDragManager
    {
    }
}
