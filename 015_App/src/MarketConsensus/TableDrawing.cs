using System.Drawing;

namespace MarketConsensus
{
    /// <summary>The text layouts the table cell renderers clone for their texts.</summary>
    public static class TableDrawing
    {
        public static class StringFormats
        {
            /// <summary>At the left, centred vertically, one line.</summary>
            public static readonly StringFormat StringFormat_MiddleLeft = new StringFormat(StringFormatFlags.NoWrap)
            {
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Center
            };

            /// <summary>At the left, centred vertically, only whole lines shown.</summary>
            public static readonly StringFormat StringFormat_MiddleLeftLineLimit = new StringFormat(StringFormatFlags.LineLimit)
            {
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Center
            };
        }
    }
}
