/*
 * Picks where legend items start from Orientation. TopLeft and TopRight get fixed offsets inside
 * Rectangle, and any other orientation gets Point.Empty.
 */
using System.Drawing;
using Charting;
namespace Charts
{
  public class LegendLayout : LegendRenderer
  {
    protected override Point FindStart(Graphics gr)
    {
      if (this.Orientation == LegendOrientation.TopLeft)
        return new Point(this.Rectangle.X + this.LegendItemSize.Width, this.Rectangle.Y + this.LegendItemSize.Height);
      if (this.Orientation != LegendOrientation.TopRight)
        return Point.Empty;
      Rectangle rectangle = this.Rectangle;
      // Offset and Inflate each move the top down by num2, so Top is Y + 2*num2. With an item
      // height of 15, num2 is 7 and the start is 14 px down and 85 px right of X.
      int num1 = (int) ((double) this.LegendItemSize.Width / 2.0);
      int num2 = (int) ((double) this.LegendItemSize.Height / 2.0);
      rectangle.Offset(num1, num2);
      rectangle.Inflate(-num1, -num2);
      return new Point(this.Rectangle.X + 85, rectangle.Top);
    }
  }
}
