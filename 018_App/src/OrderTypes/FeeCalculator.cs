/*
 * Computes a fee from settable inputs. In Fixed mode Rate is the fee amount itself, and in
 * Percentage mode Rate is a percent of Basis. Amount gives the fee passed through
 * Utils.TruncateDecimals with Decimals. Percent expresses the fee as a percent of Basis with two
 * places. Total scales Amount by Quantity and divides it by the absolute gap between OpenPrice and
 * ClosePrice times Factor. Every result is computed on each read, so the properties can be set in
 * any order before reading.
 */
#region

using com.TalnoNor.Trading.util;

#endregion

namespace OrderTypes
{
    public class FeeCalculator
    {
        #region

        [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
        public enum CalculationType
        {
            Fixed,
            Percentage
        }

        private CalculationType mode;
        private double openPrice;
        private double closePrice;
        private int units;
        private int decimals;
        private double factor;
        private double basis;
        private double quantity;
        private double rate;

        public CalculationType Mode
        {
            get { return mode; }
            set { mode = value; }
        }

        public double OpenPrice
        {
            get { return openPrice; }
            set { openPrice = value; }
        }

        public double ClosePrice
        {
            get { return closePrice; }
            set { closePrice = value; }
        }

        public int Units
        {
            get { return units; }
            set { units = value; }
        }

        public int Decimals
        {
            get { return decimals; }
            set { decimals = value; }
        }

        public double Factor
        {
            get { return factor; }
            set { factor = value; }
        }

        public double Basis
        {
            get { return basis; }
            set { basis = value; }
        }

        public double Quantity
        {
            get { return quantity; }
            set { quantity = value; }
        }

        public double Rate
        {
            get { return rate; }
            set { rate = value; }
        }

        public double Amount
        {
            get
            {
                if (Mode == CalculationType.Percentage)
                {
                    // Example: Basis 2000 and Rate 0.5 give 2000 * 0.005 = 10 before the decimals
                    // step.
                    var num = Basis * (Rate / 100);
                    // An overflow to infinity returns 0. A NaN input is not infinity, so it passes
                    // on to the decimals step.
                    if (!double.IsInfinity(num))
                        return Utils.TruncateDecimals(num, Decimals);
                    return 0;
                }

                return Utils.TruncateDecimals(Rate, Decimals);
            }
        }

        public double Percent
        {
            get
            {
                if (Mode == CalculationType.Percentage)
                    return Utils.TruncateDecimals(Rate, 2);
                // Fixed mode example: Rate 5 and Basis 200 give 2.5. Basis 0 with a non-zero Rate
                // is infinite and yields 0. Rate 0 with Basis 0 is NaN and passes through.
                double num = Rate / Basis * 100;
                if (!double.IsInfinity(num))
                    return Utils.TruncateDecimals(num, 2);

                return 0;
            }
        }

        public double Total
        {
            // Equal open and close prices make PriceDistance 0, so the division gives infinity or
            // NaN. A NaN price makes the whole result NaN.
            get { return Amount * Quantity / PriceDistance; }
        }

        private double PriceDistance
        {
            get
            {
                if (double.IsNaN(OpenPrice) || double.IsNaN(ClosePrice))
                    return double.NaN;
                // Converting to decimal before subtracting avoids binary residue, so 1.2345 and
                // 1.23 give exactly 0.0045, and Factor 10000 then gives 45. An infinite or
                // out-of-range double throws OverflowException on the cast.
                var num = System.Math.Abs((decimal) OpenPrice - (decimal) ClosePrice);
                return (double) num * Factor;
            }
        }

        #endregion
    }
}
