namespace ChartTools2
{
    public partial class HorizontalLineTool
    {
        /// <summary>What the line's label shows (None: an empty label), under the drawing's name.</summary>
        public HorizontalLineDataFormat rtDeltaValues => dataFormat;
    }
}
