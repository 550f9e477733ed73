/*
 * Shared layout state for heatmap header labels: the name sits on the left and a ">" arrow on the
 * right. Subclasses set the text, font and brushes, then call LayoutRects before drawing into the
 * two rectangles.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BrokerModels;
using com.TalnoNor.Trading.util;
using Theming;
using LorbeVik;
using System.Drawing.Drawing2D;
using System.Linq;

namespace App.Heatmap
{
	internal abstract partial class HeatmapLabelBase : HeatmapElement
	{
		/// <summary>
		/// The arrow starts right after the measured text, or is pinned to the right edge if the
		/// text is too wide. For example, area X=10 width 200, text 80 and arrow 10 give an
		/// arrowRect from 90 with width 120, and a textRect width of 85 whose last 5 overlap the
		/// arrow.
		/// </summary>
		protected void LayoutRects(RectangleF areaRectangle)
		{
			int length = TextRenderer.MeasureText(labelText, labelFont).Width;
			int length2 = TextRenderer.MeasureText(">", labelFont).Width;
			var rightMargin = Math.Min(areaRectangle.X + length, areaRectangle.Right - length2);
			arrowRect = new RectangleF(rightMargin, areaRectangle.Y, areaRectangle.Right - rightMargin, areaRectangle.Height);
			textRect = new RectangleF(areaRectangle.X, areaRectangle.Y, areaRectangle.Width - arrowRect.Width + 5, areaRectangle.Height);
		}

		protected const string ArrowText = ">";
		protected string labelText;
		protected System.Drawing.Font labelFont;
		protected System.Drawing.Brush textBrush;
		protected System.Drawing.RectangleF arrowRect;
		protected System.Drawing.RectangleF textRect;
		protected StringFormat textFormat = new StringFormat
		{
			Alignment = StringAlignment.Near,
			LineAlignment = StringAlignment.Center,
			FormatFlags = StringFormatFlags.NoWrap,
			Trimming = StringTrimming.EllipsisCharacter,
		};
	}
}
