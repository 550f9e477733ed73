namespace Charting
{
    /// <summary>How the time-and-sales group shows its trades: one by one, or gathered by price range.</summary>
    public enum TimeAndSalesMode
    {
        Single = 0,
        PriceRange = 1
    }

    public partial class TimeAndSalesGroup
    {
        protected internal TimeAndSalesMode mode;
    }

    /// <summary>A value as the profit against Reference (the value less Reference), and back.</summary>
    public class ProfitConverter : ValueConverter
    {
        public override double ToScale(double originalValue) => originalValue - Reference;

        public override double FromScale(double value) => value + Reference;
    }

    public partial class CashItemSettings
    {
        /// <summary>The profit mode's converter: profit against the price the relative scale measures from.</summary>
        public ProfitConverter ProfitCalcuator => new ProfitConverter { Reference = RelativeScale != null ? RelativeScale.Reference : 0 };
    }

    /// <summary>A pen of that colour, width and line style (the style as the line styles number it).</summary>
    internal static class StylePenNames
    {
        extension(com.TalnoNor.Trading.util.Utils)
        {
            public static System.Drawing.Pen StylePen(System.Drawing.Color color, float width, int style)
            {
                return com.TalnoNor.Trading.util.Utils.ApplyLineStyle(new System.Drawing.Pen(color, width), style);
            }
        }
    }
}
