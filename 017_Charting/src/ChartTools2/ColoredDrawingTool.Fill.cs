namespace ChartTools2 {
    public abstract partial class ColoredDrawingTool {
        /// <summary>The tool's fill is switched on (the "back" property's fill flag).</summary>
        public bool Fillable {
            get { return fillEnabled; }
        }
    }
}
