/*
 * Provides integer geometry for line and segment crossings, point-to-line distance, month and
 * price-format arithmetic, color lightening, and GDI+ painting of pixels, points, gradient
 * rectangles and gradient bands between two price lines. The static constructor fills the shared
 * millisecond constants, DateFormat and two grayscale ImageAttributes once, before any member is
 * used, so callers read those fields without setup. ApplyIndicatorInputs copies matching input
 * values onto an indicator and then writes the newest value of each price series into its last
 * bar.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Drawing.Imaging;
using __nace610bb5dc23c8bbc321a66;
using __n7e0fa4a557af8addfd02e6a5;
using __n8c5b6dd995a3d339545ee70d;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace App.Charting
{
	class ChartDrawing
	{
		#region конструктор

		// initialize attribs matrix
		static ChartDrawing()
		{
			// A DateTimeFormatInfo built with its parameterless constructor is
			// culture-independent, so dates formatted through DateFormat do not follow the user's
			// locale.
			DateFormat = new DateTimeFormatInfo();
			OneMinuteMillis = 60 * 1000;
			OneHourMillis = 60 * 60 * 1000;
			OneSecondMillis = 1000;
			OneDayMillis = 24 * OneHourMillis;

			// ThirtyDaysMillis is 2,592,000,000, above int.MaxValue; it fits only because
			// OneDayMillis is long, which makes this product a long.
			ThirtyDaysMillis = 30 * OneDayMillis;

			m_points = new Point[3];
			m_points[0] = new Point();
			m_points[1] = new Point();
			m_points[2] = new Point();

			// Row i of a ColorMatrix weights input channel i (R, G, B, A, then a constant row)
			// into each output; rows 0–2 give every output 0.299R + 0.587G + 0.114B, so bitmaps
			// drawn with these attributes turn gray.
			float[][] array = new float[5][];
			array[0] = new float[5] { .299f, .299f, .299f, 0, 0 };
			array[1] = new float[5] { .587f, .587f, .587f, 0, 0 };
			array[2] = new float[5] { .114f, .114f, .114f, 0, 0 };
			// The alpha row scales source alpha by 0.7, so gray images keep 70% of their opacity.
			array[3] = new float[5] { 0, 0, 0, .7f, 0 };
			array[4] = new float[5] { 0, 0, 0, 0, 1 };
			ColorMatrix colorGray = new ColorMatrix(array);

			GrayscaleAttributes = new ImageAttributes();
			GrayscaleAttributes.SetColorMatrix(colorGray
				, ColorMatrixFlag.Default
				, ColorAdjustType.Bitmap
				);

			array = new float[5][];
			array[0] = new float[5] { .299f, .299f, .299f, 0, 0 };
			array[1] = new float[5] { .587f, .587f, .587f, 0, 0 };
			array[2] = new float[5] { .114f, .114f, .114f, 0, 0 };
			// Same luminance mix but with alpha scaled by 0.3, for the fainter
			// FadedGrayscaleAttributes.
			array[3] = new float[5] { 0, 0, 0, .3f, 0 };
			array[4] = new float[5] { 0, 0, 0, 0, 1 };

			ColorMatrix colorGray30 = new ColorMatrix(array);

			FadedGrayscaleAttributes = new ImageAttributes();
			FadedGrayscaleAttributes.SetColorMatrix(colorGray30, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

		}
		#endregion
		//пересечение прямой, заданной двумя точками, с вертикалью xc, функция возвращает точку пересечения
		public static bool TryGetVerticalIntersection(Point p1, Point p2, int xc, ref Point crossPoint)
		{
			int x1 = p1.X;
			int y1 = p1.Y;
			int x2 = p2.X;
			int y2 = p2.Y;

			// Equal x coordinates mean a vertical segment, so the result is false and crossPoint
			// is left unchanged.
			if (x2 - x1 != 0)
			{
				// Accepts xc only inside the segment's x range, ends included, whichever point
				// lies left; for p1.X=10, p2.X=2, xc=2 passes and xc=11 fails.
				if (((int)x1 < (int)x2 && (int)x1 <= (int)xc && !((int)xc > (int)x2)) || ((int)x2 < (int)x1 && (int)x2 <= (int)xc && !((int)xc > (int)x1)))
				{
					// The y value is y1 plus the offset along the line; for example p1=(0,10),
					// p2=(10,30), xc=5 gives (5,20).
					int price = y1 + (int)((xc - (int)x1) * (y2 - y1) / (x2 - x1));
					crossPoint = new Point(xc, price);
					return true;
				}
				return false;
			}
			else
			{
				return false;
			}

		}

		//пересечение двух отрезков, заданных двумя точками каждый, функция возвращает точку пересечения
		public static bool TryGetSegmentIntersection(Point p1, Point p2, Point p3, Point p4, ref Point crossPoint)
		{
			int x1 = p1.X;
			int y1 = p1.Y;
			int x2 = p2.X;
			int y2 = p2.Y;

			int x3 = p3.X;
			int y3 = p3.Y;
			int x4 = p4.X;
			int y4 = p4.Y;
			int dx1 = x2 - x1;
			int dy1 = y2 - y1;
			int dx2 = x4 - x3;
			int dy2 = y4 - y3;
			int xdy1 = dy1 * dx2;
			int xdx1 = dx1 * dy2;
			// This is the cross product dx1*dy2 - dy1*dx2; zero means parallel or collinear
			// segments, which return false even where they overlap.
			int xdx1_xdy1 = xdx1 - xdy1;
			if (xdx1_xdy1 != 0)
			{
				// For p1=(0,0), p2=(10,10), p3=(0,10), p4=(10,0) the divisor is -200, so p0_y =
				// -1000 / -200 = 5 and then p0_x = 10*5/10 = 5.
				int p0_y = (dy1 * dy2 * (x3 - x1) - xdy1 * y3 + xdx1 * y1) / xdx1_xdy1;
				// A horizontal first segment takes x from the second segment instead of dividing by dy1.
				int p0_x = dy1 != 0 ? (dx1 * (p0_y - y1)) / dy1 + x1 : (dx2 * (p0_y - y3)) / dy2 + x3;
				// The crossing of the infinite lines counts only inside both segments' bounding
				// boxes, ends included; each test orders its coordinates first, so point order
				// does not matter.
				if ((x1 < x2 ? x1 <= p0_x && !(p0_x > x2) : x2 <= p0_x && !(p0_x > x1))
					&& (y1 < y2 ? y1 <= p0_y && !(p0_y > y2) : y2 <= p0_y && !(p0_y > y1))
					&& (x3 < x4 ? x3 <= p0_x && !(p0_x > x4) : x4 <= p0_x && !(p0_x > x3))
					&& (y3 < y4 ? y3 <= p0_y && !(p0_y > y4) : y4 <= p0_y && !(p0_y > y3))
					)
				{
					crossPoint = new Point(p0_x, p0_y);
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}
		public static void ApplyIndicatorInputs(ArrayList props, Indicator indicator, PriceArrays data)
		{
			if (props != null && indicator != null)
			{
				for (int i = 0; i < ((ProtectedIndicator)indicator).__n66345e5f4eebbf27174fa8a7(); i++)
				{
					// Each input parameter is matched against props; a parameter without a match
					// keeps its current value.
					__nb9ba192de4ea76fd4617f587.__nb096a6f4ccfeda054a106971 prop = ((ProtectedIndicator)indicator).GetInputParameter(i);
					__ne232d7667f2d64a2a71181af.__n338bbb0110e429033bc32c58 instrProp = __ne232d7667f2d64a2a71181af.__n338bbb0110e429033bc32c58.__n4603bda046b3f4420337468e(props, prop.__n96812c11d3f9a5fc89c1262f());
					if (instrProp != null)
					{
						// For code 27 the matched value is looked up in one list of the parameter
						// and the element at that index in the other list is set; other codes set
						// the value as it is.
						if (instrProp.__nd5ff2e75e94e959aa0b9185e() == 27)
						{
							((ProtectedIndicator)indicator).SetInputValue(prop.__n48991a06b7b6c4188d8c3f08(), prop.__n6ee6273cc4e38a8289f6edab()[prop.__nad4340193579dd59fb1459f6().IndexOf(instrProp.__nfd1b8a117260540ce043bc60())]);
						}
						else
						{
							((ProtectedIndicator)indicator).SetInputValue(prop.__n48991a06b7b6c4188d8c3f08(), instrProp.__nfd1b8a117260540ce043bc60());
						}
					}
				}

				// An empty indicator gets one bar first, so Count - 1 below is a valid index.
				if (indicator.Count == 0)
				{
					((ProtectedIndicator)indicator).NextBar(false, true);
				}

				// Each data[i] must hold at least one value, since its last element is copied into
				// series i of the indicator's last bar.
				for (int i = 0; i < data.Length; i++)
				{
					indicator.Data[i][indicator.Count - 1] = data[i][data[i].Length - 1];
				}
			}
		}

		/// <summary>
		/// Returns -1 when nm is below 1; otherwise it wraps past 12 once, so AddMonths(11, 3)
		/// gives 2.
		/// </summary>
		public static int AddMonths(int nm, int add)
		{
			int ret = -1;
			if (nm >= 1)
			{
				ret = nm + add;
				if (ret > 12)
					ret = ret - 12;
			}
			return ret;
		}

		/// <summary>
		/// Adds 70 to each channel and clamps at 255, so (200, 100, 0) becomes (255, 170, 70); the
		/// three-argument FromArgb makes the result fully opaque.
		/// </summary>
		public static Color Lighten(Color coll)
		{
			int color1H = coll.B;
			int color2H = coll.G;
			int color3H = coll.R;
			color1H = color1H + 70;
			color2H = color2H + 70;
			color3H = color3H + 70;
			if (color1H > 255) color1H = 255;
			if (color2H > 255) color2H = 255;
			if (color3H > 255) color3H = 255;
			return Color.FromArgb(color3H, color2H, color1H);

		}

		public static int BlackColorArgb(int col1)
		{
			return Color.Black.ToArgb();
		}

		/// <summary>
		/// Magnitudes of 10 or more get two decimals and smaller ones five: 123.4567 gives 123.46,
		/// 0.123456789 gives 0.12346, using the current culture's separator.
		/// </summary>
		public static String FormatPrice(double in_Renamed)
		{
			String ds;
			if (System.Math.Abs(in_Renamed) >= 10d)
			{
				ds = in_Renamed.ToString("F2");
			}
			else
			{
				ds = in_Renamed.ToString("F5");
			}
			return ds;
		}
		public static String FormatPriceWithDecimals(double in_Renamed, int maxs)
		{
			String ds = in_Renamed.ToString("F" + maxs.ToString());
			return ds;
		}

		//вычисляет расстояние от точки (х,у) ДО прямой, представленной точками [c1, c2]
		public static double DistanceToLine(double[] c1, double[] c2, double x, double y)
		{
			// This uses the line form dy*x - dx*y + const = 0, which also holds for horizontal
			// and vertical lines.
			double a = c2[1] - c1[1];
			double c = -(c2[0] - c1[0]);
			double b = -(a * c1[0] + c * c1[1]);
			// Divides by the length of (a, c); for c1=(0,0), c2=(4,0) and point (1,3) the result
			// is |-12|/4 = 3. Equal c1 and c2 give 0/0, which is NaN.
			return Math.Abs(a * x + c * y + b) / Math.Sqrt(a * a + c * c);
		}

		public static void FillGradientRectangle(Graphics gr, int x0, int y0, int width, int height, Color color1, Color color2)
		{
			// LinearGradientBrush rejects a rectangle with zero width or height, so such calls
			// return before building it.
			if (width == 0 || height == 0)
			{
				return;
			}
			if (color1.IsEmpty) color1 = Color.White;
			if (color2.IsEmpty) color2 = Color.White;

			Rectangle rect = new Rectangle(x0, y0, width, height);
			// The 90-degree angle runs color1 at the top edge to color2 at the bottom.
			using (LinearGradientBrush brush = new LinearGradientBrush(rect, color1, color2, 90f))
			{
				gr.FillRectangle(brush, rect);
			}
		}

		public static void DrawPixel(Graphics gr, Pen penn, double x0, double y0)
		{
			using (Bitmap bitmap = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.DrawEllipse(penn, 0, 0, 1, 1);
				gr.DrawImage(bitmap, (int)x0, (int)y0, 1, 1);
			}
		}

		public static void DrawPoint(Graphics gr, Pen penn, double x0, double y0, int width)
		{
			// Wider points are square outlines centered on the point: width 5 at x0=10 puts the
			// left edge at 8.
			if (width == 1) { DrawPixel(gr, penn, x0, y0); return; }
			int d = width;
			int t = d / 2;
			gr.DrawRectangle(penn, (int)x0 - t, (int)y0 - t, d, d);
		}

		// x0, x1 - bar index
		// y0, y1, y2, y3 - price
		public static void DrawGradientLine(Graphics gr, double x0, double x1,
			double y0, double y1, double y2, double y3, Color color1, Color color2, int gradienMethod)
		{
			// Rows of one block share a single color, so larger blocks mean fewer pens and draw
			// calls but a coarser gradient.
			const int BLOCK_SIZE = 4; // установки размера блока отображения =1 не вносят измения в алгоритм. отображается каждый пиксель
			//если высота отображения по цене совпадает, а ширина - нет:
			if ((int)y0 == (int)y1 && (int)y2 == (int)y3 && (int)x0 != (int)(x1 + 1))
			{
				if (gradienMethod == 1)
				{
					for (int x = (int)x0; x > x1; x--)
					{
						int y_top = (int)y1;
						int y_bottom = (int)(y3);
						Color col1;
						Color col2;
						// The swap puts col1 at the smaller y, where the fill starts, so color1
						// always lands on the y1 edge and color2 on the y3 edge.
						if (y_top < y_bottom)
						{
							col1 = color1;
							col2 = color2;
						}
						else
						{
							col1 = color2;
							col2 = color1;
						}
						using (Pen p = new System.Drawing.Pen(Color.FromArgb(128,
							col1)))
						{
							gr.DrawLine(p,
								x, y_top, x, y_bottom);
						}
					}
					return;
				}
				int y_top2 = (int)(y1);
				int y_bottom2 = (int)(y3);
				Color col12;
				Color col22;
				if (y_top2 < y_bottom2)
				{
					col12 = color1;
					col22 = color2;
				}
				else
				{
					col12 = color2;
					col22 = color1;
				}
				Pen p2 = new System.Drawing.Pen(Color.FromArgb(128,
					col12));
				int c1_R = col12.R;
				int c1_G = col12.G;
				int c1_B = col12.B;
				int c2_R = col22.R;
				int c2_G = col22.G;
				int c2_B = col22.B;
				// For red going from 0 to 200 over count=10 the step is 20, so the block at i=5
				// uses 100. A zero count gives NaN or infinite steps, but the loop then never
				// runs.
				int count = Math.Abs(y_top2 - y_bottom2);
				var x_step_R = ((double)((int)c2_R - (int)c1_R) / count);;
				var x_step_G = ((double)(c2_G - c1_G) / count);
				var x_step_B = ((double)(c2_B - c1_B) / count);
				int rest = 0;
				int bgn = Math.Min(y_top2, y_bottom2);
				int startX = (int)x0;
				int finiX = (int)x1 + 1;
				// With bgn=100 and count=10 the blocks cover rows 101–104, 105–108 and 109–110,
				// each row a horizontal line from x0 to x1 + 1.
				for (int i = 1; i < count; i += BLOCK_SIZE)
				{
					rest = i + bgn;
					var R = c1_R + (int)(i * x_step_R);
					var G = c1_G + (int)(i * x_step_G);
					var B = c1_B + (int)(i * x_step_B);

					p2.Dispose();
					p2 = new System.Drawing.Pen(Color.FromArgb(128, R, G, B));
					int end = rest + BLOCK_SIZE - 1;
					if (BLOCK_SIZE == 1)
					{
						end = rest + 1;
					}
					if (end > bgn + count)
					{
						end = count + bgn;
					}
					for (int j = rest; j <= end; j++)
					{
						gr.DrawLine(p2,
							startX, j, finiX, j);
					}
				}
				p2.Dispose();
				return;
			}
			else
			{
				// The edge y values are interpolated per column; with x1=0, x0=10, y1=0 and y0=20,
				// column 5 gets y_center=10.
				for (int i = (int)x0; i > x1; i--)
				{
					int y_center = (int)(y1 + (i - x1) * (y0 - y1) / (x0 - x1));
					int y_prim = (int)(y3 + (i - x1) * (y2 - y3) / (x0 - x1));
					Color col1;
					Color col2;
					if (y_center < y_prim)
					{
						col1 = color1;
						col2 = color2;

					}
					else
					{
						col1 = color2;
						col2 = color1;
					}

					Pen p = new System.Drawing.Pen(Color.FromArgb(128,
						col1));
					if (gradienMethod == 1)
					{
						gr.DrawLine(p,
							i, y_center, i, y_prim);
						p.Dispose();
						continue;
					}
					
					// Where both edges meet in one column, a short horizontal stroke keeps the
					// band visible.
					if (y_center == y_prim)
					{
						gr.DrawLine(p,
							i, y_center, i + 1, y_prim);
						p.Dispose();
						continue;
					}
					
					int c1_R = col1.R;
					int c1_G = col1.G;
					int c1_B = col1.B;
					int c2_R = col2.R;
					int c2_G = col2.G;
					int c2_B = col2.B;
					int count = Math.Abs(y_center - y_prim);
					var x_step_R = (double)(c2_R - c1_R) / count;
					var x_step_G = (double)(c2_G - c1_G) / count;
					var x_step_B = (double)(c2_B - c1_B) / count;
					int rest = 0;
					int bgn = Math.Min(y_center, y_prim);
					for (int j = 1; j < count; j += BLOCK_SIZE)
					{
						rest = j + bgn;
						int intXc1 = c1_R + (int)(j * x_step_R);
						int intXc2 = c1_G + (int)(j * x_step_G);
						int intXc3 = c1_B + (int)(j * x_step_B);

						p.Dispose();
						p = new System.Drawing.Pen(Color.FromArgb(128, intXc1, intXc2, intXc3));
						int end = rest + BLOCK_SIZE - 1;
						if (BLOCK_SIZE == 1)
						{
							end = rest + 1;
						}
						if (end > bgn + count)
						{
							end = count + bgn;
						}
						gr.DrawLine(p,
							i, rest, i, end);
					}
					p.Dispose();
				}
			}
		}
		#region конструктор
		public static DateTimeFormatInfo DateFormat;
		public static long OneMinuteMillis;
		public static long OneHourMillis;
		public static long OneSecondMillis;
		public static long OneDayMillis;
		public static long ThirtyDaysMillis;

		public static ImageAttributes GrayscaleAttributes;
		public static ImageAttributes FadedGrayscaleAttributes;

		private static Point[] m_points;



		#endregion
	}
}
