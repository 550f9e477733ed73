using System.Drawing;
using Charting;
using ChartTools;

namespace App.Drawing
{
	public class VerticalLineTool : ChartDrawing
	{
		/// <summary>
		/// Screen points at or beyond this magnitude are treated as off screen and the line is not
		/// drawn.
		/// </summary>
		private const double MaxCoordinate = 9.999999999999999e+08;

		public VerticalLineTool(DrawingTool tool) : base(tool) { }

		/// <summary>
		/// Проверка, является ли выделенная точка "хитом" данного инструмента.
		/// </summary>
		/// <param name="x">Координата x выделенной точки</param>
		/// <param name="y">Координата y выделенной точки</param>
		/// <param name="screenRect">Поле рисования в координатах экрана (не окна)</param>
		/// <returns>True - точка является "хитом" данного инструмента; False - не является</returns>
		public override bool IsSelectCheck (int x, int y, Rectangle screenRect)
		{
			// The hit test treats the line as spanning the full height of the drawing field at the
			// anchor's x.
			return DistanceMath.DistanceToLine(
				new int[] { screenPoints[0][0], 0 },
				new int[] { screenPoints[0][0], screenRect.Height },
				x, y) <= dc.HandleRadius;
		}

		/// <summary>
		/// Отрисовка вертикальной линии.
		/// </summary>
		/// <param name="gr">Объект отрисовщик</param>
		/// <param name="ww">Окно для отрисовки</param>
		void DrawLine(Graphics gr, ChartWindow ww)
		{
            // The line spans the whole current clip area vertically, whatever the anchor's y.
            gr.DrawLine(dc.BorderPen, screenPoints[0][0], gr.ClipBounds.Top, screenPoints[0][0], gr.ClipBounds.Bottom);
		}

		public override void Draw(Graphics gr, ChartWindow ww, DrawParams param)
		{
			try
			{
				if (screenPoints[0][0] >= MaxCoordinate || screenPoints[0][1] >= MaxCoordinate || screenPoints[0][0] <= -MaxCoordinate || screenPoints[0][1] <= -MaxCoordinate)
					return;
				
				DrawLine(gr, ww);
				base.Draw(gr, ww, param);
			}
			catch {}
		}

		#region Костыли (Блокировка отрисовки элементов интерфейса при отрисовке данного инструмента).
		protected override void DrawPoint(Graphics gr, ChartWindow ww, int x, int y)
		{
		}
		#endregion

		/// <summary>
		/// Перерисовка выделенной линии.
		/// </summary>
		/// <param name="gr">Объект-отрисовщик</param>
		/// <param name="ww">Окно для отрисовки</param>
		/// <param name="x1">Координата x начала линии</param>
		/// <param name="y1">Координата y начала линии</param>
		/// <param name="x2">Координата x конца линии</param>
		/// <param name="y2">Координата y конца линии</param>
		protected override void DrawSelectedLine(Graphics gr, ChartWindow ww, int x1, int y1, int x2, int y2)
		{
			Rectangle rect = ww.ClientRectangle;
			// The selection highlight is stretched to the window's full height, ignoring the y
			// values passed in.
			base.DrawSelectedLine(gr, ww, x1, rect.Top, x2, rect.Bottom);
		}
	}
}
