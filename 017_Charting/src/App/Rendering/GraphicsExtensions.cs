/*
 * Graphics extensions for chart drawing: text is nudged down when it overflows its box, and
 * rectangle outlines are shrunk by the pen width. Rounded outlines and fills are built on
 * CreatePanelPath, whose path each caller disposes after drawing.
 */
namespace App.Rendering
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;

	public static class GraphicsExtensions
	{
		/// <summary>
		/// Draws s in layoutRectangle, moved down by yOffset px only when the string measured on
		/// one line is wider than the rectangle.
		/// </summary>
		public static void DrawStringOffset(this Graphics gr, string s, Font font,
			Brush brush, RectangleF layoutRectangle, int yOffset = 1)
		{
			gr.DrawString(s, font, brush, MaybeOffsetRectangle(gr, s, font, layoutRectangle, yOffset));
		}

		/// <summary>
		/// Shrinks width and height by the pen width, truncated to int, to keep the stroke inside
		/// the given size; 100×20 with a 2 px pen is drawn as 98×18, before the offsets are added.
		/// </summary>
		public static void DrawRectangleInset(this Graphics gr,
			Pen pen, Rectangle rectangle, int offsetX = 0, int offsetY = 0, int offsetWidth = 0, int offsetHeight = 0)
		{
			var penW = (int)pen.Width;
            Rectangle pointRectangle = new Rectangle(rectangle.X + offsetX, rectangle.Y + offsetY,
				rectangle.Width - penW + offsetWidth, rectangle.Height - penW + offsetHeight);
			gr.DrawRectangle(pen, pointRectangle);
		}

		/// <summary>
		/// Applies the same shrink as DrawRectangleInset, then draws the rounded path with
		/// cornerRadius.
		/// </summary>
		public static void DrawRoundedBorder(this Graphics gr,
			Pen pen, Rectangle rectangle, int cornerRadius)
		{
			var penW = (int)pen.Width;
            Rectangle pointRectangle = new
				Rectangle(rectangle.X, rectangle.Y,
				rectangle.Width - penW, rectangle.Height - penW);
			using (var path = CreatePanelPath(pointRectangle, cornerRadius))
				gr.DrawPath(pen, path);
		}

		public static void DrawStringOffset(this Graphics gr, string s, Font font,
			Brush brush, RectangleF layoutRectangle, StringFormat stringFormat, int yOffset = 1)
		{
			gr.DrawString(s, font, brush, MaybeOffsetRectangle(gr, s, font, layoutRectangle, yOffset), stringFormat);
		}

		/// <summary>
		/// Unlike DrawRoundedBorder, uses bounds without shrinking them and rejects a null graphics
		/// or pen.
		/// </summary>
		public static void DrawRoundedOutline(this Graphics graphics,
			Pen pen, Rectangle bounds, int cornerRadius)
		{
			if (graphics == null)
				throw new ArgumentNullException("graphics");
			if (pen == null)
				throw new ArgumentNullException("pen");

			using (var path = CreatePanelPath(bounds, cornerRadius))
				graphics.DrawPath(pen, path);
		}

		public static void FillRoundedRectangle(this Graphics graphics,
			Brush brush, Rectangle bounds, int cornerRadius)
		{
			if (graphics == null)
				throw new ArgumentNullException("graphics");
			if (brush == null)
				throw new ArgumentNullException("brush");

			using (var path = CreatePanelPath(bounds, cornerRadius))
				graphics.FillPath(brush, path);
		}

        static private RectangleF MaybeOffsetRectangle(
            Graphics gr, string s, Font font, RectangleF layoutRectangle, int yOffset)
        {
            // layoutRectangle is a struct copy, so the caller's value stays unchanged.
            if ((gr.MeasureString(s, font).Width > layoutRectangle.Width))
                layoutRectangle.Y += yOffset;
            return layoutRectangle;
        }

        /// <summary>
        /// A zero radius gives a plain rectangle; otherwise the path is four 90° corner arcs of
        /// size 2r joined by CloseFigure. For bounds (0,0,100,40) and radius 5, the arcs sit at
        /// (0,0), (90,0), (90,30) and (0,30).
        /// </summary>
        private static GraphicsPath CreatePanelPath(Rectangle bounds, int radius)
        {
            int diameter = radius * 2;
            Size sizeOfVirtualArc = new Size(diameter, diameter);
            Rectangle sizeOfVirtualArcForCreatingArc = new Rectangle(bounds.Location, sizeOfVirtualArc);
            GraphicsPath path = new GraphicsPath();

            if (radius == 0)
            {
                path.AddRectangle(bounds);
                return path;
            }

            // top left arc
            path.AddArc(sizeOfVirtualArcForCreatingArc, 180, 90);

            // top right arc
            sizeOfVirtualArcForCreatingArc.X = bounds.Right - diameter;
            path.AddArc(sizeOfVirtualArcForCreatingArc, 270, 90);

            // bottom right arc
            sizeOfVirtualArcForCreatingArc.Y = bounds.Bottom - diameter;
            path.AddArc(sizeOfVirtualArcForCreatingArc, 0, 90);

            // bottom left arc
            sizeOfVirtualArcForCreatingArc.X = bounds.Left;
            path.AddArc(sizeOfVirtualArcForCreatingArc, 90, 90);

            path.CloseFigure();

            return path;
        }
    }
}
