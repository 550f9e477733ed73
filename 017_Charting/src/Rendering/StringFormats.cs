using System.Drawing;

namespace Rendering
{
    /// <summary>
    /// Shared text layouts of the chart renderers, named by where the text sits in its rectangle
    /// and how text too long for it is cut (with an ellipsis).
    /// </summary>
    public static class StringFormats
    {
        /// <summary>Centred both ways (callers clone it before changing it).</summary>
        public static readonly StringFormat Centered = new StringFormat
        {
            Alignment = StringAlignment.Center,
            LineAlignment = StringAlignment.Center
        };

        /// <summary>Text laid out without the extra space GDI+ adds around it (the typographic format).</summary>
        public static readonly StringFormat NonSpacedStringFormat = new StringFormat(StringFormat.GenericTypographic);

        /// <summary>Top left, one line cut at the right with an ellipsis.</summary>
        public static readonly StringFormat TopLeftLeftTrunkEllipse = new StringFormat(StringFormatFlags.NoWrap)
        {
            Alignment = StringAlignment.Near,
            LineAlignment = StringAlignment.Near,
            Trimming = StringTrimming.EllipsisCharacter
        };

        /// <summary>Top, centred across, cut with an ellipsis.</summary>
        public static readonly StringFormat TopCenterEllipsisCenter = new StringFormat
        {
            Alignment = StringAlignment.Center,
            LineAlignment = StringAlignment.Near,
            Trimming = StringTrimming.EllipsisCharacter
        };
    }
}
