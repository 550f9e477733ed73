namespace ChartTools2
{
    public partial class FibonacciFanTool
    {
        /// <summary>What the fan's level captions show (the drawing's name for the label format).</summary>
        public FanDataFormat TextMode => FibanacciDataFormat;
    }
}
