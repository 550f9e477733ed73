namespace ScalperRenderers
{
    /// <summary>
    /// A ladder column's state: its share of the control's width (SpaceCoefficient, set by the control's layout and
    /// restored from the saved settings), whether its right edge may be dragged (SpaceCoefficientNeg, which the
    /// constructor sets and the control clears on the last column: that one takes the remaining width, so there is
    /// no column right of it to give width to), its header caption (its Title) and its resize flags.
    /// </summary>
    internal abstract partial class ColumnRenderer
    {
        private bool resizeTempDisabled;
        private bool isResizing;

        /// <summary>The key its saved width share is stored under.</summary>
        public abstract string ColumnId { get; }

        public double SpaceCoefficient { get; set; }

        public bool SpaceCoefficientNeg { get; set; }
    }
}
