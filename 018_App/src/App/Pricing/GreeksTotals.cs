/*
 * Holds one portfolio valuation: summed P&L and Greeks, plus per-scenario values keyed by scenario
 * index in a dictionary that starts empty.
 */
using System.Collections.Generic;

namespace App.Pricing
{
    public class GreeksTotals
    {
        public double Pnl;
        public double TotalDelta;
        public double TotalDeltai;
        public double Gamma;
        public double Vega;
        public double TotalTheta;
        public double TotalRho;        
        public Dictionary<int, double> ResultPL;

        public GreeksTotals()
        {
            ResultPL = new Dictionary<int, double>();
        }        
    }
}
