using System.Collections;

namespace App.AutoTrading
{
    /// <summary>
    /// An indicator the user put on a strategy's chart in the trading system list, with its settings: kept on the
    /// strategy while another one is selected, and put on the chart again when it is selected back.
    /// </summary>
    public class IndicatorInfo
    {
        public Indicators.IScriptItem Indicator { get; set; }

        public ArrayList Properties { get; set; }
    }
}
