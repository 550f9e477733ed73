using System;
using System.Drawing;
using System.Windows.Forms;

namespace OptionCharts
{
	/// <summary>
	/// A chart of values by price: the prices run across the plot area (labels below it), the values up (labels on
	/// its right). The part shown is the chart's XYModel, or its data's bounds while none is set.
	/// </summary>
	public abstract class PriceChart : ChartHost
	{
		private const int LeftMargin = 8;
		private const int TopMargin = 8;
		private const int RightMargin = 64;
		private const int BottomMargin = 22;

		private XYModel xy = XYModel.NULL;
		private int yPrecision = 2;
		private int pricePrecision = 2;

		/// <summary>The decimals of the values (the vertical labels).</summary>
		public int YPrecision
		{
			get { return yPrecision; }
			set { yPrecision = Math.Max(0, value); }
		}

		/// <summary>The decimals of the prices (the horizontal labels).</summary>
		public int PricePrecision
		{
			get { return pricePrecision; }
		}

		public XYModel XY
		{
			get { return xy; }
		}

		public void SetYPrecision(int precision)
		{
			YPrecision = precision;
			RedrawState.NeedFullRedraw = true;
		}

		public void SetPricePrecision(int precision)
		{
			pricePrecision = Math.Max(0, precision);
			RedrawState.NeedFullRedraw = true;
		}

		/// <summary>Sets the part shown; XYModel.NULL clears it, so the chart fits its data again.</summary>
		public void SetXY(XYModel model)
		{
			xy = model ?? XYModel.NULL;
			RedrawState.NeedFullRedraw = true;
		}

		/// <summary>The bounds of the chart's data (XYModel.NULL without data).</summary>
		public abstract XYModel GetDataBounds();

		/// <summary>The part shown now: the one set, else the data's bounds.</summary>
		public XYModel View
		{
			get { return xy.IsEmpty ? GetDataBounds() : xy; }
		}

		public Rectangle PlotArea
		{
			get
			{
				return new Rectangle(LeftMargin, TopMargin,
					Math.Max(1, ClientSize.Width - LeftMargin - RightMargin), Math.Max(1, ClientSize.Height - TopMargin - BottomMargin));
			}
		}

		public float GetX(double price)
		{
			XYModel view = View;
			Rectangle plot = PlotArea;
			return (float)(plot.Left + (price - view.MinX) / (view.MaxX - view.MinX) * plot.Width);
		}

		public float GetY(double value)
		{
			XYModel view = View;
			Rectangle plot = PlotArea;
			return (float)(plot.Bottom - (value - view.MinY) / (view.MaxY - view.MinY) * plot.Height);
		}

		public double GetPrice(int x)
		{
			XYModel view = View;
			Rectangle plot = PlotArea;
			return view.MinX + (double)(x - plot.Left) / plot.Width * (view.MaxX - view.MinX);
		}

		public double GetValue(int y)
		{
			XYModel view = View;
			Rectangle plot = PlotArea;
			return view.MinY + (double)(plot.Bottom - y) / plot.Height * (view.MaxY - view.MinY);
		}

		public string FormatPrice(double price)
		{
			return price.ToString("F" + pricePrecision);
		}

		public string FormatValue(double value)
		{
			return value.ToString("F" + yPrecision);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			RedrawState.NeedFullRedraw = false;
			XYModel view = View;
			if (view.IsEmpty)
			{
				if (!string.IsNullOrEmpty(NoDataMessage))
				{
					using (var brush = new SolidBrush(ForeColor))
					using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
					{
						e.Graphics.DrawString(NoDataMessage, Font, brush, ClientRectangle, format);
					}
				}
				return;
			}
			DrawChart(e.Graphics, PlotArea);
		}

		/// <summary>Draws the chart's parts in the plot area (the part shown is not empty).</summary>
		protected abstract void DrawChart(Graphics gr, Rectangle plot);
	}
}
