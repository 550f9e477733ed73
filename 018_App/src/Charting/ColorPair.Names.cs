using System.Drawing;

namespace Charting
{
    /// <summary>
    /// The accessor forms the colour-pair editor uses: a colour left empty hides its picker, the
    /// title and subtitle caption the first and the second colour.
    /// </summary>
    public partial class ColorPair
    {
        public bool IsFirstEmpty() { return FirstColor == Color.Empty; }
        public bool IsSecondEmpty() { return SecondColor == Color.Empty; }

        bool foregroundOnly;
        /// <summary>
        /// The pair carries its first (text) colour only, the second staying empty: the mirror of
        /// SetSingleColor, as the ladder's size-column text settings set it.
        /// </summary>
        public void SetForegroundOnly(bool value) { foregroundOnly = value; }
    }
}
