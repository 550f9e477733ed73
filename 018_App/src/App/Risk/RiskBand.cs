/*
 * Holds one row of a risk table: a deviation range in percent from LeftBorder to RightBorder, and
 * the percent of the balance that RiskCalculator applies to it. It also gives text for showing the
 * range.
 */
using Charting;
using com.TalnoNor.Trading.util;
using OrderTypes;

namespace App.Risk
{
    class RiskBand
    {
        public decimal LeftBorder { get; private set; }
        public decimal RightBorder { get; private set; }
        public decimal RiskPercent { get; private set; }

        public RiskBand(decimal leftBorder, decimal rightBorder, decimal maxRiskPercent)
        {
            LeftBorder = leftBorder;
            RightBorder = rightBorder;
            RiskPercent = maxRiskPercent;
        }

        public string FormatRange()
        {
            string leftBorderStr;
            // A RightBorder of decimal.MaxValue marks the open-ended last band, which is shown
            // through the localized and-above text with only its left border.
            if (RightBorder == decimal.MaxValue) //min -> max
            {
                leftBorderStr = NumberFormatter.GetAdaptiveStringNumber((double)LeftBorder, Utils.GetDecimalPlaces(LeftBorder));
                return Localization2.TranslateWithParams("panel.RiskCalculator.RiskTable.AndAbove", new []{leftBorderStr}, null);
            }
            
            // Each border is formatted with its own count of decimal places.
            leftBorderStr = NumberFormatter.GetAdaptiveStringNumber((double)LeftBorder, Utils.GetDecimalPlaces(LeftBorder));
            var rightBorderStr = NumberFormatter.GetAdaptiveStringNumber((double) RightBorder, Utils.GetDecimalPlaces(RightBorder));
            return $"{leftBorderStr} - {rightBorderStr}";
        }

        public override string ToString()
        {
            return FormatRange();
        }
    }
}
