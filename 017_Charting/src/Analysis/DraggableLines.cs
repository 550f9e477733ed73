/*
 * Draws vertical lines on a chart window, each with a text label on either side, and lets the user
 * drag them sideways with the mouse. ProcessMouseDown picks a line within 10 pixels of the pointer
 * and keeps it in draggedLine. ProcessMouseMove turns the pointer X into a value through
 * e.fas.fie, clamps it against Limit by the line's bhd, stores it in bhg and raises LineMoved.
 * ProcessMouseUp ends the drag. GetCursor uses the same 10-pixel search, and the Limit setter
 * applies the same clamp to lines already placed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Charting;
using ChartStyles;
using com.TalnoNor.Trading.util;
using ConversionOptions = global::Charting.RenderSettings;
namespace Analysis
{
  public class DraggableLines : ChartIndicatorBase
  {
    /// <summary>
    /// Right-aligned in the constructor, so each bhe label, drawn into a box left of its line, ends
    /// next to the line instead of at the window's left edge.
    /// </summary>
    private StringFormat labelFormat = new StringFormat(StringFormatFlags.NoWrap);
    private int dragStartX;
    /// <summary>
    /// The line being dragged. It is non-null only between a press that hit a line and the next
    /// release, and ProcessMouseMove moves nothing while it is null.
    /// </summary>
    private LineInfo draggedLine;
    private double limit;
    private List<LineInfo> lines;
    private LineStyle style;
    private Font labelFont;

    public double Limit
    {
      get
      {
        return this.limit;
      }
      set
      {
        // Exits early on an unchanged value, so lines are re-clamped only when Limit really
        // changes.
        if (this.limit == value)
          return;
        this.limit = value;
        // Lines with bhd Left are raised to Limit when below it, and lines with bhd Right are
        // lowered to it when above it. Other bhd values are left alone. For example, with Limit 50
        // a Left line at 40 becomes 50, while a Right line at 40 stays at 40.
        foreach (LineInfo line in this.Lines)
        {
          switch (line.bhd)
          {
            case LineDirection.Left:
              if (this.limit > line.bhg)
              {
                line.bhg = this.limit;
                break;
              }
              break;
            case LineDirection.Right:
              if (this.limit < line.bhg)
              {
                line.bhg = this.limit;
                break;
              }
              break;
          }
        }
      }
    }

    public List<LineInfo> Lines
    {
      get
      {
        return this.lines;
      }
      private set
      {
        this.lines = value;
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
        // Keeps a new LineStyle built from value's three members rather than value itself. A null
        // value throws here.
        this.style = new LineStyle(value.__n23678201ae93645cc0a9d6ca, value.__ne61631db7c874126156ed601, value.__n739f906d556e1f467ee202f8);
      }
    }

    public Font LabelFont
    {
      get
      {
        return this.labelFont;
      }
      set
      {
        this.labelFont = value;
      }
    }

    public event Action<List<LineInfo>> LineMoved;

    private void OnLineMoved()
    {
      // Subscribers receive the whole Lines list, not just the moved line.
      if (this.LineMoved == null)
        return;
      this.LineMoved(this.Lines);
    }

    public DraggableLines()
    {
      this.Lines = new List<LineInfo>();
      this.Style = new LineStyle(Color.Pink, 1, 1);
      this.labelFormat.Alignment = StringAlignment.Far;
      this.LabelFont = AppHost.AppContext2.__n1726a305706235c2965a0b20().__nfaa755ef422f60b294179d41().__na32a24f50efae18f22a83863();
    }

    /// <summary>
    /// Returns the first line, in list order, whose bhg converted through pConverter lies within 10
    /// pixels of fromScreenX, or null. When two lines are that close to each other, the earlier one
    /// is picked.
    /// </summary>
    private LineInfo FindLine(double fromScreenX, ChartScale pConverter)
    {
      foreach (LineInfo line in this.Lines)
      {
        if (Math.Abs(fromScreenX - pConverter.__n84cfae9b5d274466348d3427((Decimal) line.bhg, (ConversionOptions) null)) <= 10.0)
          return line;
      }
      return (LineInfo) null;
    }

    public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
    {
      // Without e.fas there is no converter to map the pointer, so the press is passed on
      // unhandled.
      if (e.fas == null)
        return false;
      this.draggedLine = this.FindLine((double) e.X, e.fas.fie);
      if (this.draggedLine != null)
      {
        this.dragStartX = e.X;
        // Returning true consumes the press, so the base handler does not run when a line is
        // grabbed.
        return true;
      }
      return base.ProcessMouseDown(e);
    }

    public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
    {
      if (this.draggedLine != null && e.fas != null)
      {
        double d = (double) e.fas.fie.__nfeeee86dc05033041960e662(e.X);
        // Same clamp as the Limit setter: Left lines never go below Limit and Right lines never go
        // above it.
        switch (this.draggedLine.bhd)
        {
          case LineDirection.Left:
            if (d < this.Limit)
            {
              d = this.Limit;
              break;
            }
            break;
          case LineDirection.Right:
            if (d > this.Limit)
            {
              d = this.Limit;
              break;
            }
            break;
        }
        this.draggedLine.bhg = d;
        // Raised on every move while dragging, even when d equals the old bhg.
        this.OnLineMoved();
      }
      return base.ProcessMouseMove(e);
    }

    public override bool ProcessMouseUp(ChartHitMouseEventArgs e)
    {
      // Any release ends the drag, whether or not a line was grabbed.
      this.draggedLine = (LineInfo) null;
      return base.ProcessMouseUp(e);
    }

    internal override Cursor GetCursor(ChartHitMouseEventArgs e)
    {
      if (e.fas == null)
        return base.GetCursor(e);
      if (this.FindLine((double) e.X, e.fas.fie) != null)
        return Cursors.VSplit;
      return Cursors.Default;
    }

    public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
    {
      Rectangle bounds = window.ClientRectangle;
      gr.SetClip(bounds);
      for (int index = 0; index < this.Lines.Count; ++index)
      {
        using (Pen pen = Utils.CreateLinePen(this.Style.__n23678201ae93645cc0a9d6ca, this.Style.__n739f906d556e1f467ee202f8, this.Style.__ne61631db7c874126156ed601))
        {
          using (SolidBrush solidBrush = new SolidBrush(this.Style.__n23678201ae93645cc0a9d6ca))
          {
            // The line's X comes from converting bhg through the window's fie. The line spans the
            // full client height, which stays clipped for the whole loop.
            int num1 = (int) window.fie.__n84cfae9b5d274466348d3427((Decimal) this.Lines[index].bhg, (ConversionOptions) null);
            gr.DrawLine(pen, (float) num1, (float) bounds.Top, (float) num1, (float) bounds.Bottom);
            int num2 = bounds.Top;
            // For the second line, if its labels would overlap those of the first, its labels move
            // down by the height of the label font.
            if (index == 1)
            {
              int num3 = (int) window.fie.__n84cfae9b5d274466348d3427((Decimal) this.Lines[0].bhg, (ConversionOptions) null);
              // num4 is the space the bhf label takes right of a line: 4 px, plus half of
              // Style.__n739f906d556e1f467ee202f8, plus the measured text width. With that member
              // at 2 and a 40 px wide text, num4 is 4 + 1 + 40 = 45.
              int num4 = 4 + this.Style.__n739f906d556e1f467ee202f8 / 2 + (int) gr.MeasureString(this.Lines[index].bhf, this.labelFont).Width;
              int num5 = num3 + num4;
              int num6 = num1 + num4;
              if (num1 - this.Style.__n739f906d556e1f467ee202f8 / 2 - 54 < num5 && num6 > num3 - this.Style.__n739f906d556e1f467ee202f8 / 2 - 54)
                num2 += this.labelFont.Height;
            }
            // bhe fills a box from the window's left edge to 54 px plus half of
            // Style.__n739f906d556e1f467ee202f8 left of the line. bhf starts that half plus 4 px
            // right of it.
            gr.DrawString(this.Lines[index].bhe, this.labelFont, (Brush) solidBrush, (RectangleF) new Rectangle(bounds.Left, num2, num1 - this.Style.__n739f906d556e1f467ee202f8 / 2 - 54 - bounds.Left, bounds.Height), this.labelFormat);
            gr.DrawString(this.Lines[index].bhf, this.labelFont, (Brush) solidBrush, (PointF) new Point(num1 + this.Style.__n739f906d556e1f467ee202f8 / 2 + 4, num2));
          }
        }
      }
      gr.ResetClip();
    }
  }
}
