/*
 * Draw paints a horizontal line at the pixel Y of value 0 across Rectangle before the base class
 * draws the bars. FindMinMax widens the value range so it is symmetric about zero. GetX places
 * bars by index and level. The zero-line pen is built from the theme in ThemeChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Charting;
namespace Charts
{
  /// <summary>
  /// Класс отоборажает столбчатый график с центровкой по линии y = 0
  /// </summary>
  public class ZeroLineSeries : BarSeriesRenderer
  {
    private ChartSeries series;
    private Pen zeroLinePen;

    public ZeroLineSeries(ChartSeries serie)
    {
      this.series = serie;
    }

    public override void Draw(Graphics gr, ChartWindow wnd, ChartWindowManager windowsContainer, object advParams = null)
    {
      if (!this.Visible)
        return;
      int y = (int) wnd.fie.PriceToValue(0.0);
      // zeroLinePen is created only in ThemeChanged, so that must run before Draw.
      gr.DrawLine(this.zeroLinePen, this.Rectangle.Left, y, this.Rectangle.Right, y);
      base.Draw(gr, wnd, windowsContainer, advParams);
    }

    public override bool FindMinMax(out double min, out double max, ChartWindow wnd)
    {
      min = double.MaxValue;
      max = double.MinValue;
      // With no series, rows or columns it returns false, leaving min at double.MaxValue and max
      // at double.MinValue.
      if (this.series == null || this.series.Count == 0 || this.series.Length == 0)
        return false;
      for (int index1 = 0; index1 < this.series.Count; ++index1)
      {
        // Column 0 is skipped, so only columns 1 and up count toward the range.
        for (int index2 = 1; index2 < this.series.Length; ++index2)
        {
          double value = this.series.GetValue(index1, index2);
          min = Math.Min(min, value);
          max = Math.Max(max, value);
        }
      }
      // Uses the larger magnitude for both sides: values from -3 to 8 give range 8, so min is -8
      // and max is 8.
      double range = Math.Max(Math.Abs(min), Math.Abs(max));
      min = -range;
      max = range;
      return true;
    }

    protected override float GetX(int index, int level, float widthCandle, float widthBetweenCandles, ChartWindow wnd)
    {
      // Even levels get num 2 and odd levels num 1, so bars on even levels sit one candle width
      // further right.
      int num = level % 2 == 0 ? 2 : 1;
      return (float) this.Rectangle.X + (float) wnd.fhe - widthBetweenCandles - widthCandle + ((float) (this.Series.Length - 1) * widthCandle + widthBetweenCandles) * (float) index + widthBetweenCandles + widthCandle * (float) (num - 1);
    }

    public override void ThemeChanged()
    {
      base.ThemeChanged();
      // A new pen is made on every theme change from the theme's zero-line color.
      this.zeroLinePen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_AgregatePlChartZeroLineColor, 1f);
    }
  }
}
