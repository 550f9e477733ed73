namespace ChartTools2
{
    partial class LongShortPositionTool
    {
        /// <summary>The order the drawing's place-order button opens the order entry with.</summary>
        protected internal PositionRenderer positionRenderer;
    }
}
