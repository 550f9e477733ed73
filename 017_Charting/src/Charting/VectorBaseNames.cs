using TradeHistory;

namespace Charting
{
    /// <summary>
    /// The curve drawing reads a value vector's shift (the bars its values are moved by) under
    /// the renderers' name.
    /// </summary>
    public static class VectorBaseNames
    {
        public static int GetShiftIndex(this VectorBase vector) { return vector.Offset; }
    }
}
