using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Charting
{
    /// <summary>
    /// The corner sets the chart's trading labels name when drawing a rounded button/label
    /// (AppContext2.DrawButtonRect/BlendingRectangle), as the 016 enum's members: Center = all
    /// corners rounded (None), LeftBottom = the left end of a group (First), RightBottom = the right
    /// end (Last), CenterBottom = inside a group, square (Middle).
    /// </summary>
    public static class AdvancedStyleNames
    {
        extension(AdvancedButtonGroupLocation)
        {
            public static AdvancedButtonGroupLocation LeftBottom => AdvancedButtonGroupLocation.First;
            public static AdvancedButtonGroupLocation RightBottom => AdvancedButtonGroupLocation.Last;
            public static AdvancedButtonGroupLocation CenterBottom => AdvancedButtonGroupLocation.Middle;
            public static AdvancedButtonGroupLocation SmallRight => AdvancedButtonGroupLocation.Last;
            public static AdvancedButtonGroupLocation LargeLeft => AdvancedButtonGroupLocation.First;
        }
    }
}
