namespace Scalper
{
    /// <summary>
    /// An order the scalper moves with the mouse, or whose move request is on its way: the order and the
    /// price it goes to (drawn at that price until the server confirms).
    /// </summary>
    public class DraggingOrder
    {
        public OrderTypes.ProtectiveOrder Order { get; set; }

        public double TargetPrice { get; set; }
    }
}
