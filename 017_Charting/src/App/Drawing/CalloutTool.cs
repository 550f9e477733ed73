/*
 * Draws a price callout: a leader line runs from an anchor dot (screen point 0) to a tag-shaped
 * label (screen point 1) that shows the anchor's price. After creation finishes, the next Draw
 * moves the label to a default offset if it still sits on the anchor. Each DrawLabel call rebuilds
 * the label outline and swaps it into labelRegion under regionLock. IsSelectCheck reads that
 * region under the same lock, so clicks on the label also select the tool.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using ChartTools;
using ChartTools2;
using Charting;
using Region = System.Drawing.Region;

namespace App.Drawing
{
	internal partial class CalloutTool : ChartDrawing
	{
		public CalloutTool(DrawingTool tool)
			: base(tool)
		{
			isLeftSide = true;
			regionLock=new object();
			labelTool = tool as PriceLabelTool;
		}
		
		public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
		{
			bool result;
			
			if (labelRegion != null)
			{
				lock (regionLock){
					result=base.IsSelectCheck(x, y, screenRect) || labelRegion.IsVisible((float)x, (float)y);
				}
			}
			else
			{
				return base.IsSelectCheck(x, y, screenRect);
			}
			return result;
		}
		
		public override void Draw(Graphics gr, ChartWindow ww, DrawParams param)
		{
			// Runs once after OnFinishCreationTool: it moves the label off the anchor if needed
			// and ends the creating state.
			if (isJustCreated)
			{
				AdjustLabelPoint(ww, ScreenPoints[0][0], ScreenPoints[0][1]);
				isJustCreated = (State.IsCreating = false);
			}
			Point point = new Point(ScreenPoints[1][0], ScreenPoints[1][1]);
			Point point2 = new Point(ScreenPoints[0][0], ScreenPoints[0][1]);
			
			// While creating, the label is previewed 10 px right and 15 px up, the same offset
			// AdjustLabelPoint applies.
			if (State.IsCreating)
			{
				point = new Point(point.X + 10, point.Y - 15);
			}
			
			gr.DrawLine(Tool.BorderPen, point2, point);
			
			gr.FillEllipse(Tool.BorderPen.Brush, (float)(point2.X - 3), (float)(point2.Y - 3), 6f, 6f);
			// The label body extends leftward when the anchor is at or to the right of the label
			// point.
			isLeftSide = (point2.X >= point.X);
			string text = GetPriceText(ww, param);
			SizeF size = gr.MeasureString(text, Tool.TextFont);
			DrawLabel(gr, point, size, text);
			base.Draw(gr, ww, param);
		}
		
		public override void OnFinishCreationTool()
		{
			isJustCreated = true;
			base.OnFinishCreationTool();
		}
		
		/// <summary>
		/// Builds a tag with its tip at location and its body reaching 4/3 of the text width away.
		/// Its height is the text height + 5, it has 5 px rounded corners at the far end, and a
		/// hole of diameter height/3 sits at the shoulder. The offsets are negated to mirror the
		/// tag when !isLeftSide. Example: width 40 on the left side puts the shoulder at x − 10,
		/// the far edge at x − 53.3 and the text start at x − 50.3.
		/// </summary>
		private void DrawLabel(Graphics gr, PointF location, SizeF size, string text)
		{
			System.Collections.Generic.List<PointF> list = new System.Collections.Generic.List<PointF>();
			float num = size.Width;
			float num2 = size.Height + 5f;
			float num3 = num / 4f;
			float num4 = num + num / 3f;
			
			if (!isLeftSide)
			{
				num3 *= -1f;
				num4 *= -1f;
			}
			PointF item = new PointF(location.X, location.Y);
			list.Add(item);
			item = new PointF(location.X - num3, location.Y - num2 / 2f);
			list.Add(item);
			item = new PointF(location.X - num4, location.Y - num2 / 2f);
			list.Add(item);
			item = new PointF(location.X - num4, location.Y + num2 / 2f);
			list.Add(item);
			item = new PointF(location.X - num3, location.Y + num2 / 2f);
			list.Add(item);
			int num5 = 5;
			GraphicsPath graphicsPath = new GraphicsPath();
			graphicsPath.StartFigure();
			
			if (isLeftSide)
			{
				graphicsPath.AddLine(list[0], list[4]);
				graphicsPath.AddArc(list[3].X, list[3].Y - (float)num5, (float)num5, (float)num5, 90f, 90f);
				graphicsPath.AddArc(list[2].X, list[2].Y, (float)num5, (float)num5, 180f, 90f);
				graphicsPath.AddLine(list[1], list[0]);
			}
			else
			{
				graphicsPath.AddLine(list[0], list[1]);
				graphicsPath.AddArc(list[2].X - (float)num5, list[2].Y, (float)num5, (float)num5, 270f, 90f);
				graphicsPath.AddArc(list[3].X - (float)num5, list[3].Y - (float)num5, (float)num5, (float)num5, 0f, 90f);
				graphicsPath.AddLine(list[4], list[0]);
			}
			graphicsPath.CloseFigure();
			GraphicsPath graphicsPath2 = new GraphicsPath();
			float x = list[0].X - num3;
			float y = list[0].Y;
			float num6 = size.Height / 3f;
			graphicsPath2.AddEllipse(x - num6 / 2f, y - num6 / 2f, num6, num6);
			
			using (Region region = new Region(graphicsPath))
			{
				region.Exclude(graphicsPath2);
				gr.FillRegion(labelTool.FillBrush2, region);
			}
			gr.DrawPath(Tool.BorderPen, graphicsPath);
			gr.DrawPath(Tool.BorderPen, graphicsPath2);
			float num7 = list[0].X;
			num7 -= (isLeftSide ? num4 : (num3 - 2f)) - 3f;
			gr.DrawString(text, Tool.TextFont, Tool.BackBrush, new PointF(num7, list[0].Y - size.Height / 2f + 1f));
			// The new region is published under the lock before the previous one is disposed.
			Region region2 = labelRegion;
			lock (regionLock)
			{
				labelRegion=new Region(graphicsPath);
			}
			if (region2 != null)
			{
				region2.Dispose();
			}
			
			graphicsPath.Dispose();
			graphicsPath2.Dispose();
		}

		/// <summary>
		/// Passes the anchor's stored value through the window scale, then through the log or
		/// relative converter for Yield or Spread. Without converters the value counts as Price and
		/// is left as it is before the instrument formats it.
		/// </summary>
		private string GetPriceText(ChartWindow ww, DrawParams param)
		{
			double num = ww.Scale.PriceToPixel(ww.Scale.PriceToValue(Tool.ValuePoints[0][1]));
			switch ((param.Settings.Converters == null) ? DataMode.Price : param.Settings.Converters.ScaleType)
			{
			case DataMode.Yield:
				num = param.Settings.Converters.LogScale.ToScale(num);
				break;
			case DataMode.Spread:
				num = param.Settings.Converters.RelativeScale.ToScale(num);
				break;
			}
			return param.Instrument.formatPrice(num, false);
		}
		
		private void AdjustLabelPoint(ChartWindow ww, int x, int y)
		{
			
			// The label is moved, and its value point recomputed from the new pixels, only when
			// both points coincide; PointCount becomes 2 in every case.
			if (ScreenPoints[0][0] == ScreenPoints[1][0] && ScreenPoints[0][1] == ScreenPoints[1][1])
			{
				ScreenPoints[1][0] = x + 10;
				ScreenPoints[1][1] = y - 15;
				Tool.ValuePoints[1][0] = (double)ww.Scale.PixelToTime(ScreenPoints[1][0]);
				Tool.ValuePoints[1][1] = (double)ww.Scale.PriceToPixel(ScreenPoints[1][1]);
			}
			Tool.PointCount = 2;
		}

        #region Fields

        protected internal bool isJustCreated;
        protected internal bool isLeftSide;
        protected internal PriceLabelTool labelTool;
        protected internal object regionLock;
        /// <summary>The label's outline as last drawn (its hit area), replaced under regionLock.</summary>
        protected internal Region labelRegion;

        #endregion
    }
}
