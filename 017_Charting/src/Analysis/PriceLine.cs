/*
 * Draws one vertical line at Price across a chart window's full height, using a pen rebuilt
 * whenever Style is set. FindMinMax reports Price as both bounds.
 */
using System;
using System.Drawing;
using Charting;
using ChartStyles;
using com.TalnoNor.Trading.util;
using ConversionOptions = global::Charting.RenderSettings;
namespace Analysis
{
  public class PriceLine : ChartIndicatorBase
  {
    private double price;
    private LineStyle style;
    private Pen linePen;

    public double Price
    {
      get
      {
        return this.price;
      }
      set
      {
        this.price = value;
      }
    }

    public LineStyle Style
    {
      get
      {
        return this.style;
      }
      set
      {
        // The old pen is disposed and a new one is built from lineColor, width and dashStyle. The
        // constructor sets Style, so Draw always has a pen.
        this.style = value;
        if (this.linePen != null)
          this.linePen.Dispose();
        this.linePen = new Pen(this.style.lineColor, (float) this.style.width);
        Utils.ApplyLineStyle(this.linePen, this.style.dashStyle);
      }
    }

    public PriceLine()
    {
      this.Style = new LineStyle(Color.Gray, 0, 1);
    }

    public override bool FindMinMax(out double min, out double max, ChartWindow wnd)
    {
      // Reports a zero-width range at Price and always returns true, even for the negative or NaN
      // prices that Draw skips.
      max = min = this.Price;
      return true;
    }

    public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
    {
      if (!this.Visible || this.price < 0.0 || double.IsNaN(this.price))
        return;
      Rectangle bounds = window.ClientRectangle;
      int x = (int) window.fie.TimeToPixel((Decimal) this.price, (ConversionOptions) null);
      // A line outside [bounds.X, bounds.Right] is skipped, not clamped.
      if (bounds.X > x || x > bounds.Right)
        return;
      gr.DrawLine(this.linePen, (float) x, (float) bounds.Top, (float) x, (float) bounds.Bottom);
    }
  }
}
