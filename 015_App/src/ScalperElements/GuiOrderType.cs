namespace ScalperElements
{
    /// <summary>
    /// The order types the ladder asks its instrument about before it offers mouse trading: NewLimit is the limit
    /// order's type code (10030, the code the mouse-trading column checks limit orders by).
    /// </summary>
    internal static class GuiOrderType
    {
        public const int NewLimit = 10030;
    }
}
