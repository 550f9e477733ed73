namespace Charting {
    public partial class DrawDownMaximalLine {
        /// <summary>The x values of the drawdown's maximal points (set by SetMaximal, a dot drawn at each).</summary>
        public double[] Values { get; set; }
    }
}
