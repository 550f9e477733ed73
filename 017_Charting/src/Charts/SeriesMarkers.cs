/*
 * Draws a marker at every point of Series, mapping column 0 through TimeToPixel and column 1
 * through PriceToValue. When showLabels is on, it also enlarges the point nearest the mouse and
 * puts its value in a panel right of the main window. ProcessMouseMove stores the mouse location
 * and requests a redraw, and Draw uses that location to choose the point. Draw and Dispose lock
 * syncLock, so drawing and releasing the brushes never overlap.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Charting;
using ChartStyles;
using ConversionOptions = global::Charting.RenderSettings;
namespace Charts
{
  public class SeriesMarkers : DockableChartElement
  {
    private SolidBrush markerBrush;
    private Pen markerPen;
    private SizeF markerSize;
    private SizeF hoverSize;
    private bool showLabels;
    private Brush labelBrush;
    private Font labelFont;
    private object syncLock;

    public LineStyle MarkerBorder
    {
      set
      {
        if (value == null)
          return;
        this.MarkerColor = value.lineColor;
        // Marker side is 2 * width + 3, and the hover marker is 1.5 times that. Width 1 gives 5 px
        // markers and 7.5 px hover markers. A null value changes nothing.
        this.markerSize = new SizeF((float) (2 * value.width + 3), (float) (2 * value.width + 3));
        this.hoverSize = new SizeF(this.markerSize.Width * 1.5f, this.markerSize.Height * 1.5f);
      }
    }

    public Color MarkerColor
    {
      set
      {
        // The brush fills the markers and the label panel, and the pen is passed to the panel
        // drawing call.
        if (this.markerBrush != null)
          this.markerBrush.Dispose();
        this.markerBrush = new SolidBrush(value);
        // The old pen is disposed before it is replaced.
        if (this.markerPen != null)
          this.markerPen.Dispose();
        this.markerPen = new Pen(value);
      }
    }

    public SeriesMarkers()
    {
      this.MarkerColor = Color.Red;
      this.Series = new SeriesCollection();
      // The 5x5 default matches what MarkerBorder gives for width 1 (2 * 1 + 3).
      this.markerSize = new SizeF(5f, 5f);
      this.Shape = MarkerShape.Square;
      this.labelBrush = (Brush) new SolidBrush(Color.Black);
      this.ValueFormat = "F2";
      this.syncLock = new object();
    }

    public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
    {
      lock (this.syncLock)
      {
        // Returns inside the lock before the clip or smoothing mode is touched, so nothing needs
        // restoring.
        if (!this.Visible || this.Series == null)
          return;
        Rectangle bounds = window.ClientRectangle;
        gr.SetClip(bounds);
        // The smoothing mode is saved and put back after the loop, while the clip is reset to
        // none.
        SmoothingMode smoothingMode = gr.SmoothingMode;
        gr.SmoothingMode = SmoothingMode.AntiAlias;
        PointF previousPoint = PointF.Empty;
        for (int index = 0; index < this.Series.Count; ++index)
        {
          PointF point = new PointF((float) window.PointsConverter.TimeToPixel((Decimal) this.Series.GetValue(index, 0), (ConversionOptions) null), (float) window.PointsConverter.PriceToValue(this.Series.GetValue(index, 1)));
          this.DrawMarker(gr, point, this.markerSize);
          if (this.showLabels)
          {
            // The first point is chosen when the mouse is at or left of it, and the last when at
            // or right of it. Any other point is judged by the gap between previousPoint and this
            // point.
            if (index == 0 && (double) this.MouseLocation.X <= (double) point.X || index == this.Series.Count - 1 && (double) this.MouseLocation.X >= (double) point.X)
            {
              this.DrawHoverMarker(gr, point, this.Series.GetValue(index, 1), windowsContainer);
            }
            else
            {
              if ((double) this.MouseLocation.X <= (double) point.X && (double) this.MouseLocation.X >= (double) previousPoint.X)
              {
                // The midpoint decides which end of the gap wins. With points at x 100 and 140 the
                // midpoint is 120, so a mouse at 115 picks the earlier point and a mouse at 120
                // the later one.
                float num = (point.X + previousPoint.X) / 2f;
                PointF empty = PointF.Empty;
                double y;
                if ((double) this.MouseLocation.X < (double) num)
                {
                  empty = previousPoint;
                  y = this.Series.GetValue(index - 1, 1);
                }
                else
                {
                  empty = point;
                  y = this.Series.GetValue(index, 1);
                }
                this.DrawHoverMarker(gr, empty, y, windowsContainer);
              }
            }
            // Updated only while showLabels is on, which is the only time it is read.
            previousPoint = point;
          }
        }
        gr.ResetClip();
        gr.SmoothingMode = smoothingMode;
      }
    }

    private void DrawMarker(
      Graphics gr,
      PointF point,
      SizeF size)
    {
      // The marker is centred on point. A null markerBrush, or a shape other than Square or
      // Circle, draws nothing.
      PointF location = new PointF(point.X - size.Width / 2f, point.Y - size.Height / 2f);
      RectangleF rect = new RectangleF(location, size);
      if (this.markerBrush == null)
        return;
      switch (this.Shape)
      {
        case MarkerShape.Square:
          gr.FillRectangle((Brush) this.markerBrush, rect);
          break;
        case MarkerShape.Circle:
          gr.FillEllipse((Brush) this.markerBrush, rect);
          break;
      }
    }

    private void DrawHoverMarker(
      Graphics gr,
      PointF point,
      double valueY,
      ChartWindowManager windowsContainer)
    {
      this.DrawMarker(gr, point, this.hoverSize);
      this.DrawValueLabel(gr, point, valueY, windowsContainer);
    }

    private void DrawValueLabel(
      Graphics gr,
      PointF point,
      double valueY,
      ChartWindowManager windowsContainer)
    {
      // The label is limited to the strip between the main window's right edge and
      // LayoutRect.Right. The caller's clip is restored on both exit paths.
      RectangleF clip = gr.ClipBounds;
      Rectangle bounds = windowsContainer.MainWindow.ClientRectangle;
      gr.SetClip(new Rectangle(bounds.Right, bounds.Y, windowsContainer.LayoutRect.Right - bounds.Right, bounds.Height));
      string str = valueY.ToString(this.ValueFormat);
      int height = this.labelFont.Height + 2;
      // The panel is labelFont.Height + 2 high and centred on point.Y, and it is skipped when its
      // top falls outside LayoutRect. A 13 px font gives height 15, so a point at y 200 gives a
      // top of 193.
      Rectangle rectangle = new Rectangle(bounds.Right, (int) point.Y - height / 2, windowsContainer.LayoutRect.Right - bounds.Right, height);
      if (rectangle.Y < windowsContainer.LayoutRect.Y || rectangle.Y > windowsContainer.LayoutRect.Bottom)
      {
        gr.SetClip(clip);
        return;
      }
      ThemeManager.DrawRoundedPanelCorners(gr, rectangle, 4, string.Empty, (Brush) this.markerBrush, Color.Empty, this.markerPen, false, (StringFormat) null, (Font) null, false, false);
      ++rectangle.Y;
      gr.DrawString(str, this.labelFont, this.labelBrush, (RectangleF) rectangle, App.Shared.TextFormats.CenterFormat);
      gr.SetClip(clip);
    }

    public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
    {
      // A redraw is requested on every move, even with labels off.
      this.MouseLocation = e.Location;
      e.NeedRedraw = true;
      return base.ProcessMouseMove(e);
    }

    public override void Dispose()
    {
      // Takes the same lock as Draw, so disposal waits for any draw in progress.
      lock (this.syncLock)
      {
        if (this.markerBrush != null)
          this.markerBrush.Dispose();
        if (this.markerPen != null)
          this.markerPen.Dispose();
        if (this.labelBrush != null)
          this.labelBrush.Dispose();
        base.Dispose();
      }
    }

        #region Fields

        public bool BorderByLineColor { get; set; }
        public MarkerShape Shape { get; set; }

        #endregion

        #region Fields

        public Point MouseLocation { get; set; }

        #endregion

        #region Fields the code above uses

        public string ValueFormat { get; set; }

        #endregion
    }
}
