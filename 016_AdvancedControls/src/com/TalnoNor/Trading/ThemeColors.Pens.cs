using System.Drawing;

namespace com.TalnoNor.Trading;

/// <summary>
/// Pens of the input border colours as the order entry's boxes take them (a new pen each time: the
/// callers keep it).
/// </summary>
public partial class ThemeColors
{
    public Pen Input_Border_Active_ColorPen => new Pen(Input_Border_Active_Color);

    public Pen Input_Border_Error_ColorPen => new Pen(Input_Border_Error_Color);
}
