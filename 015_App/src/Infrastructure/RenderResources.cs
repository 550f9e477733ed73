using System.Drawing;

namespace Infrastructure
{
    /// <summary>The text layouts and the font the program's custom-drawn controls share.</summary>
    public static class RenderResources
    {
        private static StringFormat Make(StringAlignment alignment, StringAlignment lineAlignment, bool noWrap, StringTrimming trimming)
        {
            StringFormat format = new StringFormat();
            format.Alignment = alignment;
            format.LineAlignment = lineAlignment;
            if (noWrap)
                format.FormatFlags |= StringFormatFlags.NoWrap;
            format.Trimming = trimming;
            return format;
        }

        /// <summary>Left, vertically centred, one line cut with an ellipsis.</summary>
        public static readonly StringFormat DefaultFormat = Make(StringAlignment.Near, StringAlignment.Center, true, StringTrimming.EllipsisCharacter);

        public static readonly StringFormat DefaultStringFormat = DefaultFormat;

        public static readonly StringFormat CellStringFormat = DefaultFormat;

        public static readonly StringFormat NearFormat = Make(StringAlignment.Near, StringAlignment.Near, true, StringTrimming.EllipsisCharacter);

        public static readonly StringFormat NearCenterFormat = DefaultFormat;

        public static readonly StringFormat CenterFormat = Make(StringAlignment.Center, StringAlignment.Center, true, StringTrimming.EllipsisCharacter);

        public static readonly StringFormat CenteredFormat = CenterFormat;

        public static readonly StringFormat CenteredEllipsisFormat = CenterFormat;

        /// <summary>The option chain's "no data" overlay text, centred in the panel.</summary>
        public static readonly StringFormat NoDataFormat = CenterFormat;

        public static readonly StringFormat HeaderFormat = CenterFormat;

        public static readonly StringFormat CenterNoWrapFormat = Make(StringAlignment.Center, StringAlignment.Center, true, StringTrimming.None);

        public static readonly StringFormat TopCenter = Make(StringAlignment.Center, StringAlignment.Near, false, StringTrimming.EllipsisCharacter);

        public static readonly StringFormat FarFormat = Make(StringAlignment.Far, StringAlignment.Near, true, StringTrimming.EllipsisCharacter);

        /// <summary>Right, vertically centred: numbers.</summary>
        public static readonly StringFormat FarCenterFormat = Make(StringAlignment.Far, StringAlignment.Center, true, StringTrimming.EllipsisCharacter);

        public static readonly StringFormat RightCenterFormat = FarCenterFormat;

        public static readonly StringFormat PriceCellFormat = FarCenterFormat;

        public static readonly StringFormat TypographicFormat = StringFormat.GenericTypographic;

        public static readonly Font DefaultFont = SystemFonts.DefaultFont;
    }
}
