/*
 * Keeps one shared StringFormat for each common way of aligning drawn text, all built once in the
 * static constructor.
 */
using System.Drawing;
using System.Drawing.Text;

namespace App.Shared
{
    internal static class TextFormats
    {
        /// <summary>
        /// Alignment sets horizontal placement and LineAlignment sets vertical placement; Near is
        /// left and Far is right for left-to-right text.
        /// </summary>
        public static readonly StringFormat CenterFormat;
        public static readonly StringFormat LeftCenterFormat;
        public static readonly StringFormat RightCenterFormat;

        public static readonly StringFormat CenterTopFormat;
        public static readonly StringFormat TopLeftFormat;

        /// <summary>
        /// The fields are readonly, but the StringFormat objects are shared and mutable: a caller
        /// that changes one, for example its Trimming, changes it for every other caller.
        /// </summary>
        static TextFormats()
        {
            CenterFormat = new StringFormat();
            CenterFormat.Alignment = StringAlignment.Center;
            CenterFormat.LineAlignment = StringAlignment.Center;

            LeftCenterFormat = new StringFormat();
            LeftCenterFormat.Alignment = StringAlignment.Near;
            LeftCenterFormat.LineAlignment = StringAlignment.Center;

            RightCenterFormat = new StringFormat();
            RightCenterFormat.Alignment = StringAlignment.Far;
            RightCenterFormat.LineAlignment = StringAlignment.Center;

            CenterTopFormat = new StringFormat();
            CenterTopFormat.Alignment = StringAlignment.Center;
            CenterTopFormat.LineAlignment = StringAlignment.Near;

            TopLeftFormat = new StringFormat
            {
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Near
            };
        }
    }
}
