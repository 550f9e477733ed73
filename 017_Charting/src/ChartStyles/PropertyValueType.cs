namespace ChartStyles
{
    /// <summary>
    /// The editor kinds of a chart setting, as the type codes PropertyItem takes.
    /// </summary>
    public static class PropertyValueType
    {
        public const int Int = 0;
        public const int Color = 2;
        public const int Bool = 4;
        public const int Font = 26;
        public const int FibonacciLevel = 182;
        public const int ColorsGroup = 183;
        public const int ComboBox = 185;
        public const int FibonacciLinesStyle = 187;
    }
}
