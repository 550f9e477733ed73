namespace Scalper
{
    /// <summary>
    /// What lies under a point of the scalper (ScalperControl.HitTest): the point, the area it falls on, the
    /// price of the row there, and for the order column whether it is the limit (left) half.
    /// </summary>
    public class HitTestInfo2
    {
        public int X { get; set; }
        public int Y { get; set; }
        public HitTestArea Area { get; set; }
        public double Price { get; set; }
        public bool IsLimitPart { get; set; }
    }
}
